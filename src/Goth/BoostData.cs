using System.Collections.Generic;
using CoreFramework;
using CoreFramework.Json;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// A boost that can be taken into a level: its id is the boost type's name (also its bank id),
	/// the level that unlocks it, its icon prefab and its "Game" localisation keys.
	/// </summary>
	public sealed class BoostData : IMetaDataSerializable
	{
		private const string k_keyId = "Id";
		private const string k_keyLevelUnlocked = "LevelUnlocked";
		private const string k_keyIcon = "Icon";
		private const string k_keyTitle = "Title";
		private const string k_keyDescription = "Description";

		public string m_id { get; private set; }
		public BoostType m_boostType { get; private set; }
		public int m_levelUnlocked { get; private set; }
		public string m_prefabPathIcon { get; private set; }
		public string m_localisationKey { get; private set; }
		public string m_descriptionKey { get; private set; }

		public object Serialize()
		{
			Debug.LogError("Boost data should not be serialised");
			return null;
		}

		public void Deserialize(object data)
		{
			Dictionary<string, object> dictionary = data.AsDictionary();

			m_id = dictionary.GetValueOrAssert(k_keyId).AsString();
			m_boostType = m_id.AsEnum<BoostType>();
			m_levelUnlocked = dictionary.GetValueOrAssert(k_keyLevelUnlocked).AsInt();
			m_prefabPathIcon = dictionary.GetValueOrAssert(k_keyIcon).AsString();
			m_localisationKey = dictionary.GetValueOrAssert(k_keyTitle).AsString();
			m_descriptionKey = dictionary.GetValueOrAssert(k_keyDescription).AsString();
		}
	}
}
