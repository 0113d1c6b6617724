using System.Collections.Generic;
using CoreFramework;
using CoreFramework.Json;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// A loot box: its id and the weighted table it draws one item from.
	/// </summary>
	public sealed class LootBoxData : IMetaDataSerializable
	{
		/// <summary>
		/// Boost and Character only group table entries for display; no table holds them.
		/// </summary>
		public enum LootBoxItem
		{
			Grind,
			Premium,
			BoostHealth,
			BoostHoover,
			BoostSeeker,
			Energy,
			InfiniteEnergy,
			Key,
			CharacterHank,
			CharacterWendy,
			CharacterPedro,
			Boost,
			Character
		}

		private const string k_keyId = "Id";
		private const string k_keyContents = "Contents";

		public string m_id { get; private set; }
		public List<LootBoxContentsData> m_contents = new List<LootBoxContentsData>();

		/// <summary>
		/// Draws one entry with a chance of its weight over the table's total weight.
		/// </summary>
		public LootBoxContentsData GetRandomizedItem()
		{
			int totalWeight = 0;
			foreach (LootBoxContentsData item in m_contents)
			{
				totalWeight += item.m_weight;
			}

			int roll = Random.Range(0, totalWeight);
			foreach (LootBoxContentsData item in m_contents)
			{
				roll -= item.m_weight;
				if (roll < 0)
				{
					return item;
				}
			}

			Debug.LogErrorFormat("Loot box '{0}' has nothing to draw", m_id);
			return null;
		}

		public object Serialize()
		{
			Debug.LogError("Loot box data should not be serialised");
			return null;
		}

		public void Deserialize(object data)
		{
			Dictionary<string, object> dict = data.AsDictionary();
			m_id = dict.GetValueOrAssert(k_keyId).AsString();
			m_contents.Clear();
			foreach (object entry in dict.GetValueOrAssert(k_keyContents).AsList())
			{
				LootBoxContentsData item = new LootBoxContentsData();
				item.Deserialize(entry);
				m_contents.Add(item);
			}
		}
	}
}
