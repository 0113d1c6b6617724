/*
 * Gives a random value from a serialized range, either cached on first request through GetValue or
 * freshly drawn on each GetNewValue call.
 */
using UnityEngine;

namespace CoreFramework {
    public sealed class RangeComponent : MonoBehaviour {
        [SerializeField]
        private RangeFloat m_range = new RangeFloat(0.0f, 1.0f);

        private float m_value;
        private bool m_generated;

        public float GetValue() {
            if (!m_generated) {
                // The first call fixes the value; every later GetValue returns the same one.
                m_value = GetNewValue();
                m_generated = true;
            }

            return m_value;
        }

        public float GetNewValue() {
            return m_range.GetRandomValueInBounds();
        }
    }
}
