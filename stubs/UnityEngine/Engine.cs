// Stand-in for the Unity player loop (no such class in Unity): the lifecycle of components
// (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, called by name
// as Unity does), coroutines, deferred destroys and scene loads. The host drives it with Frame()
// and builds scenes and prefab templates through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Real seconds one frame lasts.</summary>
        public static float FrameStep = 0.02f;

        /// <summary>Called after each FixedUpdate (physics messages).</summary>
        public static event Action FixedStep;

        internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        internal static readonly List<Object> s_Assets = new List<Object>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static bool s_CreatingAssets;

        static int s_Loading;
        static float s_FixedTime;
        static readonly List<Component> s_PendingAwake = new List<Component>();
        static readonly List<Component> s_PendingStart = new List<Component>();
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Messages = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>
        /// Builds objects that belong to no scene: prefab templates and assets. They never receive
        /// lifecycle messages; Instantiate makes live copies of them.
        /// </summary>
        public static T CreateAssets<T>(Func<T> build)
        {
            bool was = s_CreatingAssets;
            s_CreatingAssets = true;
            try
            {
                return build();
            }
            finally
            {
                s_CreatingAssets = was;
            }
        }

        /// <summary>Runs a scene builder: Awake and OnEnable come once every object and reference is set.</summary>
        internal static void Load(Action build)
        {
            s_Loading++;
            try
            {
                build();
            }
            finally
            {
                s_Loading--;
            }
            if (s_Loading == 0)
            {
                var pending = s_PendingAwake.ToArray();
                s_PendingAwake.Clear();
                foreach (var c in pending)
                    if (!c.m_Destroyed && c.gameObject.IsLive)
                        Wake(c);
            }
        }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Frame()
        {
            Time.Advance(FrameStep);
            Input.BeginFrame();
            SceneManager.ProcessPendingLoad();

            RunStarts();
            // As the engine does, fixed steps of fixedDeltaTime (deltaTime inside them) make up the
            // frame's scaled time: ten of them a frame at timeScale 10.
            float frameDelta = Time.deltaTime;
            // Unlike Unity, where Time.maximumDeltaTime caps how much scaled time a single frame
            // may hand to fixed steps, this loop runs every fixed step that the frame's deltaTime
            // holds, with no cap.
            for (s_FixedTime += frameDelta; s_FixedTime > Time.fixedDeltaTime * 0.999f; s_FixedTime -= Time.fixedDeltaTime)
            {
                Time.deltaTime = Time.fixedDeltaTime;
                CallAll("FixedUpdate");
                FixedStep?.Invoke();
            }
            Time.deltaTime = frameDelta;

            RunStarts();
            CallAll("Update");
            RunCoroutines();

            RunStarts();
            CallAll("LateUpdate");
            GUI.CallOnGUI();

            RunDestroys();
            Input.EndFrame();
        }

        /// <summary>Host and tests: forgets every object, asset and timer, as a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (var go in s_GameObjects.Where(g => g.transform.parent == null).ToList())
                DestroyNow(go);
            foreach (var asset in s_Assets.ToList())
                DestroyNow(asset);
            s_GameObjects.Clear();
            s_Coroutines.Clear();
            s_PendingAwake.Clear();
            s_PendingStart.Clear();
            s_PendingDestroy.Clear();
            Resources.Clear();
            SceneManager.Clear();
            Input.Clear();
            Time.timeScale = 1;
            s_FixedTime = 0;
        }

        /// <summary>Runs frames for the given real seconds.</summary>
        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameStep));
            for (int i = 0; i < frames; i++)
                Frame();
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return s_GameObjects.Where(g => g.IsLive).ToList();
        }

        /// <summary>Objects of a type: live ones only, or every one including inactive objects, templates and assets.</summary>
        internal static List<Object> FindObjects(Type type, bool all)
        {
            var result = new List<Object>();
            if (type == typeof(GameObject))
                result.AddRange(all ? s_GameObjects.ToList() : LiveObjects());
            else if (type.IsInterface || typeof(Component).IsAssignableFrom(type))
                foreach (var go in s_GameObjects.ToArray())
                    if (all || go.IsLive)
                        foreach (var c in go.m_Components)
                            if (!c.m_Destroyed && type.IsInstanceOfType(c))
                                result.Add(c);
            if (!typeof(Component).IsAssignableFrom(type))
                result.AddRange(s_Assets.Where(a => !a.m_Destroyed && type.IsInstanceOfType(a)));
            return result;
        }

        internal static void RegisterAsset(Object asset)
        {
            s_Assets.Add(asset);
        }

        // ---- messages ----

        /// <summary>Finds a message method by name on the type or its bases, private ones too.</summary>
        internal static MethodInfo FindMessage(Type type, string name, int argCount = -1)
        {
            var key = (type, name, argCount);
            MethodInfo result;
            if (s_Messages.TryGetValue(key, out result))
                return result;
            for (var t = type; t != null && t != typeof(Object) && result == null; t = t.BaseType)
                result = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                    .Where(m => argCount < 0 || m.GetParameters().Length == argCount)
                    .OrderBy(m => m.GetParameters().Length)
                    .FirstOrDefault();
            s_Messages[key] = result;
            return result;
        }

        /// <summary>Calls a message if the object has it; returns whether it had one.</summary>
        internal static bool Send(Object target, string name, object arg = null, bool optionalArg = false)
        {
            object ret;
            return Send(target, name, arg, out ret);
        }

        internal static bool Send(Object target, string name, object arg, out object ret)
        {
            ret = null;
            var m = FindMessage(target.GetType(), name);
            if (m == null)
                return false;
            try
            {
                ret = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        static void CallAll(string message)
        {
            foreach (var go in s_GameObjects.ToArray())
            {
                if (go.m_Destroyed)
                    continue;
                foreach (var c in go.m_Components.ToArray())
                    if (c.m_OnEnableCalled && c.m_Started && !c.m_Destroyed && FindMessage(c.GetType(), message) != null)
                        Send(c, message);
            }
        }

        // ---- lifecycle ----

        internal static void ComponentAdded(Component c)
        {
            if (c.gameObject.IsLive)
            {
                if (s_Loading > 0)
                    s_PendingAwake.Add(c);
                else
                    Wake(c);
            }
        }

        static void Wake(Component c)
        {
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Send(c, "Awake");
            }
            var b = c as Behaviour;
            if (b != null && b.enabled && !b.m_OnEnableCalled && !b.m_Destroyed && b.gameObject.IsLive)
            {
                b.m_OnEnableCalled = true;
                Send(b, "OnEnable");
                if (!b.m_Started)
                    s_PendingStart.Add(b);
            }
        }

        static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.m_Children.ToArray())
                foreach (var g in Subtree(child.gameObject))
                    yield return g;
        }

        internal static void Activate(GameObject root)
        {
            foreach (var go in Subtree(root).ToList())
                if (go.IsLive)
                    foreach (var c in go.m_Components.ToArray())
                        if (s_Loading > 0)
                            s_PendingAwake.Add(c);
                        else if (!c.m_Destroyed && go.IsLive)
                            Wake(c);
        }

        internal static void Deactivate(GameObject root)
        {
            foreach (var go in Subtree(root).ToList())
                foreach (var c in go.m_Components.ToArray())
                {
                    if (c.m_OnEnableCalled)
                    {
                        c.m_OnEnableCalled = false;
                        Send(c, "OnDisable");
                    }
                    s_Coroutines.RemoveAll(co => co.m_Owner == c);
                }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (s_Loading > 0 || b.gameObject == null || !b.gameObject.IsLive)
                return;
            if (b.enabled)
                Wake(b);
            else if (b.m_OnEnableCalled)
            {
                b.m_OnEnableCalled = false;
                Send(b, "OnDisable");
            }
        }

        static void RunStarts()
        {
            while (s_PendingStart.Count > 0)
            {
                var pending = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (var c in pending)
                {
                    if (c.m_Destroyed || c.m_Started || !c.m_OnEnableCalled)
                        continue;
                    c.m_Started = true;
                    object ret;
                    Send(c, "Start", null, out ret);
                    var routine = ret as IEnumerator;
                    if (routine != null && c is MonoBehaviour)
                        StartCoroutine((MonoBehaviour)c, routine);
                }
            }
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void RunDestroys()
        {
            var due = s_PendingDestroy.Where(p => p.Value <= Time.time).ToList();
            s_PendingDestroy.RemoveAll(p => p.Value <= Time.time);
            foreach (var p in due)
                DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_Destroyed)
                return;
            var go = obj as GameObject;
            var comp = obj as Component;
            if (go != null)
            {
                var all = Subtree(go).ToList();
                Deactivate(go);
                foreach (var g in all)
                    foreach (var c in g.m_Components.ToArray())
                        DestroyComponent(c);
                foreach (var g in all)
                {
                    g.m_Destroyed = true;
                    s_GameObjects.Remove(g);
                }
                var parent = go.transform.m_Parent;
                if (parent != null)
                    parent.m_Children.Remove(go.transform);
            }
            else if (comp != null)
            {
                if (comp is Transform)
                {
                    DestroyNow(comp.gameObject);
                    return;
                }
                if (comp.m_OnEnableCalled)
                {
                    comp.m_OnEnableCalled = false;
                    Send(comp, "OnDisable");
                }
                DestroyComponent(comp);
                comp.gameObject.m_Components.Remove(comp);
            }
            else
            {
                Send(obj, "OnDisable");
                Send(obj, "OnDestroy");
                obj.m_Destroyed = true;
                s_Assets.Remove(obj);
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Awoken)
                Send(c, "OnDestroy");
            c.m_Destroyed = true;
            s_Coroutines.RemoveAll(co => co.m_Owner == c);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_Owner = owner };
            c.m_Stack.Push(routine);
            if (!owner.gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                c.m_Done = true;
                return c;
            }
            Step(c);
            if (!c.m_Done)
                s_Coroutines.Add(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in s_Coroutines.Where(c => c.m_Owner == owner && match(c)).ToList())
            {
                c.m_Done = true;
                s_Coroutines.Remove(c);
            }
        }

        static bool Ready(Coroutine c)
        {
            object w = c.m_Waiting;
            if (c.m_StepFrame == Time.frameCount)
                return false;
            var seconds = w as WaitForSeconds;
            if (seconds != null)
                return Time.time >= c.m_WaitUntil;
            var other = w as Coroutine;
            if (other != null)
                return other.m_Done;
            var op = w as AsyncOperation;
            if (op != null)
                return op.isDone;
            return true;
        }

        static void RunCoroutines()
        {
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.m_Done || c.m_Owner.m_Destroyed)
                {
                    s_Coroutines.Remove(c);
                    continue;
                }
                if (Ready(c))
                    Step(c);
                if (c.m_Done)
                    s_Coroutines.Remove(c);
            }
        }

        static void Step(Coroutine c)
        {
            c.m_StepFrame = Time.frameCount;
            while (c.m_Stack.Count > 0)
            {
                var top = c.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.m_Done = true;
                    return;
                }
                if (!more)
                {
                    c.m_Stack.Pop();
                    continue;
                }
                object w = top.Current;
                c.m_Waiting = w;
                var nested = w as IEnumerator;
                if (nested != null)
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                var seconds = w as WaitForSeconds;
                if (seconds != null)
                    c.m_WaitUntil = Time.time + seconds.m_Seconds;
                return;
            }
            c.m_Done = true;
        }
    }
}
