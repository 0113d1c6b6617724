/*
 * Parses a JSON text asset holding a list of paint rows into PaintData objects once, in the
 * constructor, and keeps them in file order, so a row's position is its id. Each row must have
 * both colours and a grind cost. Each colour is read from the first three numbers of its list.
 */
using System.Collections.Generic;
using CoreFramework.Json;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// The paint rows of "Metadata/Paint", indexed by row; colours are [r, g, b] from 0 to 1.
	/// </summary>
	public sealed class PaintDataTable
	{
		private const string k_keyPrimaryColour = "PrimaryColour";
		private const string k_keySecondaryColour = "SecondaryColour";
		private const string k_keyGrindCost = "GrindCost";

		private List<PaintData> m_data = new List<PaintData>();

		public PaintDataTable(TextAsset textAsset)
		{
			foreach (object row in JsonWrapper.AsList(JsonWrapper.ParseJsonFromTextAsset(textAsset)))
			{
				Dictionary<string, object> rowData = JsonWrapper.AsDictionary(row);
				PaintData data = new PaintData();
				data.m_primaryColour = ParseColour(JsonWrapper.GetValueOrAssert(rowData, k_keyPrimaryColour));
				data.m_secondaryColour = ParseColour(JsonWrapper.GetValueOrAssert(rowData, k_keySecondaryColour));
				data.m_grindCost = JsonWrapper.AsInt(JsonWrapper.GetValueOrAssert(rowData, k_keyGrindCost));
				m_data.Add(data);
			}
		}

		public PaintData GetData(int id)
		{
			// The list is indexed directly, so an id below 0 or at or past the row count throws.
			return m_data[id];
		}

		public List<PaintData> GetAllData()
		{
			// Returns the table's own list rather than a copy, so any change a caller makes is
			// seen by the table.
			return m_data;
		}

		private static Color ParseColour(object data)
		{
			List<object> rgb = JsonWrapper.AsList(data);
			// Alpha takes Color's default of 1, and list entries after the third are ignored.
			return new Color(JsonWrapper.AsFloat(rgb[0]), JsonWrapper.AsFloat(rgb[1]), JsonWrapper.AsFloat(rgb[2]));
		}
	}
}
