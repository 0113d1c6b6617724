/*
 * Tests build the level scene by hand and drive its UI. StartLevel creates each part inactive,
 * sets its private fields by name, activates it and runs one frame: a Corgi player with three
 * health, a LevelManager, the input manager with its controls object, the UI root with the top
 * HUD, and the local director. Play presses the boost picker's Play and waits 0.3 seconds. Tests
 * then simulate collection with LevelAccount deposits, advance time, press buttons, and trigger
 * the death, failed and success UIs. The checks cover view text, Time.timeScale, input detection
 * and saved progression. ExpectLevelSelect must be registered before any action that loads the
 * level select scene.
 */
using System.Collections.Generic;
using System.Linq;

using CoreFramework;
using CoreFramework.Json;
using MoreMountains.CorgiEngine;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

using static Goth.Tests.TestScene;

namespace Goth.Tests {
    /// <summary>
    /// A level's UI, started as the level scene starts it: its director, its UI root with the top
    /// HUD, the Corgi input manager and level manager with the player.
    /// </summary>
    public class LevelTests {
        /// <summary>
        /// Each StartLevel call sets these fields again; m_level is read from the UI controller
        /// only after the first frame has run.
        /// </summary>
        LevelLocalDirector m_director;
        LevelUIController m_ui;
        TopHUDController m_hud;
        LevelController m_level;
        GothInputManager m_input;
        GameObject m_controls;
        BankAccount m_levelAccount;
        BankAccount m_playerAccount;

        /// <summary>
        /// Both accounts are fetched once here; after the Engine.Reset in the last test,
        /// LevelAccount is fetched again instead of using m_levelAccount.
        /// </summary>
        public LevelTests() {
            TestScene.Reset();
            TestScene.StartGame();
            BankService bank = GlobalDirector.Service<BankService>();
            m_levelAccount = bank.GetAccount("LevelAccount");
            m_playerAccount = bank.GetAccount("DefaultPlayerBank");
        }

        void StartLevel(int levelNumber) {
            SceneManager.LoadScene("Level");
            GameObject player = TestScene.Inactive("Player");
            Character character = player.AddComponent<Character>();
            // The player starts with three health and its PlayerController points at the Character
            // before activation, so the director finds a complete player on its first frame.
            character._health = player.AddComponent<Health>();
            character._health.CurrentHealth = 3;
            TestScene.Set(player.AddComponent<PlayerController>(), "m_character", character);
            player.SetActive(true);
            new GameObject("LevelManager").AddComponent<LevelManager>().Player = character;

            GameObject input = TestScene.Inactive("InputManager");
            m_controls = new GameObject("Controls");
            m_input = TestScene.Set(input.AddComponent<GothInputManager>(), "m_mobileControls", m_controls);
            input.SetActive(true);

            GameObject ui = TestScene.Inactive("LevelUI");
            TopHUDController hud = m_hud = Child(ui, "TopHUD").AddComponent<TopHUDController>();
            // Each text is stored in the HUD field m_text plus the name, on a child of the same
            // name, so Text(m_hud, "Score") reads the text that the m_textScore field drives.
            foreach (string text in new[] { "Level", "Health", "Score", "Grind", "Heads", "Time" }) {
                TestScene.Set(hud, "m_text" + text, Child(hud.gameObject, text).AddComponent<TextMeshProUGUI>());
            }
            TestScene.Set(hud, "m_portraits", Child(hud.gameObject, "Portraits").transform);
            // The Pause and Debug buttons call the HUD's own trigger methods, as the tests press
            // them by child name.
            Child(hud.gameObject, "Pause").AddComponent<Button>().onClick.AddListener(hud.TriggerPause);
            Child(hud.gameObject, "Debug").AddComponent<Button>().onClick.AddListener(hud.TriggerDebugMenu);
            m_ui = TestScene.Set(ui.AddComponent<LevelUIController>(), "m_topHUDController", hud);
            TestScene.Set(m_ui, "m_backgroundObject", Child(ui, "Background"));
            TestScene.Set(m_ui, "m_levelVignette", Child(ui, "Vignette"));
            ui.SetActive(true);
            GameObject director = TestScene.Inactive("LevelLocalDirector");
            m_director = director.AddComponent<LevelLocalDirector>();
            TestScene.Set(m_director, "m_levelUIController", m_ui);
            TestScene.Set(m_director, "m_inputManager", m_input);
            // The level number chosen here decides which level's objectives and progression record
            // the UI shows.
            TestScene.Set(m_director, "m_levelNumber", levelNumber);
            director.SetActive(true);
            TestScene.Frames(1);
            // The level controller exists only after the director's first frame, so it is read
            // after Frames(1).
            m_level = (LevelController)TestScene.Get(m_ui, "m_levelController");
        }

        /// <summary>Presses Play and waits for the boost picker's Hide clip.</summary>
        void Play() {
            TestScene.Press(m_ui.BoostSelectionUIController, "Play");
            TestScene.Seconds(0.3f);
            Assert.False(m_ui.BoostSelectionUIController.gameObject.activeSelf);
        }

        /// <summary>What the level's play collects: a score of 2000, all four heads, the wolf pup and 30 Grind.</summary>
        void CollectEverything() {
            m_levelAccount.Deposit("Score", 2000);
            m_levelAccount.Deposit("ShrunkenHead", 4);
            m_levelAccount.Deposit("WolfPup", 1);
            m_levelAccount.Deposit("Grind", 30);
        }

        /// <summary>
        /// Reads a private LevelUIController field by name and casts it to T; a field of another
        /// type throws InvalidCastException.
        /// </summary>
        T View<T>(string field) where T : Component {
            return (T)TestScene.Get(m_ui, field);
        }

        /// <summary>
        /// The level select scene's director, made as that scene holds it once it loads.
        /// </summary>
        static void ExpectLevelSelect() {
            // The handler is declared null first so the lambda can refer to itself and
            // unsubscribe; only the next scene load gets a director.
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> onLoaded = null;
            onLoaded = (scene, mode) => {
                SceneManager.sceneLoaded -= onLoaded;
                GameObject go = TestScene.Inactive("LevelSelectLocalDirector");
                TestScene.Set(go.AddComponent<LevelSelectLocalDirector>(), "m_camera", new GameObject("Camera").AddComponent<Camera>());
                go.SetActive(true);
            };
            SceneManager.sceneLoaded += onLoaded;
        }

        /// <summary>The level select opens on the levels of the zone, with its next level's objectives.</summary>
        static void AssertEnteredLevelSelect() {
            // Three frames cover the scene load and the new director's start.
            TestScene.Frames(3);
            Assert.Equal("LevelSelect", SceneManager.GetActiveScene().name);
            Assert.True(Object.FindObjectOfType<ZoneSelectUIView>() == null);
            LevelSelectUIView levels = Object.FindObjectOfType<LevelSelectUIView>();
            Assert.True(Active(levels, "Buttons"));
            Assert.NotEmpty(levels.GetComponentsInChildren<LSSubObjectiveUIView>());
        }

        [Fact]
        public void BoostPickerSelectsBuysAndPlaysWithTheSelection() {
            ProgressionService progression = GlobalDirector.Service<ProgressionService>();
            // Levels 3 and 6 are completed with one star, and 2 HP are deposited before level 7
            // starts with the picker showing HP and Hoover.
            progression.ProgressionData.m_levelData[3] = new ProgressionData.LevelProgress { m_score = 10, m_stars = 1 };
            progression.ProgressionData.m_levelData[6] = new ProgressionData.LevelProgress { m_score = 10, m_stars = 1 };
            m_playerAccount.Deposit("HP", 2);
            StartLevel(7);

            BoostSelectionView picker = m_ui.BoostSelectionUIController;
            Assert.True(picker.gameObject.activeSelf);
            Assert.False(m_level.IsGameplayState());
            List<BoostSelectionElementView> elements = picker.GetComponentsInChildren<BoostSelectionElementView>().ToList();
            Assert.Equal(new[] { BoostType.HP, BoostType.Hoover }, elements.Select(e => e.BoostType));
            BoostSelectionElementView hp = elements[0], hoover = elements[1];
            Assert.Equal("Extra Heart", Text(hp, "Title"));
            Assert.Equal("8", Text(hoover, "Buy/Cost"));

            // Each press toggles the selection, so three presses leave HP selected.
            TestScene.Press(hp, "");
            Assert.True(Active(hp, "Selected"));
            TestScene.Press(hp, "");
            Assert.False(Active(hp, "Selected"));
            TestScene.Press(hp, "");
            // Info swaps each element's icon for its description, and a second press restores the
            // icons.
            TestScene.Press(picker, "Info");
            Assert.True(Active(hp, "Description") && !Active(hp, "Icon"));
            TestScene.Press(picker, "Info");

            // Premium is cut to 5, below Hoover's cost of 8, so pressing Hoover opens the Premium
            // store and leaves it unselected.
            m_playerAccount.Withdraw("Premium", m_playerAccount.GetBalance("Premium") - 5);
            TestScene.Press(hoover, "");
            Assert.Contains("ShowStore:Premium", TabTale.PsdkLog.calls);
            Assert.False(Active(hoover, "Selected"));

            m_playerAccount.Deposit("Premium", 5);
            // With 5 + 5 = 10 Premium, the purchase leaves 10 - 8 = 2 and one Hoover ready to use.
            TestScene.Press(hoover, "");
            Assert.Equal(2, m_playerAccount.GetBalance("Premium"));
            Assert.True(Active(hoover, "Selected"));
            Assert.Equal("1", Text(hoover, "Use/Quantity"));

            // Play again, or back, during the Hide clip takes no second boost.
            TestScene.Press(picker, "Play");
            TestScene.Frames(1);
            TestScene.Press(picker, "Play");
            Input.PressKey(KeyCode.Escape);
            TestScene.Seconds(0.3f);
            Assert.False(picker.gameObject.activeSelf);
            // The selection is saved as the last used boosts, and gameplay, input and the HUD
            // start once the picker hides.
            Assert.Equal(new[] { BoostType.HP, BoostType.Hoover }, progression.ProgressionData.m_lastSelectedBoosts);
            Assert.True(m_level.IsGameplayState());
            Assert.True(m_input.InputDetectionActive);
            Assert.True(m_hud.gameObject.activeSelf);

            // Each boost is used once despite the repeated Play and Escape: HP goes from 2 to 1
            // and the bought Hoover from 1 to 0.
            Assert.Equal(1, m_playerAccount.GetBalance("HP"));
            Assert.Equal(0, m_playerAccount.GetBalance("Hoover"));
        }

        [Fact]
        public void PauseShowsTheLevelAccountAndObjectivesAndResumes() {
            StartLevel(5);
            Play();
            m_levelAccount.Deposit("Score", 2000);
            m_levelAccount.Deposit("Grind", 40);
            m_levelAccount.Deposit("WolfPup", 1);
            m_levelAccount.Deposit("ShrunkenHead", 2);
            TestScene.Seconds(2.0f);
            // The timer reading is taken after two seconds of play, to compare with the pause
            // screen and with the frozen timer below.
            float time = m_director.GetService<LevelTimeService>().GetCurrentTime();

            Assert.Equal("2000", Text(m_hud, "Score"));
            TestScene.Press(m_hud, "Pause");

            PauseScreenView pause = View<PauseScreenView>("m_pauseScreenView");
            Assert.True(pause.gameObject.activeSelf);
            Assert.Equal("40", Text(pause, "Grind"));
            Assert.Equal("2000", Text(pause, "Score"));
            Assert.Equal(TimeUtils.GetFormattedTime(time), Text(pause, "Time"));
            Assert.True(Active(pause, "WolfPup"));
            Assert.Equal(0.0f, Time.timeScale);
            Assert.False(m_input.InputDetectionActive);

            SubObjectivePanelView[] panels = pause.GetComponentsInChildren<SubObjectivePanelView>();
            // Targets in objective order: reach the end has no target text, the score of 2000
            // meets 1750 and is complete, and the heads read 2/4 and stay incomplete.
            Assert.Equal(new[] { "", "1750", "2/4" }, panels.Select(p => Text(p, "Target")));
            Assert.Equal(new[] { false, true, false }, panels.Select(p => Active(p, "Complete")));
            Assert.Equal(new[] { "IconEndLevel(Clone)", "IconScore(Clone)", "IconCollectHeads(Clone)" }, panels.Select(p => p.transform.Find("Icon").GetChild(0).name));

            TestScene.Seconds(1.0f);
            // With timeScale at 0, a further second of waiting leaves the level timer unchanged.
            Assert.Equal(time, m_director.GetService<LevelTimeService>().GetCurrentTime());

            TestScene.Press(pause, "Settings");
            GothDialogView settings = Object.FindObjectOfType<GothDialogView>();
            TestScene.Press(settings, "Close");
            TestScene.Seconds(1.0f);
            // Unity's overloaded equality makes a destroyed dialog compare equal to null, and the
            // pause stays up with time frozen.
            Assert.True(settings == null);
            Assert.True(pause.gameObject.activeSelf);
            Assert.Equal(0.0f, Time.timeScale);

            TestScene.Press(pause, "Resume");
            // Resume hides the pause screen only after its 0.3 second clip; time, input and the
            // mobile controls then come back.
            Assert.True(pause.gameObject.activeSelf);
            TestScene.Seconds(0.3f);
            Assert.False(pause.gameObject.activeSelf);
            Assert.Equal(1.0f, Time.timeScale);
            Assert.True(m_input.InputDetectionActive);
            Assert.True(m_controls.activeSelf);
        }

        [Fact]
        public void RetryFromPauseReloadsTheLevelAndQuitGoesToLevelSelect() {
            StartLevel(1);
            Play();
            PauseScreenView pause = View<PauseScreenView>("m_pauseScreenView");
            TestScene.Press(m_hud, "Pause");
            TestScene.Press(pause, "Retry");
            // Retry restores timeScale to 1 immediately, before the reload.
            Assert.Equal(1.0f, Time.timeScale);
            TestScene.Frames(3);
            Assert.Equal("Level", SceneManager.GetActiveScene().name);
            // The reload destroys the old UI, so m_ui compares equal to null until StartLevel runs
            // again.
            Assert.True(m_ui == null);

            StartLevel(1);
            Play();
            pause = View<PauseScreenView>("m_pauseScreenView");
            TestScene.Press(m_hud, "Pause");
            // The quit counter starts at 2 and the FAIL location is marked ready, so Quit raises
            // the counter to 3 and shows that interstitial.
            PlayerPrefs.SetInt("InterstitialQuitCount", 2);
            TabTale.Plugins.PSDK.PSDKMgr.Instance.GetLocationManager().readyLocations.Add(InterstitialLocation.FAIL);
            ExpectLevelSelect();
            TestScene.Press(pause, "Quit");
            Assert.Equal(3, PlayerPrefs.GetInt("InterstitialQuitCount"));
            Assert.Contains("ShowInterstitial:" + InterstitialLocation.FAIL, TabTale.PsdkLog.calls);
            Assert.False(m_level.IsGameplayState());
            TestScene.Frames(3);
            // The scene stays on Level while the interstitial is open and moves on only once the
            // location reports closed.
            Assert.Equal("Level", SceneManager.GetActiveScene().name);
            TabTale.Plugins.PSDK.PSDKMgr.Instance.GetLocationManager().RaiseLocationClosed(InterstitialLocation.FAIL);
            AssertEnteredLevelSelect();
        }

        [Fact]
        public void DeathShowsAHintAfterADelayAndTheFailedScreenReplacesIt() {
            var shown = new List<uint>();
            // Records each DEATH_SCREEN_SHOWN notification, so the test can check that it fires
            // once.
            GlobalDirector.Service<NotificationService>().AddObserver(NotificationID.DEATH_SCREEN_SHOWN, n => shown.Add(NotificationID.DEATH_SCREEN_SHOWN));
            StartLevel(2);
            Play();
            DeathUIController death = m_ui.DeathUIController;

            m_ui.TriggerDeathUI(10);
            // The hint panel is still hidden at 0.3 seconds and shown by 0.8 seconds.
            TestScene.Seconds(0.3f);
            Assert.False(Active(death, "Panel"));
            TestScene.Seconds(0.5f);
            Assert.True(Active(death, "Panel"));
            Assert.Equal("10", Text(death, "Panel/ReviveCost"));
            Assert.Single(death.GetComponentsInChildren<SubObjectivePanelView>());
            Assert.Single(shown);

            // The failed screen replaces the death panel and hides the top HUD; only the Hank
            // portrait is active, and the retry cost is hidden.
            m_ui.TriggerFailedUI(PlayerType.Hank, m_level.GetPlayer(), true);
            FailedUIController failed = m_ui.FailedUIController;
            Assert.True(Active(failed, "Panel"));
            Assert.False(Active(death, "Panel"));
            Assert.True(Active(failed, "Panel/Portraits/Hank"));
            Assert.False(Active(failed, "Panel/Portraits/Wendy"));
            Assert.False(Active(failed, "Panel/RetryCost"));
            Assert.False(m_hud.gameObject.activeSelf);
        }

        [Fact]
        public void DebugMenuPausesAndCloses() {
            StartLevel(1);
            Play();
            DebugMenuUIController debug = View<DebugMenuUIController>("m_debugMenuView");
            TestScene.Press(m_hud, "Debug");
            Assert.True(debug.gameObject.activeSelf);
            // The debug menu shows the level's name, Level1, and freezes time until Close restores
            // it.
            Assert.Equal("Level1", Text(debug, "LevelName"));
            Assert.Equal(0.0f, Time.timeScale);

            TestScene.Press(debug, "Close");
            Assert.False(debug.gameObject.activeSelf);
            Assert.Equal(1.0f, Time.timeScale);
        }

        [Fact]
        public void SuccessCeremonyShowsTheResultsAndAStarPerObjective() {
            // The stored best score of 1999 sits just below the 2000 that CollectEverything
            // deposits, so the high score badge appears.
            GlobalDirector.Service<ProgressionService>().ProgressionData.m_levelData[5] = new ProgressionData.LevelProgress { m_score = 1999 };
            var posted = new List<uint>();
            // Counts posts of notification 16, which the success ceremony sends once.
            GlobalDirector.Service<NotificationService>().AddObserver(16, n => posted.Add(16));
            StartLevel(5);
            Play();
            CollectEverything();
            TestScene.Seconds(1.0f);

            m_ui.TriggerSuccessUI(m_director, 5, () => Vector2.zero);
            // Triggering success turns input detection off at once; the result panel appears
            // within 1.1 seconds.
            Assert.False(m_input.InputDetectionActive);
            GameObject success = (GameObject)TestScene.Get(m_ui, "m_successUIObject");
            Assert.True(success.activeSelf);
            Assert.False(Active(success.transform, "Panel"));
            TestScene.Seconds(1.1f);
            Assert.True(Active(success.transform, "Panel"));
            Assert.Single(posted);
            Assert.Equal("30", Text(success.transform, "Panel/Grind"));
            Assert.Equal("4", Text(success.transform, "Panel/Heads"));
            Assert.True(Active(success.transform, "Panel/WolfPup/Collected"));

            // At 2.9 seconds the score reads 2000 while no star icon is on yet; by 5.4 seconds all
            // three are on and Star3's burst plays.
            TestScene.Seconds(1.8f);
            Assert.Equal("2000", Text(success.transform, "Panel/Score"));
            Assert.True(Active(success.transform, "Panel/HighScoreBadge"));
            Assert.False(Active(success.transform, "Panel/Stars/Star1/Icon"));

            TestScene.Seconds(2.5f);
            Assert.All(new[] { 1, 2, 3 }, i => Assert.True(Active(success.transform, "Panel/Stars/Star" + i + "/Icon")));
            Assert.True(success.transform.Find("Panel/Stars/Star3/Burst").GetComponent<ParticleSystem>().isPlaying);
            Assert.False(Active(success.transform, "Panel/Buttons"));
            // The buttons appear only after another half second, so Quit is pressed at 5.9
            // seconds.
            TestScene.Seconds(0.5f);
            ExpectLevelSelect();
            TestScene.Press(success.transform, "Panel/Buttons/Quit");
            AssertEnteredLevelSelect();
        }

        [Fact]
        public void SuccessGivesNoStarForAMissedObjectiveAndNoHighScoreOnATie() {
            // The stored score of 100 equals the attempt's 100, and a tie earns no high score
            // badge.
            GlobalDirector.Service<ProgressionService>().ProgressionData.m_levelData[2] = new ProgressionData.LevelProgress { m_score = 100 };
            StartLevel(2);
            Play();
            m_levelAccount.Deposit("Score", 100);
            // After 80 seconds of play, with no wolf pup deposited, only the first star is earned.
            TestScene.Seconds(80.0f);

            m_ui.TriggerSuccessUI(m_director, 2, () => Vector2.zero);
            TestScene.Seconds(4.5f);
            Transform success = ((GameObject)TestScene.Get(m_ui, "m_successUIObject")).transform;
            Assert.True(Active(success, "Panel/Buttons"));
            Assert.False(Active(success, "Panel/HighScoreBadge"));
            Assert.False(Active(success, "Panel/WolfPup"));
            Assert.Equal(new[] { true, false, false }, new[] { 1, 2, 3 }.Select(i => Active(success, "Panel/Stars/Star" + i + "/Icon")));

            TestScene.Press(success, "Panel/Buttons/Retry");
            TestScene.Frames(3);
            Assert.Equal("Level", SceneManager.GetActiveScene().name);
            Assert.True(m_ui == null);

            // A level that sets only a score has no third star to give.
            LevelDataLoader levels = GlobalDirector.Service<MetadataService>().GetLoader<LevelData>() as LevelDataLoader;
            // Level 3 is redefined from JSON with a score target of 1250 only, so meeting it earns
            // the first two stars and never a third.
            levels.GetItem("3").Deserialize(JsonWrapper.Parse("{\"Level\": 3, \"Name\": \"Level3\", \"Score\": 1250}"));
            StartLevel(3);
            Play();
            m_levelAccount.Deposit("Score", 1250);
            m_ui.TriggerSuccessUI(m_director, 3, () => Vector2.zero);
            TestScene.Seconds(4.5f);
            success = ((GameObject)TestScene.Get(m_ui, "m_successUIObject")).transform;
            Assert.Equal(new[] { true, true, false }, new[] { 1, 2, 3 }.Select(i => Active(success, "Panel/Stars/Star" + i + "/Icon")));
        }

        [Fact]
        public void EachAttemptStartsEmptyTimedFromPlayAndASuccessKeepsTheBestResult() {
            ProgressionService progression = GlobalDirector.Service<ProgressionService>();
            int grind = m_playerAccount.GetBalance("Grind");
            StartLevel(5);
            Play();
            m_levelAccount.Deposit("Score", 900);
            m_levelAccount.Deposit("Grind", 20);
            TestScene.Seconds(1.0f);
            TestScene.Press(m_hud, "Pause");
            TestScene.Press(View<PauseScreenView>("m_pauseScreenView"), "Retry");
            TestScene.Frames(3);

            StartLevel(5);
            // Two seconds pass before Play, but the fresh attempt still shows score, Grind and
            // time at zero and the level is not completed.
            TestScene.Seconds(2.0f);
            Assert.Equal("0", Text(m_hud, "Score"));
            Assert.Equal(0, m_levelAccount.GetBalance("Grind"));
            Assert.Equal(0.0f, m_director.GetService<LevelTimeService>().GetCurrentTime());
            Assert.False(progression.IsLevelCompleted(5));
            Play();
            CollectEverything();
            TestScene.Seconds(1.0f);
            m_ui.TriggerSuccessUI(m_director, 5, () => Vector2.zero);
            // The timer counts from the Play press: Play's 0.3 second wait plus 1.0 second gives
            // about 1.3, inside 1.2 to 1.4.
            Assert.InRange(m_director.GetService<LevelTimeService>().GetCurrentTime(), 1.2f, 1.4f);
            // Success empties the level's Grind balance.
            Assert.Equal(0, m_levelAccount.GetBalance("Grind"));
            TestScene.Frames(1);

            // Resetting and restarting the game reloads the saved state, and the level select
            // director is prepared before its scene loads.
            Engine.Reset();
            TestScene.StartGame();
            ExpectLevelSelect();
            SceneManager.LoadScene("LevelSelect");
            TestScene.Frames(1);
            var cards = (List<ZoneCardUIView>)TestScene.Get(Object.FindObjectOfType<ZoneSelectUIView>(), "m_zoneCardUIViews");
            Assert.Equal("3/60", Text(cards[1], "Stars"));
            Assert.Equal("1/3", Text(cards[1], "WolfPups"));
            // Only the successful attempt's 30 Grind reaches the player bank; the retried
            // attempt's 20 do not.
            Assert.Equal(grind + 30, GlobalDirector.Service<BankService>().GetBalance("Grind", "DefaultPlayerBank"));

            StartLevel(5);
            Play();
            GlobalDirector.Service<BankService>().GetAccount("LevelAccount").Deposit("Score", 100);
            m_ui.TriggerSuccessUI(m_director, 5, () => Vector2.zero);
            ProgressionData.LevelProgress record = GlobalDirector.Service<ProgressionService>().ProgressionData.m_levelData[5];
            // A later success with a score of 100 keeps the best record: score 2000, three stars
            // and the wolf pup.
            Assert.Equal(new[] { 2000, 3 }, new[] { record.m_score, record.m_stars });
            Assert.True(record.m_wolfPup);
        }
    }
}
