using System;

using UnityEngine;

namespace CoreFramework {
    /// <summary>
    /// Raises OnPinchZoom with the change in pixels of the distance between two touches, positive
    /// when they move apart.
    /// </summary>
    public class PinchableComponent : MonoBehaviour {
        public event Action<float> OnPinchZoom;

        float m_previousDistance = -1.0f;

        void Update() {
            if (Input.touchCount != 2) {
                m_previousDistance = -1.0f;
                return;
            }

            float distance = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
            if (m_previousDistance >= 0.0f && distance != m_previousDistance && OnPinchZoom != null) {
                OnPinchZoom(distance - m_previousDistance);
            }
            m_previousDistance = distance;
        }
    }
}
