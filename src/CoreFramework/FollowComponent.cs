/*
 * Keeps this object at a fixed offset from a target each frame. The offset is either the override
 * value or the separation captured when a target is assigned, in Awake or SetTarget.
 */
using UnityEngine;

namespace CoreFramework {
    public class FollowComponent : MonoBehaviour {
        [SerializeField]
        Transform m_target;

        [SerializeField]
        bool m_useOverrideOffset;

        [SerializeField]
        Vector3 m_overrideOffset = Vector3.zero;

        bool m_active;

        Transform m_transform;

        [SerializeField]
        bool m_startActive = true;

        /// <summary>
        /// Recalculated only when a target is set; Update overwrites this object's position every
        /// frame, so other moves of it are not kept.
        /// </summary>
        Vector3 m_offset = Vector3.zero;

        protected virtual void Awake() {
            m_transform = transform;

            // Without a target the component stays inactive, logging an error if it was meant to
            // start active.
            if (m_target != null) {
                RecalculateOffset();
                m_active = m_startActive;
            } else if (m_startActive) {
                Debug.LogError("Target to follow is null but start active is set to true");
            }
        }

        protected virtual void Update() {
            if (m_active) {
                m_transform.position = m_target.position + m_offset;
            }
        }

        public void SetActive(bool active) {
            m_active = active;
        }

        public void SetTarget(Transform target) {
            if (target == null) {
                // A null target only deactivates; the previous target and offset are kept.
                m_active = false;
            } else {
                m_target = target;
                RecalculateOffset();
            }
        }

        void RecalculateOffset() {
            if (m_useOverrideOffset) {
                m_offset = m_overrideOffset;
            } else {
                m_offset = m_transform.position - m_target.position;
            }
        }
    }
}
