using System;
using System.Collections.Generic;
using System.Globalization;

using CoreFramework;
using TabTale;
using TabTale.Plugins.PSDK;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Goth.Tests {
    /// <summary>
    /// Tests change the platform and both cultures, so each test captures them here and Dispose
    /// puts them back. A later test would otherwise take the Android path or another language.
    /// </summary>
    public class StartScreenTests : IDisposable {
        readonly CultureInfo m_culture = CultureInfo.CurrentCulture;
        readonly CultureInfo m_uiCulture = CultureInfo.CurrentUICulture;

        public StartScreenTests() {
            // xUnit builds a new instance for every test, so every test starts from a reset scene.
            TestScene.Reset();
        }

        public void Dispose() {
            // Tests that switch to Android must not leak into tests that expect the non-Android
            // path.
            Application.platform = RuntimePlatform.LinuxPlayer;
            CultureInfo.CurrentCulture = m_culture;
            CultureInfo.CurrentUICulture = m_uiCulture;
        }

        /// <summary>The start scene's root: the controller with its slider, text and authorise button.</summary>
        static Text StartScreen(out Text buttonText) {
            // The root stays inactive until the private fields are set, and is activated only at
            // the end, so the controller never runs with them unset.
            GameObject root = TestScene.Inactive("OBBDownloader");
            OBBDownloaderSceneController screen = root.AddComponent<OBBDownloaderSceneController>();
            Text text = root.AddComponent<Text>();
            GameObject button = new GameObject("AuthoriseButton");
            // The label is a child of the button, so a test can check whether the button is shown
            // through the label's parent.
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
            // A destroyed Unity object compares equal to null through its overloaded operator,
            // which Assert.Null would not see. So this proves the start scene was unloaded.
            Assert.True(text == null);
            // Off Android the PSDK is never set up.
            Assert.Empty(PsdkLog.calls);
        }

        [Theory]
        [InlineData("fr-FR", "Autoriser l'accès", "Télécharger plus")]
        [InlineData("pt-BR", "Permitir acesso", "O download")]
        [InlineData("ja-JP", "Allow Access", "Downloading")]
        public void OnAndroidTheStartScreenSpeaksTheDeviceLanguageAndWaitsForThePsdk(string locale, string button, string downloading) {
            Application.platform = RuntimePlatform.Android;
            // Both cultures are set, so the text follows the locale whichever of the two is read.
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo(locale);
            Text text = StartScreen(out Text buttonText);
            TestScene.Frames(1);

            Assert.Equal(button, buttonText.text);
            Assert.StartsWith(downloading, text.text);
            // The authorise button stays hidden while the download text shows.
            Assert.False(buttonText.transform.parent.gameObject.activeSelf);

            // The PSDK is set up between 2.8 and 3.1 seconds after the start, not at once.
            TestScene.Seconds(2.8f);
            Assert.Empty(PsdkLog.calls);
            TestScene.Seconds(0.3f);
            Assert.Equal(new[] { "Setup" }, PsdkLog.calls);

            PsdkEventSystem.Instance.RaiseSplashRemoved();
            TestScene.Frames(3);
            // Removing the splash is not enough: no scene loads until the PSDK reports ready.
            Assert.Equal("", SceneManager.GetActiveScene().name);

            PsdkEventSystem.Instance.RaisePsdkReady();
            TestScene.Frames(1);
            // The progress text restarts at 0% only once the PSDK is ready.
            Assert.Equal("0%", text.text);
            TestScene.Frames(2);
            Assert.Equal("Splash", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ARestartReleasesTheStartScreenBeforeThePsdkIsReady() {
            Application.platform = RuntimePlatform.Android;
            StartScreen(out _);
            // This waits past the set-up delay, so Setup has been called.
            TestScene.Seconds(3.5f);

            PsdkEventSystem.Instance.RaiseSplashRemoved();
            // A plain resume does not release the start screen.
            PsdkEventSystem.Instance.RaiseResume(AppLifeCycleResumeState.ALCRS_RESUME);
            TestScene.Frames(3);
            Assert.Equal("", SceneManager.GetActiveScene().name);

            PsdkEventSystem.Instance.RaiseResume(AppLifeCycleResumeState.ALCRS_RESTART_APP);
            TestScene.Frames(3);
            Assert.Equal("Splash", SceneManager.GetActiveScene().name);
            // Each resume reports AppIsReady, whatever its state. Only the restart moves on to
            // Splash.
            Assert.Equal(new[] { "Setup", "AppIsReady", "AppIsReady" }, PsdkLog.calls);
        }

        [Fact]
        public void TheNativeCampaignIsShownAndHiddenAtItsLocation() {
            // This is created first, so it exists when the demo starts on the next frame.
            new GameObject("NativeCampaignImage", typeof(RectTransform));
            NativeCampaignDemo demo = new GameObject("Demo").AddComponent<NativeCampaignDemo>();
            Button show = new GameObject("Show").AddComponent<Button>();
            show.onClick.AddListener(demo.OnClickShow);
            Button hide = new GameObject("Hide").AddComponent<Button>();
            hide.onClick.AddListener(demo.OnClickHide);
            TestScene.Frames(1);

            TestScene.Press(show, "");
            TestScene.Press(hide, "");
            // Show and hide both target the same location, coverPage.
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
            // Initialise resizes this texture to the screen, so one must be assigned.
            view.HighlightCamera.targetTexture = new RenderTexture();
            // Following starts switched off, so it begins only once Initialise gives it a target.
            TestScene.Set(view, "m_cameraFollow", TestScene.Set(child.AddComponent<FollowComponent>(), "m_startActive", false));
            TestScene.Set(view, "m_inputCapture", root.AddComponent<ObjectHighlightInputCapture>());

            view.Initialise(target);
            Assert.True(view.gameObject.activeSelf);
            // The orthographic size is copied from the target, here 7.
            Assert.Equal(7.0f, view.HighlightCamera.orthographicSize);
            Assert.Equal(Screen.width, view.HighlightCamera.targetTexture.width);
            Assert.Equal(Screen.height, view.HighlightCamera.targetTexture.height);

            target.transform.position = new Vector3(5, 1, -10);
            TestScene.Frames(1);
            // One frame is enough for the overlay camera to reach the target's new position.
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
            // The size is changed so the check below proves it is not copied from a perspective
            // camera.
            target.orthographicSize = 3.0f;
            view.Initialise(target);
            Assert.Equal(7.0f, view.HighlightCamera.orthographicSize);
        }
    }
}
