/*
 * Tests loot box rewards and the game's dialogs by running the real game services inside a test
 * scene and driving them frame by frame or by seconds of scene time. Each test gets fresh services
 * from the constructor, pushes a box or dialog through the services, and then simulates presses
 * and the Escape key. It checks dialog state, texts and bank balances, reading private fields by
 * name through TestScene.Get. Restart resets the engine and starts the game again, which lets
 * tests check what the saved data keeps.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using CoreFramework;
using TabTale.Plugins.PSDK;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

using Item = Goth.LootBoxData.LootBoxItem;

namespace Goth.Tests {
    public class LootBoxTests {
        /// <summary>
        /// Filled in by Start and fetched again after every Restart, so they always point at the
        /// services of the current run.
        /// </summary>
        LootBoxService m_lootBoxes;
        GothDialogService m_dialogs;
        BankAccount m_bank;

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test; the static
        /// highest floor is reset by hand because a static field would otherwise keep its value
        /// from an earlier test.
        /// </summary>
        public LootBoxTests() {
            TestScene.Reset();
            LootBoxService.currentHighestFloor = 0;
            Start();
        }

        void Start() {
            TestScene.StartGame();
            m_lootBoxes = GlobalDirector.Service<LootBoxService>();
            m_dialogs = GlobalDirector.Service<DialogService>() as GothDialogService;
            m_bank = GlobalDirector.Service<BankService>().GetAccount("DefaultPlayerBank");
        }

        /// <summary>
        /// Unlike the constructor, this does not call TestScene.Reset, so tests use it to see which
        /// saved state survives a restart of the game.
        /// </summary>
        void Restart() {
            Engine.Reset();
            Start();
        }

        static LootBoxDataLoader Loader() {
            return GlobalDirector.Service<MetadataService>().GetLoader<LootBoxData>() as LootBoxDataLoader;
        }

        /// <summary>
        /// Builds a single contents entry in the form that RewardLootBoxItem and PushLootBoxDialog
        /// take.
        /// </summary>
        static LootBoxContentsData Contents(Item item, int count) {
            return new LootBoxContentsData { m_itemType = item, m_count = count };
        }

        /// <summary>
        /// Returns the first LootBoxDialog found under the container, so tests that open several
        /// boxes finish each one before the next is pushed.
        /// </summary>
        LootBoxDialog LootBoxDialog() {
            return m_dialogs.DialogContainer.GetComponentInChildren<LootBoxDialog>();
        }

        static string Title(LootBoxDialog dialog) {
            return dialog.transform.Find("Title").GetComponent<TMP_Text>().text;
        }

        /// <summary>
        /// The reward shown is the last child of the contents transform, with the suffix Unity adds
        /// to instantiated names removed: for example, "CharacterWendy(Clone)" becomes
        /// "CharacterWendy".
        /// </summary>
        static string Reward(LootBoxDialog dialog) {
            Transform contents = (Transform)TestScene.Get(dialog, "m_contentsTransform");
            return contents.GetChild(contents.childCount - 1).name.Replace("(Clone)", "");
        }

        /// <summary>Loads a dialog's prefab and pushes it, as HotelUIController pushes its dialogs.</summary>
        T Push<T>(string prefab) where T : DialogView {
            T dialog = ResourceUtils.LoadAndInstantiateGameObject("Prefabs/Dialogs/" + prefab, m_dialogs.DialogContainer).GetComponent<T>();
            dialog.Initialise(m_dialogs);
            m_dialogs.PushDialog(dialog);
            return dialog;
        }

        /// <summary>
        /// In these tests the state is "Closed" before the box is opened and "Open" after it.
        /// </summary>
        static string State(LootBoxDialog dialog) {
            return ((StateComponent)TestScene.Get(dialog, "m_stateComponent")).GetCurrentState();
        }

        static void Back() {
            // One frame is advanced so the top dialog can handle the key before the caller checks
            // anything.
            Input.PressKey(KeyCode.Escape);
            TestScene.Frames(1);
        }

        /// <summary>Waits for the reveal, opens with the back button, confirms and waits for the close.</summary>
        static void OpenAndConfirm(LootBoxDialog dialog) {
            TestScene.Frames(2);
            Back();
            Assert.Equal("Open", State(dialog));
            Assert.False(dialog.transform.Find("TapToOpen").gameObject.activeSelf);
            // Pressing the contents confirms the reward, and one second of scene time is enough
            // for the dialog to deactivate.
            TestScene.Press(dialog, "Contents");
            TestScene.Seconds(1f);
            Assert.False(dialog.gameObject.activeSelf);
        }

        /// <summary>
        /// The floor view is built with no rooms, and the room always takes the data of the first
        /// room on the first floor. Every call therefore shares one HotelRoomData, which is why the
        /// check after Restart reads that room.
        /// </summary>
        HotelRoomView Room(int floor) {
            HotelFloorView floorView = new GameObject("Floor").AddComponent<HotelFloorView>();
            floorView.Initialise(null, floor, new List<HotelRoomView>());
            HotelRoomView room = ResourceUtils.LoadAndInstantiateGameObject("Prefabs/Hotel/HotelRoom").GetComponent<HotelRoomView>();
            HotelRoomData data = GlobalDirector.Service<HotelDataService>().HotelData.m_floors[0].m_rooms[0];
            room.Initialise(null, null, floor, 1, floorView, data, null, null, null);
            return room;
        }

        [Fact]
        public void RenovationBoxIsDrawnFromTheRoomsFloorAndClearsTheSavedGift() {
            // Each entry pairs a floor with the box it should draw from and the title it should
            // show; floor 5 checks that a floor above four uses the Four+ box.
            var floors = new[] {
                (1, "LootBoxRestorationFloorOne", "First Floor Gift"), (2, "LootBoxRestorationFloorTwo", "Second Floor Gift"),
                (3, "LootBoxRestorationFloorThree", "Third Floor Gift"), (5, "LootBoxRestorationFloorFour+", "Penthouse Gift")
            };
            foreach (var (floor, box, title) in floors) {
                HotelRoomView room = Room(floor);
                // The gift is marked available and saved, so the check after Restart shows the
                // reward cleared the saved flag and did not just leave it unsaved.
                room.m_roomData.m_lootBoxAvailable = 1;
                GlobalDirector.Service<HotelDataService>().Save(true);
                int dismissed = 0;

                m_lootBoxes.RewardRenovationLootBox(room, null, () => dismissed++);

                LootBoxDialog dialog = LootBoxDialog();
                Assert.Equal(title, Title(dialog));
                string reward = Reward(dialog);
                // A reward is valid if it is a character or one of the box's contents items,
                // compared by the enum name.
                Assert.True(reward.StartsWith("Character") || Loader().GetItem(box).m_contents.Exists(c => c.m_itemType.ToString() == reward), reward);
                OpenAndConfirm(dialog);
                // The dismissal callback must run exactly once for each box.
                Assert.Equal(1, dismissed);
            }

            Restart();
            Assert.Equal(0, GlobalDirector.Service<HotelDataService>().HotelData.m_floors[0].m_rooms[0].m_lootBoxAvailable);
        }

        [Fact]
        public void TimedBoxCoolsDownStaysTakenAfterARestartAndIsReadyAgainOnceThePeriodHasPassed() {
            // A freshly started game has the timed box ready.
            Assert.True(m_lootBoxes.IsTimeBoxReady());
            UnityEngine.Random.InitState(1); // the first draw is then the box's 100 grind

            m_lootBoxes.RewardTimedLootBox();

            Assert.Equal("Free Loot Box", Title(LootBoxDialog()));
            Assert.False(m_lootBoxes.IsTimeBoxReady());
            // The cooldown is checked against a window up to 14400 seconds, allowing ten seconds
            // to pass between the reward and this check.
            Assert.InRange(m_lootBoxes.GetNextRefreshTime().TotalSeconds, 14390, 14400);
            // Takes the latest "transaction" analytics event; its first item describes the grind
            // that the seeded draw gave.
            var order = (List<object>)PSDKMgr.Instance.GetAnalytics().sent.Last(e => e.Key == "transaction").Value["items"];
            var bought = (Dictionary<string, object>)order[0];
            Assert.Equal("Grind_100", bought["itemName"]);
            Assert.Equal(100, bought["itemQuantity"]);

            Restart();
            // The cooldown is saved, so a restart does not make the box ready again.
            Assert.False(m_lootBoxes.IsTimeBoxReady());

            // Moving the regeneration end one second into the past and advancing a frame makes the
            // box ready, and the time left is then zero rather than negative.
            TestScene.Set(m_lootBoxes, "m_timeRegenEnd", DateTime.UtcNow.AddSeconds(-1));
            TestScene.Frames(1);
            Assert.True(m_lootBoxes.IsTimeBoxReady());
            Assert.Equal(TimeSpan.Zero, m_lootBoxes.GetNextRefreshTime());
        }

        [Fact]
        public void TheKeyBoxAndTheDailyBoxShowTheirDialogsAndTheDailyOneShowsItsDialogOnlyOnce() {
            m_lootBoxes.RewardKeyLootBox();
            Assert.Equal("Key Loot Box", Title(LootBoxDialog()));
            OpenAndConfirm(LootBoxDialog());

            m_lootBoxes.RewardDaily();
            Assert.Equal("Free Loot Box", Title(LootBoxDialog()));
            OpenAndConfirm(LootBoxDialog());
            // A second daily reward opens no dialog.
            m_lootBoxes.RewardDaily();
            Assert.False(m_dialogs.AreDialogsOpen());
        }

        [Fact]
        public void EachKindOfItemIsCreditedWhereItBelongs() {
            // Each item is paired with the bank currency it should credit; for example,
            // BoostHealth adds to "HP".
            var currencies = new[] {
                (Item.Grind, "Grind"), (Item.Premium, "Premium"), (Item.BoostHealth, "HP"), (Item.BoostHoover, "Hoover"),
                (Item.BoostSeeker, "Seeker"), (Item.Energy, "Energy"), (Item.Key, "LootBoxKey")
            };
            foreach (var (item, currency) in currencies) {
                int before = m_bank.GetBalance(currency);
                m_lootBoxes.RewardLootBoxItem(Contents(item, 3));
                Assert.Equal(before + 3, m_bank.GetBalance(currency));
            }

            // Energy is emptied first, so the expected balance of 5 shows the infinite energy item
            // does not add its count of 600.
            m_bank.Withdraw("Energy", m_bank.GetBalance("Energy"));
            m_lootBoxes.RewardLootBoxItem(Contents(Item.InfiniteEnergy, 600));
            TestScene.Frames(1);
            Assert.Equal(5, m_bank.GetBalance("Energy"));

            int premium = m_bank.GetBalance("Premium");
            // While a character is missing, a character item does not pay Premium. Once Wendy and
            // Pedro are both held, the same item pays 10 Premium.
            m_lootBoxes.RewardLootBoxItem(Contents(Item.CharacterHank, 1));
            Assert.Equal(premium, m_bank.GetBalance("Premium"));
            m_bank.Deposit("Wendy", 1);
            m_bank.Deposit("Pedro", 1);
            m_lootBoxes.RewardLootBoxItem(Contents(Item.CharacterHank, 1));
            Assert.Equal(premium + 10, m_bank.GetBalance("Premium"));

            // Boost only groups entries for display: it is not credited.
            int grind = m_bank.GetBalance("Grind");
            m_lootBoxes.RewardLootBoxItem(Contents(Item.Boost, 5));
            Assert.Equal(grind, m_bank.GetBalance("Grind"));
            Assert.Equal(0, m_bank.GetBalance("Boost"));
        }

        [Fact]
        public void LootBoxDialogUnlocksTheFirstMissingCharacterOpensOnBackAndHandsOverCurrencies() {
            int closed = 0;
            // Counts pop-up closed notifications; exactly one is expected once the first dialog
            // has been confirmed.
            GlobalDirector.Service<NotificationService>().AddObserver(NotificationType.PopUpClosed, n => closed++);
            LootBoxData box = Loader().GetItem("LootBoxPremium");

            // The Hank item becomes the first missing character, Wendy, who is credited as soon as
            // the dialog is pushed and before it is opened.
            LootBoxDialog dialog = m_dialogs.PushLootBoxDialog(box, Contents(Item.CharacterHank, 1));
            Assert.Equal(1, m_bank.GetBalance("Wendy"));
            Assert.Equal("CharacterWendy", Reward(dialog));
            // Back pressed straight after the push does not open the box; it opens only after the
            // reveal frames in OpenAndConfirm.
            Back();
            Assert.Equal("Closed", State(dialog));
            OpenAndConfirm(dialog);
            Assert.Equal(1, closed);

            dialog = m_dialogs.PushLootBoxDialog(box, Contents(Item.Grind, 250));
            // Currency rewards show the count followed by a TextMeshPro sprite tag for the
            // currency.
            Assert.Equal("250 <sprite=\"UI\" name=\"Grind\">", ((TMP_Text)TestScene.Get(dialog, "m_textContents")).text);
            // Tapping TapToOpen is the other way, besides Back, to open the box.
            TestScene.Press(dialog, "TapToOpen");
            TestScene.Press(dialog, "Contents");
            TestScene.Seconds(0.6f);
            // The ceremony object, named after the item and the count, is there after 0.6 seconds
            // and gone after 1.7 seconds in total.
            Assert.NotNull(GameObject.Find("RewardCeremonyGrindx250"));
            TestScene.Seconds(1.1f);
            Assert.Null(GameObject.Find("RewardCeremonyGrindx250"));

            // With Wendy credited earlier and Pedro now deposited, a Pedro item is shown as 10
            // Premium.
            m_bank.Deposit("Pedro", 1);
            dialog = m_dialogs.PushLootBoxDialog(box, Contents(Item.CharacterPedro, 1));
            Assert.Equal("Premium", Reward(dialog));
            Assert.Equal("10", ((TMP_Text)TestScene.Get(dialog, "m_textContents")).text);
        }

        [Fact]
        public void SpecialOfferShowsItemsByRarityAndItsPictureAndItsConfirmChargesNothingAndClosesIt() {
            SpecialOfferDialog dialog = m_dialogs.PushSpecialOfferDialog(null, false);
            dialog.SetTitle("Gift", "hotelGift");
            dialog.SetPicture(SpecialOfferPicture.RenovationLootbox);
            dialog.SetItems(Loader().GetItem("LootBoxRestorationFloorFour+").m_contents);

            // The tiles are read in grid order, each as its description, rarity, item sprite and
            // panel sprite, so the assertion also checks that they are grouped from common to
            // epic.
            var tiles = ((GameObject)TestScene.Get(dialog, "m_grid")).GetComponentsInChildren<SpecialOfferUiElement>();
            Assert.Equal(new[] { "Coins Common Grind PanelCommon", "Gems Common Premium PanelCommon", "Boosters Rare Boost PanelRare",
                "Keys Rare Key PanelRare", "Energy Epic Energy PanelEpic", "Heroes Epic Heroes PanelEpic" },
                tiles.Select(t => string.Join(" ", t.description.text, t.rarity.text, t.image.sprite.name, t.panel.sprite.name)));
            Assert.Equal("RenovationLootbox", dialog.transform.Find("Picture").GetComponent<Image>().sprite.name);

            // Confirm on this offer must not change the Premium balance, and it must leave no
            // dialog open.
            int premium = m_bank.GetBalance("Premium");
            TestScene.Frames(2);
            TestScene.Press(dialog, "Confirm");
            TestScene.Frames(2);
            Assert.Equal(premium, m_bank.GetBalance("Premium"));
            Assert.False(m_dialogs.AreDialogsOpen());
        }

        [Fact]
        public void BackButtonReachesOnlyTheTopDialog() {
            // The settings dialog is pushed over the offer, so the first Back must close only
            // settings and leave the offer active.
            SpecialOfferDialog offer = m_dialogs.PushSpecialOfferDialog(null, false);
            m_dialogs.PushSettingsDialog();
            TestScene.Frames(2);

            Back();
            TestScene.Frames(1);
            Assert.True(offer.gameObject.activeSelf);
            Back();
            TestScene.Frames(1);
            Assert.False(m_dialogs.AreDialogsOpen());
        }

        [Fact]
        public void ToolTipFillsInItsTextDismissesItselfAndClosesWhenAnotherDialogIsPushed() {
            int dismissed = 0;
            ToolTipDialog tip = Push<ToolTipDialog>("ToolTipDialog");
            // Title and body are given as text keys; the shown text holds the translated title.
            tip.SetupToolTipDialog(new ToolTip {
                title = "HotelRewardTitle", body = "DailyRewardTitle", autoDismiss = true, autoDismissDelay = 1f, onToolTipDismissed = () => dismissed++
            });
            Assert.True(tip.IsVisible);
            Assert.Contains("Hotel Reward", ((TMP_Text)TestScene.Get(tip, "m_text")).text);
            // After 1.2 seconds the one-second auto dismissal has run its callback once and hidden
            // the tip.
            TestScene.Seconds(1.2f);
            Assert.Equal(1, dismissed);
            Assert.False(tip.gameObject.activeSelf);

            tip = Push<ToolTipDialog>("ToolTipDialog");
            // This tip has no auto dismissal, so only the pushed settings dialog can close it;
            // settings then stays open.
            tip.SetupToolTipDialog(new ToolTip { body = "DailyRewardTitle" });
            m_dialogs.PushSettingsDialog();
            TestScene.Frames(2);
            Assert.False(tip.gameObject.activeSelf);
            Assert.True(m_dialogs.AreDialogsOpen());
        }

        [Fact]
        public void WrongCharacterDialogNamesTheCharacterAndZoneUnlockRunsItsActionOnce() {
            WrongCharacterDialog wrong = Push<WrongCharacterDialog>("WrongCharacterDialog");
            wrong.Refresh(PlayerType.Pedro);
            Assert.Equal("Only Pedro can play this level.", ((TMP_Text)TestScene.Get(wrong, "m_bodyText")).text);
            // The test wires Back to dismiss the dialog itself.
            wrong.OnBack += dialog => dialog.TriggerDismiss();
            TestScene.Frames(2);
            TestScene.Press(wrong, "Back");
            TestScene.Frames(2);
            Assert.False(m_dialogs.AreDialogsOpen());

            // A Cyrillic language names the character in its own script.
            CultureInfo culture = CultureInfo.CurrentUICulture;
            // The culture is changed only around Restart and is restored in finally even if the
            // restart throws, so the language picked at start stays in use afterwards.
            try {
                CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
                Restart();
            } finally {
                CultureInfo.CurrentUICulture = culture;
            }
            wrong = Push<WrongCharacterDialog>("WrongCharacterDialog");
            wrong.Refresh(PlayerType.Pedro);
            Assert.Equal("Only Педро can play this level.", ((TMP_Text)TestScene.Get(wrong, "m_bodyText")).text);

            int unlocked = 0;
            ZoneUnlockDialog zone = Push<ZoneUnlockDialog>("ZoneUnlockDialog");
            // The zone number 2 selects the "Zone2" image.
            zone.Refresh("The Dungeon", "Unlocked!", 2, () => unlocked++);
            TestScene.Frames(2);
            Assert.True(zone.IsPushed());
            Assert.Equal("Zone2", ((Image)TestScene.Get(zone, "m_zoneImage")).sprite.name);
            TestScene.Press(zone, "Confirm");
            // A second Confirm must not run the unlock action again.
            TestScene.Press(zone, "Confirm");
            TestScene.Frames(2);
            Assert.Equal(1, unlocked);
            Assert.False(zone.IsPushed());

            Push<ZoneUnlockDialog>("ZoneUnlockDialog").Refresh("The Kitchen", "Unlocked!", 3, () => unlocked++);
            TestScene.Frames(2);
            // Back also runs the unlock action, which raises the count to two.
            Back();
            TestScene.Frames(2);
            Assert.Equal(2, unlocked);
        }

        [Fact]
        public void ProgressBarShowsDoneStagesGreenAndPendingOnesRed() {
            // The bar is taken from the room UI prefab, so its named parts Bg, Check and Icon
            // exist.
            ProgressBarManager bar = ResourceUtils.LoadAndInstantiateGameObject("Prefabs/UI/Hotel/HotelRoomUI").GetComponentInChildren<ProgressBarManager>();
            Image Part(string name) { return bar.transform.Find(name).GetComponent<Image>(); }

            // Stage 3 means the first two stages are done and the third is current.
            bar.UpdateDynamicProgressBar(new HotelRoomData { m_renovationStage = 3, m_stageOne = 1, m_stageTwo = 2, m_stageThree = 3 });

            Assert.Equal(new[] { true, true, true, false }, new[] { "Bg1", "Bg2", "Bg3", "Bg4" }.Select(n => Part(n).enabled));
            // Checks appear only on the two finished stages, while backgrounds appear up to the
            // current stage.
            Assert.Equal(new[] { true, true, false, false }, new[] { "Check1", "Check2", "Check3", "Check4" }.Select(n => Part(n).enabled));
            // Finished stages are green and the current stage is red.
            Assert.Equal(new[] { "GreenBackground", "GreenBackground", "RedBackground" }, new[] { "Bg1", "Bg2", "Bg3" }.Select(n => Part(n).sprite.name));
            Assert.Equal(new[] { "FurnitureRenovation", "PaintJob", "FurnitureRenovation" }, new[] { "Icon1", "Icon2", "Icon3" }.Select(n => Part(n).sprite.name));
        }
    }
}
