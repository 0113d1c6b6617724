using CoreFramework;
using TabTale.Plugins.PSDK;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// Opens the store, at the section of an IAP type, through the PSDK's billing.
	/// </summary>
	public sealed class IAPService : Service
	{
		private bool m_storeOpen;
		private int m_storeClosedFrame = -1;

		public override void OnCompleteInitialisation()
		{
			PSDKMgr.Instance.GetBilling().onStoreClosed += OnStoreClosed;
		}

		public override void OnUnregister()
		{
			PSDKMgr.Instance.GetBilling().onStoreClosed -= OnStoreClosed;
		}

		public void ShowStore(IAPType section)
		{
			m_storeOpen = true;
			PSDKMgr.Instance.GetBilling().ShowStore(section.ToString());
		}

		/// <summary>
		/// True while the store is open and on the frame it closes and the next, so that the back
		/// press that closed it does nothing else.
		/// </summary>
		public bool WasStoreJustDismissed()
		{
			return m_storeOpen || Time.frameCount - m_storeClosedFrame <= 1;
		}

		private void OnStoreClosed()
		{
			m_storeOpen = false;
			m_storeClosedFrame = Time.frameCount;
		}
	}
}
