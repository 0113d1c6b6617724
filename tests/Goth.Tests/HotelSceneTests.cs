/*
 * Drives the hotel scene end to end. EnterHotel loads the Hotel scene, builds the camera, UI, FX
 * and director roots while they are inactive, and sets their private fields by reflection. It then
 * activates the roots and ticks frames until the director's scene controller exists. Tests act
 * through presses, the escape key and ticks of frames or seconds, and read the state machine's
 * state name, the hotel view, the room UI and HotelDataService. Focus, BuyDecor and DebugMenu
 * chain the presses a flow needs, and ReenterHotel goes through LevelSelect so the hotel is
 * rebuilt from its save.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CoreFramework;
using TabTale;
using TabTale.Plugins.PSDK;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Goth.Tests {
    /// <summary>
    /// The hotel scene from its start, HotelLocalDirector, with the roots that the scene holds.
    /// </summary>
    public class HotelSceneTests : IDisposable {
        /// <summary>
        /// Set by EnterHotel. The Scene, View and State helpers all read through it, so they work
        /// only after EnterHotel.
        /// </summary>
        HotelLocalDirector m_director;

        /// <summary>
        /// The hotel is a landscape scene.
        /// </summary>
        public HotelSceneTests() {
            TestScene.Reset();
            // The screen is made landscape before StartGame, so the game starts with that size.
            Screen.width = 1920;
            Screen.height = 1080;
            TestScene.StartGame();
        }

        public void Dispose() {
            // xUnit disposes each test's instance, so the portrait size of 1080 by 1920 is put
            // back after every test.
            Screen.width = 1080;
            Screen.height = 1920;
        }

        /// <summary>
        /// The controller is a private field of the director and is read by reflection. It is null
        /// until the director has built it, which is what EnterHotel waits for.
        /// </summary>
        HotelSceneController Scene { get { return (HotelSceneController)TestScene.Get(m_director, "m_sceneController"); } }
        HotelView View { get { return Scene.m_view; } }
        /// <summary>
        /// Looked up in the scene on each use, since no field here keeps the UI controller.
        /// </summary>
        HotelUIController Ui { get { return UnityEngine.Object.FindObjectOfType<HotelUIController>(); } }
        HotelRoomUIView RoomUI { get { return (HotelRoomUIView)TestScene.Get(Ui, "m_roomUIView"); } }
        static HotelDataService Data { get { return GlobalDirector.Service<HotelDataService>(); } }
        static BankAccount Bank { get { return GlobalDirector.Service<BankService>().GetAccount("DefaultPlayerBank"); } }

        /// <summary>
        /// Reads the current state name by reflection, through the state machine's
        /// GetCurrentStateName method. Tests compare it with names such as Idle, RoomFocused and
        /// Decorating.
        /// </summary>
        string State() {
            object fsm = TestScene.Get(Scene, "m_fsm");
            return (string)fsm.GetType().GetMethod("GetCurrentStateName").Invoke(fsm, null);
        }

        static T Add<T>(GameObject parent, string name) where T : Component {
            return TestScene.Child(parent, name).AddComponent<T>();
        }

        static string Text(object owner, string field) {
            return ((TMP_Text)TestScene.Get(owner, field)).text;
        }

        /// <summary>
        /// Builds a display for the currency id, with a value text and a button. TestScene.Set
        /// hands back its first argument, so the final call returns the item itself.
        /// </summary>
        static CurrencyUIItem Currency(GameObject parent, string id) {
            CurrencyUIItem item = Add<CurrencyUIItem>(parent, id);
            TestScene.Set(item, "m_currencyID", id);
            TestScene.Set(item, "m_textValue", Add<TextMeshProUGUI>(item.gameObject, "Value"));
            return TestScene.Set(item, "m_button", item.gameObject.AddComponent<Button>());
        }

        /// <summary>
        /// Marks each id as encountered, so the matching tutorials or notices count as already
        /// seen.
        /// </summary>
        static void Encounter(params string[] ids) {
            foreach (string id in ids) {
                GlobalDirector.Service<FirstEncounterService>().SetEncountered(id);
            }
        }

        /// <summary>
        /// Loads the hotel scene and creates its roots as the scene holds them, then ticks until
        /// the director has built the hotel.
        /// </summary>
        void EnterHotel() {
            GlobalDirector.Service<SceneService>().SwitchToScene("Hotel");
            // Two frames let the scene switch finish before the roots are added to the new scene.
            TestScene.Frames(2);

            // Each root starts inactive, so all its fields are set before any of its components
            // wake.
            GameObject cam = TestScene.Inactive("Main Camera");
            cam.tag = "MainCamera";
            // At z -10 the orthographic camera looks at the hotel; the tests later expect the
            // camera at z -10 whenever it is focused.
            cam.transform.position = new Vector3(0, 0, -10);
            Camera camera = cam.AddComponent<Camera>();
            camera.orthographic = true;
            cam.AddComponent<BoxCollider>();
            CameraPanComponent pan = cam.AddComponent<CameraPanComponent>();
            TestScene.Set(pan, "m_camera", camera);
            TestScene.Set(pan, "m_verticalVector", Vector3.up);
            HotelCameraController cameraController = cam.AddComponent<HotelCameraController>();
            TestScene.Set(cameraController, "m_cameraPan", pan);
            TestScene.Set(cameraController, "m_backgroundSprite", Add<SpriteRenderer>(cam, "Backdrop"));

            GameObject ui = TestScene.Inactive("HotelUI");
            HotelUIController uiController = ui.AddComponent<HotelUIController>();
            // Each of these fields gets a child named after the field, so a press can find a
            // button by the field's name.
            foreach (string field in new[] { "m_objectMainCanvas", "m_buttonHome", "m_buttonZoomOut", "m_buttonToggleRenovations", "m_buttonSettings", "m_objectCurrenciesContainer" }) {
                TestScene.Set(uiController, field, TestScene.Child(ui, field));
            }
            ((GameObject)TestScene.Get(uiController, "m_buttonZoomOut")).AddComponent<Button>().onClick.AddListener(uiController.TriggerZoomOut);
            ((GameObject)TestScene.Get(uiController, "m_buttonSettings")).AddComponent<Button>().onClick.AddListener(uiController.TriggerSettingsDialog);
            ((GameObject)TestScene.Get(uiController, "m_buttonToggleRenovations")).AddComponent<Button>().onClick.AddListener(uiController.TriggerToggleRenovation);
            TestScene.Set(uiController, "m_currencyUIGrind", Currency(ui, "Grind"));
            TestScene.Set(uiController, "m_currencyUIPremium", Currency(ui, "Premium"));
            StarsUIItem stars = Add<StarsUIItem>(ui, "Stars");
            // The inner Set returns the stars item, so the controller's m_starsUI receives the
            // item with its text already wired.
            TestScene.Set(uiController, "m_starsUI", TestScene.Set(stars, "m_textStars", Add<TextMeshProUGUI>(stars.gameObject, "Value")));
            TestScene.Set(uiController, "m_canvasGroupHotelVignette", Add<CanvasGroup>(ui, "Vignette"));

            GameObject fx = TestScene.Inactive("HotelFX");
            HotelFXController fxController = fx.AddComponent<HotelFXController>();
            TestScene.Set(fxController, "m_particleFloorUnlock", Add<ParticleSystem>(fx, "FloorUnlock"));
            TestScene.Set(fxController, "m_particleCongratulations", Add<ParticleSystem>(fx, "Congratulations"));
            // Three reveal particle systems; the rush test expects the first one to play after a
            // decor is revealed.
            TestScene.Set(fxController, "m_particleItemReveal", Enumerable.Range(0, 3).Select(i => Add<ParticleSystem>(fx, "Reveal" + i)).ToList());

            GameObject director = TestScene.Inactive("HotelLocalDirector");
            m_director = director.AddComponent<HotelLocalDirector>();
            TestScene.Set(m_director, "m_cameraController", cameraController);
            TestScene.Set(m_director, "m_uiController", uiController);
            TestScene.Set(m_director, "m_fxController", fxController);

            // The roots are activated in the order camera, UI, FX and then the director, so
            // everything the director references is live when it starts.
            foreach (GameObject root in new[] { cam, ui, fx, director }) {
                root.SetActive(true);
            }
            // Ticks single frames, up to 200, until the director has built the scene controller,
            // then ticks one more.
            for (int i = 0; i < 200 && Scene == null; ++i) {
                TestScene.Frames(1);
            }
            TestScene.Frames(1);
        }

        /// <summary>
        /// Going to LevelSelect and back builds a new director, which builds the hotel again from
        /// the saved data.
        /// </summary>
        void ReenterHotel() {
            GlobalDirector.Service<SceneService>().SwitchToScene("LevelSelect");
            TestScene.Frames(3);
            EnterHotel();
        }

        /// <summary>
        /// Presses the room's own object, waits a second for the camera zoom, and checks that the
        /// room is focused. Callers need RoomFocused before they use the room UI.
        /// </summary>
        void Focus(HotelRoomView room) {
            TestScene.Press(room, "");
            TestScene.Seconds(1);
            Assert.Equal("RoomFocused", State());
        }

        /// <summary>
        /// The catalog keeps all of its elements and hides the ones not offered, so only active
        /// elements count as shown.
        /// </summary>
        List<DecorUIElementView> ShownDecor() {
            var elements = (List<DecorUIElementView>)TestScene.Get(Ui.m_decorCatalogView, "m_decorElements");
            return elements.Where(e => e.gameObject.activeSelf).ToList();
        }

        /// <summary>
        /// Removing the Clone suffix makes the name match the prefab's name. Null means the slot is
        /// empty, which is how a slot looks while it is renovating.
        /// </summary>
        static string DecorName(HotelRoomView room, string slot) {
            GameObject decor = (GameObject)TestScene.Get(room, slot);
            return decor == null ? null : decor.name.Replace("(Clone)", "");
        }

        /// <summary>
        /// Opens the catalog for the focused room's slot, previews the named item and confirms it.
        /// </summary>
        void BuyDecor(string slot, string name) {
            TestScene.Press(RoomUI, slot);
            TestScene.Press(ShownDecor().Single(e => e.DecorData.m_prefabName == name), "");
            TestScene.Press(RoomUI, "Confirm/Buy");
            TestScene.Frames(1);
        }

        /// <summary>
        /// Presses a button on the HotelDebugMenu found in the scene.
        /// </summary>
        static void DebugMenu(string button) {
            TestScene.Press(UnityEngine.Object.FindObjectOfType<HotelDebugMenu>(), button);
        }

        [Fact]
        public void HotelIsBuiltFromDefaultDataThenFromItsSaveWithTheRenovatingSlotEmpty() {
            EnterHotel();

            // The default hotel has three floors. The hotel view lists rooms 1 and 2, and floor 2
            // is built with rooms 3 and 4.
            Assert.Equal("Idle", State());
            Assert.Equal(3, View.m_floorViews.Count);
            Assert.Equal(new[] { 1, 2 }, View.m_roomViews.Select(r => r.m_roomNumber));
            Assert.Equal(new[] { 3, 4 }, View.m_floorViews[1].m_roomViews.Select(r => r.m_roomNumber));
            HotelRoomView room2 = View.m_roomViews[1];
            // Room 2 sits at x 4.25, y 5; the tutorial test puts room 1 at x -4.25 at the same
            // height.
            TestScene.Near(new Vector3(4.25f, 5, 0), room2.transform.position);
            Assert.Equal(new[] { "OldLamp", "OldBed", "OldArmchair" }, new[] { "m_decorObjectLeft", "m_decorObjectMiddle", "m_decorObjectRight" }.Select(s => DecorName(room2, s)));
            // An x scale of -1 mirrors the right decor.
            TestScene.Near(new Vector3(-1, 1, 1), ((GameObject)TestScene.Get(room2, "m_decorObjectRight")).transform.localScale);
            // The roof sits one floor offset above the floors: 4 offsets with three floors, and 5
            // after a fourth floor is bought. The clouds sit at 3.
            TestScene.Near(HotelFactory.k_floorOffset * 4, View.m_roofObject.transform.localPosition);
            Assert.NotNull(View.LobbyView);
            TestScene.Near(HotelFactory.k_floorOffset * 3, GameObject.Find("HotelClouds").transform.localPosition);
            // Entering the hotel marks RenovationChanges as encountered.
            Assert.True(GlobalDirector.Service<FirstEncounterService>().IsEncountered("RenovationChanges"));

            // The backdrop layers follow the camera by their parallax factor.
            Transform background = GameObject.Find("Background").transform;
            Vector3 start = background.localPosition;
            Camera.main.transform.position += new Vector3(0, 10, 0);
            TestScene.Frames(1);
            // Moving the camera 10 up moves the background 9, so this layer follows at a factor of
            // 0.9.
            TestScene.Near(start + new Vector3(0, 9, 0), background.localPosition);

            // Bats fly past within at most ten seconds.
            TestScene.Seconds(10.5f);
            Assert.Contains(GameObject.Find("HotelBats").GetComponentsInChildren<HotelBatView>(), bat => !bat.m_idle);

            // A renovation bought here is saved; the builders arrive with their burst. The rebuilt
            // hotel leaves its slot empty and shows the builders at work without it.
            Focus(View.m_roomViews[0]);
            BuyDecor("Left", "Coffin");
            // The builders' reveal burst is playing straight after the purchase.
            Assert.True(UnityEngine.Object.FindObjectOfType<HotelBuildersView>().transform.Find("Reveal").GetComponent<ParticleSystem>().isPlaying);
            ReenterHotel();

            // After re-entry the left slot is still renovating, so it stays empty; the middle slot
            // keeps OldTable, and stage one reads 3.
            Assert.Null(DecorName(View.m_roomViews[0], "m_decorObjectLeft"));
            Assert.Equal("OldTable", DecorName(View.m_roomViews[0], "m_decorObjectMiddle"));
            Assert.Equal(3, View.m_roomViews[0].m_roomData.m_stageOne);
            HotelBuildersView builders = UnityEngine.Object.FindObjectOfType<HotelBuildersView>();
            // For a left-slot renovation the builders stand k_sideDecorOffset to the left of the
            // room.
            TestScene.Near(View.m_roomViews[0].transform.position - new Vector3(HotelBuildersView.k_sideDecorOffset, 0, 0), builders.transform.localPosition);
            // The arrival burst does not play again on re-entry.
            Assert.False(builders.transform.Find("Reveal").GetComponent<ParticleSystem>().isPlaying);
        }

        [Fact]
        public void RoomOrLobbyFocusTweensTheCameraAndZoomOutReturns() {
            EnterHotel();
            Camera camera = Camera.main;
            // The default size and the opening position are kept, so the zoom-outs below can be
            // checked against them.
            float defaultSize = camera.orthographicSize;
            Vector3 opened = camera.transform.position;

            HotelRoomView room = View.m_roomViews[1];
            TestScene.Press(room, "");
            TestScene.Frames(3);
            // Three frames after the press the state is ZoomingInRoom and exit is blocked. The
            // camera lies between x 0 and the room's 4.25, so the move is tweened, not instant.
            Assert.Equal("ZoomingInRoom", State());
            Assert.False(Scene.AllowExit);
            Assert.True(camera.transform.position.x > 0 && camera.transform.position.x < 4.25f);
            TestScene.Seconds(1);
            Assert.Equal("RoomFocused", State());
            // A second later the camera is centred on room 2 and zoomed in closer than the default
            // size.
            TestScene.Near(new Vector3(4.25f, 5, -10), camera.transform.position);
            Assert.True(camera.orthographicSize < defaultSize);
            CanvasGroup roomVignette = (CanvasGroup)TestScene.Get(Ui, "m_roomVignetteCanvasGroup");
            CanvasGroup hotelVignette = (CanvasGroup)TestScene.Get(Ui, "m_canvasGroupHotelVignette");
            // Once a room is focused, the room vignette is fully shown and the hotel vignette is
            // faded out.
            Assert.Equal(1.0f, roomVignette.alpha, 3);
            Assert.Equal(0.0f, hotelVignette.alpha, 3);

            // Each zoom fades the vignettes again: the hotel's back in, the room's out and hidden.
            TestScene.Press(Ui, "m_buttonZoomOut");
            TestScene.Seconds(1);
            Assert.Equal("Idle", State());
            // Zoom-out puts back x 0 and the default size, and allows exit again.
            Assert.Equal(0, camera.transform.position.x);
            Assert.Equal(defaultSize, camera.orthographicSize, 3);
            Assert.True(Scene.AllowExit);
            Assert.Equal(1.0f, hotelVignette.alpha, 3);
            // The room vignette is not only faded but its object is deactivated.
            Assert.False(roomVignette.gameObject.activeSelf);

            // A tap on the lobby focuses it; zoom-out returns to the overview's lowest view, where
            // the hotel opened, with the pan on again.
            TestScene.Press(View.LobbyView, "");
            TestScene.Seconds(1);
            Assert.Equal("LobbyFocused", State());
            // Focusing the lobby puts the camera at x 0, y 0.
            TestScene.Near(new Vector3(0, 0, -10), camera.transform.position);
            Assert.True(((GameObject)TestScene.Get(Ui, "m_buttonZoomOut")).activeSelf);
            TestScene.Press(Ui, "m_buttonZoomOut");
            TestScene.Seconds(1);
            Assert.Equal("Idle", State());
            // Zoom-out from the lobby goes back to the position the hotel opened at.
            TestScene.Near(opened, camera.transform.position);
            Assert.True(camera.GetComponent<CameraPanComponent>().enabled);
        }

        [Fact]
        public void DecorIsPreviewedThenCancelledOrBoughtAndTooDearOpensTheStore() {
            EnterHotel();
            HotelRoomView room = View.m_roomViews[0];
            Focus(room);

            TestScene.Press(RoomUI, "Left");
            Assert.Equal("Decorating", State());
            // Room 1's left slot offers Coffin and then Candelabra.
            Assert.Equal(new[] { "Coffin", "Candelabra" }, ShownDecor().Select(e => e.DecorData.m_prefabName));
            TestScene.Press(ShownDecor()[1], "");
            // Pressing an element places it in the slot as a preview before anything is bought.
            Assert.Equal("Candelabra", DecorName(room, "m_decorObjectLeft"));
            TestScene.Press(RoomUI, "Confirm/Cancel");
            TestScene.Frames(1);
            // Cancel puts back the old armchair and returns to RoomFocused without a charge, so
            // Grind stays at 500.
            Assert.Equal("OldArmchair", DecorName(room, "m_decorObjectLeft"));
            Assert.Equal("RoomFocused", State());
            Assert.Equal(500, Bank.GetBalance("Grind"));

            // Too little Grind: no preview, the Grind store opens instead.
            Bank.Withdraw("Grind", 480);
            TestScene.Press(RoomUI, "Left");
            TestScene.Press(ShownDecor()[0], "");
            Assert.Contains("ShowStore:Grind", PsdkLog.calls);
            Assert.Equal("OldArmchair", DecorName(room, "m_decorObjectLeft"));
            Assert.Equal("Decorating", State());
            // The store-closed event is raised before the catalog is left, as it would be once the
            // store closes.
            PSDKMgr.Instance.GetBilling().RaiseStoreClosed();
            TestScene.Press(Ui.m_decorCatalogView, "Back");

            // Putting back 480 restores the 500, and the Coffin's 50 leaves 450.
            Bank.Deposit("Grind", 480);
            BuyDecor("Left", "Coffin");
            Assert.Equal(450, Bank.GetBalance("Grind"));
            Assert.Equal("450", Text(TestScene.Get(Ui, "m_currencyUIGrind"), "m_textValue"));
            // A fresh 60-second renovation shows 1m 00s, or 59s if a second has already passed.
            Assert.Matches("^(1m 00s|59s)$", Text(RoomUI, "m_textRenovationTime"));
            Assert.Equal("RoomFocused", State());
            // The bought item is not placed yet; the slot stays empty while it renovates.
            Assert.Null(DecorName(room, "m_decorObjectLeft"));
            HotelRenovationData renovation = Data.HotelData.m_renovationData;
            // The renovation is floor 1, room 1, left slot, with id 4, the Coffin's decor id.
            Assert.Equal((1, 1, HotelSceneController.RenovationTarget.DecorLeft, 4), (renovation.m_floor, renovation.m_room, renovation.m_renovationTarget, renovation.m_targetID));
            TestScene.Frames(2);
            // Two frames after the purchase the hotel save file exists in persistent storage.
            Assert.True(FileSystem.DoesFileExist("HotelData.json", FileSystem.Location.Persistent));
        }

        [Fact]
        public void PaintIsPreviewedInEachColourAndBought() {
            EnterHotel();
            HotelRoomView room = View.m_roomViews[1];
            Focus(room);
            TestScene.Press(RoomUI, "Paint");
            Assert.Equal("Painting", State());

            var paints = (List<PaintUIElementView>)TestScene.Get(TestScene.Get(Ui, "m_paintCatalogView"), "m_paintElements");
            // Paints 1 to 3 are offered; 0, room 2's present paint, is not among them.
            Assert.Equal(new[] { 1, 2, 3 }, paints.Where(p => p.gameObject.activeSelf).Select(p => p.m_index));
            var background = (SpriteRenderer)TestScene.Get(room, "m_backgroundSprite");
            // Each press previews that paint on the room's background.
            TestScene.Press(paints[2], "");
            Assert.Equal(Data.PaintDataTable.GetData(2).m_primaryColour, background.color);
            TestScene.Press(paints[1], "");
            Assert.Equal(Data.PaintDataTable.GetData(1).m_primaryColour, background.color);

            TestScene.Press((RoomPaintCatalogView)TestScene.Get(Ui, "m_paintCatalogView"), "Accept");
            Assert.Equal("RoomFocused", State());
            // Paint costs 40 Grind, so 500 becomes 460.
            Assert.Equal(460, Bank.GetBalance("Grind"));
            Assert.Equal(HotelSceneController.RenovationTarget.Paint, Data.HotelData.m_renovationData.m_renovationTarget);
            // Accepting starts a renovation, so the background goes back to paint 0 until the
            // renovation completes.
            Assert.Equal(Data.PaintDataTable.GetData(0).m_primaryColour, background.color);
        }

        [Fact]
        public void RenovationFinishesByHandOrIsRushedWithPremiumOrAWatchedAd() {
            EnterHotel();
            HotelRoomView room = View.m_roomViews[0];
            Focus(room);

            // Rushed with Premium through the rush dialog.
            BuyDecor("Left", "Coffin");
            TestScene.Press(RoomUI, "Progress/Rush");
            TestScene.Frames(2);
            RushRenovationDialog rush = UnityEngine.Object.FindObjectOfType<RushRenovationDialog>();
            // The rush price shown for the renovation that has just started is 1 Premium.
            Assert.Equal("1", Text(rush, "m_textCost"));
            // With no ad ready, the watch-ad option is hidden.
            Assert.False(((GameObject)TestScene.Get(rush, "m_objectWatchAd")).activeSelf);
            TestScene.Press(rush, "Purchase");
            TestScene.Frames(2);
            // Premium falls by the price of 1, to 19.
            Assert.Equal(19, Bank.GetBalance("Premium"));
            Assert.Null(Data.HotelData.m_renovationData);
            // Rushing completes the renovation at once: Coffin id 4 is placed, stage one becomes 1
            // and the unique count becomes 1.
            Assert.Equal((4, 1, 1), (room.m_roomData.m_decorLeft, room.m_roomData.m_stageOne, Data.HotelData.m_numUniqueRenovations));
            Assert.Equal("Coffin", DecorName(room, "m_decorObjectLeft"));
            // The completed decor plays the first item-reveal burst.
            Assert.True(((List<ParticleSystem>)TestScene.Get(TestScene.Get(Scene, "m_fxController"), "m_particleItemReveal"))[0].isPlaying);

            // The ad rush finishes only when the ad reports its reward.
            BuyDecor("Right", "Candelabra");
            // Once an ad is marked ready, the dialog shows the watch-ad option.
            PSDKMgr.Instance.GetRewardedAds().adReady = true;
            TestScene.Press(RoomUI, "Progress/Rush");
            TestScene.Frames(2);
            Assert.True(((GameObject)TestScene.Get(rush, "m_objectWatchAd")).activeSelf);
            TestScene.Press(rush, "WatchAd");
            Assert.Contains("ShowRewardedAd", PsdkLog.calls);
            // An ad closed without its reward leaves the renovation running.
            PSDKMgr.Instance.GetRewardedAds().RaiseAdClosed(false);
            TestScene.Frames(2);
            Assert.NotNull(Data.HotelData.m_renovationData);
            TestScene.Press(RoomUI, "Progress/Rush");
            TestScene.Frames(2);
            TestScene.Press(rush, "WatchAd");
            PSDKMgr.Instance.GetRewardedAds().RaiseAdClosed(true);
            // Closed with its reward, the ad finishes the renovation, and Candelabra, id 5, takes
            // the right slot.
            Assert.Null(Data.HotelData.m_renovationData);
            Assert.Equal(5, room.m_roomData.m_decorRight);

            // The rush ad then regenerates: the dialog offers Premium only.
            BuyDecor("Middle", "Organ");
            TestScene.Press(RoomUI, "Progress/Rush");
            TestScene.Frames(2);
            // After the ad rush was used, the option stays hidden even though no ad flag was
            // changed.
            Assert.False(((GameObject)TestScene.Get(rush, "m_objectWatchAd")).activeSelf);
            TestScene.Press(rush, "Close");

            // By hand once the (debug fast-forwarded) time is up: no dialog, no charge.
            DebugMenu("FastForward");
            TestScene.Press(RoomUI, "Progress/Rush");
            // The press collects without a charge: the Organ, id 6, is placed, Premium stays at
            // 19, and there are three unique renovations.
            Assert.Equal(6, room.m_roomData.m_decorMiddle);
            Assert.Equal(19, Bank.GetBalance("Premium"));
            Assert.Equal(3, Data.HotelData.m_numUniqueRenovations);
        }

        /// <summary>
        /// Room 2 holds an unopened gift; room 3's last slot is renovating. Its timer completes it
        /// in the idle hotel, so two rooms wait in the lobby's gift list.
        /// </summary>
        [Fact]
        public void TimerCompletesARoomAndTheLobbyOpensEachWaitingGift() {
            // Starts from the default data, shapes it, and saves it before the scene is entered.
            Data.LoadDefaultData();
            HotelFloorData floor2 = Data.HotelData.m_floors[1];
            // Floor 2 is unlocked with default rooms 3 and 4.
            floor2.m_state = HotelFloorData.State.Unlocked;
            floor2.m_rooms = new List<HotelRoomData> { HotelRoomData.GetDefaultRoomData(3), HotelRoomData.GetDefaultRoomData(4) };
            // Rooms 2 and 3 both get left 4, middle 6 and paint 1; only room 2 also gets right 5,
            // so room 3 lacks just its right slot.
            foreach (HotelRoomData room in new[] { Data.HotelData.m_floors[0].m_rooms[1], floor2.m_rooms[0] }) {
                room.m_decorLeft = 4;
                room.m_decorMiddle = 6;
                room.m_backgroundID = 1;
            }
            Data.HotelData.m_floors[0].m_rooms[1].m_decorRight = 5;
            Data.HotelData.m_floors[0].m_rooms[1].m_lootBoxAvailable = 1;
            // Room 3's right slot is renovating with id 5, started now, so it is not yet due.
            Data.HotelData.m_renovationData = new HotelRenovationData { m_floor = 2, m_room = 3, m_renovationTarget = HotelSceneController.RenovationTarget.DecorRight, m_timeStarted = DateTime.UtcNow, m_targetID = 5 };
            // Saved so that the director built by EnterHotel loads this state.
            Data.Save(true);
            // All six hotel tutorials and the RenovationChanges notice count as seen, so none of
            // them starts here.
            Encounter("TutorialHotel1", "TutorialHotel2", "TutorialHotel3", "TutorialHotel4", "TutorialHotel5", "TutorialHotel6", "RenovationChanges");
            EnterHotel();

            // On entering, room 2 shows its waiting gift, room 4 its locked gift and renovate
            // button.
            HotelRoomView room2 = View.m_roomViews[1];
            HotelRoomView room4 = View.m_roomViews[3];
            Assert.Equal((true, true, true), (room2.m_giftImageUnlocked.activeSelf, room4.m_giftImageLocked.activeSelf, room4.transform.Find("Renovate").gameObject.activeSelf));

            TestScene.Press(View.LobbyView, "Info");
            SpecialOfferDialog offer = UnityEngine.Object.FindObjectOfType<SpecialOfferDialog>();
            // Before the timer completes, only room 2 is in the lobby's gift list.
            Assert.Single(View.LobbyView.m_roomsWithGifts);
            TestScene.Press(offer, "Close");
            TestScene.Frames(2);

            // A zoom-out brings the gifts up to date again.
            Focus(View.m_roomViews[0]);
            TestScene.Press(Ui, "m_buttonZoomOut");
            TestScene.Seconds(1);

            DebugMenu("FastForward");
            TestScene.Frames(2);
            HotelRoomView room3 = View.m_roomViews[2];
            Assert.Null(Data.HotelData.m_renovationData);
            Assert.Equal(5, room3.m_roomData.m_decorRight);
            // Fast-forward completes room 3 in the idle hotel, placing id 5, and the lobby now
            // lists two rooms.
            Assert.Equal(2, View.LobbyView.m_roomsWithGifts.Count);

            // The randomly chosen gift is the last entry. The gift dialog closes by itself after Open.
            TestScene.Press(View.LobbyView, "Info");
            TestScene.Frames(2);
            offer = UnityEngine.Object.FindObjectOfType<SpecialOfferDialog>();
            // A fixed seed makes the random choice of gift the same on every run.
            UnityEngine.Random.InitState(0);
            TestScene.Press(offer, "Confirm");
            TestScene.TakeLootBox();
            // The comparison with null uses Unity's destroyed-object check, which is true once the
            // dialog is gone.
            Assert.True(offer == null);
            // Room 3's gift was the one opened, so room 2 is the only entry left.
            Assert.Equal(new[] { room2 }, View.LobbyView.m_roomsWithGifts);

            // After the zoom-out, a tap on room 2's gift opens it once.
            TestScene.Press(room2, "GiftUnlocked");
            Assert.Single(GameObject.Find("DialogContainer").GetComponentsInChildren<LootBoxDialog>());
            TestScene.TakeLootBox();
            Assert.Empty(View.LobbyView.m_roomsWithGifts);
            // Both rooms read 2 once their gifts are opened, where a waiting gift was set as 1.
            Assert.Equal((2, 2), (room2.m_roomData.m_lootBoxAvailable, room3.m_roomData.m_lootBoxAvailable));
            Assert.False(room2.m_giftImageUnlocked.activeSelf);

            // The locked gift of an unrenovated room offers to renovate it: closed, exit is
            // allowed again; confirmed, the dialog closes and the room is focused.
            TestScene.Press(room4, "GiftLocked");
            // While the offer dialog is open, exit is blocked.
            Assert.False(Scene.AllowExit);
            TestScene.Press(UnityEngine.Object.FindObjectOfType<SpecialOfferDialog>(), "Close");
            TestScene.Seconds(1);
            Assert.Equal("Idle", State());
            Assert.True(Scene.AllowExit);
            TestScene.Press(room4, "GiftLocked");
            offer = UnityEngine.Object.FindObjectOfType<SpecialOfferDialog>();
            TestScene.Press(offer, "Confirm");
            TestScene.Seconds(1);
            Assert.True(offer == null);
            Assert.Equal("RoomFocused", State());
            // Confirming focuses room 4, the room whose locked gift was pressed.
            Assert.Same(room4, Scene.m_focusedRoom);

            // Room 2, fully renovated, offers its start buttons again through the toggle, which is
            // gone while the room is being renovated again.
            TestScene.Press(Ui, "m_buttonZoomOut");
            TestScene.Seconds(1);
            Focus(room2);
            // The toggle brings back the start buttons of the fully renovated room 2.
            TestScene.Press(Ui, "m_buttonToggleRenovations");
            BuyDecor("Left", "Candelabra");
            Assert.Equal("RoomFocused", State());
            // Once the new renovation has started, the toggle button is hidden.
            Assert.False(TestScene.Active(Ui, "m_buttonToggleRenovations"));
        }

        [Fact]
        public void FloorIsBoughtOnceTheStarsAllowWithItsCeremony() {
            Dictionary<int, ProgressionData.LevelProgress> levels = GlobalDirector.Service<ProgressionService>().ProgressionData.m_levelData;
            // Levels 1 to 4 at 3 stars each give 12 stars in all.
            for (int level = 1; level <= 4; ++level) {
                levels[level] = new ProgressionData.LevelProgress { m_stars = 3 };
            }
            EnterHotel();
            BuyFloorUIView buyFloor = Scene.m_buyFloorUI;
            // The buy-floor offer sits two floor offsets up, at floor 2's height; after the
            // purchase it moves to three offsets.
            TestScene.Near(HotelFactory.k_floorOffset * 2, buyFloor.transform.localPosition);
            // 12 stars are shown against the 10 that floor 2 needs.
            Assert.Equal("12/10", Text(buyFloor, "m_textStars"));
            Assert.Equal("12", Text(Ui.StarsUI, "m_textStars"));

            // A cancelled confirmation buys nothing.
            TestScene.Press(buyFloor, "");
            TestScene.Frames(2);
            PurchaseConfirmationDialog dialog = UnityEngine.Object.FindObjectOfType<PurchaseConfirmationDialog>();
            // The confirmation shows a cost of 10, the stars floor 2 needs.
            Assert.Equal("10", Text(dialog, "m_textCost"));
            TestScene.Press(dialog, "Cancel");
            TestScene.Frames(2);
            Assert.False(dialog.gameObject.activeSelf);
            // Still two room views, so nothing was bought.
            Assert.Equal(2, View.m_roomViews.Count);

            TestScene.Press(buyFloor, "");
            TestScene.Frames(2);
            TestScene.Press(dialog, "Confirm");
            // The escape press during the ceremony does not leave it; the state below is still
            // NewFloorCeremony.
            Input.PressKey(KeyCode.Escape);
            TestScene.Frames(3);
            Assert.Equal("NewFloorCeremony", State());
            Assert.False(Scene.AllowExit);
            Assert.Equal(new[] { 1, 2, 3, 4 }, View.m_roomViews.Select(r => r.m_roomNumber));
            // The data grows to four floors, and floor 2 is now unlocked.
            Assert.Equal(4, Data.HotelData.m_floors.Count);
            Assert.Equal(HotelFloorData.State.Unlocked, Data.HotelData.m_floors[1].m_state);
            TestScene.Near(HotelFactory.k_floorOffset * 5, View.m_roofObject.transform.localPosition);

            TestScene.Seconds(1.4f);
            // About 1.4 seconds in, the camera has risen to y 10.
            TestScene.Near(new Vector3(0, 10, -10), Camera.main.transform.position);
            TestScene.Seconds(0.5f);
            Assert.True(((ParticleSystem)TestScene.Get(TestScene.Get(Scene, "m_fxController"), "m_particleFloorUnlock")).isPlaying);
            // Once the unlock burst plays, the floor's Locked child is gone.
            Assert.Null(View.m_floorViews[1].transform.Find("Locked"));
            TestScene.Seconds(3);
            // The ceremony ends in Idle within about 5 seconds and allows exit again.
            Assert.Equal("Idle", State());
            Assert.True(Scene.AllowExit);

            // The next floor needs 20 stars: no offer.
            TestScene.Near(HotelFactory.k_floorOffset * 3, buyFloor.transform.localPosition);
            // With floor 2 bought, the offer moves up and needs 20 stars, more than the 12 held.
            Assert.Equal("12/20", Text(buyFloor, "m_textStars"));
            TestScene.Press(buyFloor, "");
            TestScene.Frames(2);
            Assert.False(dialog.gameObject.activeSelf);
        }

        [Fact]
        public void HotelTutorialsStartWhenTheyCanBePlayedThroughByPresses() {
            // The first tutorial waits for level 7.
            TutorialService tutorials = GlobalDirector.Service<TutorialService>();
            tutorials.CheckHotelTutorialProgress();
            // With no progress on level 7, no hotel tutorial is active.
            Assert.Equal(0, tutorials.ActiveHotelTutorial);
            GlobalDirector.Service<ProgressionService>().ProgressionData.m_levelData[7] = new ProgressionData.LevelProgress { m_stars = 3 };
            tutorials.CheckHotelTutorialProgress();
            // Three stars on level 7 are enough for the check to mark the tutorial's encounter.
            Assert.True(GlobalDirector.Service<FirstEncounterService>().IsEncountered("HotelTutorialEncounter"));
            EnterHotel();
            Assert.Equal("Tutorial", State());

            // The intro camera move ends with the raw id 1003, which starts the tutorial's steps.
            TestScene.Seconds(6.5f);
            GameObject extras = GameObject.Find("TutorialExtrasPrefab(Clone)");
            Assert.NotNull(extras);
            HotelRoomView room = View.m_roomViews[0];
            TestScene.Press(room, "");
            TestScene.Seconds(1.5f);
            // Focusing the room hides the tutorial extras.
            Assert.False(extras.activeSelf);
            // The camera centres on room 1, at x -4.25.
            TestScene.Near(new Vector3(-4.25f, 5, -10), Camera.main.transform.position);
            // The tutorial shows the start button for room 1's left slot.
            Assert.True(((GameObject)TestScene.Get(RoomUI, "m_objectStartRenovationDecorLeft")).activeSelf);

            TestScene.Press(RoomUI, "Left");
            TestScene.Frames(2);
            List<DecorUIElementView> shown = ShownDecor();
            // Only the second element is darkened and made unpressable, so the only choice left is
            // the first one.
            Assert.Equal(new[] { false, true }, shown.Select(e => ((GameObject)TestScene.Get(e, "m_objectTutorialDarken")).activeSelf));
            Assert.False(shown[1].GetComponent<Button>().interactable);
            TestScene.Press(shown[0], "");
            TestScene.Press(RoomUI, "Confirm/Buy");
            TestScene.Frames(3);

            Assert.Equal("Idle", State());
            Assert.True(GlobalDirector.Service<FirstEncounterService>().IsEncountered("TutorialHotel1"));
            // The tutorial charges the usual price: Grind goes from 500 to 450, and the
            // renovation's id 4 is the Coffin.
            Assert.Equal(450, Bank.GetBalance("Grind"));
            Assert.Equal(4, Data.HotelData.m_renovationData.m_targetID);

            // Tutorial 2 begins by collecting: not while the renovation was rushed outside it, nor
            // for another room's.
            ReenterHotel();
            room = View.m_roomViews[0];
            Focus(room);
            TestScene.Press(RoomUI, "Progress/Rush");
            TestScene.Frames(2);
            TestScene.Press(UnityEngine.Object.FindObjectOfType<RushRenovationDialog>(), "Purchase");
            tutorials.CheckHotelTutorialProgress();
            // Rushing room 1 outside the tutorial leaves tutorial 2 inactive.
            Assert.Equal(0, tutorials.ActiveHotelTutorial);
            TestScene.Press(Ui, "m_buttonZoomOut");
            TestScene.Seconds(1);
            Focus(View.m_roomViews[1]);
            BuyDecor("Left", "Coffin");
            DebugMenu("FastForward");
            tutorials.CheckHotelTutorialProgress();
            // A fast-forwarded renovation of room 2 does not start tutorial 2 either.
            Assert.Equal(0, tutorials.ActiveHotelTutorial);
            // The press collects room 2's finished renovation before the zoom-out.
            TestScene.Press(RoomUI, "Progress/Rush");
            TestScene.Press(Ui, "m_buttonZoomOut");
            TestScene.Seconds(1);
            Focus(room);
            // Room 1's own right-slot renovation, fast-forwarded, is what starts tutorial 2 at the
            // check below.
            BuyDecor("Right", "Candelabra");
            DebugMenu("FastForward");
            tutorials.CheckHotelTutorialProgress();

            // Tutorials 2 and 3 collect with the finish button they reveal, then renovate the
            // middle and right; tutorial 3 rushes its renovation.
            for (int tutorial = 2; tutorial <= 3; ++tutorial) {
                Assert.Equal(tutorial, tutorials.ActiveHotelTutorial);
                ReenterHotel();
                TestScene.Seconds(3.5f);
                TestScene.Press(RoomUI, "Progress/Rush");
                TestScene.Frames(2);
                TestScene.Press(RoomUI, tutorial == 2 ? "Middle" : "Right");
                TestScene.Frames(2);
                TestScene.Press(ShownDecor()[0], "");
                TestScene.Press(RoomUI, "Confirm/Buy");
                TestScene.Frames(2);
                // Only tutorial 2's renovation is fast-forwarded, which starts tutorial 3;
                // tutorial 3's is rushed after the loop.
                if (tutorial == 2) {
                    DebugMenu("FastForward");
                    tutorials.CheckHotelTutorialProgress();
                }
            }
            // Tutorial 3 keeps the Tutorial state until its renovation is rushed.
            Assert.Equal("Tutorial", State());
            TestScene.Press(RoomUI, "Progress/Rush");
            TestScene.Frames(2);
            TestScene.Press(UnityEngine.Object.FindObjectOfType<RushRenovationDialog>(), "Purchase");
            TestScene.Frames(2);
            Assert.Equal("Idle", State());
            HotelRoomData room1 = View.m_roomViews[0].m_roomData;
            // Room 1 ends with middle 6 and right 4, and Premium is at 4 after the rushes.
            Assert.Equal((6, 4, 4), (room1.m_decorMiddle, room1.m_decorRight, Bank.GetBalance("Premium")));
            Assert.Null(Data.HotelData.m_renovationData);

            // Tutorial 4 begins with the paint button: not while a renovation waits.
            Focus(View.m_roomViews[1]);
            BuyDecor("Right", "Candelabra");
            DebugMenu("FastForward");
            tutorials.CheckHotelTutorialProgress();
            // Room 2's renovation waits to be collected, so tutorial 4 stays off.
            Assert.Equal(0, tutorials.ActiveHotelTutorial);

            // Once it is collected, tutorial 4 paints the first room, and tutorial 5 collects it.
            TestScene.Press(RoomUI, "Progress/Rush");
            tutorials.CheckHotelTutorialProgress();
            // Collecting it lets tutorial 4 start.
            Assert.Equal(4, tutorials.ActiveHotelTutorial);
            ReenterHotel();
            TestScene.Seconds(3.5f);
            TestScene.Press(RoomUI, "Paint");
            TestScene.Frames(2);
            var paints = (List<PaintUIElementView>)TestScene.Get(TestScene.Get(Ui, "m_paintCatalogView"), "m_paintElements");
            TestScene.Press(paints.First(p => p.gameObject.activeSelf), "");
            TestScene.Press((RoomPaintCatalogView)TestScene.Get(Ui, "m_paintCatalogView"), "Accept");
            TestScene.Frames(3);
            Assert.Equal("Idle", State());
            // Tutorial 4 leaves a paint renovation running in the idle hotel.
            Assert.Equal(HotelSceneController.RenovationTarget.Paint, Data.HotelData.m_renovationData.m_renovationTarget);
            DebugMenu("FastForward");
            tutorials.CheckHotelTutorialProgress();
            // Fast-forwarding the paint starts tutorial 5, which collects it after the next entry.
            Assert.Equal(5, tutorials.ActiveHotelTutorial);
            ReenterHotel();
            TestScene.Seconds(3.5f);
            TestScene.Press(RoomUI, "Progress/Rush");
            TestScene.Frames(3);
            Assert.Equal("Idle", State());
            Assert.Null(Data.HotelData.m_renovationData);
            Assert.True(GlobalDirector.Service<FirstEncounterService>().IsEncountered("TutorialHotel5"));
        }

        [Fact]
        public void BackButtonStepsBackFromEachState() {
            // The last hotel tutorial plays by itself; back works after it as before.
            Encounter("TutorialHotel1", "TutorialHotel2", "TutorialHotel3", "TutorialHotel4", "TutorialHotel5");
            // With tutorials 1 to 5 seen, the last one plays on entry and ends in Idle within 6
            // seconds.
            GlobalDirector.Service<TutorialService>().CheckHotelTutorialProgress();
            EnterHotel();
            Assert.Equal("Tutorial", State());
            TestScene.Seconds(6);
            Assert.Equal("Idle", State());
            Focus(View.m_roomViews[0]);

            // Each back press is the escape key followed by two frames.
            void Back() {
                Input.PressKey(KeyCode.Escape);
                TestScene.Frames(2);
            }

            TestScene.Press(RoomUI, "Left");
            Back();
            // Back closes the decor catalog and the paint catalog, and each time the room stays
            // focused.
            Assert.Equal("RoomFocused", State());
            TestScene.Press(RoomUI, "Paint");
            Back();
            Assert.Equal("RoomFocused", State());

            // Back does nothing while the decor purchase confirmation shows, and zooms out from
            // the room panel.
            TestScene.Press(RoomUI, "Left");
            TestScene.Press(ShownDecor()[0], "");
            Back();
            // While the purchase confirmation shows, back leaves the state at Decorating.
            Assert.Equal("Decorating", State());
            TestScene.Press(RoomUI, "Confirm/Cancel");
            Back();
            // After the cancel, back zooms out of the room.
            TestScene.Seconds(1);
            Assert.Equal("Idle", State());
            Focus(View.m_roomViews[0]);

            // The rush dialog takes the back press; the room stays focused.
            BuyDecor("Left", "Coffin");
            TestScene.Press(RoomUI, "Progress/Rush");
            TestScene.Frames(2);
            RushRenovationDialog rush = UnityEngine.Object.FindObjectOfType<RushRenovationDialog>();
            Back();
            // Back closes the rush dialog, and the renovation keeps running.
            Assert.False(rush.gameObject.activeSelf);
            Assert.Equal("RoomFocused", State());
            Assert.NotNull(Data.HotelData.m_renovationData);

            // Focused on a room that is not renovating, its room panel is hidden and back zooms out.
            TestScene.Press(Ui, "m_buttonZoomOut");
            TestScene.Seconds(1);
            Focus(View.m_roomViews[1]);
            Back();
            TestScene.Seconds(1);
            // The focused room has no renovation running, so back zooms straight out.
            Assert.Equal("Idle", State());

            // Back zooms out of the lobby too. Over the settings dialog it closes the dialog only.
            TestScene.Press(View.LobbyView, "");
            TestScene.Seconds(1);
            Back();
            TestScene.Seconds(1);
            // Back zooms out of the lobby as well.
            Assert.Equal("Idle", State());
            TestScene.Press(Ui, "m_buttonSettings");
            TestScene.Frames(2);
            Back();
            TestScene.Seconds(1);
            Assert.True(UnityEngine.Object.FindObjectOfType<GothDialogView>() == null);
            // Back over the settings dialog closes only the dialog; the Hotel scene stays.
            Assert.Equal("Hotel", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Back();
            // The next back leaves the hotel for LevelSelect.
            Assert.Equal("LevelSelect", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

            // The hotel that is gone no longer answers the back button.
            int loads = 0;
            // Counts scene loads while escape is pressed in LevelSelect; the hotel's old handler
            // must not load any.
            UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> counted = (scene, mode) => loads++;
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += counted;
            Back();
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= counted;
            Assert.Equal(0, loads);
        }

        [Fact]
        public void DebugMenuFastForwardsOrResetsTheHotelAndSavesIt() {
            EnterHotel();
            Focus(View.m_roomViews[0]);
            BuyDecor("Left", "Coffin");

            // The next entry loads the fast-forwarded time.
            DebugMenu("FastForward");
            ReenterHotel();
            // The re-entered hotel reads the saved fast-forwarded time, so no time remains.
            Assert.True(Data.GetRenovationTimeRemaining() <= 0);

            // The reset reloads the scene with the default hotel, saved for the next start.
            DebugMenu("ResetHotel");
            TestScene.Frames(3);
            // The reset reloads the scene and destroys the director, which Unity's null check
            // reports as gone.
            Assert.True(m_director == null);
            Engine.Reset();
            TestScene.StartGame();
            // After an engine restart the saved hotel is the default one: no renovation and three
            // floors.
            Assert.Null(Data.HotelData.m_renovationData);
            Assert.Equal(3, Data.HotelData.m_floors.Count);
        }
    }
}
