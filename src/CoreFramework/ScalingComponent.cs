/*
 * Adds a tween scaling this object to a target scale over m_loopTime to the looping sequence built
 * by SequenceComponent, with the target either absolute or relative to the starting scale.
 */
using DG.Tweening;

using UnityEngine;

namespace CoreFramework {
    public class ScalingComponent : SequenceComponent {
        [SerializeField]
        bool m_proportional;

        [Header("Scaling Component properties")]
        [SerializeField]
        private float m_loopTime = 1.0f;

        [SerializeField]
        private Vector3 m_targetScale = new Vector3(2.0f, 2.0f, 2.0f);

        Vector3 m_initialScale = Vector3.one;
        Vector3 m_sequenceScale = Vector3.one;

        protected override void InitialiseInternal() {
            // Captured once from Start, before any tween runs, so rebuilding the sequence on later
            // Play calls keeps the same base.
            m_initialScale = transform.localScale;
        }

        protected override void InitialiseTweeners() {
            if (m_proportional) {
                // Proportional multiplies per axis: an initial (1, 2, 1) and a target (2, 2, 2)
                // give (2, 4, 2).
                m_sequenceScale = Vector3.Scale(m_initialScale, m_targetScale);
            } else {
                m_sequenceScale = m_targetScale;
            }

            var tweener = transform.DOScale(m_sequenceScale, m_loopTime)
                .SetEase(m_ease);

            m_tweeners.Add(tweener);
        }
    }
}
