/*
 * Shows up to three stars on the success screen. Refresh works out from the level's objectives
 * whether stars 2 and 3 are earned, picks score, time or heads icons for them, and resets every
 * star to hidden. Trigger then plays a DOTween sequence that reveals star 1 and each earned star
 * in turn, with sound, before running its callback. NumStars reports the same count once Refresh
 * has run.
 */
namespace Goth
{
    using System;
    using System.Collections.Generic;
    using CoreFramework;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;

    public sealed class SuccessUIStarsView : MonoBehaviour
    {
        /// <summary>
        /// Gap in seconds between star reveals, and before the callback.
        /// </summary>
        private const float k_delayStarsAnimate = 0.75f;

        [SerializeField] private List<GameObject> m_starsActive;
        [SerializeField] private List<Image>  m_imagesStarActive;

        [SerializeField] private List<GameObject> m_starsInactive;

        [SerializeField] private List<GameObject> m_starIconContainers;
        [SerializeField] private List<Animator> m_animators;

        [SerializeField] private List<GameObject> m_objectsIconStar2Time;
        [SerializeField] private List<GameObject> m_objectsIconStar2Score;

        [SerializeField] private List<GameObject> m_objectsIconStar3Time;
        [SerializeField] private List<GameObject> m_objectsIconStar3Heads;

        /// <summary>
        /// The running reveal sequence. It is stopped before a new one starts and when the object
        /// is destroyed.
        /// </summary>
        private Sequence m_sequence;

        // Render State
        private bool m_star2Complete = false;
        private bool m_star3Complete = false;
        /// <summary>
        /// Static, and the hash of "TriggerPlay" is the same for every instance, so each Awake
        /// writes the same value.
        /// </summary>
        private static int m_animationKeyTrigger;

        private GothAudioService m_audioServiceInstance;
        /// <summary>
        /// Looks up the audio service on first use and keeps it.
        /// </summary>
        private GothAudioService m_audioService
        {
            get
            {
                if (m_audioServiceInstance == null)
                {
                    m_audioServiceInstance = GlobalDirector.Service<AudioService>() as GothAudioService;
                }

                return m_audioServiceInstance;
            }
        }

        /// <summary>
        /// The stars that Trigger shows: the first, then the second and third when complete.
        /// </summary>
        public int NumStars
        {
            // Example: with star 2 incomplete and star 3 complete, the count is 1 + 0 + 1 = 2.
            get { return 1 + (m_star2Complete ? 1 : 0) + (m_star3Complete ? 1 : 0); }
        }

        private void Awake()
        {
            m_animationKeyTrigger = Animator.StringToHash("TriggerPlay");
        }

        private void OnDestroy()
        {
            TweenUtils.Stop(m_sequence, false);
        }

        /// <summary>
        /// If several objectives share a type, the last one of that type in the list is used.
        /// </summary>
        public void Refresh(List<ISubObjective> objectives)
        {
            SubObjectiveScore star2score = null;
            SubObjectiveCollect star3collect = null;
            SubObjectiveTime star2time = null;

            foreach (ISubObjective subObjective in objectives)
            {
                if (subObjective is SubObjectiveScore)
                {
                    star2score = subObjective as SubObjectiveScore;
                }
                else if (subObjective is SubObjectiveCollect)
                {
                    star3collect = subObjective as SubObjectiveCollect;
                }
                else if (subObjective is SubObjectiveTime)
                {
                    star2time = subObjective as SubObjectiveTime;
                }
            }

            // Star 2 follows the score objective when there is one, and the time objective
            // otherwise.
            if (star2score == null)
            {
                m_star2Complete = star2time.IsCompleted();
            }
            else
            {
                m_star2Complete = star2score.IsCompleted();
            }

            // Without a collect objective, star 3 uses the time objective; a level with neither
            // leaves it out.
            if (star3collect == null)
            {
                m_star3Complete = star2time != null && star2time.IsCompleted();
            }
            else
            {
                m_star3Complete = star3collect.IsCompleted();
            }

            const int k_maxStars = 3;

            // Each icon list is indexed 0 to 2, so each needs at least three entries. Star 2 shows
            // score icons when a score objective exists and time icons otherwise; star 3 shows
            // heads icons when a collect objective exists and time icons otherwise.
            for (int i = 0; i < k_maxStars; ++i)
            {
                m_objectsIconStar2Score[i].SetActive(star2score != null);
				m_objectsIconStar2Time[i].SetActive(star2score == null);

				m_objectsIconStar3Time[i].SetActive(star3collect == null);
				m_objectsIconStar3Heads[i].SetActive(star3collect != null);
				
				
            }

            foreach (var obj in m_starIconContainers)
            {
                obj.SetActive(false);
            }

             // Star images start fully transparent, and the icon containers and active stars are
             // turned off.
             foreach (var image in m_imagesStarActive)
            {
                Color color = image.color;
                color.a = 0.0f;
                image.color = color;
            }

            foreach (var obj in m_starsActive)
            {
                obj.SetActive(false);
            }
        }

        /// <summary>
        /// Timing with stars 2 and 3 both earned: star 1 at 0 s, star 2 at 0.75 s, star 3 at 1.5 s,
        /// and the callback at 2.25 s. With only star 1, the callback comes at 0.75 s. A new call
        /// stops the previous sequence first.
        /// </summary>
        public void Trigger(Action callback)
        {
            TweenUtils.Stop(m_sequence, false);
            m_sequence = DOTween.Sequence();

            m_sequence.AppendCallback(() =>
            {
                m_animators[0].SetTrigger(m_animationKeyTrigger);
                m_starIconContainers[0].SetActive(true);
                m_audioService.Play2DSound("CeremonyStar1");
            });

            if (m_star2Complete)
            {
                m_sequence.AppendInterval(k_delayStarsAnimate);

                m_sequence.AppendCallback(() =>
                {
                    m_animators[1].SetTrigger(m_animationKeyTrigger);
                    m_starIconContainers[1].SetActive(true);
                    m_audioService.Play2DSound("CeremonyStar2");
                });
            }

            if (m_star3Complete)
            {
                m_sequence.AppendInterval(k_delayStarsAnimate);

                m_sequence.AppendCallback(() =>
                {
                    m_animators[2].SetTrigger(m_animationKeyTrigger);
                    m_starIconContainers[2].SetActive(true);
                    // When star 2 was skipped, star 3 plays the second star sound, so the sound
                    // cues follow the number of stars shown.
                    m_audioService.Play2DSound(m_star2Complete ? "CeremonyStar3" : "CeremonyStar2");
                });
            }

            m_sequence.AppendInterval(k_delayStarsAnimate);
            m_sequence.AppendCallback(() =>
            {
                callback();
            });

            m_sequence.Play();

            // These objects are activated at once rather than on the sequence's timing. Their
            // images keep the zero alpha set in Refresh until something else changes it.
            foreach (var star in m_starsActive)
            {
                star.SetActive(true);
            }
        }
    }
}
