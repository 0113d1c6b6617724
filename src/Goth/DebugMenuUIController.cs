using CoreFramework;
using TMPro;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// The level's debug menu: it names the level and grants score or shrunken heads to the level
	/// account; the game is paused while it is open.
	/// </summary>
	public sealed class DebugMenuUIController : MonoBehaviour
	{
		private const int k_debugScore = 1000;

		[SerializeField] private TextMeshProUGUI m_textLevelName = null;

		private LevelUIController m_levelUIController;
		private BankAccount m_levelAccount;

		public void Initialise(LocalDirector localDirector, LevelUIController levelUIController, string levelName)
		{
			m_levelUIController = levelUIController;
			m_levelAccount = GlobalDirector.Service<BankService>().GetAccount("LevelAccount");
			m_textLevelName.text = levelName;
		}

		public void TriggerShow()
		{
			m_levelUIController.TriggerDebugUI();
		}

		public void TriggerClose()
		{
			m_levelUIController.TriggerGameUI();
		}

		public void TriggerAddScore()
		{
			m_levelAccount.Deposit("Score", k_debugScore);
		}

		public void TriggerAddShrunkenHead()
		{
			m_levelAccount.Deposit("ShrunkenHead", 1);
		}
	}
}
