namespace Goth
{
    using UnityEngine;

    // This script receives play a role for calling functions from the associated animations
    // As the script must be on a gameobject with an animation component.
    public sealed class SuccessAnimationCallbacks : MonoBehaviour 
    {
        /// <summary>
        /// Relays animation events to the success view, since animation events can only call
        /// methods on the animated object.
        /// </summary>
        [SerializeField] private SuccessUIView m_view;

        private void Awake()
        {
        }

        public void TriggerPanelLand()
        {
            m_view.TriggerPanelLand();
        }

        public void TriggerStarsLand()
        {
            m_view.TriggerStarsLand();
        }

        public void TriggerHighScoreBadgeLand()
        {
            m_view.TriggerHighScoreBadgeLand();
        }

        public void TriggerScoreIconLand()
        {
            m_view.TriggerScoreIconLand();
        }

        public void TriggerTimeLand()
        {
            m_view.TriggerTimeLand();
        }

        public void TriggerHeadsIconLand()
        {
            m_view.TriggerHeadsIconLand();
        }

        public void TriggerWolfpupIconLand()
        {
            m_view.TriggerWolfpupIconLand();
        }

        //---------------------------------#
        // AMENDS TO ORDER OF EVENTS BEGIN #
        //---------------------------------#

        public void TriggerShowScore()
        {
            m_view.TriggerShowScore();
        }

        public void TriggerAnimateStars()
        {
            m_view.TriggerAnimateStars();
        }

        public void TriggerAnimateNavigationButtons()
        {
            m_view.TriggerAnimateButtons();
        }

        //---------------------------------#
        // AMENDS TO ORDER OF EVENTS END   #
        //---------------------------------#
    }
}
