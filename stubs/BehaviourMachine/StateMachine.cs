// Stand-in for BehaviourMachine's ParentBehaviour and StateMachine: the machine that owns states
// (StateBehaviours whose parent it is) and keeps one of them enabled. When it first becomes enabled
// (or at its Start, if it had no states then) it enables its start state and disables the others;
// when it is disabled (as a state of an outer machine) its states are disabled too, and it starts
// over the next time it is enabled.
using System;
using System.Linq;
using UnityEngine;

namespace BehaviourMachine
{
    public class ParentBehaviour : StateBehaviour
    {
        [NonSerialized] bool m_StartOnEnable = true;

        /// <summary>The states this machine owns, inactive ones too.</summary>
        public StateBehaviour[] states
        {
            get { return GetComponentsInChildren<StateBehaviour>(true).Where(s => s != this && s.parent == this).ToArray(); }
        }

        /// <summary>The state enabled when the machine starts: the first state.</summary>
        public StateBehaviour startState
        {
            get { return states.FirstOrDefault(); }
        }

        /// <summary>The state now enabled, or null.</summary>
        public StateBehaviour enabledState
        {
            get { return states.FirstOrDefault(s => s.enabled); }
        }

        /// <summary>Makes the given state the current one: every other state is disabled, then it is enabled.</summary>
        public void EnableState(StateBehaviour state)
        {
            foreach (var s in states)
                if (s != state && s.enabled)
                    s.enabled = false;
            if (state != null)
                state.enabled = true;
        }

        /// <summary>Hands the event to the current state (which passes it up if it has no transition for it).</summary>
        public override bool SendEvent(int eventId)
        {
            var current = enabledState;
            return current != null ? current.SendEvent(eventId) : base.SendEvent(eventId);
        }

        void OnEnable()
        {
            if (m_StartOnEnable)
                StartMachine();
        }

        void Start()
        {
            // For states added after the machine itself became enabled.
            if (m_StartOnEnable)
                StartMachine();
        }

        void StartMachine()
        {
            var start = startState;
            if (start == null)
                return;
            m_StartOnEnable = false;
            EnableState(start);
        }

        void OnDisable()
        {
            // Still enabled: only its GameObject went inactive, and the states keep their flags.
            if (enabled)
                return;
            EnableState(null);
            m_StartOnEnable = true;
        }
    }

    /// <summary>A finite state machine component.</summary>
    public class StateMachine : ParentBehaviour
    {
    }
}
