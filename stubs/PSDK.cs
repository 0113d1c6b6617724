// Stand-in for the TabTale PSDK (TabTale, TabTale.Plugins.PSDK: app life cycle, ads, analytics,
// billing, native campaigns). It shows no ad, takes no payment and sends nothing: it records
// what it is asked, and the host raises its events (splash removed, ready, resume).
using System;
using System.Collections.Generic;

using UnityEngine;

namespace TabTale {
    /// <summary>What the PSDK stand-in was asked to do, in order.</summary>
    public static class PsdkLog {
        public static readonly List<string> calls = new List<string>();

        static PsdkLog() { Engine.OnReset += calls.Clear; }
    }
}

namespace TabTale.Plugins.PSDK {
    public enum AppLifeCycleResumeState { ALCRS_NONE, ALCRS_RESUME, ALCRS_NEW_SESSION, ALCRS_RESTART_APP }

    public sealed class PsdkEventSystem {
        static PsdkEventSystem s_instance;
        static PsdkEventSystem() { Engine.OnReset += () => s_instance = null; }
        public static PsdkEventSystem Instance { get { return s_instance ?? (s_instance = new PsdkEventSystem()); } }

        public event Action onSplashRemoved;
        public event Action onPsdkReady;
        public event Action<AppLifeCycleResumeState> onResumeEvent;

        /// <summary>The host's side: what the device's PSDK would report.</summary>
        public void RaiseSplashRemoved() { onSplashRemoved?.Invoke(); }
        public void RaisePsdkReady() { onPsdkReady?.Invoke(); }
        public void RaiseResume(AppLifeCycleResumeState state) { onResumeEvent?.Invoke(state); }
    }

    /// <summary>Places campaigns at named locations; it fetches and shows nothing, and records what is shown.</summary>
    public sealed class NativeCampaign {
        public void ShowLocation(string location, RectTransform rectTransform, Camera camera) { TabTale.PsdkLog.calls.Add("ShowLocation:" + location); }
        public void HideLocation(string location) { TabTale.PsdkLog.calls.Add("HideLocation:" + location); }
    }

    /// <summary>Sends nothing: records each event with its parameters.</summary>
    public sealed class PsdkAnalytics {
        public readonly List<KeyValuePair<string, IDictionary<string, object>>> sent = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public void LogEvent(string eventName, IDictionary<string, object> eventParams, bool timed) {
            sent.Add(new KeyValuePair<string, IDictionary<string, object>>(eventName, eventParams));
        }
    }

    /// <summary>Fetches no ad: none is ready unless the host sets adReady, and a shown ad ends only when the host closes it.</summary>
    public sealed class RewardedAds {
        public bool adReady;
        public event Action<bool> onAdClosed;

        public bool IsAdReady() { return adReady; }

        /// <summary>Answers whether an ad is shown.</summary>
        public bool ShowAd() { TabTale.PsdkLog.calls.Add("ShowRewardedAd"); return adReady; }

        public void RaiseAdClosed(bool rewarded) { onAdClosed?.Invoke(rewarded); }
    }

    /// <summary>Interstitial and cross-promotion locations: none is ready unless the host adds it to readyLocations.</summary>
    public sealed class LocationManager {
        public readonly HashSet<string> readyLocations = new HashSet<string>();
        public event Action<string> onLocationClosed;

        public bool IsLocationReady(string location) { return readyLocations.Contains(location); }
        public void Show(string location) { TabTale.PsdkLog.calls.Add("ShowInterstitial:" + location); }
        public void RaiseLocationClosed(string location) { onLocationClosed?.Invoke(location); }
    }

    /// <summary>The store: it sells nothing; it stays open until the host closes it.</summary>
    public sealed class Billing {
        public event Action onStoreClosed;

        public void ShowStore(string section) { TabTale.PsdkLog.calls.Add("ShowStore:" + section); }
        public void RaiseStoreClosed() { onStoreClosed?.Invoke(); }
    }

    public sealed class PSDKMgr {
        static PSDKMgr s_instance;
        static PSDKMgr() { Engine.OnReset += () => s_instance = null; }
        public static PSDKMgr Instance { get { return s_instance ?? (s_instance = new PSDKMgr()); } }

        readonly NativeCampaign m_nativeCampaign = new NativeCampaign();
        readonly PsdkAnalytics m_analytics = new PsdkAnalytics();
        readonly RewardedAds m_rewardedAds = new RewardedAds();
        readonly LocationManager m_locationManager = new LocationManager();
        readonly Billing m_billing = new Billing();

        /// <summary>Starts the PSDK: the stand-in records it and answers that it started.</summary>
        public bool Setup() { TabTale.PsdkLog.calls.Add("Setup"); return true; }
        public void AppIsReady() { TabTale.PsdkLog.calls.Add("AppIsReady"); }
        public NativeCampaign GetNativeCampaign() { return m_nativeCampaign; }
        public PsdkAnalytics GetAnalytics() { return m_analytics; }
        public RewardedAds GetRewardedAds() { return m_rewardedAds; }
        public LocationManager GetLocationManager() { return m_locationManager; }
        public Billing GetBilling() { return m_billing; }
    }
}
