using System;
using System.Collections.Generic;

namespace CoreFramework {
    /// <summary>
    /// Describes a state machine: which action moves from which state to which. Subclasses nest
    /// their Action and State enums and add the transitions in their constructor.
    /// </summary>
    public abstract class FSMDescriptor {
        Dictionary<KeyValuePair<Enum, Enum>, Enum> m_transitions = new Dictionary<KeyValuePair<Enum, Enum>, Enum>();

        protected void AddTransitionInfo<TAction, TState>(TAction action, TState from, TState to) where TAction : Enum where TState : Enum {
            m_transitions.Add(new KeyValuePair<Enum, Enum>(action, from), to);
        }

        /// <summary>
        /// The state the action leads to from the given state, or null when it does not apply.
        /// </summary>
        public Enum GetTargetState(Enum action, Enum from) {
            Enum to;
            m_transitions.TryGetValue(new KeyValuePair<Enum, Enum>(action, from), out to);
            return to;
        }
    }
}
