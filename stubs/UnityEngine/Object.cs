// Stand-in for UnityEngine.Object: the base of every engine object. Destroyed objects compare
// equal to null and are false as bool; Instantiate clones, Destroy is deferred to the frame's end.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;

        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] readonly int m_InstanceId = ++s_NextId;
        [NonSerialized] string m_Name = "";

        public string name
        {
            get
            {
                var c = this as Component;
                return c != null && c.m_GameObject != null ? c.m_GameObject.name : m_Name;
            }
            set
            {
                var c = this as Component;
                if (c != null && c.m_GameObject != null)
                    c.m_GameObject.name = value;
                else
                    m_Name = value;
            }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID()
        {
            return m_InstanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && (object)o == null)
                return false;
            return this == o;
        }

        public override int GetHashCode()
        {
            return m_InstanceId;
        }

        static bool IsNull(Object o)
        {
            return (object)o == null || o.m_Destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull)
                return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
                return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Unity only keeps root GameObjects, or components on a root GameObject, and logs a
            // warning for anything else; this stub instead moves the whole root of the target's
            // hierarchy.
            if (go != null)
                SceneManagement.SceneManager.MoveToDontDestroy(go.transform.root.gameObject);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return Engine.FindObjects(type, false).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.FindObjects(typeof(T), false).Cast<T>().ToArray();
        }
    }

    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }
}
