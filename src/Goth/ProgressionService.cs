using System.Collections.Generic;
using CoreFramework;
using CoreFramework.Json;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// The player's progress through the levels, saved to "ProgressionData.json", and the table of
	/// what each level holds. A level is completed once it has a record.
	/// </summary>
	public sealed class ProgressionService : Service, ISavable
	{
		public const string k_levelsPath = "Metadata/Levels";
		private const string k_filePath = "ProgressionData.json";
		private const bool k_encrypted = true;

		private ProgressionData m_progressionData = new ProgressionData();
		private LevelContentsTable m_levelContentsTable;

		public ProgressionData ProgressionData { get { return m_progressionData; } }
		public LevelContentsTable LevelContentsTable { get { return m_levelContentsTable; } }

		public ProgressionService()
		{
			m_levelContentsTable = new LevelContentsTable(Resources.Load<TextAsset>(k_levelsPath));
			RegisterSavable();
		}

		public bool IsLevelCompleted(int levelNumber)
		{
			return m_progressionData.m_levelData.ContainsKey(levelNumber);
		}

		public int GetTotalStars()
		{
			int stars = 0;
			foreach (ProgressionData.LevelProgress level in m_progressionData.m_levelData.Values)
			{
				stars += level.m_stars;
			}

			return stars;
		}

		/// <summary>
		/// The stars and wolf pups collected in the completed levels of a zone.
		/// </summary>
		public void GetNumCollectionsForZone(int zoneNumber, out int stars, out int wolfpups)
		{
			stars = 0;
			wolfpups = 0;
			foreach (LevelContentData content in m_levelContentsTable.GetAllData())
			{
				ProgressionData.LevelProgress level;
				if (content.m_zone == zoneNumber && m_progressionData.m_levelData.TryGetValue(content.m_levelNumber, out level))
				{
					stars += level.m_stars;
					wolfpups += level.m_wolfPup ? 1 : 0;
				}
			}
		}

		/// <summary>
		/// Keeps the level's best score, its most stars and its wolf pup once found, and saves them.
		/// </summary>
		public void RecordLevelResult(int levelNumber, int score, int stars, bool wolfPup)
		{
			ProgressionData.LevelProgress level;
			if (!m_progressionData.m_levelData.TryGetValue(levelNumber, out level))
			{
				level = new ProgressionData.LevelProgress();
				m_progressionData.m_levelData[levelNumber] = level;
			}

			level.m_score = Mathf.Max(level.m_score, score);
			level.m_stars = Mathf.Max(level.m_stars, stars);
			level.m_wolfPup |= wolfPup;
			Save();
		}

		// ISAVABLE IMPLEMENTATION
		public bool Load()
		{
			if (!FileSystem.DoesFileExist(k_filePath, FileSystem.Location.Persistent))
			{
				return false;
			}

			m_progressionData.Deserialize(JsonWrapper.ParseJsonFile(k_filePath, k_encrypted));
			return true;
		}

		public void Save(bool immediate = false)
		{
			Dictionary<string, object> data = (Dictionary<string, object>)m_progressionData.Serialize();
			GlobalDirector.Service<SaveDataService>().Save(k_filePath, data, immediate, k_encrypted);
		}

		public void RegisterSavable()
		{
			GlobalDirector.Service<SaveDataService>().RegisterSavable(this);
		}

		public void LoadDefaultData()
		{
			m_progressionData = new ProgressionData();
		}

		public string GetRelativeFilePath()
		{
			return k_filePath;
		}
	}
}
