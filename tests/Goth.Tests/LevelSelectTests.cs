/*
 * Tests drive the level select scene through the TestScene helpers. Each test first seeds
 * progression, bank balances, PlayerPrefs or the PSDK stubs. It then calls OpenScene, which builds
 * the scene's camera and director, runs one frame and captures the views and controller. Presses
 * and advances of frames or seconds are then checked against view text, active flags, analytics
 * events recorded on the PSDK stub, and PlayerPrefs. Most tests call TakeTodaysReward before
 * opening the scene; the daily reward test skips it and finds the Daily Reward dialog open.
 */
using System;
using System.Collections.Generic;

using CoreFramework;
using TabTale;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Xunit;

using static Goth.Tests.TestScene;

namespace Goth.Tests {
    /// <summary>
    /// The three fields are reassigned by every OpenScene call, so after a reopen they point at the
    /// new scene's objects.
    /// </summary>
    public class LevelSelectTests {
        LevelSelectUIView m_view;
        ZoneSelectUIView m_zoneSelect;
        LevelSelectController m_controller;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from a reset and freshly
        /// started game.
        /// </summary>
        public LevelSelectTests() {
            TestScene.Reset();
            TestScene.StartGame();
        }

        /// <summary>
        /// Unity loads the scene and makes its roots (its camera and its director), then its first frame.
        /// </summary>
        void OpenScene(bool enteringFromLevel = false) {
            UnityEngine.SceneManagement.SceneManager.LoadScene("LevelSelect");
            // The director's object is built inactive so that its private m_camera field is set
            // before activation runs its Unity callbacks.
            Camera camera = new GameObject("Camera").AddComponent<Camera>();
            GameObject root = TestScene.Inactive("LevelSelectLocalDirector");
            TestScene.Set(root.AddComponent<LevelSelectLocalDirector>(), "m_camera", camera);
            root.SetActive(true);
            // SetEnteringFromLevel runs after activation but before Frames(1) runs the scene's
            // first update.
            if (enteringFromLevel) {
                root.GetComponent<LevelSelectLocalDirector>().SetEnteringFromLevel();
            }
            TestScene.Frames(1);
            m_view = UnityEngine.Object.FindObjectOfType<LevelSelectUIView>();
            m_zoneSelect = UnityEngine.Object.FindObjectOfType<ZoneSelectUIView>();
            // The controller is read by private field name through reflection, so renaming that
            // field breaks every test here.
            m_controller = (LevelSelectController)TestScene.Get(m_view, "m_levelSelectController");
            // Checks that the director handed its camera to the level select canvas.
            Assert.Same(camera, m_view.GetComponent<Canvas>().worldCamera);
        }

        /// <summary>
        /// Overwrites any existing record for the level, always with a score of 100; only the stars
        /// and the wolf pup flag vary.
        /// </summary>
        static void Complete(int level, int stars, bool wolfPup = false) {
            GlobalDirector.Service<ProgressionService>().ProgressionData.m_levelData[level] = new ProgressionData.LevelProgress { m_score = 100, m_stars = stars, m_wolfPup = wolfPup };
        }

        static void TakeTodaysReward() {
            // Stores the current time in DateTime.ToBinary form, the same form the daily reward
            // test reads back with long.Parse and DateTime.FromBinary.
            PlayerPrefs.SetString("LastDailyReward", DateTime.Now.ToBinary().ToString());
        }

        static int Played() {
            GameObject audio = GameObject.Find("AudioService");
            // Returns zero while no AudioService object exists, so a count taken before any sound
            // plays is still valid.
            return audio == null ? 0 : audio.GetComponent<AudioSource>().played.Count;
        }

        static IDictionary<string, object> LastEvent(string name) {
            List<KeyValuePair<string, IDictionary<string, object>>> sent = PSDKMgr.Instance.GetAnalytics().sent;
            // Looks only at the newest analytics event; with nothing sent, sent[-1] throws
            // ArgumentOutOfRangeException before the name check.
            KeyValuePair<string, IDictionary<string, object>> last = sent[sent.Count - 1];
            Assert.Equal(name, last.Key);
            return last.Value;
        }

        [Fact]
        public void ZoneCardsShowEachZoneAndAClickOpensThatZonesLevelsWithItsNextLevelsObjectives() {
            // Levels 1 to 20 get three stars, and only level 5 gets a wolf pup; level 21 gets two
            // stars and a wolf pup.
            for (int level = 1; level <= 20; ++level) {
                Complete(level, 3, level == 5);
            }
            Complete(21, 2, true);
            TakeTodaysReward();
            OpenScene();

            var cards = (List<ZoneCardUIView>)TestScene.Get(m_zoneSelect, "m_zoneCardUIViews");
            Assert.Equal(5, cards.Count);
            Assert.Equal("DEVELOPMENT", Text(cards[0], "Title"));
            Assert.Equal("The Lobby", Text(cards[1], "Title"));
            Assert.Equal("", Text(cards[1], "Stars"));
            Assert.Equal("The Dungeon", Text(cards[2], "Title"));
            Assert.Equal("2", Text(cards[2], "Number"));
            // The Dungeon card's 2 stars and 1 wolf pup are exactly level 21's record, so levels 1
            // to 20 are not counted on this card.
            Assert.Equal("2/60", Text(cards[2], "Stars"));
            Assert.Equal("1/3", Text(cards[2], "WolfPups"));
            Assert.Equal("IconZoneDungeon(Clone)", cards[2].transform.Find("Icon").GetChild(0).name);
            Assert.Equal(0, cards[3].transform.Find("Icon").childCount);
            GameObject highlight = (GameObject)TestScene.Get(m_zoneSelect, "m_objectHighlightParticles");
            Assert.True(highlight.activeSelf);
            Assert.Same(cards[2].transform, highlight.transform.parent);
            Assert.False(Active(m_view, "Buttons"));

            // Card 3 shows no zone icon, and pressing it starts no transition.
            TestScene.Press(cards[3], "");
            Assert.False(m_controller.Transitioning);

            TestScene.Press(cards[2], "");
            Assert.True(m_controller.Transitioning);
            // The sound count is taken after the card press, so only the ZoneSelect and Settings
            // presses below can add to it; together they add one sound.
            int played = Played();

            TestScene.Seconds(1.0f);
            Assert.False(m_controller.Transitioning);
            Assert.False(m_zoneSelect.gameObject.activeSelf);
            Assert.True(Active(m_view, "Buttons"));
            Assert.Equal("1/3", Text(m_view, "WolfPups"));
            LSSubObjectiveUIView[] rows = m_view.GetComponentsInChildren<LSSubObjectiveUIView>();
            // The three objective rows belong to the next level to play, and only the time row is
            // checked in detail.
            Assert.Equal(new[] { "Reach the end", "Score 1000", "Finish in 1m 30s" }, Array.ConvertAll(rows, row => Text(row, "Description")));
            Assert.True(Active(rows[2], "IconTime") && Active(rows[2], "StarIncomplete") && !Active(rows[2], "StarComplete"));

            TestScene.Press(m_view, "Buttons/ZoneSelect");
            Assert.Equal("zoneSelect", LastEvent("uiInteraction")["UIName"]);
            TestScene.Press(m_view, "Buttons/Settings");
            TestScene.Seconds(1.0f);
            // The Settings press comes after the ZoneSelect press, while the transition back to
            // the zone cards is still running.
            Assert.Equal(played + 1, Played());
            Assert.True(m_zoneSelect.gameObject.activeSelf);
            // Returning to the zone cards clears the objective rows.
            Assert.Empty(m_view.GetComponentsInChildren<LSSubObjectiveUIView>());

            TestScene.Press(m_zoneSelect, "Quit");
            TestScene.Seconds(1.0f);
            Assert.False(m_zoneSelect.gameObject.activeSelf);
            Assert.True(Active(m_view, "Buttons"));
        }

        [Fact]
        public void HudShowsTheHotelBadgeFreeRunWolfPupsAndLootBoxBadgeAndEnergyOnTheEngagementEvent() {
            // Level 5 with three stars and a wolf pup gives the 1/3 wolf pup count checked below.
            Complete(5, 3, true);
            TakeTodaysReward();
            // A renovation started a day ago turns on the hotel badge and its animator; with the
            // rewarded ad ready, the free run banner shows too.
            GlobalDirector.Service<HotelDataService>().HotelData.m_renovationData = new HotelRenovationData { m_floor = 1, m_room = 1, m_timeStarted = DateTime.UtcNow.AddDays(-1) };
            PSDKMgr.Instance.GetRewardedAds().adReady = true;
            BankAccount bank = GlobalDirector.Service<BankService>().GetAccount("DefaultPlayerBank");
            bank.Deposit("LootBoxKey", 1);
            OpenScene(true);

            Assert.True(Active(m_view, "Buttons/Hotel/Notification"));
            Assert.True(m_view.transform.Find("Buttons/Hotel").GetComponent<Animator>().enabled);
            Assert.True(Active(m_view, "Buttons/FreeRunBanner"));
            Assert.Equal("1/3", Text(m_view, "WolfPups"));
            // The badge reads 2 with a single LootBoxKey deposited, and it drops to 1 when that
            // key is withdrawn below.
            Assert.Equal("2", Text(m_view, "Buttons/LootBoxes/Notification"));

            bank.Withdraw("Energy", 2);
            // The HUD refreshes energy on the resume event: withdrawing 2 leaves 3 of 5.
            PsdkEventSystem.Instance.RaiseResume(AppLifeCycleResumeState.ALCRS_RESUME);
            Assert.Equal("3/5", Text(m_view, "Energy"));

            GlobalDirector.Service<HotelDataService>().HotelData.m_renovationData = null;
            bank.Withdraw("LootBoxKey", 1);
            PSDKMgr.Instance.GetRewardedAds().adReady = false;
            OpenScene(true);
            Assert.False(Active(m_view, "Buttons/Hotel/Notification") || Active(m_view, "Buttons/FreeRunBanner"));
            Assert.Equal("1", Text(m_view, "Buttons/LootBoxes/Notification"));
        }

        [Fact]
        public void SettingsStoreAndMoreAppsButtonsOpenTheirsUnpaidAndWithoutAnAd() {
            TakeTodaysReward();
            OpenScene(true);
            // The Premium balance is taken before any press, so the final check proves that none
            // of the three buttons charged it.
            int premium = GlobalDirector.Service<BankService>().GetBalance("Premium", "DefaultPlayerBank");

            TestScene.Press(m_view, "Buttons/Settings");
            Assert.True(GlobalDirector.Service<DialogService>().AreDialogsOpen());
            Assert.Equal("settings", LastEvent("uiInteraction")["UIName"]);

            TestScene.Press(m_view, "Buttons/Store");
            Assert.Contains("ShowStore:Pack", PsdkLog.calls);
            Assert.Equal("store", LastEvent("uiInteraction")["UIName"]);

            TestScene.Press(m_view, "Buttons/MoreApps");
            Assert.Equal("moreApps", LastEvent("uiInteraction")["UIName"]);
            // The MoreApps press logs no interstitial for the moreApps location.
            Assert.DoesNotContain("ShowInterstitial:moreApps", PsdkLog.calls);
            TestScene.Frames(2);
            Assert.Equal(premium, GlobalDirector.Service<BankService>().GetBalance("Premium", "DefaultPlayerBank"));
        }

        [Fact]
        public void CharacterSelectShowsItsScreenUntilBackAndTheHotelButtonLeavesForTheHotel() {
            Complete(7, 3);
            // Level 7's completion and the TutorialChanges encounter are set before the scene
            // opens.
            GlobalDirector.Service<FirstEncounterService>().SetEncountered("TutorialChanges");
            TakeTodaysReward();
            OpenScene(true);
            GameObject characterSelect = (GameObject)TestScene.Get(m_controller, "m_characterSelectScreen");
            Assert.False(characterSelect.activeSelf);

            TestScene.Press(m_view, "Buttons/CharacterSelect");
            // The CharacterSelect event reports rvImpression 0, while the LootBoxes event in the
            // next test reports 1.
            Assert.Equal(0, LastEvent("uiInteraction")["rvImpression"]);
            Assert.True(characterSelect.activeSelf);
            Assert.False(Active(m_view, "Buttons"));

            // Escape, read on the next frame, closes the character select and restores the HUD
            // buttons.
            Input.PressKey(KeyCode.Escape);
            TestScene.Frames(1);
            Assert.False(characterSelect.activeSelf);
            Assert.True(Active(m_view, "Buttons"));

            TestScene.Press(m_view, "Buttons/Hotel");
            Assert.True(m_controller.Transitioning);
            // Three frames are enough for the hotel scene load to make Hotel the active scene.
            TestScene.Frames(3);
            Assert.Equal("Hotel", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void LootBoxStoreOffersTheTimedBoxThenTheKeyBoxAndClosingItRestoresTheHud() {
            TakeTodaysReward();
            OpenScene(true);

            // Opening the loot box store hides the energy counter until the offer is closed.
            TestScene.Press(m_view, "Buttons/LootBoxes");
            Assert.Equal(1, LastEvent("uiInteraction")["rvImpression"]);
            Assert.False(Active(m_view, "Energy"));
            TestScene.Frames(1);
            SpecialOfferDialog offer = UnityEngine.Object.FindObjectOfType<SpecialOfferDialog>();
            Assert.Equal("Free Loot Box", Text(offer, "Title"));
            Assert.True(Active(offer, "Confirm/Free"));

            TestScene.Press(offer, "Confirm");
            // Confirming the free timed box uses it up, so the next offer is the Key Loot Box,
            // shown without a confirm button.
            Assert.False(GlobalDirector.Service<LootBoxService>().IsTimeBoxReady());
            TakeLootBox();
            offer = UnityEngine.Object.FindObjectOfType<SpecialOfferDialog>();
            Assert.Equal("Key Loot Box", Text(offer, "Title"));
            Assert.False(offer.m_ConfirmButtonObject.activeSelf);

            TestScene.Press(offer, "Close");
            Assert.True(Active(m_view, "Energy"));
            TestScene.Frames(3);
            // Three frames let the closed dialog finish before the dialog service reports none
            // open.
            Assert.False(GlobalDirector.Service<DialogService>().AreDialogsOpen());
        }

        [Fact]
        public void TheDailyRewardIsOfferedOnceADayAndTakenEvenWhenDeclined() {
            // No TakeTodaysReward here, so opening the scene shows the Daily Reward offer.
            OpenScene(true);
            SpecialOfferDialog offer = UnityEngine.Object.FindObjectOfType<SpecialOfferDialog>();
            Assert.Equal("Daily Reward", Text(offer, "Title"));
            Assert.True(Active(offer, "Confirm/Free"));

            DateTime before = DateTime.Now;
            TestScene.Press(offer, "Close");
            // Declining still stores the current time, bounded between the moment before the Close
            // press and now.
            Assert.InRange(DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("LastDailyReward"))), before, DateTime.Now);
            TakeLootBox();

            OpenScene();
            Assert.False(GlobalDirector.Service<DialogService>().AreDialogsOpen());

            // Moving the stored time back one day makes the next opening offer the reward again.
            PlayerPrefs.SetString("LastDailyReward", DateTime.Now.AddDays(-1).ToBinary().ToString());
            OpenScene();
            Assert.Equal("Daily Reward", Text(UnityEngine.Object.FindObjectOfType<SpecialOfferDialog>(), "Title"));
        }

        [Fact]
        public void ALaterSpecialOfferDoesNotGiveTheDaysRewardAgain() {
            OpenScene(true);
            TestScene.Press(UnityEngine.Object.FindObjectOfType<SpecialOfferDialog>(), "Confirm");
            TakeLootBox();
            // The stored time is set one second back, so any rewrite by the later offer would
            // change the string.
            string taken = DateTime.Now.AddSeconds(-1).ToBinary().ToString();
            PlayerPrefs.SetString("LastDailyReward", taken);

            TestScene.Press(m_view, "Buttons/LootBoxes");
            TestScene.Frames(1);
            SpecialOfferDialog offer = UnityEngine.Object.FindObjectOfType<SpecialOfferDialog>();
            Assert.Equal("Free Loot Box", Text(offer, "Title"));
            TestScene.Press(offer, "Close");
            // The string is compared exactly, proving that closing the Free Loot Box offer leaves
            // LastDailyReward untouched.
            Assert.Equal(taken, PlayerPrefs.GetString("LastDailyReward"));
        }
    }
}
