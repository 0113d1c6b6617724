using System.Collections.Generic;
using CoreFramework.Json;

namespace Goth
{
	/// <summary>
	/// Builds the entries of analytics transactions and rewards.
	/// </summary>
	public static class AnalyticsUtils
	{
		public static Dictionary<string, object> CreateVirtualCurrencyItem(string currencyType, string currencyName, int amount)
		{
			return new JsonDictionary
			{
				{ "virtualCurrencyType", currencyType },
				{ "virtualCurrencyName", currencyName },
				{ "virtualCurrencyAmount", amount }
			};
		}

		public static Dictionary<string, object> CreateTransactionItem(string itemName, string itemType, int quantity)
		{
			return new JsonDictionary
			{
				{ "itemName", itemName },
				{ "itemType", itemType },
				{ "itemQuantity", quantity }
			};
		}

		/// <summary>
		/// The item's name, with the count when there is more than one, e.g. "Grind_100".
		/// </summary>
		public static string GetItemName(LootBoxData.LootBoxItem itemType, int count)
		{
			return count > 1 ? string.Format("{0}_{1}", itemType, count) : itemType.ToString();
		}
	}
}
