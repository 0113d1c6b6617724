using System.Collections.Generic;
using CoreFramework;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Goth
{
	/// <summary>
	/// The level's flow: the boost picker first, then play until the player dies (revive or give
	/// up, then the failed screen) or completes the level (the success ceremony), and leaving by
	/// retry (the level scene again, for energy unless the level is free) or quit (level select).
	/// </summary>
	public sealed class LevelController : Entity
	{
		private enum State { BoostSelection, Gameplay, Dead, Failed, Success, Exit }

		private const int k_reviveCost = 10;
		private const int k_retryEnergyCost = 1;
		private const string k_sceneLevelSelect = "LevelSelect";
		private static readonly string[] k_levelCurrencies = { "Score", "Grind", "WolfPup", "ShrunkenHead" };

		private readonly LevelData m_levelData;
		private readonly PlayerController m_player;
		private readonly PlayerType m_playerType;
		private readonly LevelUIController m_levelUIController;
		private readonly BankAccount m_playerAccount;
		private State m_state = State.BoostSelection;

		/// <summary>
		/// The level account starts empty for every level.
		/// </summary>
		public LevelController(LocalDirector localDirector, LevelData levelData, PlayerController player, PlayerType playerType,
		                       LevelUIController levelUIController) : base(localDirector)
		{
			m_levelData = levelData;
			m_player = player;
			m_playerType = playerType;
			m_levelUIController = levelUIController;

			BankService bankService = GlobalDirector.Service<BankService>();
			m_playerAccount = bankService.GetAccount("DefaultPlayerBank");
			BankAccount levelAccount = bankService.GetAccount("LevelAccount");
			foreach (string currency in k_levelCurrencies)
			{
				int balance = levelAccount.GetBalance(currency);
				if (balance > 0)
				{
					levelAccount.Withdraw(currency, balance);
				}
			}
		}

		/// <summary>
		/// Runs once the level UI is built: listens to its screens and opens the boost picker.
		/// </summary>
		public override void Initialise()
		{
			m_levelUIController.DeathUIController.OnReviveClicked += OnRevive;
			m_levelUIController.DeathUIController.OnGiveUpClicked += OnGiveUp;
			m_levelUIController.FailedUIController.OnRetryClicked += Retry;
			m_levelUIController.FailedUIController.OnQuitClicked += QuitToLevelSelect;
			m_levelUIController.SuccessUIController.OnLevelRetry += Retry;
			m_levelUIController.SuccessUIController.OnLevelQuit += QuitToLevelSelect;
			m_levelUIController.BoostSelectionUIController.OnPlayPressed += OnPlayPressed;

			m_levelUIController.TriggerBoostSelectionUI();
		}

		public override void EntityUpdate()
		{
			if (m_state == State.Gameplay && m_player.IsDead())
			{
				m_state = State.Dead;
				m_levelUIController.TriggerDeathUI(k_reviveCost);
			}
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

		public bool IsLevelComplete()
		{
			return m_state == State.Success;
		}

		/// <summary>
		/// Called when the player reaches the end of the level.
		/// </summary>
		public void OnLevelComplete()
		{
			m_state = State.Success;
			m_levelUIController.TriggerSuccessUI(m_localDirector, m_levelData.m_levelNumber, () => m_player.transform.position);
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
		/// The chosen boosts are used up and remembered as the last selection.
		/// </summary>
		private void OnPlayPressed(List<BoostType> selectedBoosts)
		{
			foreach (BoostType boost in selectedBoosts)
			{
				m_playerAccount.Withdraw(boost.ToString(), 1);
			}

			ProgressionService progressionService = GlobalDirector.Service<ProgressionService>();
			progressionService.ProgressionData.m_lastSelectedBoosts = new List<BoostType>(selectedBoosts);
			progressionService.Save();
			GlobalDirector.Service<BankService>().Save();

			m_state = State.Gameplay;
			m_levelUIController.TriggerGameUI();
		}

		/// <summary>
		/// A revive costs Premium; without enough, the Premium store opens.
		/// </summary>
		private void OnRevive()
		{
			if (!m_playerAccount.Withdraw("Premium", k_reviveCost))
			{
				GlobalDirector.Service<IAPService>().ShowStore(IAPType.Premium);
				return;
			}

			GlobalDirector.Service<BankService>().Save();
			m_player.Revive();
			m_levelUIController.DeathUIController.Hide();
			m_state = State.Gameplay;
			m_levelUIController.TriggerGameUI();
		}

		private void OnGiveUp()
		{
			m_state = State.Failed;
			m_levelUIController.TriggerFailedUI(m_playerType, m_player, m_levelData.m_free);
		}

		/// <summary>
		/// Without the energy for a level that is not free, the energy store opens instead.
		/// </summary>
		private void Retry()
		{
			if (!m_levelData.m_free && !GlobalDirector.Service<EnergyService>().m_bankAccount.Withdraw("Energy", k_retryEnergyCost))
			{
				GlobalDirector.Service<IAPService>().ShowStore(IAPType.Energy);
				return;
			}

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
