using CoreFramework;
using TMPro;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// The level failed screen: the character that failed, the grind it collected, and the retry
	/// cost unless the level is free.
	/// </summary>
	public sealed class FailedUIController : MonoBehaviour
	{
		[SerializeField] private GameObject m_panel = null;
		/// <summary>
		/// Holds one portrait for each character, named after its PlayerType.
		/// </summary>
		[SerializeField] private Transform m_portraits = null;
		[SerializeField] private TextMeshProUGUI m_textGrind = null;
		[SerializeField] private GameObject m_objectRetryCost = null;

		private GothAudioService m_audioService;

		public void Initialise(LevelUIController levelUIController)
		{
			m_audioService = GlobalDirector.Service<AudioService>() as GothAudioService;
			m_panel.SetActive(false);
		}

		public void Show(PlayerType playerType, PlayerController playerController, bool freeLevel)
		{
			foreach (Transform portrait in m_portraits)
			{
				portrait.gameObject.SetActive(portrait.name == playerType.ToString());
			}

			m_textGrind.text = GlobalDirector.Service<BankService>().GetBalance("Grind", "LevelAccount").ToString();
			m_objectRetryCost.SetActive(!freeLevel);
			m_panel.SetActive(true);

			m_audioService.Play2DSound("LevelFailed");
		}
	}
}
