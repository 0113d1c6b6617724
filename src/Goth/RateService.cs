using CoreFramework;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// Adds up the player's satisfaction (kept in PlayerPrefs) and, the first time it reaches the
	/// threshold, shows the PSDK's rate-us location.
	/// </summary>
	public sealed class RateService : Service
	{
		private const string k_rateLocation = "rateUs";
		private const string k_prefSatisfaction = "RateSatisfaction";
		private const string k_prefRatePrompted = "RatePrompted";
		private const int k_smallSatisfaction = 1;
		private const int k_largeSatisfaction = 5;
		private const int k_satisfactionToRate = 10;

		public void AddSmallSatisfaction()
		{
			AddSatisfaction(k_smallSatisfaction);
		}

		public void AddLargeSatisfaction()
		{
			AddSatisfaction(k_largeSatisfaction);
		}

		private void AddSatisfaction(int amount)
		{
			if (PlayerPrefs.GetInt(k_prefRatePrompted) != 0)
			{
				return;
			}
			int satisfaction = PlayerPrefs.GetInt(k_prefSatisfaction) + amount;
			PlayerPrefs.SetInt(k_prefSatisfaction, satisfaction);
			if (satisfaction >= k_satisfactionToRate)
			{
				PlayerPrefs.SetInt(k_prefRatePrompted, 1);
				GlobalDirector.Service<LocationService>().TryShowLocation(k_rateLocation);
			}
		}
	}
}
