using TMPro;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// Asks the player to confirm a purchase of the given cost. The buttons only raise the events;
	/// the listener charges and dismisses.
	/// </summary>
	public sealed class PurchaseConfirmationDialog : GothDialogView
	{
		public delegate void PurchaseConfirmationDelegate(PurchaseConfirmationDialog dialog);
		public event PurchaseConfirmationDelegate OnPurchaseConfirmed;
		public event PurchaseConfirmationDelegate OnPurchaseCancelled;

		[SerializeField]
		private TextMeshProUGUI m_textCost = null;

		public void Refresh(int cost)
		{
			m_textCost.text = cost.ToString();
		}

		public void TriggerConfirm()
		{
			m_audioService.Play2DSound("ButtonSelect_Positive");
			if (OnPurchaseConfirmed != null)
			{
				OnPurchaseConfirmed(this);
			}
		}

		public void TriggerCancel()
		{
			m_audioService.Play2DSound("ButtonSelect_Negative");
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
