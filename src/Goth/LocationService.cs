using System;
using System.Collections.Generic;
using CoreFramework;
using TabTale.Plugins.PSDK;

namespace Goth
{
	/// <summary>
	/// Shows PSDK locations (interstitials, more apps, rate us). onComplete runs once the shown
	/// location closes, or at once when the location has nothing ready to show.
	/// </summary>
	public sealed class LocationService : Service
	{
		private Dictionary<string, Action> m_onLocationClosed = new Dictionary<string, Action>();

		public override void OnCompleteInitialisation()
		{
			PSDKMgr.Instance.GetLocationManager().onLocationClosed += OnLocationClosed;
		}

		public override void OnUnregister()
		{
			PSDKMgr.Instance.GetLocationManager().onLocationClosed -= OnLocationClosed;
		}

		public void TryShowLocation(string location, Action onComplete = null)
		{
			LocationManager locationManager = PSDKMgr.Instance.GetLocationManager();
			if (!locationManager.IsLocationReady(location))
			{
				onComplete.SafeInvoke();
				return;
			}
			m_onLocationClosed[location] = onComplete;
			locationManager.Show(location);
		}

		private void OnLocationClosed(string location)
		{
			Action onComplete;
			if (m_onLocationClosed.TryGetValue(location, out onComplete))
			{
				m_onLocationClosed.Remove(location);
				onComplete.SafeInvoke();
			}
		}
	}
}
