// Stand-in for the trigger and collision messages of Unity's physics: each Engine.FixedStep the
// bounds of enabled colliders on live objects are tested for overlap. A pair counts when at least
// one side has a Rigidbody (in its parent chain); it raises OnTriggerEnter/Stay/Exit(Collider)
// when either side is a trigger, else OnCollisionEnter/Exit(Collision), which as in Unity needs a
// Rigidbody that is not kinematic. Messages go to the collider's object and to its Rigidbody's
// object. A pair that stops overlapping, or whose collider is disabled, destroyed or deactivated,
// gets its Exit (sent to the side still live).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collision
    {
        public Collider collider { get; internal set; }

        public Rigidbody rigidbody
        {
            get { return collider == null ? null : collider.attachedRigidbody; }
        }

        public GameObject gameObject
        {
            get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; }
        }
    }

    public enum Space
    {
        World,
        Self
    }

    internal static class PhysicsMessages
    {
        class Contact
        {
            public Collider a;
            public Collider b;
            public bool trigger;
        }

        static Dictionary<Tuple<int, int, bool>, Contact> s_Contacts = new Dictionary<Tuple<int, int, bool>, Contact>();

        /// <summary>Subscribed by Collider's static constructor, so it runs once colliders exist.</summary>
        internal static void Step()
        {
            var colliders = Engine.FindObjects(typeof(Collider), false).Cast<Collider>().Where(c => c.enabled).ToList();
            var bodies = colliders.Select(c => c.attachedRigidbody).ToList();
            var bounds = colliders.Select(c => c.bounds).ToList();
            var current = new Dictionary<Tuple<int, int, bool>, Contact>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if (bodies[i] == null && bodies[j] == null || bodies[i] == bodies[j] || !bounds[i].Intersects(bounds[j]))
                        continue;
                    bool trigger = colliders[i].isTrigger || colliders[j].isTrigger;
                    // Collisions need a body that physics moves; triggers any body.
                    if (!trigger && (bodies[i] == null || bodies[i].isKinematic) && (bodies[j] == null || bodies[j].isKinematic))
                        continue;
                    var key = Tuple.Create(colliders[i].GetInstanceID(), colliders[j].GetInstanceID(), trigger);
                    current[key] = new Contact { a = colliders[i], b = colliders[j], trigger = trigger };
                }

            var previous = s_Contacts;
            s_Contacts = current;
            foreach (var p in previous)
                if (!current.ContainsKey(p.Key))
                    Raise(p.Value, p.Value.trigger ? "OnTriggerExit" : "OnCollisionExit");
            foreach (var p in current)
            {
                if (!previous.ContainsKey(p.Key))
                    Raise(p.Value, p.Value.trigger ? "OnTriggerEnter" : "OnCollisionEnter");
                else if (p.Value.trigger)
                    Raise(p.Value, "OnTriggerStay");
            }
        }

        static void Raise(Contact c, string message)
        {
            Send(c.a, c.b, c.trigger, message);
            Send(c.b, c.a, c.trigger, message);
        }

        /// <summary>Sends to the components of self's object and of its Rigidbody's object, if live.</summary>
        static void Send(Collider self, Collider other, bool trigger, string message)
        {
            if (self.m_Destroyed || !self.gameObject.IsLive)
                return;
            object arg = other;
            var mine = self.attachedRigidbody;
            if (!trigger)
                arg = new Collision { collider = other };
            var targets = new List<GameObject> { self.gameObject };
            if (mine != null && mine.gameObject != self.gameObject)
                targets.Add(mine.gameObject);
            foreach (var go in targets)
                foreach (var component in go.m_Components.ToArray())
                    if (!component.m_Destroyed)
                        Engine.Send(component, message, arg);
        }
    }
}
