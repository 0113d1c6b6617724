/*
 * Checks framework components and services against a simulated scene. Each test builds game
 * objects, sets private fields by name through TestScene.Set, activates the objects, and steps
 * simulated time with TestScene.Frames or TestScene.Seconds before asserting on transforms, camera
 * state or service state. Input and time are driven by writing static Input and Time members
 * directly, so steps within a test depend on what earlier steps left in place. The scene is reset
 * before every test, so tests do not share objects.
 */
using System;

using CoreFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Goth.Tests {
    public class CoreFrameworkTests {
        /// <summary>
        /// xUnit makes a new instance for each test, so this reset runs before every test.
        /// </summary>
        public CoreFrameworkTests() {
            TestScene.Reset();
        }

        [Fact]
        public void ClearDataEmptiesQueuesNowOrOnTheNextUpdate() {
            TestScene.StartGame();
            CommandProcessingService<TutorialCommandProcessor> service = GlobalDirector.Service<CommandProcessingService<TutorialCommandProcessor>>();
            ClearDataService clearData = GlobalDirector.Service<ClearDataService>();
            service.QueueCommand(new Command("CompleteTutorial"));

            // RequestClearData only defers the clear: the queued command is still reported after
            // the call and is gone one frame later.
            clearData.RequestClearData();
            Assert.True(service.IsCommandBeingProcessed());
            TestScene.Frames(1);
            Assert.False(service.IsCommandBeingProcessed());

            service.QueueCommand(new Command("CompleteTutorial"));
            // ClearData empties the queue at once, with no frame stepped.
            clearData.ClearData();
            Assert.False(service.IsCommandBeingProcessed());

            // The test expects registering the command service as a clearable to throw
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => clearData.RegisterClearable(service));
        }

        [Fact]
        public void SequenceComponentsLoopTheirTweensOverFrames() {
            // Objects are built inactive and activated only after their fields are set, so the
            // components start with the configured values.
            GameObject rotating = TestScene.Inactive("Rotating");
            TestScene.Set(rotating.AddComponent<RotatingComponent>(), "m_startActive", true);
            rotating.SetActive(true);

            GameObject scaling = TestScene.Inactive("Scaling");
            scaling.transform.localScale = new Vector3(1.0f, 2.0f, 1.0f);
            ScalingComponent scaler = scaling.AddComponent<ScalingComponent>();
            TestScene.Set(scaler, "m_proportional", true);
            TestScene.Set(scaler, "m_startActive", true);
            scaling.SetActive(true);

            GameObject moving = TestScene.Inactive("Moving");
            MovingComponent mover = moving.AddComponent<MovingComponent>();
            RangeComponent startDelay = moving.AddComponent<RangeComponent>();
            // A range from 0.5 to 0.5 gives a start delay of exactly half a second.
            TestScene.Set(startDelay, "m_range", new RangeFloat(0.5f, 0.5f));
            TestScene.Set(mover, "m_startDelay", startDelay);
            moving.SetActive(true);

            TestScene.Seconds(0.5f);
            // The point (1,1,0) mapped to (-1,-1,0) means the object has turned half a circle in
            // the first half second.
            TestScene.Near(new Vector3(-1.0f, -1.0f, 0.0f), rotating.transform.rotation * new Vector3(1.0f, 1.0f, 0.0f));
            // Proportional scaling from (1,2,1): a factor of 1.5 on every axis gives (1.5,3,1.5),
            // then a factor of 2 gives (2,4,2) half a second later.
            TestScene.Near(new Vector3(1.5f, 3.0f, 1.5f), scaling.transform.localScale);

            // The mover starts only on Play, and the 0.5 second start delay keeps x at 0 for the
            // next half second.
            mover.Play();
            TestScene.Seconds(0.5f);
            TestScene.Near(new Vector3(2.0f, 4.0f, 2.0f), scaling.transform.localScale);
            Assert.Equal(0.0f, moving.transform.localPosition.x, 3);

            TestScene.Seconds(0.5f);
            // Half a second after the delay, x has moved to 0.5.
            Assert.Equal(0.5f, moving.transform.localPosition.x, 3);

            TestScene.Seconds(0.5f);
            // Another half second brings the scale back to its starting (1,2,1), so the tween
            // loops.
            TestScene.Near(new Vector3(1.0f, 2.0f, 1.0f), scaling.transform.localScale);

            // TogglePlay on a playing mover stops it, and the position holds while time runs.
            mover.TogglePlay();
            float stoppedAt = moving.transform.localPosition.x;
            TestScene.Seconds(0.5f);
            Assert.Equal(stoppedAt, moving.transform.localPosition.x);

            // A paused scaler keeps its scale exactly while time runs.
            scaler.Pause();
            Vector3 paused = scaling.transform.localScale;
            TestScene.Seconds(0.5f);
            Assert.Equal(paused, scaling.transform.localScale);
        }

        [Fact]
        public void RangeComponentDrawsOnceAndGivesTheSameValueOnEveryLaterRead() {
            GameObject go = TestScene.Inactive("Range");
            RangeComponent range = go.AddComponent<RangeComponent>();
            TestScene.Set(range, "m_range", new RangeFloat(2.0f, 3.0f));
            float value = range.GetValue();
            Assert.InRange(value, 2.0f, 3.0f);
            // The first read draws the value; later reads return that same value rather than
            // drawing again.
            Assert.Equal(value, range.GetValue());
        }

        [Fact]
        public void FollowAndLookAtTrackTheirTargetUntilItIsCleared() {
            GameObject target = new GameObject("Target");
            // The follower sits at the origin while the target is at (1,0,0), an offset of -1 on x
            // that the follower keeps.
            target.transform.position = new Vector3(1.0f, 0.0f, 0.0f);

            GameObject follower = TestScene.Inactive("Follower");
            FollowComponent follow = follower.AddComponent<FollowComponent>();
            TestScene.Set(follow, "m_target", target.transform);
            LookAtComponent look = follower.AddComponent<LookAtComponent>();
            TestScene.Set(look, "m_target", target.transform);
            follower.SetActive(true);

            target.transform.position = new Vector3(5.0f, 0.0f, 10.0f);
            TestScene.Frames(1);
            // With the target moved to (5,0,10), the follower keeps its -1 x offset and ends at
            // (4,0,10), one unit short, so it faces +x.
            TestScene.Near(new Vector3(4.0f, 0.0f, 10.0f), follower.transform.position);
            TestScene.Near(new Vector3(1.0f, 0.0f, 0.0f), follower.transform.forward);

            // After both targets are cleared, moving the target leaves the follower where it was.
            follow.SetTarget(null);
            look.SetTarget(null);
            target.transform.position = new Vector3(5.0f, 3.0f, 10.0f);
            TestScene.Frames(1);
            TestScene.Near(new Vector3(4.0f, 0.0f, 10.0f), follower.transform.position);

            // After SetActive(true), the follower again keeps its -1 x offset and rises with the
            // target to y = 3.
            follow.SetActive(true);
            TestScene.Frames(1);
            TestScene.Near(new Vector3(4.0f, 3.0f, 10.0f), follower.transform.position);

            GameObject lonely = TestScene.Inactive("NoTarget");
            lonely.AddComponent<FollowComponent>();
            lonely.AddComponent<LookAtComponent>();
            lonely.SetActive(true);
            TestScene.Frames(1);
            // Components with no target leave the object at the origin.
            Assert.Equal(Vector3.zero, lonely.transform.position);
        }

        /// <summary>
        /// The MainCamera tag lets Unity's Camera.main lookup find this camera, which sits ten
        /// units back on z.
        /// </summary>
        static Camera MainCamera(bool orthographic) {
            GameObject go = new GameObject("Main Camera");
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0.0f, 0.0f, -10.0f);
            Camera camera = go.AddComponent<Camera>();
            camera.orthographic = orthographic;
            return camera;
        }

        [Fact]
        public void CameraPanFollowsADragCoastsAfterReleaseAndStaysInBounds() {
            Camera camera = MainCamera(true);
            GameObject surface = TestScene.Inactive("PanSurface");
            surface.AddComponent<BoxCollider>().size = new Vector3(100.0f, 100.0f, 0.1f);
            CameraPanComponent pan = surface.AddComponent<CameraPanComponent>();
            TestScene.Set(pan, "m_camera", camera);
            TestScene.Set(pan, "m_verticalVector", Vector3.up);
            TestScene.Set(pan, "m_horizontalBounds", new RangeFloat(-3.0f, 3.0f));
            TestScene.Set(pan, "m_dragVelocityScalar", new Vector2(0.9f, 0.9f));
            surface.SetActive(true);

            // An orthographic size of 5 on a 1920 pixel high screen: 192 pixels to a unit.
            Vector2 start = new Vector2(540.0f, 960.0f);
            Input.mouseHeld = true;
            Input.mousePosition = start;
            pan.OnPointerDown(new PointerEventData(null) { pointerId = InputService.k_mousePointerId, position = start });
            // Each frame moves the pointer another 192 pixels, one unit, to the right; the camera
            // pans the opposite way and reaches x = -2 after two units.
            for (int i = 1; i <= 2; ++i) {
                Input.mousePosition = start + new Vector2(192.0f * i, 0.0f);
                TestScene.Frames(1);
            }
            Assert.Equal(-2.0f, camera.transform.position.x, 3);

            // After release the camera coasts on: two frames later it is past -2 but short of the
            // -3 bound, and after two seconds it rests on -3.
            Input.mouseHeld = false;
            TestScene.Frames(1);
            TestScene.Frames(1);
            Assert.InRange(camera.transform.position.x, -2.99f, -2.01f);
            TestScene.Seconds(2.0f);
            Assert.Equal(-3.0f, camera.transform.position.x, 3);

            // Moved 7 while disabled: only the 6 left in bounds is kept on enable.
            pan.enabled = false;
            camera.transform.position += new Vector3(7.0f, 0.0f, 0.0f);
            pan.enabled = true;
            Assert.Equal(3.0f, camera.transform.position.x, 3);

            // Ratios run from the lower bound to the upper one; a reset leaves the total there.
            TestScene.Near(new Vector3(3.0f, -1.0f, -10.0f), pan.GetPositionOnAxis(1.0f, 0.0f));
            pan.ResetToAxisRatio(0.0f, 1.0f);
            // The zero drag is the step that puts the camera on the reset ratio; the asserted y
            // values show a vertical range of -1 to 1.
            pan.ApplyDrag(Vector2.zero);
            TestScene.Near(new Vector3(-3.0f, 1.0f, -10.0f), camera.transform.position);

            // Snapping to the bottom pans to the lower bound, from where a drag pans back up.
            pan.SnapToBottom();
            TestScene.Near(new Vector3(-3.0f, -1.0f, -10.0f), camera.transform.position);
            // A downward drag of 5 pans the camera up, and it stops at the upper bound of 1.
            pan.ApplyDrag(new Vector2(0.0f, -5.0f));
            TestScene.Near(new Vector3(-3.0f, 1.0f, -10.0f), camera.transform.position);

            // A drag while time stands still moves the camera but leaves no momentum to coast on.
            Time.timeScale = 0.0f;
            Input.mouseHeld = true;
            Input.mousePosition = start;
            pan.OnPointerDown(new PointerEventData(null) { pointerId = InputService.k_mousePointerId, position = start });
            Input.mousePosition = start - new Vector2(192.0f, 0.0f);
            TestScene.Frames(1);
            Input.mouseHeld = false;
            Time.timeScale = 1.0f;
            TestScene.Frames(3);
            // One unit of drag moves the camera from -3 to -2, and it stays there over three more
            // frames because no momentum was stored.
            TestScene.Near(new Vector3(-2.0f, 1.0f, -10.0f), camera.transform.position);
        }

        [Fact]
        public void ZoomComponentsFollowAPinchAndTheScrollWheelWithinBounds() {
            Camera perspective = MainCamera(false);
            GameObject zoomObject = new GameObject("Zoom");
            // This zoom is given no camera, yet the asserts read the tagged main camera's z.
            zoomObject.AddComponent<CameraZoomComponent>();

            GameObject orthoObject = new GameObject("OrthoZoom");
            Camera ortho = orthoObject.AddComponent<Camera>();
            ortho.orthographic = true;
            orthoObject.SetActive(false);
            TestScene.Set(orthoObject.AddComponent<OrthoCameraZoomComponent>(), "m_camera", ortho);
            orthoObject.SetActive(true);

            // With no mouse present, the two touches drive zooming as a pinch.
            Input.mousePresent = false;
            Input.touches.Add(new Touch { fingerId = 0, position = new Vector2(400.0f, 900.0f) });
            Input.touches.Add(new Touch { fingerId = 1, position = new Vector2(500.0f, 900.0f) });
            // The first frame records the starting spread of 100 pixels between the fingers.
            TestScene.Frames(1);
            // Five pixels apart at 160 dpi: 0.079375 cm, times the scalar of 10.
            Input.touches[1] = new Touch { fingerId = 1, position = new Vector2(505.0f, 900.0f) };
            TestScene.Frames(1);
            Assert.Equal(-10.0f + 0.79375f, perspective.transform.position.z, 3);
            Assert.Equal(5.0f - 0.79375f, ortho.orthographicSize, 3);

            // A 500 pixel spread would zoom far past the first step; the camera stops at z = -9
            // and the orthographic size at 2, the bounds.
            Input.touches[1] = new Touch { fingerId = 1, position = new Vector2(900.0f, 900.0f) };
            TestScene.Frames(1);
            Assert.Equal(-9.0f, perspective.transform.position.z, 3);
            Assert.Equal(2.0f, ortho.orthographicSize, 3);

            // Clearing the touches and marking the mouse present hands zoom control to the scroll
            // wheel.
            Input.touches.Clear();
            Input.mousePresent = true;
            Input.SetAxis("Mouse ScrollWheel", -2.0f);
            TestScene.Frames(1);
            // A wheel step of -2 scaled by 5: ten pixels back.
            Assert.Equal(-9.0f - 1.5875f, perspective.transform.position.z, 3);
            Assert.Equal(2.0f + 1.5875f, ortho.orthographicSize, 3);
        }
    }
}
