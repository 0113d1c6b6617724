using System;
using UnityEngine;

namespace CoreFramework {
    /// <summary>
    /// Named states of an object: setting a state shows the objects listed for it and hides those
    /// of every other state.
    /// </summary>
    public class StateComponent : MonoBehaviour {
        [Serializable]
        public class State {
            public string m_name;
            public GameObject[] m_objects;
        }

        [SerializeField] private State[] m_states;

        private string m_currentState;

        public void SetState(string stateName) {
            State target = Array.Find(m_states, state => state.m_name == stateName);
            foreach (State state in m_states) {
                if (state != target) {
                    SetObjectsActive(state, false);
                }
            }
            SetObjectsActive(target, true);
            m_currentState = stateName;
        }

        /// <summary>
        /// Null until a state is set.
        /// </summary>
        public string GetCurrentState() {
            return m_currentState;
        }

        private static void SetObjectsActive(State state, bool active) {
            foreach (GameObject stateObject in state.m_objects) {
                stateObject.SetActive(active);
            }
        }
    }
}
