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
    }
}

namespace TabTale.Plugins.PSDK {
    public enum AppLifeCycleResumeState { ALCRS_NONE, ALCRS_RESUME, ALCRS_NEW_SESSION, ALCRS_RESTART_APP }

    public sealed class PsdkEventSystem {
        static PsdkEventSystem s_instance;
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
        public readonly HashSet<string> shownLocations = new HashSet<string>();

        public void ShowLocation(string location, RectTransform rectTransform, Camera camera) {
            shownLocations.Add(location);
            TabTale.PsdkLog.calls.Add("ShowLocation:" + location);
        }

        public void HideLocation(string location) {
            shownLocations.Remove(location);
            TabTale.PsdkLog.calls.Add("HideLocation:" + location);
        }
    }

    public sealed class PSDKMgr {
        static PSDKMgr s_instance;
        public static PSDKMgr Instance { get { return s_instance ?? (s_instance = new PSDKMgr()); } }

        readonly NativeCampaign m_nativeCampaign = new NativeCampaign();

        public void AppIsReady() { TabTale.PsdkLog.calls.Add("AppIsReady"); }
        public NativeCampaign GetNativeCampaign() { return m_nativeCampaign; }
    }
}
