// Stand-in for BehaviourMachine's blackboards: a Blackboard component holds a machine's events
// (FsmEvent: name and id); GlobalBlackboard holds the event every state may use, FINISHED.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BehaviourMachine
{
    [Serializable]
    public class FsmEvent
    {
        public int id;
        public string name;

        FsmEvent()
        {
        }

        public FsmEvent(int id, string name)
        {
            this.id = id;
            this.name = name;
        }
    }

    public static class GlobalBlackboard
    {
        /// <summary>The event a state sends when it is done.</summary>
        public const int FINISHED = 1;

        /// <summary>The ids a Blackboard gives its own events start above the global ones.</summary>
        internal const int FirstLocalId = 100;
    }

    public class Blackboard : MonoBehaviour
    {
        [SerializeField] List<FsmEvent> m_Events = new List<FsmEvent>();

        /// <summary>This blackboard's own events.</summary>
        public FsmEvent[] fsmEvents
        {
            get { return m_Events.ToArray(); }
        }

        /// <summary>Adds an event with a new id, or returns the one of that name already here.</summary>
        public FsmEvent AddFsmEvent(string eventName)
        {
            var e = m_Events.FirstOrDefault(ev => ev.name == eventName);
            if (e != null)
                return e;
            int id = Math.Max(GlobalBlackboard.FirstLocalId - 1, m_Events.Select(ev => ev.id).DefaultIfEmpty(0).Max()) + 1;
            e = new FsmEvent(id, eventName);
            m_Events.Add(e);
            return e;
        }
    }

}
