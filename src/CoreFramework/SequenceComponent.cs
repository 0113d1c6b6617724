/*
 * Base for components that loop DOTween tweens. Start calls Initialise, which runs the subclass
 * setup and plays when m_startActive is set. Play stops any running sequence, optionally waits a
 * start delay, then ResetSequence builds a fresh, endlessly looping sequence from an optional
 * loop-delay interval followed by the tweeners a subclass adds in InitialiseTweeners.
 */
using System.Collections.Generic;

using DG.Tweening;

using UnityEngine;

namespace CoreFramework {
    public abstract class SequenceComponent : MonoBehaviour {
        [Header("Sequence Component properties")]
        [SerializeField]
        public bool m_startActive;

        [SerializeField]
        private RangeComponent m_loopDelay;

        [SerializeField]
        private RangeComponent m_startDelay;

        [SerializeField]
        protected Ease m_ease = Ease.Linear;

        [SerializeField]
        protected LoopType m_loopType = LoopType.Yoyo; 

        protected List<Tweener> m_tweeners = new List<Tweener>();

        private Sequence m_sequence;
        private Sequence m_delaySequence;

        private bool m_playing;

        void Start() {
            Initialise();
        }
        
        void OnDestroy() {
            TweenUtils.Stop(m_delaySequence);
            TweenUtils.Stop(m_sequence); 
        }

        public void Initialise() {
            InitialiseInternal();

            if (m_startActive) {
                Play();
            }
        }

        public void Play() {
            m_playing = true;

            // Stopping first keeps repeated Play calls from stacking sequences.
            TweenUtils.Stop(m_sequence);
    
            if (m_startDelay != null) {
                TweenUtils.Stop(m_delaySequence);
                
                m_delaySequence = DOTween.Sequence();
                m_delaySequence.AppendInterval(m_startDelay.GetValue());
                m_delaySequence.OnComplete(delegate() { 
                    ResetSequence();
                });
                m_delaySequence.Play();
            } else {
                ResetSequence();
            }
        }

        /// <summary>
        /// Does nothing unless playing; complete is passed only to the main sequence.
        /// </summary>
        public void Stop(bool complete = false) {
            if (m_playing) {
                m_playing = false;

                TweenUtils.Stop(m_delaySequence);
                TweenUtils.Stop(m_sequence, complete);
            }
        }

        public void TogglePlay() {
            if (m_playing) {
                Stop(false);
            } else {
                Play();
            }
        }

        public void Pause() {
            // Pauses the main sequence only; a pending start-delay sequence keeps running and
            // m_playing stays true.
            m_sequence.Pause();
        }

        protected virtual void InitialiseInternal() {
            // Can be overriden
        }

        protected virtual void InitialiseTweeners() {
            // Can be overriden
        }

        private void ResetSequence() {
            m_sequence = DOTween.Sequence();
            // -1 loops forever; with Yoyo, the interval and tweens play backward on alternate
            // loops.
            m_sequence.SetLoops(-1, m_loopType);

            if (m_loopDelay != null) {
                m_sequence.AppendInterval(m_loopDelay.GetValue());
            }

            // The list is rebuilt each time so that subclasses create fresh tweeners from their
            // current values.
            m_tweeners.Clear();
            InitialiseTweeners();
            foreach (Tweener tweener in m_tweeners) {
                tweener.Pause();
                m_sequence.Append(tweener);
            }

            m_sequence.Play();
        }
    }
}
