using System.Collections.Generic;
using CoreFramework;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Goth
{
	/// <summary>
	/// The level's flow: the boost picker first, then play, and leaving by retry (the level scene
	/// again) or quit (level select) from the pause screen or the success ceremony.
	/// </summary>
	public sealed class LevelController : Entity
	{
		private enum State { BoostSelection, Gameplay, Exit }

		private const string k_sceneLevelSelect = "LevelSelect";

		private readonly LevelData m_levelData;
		private readonly PlayerController m_player;
		private readonly LevelUIController m_levelUIController;
		private State m_state = State.BoostSelection;

		public LevelController(LocalDirector localDirector, LevelData levelData, PlayerController player, LevelUIController levelUIController)
			: base(localDirector)
		{
			m_levelData = levelData;
			m_player = player;
			m_levelUIController = levelUIController;
		}

		/// <summary>
		/// Runs once the level UI is built: listens to the boost picker and the success ceremony, and
		/// opens the boost picker.
		/// </summary>
		public void Initialise()
		{
			m_levelUIController.SuccessUIController.OnLevelRetry += Retry;
			m_levelUIController.SuccessUIController.OnLevelQuit += QuitToLevelSelect;
			m_levelUIController.BoostSelectionUIController.OnPlayPressed += OnPlayPressed;

			m_levelUIController.TriggerBoostSelectionUI();
		}

		public PlayerController GetPlayer()
		{
			return m_player;
		}

		public string GetLevelName()
		{
			return m_levelData.m_name;
		}

		public int GetLevelNumber()
		{
			return m_levelData.m_levelNumber;
		}

		public bool IsGameplayState()
		{
			return m_state == State.Gameplay;
		}

		public void OnRetryFromPauseScreen()
		{
			Retry();
		}

		/// <summary>
		/// The pause screen leaves for level select itself; the level only stops.
		/// </summary>
		public void OnQuitRequested()
		{
			m_state = State.Exit;
		}

		/// <summary>
		/// The chosen boosts are used up and remembered as the last selection; the level time starts.
		/// Only the first Play counts: a press during the picker's hide clip does nothing.
		/// </summary>
		private void OnPlayPressed(List<BoostType> selectedBoosts)
		{
			if (m_state != State.BoostSelection)
			{
				return;
			}

			BankAccount playerAccount = GlobalDirector.Service<BankService>().GetAccount("DefaultPlayerBank");
			foreach (BoostType boost in selectedBoosts)
			{
				playerAccount.Withdraw(boost.ToString(), 1);
			}

			ProgressionService progressionService = GlobalDirector.Service<ProgressionService>();
			progressionService.ProgressionData.m_lastSelectedBoosts = new List<BoostType>(selectedBoosts);
			progressionService.Save();

			m_state = State.Gameplay;
			m_localDirector.GetService<LevelTimeService>().StartPlay();
			m_levelUIController.TriggerGameUI();
		}

		private void Retry()
		{
			m_state = State.Exit;
			GlobalDirector.Service<SceneService>().SwitchToScene(SceneManager.GetActiveScene().name);
		}

		private void QuitToLevelSelect()
		{
			m_state = State.Exit;
			GlobalDirector.Service<SceneService>().SwitchToScene(k_sceneLevelSelect, () =>
			{
				Object.FindObjectOfType<LevelSelectLocalDirector>().SetEnteringFromLevel();
			});
		}
	}
}
