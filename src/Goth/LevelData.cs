using System.Collections.Generic;
using CoreFramework;
using CoreFramework.Json;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// A level as the level scene starts it: its number (also its id), name and objective targets;
	/// a target of 0 means the level has no such objective.
	/// </summary>
	public sealed class LevelData : IMetaDataSerializable
	{
		private const string k_keyLevel = "Level";
		private const string k_keyName = "Name";
		private const string k_keyScore = "Score";
		private const string k_keyHeads = "Heads";
		private const string k_keyTime = "Time";

		public string m_id { get; private set; }
		public int m_levelNumber { get; private set; }
		public string m_name { get; private set; }
		public int m_targetScore { get; private set; }
		public int m_targetCollect { get; private set; }
		public float m_targetTime { get; private set; }

		public object Serialize()
		{
			Debug.LogError("Level data should not be serialised");
			return null;
		}

		public void Deserialize(object data)
		{
			Dictionary<string, object> dictionary = data.AsDictionary();

			m_levelNumber = dictionary.GetValueOrAssert(k_keyLevel).AsInt();
			m_id = m_levelNumber.ToString();
			m_name = dictionary.GetValueOrAssert(k_keyName).AsString();
			m_targetScore = dictionary.GetValueOrDefault(k_keyScore, 0).AsInt();
			m_targetCollect = dictionary.GetValueOrDefault(k_keyHeads, 0).AsInt();
			m_targetTime = dictionary.GetValueOrDefault(k_keyTime, 0).AsFloat();
		}
	}
}
