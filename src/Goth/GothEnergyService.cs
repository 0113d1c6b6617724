using CoreFramework;

namespace Goth
{
	/// <summary>
	/// Refills the player's "Energy" at the rate of EnergyConfig; saved to EnergyData.json.
	/// </summary>
	public sealed class GothEnergyService : EnergyService
	{
		public GothEnergyService() : base("DefaultPlayerBank", "Energy", "EnergyData.json")
		{
		}

		protected override int GetRefillRate()
		{
			return EnergyConfig.GetEnergyRefillRate();
		}
	}
}
