/*
 * Adds a one-second rotation by m_degreesPerSecond to the looping sequence built by
 * SequenceComponent.
 */
using DG.Tweening;

using UnityEngine;

namespace CoreFramework {
    public class RotatingComponent : SequenceComponent {
        [Header("Rotating Component properties")]
        [SerializeField]
        Vector3 m_degreesPerSecond = new Vector3(0.0f, 0.0f, 360.0f);

        protected override void InitialiseTweeners() {
            // The blendable relative rotation can combine with other tweens on the same transform,
            // and FastBeyond360 keeps full turns instead of taking the shortest path.
            var tweener = transform.DOBlendableLocalRotateBy(m_degreesPerSecond, 1.0f, RotateMode.FastBeyond360)
                .SetEase(m_ease);

            m_tweeners.Add(tweener);
        }
    }
}
