/*
 * Builds and switches the in-level UI screens: HUD, pause, debug, boost selection, death, failed
 * and success. Initialise instantiates each screen from its prefab and keeps its controller or
 * view. InitialiseLate needs those instances; it wires the HUD, pause and debug views to the level
 * and input manager and ends in TriggerGameUI. After that, the Trigger methods move between
 * screens by toggling objects, the input manager and the shared background, and the pause and
 * gameplay paths call PauseService Pause and Unpause. Retry and quit clicks on the pause screen
 * arrive through static events and are passed on to the LevelController.
 */
namespace Goth
{
    using System;
    using System.Collections.Generic;
    using CoreFramework;
    using UnityEngine;

    public sealed class LevelUIController : MonoBehaviour
    {
        /// <summary>
        /// Delay in seconds that TriggerDeathUI passes to the death view's Show.
        /// </summary>
        private const float k_deathViewDelay = 0.6f;

        /// <summary>
        /// Prefab paths, each instantiated once in Initialise.
        /// </summary>
        public const string k_prefabPathDeathUI = "Prefabs/UI/Level/DeathCanvas";
        public const string k_prefabPathFailedUI = "Prefabs/UI/Level/LevelFailedContainer";
        public const string k_prefabPathSuccessUI = "Prefabs/UI/Level/LevelSuccessContainer";
        public const string k_prefabPathBoostUI = "Prefabs/UI/Level/BoostSelectionUI";
        public const string k_prefabPathPauseUI = "Prefabs/UI/Level/LevelPauseUI";
        public const string k_prefabPathDebugUI = "Prefabs/UI/Level/LevelDebugUI";

        [SerializeField] private TopHUDController m_topHUDController;
        [SerializeField] private GameObject m_backgroundObject;
        [SerializeField] private GameObject m_levelVignette;

        private PauseService                m_pauseService;
        private ObjectivesService           m_objectivesService;
        private GothInputManager            m_inputManager;
        private LevelController             m_levelController;
        private EnergyUIItem                m_energyUI;
        private DialogService               m_dialogService;

        // Failure state

        private DeathUIController     m_deathUIController;
        private FailedUIController    m_failedUIController;
        private SuccessUIController   m_successUIController;

        /// <summary>
        /// Local position given to the success UI instance, which moves it 100 units along z.
        /// </summary>
        private readonly Vector3      k_offsetSuccessUI = new Vector3(0f, 0f, 100f); 
        private GameObject            m_successUIObject;

        // Debug menu state
        private DebugMenuUIController m_debugMenuView;

        // Boost Selection view state
        private BoostSelectionView    m_boostSelectionView;

        // Pause screen state
        private PauseScreenView m_pauseScreenView;

        // Properties
        public DeathUIController DeathUIController 
        { 
            get { return m_deathUIController; } 
        }
        public FailedUIController FailedUIController
        {
            get { return m_failedUIController; }
        }
        public SuccessUIController SuccessUIController
        {
            get { return m_successUIController; }
        }
        public BoostSelectionView BoostSelectionUIController 
        { 
            get { return m_boostSelectionView; } 
        }

        /// <summary>
        /// Runs before Initialise. The HUD and background stay off until TriggerGameUI turns the
        /// HUD on.
        /// </summary>
        private void Awake()
        {
            // Disable ui here, since not enabling / disabling will cause the ui to call its Onenabled method this causing errors
            m_topHUDController.gameObject.SetActive(false);
            m_backgroundObject.SetActive(false);
        }

        /// <summary>
        /// Must run before InitialiseLate and before any Trigger method, because they use the views
        /// created here. Every screen except the death and failed UIs is deactivated straight after
        /// it is instantiated, so only the Trigger methods bring them up.
        /// </summary>
        public void Initialise(LocalDirector localDirector)
        {
            m_pauseService = localDirector.GetService<PauseService>();
            m_objectivesService = localDirector.GetService<ObjectivesService>();
            m_dialogService = GlobalDirector.Service<DialogService>();

            GameObject instanceDeathUI = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathDeathUI);
            m_deathUIController = instanceDeathUI.GetComponent<DeathUIController>();
            m_deathUIController.Initialise(localDirector);

            GameObject instanceFailedUI = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathFailedUI);
            m_failedUIController = instanceFailedUI.GetComponentOrAssert<FailedUIController>();
            m_failedUIController.Initialise(this);

            // The success UI keeps its GameObject because TriggerSuccessUI activates it later. Its
            // controller is a plain object built on the view, not a component.
            m_successUIObject = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathSuccessUI);
            m_successUIObject.transform.localPosition = k_offsetSuccessUI;
            SuccessUIView successView = m_successUIObject.GetComponentOrAssert<SuccessUIView>();
            m_successUIController = new SuccessUIController(localDirector, successView, this);
            m_successUIObject.SetActive(false);

            GameObject instanceBoostSelection = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathBoostUI);
            m_boostSelectionView = instanceBoostSelection.GetComponentOrAssert<BoostSelectionView>();
            instanceBoostSelection.SetActive(false);

            GameObject instancePauseUI = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathPauseUI);
            m_pauseScreenView = instancePauseUI.GetComponentOrAssert<PauseScreenView>();
            instancePauseUI.SetActive(false);

            // Create debug menu view
            GameObject instanceDebugUI = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathDebugUI);
            // The controller is looked up in children, so it may sit below the prefab's root. The
            // root object is what gets toggled.
            m_debugMenuView = instanceDebugUI.GetComponentInChildren<DebugMenuUIController>();
            instanceDebugUI.SetActive(false);
        }

        /// <summary>
        /// Needs the pause and debug views from Initialise. It stores the input manager and level
        /// controller that the Trigger methods and the pause handlers use, then shows the gameplay
        /// UI through TriggerGameUI with initialSetup true.
        /// </summary>
        public void InitialiseLate(LocalDirector localDirector, LevelController levelController, GothInputManager inputManager, 
                                   LevelData levelData, PlayerType playerType)
        {
            m_inputManager = inputManager;
            m_levelController = levelController;

            m_topHUDController.Initialise(localDirector, m_levelController.GetPlayer(), playerType, m_pauseScreenView, m_debugMenuView, levelData);
            m_pauseScreenView.Initialise(localDirector, this);

            // These events are static and outlive this object, so OnDestroy removes the handlers
            // again. Without that, a later pause screen click would still invoke this destroyed
            // controller's methods.
            PauseScreenView.OnRetryLevelClicked += OnRetryLevelClicked;
            PauseScreenView.OnQuitClicked       += OnQuitClicked;

            m_debugMenuView.Initialise(localDirector, this, m_levelController.GetLevelName());
            
            // Boost can be null depending on level type (training), thus need to check for this.
            if (m_boostSelectionView != null)
            {
                m_boostSelectionView.Initialise(localDirector, m_levelController);
            }

            TriggerGameUI(true);
        }

        private void OnDestroy()
        {
            PauseScreenView.OnRetryLevelClicked -= OnRetryLevelClicked;
            PauseScreenView.OnQuitClicked -= OnQuitClicked;
        }

        private void OnRetryLevelClicked()
        {
            m_levelController.OnRetryFromPauseScreen();
        }

        private void OnQuitClicked()
        {
            m_levelController.OnQuitRequested();
        }

        /// <summary>
        /// Activates the view's object before calling Show, and turns on the shared background,
        /// which TriggerGameUI turns off again.
        /// </summary>
        public void TriggerBoostSelectionUI()
        {
            m_boostSelectionView.gameObject.SetActive(true);
            m_boostSelectionView.Show();
            m_backgroundObject.SetActive(true);
        }

        /// <summary>
        /// Restores gameplay: HUD and vignette on, pause and debug screens off, input on,
        /// background off, and the pause service released. It is called at the end of
        /// InitialiseLate with initialSetup true, and by the pause screen's resume. initialSetup is
        /// only passed on to the boost view's Hide.
        /// </summary>
        public void TriggerGameUI(bool initialSetup = false)
        {
            m_topHUDController.gameObject.SetActive(true);
            m_levelVignette.SetActive(true);
            m_pauseScreenView.Hide();
            m_debugMenuView.gameObject.SetActive(false);

            if (m_boostSelectionView != null) 
            {
                m_boostSelectionView.Hide(initialSetup);
            }

            // m_inputManager is set only in InitialiseLate, so before that the input steps are
            // skipped.
            if (m_inputManager != null)
            {
                m_inputManager.SetActive(true);
                m_inputManager.SetHUDVisible(true);
            }

            m_backgroundObject.SetActive(false);

            m_pauseService.Unpause();
        }

        /// <summary>
        /// Turns input and the HUD off, activates the success UI that Initialise hid, then hands
        /// the level number and focus callback to the success controller's ceremony.
        /// </summary>
        public void TriggerSuccessUI(LocalDirector localDirector, int levelNumber, Func<Vector2> getFocusTarget)
        {
            m_inputManager.SetActive(false);
            m_topHUDController.gameObject.SetActive(false);
            m_successUIObject.SetActive(true);
            m_successUIController.TriggerSuccessCeremony(localDirector, levelNumber, getFocusTarget);
        }

        public void TriggerDeathUI(int reviveCost)
        {
            m_inputManager.SetHUDVisible(false);

            // Random.Range with int arguments excludes its maximum, so with three objectives the
            // index is 0, 1 or 2. The chosen objective goes to the death view together with the
            // delay and the revive cost.
            List<ISubObjective> objectiveList = m_objectivesService.GetObjectives();
            int randomIndex = UnityEngine.Random.Range(0, objectiveList.Count);

            m_deathUIController.Show(k_deathViewDelay, objectiveList[randomIndex], reviveCost);
        }

        /// <summary>
        /// Shows the failed screen and hides the death UI, vignette and HUD. playerType,
        /// playerController and freeLevel go straight to the failed view.
        /// </summary>
        public void TriggerFailedUI(PlayerType playerType, PlayerController playerController, bool freeLevel)
        {
            m_failedUIController.Show(playerType, playerController, freeLevel);
            m_levelVignette.SetActive(false);
            m_topHUDController.gameObject.SetActive(false);
            m_deathUIController.Hide();
        }

        /// <summary>
        /// Does nothing while a dialog is open or outside gameplay state. Closing goes through the
        /// view's OnResumePressed, which logs analytics, plays a sound and calls TriggerGameUI.
        /// Opening calls TriggerPauseUI directly, so the stats that OnPausePressed fills in are not
        /// refreshed on this path.
        /// </summary>
        public void TogglePauseUI()
        {
            if (m_dialogService.AreDialogsOpen())
            {
                return;
            }

            if (!m_levelController.IsGameplayState())
            {
                return;
            }

            // activeSelf stays true after the view's Hide until its TriggerDismissed deactivates
            // the object.
            if (m_pauseScreenView.gameObject.activeSelf)
            {
                m_pauseScreenView.OnResumePressed();
            }
            else
            {
                TriggerPauseUI();
            }
        }
            
        /// <summary>
        /// The view's object is activated before Show so that its animator receives the Show
        /// trigger. Input stays off and the game stays paused until TriggerGameUI runs.
        /// </summary>
        public void TriggerPauseUI()
        {
            m_inputManager.SetActive(false);
            m_pauseScreenView.gameObject.SetActive(true);
            m_pauseScreenView.Show();
            m_backgroundObject.SetActive(true);

            m_pauseService.Pause();
        }

       /// <summary>
       /// Pauses like TriggerPauseUI but shows the debug menu instead. TriggerGameUI deactivates
       /// the menu again and unpauses.
       /// </summary>
       public void TriggerDebugUI()
        {
            m_inputManager.SetActive(false);
            m_backgroundObject.SetActive(true);
            m_debugMenuView.gameObject.SetActive(true);

            m_pauseService.Pause();
        }

        /// <summary>
        /// The success controller calls this to hide the vignette when its reveal starts.
        /// </summary>
        public void SetVignetteActive(bool state)
        {
            m_levelVignette.SetActive(state);
        }
    }
}
