// Stand-in for BehaviourMachine's StateBehaviour: a state is a MonoBehaviour under a parent machine
// (a ParentBehaviour on its own GameObject or above it). Only the machine's current state is
// enabled; its transitions map event ids to the state that comes next, and SendEvent takes one
// (disables this state, enables the destination; OnDisable/OnEnable come through Behaviour.enabled).
using System;
using System.Linq;
using UnityEngine;

namespace BehaviourMachine
{
    /// <summary>The colour a state is drawn with in the editor.</summary>
    public enum StateColor
    {
        Grey,
        Blue,
        Teal,
        Green,
        Yellow,
        Orange,
        Red,
        Purple
    }

    /// <summary>A way out of a state: on the event, go to the destination (or to no state, if null).</summary>
    [Serializable]
    public class StateTransition
    {
        public int eventID;
        public StateBehaviour destination;

        StateTransition()
        {
        }

        public StateTransition(int eventId, StateBehaviour destination)
        {
            eventID = eventId;
            this.destination = destination;
        }
    }

    public class StateBehaviour : MonoBehaviour
    {
        [SerializeField] StateColor m_Color;
        [SerializeField] ParentBehaviour m_Parent;
        [SerializeField] Blackboard m_Blackboard;
        [SerializeField] StateTransition[] m_Transitions = new StateTransition[0];

        /// <summary>The state's name: the GameObject's name.</summary>
        public string stateName
        {
            get { return name; }
        }

        /// <summary>The names of the parents and this state, joined with dots.</summary>
        public string fullStateName
        {
            get { return parent != null ? parent.fullStateName + "." + stateName : stateName; }
        }

        public StateColor color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        /// <summary>
        /// The machine this state belongs to: a ParentBehaviour on this GameObject (for a plain
        /// state), else the nearest one above it.
        /// </summary>
        public ParentBehaviour parent
        {
            get
            {
                if (m_Parent == null)
                    m_Parent = FindParent();
                return m_Parent;
            }
        }

        /// <summary>The machine this state belongs to.</summary>
        public ParentBehaviour fsm
        {
            get { return parent; }
        }

        /// <summary>The Blackboard holding the events: the nearest one on this object or above.</summary>
        public Blackboard blackboard
        {
            get
            {
                if (m_Blackboard == null)
                {
                    for (var t = transform; t != null && m_Blackboard == null; t = t.parent)
                        m_Blackboard = t.GetComponent<Blackboard>();
                    if (m_Blackboard == null && parent != null)
                        m_Blackboard = parent.blackboard;
                }
                return m_Blackboard;
            }
        }


        public StateTransition[] transitions
        {
            get { return m_Transitions; }
        }

        /// <summary>Adds a transition on the event; its destination may be set later.</summary>
        public StateTransition AddTransition(int eventId)
        {
            return AddTransition(eventId, null);
        }

        public StateTransition AddTransition(int eventId, StateBehaviour destination)
        {
            var transition = new StateTransition(eventId, destination);
            m_Transitions = m_Transitions.Concat(new[] { transition }).ToArray();
            return transition;
        }

        public bool RemoveTransition(StateTransition transition)
        {
            int count = m_Transitions.Length;
            m_Transitions = m_Transitions.Where(t => t != transition).ToArray();
            return m_Transitions.Length != count;
        }

        /// <summary>
        /// Sends an event: the first enabled state from this one up through its parents that has a
        /// transition for it takes that transition. Returns whether one was taken.
        /// </summary>
        public virtual bool SendEvent(int eventId)
        {
            for (StateBehaviour s = this; s != null; s = s.parent)
                if (s.TakeTransition(eventId))
                    return true;
            return false;
        }

        /// <summary>Editor-time check; the host may call it to build what a scene would hold.</summary>
        public virtual void OnValidate()
        {
        }

        bool TakeTransition(int eventId)
        {
            if (!enabled)
                return false;
            var transition = m_Transitions.FirstOrDefault(t => t.eventID == eventId);
            if (transition == null)
                return false;
            enabled = false;
            var destination = transition.destination;
            if (destination != null)
            {
                if (destination.parent != null)
                    destination.parent.EnableState(destination);
                else
                    destination.enabled = true;
            }
            return true;
        }

        ParentBehaviour FindParent()
        {
            if (gameObject == null)
                return null;
            // A machine looks above its own GameObject only, so two machines never own each other.
            var own = this is ParentBehaviour ? null : GetComponents<ParentBehaviour>().FirstOrDefault();
            if (own != null)
                return own;
            for (var t = transform.parent; t != null; t = t.parent)
            {
                var p = t.GetComponent<ParentBehaviour>();
                if (p != null)
                    return p;
            }
            return null;
        }
    }
}
