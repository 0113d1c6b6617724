namespace Goth
{
	/// <summary>
	/// The Premium price of one boost of each type.
	/// </summary>
	public static class BoosterConfig
	{
		private const int k_premiumCostHP = 5;
		private const int k_premiumCostHoover = 8;
		private const int k_premiumCostSeeker = 10;

		public static int GetPremiumCostForBoosterType(BoostType boostType)
		{
			switch (boostType)
			{
				case BoostType.HP:
					return k_premiumCostHP;
				case BoostType.Hoover:
					return k_premiumCostHoover;
				default:
					return k_premiumCostSeeker;
			}
		}
	}
}
