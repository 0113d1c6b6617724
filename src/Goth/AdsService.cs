using System;
using System.Collections.Generic;
using CoreFramework;
using CoreFramework.Json;
using TabTale.Plugins.PSDK;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// Rewarded ads through the PSDK. After a rewarded ad of a type, that type regenerates for its
	/// period from Metadata/AdsServiceData before it is offered again.
	/// </summary>
	public sealed class AdsService : Service
	{
		public enum AdType
		{
			RushBuild
		}

		private const string k_dataPath = "Metadata/AdsServiceData";
		private const string k_keyRegenPeriods = "RegenPeriods";

		private TimeService m_timeService;
		private Dictionary<AdType, DateTime> m_regenEnds = new Dictionary<AdType, DateTime>();
		private AdType m_shownType;
		private Action<bool> m_onShownAdClosed;

		public override void OnCompleteInitialisation()
		{
			m_timeService = GlobalDirector.Service<TimeService>();
			PSDKMgr.Instance.GetRewardedAds().onAdClosed += OnAdClosed;
		}

		public override void OnUnregister()
		{
			PSDKMgr.Instance.GetRewardedAds().onAdClosed -= OnAdClosed;
		}

		public bool AreAdsReady()
		{
			return PSDKMgr.Instance.GetRewardedAds().IsAdReady();
		}

		public bool IsAdTypeRegenerating(AdType adType)
		{
			DateTime regenEnd;
			return m_regenEnds.TryGetValue(adType, out regenEnd) && m_timeService.GetUTCNow() < regenEnd;
		}

		/// <summary>
		/// onClosed gets whether the ad was watched to its reward; false at once when no ad can be
		/// shown.
		/// </summary>
		public void ShowRewardedAd(AdType adType, Action<bool> onClosed)
		{
			if (!PSDKMgr.Instance.GetRewardedAds().ShowAd())
			{
				onClosed(false);
				return;
			}
			m_shownType = adType;
			m_onShownAdClosed = onClosed;
		}

		private void OnAdClosed(bool rewarded)
		{
			Action<bool> onClosed = m_onShownAdClosed;
			m_onShownAdClosed = null;
			if (onClosed == null)
			{
				return;
			}
			if (rewarded)
			{
				m_regenEnds[m_shownType] = m_timeService.GetUTCNow().AddSeconds(GetRegenPeriod(m_shownType));
			}
			onClosed(rewarded);
		}

		private static int GetRegenPeriod(AdType adType)
		{
			TextAsset data = Resources.Load<TextAsset>(k_dataPath);
			return JsonWrapper.ParseJsonFromTextAsset(data).AsDictionary().GetValueOrAssert(k_keyRegenPeriods).AsDictionary().GetValueOrAssert(adType.ToString()).AsInt();
		}
	}
}
