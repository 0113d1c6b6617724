namespace Goth
{
    using UnityEngine;

    // This script receives play a role for calling functions from the associated animations
    // As the script must be on a gameobject with an animation component.
    public sealed class SuccessAnimationStarCallbacks : MonoBehaviour 
    {
        [SerializeField] private ParticleSystem m_particleBurst;
        private void Awake()
        {
        }

        /// <summary>
        /// Called from a star animation event.
        /// </summary>
        public void TriggerStarBurstParticle()
        {
            m_particleBurst.Play();
        }
    }
}
