using System.Collections.Generic;

namespace Goth
{
	/// <summary>
	/// The store's item types as loot box items see them, and the sprite of each in the "UI" text
	/// sprite sheet.
	/// </summary>
	public sealed class IAPData
	{
		public static readonly Dictionary<IAPType, string> k_iapTypeSprites = new Dictionary<IAPType, string>
		{
			{ IAPType.Grind, "Grind" },
			{ IAPType.Premium, "Premium" },
			{ IAPType.BoostHP, "BoostHP" },
			{ IAPType.BoostHoover, "BoostHoover" },
			{ IAPType.BoostSeeker, "BoostSeeker" },
			{ IAPType.Energy, "Energy" },
			{ IAPType.InfiniteEnergy, "Energy" },
			{ IAPType.Key, "Key" }
		};

		/// <summary>
		/// Characters have no store type of their own and come back as Heroes.
		/// </summary>
		public static IAPType LootBoxItemToIAP(LootBoxData.LootBoxItem item)
		{
			switch (item)
			{
				case LootBoxData.LootBoxItem.Grind:
					return IAPType.Grind;
				case LootBoxData.LootBoxItem.Premium:
					return IAPType.Premium;
				case LootBoxData.LootBoxItem.BoostHealth:
					return IAPType.BoostHP;
				case LootBoxData.LootBoxItem.BoostHoover:
					return IAPType.BoostHoover;
				case LootBoxData.LootBoxItem.BoostSeeker:
					return IAPType.BoostSeeker;
				case LootBoxData.LootBoxItem.Boost:
					return IAPType.Boost;
				case LootBoxData.LootBoxItem.Energy:
					return IAPType.Energy;
				case LootBoxData.LootBoxItem.InfiniteEnergy:
					return IAPType.InfiniteEnergy;
				case LootBoxData.LootBoxItem.Key:
					return IAPType.Key;
				default:
					return IAPType.Heroes;
			}
		}
	}
}
