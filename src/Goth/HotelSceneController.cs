/*
 * Runs the hotel renovation scene as a finite-state machine. Public Trigger methods, called from
 * the UI, and per-frame state updates that poll the camera move it between idle, zoomed room or
 * lobby, decorating, painting, the new-floor ceremony and a tutorial mode. Purchases check and
 * withdraw from the "DefaultPlayerBank" account, record the renovation through HotelDataService,
 * write per-stage markers into the focused room's data, save, and log analytics. Finishing a
 * renovation either applies it at once or opens a rush dialog paid in premium currency or by a
 * rewarded ad. m_focusedRoom and m_renovationTarget must be set before the Decorate and Paint
 * actions, and Initialise or InitialiseWithTutorial must run after construction to start the FSM.
 */
using System.Collections;
using System.Collections.Generic;
using CoreFramework;
using CoreFramework.Json;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// Scene entity whose EntityUpdate ticks the FSM each frame. Every state handler, UI callback,
	/// dialog callback and tutorial notification handler in this class reads or writes the same
	/// shared fields, so a change to one flow can affect the others.
	/// </summary>
	public sealed class HotelSceneController : Entity
	{
		/// <summary>
		/// Transition table for the scene FSM. An action only moves the machine when a pair is
		/// registered for the current state. The Tutorial state has no incoming transition and is
		/// reached only by starting the FSM in it.
		/// </summary>
		private sealed class HotelSceneFSMDescriptor : FSMDescriptor
		{
            public enum Action
			{
				FocusRoom,
				FocusLobby,
				Back,
				Decorate,
				Paint,
				TriggerNewFloorCeremony,
                CompleteTutorial
			}

			public enum State
			{
				Idle,
                Tutorial,
				ZoomingInRoom,
				RoomFocused,
				ZoomingOutRoom,
				ZoomingInLobby,
				LobbyFocused,
				ZoomingOutLobby,
				Decorating,
				Painting,
				NewFloorCeremony,
			}

            /// <summary>
            /// Zoom flows register the same action twice. FocusRoom first goes Idle→ZoomingInRoom,
            /// then the update handler fires FocusRoom again to go ZoomingInRoom→RoomFocused. Back
            /// unwinds in the same way: RoomFocused→ZoomingOutRoom→Idle. Decorate and Paint are
            /// registered only from RoomFocused, and both return to RoomFocused on Back.
            /// </summary>
            public HotelSceneFSMDescriptor()
            {
                AddTransitionInfo<Action, State>(Action.FocusRoom, State.Idle, State.ZoomingInRoom);
                AddTransitionInfo<Action, State>(Action.FocusRoom, State.ZoomingInRoom, State.RoomFocused);
                AddTransitionInfo<Action, State>(Action.FocusLobby, State.Idle, State.ZoomingInLobby);
                AddTransitionInfo<Action, State>(Action.FocusLobby, State.ZoomingInLobby, State.LobbyFocused);
                AddTransitionInfo<Action, State>(Action.Decorate, State.RoomFocused, State.Decorating);
                AddTransitionInfo<Action, State>(Action.Paint, State.RoomFocused, State.Painting);
                AddTransitionInfo<Action, State>(Action.TriggerNewFloorCeremony, State.Idle, State.NewFloorCeremony);
                AddTransitionInfo<Action, State>(Action.Back, State.RoomFocused, State.ZoomingOutRoom);
                AddTransitionInfo<Action, State>(Action.Back, State.ZoomingOutRoom, State.Idle);
                AddTransitionInfo<Action, State>(Action.Back, State.LobbyFocused, State.ZoomingOutLobby);
                AddTransitionInfo<Action, State>(Action.Back, State.ZoomingOutLobby, State.Idle);
                AddTransitionInfo<Action, State>(Action.Back, State.Decorating, State.RoomFocused);
                AddTransitionInfo<Action, State>(Action.Back, State.Painting, State.RoomFocused);
                AddTransitionInfo<Action, State>(Action.Back, State.NewFloorCeremony, State.Idle);
                AddTransitionInfo<Action, State>(Action.CompleteTutorial, State.Tutorial, State.Idle);
            }
		}

        /// <summary>
        /// Names the slot being changed. Paint sends the FSM to Painting and the three decor values
        /// send it to Decorating. The decor values map to m_decorLeft, m_decorMiddle and
        /// m_decorRight in the room data. None marks that no slot is selected, and the Decorating
        /// and Painting exit handlers reset the target to it.
        /// </summary>
        public enum RenovationTarget
		{
			None,
			Paint,
			DecorLeft,
			DecorMiddle,
			DecorRight
		}

        /// <summary>
        /// Scene state machine. The constructor binds its handlers, and the FSM is started later by
        /// Initialise or InitialiseWithTutorial.
        /// </summary>
        private FSM<HotelSceneFSMDescriptor> m_fsm;
        public HotelView m_view;
        private HotelUIController m_uiController;
        private HotelFXController m_fxController;
        private HotelCameraController m_cameraController;
        public HotelDataService m_hotelDataService;
        private HotelFactory m_hotelFactory;
        public BuyFloorUIView m_buyFloorUI;
        private BankService m_bankService;
        private GothDialogService m_dialogService;
        private LocalisationService m_localisationService;
        private LootBoxService m_lootBoxService;
        private GothAudioService m_audioService;
        private NotificationService m_notificationService;
        private RateService m_rateService;
        private AdsService m_adsService;
        private IAPService m_iapService;
        public ProgressionService m_progressionService;
        private AnalyticsService m_analyticsService;
        private BackButtonService m_backButtonService;
        /// <summary>
        /// Room currently in focus. It is set by TriggerRoomClicked or by StartTutorialState and
        /// cleared by TriggerZoomOut. The preview, purchase and completion methods dereference it
        /// without a null check, so it must be set before Decorating or Painting is entered.
        /// </summary>
        public HotelRoomView m_focusedRoom;
        /// <summary>
        /// Slot chosen by TriggerRenovation or by the tutorial catalog notification.
        /// StartDecoratingState, the purchase methods and ResetTargetRoomDecor read it, so it must
        /// be set before those run.
        /// </summary>
        private RenovationTarget m_renovationTarget;
        /// <summary>
        /// Floor number that the next floor purchase unlocks. It is read from hotel data once in
        /// the constructor and pre-incremented in OnPurchaseFloorConfirmed. The ceremony searches
        /// the floor views for this number.
        /// </summary>
        private int m_unlockableFloorIndex;
        /// <summary>
        /// When true, UpdateRoomFocusedState pushes the remaining renovation time to the UI each
        /// frame. It is set when the focused room holds the in-progress renovation, after a
        /// tutorial decor purchase, or when a tutorial camera intro finishes.
        /// </summary>
        private bool m_viewingRenovatingRoom;
        /// <summary>
        /// Shared between two flows. ConfirmDecorPurchase stores a grind cost here, and
        /// TriggerRushDialog stores a premium cost here. Whichever ran last is the value that
        /// TriggerConfirmPurchaseDecor or OnPurchaseRushConfirmed charges.
        /// </summary>
        private int m_targetPurchaseCost;
        /// <summary>
        /// Decor ID picked in the catalog. It is held between the preview and the confirmed
        /// purchase.
        /// </summary>
        private int m_targetPurchaseID;
        /// <summary>
        /// Floor view that the new-floor ceremony animates. It is looked up by
        /// m_unlockableFloorIndex.
        /// </summary>
        private HotelFloorView m_targetUnlockableFloor;
        /// <summary>
        /// Exposed through AllowExit. It is cleared while a room is being focused and during the
        /// floor ceremony, and set again on entering Idle or when the ceremony coroutine ends.
        /// </summary>
        private bool m_allowExit = true;
        /// <summary>
        /// Tracks the rush dialog. It is set in TriggerRushDialog and cleared by each dialog
        /// callback and by ForceRemoveRushDialog. OnBackButtonPressed ignores Back while it is
        /// true.
        /// </summary>
        private bool m_rushDialogVisible;
        private RushRenovationDialog m_rushRenovationDialog;
        /// <summary>
        /// Records which Initialise variant ran. The same value is sent as the "isTutorial"
        /// analytics parameter on scene entry.
        /// </summary>
        public bool m_hasEnteredAsTutorial;

        // Tutorial
        private int m_activeTutorialIndex = int.MinValue;
        /// <summary>
        /// First room of the first floor, captured when the tutorial starts. CompleteRenovation
        /// compares the focused room against it to skip the loot-box reward.
        /// </summary>
        private HotelRoomView m_firstRoom;
        /// <summary>
        /// Catalog index supplied by the tutorial notification. TriggerCancelPurchaseDecor reuses
        /// it to reopen the same catalog position.
        /// </summary>
        private int m_tutorialDecorIndex;
        /// <summary>
        /// Set once the tutorial subscribes to first-room clicks, so RemoveObservers knows to
        /// detach that handler.
        /// </summary>
        private bool m_listeningRoomOneClicks;
        /// <summary>
        /// Optional tutorial overlay instance. It is created on the first tutorial highlight and
        /// hidden when the first room is clicked.
        /// </summary>
        private GameObject m_tutorialExtras;

        /// <summary>
        /// Camera owned by the camera controller, exposed for callers outside the scene.
        /// </summary>
        public Camera Camera
        {
            get
            {
                return m_cameraController.m_camera;
            }
        }

        /// <summary>
        /// Read-only view of m_allowExit. Callers outside the scene change it through
        /// ModifyAllowExit.
        /// </summary>
        public bool AllowExit
        {
            get
            {
                return m_allowExit;
            }
        }

        /// <summary>
        /// Resolves global services, then configures the camera and UI, then binds the FSM handlers
        /// without starting the FSM. The audio and dialog services are cast with `as`, so those
        /// fields hold null if the registered service is not the Goth subclass. The back-button
        /// subscription made here is paired with the unsubscribe in OnEntityDispose.
        /// </summary>
        public HotelSceneController(LocalDirector localDirector, HotelView view, HotelUIController uiController, HotelCameraController cameraController, HotelFXController fxController)
            : base(localDirector)
		{
			m_audioService = GlobalDirector.Service<AudioService>() as GothAudioService;
			m_hotelDataService = GlobalDirector.Service<HotelDataService>();
			m_hotelFactory = localDirector.GetFactory<HotelFactory>();
			m_view = view;
			m_bankService = GlobalDirector.Service<BankService>();
			m_dialogService = GlobalDirector.Service<DialogService>() as GothDialogService;
			m_localisationService = GlobalDirector.Service<LocalisationService>();
			m_lootBoxService = GlobalDirector.Service<LootBoxService>();
			m_notificationService = GlobalDirector.Service<NotificationService>();
			m_adsService = GlobalDirector.Service<AdsService>();
			m_iapService = GlobalDirector.Service<IAPService>();
			m_progressionService = GlobalDirector.Service<ProgressionService>();
			m_analyticsService = GlobalDirector.Service<AnalyticsService>();
            m_backButtonService = GlobalDirector.Service<BackButtonService>();
            m_backButtonService.OnBackButtonPressed += OnBackButtonPressed;
            m_rateService = GlobalDirector.Service<RateService>();
            // Adds a small satisfaction point every time a scene controller is constructed.
            m_rateService.AddSmallSatisfaction();

            m_cameraController = cameraController;
            // The camera starts at the bottom of the hotel, and its scroll bounds are sized from
            // the current floor count. OnPurchaseFloorConfirmed resizes them again after each
            // purchase.
            m_cameraController.SnapToBottom();
			m_cameraController.SetBounds(m_hotelDataService.GetNumFloors());
			m_unlockableFloorIndex = m_hotelDataService.HotelData.GetUnlockableFloorIndex();

			m_uiController = uiController;
			// The UI gets this controller and the unlockable floor index. The buy-floor view can
			// only be read back after Initialise has run on the UI controller.
			m_uiController.Initialise(localDirector, this, m_unlockableFloorIndex);
			m_buyFloorUI = m_uiController.m_buyFloorView;

			m_fxController = fxController;

			// Each binding supplies the enter, update and exit handlers in that order. The zoom
			// states rely on their update handler to poll the camera. LobbyFocused has no
			// handlers, so it is left only through a Back sent from TriggerZoomOut or the back
			// button.
			m_fsm = new FSM<HotelSceneFSMDescriptor>();
            m_fsm.AddStateBinding(HotelSceneFSMDescriptor.State.Idle, StartIdleState, null, ExitIdleState);
            m_fsm.AddStateBinding(HotelSceneFSMDescriptor.State.Tutorial, StartTutorialState, UpdateTutorialState, ExitTutorialState);
            m_fsm.AddStateBinding(HotelSceneFSMDescriptor.State.ZoomingInRoom, StartZoomingInRoomState, UpdateZoomingInRoomState);
            m_fsm.AddStateBinding(HotelSceneFSMDescriptor.State.RoomFocused, StartRoomFocusedState, UpdateRoomFocusedState);
            m_fsm.AddStateBinding(HotelSceneFSMDescriptor.State.ZoomingOutRoom, StartZoomingOutRoomState, UpdateZoomingOutRoomState, ExitZoomingOutRoomState);
            m_fsm.AddStateBinding(HotelSceneFSMDescriptor.State.ZoomingInLobby, StartZoomingInLobbyState, UpdateZoomingInLobbyState);
            m_fsm.AddStateBinding(HotelSceneFSMDescriptor.State.LobbyFocused, null, null);
            m_fsm.AddStateBinding(HotelSceneFSMDescriptor.State.ZoomingOutLobby, StartZoomingOutLobbyState, UpdateZoomingOutLobbyState, ExitZoomingOutLobbyState);
            m_fsm.AddStateBinding(HotelSceneFSMDescriptor.State.Decorating, StartDecoratingState, null, ExitDecoratingState);
            m_fsm.AddStateBinding(HotelSceneFSMDescriptor.State.Painting, StartPaintingState, null, ExitPaintingState);
            m_fsm.AddStateBinding(HotelSceneFSMDescriptor.State.NewFloorCeremony, StartNewFloorCeremony, null, null);
        }

        /// <summary>
        /// Detaches the tutorial notification observers and the back-button handler.
        /// RemoveObservers is also called here so a scene disposed in the middle of the tutorial
        /// leaves no observers behind.
        /// </summary>
        public override void OnEntityDispose()
        {
            RemoveObservers();

            if (m_backButtonService != null)
            {
                m_backButtonService.OnBackButtonPressed -= OnBackButtonPressed;
            }
        }

		/// <summary>
		/// Normal entry. Builders are refreshed before the FSM starts, then StartIdleState runs
		/// inside Start. The four LogParameter calls come before LogEvent("hotelAction"), which is
		/// the same sequence used by InitialiseWithTutorial.
		/// </summary>
		public void Initialise()
		{
            m_view.RefreshBuilders(m_hotelDataService, false);
            m_fsm.Start(HotelSceneFSMDescriptor.State.Idle);
            m_hasEnteredAsTutorial = false;
            m_analyticsService.LogParameter("isTutorial", m_hasEnteredAsTutorial);
            m_analyticsService.LogParameter("missionID", "NA");
            m_analyticsService.LogParameter("missionName", "hotelRenovation");
            m_analyticsService.LogParameter("hotelAction", "hotelEntry");
            m_analyticsService.LogEvent("hotelAction");
        }

        /// <summary>
        /// Tutorial entry. The index must be stored before Start, because StartTutorialState reads
        /// it on entry. Until this runs, m_activeTutorialIndex stays at int.MinValue, which falls
        /// into the unhandled branch there.
        /// </summary>
        public void InitialiseWithTutorial(int tutorialIndex)
        {
            m_view.RefreshBuilders(m_hotelDataService, false);
            m_activeTutorialIndex = tutorialIndex;
            m_fsm.Start(HotelSceneFSMDescriptor.State.Tutorial);
            m_hasEnteredAsTutorial = true;
            m_analyticsService.LogParameter("isTutorial", m_hasEnteredAsTutorial);
            m_analyticsService.LogParameter("missionID", "NA");
            m_analyticsService.LogParameter("missionName", "hotelRenovation");
            m_analyticsService.LogParameter("hotelAction", "hotelEntry");
            m_analyticsService.LogEvent("hotelAction");
        }

        /// <summary>
        /// Lets outside callers test for the Idle state without access to the FSM.
        /// </summary>
        public bool IsIdleState()
        {
            return m_fsm.IsInState(HotelSceneFSMDescriptor.State.Idle);
        }

        /// <summary>
        /// Ignored unless the FSM is Idle. The room is stored before the action because
        /// StartZoomingInRoomState reads m_focusedRoom when it is entered. Exit stays disabled
        /// until StartIdleState sets it back on the return trip.
        /// </summary>
        public void TriggerRoomClicked(HotelRoomView roomView)
		{
			if (m_fsm.IsInState(HotelSceneFSMDescriptor.State.Idle))
			{
				m_focusedRoom = roomView;
                roomView.HideGiftImages();
                m_fsm.ExecuteAction(HotelSceneFSMDescriptor.Action.FocusRoom);
				m_allowExit = false;
			}
		}

		/// <summary>
		/// Starts the lobby zoom. Clicks in any state other than Idle are ignored.
		/// </summary>
		public void TriggerLobbyClicked()
		{
			if (m_fsm.IsInState(HotelSceneFSMDescriptor.State.Idle))
			{
				m_fsm.ExecuteAction(HotelSceneFSMDescriptor.Action.FocusLobby);
			}
		}

		/// <summary>
		/// The two checks are independent, but after the first Back the state is ZoomingOutRoom, so
		/// at most one branch sends Back. The room reference is cleared before the zoom-out, and
		/// the zoom-out handlers do not read it.
		/// </summary>
		public void TriggerZoomOut()
		{
			if (m_fsm.IsInState(HotelSceneFSMDescriptor.State.RoomFocused))
			{
				m_focusedRoom = null;
                m_fsm.ExecuteAction(HotelSceneFSMDescriptor.Action.Back);
			}

			if (m_fsm.IsInState(HotelSceneFSMDescriptor.State.LobbyFocused))
			{
                m_fsm.ExecuteAction(HotelSceneFSMDescriptor.Action.Back);
			}
		}

        /// <summary>
        /// Sends Back without checking the state. The descriptor's Back entries decide where it
        /// lands, for example NewFloorCeremony→Idle.
        /// </summary>
        public void TriggerFloorUnlockBack()
        {
            m_fsm.ExecuteAction(HotelSceneFSMDescriptor.Action.Back);
        }

		/// <summary>
		/// In RoomFocused, the target is stored before the action because StartDecoratingState
		/// switches on it. In Tutorial the FSM does not move: the target is stored and posted with
		/// the notification so the tutorial script can advance. Calls in any other state do
		/// nothing.
		/// </summary>
		public void TriggerRenovation(RenovationTarget renovationTarget)
		{
            if (m_fsm.IsInState(HotelSceneFSMDescriptor.State.RoomFocused))
            {
                m_renovationTarget = renovationTarget;

                if (renovationTarget == RenovationTarget.Paint)
                {
                    m_fsm.ExecuteAction(HotelSceneFSMDescriptor.Action.Paint);
                }
                else
                {
                    m_fsm.ExecuteAction(HotelSceneFSMDescriptor.Action.Decorate);    
                }
            }
            else if (m_fsm.IsInState(HotelSceneFSMDescriptor.State.Tutorial))
            {
                var data = new Dictionary<string, object>();
                data.Add("RenovationTarget", renovationTarget);
                m_renovationTarget = renovationTarget;
                m_notificationService.PostNotification(NotificationType.k_tutorialTapDecoratingButton, null, data);
            }
		}

        /// <summary>
        /// Leaves Decorating through Back. ExitDecoratingState then resets the target and the decor
        /// UI.
        /// </summary>
        public void TriggerExitRenovation()
        {
            if (m_fsm.IsInState(HotelSceneFSMDescriptor.State.Decorating))
            {
                m_fsm.ExecuteAction(HotelSceneFSMDescriptor.Action.Back);
            }
        }

        /// <summary>
        /// Leaves Painting through Back. ExitPaintingState then restores the stored room colours.
        /// </summary>
        public void TriggerExitPainting()
        {
            if (m_fsm.IsInState(HotelSceneFSMDescriptor.State.Painting))
            {
                m_fsm.ExecuteAction(HotelSceneFSMDescriptor.Action.Back);
            }
        }

        /// <summary>
        /// No currency moves here. An affordable pick only stores the cost and shows a preview
        /// through ConfirmDecorPurchase, and the withdrawal happens in TriggerConfirmPurchaseDecor.
        /// Outside the tutorial an unaffordable pick opens the grind store. Inside the tutorial it
        /// only logs an error.
        /// </summary>
        public void TriggerPurchaseDecor(int decorID, int grindCost)
        {
            if (m_fsm.IsInState(HotelSceneFSMDescriptor.State.Decorating))
            {
                BankAccount grindAccount = m_bankService.GetAccount("DefaultPlayerBank");
                bool canAfford = grindAccount.CanAfford("Grind", grindCost);

                if (canAfford)
                {
                    ConfirmDecorPurchase(decorID, grindCost);
                }
                else
                {
                    m_analyticsService.LogParameter("buttonSource", "outOfCoins");
                    m_iapService.ShowStore(IAPType.Grind);
                }
            }
            else if (m_fsm.IsInState(HotelSceneFSMDescriptor.State.Tutorial))
            {
                BankAccount account = m_bankService.GetAccount("DefaultPlayerBank");
                bool canAfford = account.CanAfford("Grind", grindCost);
                if (!canAfford)
                {
                    Debug.LogError("Cannot afford decor purchase during tutorial");
                }
                else
                {
                    ConfirmDecorPurchase(decorID, grindCost);
                }
            }
			else
			{
				Debug.LogErrorFormat("Unhandled state: {0}", m_fsm.GetCurrentStateName());
			}
		}

        /// <summary>
        /// Unlike decor, paint is charged immediately. The order is withdraw, SetRenovating,
        /// refresh builders, log analytics, write the stage marker, Save, then Back to RoomFocused.
        /// The tutorial branch charges and records the purchase the same way but writes no stage
        /// marker, does not save, and keeps the FSM in Tutorial.
        /// </summary>
        public void TriggerPurchasePaint(int paintID, int grindCost)
        {
            if (m_fsm.IsInState(HotelSceneFSMDescriptor.State.Painting))
            {
                BankAccount grindAccount = m_bankService.GetAccount("DefaultPlayerBank");
                bool canAfford = grindAccount.CanAfford("Grind", grindCost);

                if (canAfford)
                {
                    grindAccount.Withdraw("Grind", grindCost);
                    m_hotelDataService.SetRenovating(m_focusedRoom, m_renovationTarget, paintID);
                    m_view.RefreshBuilders(m_hotelDataService);

                    m_audioService.Play2DSound("GrindCurrency");

                    m_analyticsService.LogParameter("isTutorial", m_fsm.IsInState(HotelSceneFSMDescriptor.State.Tutorial));
                    m_analyticsService.LogParameter("hotelLevel", 1);
                    m_analyticsService.LogEvent("hotelLevel");
                    LogDecorationTransactionEvent(RenovationTarget.Paint, paintID, grindCost);

                    // The stage slot is set to 4 after SetRenovating, so a paint renovation in
                    // progress is recorded in the room data before it is saved.
                    int renovationStage = m_focusedRoom.m_roomData.m_renovationStage;
                    // The current m_renovationStage selects which of the four stage fields gets
                    // the marker. For example, stage 2 writes m_stageThree = 4. Stage values
                    // outside 0–3 leave all four fields unchanged.
                    if (renovationStage == 0)
                    {
                        m_focusedRoom.m_roomData.m_stageOne = 4;
                    }
                    if (renovationStage == 1)
                    {
                        m_focusedRoom.m_roomData.m_stageTwo = 4;
                    }
                    if (renovationStage == 2)
                    {
                        m_focusedRoom.m_roomData.m_stageThree = 4;
                    }
                    if (renovationStage == 3)
                    {
                        m_focusedRoom.m_roomData.m_stageFour = 4;
                    }

                    m_hotelDataService.Save();

                    // Painting→RoomFocused. ExitPaintingState reapplies the colours stored for
                    // m_backgroundID and resets the target to None.
                    m_fsm.ExecuteAction(HotelSceneFSMDescriptor.Action.Back);
                }
                else
                {
                    m_analyticsService.LogParameter("buttonSource", "outOfCoins");
                    m_iapService.ShowStore(IAPType.Grind);
                }
            }
            else if (m_fsm.IsInState(HotelSceneFSMDescriptor.State.Tutorial))
            {
                BankAccount account = m_bankService.GetAccount("DefaultPlayerBank");
                bool canAfford = account.CanAfford("Grind", grindCost);
                if (!canAfford)
                {
                    Debug.LogError("Cannot afford decor purchase during tutorial");
                }
                else
                {
                    account.Withdraw("Grind", grindCost);
                    m_hotelDataService.SetRenovating(m_focusedRoom, m_renovationTarget, paintID);
                    m_view.RefreshBuilders(m_hotelDataService);
                    m_audioService.Play2DSound("GrindCurrency");
                    m_analyticsService.LogParameter("isTutorial", m_fsm.IsInState(HotelSceneFSMDescriptor.State.Tutorial));
                    m_analyticsService.LogParameter("hotelLevel", 1);
                    m_analyticsService.LogEvent("hotelLevel");
                    LogDecorationTransactionEvent(RenovationTarget.Paint, paintID, grindCost);
                    // The tutorial script advances on this notification instead of an FSM
                    // transition.
                    m_notificationService.PostNotification(NotificationType.k_tutorialPurchaseItem);
                    m_uiController.TutorialClearHotelUI();
                }
            }
            else
            {
                Debug.LogErrorFormat("Unhandled state: {0}", m_fsm.GetCurrentStateName());
            }
        }

        /// <summary>
        /// Preview only. Nothing is saved, and ExitPaintingState repaints the room from its stored
        /// m_backgroundID when Painting is left.
        /// </summary>
        public void SetTemporaryRoomColours(Color targetColour, Color targetSecondaryColour)
        {
            m_uiController.SetPreviewPaintUIState(m_focusedRoom, m_renovationTarget);
            m_focusedRoom.SetPaintColours(targetColour, targetSecondaryColour);
        }

        /// <summary>
        /// Swaps in the prefab for the previewed decor ID, built from k_decorPrefabBasePath plus
        /// the prefab name. ResetTargetRoomDecor rebuilds the path from the stored slot ID to undo
        /// the preview.
        /// </summary>
        public void SetTemporaryDecoration(int decorID)
        {
            string path = HotelFactory.k_decorPrefabBasePath + m_hotelDataService.GetDecorPrefabName(decorID);
            m_focusedRoom.UpdateDecoration(m_renovationTarget, path);
        }

        /// <summary>
        /// Only plays the button sound in Idle. The floor itself is bought in
        /// OnPurchaseFloorConfirmed.
        /// </summary>
        public void TriggerPurchaseFloor()
        {
            if (m_fsm.IsInState(HotelSceneFSMDescriptor.State.Idle))
            {
                m_audioService.Play2DSound("ButtonSelect_Positive");
            }
        }

        /// <summary>
        /// Charges the cost and ID that ConfirmDecorPurchase stored, so a TriggerPurchaseDecor
        /// preview must come first. Affordability is checked again here, and the "hotelLevel" event
        /// is logged only when the cost can be paid. If it cannot, the purchase is cancelled and
        /// the stored decoration is restored.
        /// </summary>
        public void TriggerConfirmPurchaseDecor()
        {
            BankAccount account = m_bankService.GetAccount("DefaultPlayerBank");
            bool canAfford = account.CanAfford("Grind", m_targetPurchaseCost);
            if (canAfford)
            {
                m_analyticsService.LogParameter("isTutorial", m_fsm.IsInState(HotelSceneFSMDescriptor.State.Tutorial));
                m_analyticsService.LogParameter("hotelLevel", 1);
                m_analyticsService.LogEvent("hotelLevel");
            }

            if (m_fsm.IsInState(HotelSceneFSMDescriptor.State.Tutorial))
            {
                if (canAfford)
                {
                    account.Withdraw("Grind", m_targetPurchaseCost);
                    m_hotelDataService.SetRenovating(m_focusedRoom, m_renovationTarget, m_targetPurchaseID);
                    // Removes the previewed prefab from the slot. The room data keeps its old
                    // decor ID until CompleteRenovation writes the target ID.
                    m_focusedRoom.ClearDecoration(m_renovationTarget);
                    m_view.RefreshBuilders(m_hotelDataService);
                    m_audioService.Play2DSound("GrindCurrency");
                    LogDecorationTransactionEvent(m_renovationTarget, m_targetPurchaseID, m_targetPurchaseCost);
                    // The tutorial stays in the Tutorial state, so ExitDecoratingState never runs.
                    // The target and the decor UI are therefore reset by hand here.
                    m_renovationTarget = RenovationTarget.None;
                    m_uiController.ExitDecorUIState();

                    // Turns on the renovation timer for this room, so UpdateTutorialState keeps
                    // the countdown UI fed.
                    m_viewingRenovatingRoom = true;
                    HotelRenovationData renovationData = m_hotelDataService.HotelData.m_renovationData;
                    m_uiController.SetRoomFocusUIState(m_focusedRoom.m_roomData, true, true, renovationData, false, false);

                    // Only show the rush renovation button when the room is renovating and only once during the tutorial
                    if (GlobalDirector.Service<FirstEncounterService>().IsEncountered("TutorialHotel2") && !GlobalDirector.Service<FirstEncounterService>().IsEncountered("TutorialHotel3"))
                    {
                        // Enabled only between the "TutorialHotel2" and "TutorialHotel3" first
                        // encounters.
                        m_uiController.SetRushRenovationActive(true);
                    }
                    else
                    {
                        m_uiController.SetRushRenovationActive(false);
                    }

                    // Called directly so the countdown shows this frame instead of waiting for the
                    // next tutorial update.
                    UpdateRoomFocusedState();

                    m_notificationService.PostNotification(NotificationType.k_tutorialPurchaseItem);

                    // Same stage-slot selection as the paint purchase, with marker 3 for decor.
                    // For example, stage 0 sets m_stageOne = 3. The value is saved two lines
                    // later.
                    int renovationStage = m_focusedRoom.m_roomData.m_renovationStage;
                    if (renovationStage == 0)
                    {
                        m_focusedRoom.m_roomData.m_stageOne = 3;
                    }
                    if (renovationStage == 1)
                    {
                        m_focusedRoom.m_roomData.m_stageTwo = 3;
                    }
                    if (renovationStage == 2)
                    {
                        m_focusedRoom.m_roomData.m_stageThree = 3;
                    }
                    if (renovationStage == 3)
                    {
                        m_focusedRoom.m_roomData.m_stageFour = 3;
                    }

                    m_hotelDataService.Save();
                }
                else
                {
                    Debug.LogError("Cannot afford to purchase decor when confirming");
                    TriggerCancelPurchaseDecor();
                }
            }
            else
            {
                // Outside the tutorial, all uses of m_renovationTarget come before the final Back.
                // That Back runs ExitDecoratingState, which resets the target to None.
                if (canAfford)
                {
                    account.Withdraw("Grind", m_targetPurchaseCost);
                    m_hotelDataService.SetRenovating(m_focusedRoom, m_renovationTarget, m_targetPurchaseID);
                    m_focusedRoom.ClearDecoration(m_renovationTarget);
                    m_view.RefreshBuilders(m_hotelDataService);
                    m_audioService.Play2DSound("GrindCurrency");
                    LogDecorationTransactionEvent(m_renovationTarget, m_targetPurchaseID, m_targetPurchaseCost);

                    int renovationStage = m_focusedRoom.m_roomData.m_renovationStage;
                    if (renovationStage == 0)
                    {
                        m_focusedRoom.m_roomData.m_stageOne = 3;
                    }
                    if (renovationStage == 1)
                    {
                        m_focusedRoom.m_roomData.m_stageTwo = 3;
                    }
                    if (renovationStage == 2)
                    {
                        m_focusedRoom.m_roomData.m_stageThree = 3;
                    }
                    if (renovationStage == 3)
                    {
                        m_focusedRoom.m_roomData.m_stageFour = 3;
                    }

                    Debug.Log(" RENOVATION STAGE IN SCENE IS " + renovationStage);
                    m_hotelDataService.Save();
                    // Decorating→RoomFocused. StartRoomFocusedState then rebuilds the room UI
                    // against the new renovation data.
                    m_fsm.ExecuteAction(HotelSceneFSMDescriptor.Action.Back);
                }
                else
                {
                    Debug.LogError("Cannot afford to purchase decor when confirming");
                    TriggerCancelPurchaseDecor();
                }
            }
        }

        /// <summary>
        /// ResetTargetRoomDecor must run before Back, because ExitDecoratingState resets the target
        /// to None and ResetTargetRoomDecor would then hit its error branch. In the tutorial the
        /// catalog is reopened at the stored index instead of leaving the state.
        /// </summary>
        public void TriggerCancelPurchaseDecor()
        {
            ResetTargetRoomDecor();
            if (m_fsm.IsInState(HotelSceneFSMDescriptor.State.Tutorial))
            {
                m_uiController.TutorialRevealDecorCatalog(m_renovationTarget, m_tutorialDecorIndex);
            }
            else
            {
                m_fsm.ExecuteAction(HotelSceneFSMDescriptor.Action.Back);
            }
        }

		/// <summary>
		/// Runs the current state's update handler. The zoom states and the tutorial timer depend
		/// on this per-frame polling.
		/// </summary>
		public override void EntityUpdate()
		{
            m_fsm.UpdateFSM();
		}

		/// <summary>
		/// The stored star count only grows and is saved only when it does. For example, stored 10
		/// and total 12 stores 12 and saves, while total 10 leaves it alone. Each entry into Idle
		/// also rechecks whether a floor can be unlocked and re-enables exit.
		/// </summary>
		private void StartIdleState()
		{
            m_uiController.RoomRenovationProgressView.SetActive(true);

            int totalStars = m_progressionService.GetTotalStars();
            if (m_hotelDataService.HotelData.m_previousNumStars < totalStars)
            {
                m_hotelDataService.HotelData.m_previousNumStars = totalStars;
                m_hotelDataService.Save();
            }

            m_buyFloorUI.CheckForFloorUnlock();
            m_allowExit = true;
		}

        /// <summary>
        /// Hides the renovation progress view and the lobby ambient particles while any zoom, focus
        /// or ceremony state is active. The room zoom-out and the ceremony turn the particles back
        /// on.
        /// </summary>
        private void ExitIdleState()
        {
            m_uiController.RoomRenovationProgressView.SetActive(false);
            m_view.LobbyView.SetAmbientParticlesState(false);
        }

		/// <summary>
		/// The focus call gets no callback, because arrival is detected by UpdateZoomingInRoomState
		/// polling IsMoving. Panning stays off until ExitZoomingOutRoomState turns it back on.
		/// </summary>
		private void StartZoomingInRoomState()
		{
            m_audioService.Play2DSound("ZoomIn");
            m_cameraController.FocusOnRoom(m_focusedRoom, null, HotelCameraController.k_cameraFocusDuration);
            m_cameraController.SetCameraPanActive(false);
            m_uiController.TriggerHotelVignetteFade(false);
            m_uiController.SetRoomVignetteActive(m_focusedRoom.transform.position, 0.8f, 1);
		}

		/// <summary>
		/// The second FocusRoom moves the FSM ZoomingInRoom→RoomFocused once the camera has
		/// stopped.
		/// </summary>
		private void UpdateZoomingInRoomState()
		{
			if (!m_cameraController.IsMoving())
			{
                m_fsm.ExecuteAction(HotelSceneFSMDescriptor.Action.FocusRoom);
			}
		}

        /// <summary>
        /// Chooses one of three room UI layouts: no renovation running, a renovation running in
        /// another room, or a renovation running in this room. Floor and room numbers decide which
        /// case applies. CompleteRenovation also calls this method to rebuild the UI after a
        /// renovation finishes.
        /// </summary>
        private void StartRoomFocusedState()
		{
			m_viewingRenovatingRoom = false;

			if (m_hotelDataService.RenovationInProgress())
			{
				HotelRenovationData renovationData = m_hotelDataService.HotelData.m_renovationData;
				int floor = m_focusedRoom.m_floorView.m_floorNumber;
				int room = m_focusedRoom.m_roomNumber;

				if (renovationData.m_floor == floor && renovationData.m_room == room)
				{
					m_uiController.SetRoomFocusUIState(m_focusedRoom.m_roomData, true, true, renovationData, true, true);

					m_viewingRenovatingRoom = true;
					UpdateRoomFocusedState();
				}
				else
				{
					m_uiController.SetRoomFocusUIState(m_focusedRoom.m_roomData, true, false, null, true, true);
				}
			}
			else
			{
				m_uiController.SetRoomFocusUIState(m_focusedRoom.m_roomData, false, false, null, true, true);
			}
		}

        /// <summary>
        /// Once the renovation is finished or cleared, 0 is sent instead of querying the remaining
        /// time.
        /// </summary>
        private void UpdateRoomFocusedState()
		{
			if (m_viewingRenovatingRoom)
			{
				float renovationTime = 0.0f;

				if (m_hotelDataService.RenovationInProgress())
				{
					renovationTime = m_hotelDataService.GetRenovationTimeRemaining();
				}

				m_uiController.UpdateRoomRenovationUI(renovationTime);
			}
		}

		/// <summary>
		/// Returns true only when the renovation was applied during this call. It returns false
		/// when the state gate fails, when no renovation data exists, or when a rush dialog was
		/// opened. OnPurchaseRushConfirmed withdraws premium currency only on a true result.
		/// Passing rushed=true skips the time check.
		/// </summary>
		public bool FinishRenovation(bool rushed = false, bool forceFinish = false, HotelRoomView roomView = null)
		{
            // Apart from forceFinish, only RoomFocused and Tutorial may finish a renovation. A
            // rush confirmed from any other state is refused and therefore not charged.
            if (!m_fsm.IsInState(HotelSceneFSMDescriptor.State.RoomFocused) && !m_fsm.IsInState(HotelSceneFSMDescriptor.State.Tutorial) && !forceFinish)
                return false;

            bool completedInstantly = false;
			HotelRenovationData renovationData = m_hotelDataService.HotelData.m_renovationData;

			// A null m_renovationData means nothing is renovating. CompleteRenovation sets it back
			// to null when it finishes.
			if (renovationData == null)
				return false;
            
            if(m_fsm.IsInState(HotelSceneFSMDescriptor.State.Tutorial))
            {
                if (rushed)
                {
                    if (roomView != null)
                    {
                        // When a room view is passed and "RenovationChanges" has not been
                        // encountered, completion skips the stage markers and refreshes the room's
                        // gift state. The same pattern repeats in the three completion paths
                        // below.
                        if (!GlobalDirector.Service<FirstEncounterService>().IsEncountered("RenovationChanges"))
                        {
                            CompleteRenovation(renovationData, roomView, true);
                            roomView.UpdateGiftState(roomView.m_roomData, roomView.m_floorView);
                        }
                        else
                        {
                            CompleteRenovation(renovationData, roomView);
                        }

                    }
                    else
                    {
                        CompleteRenovation(renovationData);
                    }
                    
                    completedInstantly = true;
                }
                else
                {
                    // In the tutorial an unexpired, unrushed renovation opens the rush dialog only
                    // after "TutorialHotel3" is encountered. Otherwise nothing happens and false
                    // is returned.
                    float remainingTime = m_hotelDataService.GetRenovationTimeRemaining();
                    if (remainingTime <= 0.0f)
                    {
                        if (roomView != null)
                        {
                            if (!GlobalDirector.Service<FirstEncounterService>().IsEncountered("RenovationChanges"))
                            {
                                CompleteRenovation(renovationData, roomView, true);
                                roomView.UpdateGiftState(roomView.m_roomData, roomView.m_floorView);
                            }
                            else
                            {
                                CompleteRenovation(renovationData, roomView);
                            }
                        }
                        else
                        {
                            CompleteRenovation(renovationData);
                        }

                        completedInstantly = true;
                    }
                    else
                    {
                        // special case to trigger when TutorialHotel3 is true
                        if (GlobalDirector.Service<FirstEncounterService>().IsEncountered("TutorialHotel3"))
                        {
                            TriggerRushDialog(remainingTime);
                        }
                    }
                }
            }
            else
            {
                float remainingTime = m_hotelDataService.GetRenovationTimeRemaining();

                // Outside the tutorial, unexpired and unrushed opens the rush dialog. A rush or an
                // expired timer applies the renovation.
                if (remainingTime > 0.0f && !rushed)
                {
                    TriggerRushDialog(remainingTime);
                }
                else
                {
                    if(roomView != null)
                    {
                        if (!GlobalDirector.Service<FirstEncounterService>().IsEncountered("RenovationChanges"))
                        {
                            CompleteRenovation(renovationData, roomView, true);
                            roomView.UpdateGiftState(roomView.m_roomData, roomView.m_floorView);
                        }
                        else
                        {
                            CompleteRenovation(renovationData, roomView);
                        }
                    }
                    else
                    {
                        CompleteRenovation(renovationData);
                    }

                    completedInstantly = true;
                }

            }

			return completedInstantly;
		}

		/// <summary>
		/// Reverses the room zoom. The open rush dialog is dismissed and its handlers detached, so
		/// it cannot finish a renovation after the room is left.
		/// </summary>
		private void StartZoomingOutRoomState()
		{
            m_audioService.Play2DSound("ZoomOut");
            m_cameraController.FocusOnHotel(false);
            m_uiController.SetMainHotelUIState();
            m_uiController.TriggerHotelVignetteFade(true);
            m_uiController.SetRoomVignetteInactive(0.8f);
			m_view.LobbyView.SetAmbientParticlesState(true);
            ForceRemoveRushDialog();
		}

		/// <summary>
		/// The second Back moves the FSM ZoomingOutRoom→Idle once the camera has stopped.
		/// </summary>
		private void UpdateZoomingOutRoomState()
		{
			if (!m_cameraController.IsMoving())
			{
                m_fsm.ExecuteAction(HotelSceneFSMDescriptor.Action.Back);
			}
		}

		/// <summary>
		/// Panning returns only after the zoom-out completes, which pairs with the disable in
		/// StartZoomingInRoomState.
		/// </summary>
		private void ExitZoomingOutRoomState()
		{
			m_cameraController.SetCameraPanActive(true);
		}

		/// <summary>
		/// Opens the catalog on the slot's current decor ID. A None or Paint target logs an error
		/// and opens it with ID 0.
		/// </summary>
		private void StartDecoratingState()
		{
			int decorID = 0;

			switch (m_renovationTarget)
			{
				case RenovationTarget.DecorLeft:
					decorID = m_focusedRoom.m_roomData.m_decorLeft;
					break;

				case RenovationTarget.DecorMiddle:
					decorID = m_focusedRoom.m_roomData.m_decorMiddle;
					break;

				case RenovationTarget.DecorRight:
					decorID = m_focusedRoom.m_roomData.m_decorRight;
					break;

				default:
					Debug.LogErrorFormat("Invalid renovation target {0}", m_renovationTarget);
					break;
			}

			m_uiController.SetChangeDecorUIState(m_renovationTarget, decorID);
		}

		/// <summary>
		/// Runs on every exit from Decorating, including after a confirmed purchase, so
		/// m_renovationTarget is None in RoomFocused.
		/// </summary>
		private void ExitDecoratingState()
		{
			m_renovationTarget = RenovationTarget.None;
			m_uiController.ExitDecorUIState();
		}

		/// <summary>
		/// The paint catalog opens on the room's current background ID.
		/// </summary>
		private void StartPaintingState()
		{
			m_uiController.SetChangePaintUIState(m_focusedRoom.m_roomData.m_backgroundID);
		}

		/// <summary>
		/// Reverts any colour preview to the colours stored for m_backgroundID, then clears the
		/// target.
		/// </summary>
		private void ExitPaintingState()
		{
			Color paintColour;
            Color paintSecondaryColour;
            m_hotelDataService.GetRoomColours(m_focusedRoom.m_roomData.m_backgroundID, out paintColour,out paintSecondaryColour);
            m_focusedRoom.SetPaintColours(paintColour, paintSecondaryColour);
            m_renovationTarget = RenovationTarget.None;
			m_uiController.ExitPaintingUIState();
		}

		/// <summary>
		/// Finds the floor view whose number equals m_unlockableFloorIndex. If none matches, it
		/// logs and returns without starting the coroutine that later sends Back.
		/// </summary>
		private void StartNewFloorCeremony()
		{
			m_targetUnlockableFloor = null;
			foreach (HotelFloorView hotelFloorView in m_view.m_floorViews)
			{
				if (hotelFloorView.m_floorNumber == m_unlockableFloorIndex)
				{
					m_targetUnlockableFloor = hotelFloorView;
					break;
				}
			}

			if (m_targetUnlockableFloor == null)
			{
				Debug.LogErrorFormat("Failed to find floor: {0}", m_unlockableFloorIndex);
				return;
			}

			GlobalDirector.ExecuteCoroutine(NewFloorCeremonyCR());
		}

        /// <summary>
        /// The dialog parameter is optional. When it is given, both handlers are detached and the
        /// dialog is dismissed first. The floor is bought through the factory and saved, then the
        /// UI and camera bounds are updated for the new floor count.
        /// </summary>
        public void OnPurchaseFloorConfirmed(PurchaseConfirmationDialog dialogView = null)
        {
            if(dialogView != null)
            {
                dialogView.OnPurchaseConfirmed -= OnPurchaseFloorConfirmed;
                dialogView.OnPurchaseCancelled -= OnPurchaseFloorCancelled;
                dialogView.TriggerDismiss();    
            }

			m_hotelFactory.PurchaseFloor(m_localDirector, m_view);
			m_hotelDataService.Save();

            // Pre-increment, so the UI and the ceremony both use the next index. For example,
            // index 3 becomes 4, the buy-floor UI refreshes with 4, and the ceremony looks for
            // floor 4.
            m_uiController.RefreshBuyFloorUI(++m_unlockableFloorIndex);
            m_cameraController.SetBounds(m_hotelDataService.GetNumFloors());

            m_audioService.Play2DSound("GrindCurrency");
            m_analyticsService.LogParameter("isTutorial", m_fsm.IsInState(HotelSceneFSMDescriptor.State.Tutorial));
            m_analyticsService.LogParameter("hotelLevel", 100000);
            m_analyticsService.LogEvent("hotelLevel");
            m_analyticsService.LogParameter("impressionTrigger", "click");
            m_analyticsService.LogParameter("missionName", "hotelRenovation");

            // The animated ceremony runs only when the FSM has started and is Idle. In any other
            // case, including before Start, the floor's locked objects are cleared at once without
            // animation.
            if (m_fsm.HasStarted() && m_fsm.IsInState(HotelSceneFSMDescriptor.State.Idle))
			{
				m_fsm.ExecuteAction(HotelSceneFSMDescriptor.Action.TriggerNewFloorCeremony);
			}
			else
			{
				foreach (HotelFloorView hotelFloorView in m_view.m_floorViews)
				{
					if (hotelFloorView.m_floorNumber == m_unlockableFloorIndex)
					{
						m_targetUnlockableFloor = hotelFloorView;
						break;
					}
				}

				m_targetUnlockableFloor.ClearLockedObjects();
			}
        }

        /// <summary>
        /// Cancelling only detaches both handlers and dismisses the dialog. No currency or data
        /// changes.
        /// </summary>
        public void OnPurchaseFloorCancelled(PurchaseConfirmationDialog dialogView)
        {
            dialogView.OnPurchaseConfirmed -= OnPurchaseFloorConfirmed;
            dialogView.OnPurchaseCancelled -= OnPurchaseFloorCancelled;
            dialogView.TriggerDismiss();
        }

        /// <summary>
        /// Detaches all three dialog handlers first, so the dialog cannot call back twice. The
        /// premium cost checked here is the one TriggerRushDialog computed when the dialog opened.
        /// Currency is withdrawn only if FinishRenovation accepts the rush.
        /// </summary>
        private void OnPurchaseRushConfirmed(RushRenovationDialog dialogView)
        {
            dialogView.OnPurchaseConfirmed -= OnPurchaseRushConfirmed;
            dialogView.OnWatchAdConfirmed -= OnRushByAdConfirmed;
            dialogView.OnPurchaseCancelled -= OnPurchaseRushCancelled;
            m_rushDialogVisible = false;
            m_rushRenovationDialog = null;

            BankAccount premiumAccount = m_bankService.GetAccount("DefaultPlayerBank");
            bool canAfford = premiumAccount.CanAfford("Premium", m_targetPurchaseCost);

            if (!canAfford)
            {
                m_analyticsService.LogParameter("buttonSource", "outOfGems");
                m_iapService.ShowStore(IAPType.Premium);
            }
            else if (FinishRenovation(true))
            {
                premiumAccount.Withdraw("Premium", m_targetPurchaseCost);
                m_audioService.Play2DSound("PremiumCurrency");
            }
        }

        /// <summary>
        /// Detaches the dialog handlers, logs the UI interaction with an rvImpression count of 1,
        /// then shows a rewarded ad. The renovation finishes in OnAdClosed.
        /// </summary>
        private void OnRushByAdConfirmed(RushRenovationDialog dialogView)
        {
            dialogView.OnPurchaseConfirmed -= OnPurchaseRushConfirmed;
            dialogView.OnWatchAdConfirmed -= OnRushByAdConfirmed;
            dialogView.OnPurchaseCancelled -= OnPurchaseRushCancelled;
            m_rushDialogVisible = false;
            m_rushRenovationDialog = null;

            m_analyticsService.LogParameter("rvOrigin", "hotelRenovation");
            m_analyticsService.LogParameter("rvType", "rvBuild");
            var rvInfo = new JsonDictionary
            {
                {"rvImpression", 1}
            };

            m_analyticsService.LogParameter("UIAction", "click");
            string uiName = "watchAd";
            m_analyticsService.LogParameter("UIName", uiName);
            string uiLocation = string.Format("{0}_{1}", "popupRushDecoration", uiName);
            m_analyticsService.LogParameter("UILocation", uiLocation);
            m_analyticsService.LogParameter("UIType", "button");
            m_analyticsService.LogEvent("uiInteraction", rvInfo, false);
            m_adsService.ShowRewardedAd(AdsService.AdType.RushBuild, OnAdClosed);
        }

        /// <summary>
        /// A successful ad finishes the renovation as a rush. The FinishRenovation state gate still
        /// applies when the ad closes, and its return value is not used.
        /// </summary>
        private void OnAdClosed(bool success)
        {
            if (success)
            {
                FinishRenovation(true);
            }
        }

        /// <summary>
        /// Clears the dialog tracking. The renovation keeps running.
        /// </summary>
        private void OnPurchaseRushCancelled(RushRenovationDialog dialogView)
        {
            dialogView.OnPurchaseConfirmed -= OnPurchaseRushConfirmed;
            dialogView.OnWatchAdConfirmed -= OnRushByAdConfirmed;
            dialogView.OnPurchaseCancelled -= OnPurchaseRushCancelled;
            m_rushDialogVisible = false;
            m_rushRenovationDialog = null;
        }

        /// <summary>
        /// Rebuilds the slot's prefab from the decor ID stored in room data, which undoes a
        /// preview. For a None or Paint target it only logs an error.
        /// </summary>
        private void ResetTargetRoomDecor()
        {
            bool validTarget = true;
            int decorID = 0;
            switch (m_renovationTarget)
            {
                case RenovationTarget.DecorLeft:
                    decorID = m_focusedRoom.m_roomData.m_decorLeft;
                    break;

                case RenovationTarget.DecorMiddle:
                    decorID = m_focusedRoom.m_roomData.m_decorMiddle;
                    break;

                case RenovationTarget.DecorRight:
                    decorID = m_focusedRoom.m_roomData.m_decorRight;
                    break;

                default:
                    validTarget = false;
                    Debug.LogError("Unexpected renovation target");
                    break;
            }

            if (validTarget)
            {
                string path = HotelFactory.k_decorPrefabBasePath + m_hotelDataService.GetDecorPrefabName(decorID);
                m_focusedRoom.UpdateDecoration(m_renovationTarget, path);
            }
        }

        /// <summary>
        /// The sequence turns off panning and exit, and disables the locked gift colliders on the
        /// floor's first two room views, so those views must exist. It focuses the floor and waits
        /// for the camera, then waits 0.5 s, plays the reveal, waits 0.15 s, clears the locks, and
        /// waits 1.4 s. That is 2.05 s of fixed delay on top of the camera moves before it zooms
        /// out and restores input.
        /// </summary>
        private IEnumerator NewFloorCeremonyCR()
		{
			m_cameraController.SetCameraPanActive(false);
			m_allowExit = false;
			m_targetUnlockableFloor.m_roomViews[0].m_giftImageLocked.GetComponent<BoxCollider>().enabled = false;
			m_targetUnlockableFloor.m_roomViews[1].m_giftImageLocked.GetComponent<BoxCollider>().enabled = false;

			m_cameraController.FocusOnFloor(m_targetUnlockableFloor, HotelCameraController.k_cameraFocusDuration);

			yield return new WaitUntil(() => !m_cameraController.IsMoving());
            
            yield return new WaitForSeconds(0.5f);

			m_audioService.Play2DSound("HotelUnlockFloor");
			m_audioService.Play2DSound("HotelFireworks");
			m_fxController.TriggerFloorReveal(m_targetUnlockableFloor);

			yield return new WaitForSeconds(0.15f);

			m_targetUnlockableFloor.ClearLockedObjects();

			yield return new WaitForSeconds(1.4f);

            m_cameraController.FocusOnHotel(false);
            m_uiController.TriggerHotelVignetteFade(true);
			m_view.LobbyView.SetAmbientParticlesState(true);

			yield return new WaitUntil(() => !m_cameraController.IsMoving());

            m_cameraController.SetCameraPanActive(true);
            m_allowExit = true;
            m_targetUnlockableFloor.m_roomViews[0].m_giftImageLocked.GetComponent<BoxCollider>().enabled = true;
            m_targetUnlockableFloor.m_roomViews[1].m_giftImageLocked.GetComponent<BoxCollider>().enabled = true;

            // NewFloorCeremony→Idle, which re-runs StartIdleState and its floor-unlock check.
            m_fsm.ExecuteAction(HotelSceneFSMDescriptor.Action.Back);
		}

		/// <summary>
		/// Mirrors the room zoom, but sets the lobby UI straight away instead of on arrival.
		/// </summary>
		private void StartZoomingInLobbyState()
		{
            m_audioService.Play2DSound("ZoomIn");
			m_cameraController.FocusOnLobby(m_view.LobbyView);
			m_cameraController.SetCameraPanActive(false);
			m_uiController.SetLobbyFocusUIState();
		}

		/// <summary>
		/// The second FocusLobby moves the FSM ZoomingInLobby→LobbyFocused once the camera has
		/// stopped.
		/// </summary>
		private void UpdateZoomingInLobbyState()
		{
			if (!m_cameraController.IsMoving())
			{
                m_fsm.ExecuteAction(HotelSceneFSMDescriptor.Action.FocusLobby);
			}
		}

		/// <summary>
		/// Returns the camera to the hotel view and restores the main UI.
		/// </summary>
		private void StartZoomingOutLobbyState()
		{
            m_audioService.Play2DSound("ZoomOut");
            m_cameraController.FocusOnHotel(true);
            m_uiController.SetMainHotelUIState();
		}

		/// <summary>
		/// The second Back moves the FSM ZoomingOutLobby→Idle once the camera has stopped.
		/// </summary>
		private void UpdateZoomingOutLobbyState()
		{
			if (!m_cameraController.IsMoving())
			{
                m_fsm.ExecuteAction(HotelSceneFSMDescriptor.Action.Back);
			}
		}

		/// <summary>
		/// Panning returns only after the zoom-out completes, which pairs with the disable in
		/// StartZoomingInLobbyState.
		/// </summary>
		private void ExitZoomingOutLobbyState()
		{
			m_cameraController.SetCameraPanActive(true);
		}

        /// <summary>
        /// Stores the cost and ID for TriggerConfirmPurchaseDecor, then shows the preview UI and
        /// the previewed prefab. No currency or saved data changes.
        /// </summary>
        private void ConfirmDecorPurchase(int decorID, int grindCost)
        {
            m_targetPurchaseCost = grindCost;
            m_targetPurchaseID = decorID;
            m_uiController.SetPreviewDecorUIState(m_focusedRoom, m_renovationTarget, m_targetPurchaseCost);
            SetTemporaryDecoration(decorID);
        }

        /// <summary>
        /// Applies the finished renovation to the given room view, or to m_focusedRoom when none is
        /// given. It writes the target ID into the slot, sets the stage marker and increments
        /// m_renovationStage unless withBackwardsCompatibility is set, plays the reveal, counts
        /// first-time renovations, clears and saves the renovation data, and may grant a completion
        /// reward. For example, DecorLeft at stage 1 with a starting-index previous ID sets
        /// m_stageTwo = 1, raises the stage to 2, and increments the unique renovation count.
        /// </summary>
        private void CompleteRenovation(HotelRenovationData renovationData, HotelRoomView roomView = null, bool withBackwardsCompatibility = false)
		{
            HotelRoomView roomViewToUse;
            if(roomView != null)
            {
                roomViewToUse = roomView;
            }
            else
            {
                roomViewToUse = m_focusedRoom;
            }

            bool roomContentChanged = false;
            int targetPreviousID = 0;

			// The old ID is captured before it is overwritten, because the unique-renovation check
			// below tests whether the slot still held a starting value.
			switch (renovationData.m_renovationTarget)
			{
				case RenovationTarget.DecorLeft:
					targetPreviousID = roomViewToUse.m_roomData.m_decorLeft;

                    roomViewToUse.m_roomData.m_decorLeft = renovationData.m_targetID;
					roomContentChanged = true;
                
                    // Decor completion writes marker 1 into the stage field chosen by
                    // m_renovationStage, then advances the stage. The stage is incremented even
                    // when it was outside 0–3 and no field was written.
                    if(!withBackwardsCompatibility)
                    {
                        int renovationStage = roomViewToUse.m_roomData.m_renovationStage;
                                        
                        if (renovationStage == 0)
                        {
                            roomViewToUse.m_roomData.m_stageOne = 1;
                        }
                        if (renovationStage == 1)
                        {
                            roomViewToUse.m_roomData.m_stageTwo = 1;
                        }
                        if (renovationStage == 2)
                        {
                            roomViewToUse.m_roomData.m_stageThree = 1;
                        }
                        if (renovationStage == 3)
                        {
                            roomViewToUse.m_roomData.m_stageFour = 1;
                        }
                                        
                        roomViewToUse.m_roomData.m_renovationStage++;
                        
                    }

					break;

				case RenovationTarget.DecorMiddle:
					targetPreviousID = roomViewToUse.m_roomData.m_decorMiddle;

                    roomViewToUse.m_roomData.m_decorMiddle = renovationData.m_targetID;
					roomContentChanged = true;
                    
                    if(!withBackwardsCompatibility)
                    {
                        int renovationStage = roomViewToUse.m_roomData.m_renovationStage;
                                        
                        if (renovationStage == 0)
                        {
                            roomViewToUse.m_roomData.m_stageOne = 1;
                        }
                        if (renovationStage == 1)
                        {
                            roomViewToUse.m_roomData.m_stageTwo = 1;
                        }
                        if (renovationStage == 2)
                        {
                            roomViewToUse.m_roomData.m_stageThree = 1;
                        }
                        if (renovationStage == 3)
                        {
                            roomViewToUse.m_roomData.m_stageFour = 1;
                        }
                                        
                        roomViewToUse.m_roomData.m_renovationStage++;
                        
                    }

					break;

				case RenovationTarget.DecorRight:
					targetPreviousID = roomViewToUse.m_roomData.m_decorRight;

                    roomViewToUse.m_roomData.m_decorRight = renovationData.m_targetID;
					roomContentChanged = true;
                    
                    if(!withBackwardsCompatibility)
                    {
                        int renovationStage = roomViewToUse.m_roomData.m_renovationStage;
                                        
                        if (renovationStage == 0)
                        {
                            roomViewToUse.m_roomData.m_stageOne = 1;
                        }
                        if (renovationStage == 1)
                        {
                            roomViewToUse.m_roomData.m_stageTwo = 1;
                        }
                        if (renovationStage == 2)
                        {
                            roomViewToUse.m_roomData.m_stageThree = 1;
                        }
                        if (renovationStage == 3)
                        {
                            roomViewToUse.m_roomData.m_stageFour = 1;
                        }
                                        
                        roomViewToUse.m_roomData.m_renovationStage++;
                        
                    }

					break;

                // Paint does not set roomContentChanged, so no decor prefab is swapped below. The
                // colours are looked up again from m_backgroundID after UpdatePaint has run.
                case RenovationTarget.Paint:
					targetPreviousID = roomViewToUse.m_roomData.m_backgroundID;

                    roomViewToUse.UpdatePaint(renovationData.m_targetID);

                    Color paintColour;
                    Color paintSecondaryColour;
                    m_hotelDataService.GetRoomColours(roomViewToUse.m_roomData.m_backgroundID, out paintColour, out paintSecondaryColour);
                    roomViewToUse.SetPaintColours(paintColour, paintSecondaryColour);
                    
                    // Paint completion uses marker 2, so a finished paint stage can be told apart
                    // from a finished decor stage (1).
                    if(!withBackwardsCompatibility)
                    {
                        int renovationStage = roomViewToUse.m_roomData.m_renovationStage;
                                        
                        if (renovationStage == 0)
                        {
                            roomViewToUse.m_roomData.m_stageOne = 2;
                        }
                        if (renovationStage == 1)
                        {
                            roomViewToUse.m_roomData.m_stageTwo = 2;
                        }
                        if (renovationStage == 2)
                        {
                            roomViewToUse.m_roomData.m_stageThree = 2;
                        }
                        if (renovationStage == 3)
                        {
                            roomViewToUse.m_roomData.m_stageFour = 2;
                        }
                                        
                        roomViewToUse.m_roomData.m_renovationStage++;
                    }

					break;
			}

			m_fxController.TriggerItemReveal(roomViewToUse, renovationData.m_renovationTarget);
			m_audioService.Play2DSound("HotelUnlockFloor");

			bool roomCompleted = false;

			// Only a slot that still held its starting decor or paint counts as a new unique
			// renovation. Only then is the room tested for full renovation, so redecorating a slot
			// never grants the completion reward.
			switch (renovationData.m_renovationTarget)
			{
				case RenovationTarget.DecorLeft:
				case RenovationTarget.DecorMiddle:
				case RenovationTarget.DecorRight:
					if (DecorData.IsStartingDecorIndex(targetPreviousID))
					{
                        m_hotelDataService.IncrementUniqueRenovations();
                        roomCompleted = HotelDataService.IsRoomFullyRenovated(roomViewToUse.m_roomData);
					}
					break;

				case RenovationTarget.Paint:
					if (PaintData.IsStartingPaintIndex(targetPreviousID))
					{
                        m_hotelDataService.IncrementUniqueRenovations();
                        roomCompleted = HotelDataService.IsRoomFullyRenovated(roomViewToUse.m_roomData);
					}
					break;
			}

			// Loads the prefab for the new decor ID now that the room data holds it.
			if (roomContentChanged)
			{
                string path = HotelFactory.k_decorPrefabBasePath + m_hotelDataService.GetDecorPrefabName(renovationData.m_targetID);
				roomViewToUse.UpdateDecoration(renovationData.m_renovationTarget, path);
			}
   
            // Clearing the renovation data ends the renovation for RenovationInProgress and
            // FinishRenovation, and it is saved together with the slot changes above.
            m_hotelDataService.HotelData.m_renovationData = null;
			m_hotelDataService.Save();

            m_view.RefreshBuilders(m_hotelDataService);

            // No completion reward is given when a room view was passed in. As a result,
            // m_focusedRoom is the completed room whenever the reward branch runs.
            if(roomView != null)
            {
                roomCompleted = false;
            }

			if (roomCompleted)
			{
                m_analyticsService.LogParameter("hotelLevel", 1000);
                m_analyticsService.LogEvent("hotelLevel");

                // The tutorial's first room gets the analytics event but no loot box. Large
                // satisfaction is added only in the loot-box callback.
                if (m_focusedRoom != m_firstRoom)
                {
                    m_lootBoxService.RewardRenovationLootBox(roomViewToUse, m_view, () => { 
                        m_rateService.AddLargeSatisfaction();
                    });
                }
            }

            // The tutorial advances through a notification. Outside it, the room UI is rebuilt
            // only for the focused room, because a passed-in room view is not the one on screen.
            if (m_fsm.IsInState(HotelSceneFSMDescriptor.State.Tutorial))
            {
                m_uiController.DisableRoomUI();
                m_notificationService.PostNotification(NotificationType.k_tutorialPurchaseItemClicked);
            }
            else
            {
                if (roomView == null)
                {
                    StartRoomFocusedState();
                }
            }
		}

		/// <summary>
		/// Rounds the remaining seconds up before pricing, so 12.3 s is priced as 13. The cost
		/// overwrites m_targetPurchaseCost. Each of the three handlers detaches all three, so only
		/// the first response is handled.
		/// </summary>
		private void TriggerRushDialog(float secondsRemaining)
		{
			m_targetPurchaseCost = m_hotelDataService.GetRenovationRushCost(Mathf.CeilToInt(secondsRemaining));

			m_rushRenovationDialog = m_uiController.PushRushDialog(m_targetPurchaseCost);
			m_rushRenovationDialog.OnPurchaseConfirmed += OnPurchaseRushConfirmed;
			m_rushRenovationDialog.OnWatchAdConfirmed += OnRushByAdConfirmed;
			m_rushRenovationDialog.OnPurchaseCancelled += OnPurchaseRushCancelled;
			m_rushDialogVisible = true;
		}

        /// <summary>
        /// Does nothing while the purchase-decor UI is open. The four focused states step back
        /// unless the store was just dismissed or the rush dialog is showing. Idle hands Back to
        /// the hotel local director. The zoom, tutorial and ceremony states ignore it.
        /// </summary>
        private void OnBackButtonPressed()
        {
            if (m_uiController.IsPurchaseDecorUiActive())
                return;

            if (m_fsm.IsInState(HotelSceneFSMDescriptor.State.Decorating) ||
                m_fsm.IsInState(HotelSceneFSMDescriptor.State.LobbyFocused) ||
                m_fsm.IsInState(HotelSceneFSMDescriptor.State.Painting) ||
                m_fsm.IsInState(HotelSceneFSMDescriptor.State.RoomFocused))
            {
                if (!m_iapService.WasStoreJustDismissed() && !m_rushDialogVisible)
                {
                    m_fsm.ExecuteAction(HotelSceneFSMDescriptor.Action.Back);
                }
            }
            else if (m_fsm.IsInState(HotelSceneFSMDescriptor.State.Idle))
            {
                (m_localDirector as HotelLocalDirector).OnBackButton();
            }
        }

        /// <summary>
        /// Tags the transaction with the focused room's number. For example, room 5 buying paint 12
        /// logs missionName "hotelRoom_5" and item "paint_12". The item type is "decorate" when the
        /// slot still holds its starting ID, and "k_itemTypeRedecorate" otherwise. The grind cost
        /// is reported as "GRIND" soft currency.
        /// </summary>
        private void LogDecorationTransactionEvent(RenovationTarget renovationTarget, int itemId, int cost)
        {
            int roomId = m_focusedRoom.m_roomData.m_roomNumber;
            m_analyticsService.LogParameter("missionName", string.Format("{0}_{1}", "hotelRoom", roomId));
            m_analyticsService.LogParameter("locationSource", string.Format("{0}_{1}", "hotelRoom", roomId));
            m_analyticsService.LogParameter("impressionTrigger", "click");

            string transactionContext = "use";
            string itemName = string.Empty;
            string itemType = string.Empty;
            if (renovationTarget == RenovationTarget.Paint)
            {
                itemName = string.Format("{0}_{1}", "paint", itemId);
                bool isInitialRenovation = PaintData.IsStartingPaintIndex(m_focusedRoom.m_roomData.m_backgroundID);
                itemType = isInitialRenovation ? "decorate" : "k_itemTypeRedecorate";
            }
            else
            {
                itemName = string.Format("{0}_{1}", "decoration", itemId);
                // Stays 0 when the target is None or Paint, which cannot reach this branch from
                // the callers shown.
                int previousDecorId = 0;
                switch (renovationTarget)
                {
                    case RenovationTarget.DecorLeft:
                        previousDecorId = m_focusedRoom.m_roomData.m_decorLeft;
                        break;

                    case RenovationTarget.DecorRight:
                        previousDecorId = m_focusedRoom.m_roomData.m_decorRight;
                        break;

                    case RenovationTarget.DecorMiddle:
                        previousDecorId = m_focusedRoom.m_roomData.m_decorMiddle;
                        break;

                }
                bool isInitialRenovation = DecorData.IsStartingDecorIndex(previousDecorId);
                itemType = isInitialRenovation ? "decorate" : "k_itemTypeRedecorate";

            } 
            Dictionary<string, object> virtualCurrencyItem = new Dictionary<string, object>
            {
                {"virtualCurrencies", new List<object>{ AnalyticsUtils.CreateVirtualCurrencyItem("softcurrency", "GRIND", cost) }}
            };

            Dictionary<string, object> transactionItem = new Dictionary<string, object>
            {
                {"items", new List<object>{ AnalyticsUtils.CreateTransactionItem(itemName, itemType, 1) }}
            };
            m_analyticsService.LogTransaction(transactionContext, transactionItem, virtualCurrencyItem, null, "TRADE");
        }

        /// <summary>
        /// Returns early only when no dialog is tracked. Otherwise it dismisses the dialog,
        /// detaches the three handlers and resets the tracking fields.
        /// </summary>
        private void ForceRemoveRushDialog()
        {
            if (!m_rushDialogVisible && m_rushRenovationDialog == null)
                return;

            m_rushRenovationDialog.TriggerDismiss();
            m_rushRenovationDialog.OnPurchaseConfirmed -= OnPurchaseRushConfirmed;
            m_rushRenovationDialog.OnWatchAdConfirmed -= OnRushByAdConfirmed;
            m_rushRenovationDialog.OnPurchaseCancelled -= OnPurchaseRushCancelled;
            m_rushDialogVisible = false;
            m_rushRenovationDialog = null;
        }

        /// <summary>
        /// Lets outside code open or close exit while a flow is running. The next Idle entry or the
        /// end of the ceremony overrides it.
        /// </summary>
        public void ModifyAllowExit(bool state)
        {
            m_allowExit = state;
        }

        /// <summary>
        /// Subscribes ten tutorial notifications that RemoveObservers later detaches, and makes the
        /// first room the focused room so the purchase methods have a target. Index 1 runs the
        /// first-floor intro, and indexes 2–6 run the base intro with the index. Each intro
        /// callback turns on the renovation timer. Any other index logs an error and skips the
        /// intro.
        /// </summary>
        private void StartTutorialState()
        {
            m_notificationService.AddObserver(NotificationType.k_tutorialStart, TriggerHighlightRoomOne);
            m_notificationService.AddObserver(NotificationType.k_tutorialFocusRoomOne, TriggerFocusRoomOne);
            m_notificationService.AddObserver(NotificationType.k_tutorialRevealDecorateButton, TriggerRevealDecorateButton);
            m_notificationService.AddObserver(NotificationType.k_tutorialRevealDecorCatalog, TriggerRevealDecorCatalog);
            m_notificationService.AddObserver(NotificationType.k_tutorialRevealMenuIcon, TriggerEnableHomeButton);
            m_notificationService.AddObserver(NotificationType.k_tutorialRevealDecorProgress, TriggerRevealDecorateProgress);
            m_notificationService.AddObserver(NotificationType.k_tutorialRevealRushRenovation, TriggerEnableRushRenovationButton);
            m_notificationService.AddObserver(NotificationType.k_tutorialRevealPaintCatalog, TriggerRevealPaintCatalog);
            m_notificationService.AddObserver(NotificationType.k_tutorialFocusHotel, TriggerFocusHotel);
            m_notificationService.AddObserver(NotificationType.k_tutorialComplete, TriggerCompletedTutorial);

            m_firstRoom = m_view.m_floorViews.GetFirst().m_roomViews.GetFirst();
            m_focusedRoom = m_firstRoom;

            m_uiController.SetIntroUIState();

            if (m_activeTutorialIndex == 1)
            {
                m_cameraController.TriggerIntroTutorialOne(m_view.m_floorViews.GetFirst(), () =>
                {
                    m_viewingRenovatingRoom = true;
                });
            }
            else if (m_activeTutorialIndex >= 2 && m_activeTutorialIndex <= 6)
            {
                m_cameraController.TriggerIntroTutorialBase(m_activeTutorialIndex, m_firstRoom, () =>
                {
                    m_viewingRenovatingRoom = true;
                });
            }
            else
            {
                Debug.LogErrorFormat("Unhandled tutorial index: {0}", m_activeTutorialIndex);
            }

            m_cameraController.SetCameraPanActive(false);
        }

        /// <summary>
        /// Refreshes the countdown while the room is being viewed. Once the time is up and the
        /// camera has stopped, the rush button is enabled.
        /// </summary>
        private void UpdateTutorialState()
        {
            if (m_viewingRenovatingRoom)
            {
                UpdateRoomFocusedState();

                if (m_hotelDataService.RenovationInProgress())
                {
                    float renovationTime = m_hotelDataService.GetRenovationTimeRemaining();
                    if (renovationTime <= 0.0f && !m_cameraController.IsMoving())
                    {
                        m_uiController.SetRushRenovationActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Restores the main UI and panning, refreshes the gift state of the first floor's second
        /// room, then detaches every tutorial observer and the room-one click handler.
        /// </summary>
        private void ExitTutorialState()
        {
            m_uiController.SetMainHotelUIState();
            m_cameraController.SetCameraPanActive(true);

            // Last room needs to reenable its trigger
            m_view.m_floorViews.GetFirst().m_roomViews[1].UpdateGiftState(m_view.m_floorViews.GetFirst().m_roomViews[1].m_roomData, m_view.m_floorViews.GetFirst());

            RemoveObservers();
        }

        /// <summary>
        /// Called from both ExitTutorialState and OnEntityDispose. m_listeningRoomOneClicks is not
        /// cleared, so a second call detaches again, and removing a handler that is no longer
        /// attached does nothing.
        /// </summary>
        private void RemoveObservers()
        {
            if (m_notificationService != null)
            {
                m_notificationService.RemoveObserver(TriggerHighlightRoomOne);
                m_notificationService.RemoveObserver(TriggerFocusRoomOne);
                m_notificationService.RemoveObserver(TriggerRevealDecorateButton);
                m_notificationService.RemoveObserver(TriggerRevealDecorCatalog);
                m_notificationService.RemoveObserver(TriggerEnableHomeButton);
                m_notificationService.RemoveObserver(TriggerRevealDecorateProgress);
                m_notificationService.RemoveObserver(TriggerEnableRushRenovationButton);
                m_notificationService.RemoveObserver(TriggerRevealPaintCatalog);
                m_notificationService.RemoveObserver(TriggerFocusHotel);
                m_notificationService.RemoveObserver(TriggerCompletedTutorial);
            }

            if (m_listeningRoomOneClicks)
            {
                m_firstRoom.OnRoomClicked -= OnTutorialRoomClicked;
            }
        }

        /// <summary>
        /// Spotlights the first room. The extras overlay is created only before "TutorialHotel1" is
        /// encountered. Clicks on that room are then routed to OnTutorialRoomClicked.
        /// </summary>
        private void TriggerHighlightRoomOne(Notification notification)
        {
            m_uiController.SetRoomVignetteActive(m_firstRoom.transform.position, 0.8f, 0.75f);

            if (!GlobalDirector.Service<FirstEncounterService>().IsEncountered("TutorialHotel1"))
            {
                m_tutorialExtras = ResourceUtils.LoadAndInstantiateGameObject("Prefabs/UI/Hotel/TutorialExtrasPrefab");
            }
            m_firstRoom.OnRoomClicked += OnTutorialRoomClicked;
            m_listeningRoomOneClicks = true;
        }

        /// <summary>
        /// The tutorial's room click posts a notification instead of moving the FSM.
        /// </summary>
        private void OnTutorialRoomClicked(HotelRoomView roomView)
        {
            if (m_tutorialExtras != null)
            {
                m_tutorialExtras.SetActive(false);
            }
            m_notificationService.PostNotification(NotificationType.k_tutorialClickedRoomOne);
        }

        /// <summary>
        /// Unlike the polled zoom states, this focus reports arrival through a callback that posts
        /// the focused notification.
        /// </summary>
        private void TriggerFocusRoomOne(Notification notification)
        {
            m_cameraController.FocusOnRoom(m_firstRoom, OnTutorialRoomFocused, HotelCameraController.k_cameraFocusDuration);
        }

        private void OnTutorialRoomFocused()
        {
            m_notificationService.PostNotification(NotificationType.k_tutorialFocusedRoomOne);
        }

        /// <summary>
        /// The notification must carry "RenovationTarget". Without it, the method logs and returns
        /// without revealing anything.
        /// </summary>
        private void TriggerRevealDecorateButton(Notification notification)
        {
            if (!notification.m_data.ContainsKey("RenovationTarget"))
            {
                Debug.LogErrorFormat("Failed to find data for key: {0}", "RenovationTarget");
                return;
            }

            var renovationTarget = notification.m_data["RenovationTarget"].AsEnum<RenovationTarget>();
            m_uiController.TutorialRevealRenovationButton(renovationTarget);
        }

        /// <summary>
        /// Both "RenovationTarget" and "TargetDecorIndex" must be present. They are kept in fields
        /// so TriggerCancelPurchaseDecor can reopen the same catalog position.
        /// </summary>
        private void TriggerRevealDecorCatalog(Notification notification)
        {
            if (!notification.m_data.ContainsKey("RenovationTarget"))
            {
                Debug.LogErrorFormat("Failed to find data for key: {0}", "RenovationTarget");
                return;
            }

            if (!notification.m_data.ContainsKey("TargetDecorIndex"))
            {
                Debug.LogErrorFormat("Failed to find data for key: {0}", "TargetDecorIndex");
                return;
            }

            m_renovationTarget = notification.m_data["RenovationTarget"].AsEnum<RenovationTarget>();
            m_tutorialDecorIndex = notification.m_data["TargetDecorIndex"].AsInt();
            m_uiController.TutorialRevealDecorCatalog(m_renovationTarget, m_tutorialDecorIndex);
        }

        /// <summary>
        /// Re-enables the home button that the tutorial keeps disabled.
        /// </summary>
        private void TriggerEnableHomeButton(Notification notification)
        {
            m_uiController.TutorialSetHomeButtonState(true);
        }

        /// <summary>
        /// Reveals the decor progress UI at this tutorial step.
        /// </summary>
        private void TriggerRevealDecorateProgress(Notification notification)
        {
            m_uiController.TriggerRevealDecorateProgress();
        }

        /// <summary>
        /// Reveals the rush renovation button at this tutorial step.
        /// </summary>
        private void TriggerEnableRushRenovationButton(Notification notification)
        {
            m_uiController.TriggerEnableRushRenovationButton();
        }

        /// <summary>
        /// Reveals the paint catalog at this tutorial step.
        /// </summary>
        private void TriggerRevealPaintCatalog(Notification notification)
        {
            m_uiController.TutorialRevealPaintCatalog();
        }

        /// <summary>
        /// Zooms back to the hotel and posts the next tutorial step when the camera arrives. The
        /// room spotlight fades out meanwhile.
        /// </summary>
        private void TriggerFocusHotel(Notification notification)
        {
            m_cameraController.FocusOnHotel(false, () =>
            {
                m_notificationService.PostNotification(NotificationType.k_tutorialFocusedHotelHome);
            });
            m_uiController.SetRoomVignetteInactive(0.8f);
        }

        /// <summary>
        /// CompleteTutorial moves Tutorial→Idle, which runs ExitTutorialState (removing the
        /// observers) and then StartIdleState.
        /// </summary>
        private void TriggerCompletedTutorial(Notification notification)
        {
            m_uiController.TutorialClearHighlighting();
            m_fsm.ExecuteAction(HotelSceneFSMDescriptor.Action.CompleteTutorial);
        }
    }
}
