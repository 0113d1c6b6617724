using CoreFramework;
using TMPro;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// The level's top bar: level number, the playing character, its health, the score, grind and
	/// shrunken heads of "LevelAccount" and the level time, refreshed every frame; its buttons open
	/// the pause screen and the debug menu.
	/// </summary>
	public sealed class TopHUDController : MonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI m_textLevel = null;
		[SerializeField] private TextMeshProUGUI m_textHealth = null;
		[SerializeField] private TextMeshProUGUI m_textScore = null;
		[SerializeField] private TextMeshProUGUI m_textGrind = null;
		[SerializeField] private TextMeshProUGUI m_textHeads = null;
		[SerializeField] private TextMeshProUGUI m_textTime = null;
		/// <summary>
		/// Holds one portrait for each character, named after its PlayerType.
		/// </summary>
		[SerializeField] private Transform m_portraits = null;

		private BankAccount m_levelAccount;
		private LevelTimeService m_timeService;
		private PlayerController m_player;
		private PauseScreenView m_pauseScreenView;
		private DebugMenuUIController m_debugMenu;

		public void Initialise(LocalDirector localDirector, PlayerController player, PlayerType playerType, PauseScreenView pauseScreenView,
		                       DebugMenuUIController debugMenu, LevelData levelData)
		{
			m_levelAccount = GlobalDirector.Service<BankService>().GetAccount("LevelAccount");
			m_timeService = localDirector.GetService<LevelTimeService>();
			m_player = player;
			m_pauseScreenView = pauseScreenView;
			m_debugMenu = debugMenu;

			m_textLevel.text = levelData.m_levelNumber.ToString();
			foreach (Transform portrait in m_portraits)
			{
				portrait.gameObject.SetActive(portrait.name == playerType.ToString());
			}

			Refresh();
		}

		private void Update()
		{
			Refresh();
		}

		private void Refresh()
		{
			m_textHealth.text = Mathf.CeilToInt(m_player.Character._health.CurrentHealth).ToString();
			m_textScore.text = m_levelAccount.GetBalance("Score").ToString();
			m_textGrind.text = m_levelAccount.GetBalance("Grind").ToString();
			m_textHeads.text = m_levelAccount.GetBalance("ShrunkenHead").ToString();
			m_textTime.text = TimeUtils.GetFormattedTime(m_timeService.GetCurrentTime());
		}

		public void TriggerPause()
		{
			m_pauseScreenView.OnPausePressed();
		}

		public void TriggerDebugMenu()
		{
			m_debugMenu.TriggerShow();
		}
	}
}
