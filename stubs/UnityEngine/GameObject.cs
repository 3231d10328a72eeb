// Stand-in for UnityEngine.GameObject: a named object holding components under a Transform, with
// active state, tag and layer, living in a scene (or in none, as an asset/prefab template).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal SceneData m_Scene;
        [NonSerialized] internal Transform m_Transform;

        /// <summary>
        /// Any string is accepted here, whereas Unity throws when a tag that is not defined in the
        /// project is assigned.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        public bool isStatic;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, Engine.s_CreatingAssets ? null : SceneManager.s_Active)
        {
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components)
                AddComponent(t);
        }

        internal GameObject(string name, SceneData scene)
        {
            this.name = name;
            m_Scene = scene;
            Engine.s_GameObjects.Add(this);
            var t = new Transform();
            t.m_GameObject = this;
            m_Transform = t;
            m_Components.Add(t);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public Scene scene
        {
            get { return new Scene(m_Scene); }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf || m_Destroyed)
                    return false;
                var p = m_Transform.m_Parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        /// <summary>True while the object takes part in the frame loop: active and in a loaded scene.</summary>
        internal bool IsLive
        {
            get { return m_Scene != null && m_Scene.loaded && activeInHierarchy; }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
                return;
            bool wasLive = IsLive;
            m_ActiveSelf = value;
            bool isLive = IsLive;
            if (!wasLive && isLive)
                Engine.Activate(this);
            else if (wasLive && !isLive)
                Engine.Deactivate(this);
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Cloner.InitSerializedFields(c, 0);
            AttachComponent(c);
            // Only m_Type0 and m_Type1 are read, whereas Unity's RequireComponent can also name a
            // third type, which this stub never adds.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1 })
                    if (rt != null && GetComponent(rt) == null && !rt.IsAbstract)
                        AddComponent(rt);
            Engine.ComponentAdded(c);
            return c;
        }

        internal void AttachComponent(Component c)
        {
            c.m_GameObject = this;
            if (c is Transform t)
            {
                m_Components.Remove(m_Transform);
                m_Components.Insert(0, t);
                foreach (var child in m_Transform.m_Children.ToArray())
                    child.m_Parent = t;
                t.m_Children.AddRange(m_Transform.m_Children);
                t.m_Parent = m_Transform.m_Parent;
                if (t.m_Parent != null)
                    t.m_Parent.m_Children[t.m_Parent.m_Children.IndexOf(m_Transform)] = t;
                t.m_LocalPosition = m_Transform.m_LocalPosition;
                t.m_LocalRotation = m_Transform.m_LocalRotation;
                t.m_LocalScale = m_Transform.m_LocalScale;
                m_Transform = t;
            }
            else
            {
                m_Components.Add(c);
            }
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            return GetComponents(typeof(T)).Cast<T>().ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var result = new List<Component>();
            CollectChildren(this, type, includeInactive, result);
            return result.ToArray();
        }

        static void CollectChildren(GameObject go, Type type, bool includeInactive, List<Component> result)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            result.AddRange(go.GetComponents(type));
            foreach (var child in go.m_Transform.m_Children.ToArray())
                CollectChildren(child.gameObject, type, includeInactive, result);
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        public Component GetComponentInParent(Type type)
        {
            var t = m_Transform;
            while (t != null && !t.gameObject.activeInHierarchy)
                t = t.m_Parent;
            for (; t != null; t = t.m_Parent)
            {
                var c = t.gameObject.GetComponent(type);
                if (c != null)
                    return c;
            }
            return null;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            // This sends to every component even while the object is inactive, whereas Unity sends
            // no messages to inactive objects.
            foreach (var c in m_Components.ToArray())
                received |= Engine.Send(c, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                var root = Engine.LiveObjects().FirstOrDefault(g => g.transform.parent == null && g.name == parts[0]);
                var t = root == null ? null : root.transform.Find(parts[1]);
                return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
            }
            return Engine.LiveObjects().FirstOrDefault(g => g.name == name);
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined simply matches nothing and gives null in this stub, unlike
            // Unity, which throws for it.
            return Engine.LiveObjects().FirstOrDefault(g => g.tag == tag);
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}
