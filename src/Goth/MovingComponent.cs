/*
 * Adds a tween moving this object by m_distance in local space over m_duration to the looping
 * sequence from SequenceComponent.
 */
using DG.Tweening;
using CoreFramework;
using UnityEngine;

namespace Goth {
    public sealed class MovingComponent : SequenceComponent {
        [Header("Moving Component properties")]
        [SerializeField]
        private Vector3 m_distance = Vector3.right;

        [SerializeField]
        private float m_duration = 1.0f;

        protected override void InitialiseTweeners() {
            // The blendable relative move can combine with other tweens moving the same transform.
            var tweener = transform.DOBlendableLocalMoveBy(m_distance, m_duration)
                .SetEase(m_ease);

            m_tweeners.Add(tweener);
        }
    }
}
