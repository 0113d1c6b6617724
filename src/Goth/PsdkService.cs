using System;
using CoreFramework;
using TabTale.Plugins.PSDK;

namespace Goth
{
	/// <summary>
	/// The game's side of the PSDK: starts it once and keeps what its events have reported.
	/// </summary>
	public class PsdkService : MonoSingleton<PsdkService>
	{
		/// <summary>
		/// Raised when the app comes back from the background, as energy may have refilled meanwhile.
		/// </summary>
		public static event Action OnNewEngagementState;

		private bool m_initialised = false;

		public bool SplashShown { get; private set; }
		public bool PsdkReady { get; private set; }

		/// <summary>
		/// Returns false if the PSDK could not be set up; calls after a successful one do nothing.
		/// </summary>
		public bool Initialise()
		{
			if (m_initialised)
			{
				return true;
			}

			PsdkEventSystem.Instance.onSplashRemoved += OnSplashRemoved;
			PsdkEventSystem.Instance.onPsdkReady += OnPsdkReady;
			PsdkEventSystem.Instance.onResumeEvent += OnResume;

			m_initialised = PSDKMgr.Instance.Setup();
			if (!m_initialised)
			{
				RemoveHandlers();
			}
			return m_initialised;
		}

		private void OnDestroy()
		{
			if (m_initialised)
			{
				RemoveHandlers();
			}
		}

		private void RemoveHandlers()
		{
			PsdkEventSystem.Instance.onSplashRemoved -= OnSplashRemoved;
			PsdkEventSystem.Instance.onPsdkReady -= OnPsdkReady;
			PsdkEventSystem.Instance.onResumeEvent -= OnResume;
		}

		private void OnSplashRemoved()
		{
			SplashShown = true;
		}

		private void OnPsdkReady()
		{
			PsdkReady = true;
		}

		private void OnResume(AppLifeCycleResumeState resumeState)
		{
			OnNewEngagementState.SafeInvoke();
		}
	}
}
