/*
 * Turns this object to face a target every frame while active.
 */
using UnityEngine;

namespace CoreFramework {
    public class LookAtComponent : MonoBehaviour {
        [SerializeField]
        Transform m_target;

        [SerializeField]
        bool m_active = true;

        Transform m_transform;

        void Awake() {
            m_transform = transform;

            // Without a target the component is deactivated at start, with an error logged.
            if (m_active && m_target == null) {
                Debug.LogError("Target to look at is null but start active is set to true");
                m_active = false;
            }
        }

        void Update() {
            if (m_active) {
                m_transform.LookAt(m_target);
            }
        }

        public void SetActive(bool active) {
            m_active = active;
        }

        public void SetTarget(Transform target) {
            if (target == null) {
                // Passing null deactivates and keeps the previous target.
                m_active = false;
            } else {
                m_target = target;
            }
        }
    }
}
