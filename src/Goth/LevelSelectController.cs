using System;
using System.Collections.Generic;
using CoreFramework;
using DG.Tweening;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// The level select scene: the zone list, the levels of the chosen zone with its HUD, the loot
	/// box store and the character select screen. The zone list fades in or out between the first
	/// two, and the HUD ignores its buttons meanwhile (Transitioning).
	/// </summary>
	public sealed class LevelSelectController : Entity
	{
		private sealed class LevelSelectFSMDescriptor : FSMDescriptor
		{
			public enum Action
			{
				SwitchToZone,
				ViewZoneSelect,
				TransitionComplete,
				ViewLootBoxStore,
				ViewCharacterSelect,
				Back,
				LeaveScene
			}

			public enum State
			{
				ZoneSelect,
				TransitioningToZone,
				ViewingZoneLevels,
				TransitioningToZoneSelect,
				LootBoxStore,
				CharacterSelect,
				LeavingScene
			}

			public LevelSelectFSMDescriptor()
			{
				AddTransitionInfo<Action, State>(Action.SwitchToZone, State.ZoneSelect, State.TransitioningToZone);
				AddTransitionInfo<Action, State>(Action.TransitionComplete, State.TransitioningToZone, State.ViewingZoneLevels);
				AddTransitionInfo<Action, State>(Action.ViewZoneSelect, State.ViewingZoneLevels, State.TransitioningToZoneSelect);
				AddTransitionInfo<Action, State>(Action.TransitionComplete, State.TransitioningToZoneSelect, State.ZoneSelect);
				AddTransitionInfo<Action, State>(Action.ViewLootBoxStore, State.ViewingZoneLevels, State.LootBoxStore);
				AddTransitionInfo<Action, State>(Action.ViewCharacterSelect, State.ViewingZoneLevels, State.CharacterSelect);
				AddTransitionInfo<Action, State>(Action.Back, State.LootBoxStore, State.ViewingZoneLevels);
				AddTransitionInfo<Action, State>(Action.Back, State.CharacterSelect, State.ViewingZoneLevels);
				AddTransitionInfo<Action, State>(Action.LeaveScene, State.ViewingZoneLevels, State.LeavingScene);
			}
		}

		private const float k_transitionDuration = 0.5f;
		private const string k_keyLastDailyReward = "LastDailyReward";
		private const string k_currencyLootBoxKey = "LootBoxKey";
		private const string k_accountPlayer = "DefaultPlayerBank";

		private FSM<LevelSelectFSMDescriptor> m_fsm;
		private LevelSelectUIView m_view;
		private ZoneSelectUIView m_zoneSelectView;
		private CanvasGroup m_zoneSelectCanvasGroup;
		private GameObject m_characterSelectScreen;
		private ProgressionService m_progressionService;
		private LootBoxService m_lootBoxService;
		private LootBoxDataLoader m_lootBoxDataLoader;
		private BankAccount m_playerAccount;
		private GothDialogService m_dialogService;
		private LocalisationService m_localisationService;
		private AdsService m_adsService;
		private BackButtonService m_backButtonService;
		private Tween m_transitionTween;
		private List<LSSubObjectiveUIView> m_objectiveRows = new List<LSSubObjectiveUIView>();
		private int m_zoneNumber;
		private bool m_storeOfferOpen;
		private bool m_storeOfferIsTimedBox;

		/// <summary>
		/// True while the zone list fades in or out, or the scene is being left.
		/// </summary>
		public bool Transitioning
		{
			get
			{
				return m_fsm.IsInState(LevelSelectFSMDescriptor.State.TransitioningToZone)
					|| m_fsm.IsInState(LevelSelectFSMDescriptor.State.TransitioningToZoneSelect)
					|| m_fsm.IsInState(LevelSelectFSMDescriptor.State.LeavingScene);
			}
		}

		public LevelSelectController(LocalDirector localDirector, LevelSelectUIView view, ZoneSelectUIView zoneSelectView, GameObject characterSelectScreen, Camera camera)
			: base(localDirector)
		{
			m_progressionService = GlobalDirector.Service<ProgressionService>();
			m_lootBoxService = GlobalDirector.Service<LootBoxService>();
			m_lootBoxDataLoader = GlobalDirector.Service<MetadataService>().GetLoader<LootBoxData>() as LootBoxDataLoader;
			m_playerAccount = GlobalDirector.Service<BankService>().GetAccount(k_accountPlayer);
			m_dialogService = GlobalDirector.Service<DialogService>() as GothDialogService;
			m_localisationService = GlobalDirector.Service<LocalisationService>();
			m_adsService = GlobalDirector.Service<AdsService>();
			m_backButtonService = GlobalDirector.Service<BackButtonService>();
			m_backButtonService.OnBackButtonPressed += OnBackButtonPressed;

			m_view = view;
			m_zoneSelectView = zoneSelectView;
			m_zoneSelectCanvasGroup = zoneSelectView.GetComponent<CanvasGroup>();
			m_characterSelectScreen = characterSelectScreen;
			m_characterSelectScreen.SetActive(false);

			m_fsm = new FSM<LevelSelectFSMDescriptor>();
			m_fsm.AddStateBinding(LevelSelectFSMDescriptor.State.ZoneSelect, StartZoneSelectState, null);
			m_fsm.AddStateBinding(LevelSelectFSMDescriptor.State.TransitioningToZone, StartTransitioningToZoneState, null);
			m_fsm.AddStateBinding(LevelSelectFSMDescriptor.State.ViewingZoneLevels, StartViewingZoneLevelsState, null, ExitViewingZoneLevelsState);
			m_fsm.AddStateBinding(LevelSelectFSMDescriptor.State.TransitioningToZoneSelect, StartTransitioningToZoneSelectState, null);
			m_fsm.AddStateBinding(LevelSelectFSMDescriptor.State.LootBoxStore, StartLootBoxStoreState, UpdateLootBoxStoreState);
			m_fsm.AddStateBinding(LevelSelectFSMDescriptor.State.CharacterSelect, StartCharacterSelectState, null, ExitCharacterSelectState);

			m_view.Initialise(this, m_progressionService, camera);
			m_zoneSelectView.Initialise(localDirector, this, camera);
			m_zoneSelectView.OnQuitClicked += OnZoneSelectQuitClicked;
		}

		/// <summary>
		/// Opens on the levels of the player's current zone when coming back from a level, else on
		/// the zone list; the day's reward is offered once a day.
		/// </summary>
		public void Initialise(bool enteringFromLevel)
		{
			m_zoneNumber = GetCurrentZone();
			if (enteringFromLevel)
			{
				m_zoneSelectView.gameObject.SetActive(false);
				m_fsm.Start(LevelSelectFSMDescriptor.State.ViewingZoneLevels);
			}
			else
			{
				m_fsm.Start(LevelSelectFSMDescriptor.State.ZoneSelect);
			}

			if (IsDailyRewardDue())
			{
				m_view.ShowDailyReward(m_lootBoxService, m_lootBoxDataLoader.GetItem(LootBoxService.k_keyDailyReward).m_contents);
			}
		}

		public override void EntityUpdate()
		{
			m_fsm.UpdateFSM();
		}

		public override void OnEntityDispose()
		{
			TweenUtils.Stop(m_transitionTween);
			m_backButtonService.OnBackButtonPressed -= OnBackButtonPressed;
			m_zoneSelectView.OnQuitClicked -= OnZoneSelectQuitClicked;
		}

		/// <summary>
		/// Zones 0 (development) and 1 are always open; any other opens once every level of the
		/// zone before it is completed.
		/// </summary>
		public bool IsZoneUnlocked(int zoneNumber)
		{
			return zoneNumber <= 1 || IsZoneComplete(zoneNumber - 1);
		}

		public bool IsZoneComplete(int zoneNumber)
		{
			List<int> levels = GetZoneLevels(zoneNumber);
			return levels.Count > 0 && levels.TrueForAll(m_progressionService.IsLevelCompleted);
		}

		/// <summary>
		/// The highest zone number in the levels table.
		/// </summary>
		public int GetNumZones()
		{
			int numZones = 0;
			foreach (LevelContentData content in m_progressionService.LevelContentsTable.GetAllData())
			{
				numZones = Mathf.Max(numZones, content.m_zone);
			}
			return numZones;
		}

		/// <summary>
		/// A free run is offered through a rewarded ad, so only while one is ready.
		/// </summary>
		public bool IsFreeRunAvailable()
		{
			return m_adsService.AreAdsReady();
		}

		/// <summary>
		/// The boxes that can be opened now: the timed box when it is ready and one key box for
		/// each key box cost in the player's keys.
		/// </summary>
		public LootBoxNotificationType GetLootBoxNotificationType()
		{
			int numBoxes = (m_lootBoxService.IsTimeBoxReady() ? 1 : 0) + m_playerAccount.GetBalance(k_currencyLootBoxKey) / Mathf.Max(1, m_lootBoxService.m_keyCost);
			if (numBoxes >= 2)
			{
				return LootBoxNotificationType.TwoPlus;
			}
			return numBoxes == 1 ? LootBoxNotificationType.OnePlus : LootBoxNotificationType.None;
		}

		public void TriggerSwitchToZone(int zoneNumber)
		{
			if (m_fsm.IsInState(LevelSelectFSMDescriptor.State.ZoneSelect))
			{
				m_zoneNumber = zoneNumber;
				m_fsm.ExecuteAction(LevelSelectFSMDescriptor.Action.SwitchToZone);
			}
		}

		public void TriggerViewZoneSelect()
		{
			m_fsm.ExecuteAction(LevelSelectFSMDescriptor.Action.ViewZoneSelect);
		}

		public void TriggerViewLootBoxStore()
		{
			m_fsm.ExecuteAction(LevelSelectFSMDescriptor.Action.ViewLootBoxStore);
		}

		/// <summary>
		/// The screen's characters and free run offer are the scene's art; the controller shows
		/// and leaves it.
		/// </summary>
		public void TriggerViewCharacterSelect(bool freeRun, PlayerType playerType)
		{
			m_fsm.ExecuteAction(LevelSelectFSMDescriptor.Action.ViewCharacterSelect);
		}

		public void SwitchToHotel()
		{
			if (m_fsm.IsInState(LevelSelectFSMDescriptor.State.ViewingZoneLevels))
			{
				m_fsm.ExecuteAction(LevelSelectFSMDescriptor.Action.LeaveScene);
				GlobalDirector.Service<SceneService>().SwitchToScene("Hotel");
			}
		}

		private int GetCurrentZone()
		{
			int zoneNumber = GetNumZones();
			while (zoneNumber > 1 && !IsZoneUnlocked(zoneNumber))
			{
				zoneNumber--;
			}
			return zoneNumber;
		}

		private List<int> GetZoneLevels(int zoneNumber)
		{
			List<int> levels = new List<int>();
			foreach (LevelContentData content in m_progressionService.LevelContentsTable.GetAllData())
			{
				if (content.m_zone == zoneNumber)
				{
					levels.Add(content.m_levelNumber);
				}
			}
			levels.Sort();
			return levels;
		}

		/// <summary>
		/// Due when no reward has been taken yet or the last one was taken on an earlier day.
		/// </summary>
		private bool IsDailyRewardDue()
		{
			string lastReward = PlayerPrefs.GetString(k_keyLastDailyReward, string.Empty);
			return string.IsNullOrEmpty(lastReward) || DateTime.FromBinary(long.Parse(lastReward)).Date < DateTime.Now.Date;
		}

		private void OnBackButtonPressed()
		{
			if (m_dialogService.AreDialogsOpen())
			{
				return;
			}

			if (m_fsm.IsInState(LevelSelectFSMDescriptor.State.CharacterSelect))
			{
				m_fsm.ExecuteAction(LevelSelectFSMDescriptor.Action.Back);
			}
			else
			{
				TriggerViewZoneSelect();
			}
		}

		private void OnZoneSelectQuitClicked()
		{
			TriggerSwitchToZone(m_zoneNumber);
		}

		private void StartZoneSelectState()
		{
			m_zoneSelectView.gameObject.SetActive(true);
			m_zoneSelectCanvasGroup.alpha = 1f;
			m_view.SetZoneSelectState();
			m_zoneSelectView.HighlightZone(m_zoneNumber);
		}

		private void StartTransitioningToZoneState()
		{
			m_transitionTween = m_zoneSelectCanvasGroup.DOFade(0f, k_transitionDuration).OnComplete(() =>
			{
				m_zoneSelectView.gameObject.SetActive(false);
				m_fsm.ExecuteAction(LevelSelectFSMDescriptor.Action.TransitionComplete);
			});
		}

		private void StartTransitioningToZoneSelectState()
		{
			m_zoneSelectView.gameObject.SetActive(true);
			m_zoneSelectCanvasGroup.alpha = 0f;
			m_transitionTween = m_zoneSelectCanvasGroup.DOFade(1f, k_transitionDuration).OnComplete(() =>
			{
				m_fsm.ExecuteAction(LevelSelectFSMDescriptor.Action.TransitionComplete);
			});
		}

		/// <summary>
		/// The HUD follows the zone, with the objectives of its next level: the first one not yet
		/// completed, else its last.
		/// </summary>
		private void StartViewingZoneLevelsState()
		{
			m_view.SetViewingZoneLevelsState();
			m_view.Refresh(m_zoneNumber);

			List<int> levels = GetZoneLevels(m_zoneNumber);
			if (levels.Count > 0)
			{
				int index = levels.FindIndex(level => !m_progressionService.IsLevelCompleted(level));
				int levelNumber = levels[index >= 0 ? index : levels.Count - 1];
				LevelSelectFactory factory = m_localDirector.GetFactory<LevelSelectFactory>();
				m_objectiveRows = factory.CreateSubObjectiveRows(m_progressionService, levelNumber, m_view.transform);
			}
		}

		private void ExitViewingZoneLevelsState()
		{
			foreach (LSSubObjectiveUIView row in m_objectiveRows)
			{
				UnityEngine.Object.Destroy(row.gameObject);
			}
			m_objectiveRows.Clear();
		}

		private void StartLootBoxStoreState()
		{
			m_storeOfferOpen = false;
		}

		/// <summary>
		/// The store offers the timed box while it is ready, else a key box, and offers again once
		/// the dialogs of a bought box have closed; closing the offer leaves the store.
		/// </summary>
		private void UpdateLootBoxStoreState()
		{
			if (m_storeOfferOpen || m_dialogService.AreDialogsOpen())
			{
				return;
			}

			m_storeOfferOpen = true;
			m_storeOfferIsTimedBox = m_lootBoxService.IsTimeBoxReady();
			string boxId = m_storeOfferIsTimedBox ? LootBoxService.k_keyLootBoxTimed : LootBoxService.k_keyLootBoxKey;

			SpecialOfferDialog dialog = m_dialogService.PushSpecialOfferDialog(m_view, true);
			dialog.SetTitle(m_localisationService.GetLocalisedText("Dialog", m_storeOfferIsTimedBox ? "LootBoxTimeTitle" : "LootBoxKeyTitle"), m_storeOfferIsTimedBox ? "lootBox_timedLootBox" : "lootBox_lootBoxKey");
			dialog.SetPicture(m_storeOfferIsTimedBox ? SpecialOfferPicture.TimedLootbox : SpecialOfferPicture.KeysLootbox);
			dialog.SetItems(m_lootBoxDataLoader.GetItem(boxId).m_contents);
			if (m_storeOfferIsTimedBox)
			{
				dialog.SetCost(SpecialOfferCostType.Free);
			}
			else if (m_playerAccount.CanAfford(k_currencyLootBoxKey, m_lootBoxService.m_keyCost))
			{
				dialog.SetCost(SpecialOfferCostType.Keys, m_lootBoxService.m_keyCost.ToString());
			}
			else
			{
				dialog.SetCost(SpecialOfferCostType.Unavailable);
			}
			dialog.OnDialogResult += OnStoreOfferResult;
		}

		private void OnStoreOfferResult(SpecialOfferDialog dialog, bool isSuccess)
		{
			dialog.OnDialogResult -= OnStoreOfferResult;
			if (!isSuccess)
			{
				m_fsm.ExecuteAction(LevelSelectFSMDescriptor.Action.Back);
				return;
			}

			if (m_storeOfferIsTimedBox)
			{
				m_lootBoxService.RewardTimedLootBox();
			}
			else if (m_playerAccount.Withdraw(k_currencyLootBoxKey, m_lootBoxService.m_keyCost))
			{
				m_lootBoxService.RewardKeyLootBox();
			}
			m_storeOfferOpen = false;
		}

		private void StartCharacterSelectState()
		{
			m_view.SetZoneSelectState();
			m_characterSelectScreen.SetActive(true);
		}

		private void ExitCharacterSelectState()
		{
			m_characterSelectScreen.SetActive(false);
		}
	}
}
