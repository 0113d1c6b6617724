/*
 * Passes an animation-completion call from a child object to its referenced bat view, which then
 * hides itself.
 */
using UnityEngine;

namespace Goth
{
    public sealed class HotelBatSubView : MonoBehaviour
    {
        [SerializeField]
        private HotelBatView m_baseView;

        private void Awake()
        {
        }

        public void TriggerAnimationComplete()
        {
            m_baseView.TriggerAnimationComplete();
        }
    }
}
