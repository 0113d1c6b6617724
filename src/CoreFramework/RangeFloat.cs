/*
 * A float interval whose private fields are serialized for editing, with a copy constructor, its
 * length and a uniform random pick.
 */
using System;

using UnityEngine;

namespace CoreFramework {
    [Serializable]
    public class RangeFloat {
        [SerializeField] private float m_lower;
        [SerializeField] private float m_upper;

        public float Lower { get { return m_lower; } set { m_lower = value; } }
        public float Upper { get { return m_upper; } set { m_upper = value; } }

        public RangeFloat() { }

        public RangeFloat(float lower, float upper) {
            m_lower = lower;
            m_upper = upper;
        }

        public RangeFloat(RangeFloat other) : this(other.m_lower, other.m_upper) { }

        public float Length() {
            // Negative when the bounds are swapped: lower 5 and upper 2 give -3.
            return m_upper - m_lower;
        }

        public float GetRandomValueInBounds() {
            return UnityEngine.Random.Range(m_lower, m_upper);
        }
    }
}
