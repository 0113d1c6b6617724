using CoreFramework.Json;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// When interstitials show, from Metadata/InterstitialConfig; quits are counted in PlayerPrefs.
	/// </summary>
	public static class InterstitialConfig
	{
		private const string k_configPath = "Metadata/InterstitialConfig";
		private const string k_keyQuitsPerInterstitial = "QuitsPerInterstitial";
		private const string k_prefQuitCount = "InterstitialQuitCount";

		/// <summary>
		/// Counts this quit; true on every QuitsPerInterstitial-th one.
		/// </summary>
		public static bool ShouldShowInterstitialOnQuit()
		{
			TextAsset config = Resources.Load<TextAsset>(k_configPath);
			int quitsPerInterstitial = JsonWrapper.ParseJsonFromTextAsset(config).AsDictionary().GetValueOrAssert(k_keyQuitsPerInterstitial).AsInt();
			int quitCount = PlayerPrefs.GetInt(k_prefQuitCount) + 1;
			PlayerPrefs.SetInt(k_prefQuitCount, quitCount);
			return quitCount % quitsPerInterstitial == 0;
		}
	}
}
