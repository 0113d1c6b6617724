/*
 * Holds one current state, which stays null until Start. ExecuteAction asks the descriptor for the
 * target state, runs the old state's exit callback, then enters the target and runs its start
 * callback. UpdateFSM runs the current state's update callback each time it is called. A state
 * with no binding is entered silently.
 */
using System;
using System.Collections.Generic;

namespace CoreFramework {
    /// <summary>
    /// A state machine over a descriptor's states, with start, update and exit callbacks for each.
    /// </summary>
    public sealed class FSM<TDescriptor> where TDescriptor : FSMDescriptor, new() {
        sealed class StateBinding {
            public Action m_onStart;
            public Action m_onUpdate;
            public Action m_onExit;
        }

        TDescriptor m_descriptor = new TDescriptor();
        /// <summary>
        /// Keys are boxed enums, and Enum equality compares both type and value, so two enum types
        /// with the same number are different keys.
        /// </summary>
        Dictionary<Enum, StateBinding> m_bindings = new Dictionary<Enum, StateBinding>();
        Enum m_currentState;

        public bool HasStarted() {
            return m_currentState != null;
        }

        public void AddStateBinding(Enum state, Action onStart, Action onUpdate, Action onExit = null) {
            // Binding a state again replaces its earlier callbacks.
            m_bindings[state] = new StateBinding { m_onStart = onStart, m_onUpdate = onUpdate, m_onExit = onExit };
        }

        public void Start(Enum state) {
            // Calling Start again on a running machine runs no exit callback for the state it
            // leaves.
            EnterState(state);
        }

        /// <summary>
        /// An action with no transition from the current state is ignored. The new state is set
        /// before its start callback runs, so the callback may execute further actions.
        /// </summary>
        public void ExecuteAction(Enum action) {
            if (m_currentState == null) {
                return;
            }

            // With DirectorFSM, for example, Ready from AddServices gives Initialised, while Ready
            // from Initialised gives null and is ignored.
            Enum target = m_descriptor.GetTargetState(action, m_currentState);
            if (target == null) {
                return;
            }

            StateBinding binding = GetBinding(m_currentState);
            if (binding != null && binding.m_onExit != null) {
                // The exit callback runs before the state changes, so IsInState still reports the
                // old state inside it.
                binding.m_onExit();
            }
            EnterState(target);
        }

        public void UpdateFSM() {
            if (m_currentState == null) {
                return;
            }

            StateBinding binding = GetBinding(m_currentState);
            if (binding != null && binding.m_onUpdate != null) {
                binding.m_onUpdate();
            }
        }

        public bool IsInState(Enum state) {
            return m_currentState != null && m_currentState.Equals(state);
        }

        public string GetCurrentStateName() {
            return m_currentState == null ? string.Empty : m_currentState.ToString();
        }

        void EnterState(Enum state) {
            m_currentState = state;
            StateBinding binding = GetBinding(state);
            if (binding != null && binding.m_onStart != null) {
                binding.m_onStart();
            }
        }

        StateBinding GetBinding(Enum state) {
            StateBinding binding;
            m_bindings.TryGetValue(state, out binding);
            return binding;
        }
    }
}
