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
			Dictionary<string, object> dict = data.AsDictionary();
			m_itemType = dict.GetValueOrAssert(k_keyItemType).AsEnum<LootBoxData.LootBoxItem>();
			m_count = dict.GetValueOrAssert(k_keyCount).AsInt();
			m_weight = dict.GetValueOrAssert(k_keyWeight).AsInt();
		}
	}
}
