using System.Collections.Generic;
using CoreFramework.Json;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// The contents of every level, read from the levels table, by level number.
	/// </summary>
	public sealed class LevelContentsTable
	{
		private readonly Dictionary<int, LevelContentData> m_data = new Dictionary<int, LevelContentData>();

		public LevelContentsTable(TextAsset textAsset)
		{
			foreach (object row in JsonWrapper.ParseJsonFromTextAsset(textAsset).AsList())
			{
				LevelContentData data = new LevelContentData();
				data.Deserialize(row);
				m_data[data.m_levelNumber] = data;
			}
		}

		public LevelContentData GetData(int levelNumber)
		{
			return m_data[levelNumber];
		}

		public IEnumerable<LevelContentData> GetAllData()
		{
			return m_data.Values;
		}
	}
}
