using System.Collections.Generic;
using CoreFramework.Json;

namespace Goth
{
	/// <summary>
	/// One entry of a loot box table: the item, how many are given and its weight in the draw.
	/// </summary>
	public sealed class LootBoxContentsData
	{
		private const string k_keyItemType = "ItemType";
		private const string k_keyCount = "Count";
		private const string k_keyWeight = "Weight";

		public LootBoxData.LootBoxItem m_itemType;
		public int m_count;
		public int m_weight;

		public void Deserialize(object data)
		{
			Dictionary<string, object> dict = JsonWrapper.AsDictionary(data);
			m_itemType = JsonWrapper.AsEnum<LootBoxData.LootBoxItem>(JsonWrapper.GetValueOrAssert(dict, k_keyItemType));
			m_count = JsonWrapper.AsInt(JsonWrapper.GetValueOrAssert(dict, k_keyCount));
			m_weight = JsonWrapper.AsInt(JsonWrapper.GetValueOrAssert(dict, k_keyWeight));
		}
	}
}
