/*
 * Moves a camera along one direction in response to pinch gestures from the attached
 * PinchableComponent and, when a mouse is present, the scroll wheel. Each input is converted from
 * pixels to centimetres, scaled, and clamped so the accumulated movement stays within the bounds.
 */
using UnityEngine;

namespace CoreFramework {
    [RequireComponent(typeof(PinchableComponent))]
    public class CameraZoomComponent : MonoBehaviour {
        [SerializeField, Tooltip("Uses the current main camera if null")]
        UnityEngine.Camera m_camera;

        [SerializeField]
        Vector3 m_moveDirection = Vector3.forward;

        [SerializeField]
        RangeFloat m_movementBounds = new RangeFloat(-1.0f, 1.0f);

        [SerializeField]
        float m_movementScalar = 10.0f;

		[SerializeField]
		float m_scrollWheelScalar = 5.0f;

        /// <summary>
        /// Movement accumulated along m_moveDirection, in world units, kept inside
        /// m_movementBounds.
        /// </summary>
        float m_movementTotal;
        Transform m_cameraTransform;

        PinchableComponent m_pinchable;

		const string k_mouseWheelAxis = "Mouse ScrollWheel";

        void Awake() {
            m_moveDirection.Normalize();

            m_pinchable = GetComponent<PinchableComponent>();
            m_pinchable.OnPinchZoom += OnPinchZoom;
        }

        void Start() {
            if (m_camera == null) {
                m_camera = UnityEngine.Camera.main;
            }
            // Falls back to the main camera at Start, so Camera.main must exist then if none is
            // assigned.
            m_cameraTransform = m_camera.transform;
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
					// A scroll step goes through the same path as a pinch, scaled by
					// m_scrollWheelScalar.
					OnPinchZoom(scroll * m_scrollWheelScalar);
				}
			}
		}

        void OnPinchZoom(float pixelDistance) {
            // Make sure the cap works from rescaling
            float movement = m_movementScalar * ScreenUtils.PixelsToCentimetres(pixelDistance);
            // Clamping the new total and subtracting the old one gives the allowed step; with
            // bounds -1 to 1, a total of 0.9 and a step of 0.5, only 0.1 is applied.
            movement = Mathf.Clamp(m_movementTotal + movement, m_movementBounds.Lower, m_movementBounds.Upper) - m_movementTotal;
            m_movementTotal += movement;
            m_cameraTransform.position = m_cameraTransform.position + (m_moveDirection * movement);
        }
    }
}
