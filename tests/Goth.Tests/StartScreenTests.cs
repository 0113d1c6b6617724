using System;
using System.Collections.Generic;
using System.Globalization;

using CoreFramework;
using CoreFramework.Json;
using TabTale;
using TabTale.Plugins.PSDK;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Goth.Tests {
    public class StartScreenTests : IDisposable {
        readonly CultureInfo m_culture = CultureInfo.CurrentCulture;
        readonly CultureInfo m_uiCulture = CultureInfo.CurrentUICulture;

        public StartScreenTests() {
            TestScene.Reset();
        }

        public void Dispose() {
            Application.platform = RuntimePlatform.LinuxPlayer;
            CultureInfo.CurrentCulture = m_culture;
            CultureInfo.CurrentUICulture = m_uiCulture;
        }

        /// <summary>The start scene's root: the controller with its slider, text and authorise button.</summary>
        static Text StartScreen(out Text buttonText) {
            GameObject root = TestScene.Inactive("OBBDownloader");
            OBBDownloaderSceneController screen = root.AddComponent<OBBDownloaderSceneController>();
            Text text = root.AddComponent<Text>();
            GameObject button = new GameObject("AuthoriseButton");
            buttonText = new GameObject("Label").AddComponent<Text>();
            buttonText.transform.SetParent(button.transform, false);
            TestScene.Set(screen, "m_slider", root.AddComponent<Slider>());
            TestScene.Set(screen, "m_text", text);
            TestScene.Set(screen, "m_authoriseButton", button);
            root.SetActive(true);
            return text;
        }

        [Fact]
        public void OffAndroidTheStartScreenLoadsSplashAtOnce() {
            Text text = StartScreen(out _);
            TestScene.Frames(1);
            Assert.Equal("0%", text.text);

            // Loading the next scene removes the start scene.
            TestScene.Frames(2);
            Assert.Equal("Splash", SceneManager.GetActiveScene().name);
            Assert.True(text == null);
            Assert.Empty(PsdkLog.calls);
        }

        [Theory]
        [InlineData("fr-FR", "Autoriser l'accès", "Télécharger plus")]
        [InlineData("pt-BR", "Permitir acesso", "O download")]
        [InlineData("ja-JP", "Allow Access", "Downloading")]
        public void OnAndroidTheStartScreenSpeaksTheDeviceLanguageAndWaitsForThePsdk(string locale, string button, string downloading) {
            Application.platform = RuntimePlatform.Android;
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo(locale);
            Text text = StartScreen(out Text buttonText);
            TestScene.Frames(1);

            Assert.Equal(button, buttonText.text);
            Assert.StartsWith(downloading, text.text);
            Assert.False(buttonText.transform.parent.gameObject.activeSelf);

            TestScene.Seconds(2.8f);
            Assert.Empty(PsdkLog.calls);
            TestScene.Seconds(0.3f);
            Assert.Equal(new[] { "Setup" }, PsdkLog.calls);

            PsdkEventSystem.Instance.RaiseSplashRemoved();
            TestScene.Frames(3);
            Assert.Equal("", SceneManager.GetActiveScene().name);

            PsdkEventSystem.Instance.RaisePsdkReady();
            TestScene.Frames(1);
            Assert.Equal("0%", text.text);
            TestScene.Frames(2);
            Assert.Equal("Splash", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ARestartReleasesTheStartScreenBeforeThePsdkIsReady() {
            Application.platform = RuntimePlatform.Android;
            StartScreen(out _);
            TestScene.Seconds(3.5f);

            PsdkEventSystem.Instance.RaiseSplashRemoved();
            PsdkEventSystem.Instance.RaiseResume(AppLifeCycleResumeState.ALCRS_RESUME);
            TestScene.Frames(3);
            Assert.Equal("", SceneManager.GetActiveScene().name);

            PsdkEventSystem.Instance.RaiseResume(AppLifeCycleResumeState.ALCRS_RESTART_APP);
            TestScene.Frames(3);
            Assert.Equal("Splash", SceneManager.GetActiveScene().name);
            Assert.Equal(new[] { "Setup", "AppIsReady", "AppIsReady" }, PsdkLog.calls);
        }

        [Fact]
        public void TheNativeCampaignIsShownAndHiddenAtItsLocation() {
            new GameObject("NativeCampaignImage", typeof(RectTransform));
            NativeCampaignDemo demo = new GameObject("Demo").AddComponent<NativeCampaignDemo>();
            Button show = new GameObject("Show").AddComponent<Button>();
            show.onClick.AddListener(demo.OnClickShow);
            Button hide = new GameObject("Hide").AddComponent<Button>();
            hide.onClick.AddListener(demo.OnClickHide);
            TestScene.Frames(1);

            TestScene.Press(show, "");
            TestScene.Press(hide, "");
            Assert.Equal(new[] { "ShowLocation:coverPage", "HideLocation:coverPage" }, PsdkLog.calls);
        }

        [Fact]
        public void TheObjectHighlightFollowsItsCameraAndRelaysThePointer() {
            Camera target = new GameObject("GameCamera").AddComponent<Camera>();
            target.orthographic = true;
            target.orthographicSize = 7.0f;
            target.transform.position = new Vector3(3, 4, -10);
            GameObject root = TestScene.Inactive("ObjectHighlightView");
            GameObject child = new GameObject("Camera");
            child.transform.SetParent(root.transform, false);
            ObjectHighlightView view = TestScene.Set(root.AddComponent<ObjectHighlightView>(), "m_camera", child.AddComponent<Camera>());
            view.HighlightCamera.targetTexture = new RenderTexture();
            TestScene.Set(view, "m_cameraFollow", TestScene.Set(child.AddComponent<FollowComponent>(), "m_startActive", false));
            TestScene.Set(view, "m_inputCapture", root.AddComponent<ObjectHighlightInputCapture>());

            view.Initialise(target);
            Assert.True(view.gameObject.activeSelf);
            Assert.Equal(7.0f, view.HighlightCamera.orthographicSize);
            Assert.Equal(Screen.width, view.HighlightCamera.targetTexture.width);
            Assert.Equal(Screen.height, view.HighlightCamera.targetTexture.height);

            target.transform.position = new Vector3(5, 1, -10);
            TestScene.Frames(1);
            TestScene.Near(new Vector3(5, 1, -10), view.HighlightCamera.transform.position);

            var events = new List<string>();
            view.InputCapture.PointerDown += e => events.Add("down");
            view.InputCapture.PointerUp += e => events.Add("up");
            view.InputCapture.PointerClick += e => events.Add("click");
            PointerEventData pointer = new PointerEventData(null);
            view.InputCapture.OnPointerDown(pointer);
            view.InputCapture.OnPointerUp(pointer);
            view.InputCapture.OnPointerClick(pointer);
            Assert.Equal(new[] { "down", "up", "click" }, events);

            // A perspective camera cannot be mirrored: the overlay keeps the last one's view.
            target.orthographic = false;
            target.orthographicSize = 3.0f;
            view.Initialise(target);
            Assert.Equal(7.0f, view.HighlightCamera.orthographicSize);
        }

        [Fact]
        public void TheHotelTutorialRunsItsCommandsAsTheHotelAnswers() {
            TestScene.StartGame();
            TutorialService tutorials = GlobalDirector.Service<TutorialService>();
            NotificationService notifications = GlobalDirector.Service<NotificationService>();
            FirstEncounterService encounters = GlobalDirector.Service<FirstEncounterService>();
            var posted = new List<uint>();
            for (uint id = NotificationType.k_tutorialStart; id <= NotificationType.k_tutorialComplete; ++id) {
                uint observed = id;
                notifications.AddObserver(id, n => posted.Add(observed));
            }

            // The first tutorial waits for level 7.
            tutorials.CheckHotelTutorialProgress();
            Assert.Equal(0, tutorials.ActiveHotelTutorial);

            // The second begins by collecting the first room's renovation: its time is up.
            encounters.SetEncountered("TutorialHotel1", false);
            GlobalDirector.Service<HotelDataService>().HotelData.m_renovationData = new HotelRenovationData { m_floor = 1, m_room = 1, m_timeStarted = DateTime.UtcNow.AddDays(-1) };
            tutorials.CheckHotelTutorialProgress();
            Assert.Equal(2, tutorials.ActiveHotelTutorial);
            Assert.True(encounters.IsEncountered("HotelTutorialEncounter"));

            TestScene.Frames(3);
            tutorials.SetReadyToContinueTutorial(2, true);
            TestScene.Frames(3);
            Assert.Equal(new[] { NotificationType.k_tutorialRevealRushRenovation }, posted);

            Notification revealed = null;
            notifications.AddObserver(NotificationType.k_tutorialRevealDecorCatalog, n => revealed = n);
            foreach (uint answer in new[] { NotificationType.k_tutorialPurchaseItemClicked, NotificationType.k_tutorialTapDecoratingButton, NotificationType.k_tutorialPurchaseItem }) {
                notifications.PostNotification(answer);
                TestScene.Frames(2);
            }

            Assert.Equal(new[] { NotificationType.k_tutorialRevealRushRenovation, NotificationType.k_tutorialRevealDecorateButton, NotificationType.k_tutorialRevealDecorCatalog,
                NotificationType.k_tutorialRevealDecorProgress, NotificationType.k_tutorialRevealMenuIcon, NotificationType.k_tutorialComplete }, posted);
            Assert.Equal(HotelSceneController.RenovationTarget.DecorMiddle, revealed.m_data["RenovationTarget"].AsEnum<HotelSceneController.RenovationTarget>());
            Assert.True(encounters.IsEncountered("TutorialHotel2"));
            Assert.Equal(0, tutorials.ActiveHotelTutorial);

            tutorials.CheckHotelTutorialProgress();
            Assert.Equal(3, tutorials.ActiveHotelTutorial);
        }
    }
}
