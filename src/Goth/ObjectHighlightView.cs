/*
 * Sets up a secondary orthographic camera that mirrors a target camera and renders into its own
 * texture at screen size. Initialise copies size, position and clip planes from the target and
 * attaches a follow component so the camera keeps tracking it. It also exposes the camera and an
 * input-capture component to callers.
 */
using CoreFramework;

using UnityEngine;



namespace Goth
{
    public sealed class ObjectHighlightView : MonoBehaviour
    {
        [SerializeField]
        private Camera m_camera;
        [SerializeField]
        private FollowComponent m_cameraFollow;
        [SerializeField]
        private ObjectHighlightInputCapture m_inputCapture;

        public Camera HighlightCamera
        {
            get { return m_camera; }
        }

        public ObjectHighlightInputCapture InputCapture
        {
            get { return m_inputCapture; }
        }

        private void Awake()
        {
        }

        public void Initialise(Camera targetCamera)
        {
            // Both guards return before SetActive, so a null or perspective target leaves the
            // object in whatever active state it already had.
            if (targetCamera == null)
            {
                Debug.LogError("Object highlight target camera is null");
                return;
            }

            if (!targetCamera.orthographic)
            {
                Debug.LogError("Object highlight target camera is not orthographic");
                return;
            }

            SetActive(true);

            m_camera.orthographicSize = targetCamera.orthographicSize;

            // The target's world position is written as this camera's local position; the follow
            // component then keeps tracking the target from here.
            m_camera.transform.localPosition = targetCamera.transform.position;

            m_cameraFollow.SetTarget(targetCamera.transform);
            m_cameraFollow.SetActive(true);

            // Sizes the existing render texture to the current screen; this assumes a target
            // texture is already assigned.
            m_camera.targetTexture.width = Screen.width;
            m_camera.targetTexture.height = Screen.height;

            m_camera.nearClipPlane = targetCamera.nearClipPlane;
            m_camera.farClipPlane = targetCamera.farClipPlane;

            // Recomputes the aspect ratio after the resize, so it does not keep an earlier value.
            m_camera.ResetAspect();
        }

        public void SetActive(bool state)
        {
            gameObject.SetActive(state);
        }
    }
}
