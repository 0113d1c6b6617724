using CoreFramework.Json;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// Energy settings, from Metadata/EnergyConfig.
	/// </summary>
	public static class EnergyConfig
	{
		private const string k_configPath = "Metadata/EnergyConfig";
		private const string k_keyRefillRate = "RefillRate";

		/// <summary>
		/// Seconds for one energy to refill.
		/// </summary>
		public static int GetEnergyRefillRate()
		{
			TextAsset config = Resources.Load<TextAsset>(k_configPath);
			return JsonWrapper.ParseJsonFromTextAsset(config).AsDictionary().GetValueOrAssert(k_keyRefillRate).AsInt();
		}
	}
}
