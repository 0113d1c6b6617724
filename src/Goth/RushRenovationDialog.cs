using TMPro;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// Offers to finish the running renovation at once, for Premium or by watching a rewarded ad
	/// (offered only while the rush ad is ready). Each button dismisses the dialog and raises its
	/// event.
	/// </summary>
	public sealed class RushRenovationDialog : GothDialogView
	{
		public delegate void RushRenovationDelegate(RushRenovationDialog dialog);
		public event RushRenovationDelegate OnPurchaseConfirmed;
		public event RushRenovationDelegate OnWatchAdConfirmed;
		public event RushRenovationDelegate OnPurchaseCancelled;

		[SerializeField]
		private TextMeshProUGUI m_textCost = null;
		[SerializeField]
		private GameObject m_objectWatchAd = null;

		public void Refresh(int premiumCost)
		{
			m_textCost.text = premiumCost.ToString();

			AdsService adsService = CoreFramework.GlobalDirector.Service<AdsService>();
			m_objectWatchAd.SetActive(adsService.AreAdsReady() && !adsService.IsAdTypeRegenerating(AdsService.AdType.RushBuild));
		}

		public void TriggerPurchase()
		{
			m_audioService.Play2DSound("ButtonSelect_Positive");
			TriggerDismiss();
			if (OnPurchaseConfirmed != null)
			{
				OnPurchaseConfirmed(this);
			}
		}

		public void TriggerWatchAd()
		{
			m_audioService.Play2DSound("ButtonSelect_Positive");
			TriggerDismiss();
			if (OnWatchAdConfirmed != null)
			{
				OnWatchAdConfirmed(this);
			}
		}

		public void TriggerCancel()
		{
			m_audioService.Play2DSound("ButtonSelect_Negative");
			TriggerDismiss();
			if (OnPurchaseCancelled != null)
			{
				OnPurchaseCancelled(this);
			}
		}

		protected override void OnBackButtonPressed()
		{
			if (IsRevealed())
			{
				TriggerCancel();
			}
		}
	}
}
