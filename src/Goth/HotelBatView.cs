/*
 * A pooled bat starts hidden and idle. When launched, it plays one of three animator triggers
 * chosen at random. It returns to hidden and idle once the animation reports completion through
 * the sub-view. The idle flag is what a controller checks to decide which bats it may reuse.
 */
using System.Collections.Generic;
using CoreFramework;
using UnityEngine;

namespace Goth
{
    public sealed class HotelBatView : MonoBehaviour
    {
        private const string k_keyAnimTrigger1 = "Trigger1";
        private const string k_keyAnimTrigger2 = "Trigger2";
        private const string k_keyAnimTrigger3 = "Trigger3";

        [SerializeField]
        private Animator m_animator;

        public bool m_idle { get; private set; }

        private static bool s_initialisedIDs;
        private static List<int> s_idAnimTriggers = null;

        private void Awake()
        {
            // The trigger hashes are shared statics: the first bat to wake computes them, and
            // every later instance reuses them.
            if (!s_initialisedIDs)
            {
                s_initialisedIDs = true;
                s_idAnimTriggers = new List<int>()
                {
                    Animator.StringToHash( k_keyAnimTrigger1 ),
                    Animator.StringToHash( k_keyAnimTrigger2 ),
                    Animator.StringToHash( k_keyAnimTrigger3 ),
                };
            }

            m_idle = true;
            gameObject.SetActive( false );
        }

        public void Trigger()
        {
            m_idle = false;
            gameObject.SetActive( true );
            // Each launch picks one of the three trigger hashes at random, so consecutive bats can
            // play different animations.
            m_animator.SetTrigger(s_idAnimTriggers.GetRandom());
        }

        public void TriggerAnimationComplete()
        {
            m_idle = true;
            gameObject.SetActive( false );
        }
    }
}
