using System;
using CoreFramework;
using TMPro;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// The level failed screen: the character that failed, the grind it collected, and the energy
	/// a retry costs unless the level is free. Its buttons raise retry or quit.
	/// </summary>
	public sealed class FailedUIController : MonoBehaviour
	{
		public event Action OnRetryClicked;
		public event Action OnQuitClicked;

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

		public void TriggerRetry()
		{
			m_audioService.Play2DSound("ButtonSelect_Positive");
			OnRetryClicked.SafeInvoke();
		}

		public void TriggerQuit()
		{
			m_audioService.Play2DSound("ButtonSelect_Negative");
			OnQuitClicked.SafeInvoke();
		}
	}
}
