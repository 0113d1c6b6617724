/*
 * Saves and loads the player's progress as a JSON dictionary. Under "Levels" it holds a list of
 * per-level records, each with the level number, score, stars and wolf pup flag. Under
 * "LastSelectedBoosts" it holds the boosts' enum names. Serialize turns the level map into that
 * record list. Deserialize rebuilds the map and the boost list from such data, replacing whatever
 * they held.
 */
using System.Collections.Generic;
using CoreFramework;
using CoreFramework.Json;

namespace Goth
{
	/// <summary>
	/// The saved progress: the best result of each completed level, by level number, and the
	/// boosts last taken into a level.
	/// </summary>
	public sealed class ProgressionData : ISerializable
	{
		private const string k_keyLevels = "Levels";
		private const string k_keyLevel = "Level";
		private const string k_keyScore = "Score";
		private const string k_keyStars = "Stars";
		private const string k_keyWolfPup = "WolfPup";
		private const string k_keyLastSelectedBoosts = "LastSelectedBoosts";

		public sealed class LevelProgress
		{
			public int m_score;
			public int m_stars;
			public bool m_wolfPup;
		}

		public Dictionary<int, LevelProgress> m_levelData = new Dictionary<int, LevelProgress>();
		public List<BoostType> m_lastSelectedBoosts = new List<BoostType>();

		public object Serialize()
		{
			List<object> levels = new List<object>();
			foreach (KeyValuePair<int, LevelProgress> level in m_levelData)
			{
				levels.Add(new JsonDictionary
				{
					[k_keyLevel] = level.Key,
					[k_keyScore] = level.Value.m_score,
					[k_keyStars] = level.Value.m_stars,
					[k_keyWolfPup] = level.Value.m_wolfPup
				});
			}

			List<object> boosts = new List<object>();
			foreach (BoostType boost in m_lastSelectedBoosts)
			{
				// Each boost is stored by its enum name, and Deserialize parses that name back
				// with AsEnum.
				boosts.Add(boost.ToString());
			}

			return new JsonDictionary
			{
				[k_keyLevels] = levels,
				[k_keyLastSelectedBoosts] = boosts
			};
		}

		public void Deserialize(object data)
		{
			Dictionary<string, object> dictionary = data.AsDictionary();

			// Clearing first makes loading replace the progress already held rather than merge
			// with it.
			m_levelData.Clear();
			foreach (object levelData in dictionary.GetValueOrAssert(k_keyLevels).AsList())
			{
				Dictionary<string, object> level = levelData.AsDictionary();
				// Level, score and stars must be present, but a missing wolf pup flag reads as
				// false. If a level number appears twice, the later record wins.
				m_levelData[level.GetValueOrAssert(k_keyLevel).AsInt()] = new LevelProgress
				{
					m_score = level.GetValueOrAssert(k_keyScore).AsInt(),
					m_stars = level.GetValueOrAssert(k_keyStars).AsInt(),
					m_wolfPup = level.GetValueOrDefault(k_keyWolfPup, false).AsBool()
				};
			}

			m_lastSelectedBoosts.Clear();
			// A save with no boost list loads as an empty list.
			foreach (object boost in dictionary.GetValueOrDefault(k_keyLastSelectedBoosts, new List<object>()).AsList())
			{
				m_lastSelectedBoosts.Add(boost.AsEnum<BoostType>());
			}
		}
	}
}
