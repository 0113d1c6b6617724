/*
 * Drives the builder characters' Spine skeleton between a looping lobby idle pose and a looping
 * building pose at a given spot, adjusting position, scale and particles for each. The animations
 * are looked up once in Awake. Initialise stores the idle position and subscribes to skeleton
 * events, which Dispose must undo. Any skeleton event that carries a string is played as a 2D
 * sound through the audio service.
 */
using System.Collections.Generic;
using CoreFramework;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Goth
{
    public sealed class HotelBuildersView : MonoBehaviour
    {
        public const float k_sideDecorOffset = 2.1f;

        private const string k_keyAnimationIdle = "Lobby_Idle";
        private const string k_keyAnimationBuilding = "Build_Timer";

        [SerializeField]
        private SkeletonAnimation m_skeletonAnimation;

        [SerializeField]
        private ParticleSystem m_particleReveal;

        [SerializeField]
        private List<ParticleSystem> m_particleIdle = new List<ParticleSystem>();

        private Spine.Animation m_animationIdle;
        private Spine.Animation m_animationBuilding;

        private Vector3 m_idlePosition;

        private readonly Vector3 k_scaleIdle = new Vector3(1.2f, 1.2f, 1.0f);
        private readonly Vector3 k_scaleBuilding = Vector3.one;
        private GothAudioService m_audioServiceInstance;
        /// <summary>
        /// Resolves the audio service on first use and caches it, so the lookup waits until an
        /// event actually needs a sound.
        /// </summary>
        private GothAudioService m_audioService{
            get{
                if(m_audioServiceInstance == null){
                    m_audioServiceInstance = GlobalDirector.Service<AudioService>() as GothAudioService;
                }
                
                return m_audioServiceInstance;
            }
        }

        private void Awake()
        {
            m_animationIdle = m_skeletonAnimation.skeletonDataAsset.GetSkeletonData(false).FindAnimation(k_keyAnimationIdle);
            m_animationBuilding = m_skeletonAnimation.skeletonDataAsset.GetSkeletonData(false).FindAnimation(k_keyAnimationBuilding);
        }

        public void Initialise(Vector3 idlePosition)
        {
            m_idlePosition = idlePosition;
            m_skeletonAnimation.state.Event += OnEvent;
        }

        public void Dispose()
        {
            m_skeletonAnimation.state.Event -= OnEvent;
        }

        public void TriggerIdle()
        {
            m_skeletonAnimation.state.SetAnimation(0, m_animationIdle, true);
            transform.localPosition = m_idlePosition;
            transform.localScale = k_scaleIdle;
        }

        public void TriggerBuilding(Vector3 targetPosition, bool initialising)
        {
            m_skeletonAnimation.state.SetAnimation(0, m_animationBuilding, true);
            transform.localPosition = targetPosition;
            transform.localScale = k_scaleBuilding;

            // The reveal burst is skipped while initialising, so restoring an already-started
            // build shows no reveal effect.
            if (!initialising)
            {
                m_particleReveal.Play();
            }

            foreach (var particles in m_particleIdle)
            {
                // Each idle particle system is advanced by its full duration before playing, so it
                // appears already in its steady state rather than starting empty.
                particles.Simulate(particles.main.duration);
                particles.Play();
            }
        }

        private void OnEvent(TrackEntry entry, Spine.Event e)
        {
            // Events with no string attached are ignored; otherwise the string itself is used as
            // the sound key.
            if(!string.IsNullOrEmpty(e.Data.String))
            {
                m_audioService.Play2DSound(e.Data.String, 0);
            }
        }
    }
}
