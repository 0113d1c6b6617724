/*
 * Zooms an orthographic camera by changing its size in response to pinch gestures from the
 * attached PinchableComponent and the mouse scroll wheel, keeping the size within m_sizeBounds.
 */
using UnityEngine;

namespace CoreFramework {
    [RequireComponent(typeof(PinchableComponent))]
    public class OrthoCameraZoomComponent : MonoBehaviour {
        [SerializeField, Tooltip("Uses the current main camera if null")]
        UnityEngine.Camera m_camera;

        [SerializeField]
        RangeFloat m_sizeBounds = new RangeFloat(2.0f, 20.0f);

        [SerializeField]
        float m_zoomScalar = 10.0f;

		[SerializeField]
		float m_scrollWheelScalar = 5.0f;

        /// <summary>
        /// Size tracked here from Start onward; each zoom writes it to the camera, replacing any
        /// size set elsewhere meanwhile.
        /// </summary>
        float m_currentSize;

        PinchableComponent m_pinchable;

        const string k_mouseWheelAxis = "Mouse ScrollWheel";

        void Awake() {
            m_pinchable = GetComponent<PinchableComponent>();
            m_pinchable.OnPinchZoom += OnPinchZoom;
        }

        void Start() {
            if (m_camera == null) {
                m_camera = UnityEngine.Camera.main;
            }
            m_currentSize = m_camera.orthographicSize;
        }

        void OnDestroy() {
            if (m_pinchable != null) {
                m_pinchable.OnPinchZoom -= OnPinchZoom;
            }
        }

        void Update() {
			if (Input.mousePresent) {
                float scroll = Input.GetAxis(k_mouseWheelAxis);
				if (scroll != 0.0f) {
					OnPinchZoom(scroll * m_scrollWheelScalar);
				}
			}
        }

        void OnPinchZoom(float pixelDistance) {
            // Make sure the cap works from rescaling
            float movement = -m_zoomScalar * ScreenUtils.PixelsToCentimetres(pixelDistance);
            // With bounds 2 to 20, a size of 3 and a step of -2, the clamp gives 2, so only -1 is
            // applied.
            movement = Mathf.Clamp(m_currentSize + movement, m_sizeBounds.Lower, m_sizeBounds.Upper) - m_currentSize;
            m_currentSize += movement;
            m_camera.orthographicSize = m_currentSize;
        }
    }
}
