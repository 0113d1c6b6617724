/*
 * The constructor parses the decor JSON array once into DecorData rows, and each row's id is its
 * position. GetData is therefore a plain list index: an id outside 0 to Count-1 throws.
 * GetAllPrefabPaths puts HotelFactory's decor base path before each prefab name and keeps row
 * order, so path i belongs to id i.
 */
using System.Collections.Generic;
using CoreFramework.Json;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// The decor rows of "Metadata/Decor", indexed by row.
	/// </summary>
	public sealed class DecorDataTable
	{
		private const string k_keyPrefabName = "PrefabName";
		private const string k_keyDecorType = "DecorType";
		private const string k_keyFurnitureTier = "FurnitureTier";
		private const string k_keyGrindCost = "GrindCost";

		private List<DecorData> m_data = new List<DecorData>();

		public DecorDataTable(TextAsset textAsset)
		{
			foreach (object row in JsonWrapper.AsList(JsonWrapper.ParseJsonFromTextAsset(textAsset)))
			{
				Dictionary<string, object> rowData = JsonWrapper.AsDictionary(row);
				DecorData data = new DecorData();
				// This is read before Add, so the first row gets id 0, the second gets 1, and so
				// on.
				data.m_id = m_data.Count;
				data.m_prefabName = JsonWrapper.AsString(JsonWrapper.GetValueOrAssert(rowData, k_keyPrefabName));
				data.m_decorType = JsonWrapper.AsEnum<DecorData.DecorType>(JsonWrapper.GetValueOrAssert(rowData, k_keyDecorType));
				data.m_furnitureTier = JsonWrapper.AsInt(JsonWrapper.GetValueOrAssert(rowData, k_keyFurnitureTier));
				data.m_grindCost = JsonWrapper.AsInt(JsonWrapper.GetValueOrAssert(rowData, k_keyGrindCost));
				m_data.Add(data);
			}
		}

		public DecorData GetData(int id)
		{
			return m_data[id];
		}

		public List<DecorData> GetAllData()
		{
			// Returns the table's own list, so any change a caller makes reaches the table.
			return m_data;
		}

		public List<string> GetAllPrefabPaths()
		{
			List<string> paths = new List<string>();
			foreach (DecorData data in m_data)
			{
				paths.Add(HotelFactory.k_decorPrefabBasePath + data.m_prefabName);
			}
			return paths;
		}
	}
}
