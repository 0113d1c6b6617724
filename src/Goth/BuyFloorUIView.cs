using CoreFramework;
using TMPro;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// Sits at the lowest locked floor and shows the stars it needs: each floor past the unlocked
	/// ones costs m_starsPerFloor more. Once the star total covers it the unlock button shows, and
	/// a confirmed purchase goes to the scene controller.
	/// </summary>
	public sealed class BuyFloorUIView : MonoBehaviour
	{
		private const string k_prefabPathConfirmDialog = "Prefabs/Dialogs/PurchaseConfirmationDialog";

		[SerializeField]
		private int m_starsPerFloor = 10;
		[SerializeField]
		private TextMeshProUGUI m_textStars = null;
		[SerializeField]
		private GameObject m_objectLocked = null;
		[SerializeField]
		private GameObject m_objectUnlock = null;

		private HotelSceneController m_sceneController;
		private GothDialogService m_dialogService;
		private PurchaseConfirmationDialog m_confirmDialog;

		public void Initialise(HotelSceneController sceneController)
		{
			m_sceneController = sceneController;
			m_dialogService = GlobalDirector.Service<DialogService>() as GothDialogService;

			GameObject dialogObject = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathConfirmDialog, m_dialogService.DialogContainer);
			m_confirmDialog = dialogObject.GetComponentOrAssert<PurchaseConfirmationDialog>();
			m_confirmDialog.Initialise(m_dialogService);
			dialogObject.SetActive(false);
		}

		/// <summary>
		/// The dialog lives in the dialog container, which outlasts the scene.
		/// </summary>
		private void OnDestroy()
		{
			if (m_confirmDialog != null)
			{
				Destroy(m_confirmDialog.gameObject);
			}
		}

		public void Refresh(Vector3 position)
		{
			transform.localPosition = position;
			CheckForFloorUnlock();
		}

		public void CheckForFloorUnlock()
		{
			int requiredStars = GetRequiredStars();
			int totalStars = m_sceneController.m_progressionService.GetTotalStars();
			m_textStars.text = totalStars + "/" + requiredStars;
			m_objectLocked.SetActive(totalStars < requiredStars);
			m_objectUnlock.SetActive(totalStars >= requiredStars);
		}

		public void TriggerBuyFloor()
		{
			if (!m_objectUnlock.activeSelf || !m_sceneController.IsIdleState())
			{
				return;
			}

			m_sceneController.TriggerPurchaseFloor();
			m_confirmDialog.Refresh(GetRequiredStars());
			m_confirmDialog.OnPurchaseConfirmed += m_sceneController.OnPurchaseFloorConfirmed;
			m_confirmDialog.OnPurchaseCancelled += m_sceneController.OnPurchaseFloorCancelled;
			m_dialogService.PushPriorityDialog(m_confirmDialog);
		}

		private int GetRequiredStars()
		{
			return m_sceneController.m_hotelDataService.HotelData.GetUnlockableFloorIndex() * m_starsPerFloor;
		}
	}
}
