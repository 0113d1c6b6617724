using CoreFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Goth
{
	/// <summary>
	/// One item of the decor catalog: its name and Grind cost; a click asks the scene controller
	/// to preview the item, or to open the store when it is too dear.
	/// </summary>
	public sealed class DecorUIElementView : MonoBehaviour
	{
		private static readonly Color k_colourUnaffordable = new Color(1.0f, 0.3f, 0.3f);

		[SerializeField]
		private TextMeshProUGUI m_textName = null;
		[SerializeField]
		private TextMeshProUGUI m_textCost = null;
		[SerializeField]
		private GameObject m_objectTutorialDarken = null;
		[SerializeField]
		private Button m_button = null;

		private HotelSceneController m_sceneController;
		private DecorData m_decorData;

		public DecorData DecorData { get { return m_decorData; } }

		public void Initialise(HotelSceneController sceneController, ProgressionService progressionService, DecorData decorData, string localisedName)
		{
			m_sceneController = sceneController;
			m_decorData = decorData;
			m_textName.text = localisedName;
			m_textCost.text = decorData.m_grindCost.ToString();
			SetTutorialDarkenState(false);
		}

		/// <summary>
		/// Called each time the catalog opens for a slot: the cost shows in the unaffordable colour
		/// when the player's Grind does not cover it.
		/// </summary>
		public void Refresh(HotelSceneController.RenovationTarget renovationTarget)
		{
			BankAccount account = GlobalDirector.Service<BankService>().GetAccount("DefaultPlayerBank");
			m_textCost.color = account.CanAfford("Grind", m_decorData.m_grindCost) ? Color.white : k_colourUnaffordable;
		}

		public void SetTutorialDarkenState(bool state)
		{
			m_objectTutorialDarken.SetActive(state);
			m_button.interactable = !state;
		}

		public void TriggerClicked()
		{
			m_sceneController.TriggerPurchaseDecor(m_decorData.m_id, m_decorData.m_grindCost);
		}
	}
}
