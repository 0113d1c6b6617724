/*
 * Runs the pause screen. When pause is pressed it fills in the level stats, and it turns resume,
 * retry, quit and settings presses into calls on the level UI controller, the pause service and
 * static events. Initialise is called from LevelUIController.InitialiseLate and must run before
 * any button handler, since each handler uses the services it gathers. OnPausePressed ends in
 * LevelUIController.TriggerPauseUI, which calls Show; resume goes back through TriggerGameUI,
 * which calls Hide. Show and Hide drive the animator and m_paused, and only TriggerDismissed
 * deactivates the object.
 */
namespace Goth
{
	using System;
    using CoreFramework;
    using TabTale.Plugins.PSDK;
    using TMPro;
    using UnityEngine;

    public class PauseScreenView : MonoBehaviour
    {
		// Public UI Events
		public static event Action OnRetryLevelClicked;
		/// <summary>
		/// Static events shared by every instance. LevelUIController forwards retry and quit to the
		/// level controller, and Show raises OnPauseClicked.
		/// </summary>
		public static event Action OnQuitClicked;
        public static event Action OnPauseClicked;

        [SerializeField] private SubObjectivesUIController  m_objectivesPanel;
        [SerializeField] private TextMeshProUGUI            m_grindText;
        [SerializeField] private TextMeshProUGUI            m_timeText;
        [SerializeField] private TextMeshProUGUI            m_scoreText;
        [SerializeField] private GameObject                 m_uniqueCollectCompleteObject;
        [SerializeField] private Animator                   m_animator;

        // Services
        private GothInputManager    m_inputManager;
        private LevelTimeService    m_timeService;
        private BankService         m_bankService;

        private LevelUIController   m_levelUIController;
        private PauseService        m_pauseService;
        private GothDialogService   m_dialogService;
        private GothAudioService    m_audioService;
        private BackButtonService   m_backButtonService;
        private AnalyticsService    m_analyticsService;
        private LocationService     m_locationService;
        private NotificationService m_notificationService;

        // References
        private int                 m_numCollectedUniques;
        /// <summary>
        /// True between Show and Hide, and read by OnBackButtonPressed.
        /// </summary>
        private bool                m_paused;

        // Called by the LevelUIController
        public void Initialise(LocalDirector localDirector, LevelUIController levelUIController)
        {
            // The input manager is the engine's InputManager singleton cast with as, so it is null
            // if that instance is not a GothInputManager.
            m_inputManager = MoreMountains.Tools.Singleton<MoreMountains.CorgiEngine.InputManager>.Instance as GothInputManager;
            m_timeService = localDirector.GetService<LevelTimeService>();
            m_bankService = GlobalDirector.Service<BankService>();
            m_levelUIController = levelUIController;
            m_pauseService = localDirector.GetService<PauseService>();
            m_dialogService = GlobalDirector.Service<DialogService>() as GothDialogService;
            m_audioService = GlobalDirector.Service<AudioService>() as GothAudioService;
            m_analyticsService = GlobalDirector.Service<AnalyticsService>();
            m_locationService = GlobalDirector.Service<LocationService>();
            m_notificationService = GlobalDirector.Service<NotificationService>();
            m_backButtonService = GlobalDirector.Service<BackButtonService>();

            // OnDestroy removes this subscription again.
            m_backButtonService.OnBackButtonPressed += OnBackButtonPressed;

            m_objectivesPanel.Initialise(localDirector);
        }

        /// <summary>
        /// If the language service has a Cyrillic font, the three stat texts switch to it;
        /// otherwise the assigned fonts stay.
        /// </summary>
        private void Awake()
        {
            var fontService = GlobalDirector.Service<LanguageService>();
            var cyrillicFontAsset = fontService.GetCyrillicFont();
            if (cyrillicFontAsset == null)
            {
                return;
            }

            m_grindText.font = cyrillicFontAsset;
            m_timeText.font = cyrillicFontAsset;
            m_scoreText.font = cyrillicFontAsset;
        }

        private void OnDestroy()
        {
            // m_backButtonService is null when Initialise never ran, and then there is no
            // subscription to remove.
            if(m_backButtonService == null)
            {
                return;
            }

            m_backButtonService.OnBackButtonPressed -= OnBackButtonPressed;
        }

        /// <summary>
        /// Ignores the press when there is no player, when health is at or below zero, or when the
        /// character is dead or respawning. Otherwise it refreshes the objectives and stats, hides
        /// the input HUD, and has the level UI controller open the screen and pause.
        /// </summary>
        public void OnPausePressed()
        {
            var player = MoreMountains.Tools.Singleton<MoreMountains.CorgiEngine.LevelManager>.Instance.Player;
            if(player == null)
            {
                return;
            }

            var health = player._health;
            if (health.CurrentHealth <= 0)
            {
                return;
            }

            var state = player.ConditionState.CurrentState;
            if (state == MoreMountains.CorgiEngine.CharacterStates.CharacterConditions.Dead)
            {
                return;
            }

            if(state == MoreMountains.CorgiEngine.CharacterStates.CharacterConditions.Respawn)
            {
                return;
            }

            m_objectivesPanel.RefreshView();

            // Grind and score are balances in the "LevelAccount" account, and the level time is
            // formatted by TimeUtils.
            m_grindText.text = m_bankService.GetBalance("Grind", "LevelAccount").ToString();
            m_timeText.text = TimeUtils.GetFormattedTime(m_timeService.GetCurrentTime());
            m_scoreText.text = m_bankService.GetBalance("Score", "LevelAccount").ToString();

            m_numCollectedUniques = m_bankService.GetBalance("WolfPup", "LevelAccount");
            // A single collected pup counts as complete, so the marker shows for any balance of 1
            // or more.
            bool allUniquesCollected = m_numCollectedUniques >= 1;

            m_uniqueCollectCompleteObject.SetActive(allUniquesCollected);

            m_inputManager.SetHUDVisible(false);
            m_levelUIController.TriggerPauseUI();

            // Play Audio
            m_audioService.Play2DSound("ButtonSelect_Positive");

            // Analytics
            m_analyticsService.LogParameter("UIAction", "click");
            // The parameters are set first and then sent with the uiInteraction event. Here
            // UILocation becomes "popupPause_pause".
            string uiName = "pause";
            m_analyticsService.LogParameter("UIName", uiName);
            string uiLocation = String.Format("{0}_{1}", "popupPause", uiName);
            m_analyticsService.LogParameter("UILocation", uiLocation);
            m_analyticsService.LogParameter("UIType", "button");
            m_analyticsService.LogEvent("uiInteraction", null);
        }

        /// <summary>
        /// Shows the input HUD and logs analytics first. TriggerGameUI then hides this view, turns
        /// input back on and unpauses.
        /// </summary>
        public void OnResumePressed()
        {
            m_inputManager.SetHUDVisible(true);

            // Analytics
            m_analyticsService.LogParameter("UIAction", "click");
            String uiName = "resume";
            m_analyticsService.LogParameter("UIName", uiName);
            String uiLocation = String.Format("{0}_{1}", "popupPause", uiName);
            m_analyticsService.LogParameter("UILocation", uiLocation);
            m_analyticsService.LogParameter("UIType", "button");
            m_analyticsService.LogEvent("uiInteraction", null);

            m_levelUIController.TriggerGameUI();

            m_audioService.Play2DSound("ButtonSelect_Negative");
        }

        public void OnQuitPressed()
        {
            m_audioService.Play2DSound("ButtonSelect_Positive");

            // Analytics
            m_analyticsService.LogParameter("UIAction", "click");
            String uiName = "quit";
            m_analyticsService.LogParameter("UIName", uiName);
            String uiLocation = String.Format("{0}_{1}", "popupPause", uiName);
            m_analyticsService.LogParameter("UILocation", uiLocation);
            m_analyticsService.LogParameter("UIType", "button");
            m_analyticsService.LogEvent("uiInteraction", null);

            // Raised before leaving, so LevelUIController passes the quit to the level controller
            // before any interstitial or scene switch.
            OnQuitClicked.SafeInvoke();

            // Switches to LevelSelect and, in the switch callback, marks that scene's director as
            // entered from a level. Hide and Unpause run as soon as SwitchToScene returns.
            Action onComplete = () =>
            {
                GothSceneService scene = GlobalDirector.Service<SceneService>() as GothSceneService;
                scene.SwitchToScene("LevelSelect", () =>
                {
                    LevelSelectLocalDirector levelSelectLocalDir = FindObjectOfType<LevelSelectLocalDirector>();
                    levelSelectLocalDir.SetEnteringFromLevel();
                });

                Hide();
                m_pauseService.Unpause();
            };

            // When the interstitial config asks for it, onComplete is handed to the location
            // service for the FAIL location; otherwise it runs at once.
            if (InterstitialConfig.ShouldShowInterstitialOnQuit())
            {
                m_locationService.TryShowLocation(InterstitialLocation.FAIL, onComplete);
            }
            else
            {
                onComplete();
            }
        }

		public void OnRetryPressed()
		{
            // Unpauses before raising the event, so retry handlers run with the game already
            // unpaused.
            m_pauseService.Unpause();
			OnRetryLevelClicked.SafeInvoke();
		}

        public void TriggerShowSettings()
        {
            m_dialogService.PushSettingsDialog();
        }

        /// <summary>
        /// LevelUIController.TriggerPauseUI calls this after activating the object.
        /// </summary>
        public void Show()
        {
            m_animator.SetTrigger("Show");
            m_paused = true;

            OnPauseClicked.SafeInvoke();
        }

        public void Hide()
        {
            m_animator.SetTrigger("Hide");
            m_paused = false;
        }
        public void TriggerRevealed()
        {
        }

        /// <summary>
        /// Deactivating the object here is what TogglePauseUI reads as the screen being closed.
        /// </summary>
        public void TriggerDismissed()
        {
            gameObject.SetActive(false);
        }

        private void OnBackButtonPressed()
        {
            if(!m_paused)
            {
                return;
            }
        }
    }
}
