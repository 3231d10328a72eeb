// Stand-in for UnityEngine.Input: keys, mouse buttons, pointer position and scroll, fed by the
// host (Hold/Release, MoveMouse, Scroll) and turned into down/up edges once per frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Current = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Previous = new HashSet<KeyCode>();
        static Vector2 s_PendingScroll;

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta { get; private set; }

        /// <summary>Host: holds a key (or KeyCode.Mouse0.. for mouse buttons) down until Release.</summary>
        public static void Hold(KeyCode key)
        {
            s_Held.Add(key);
        }

        public static void Release(KeyCode key)
        {
            s_Held.Remove(key);
        }

        public static void MoveMouse(Vector3 position)
        {
            mousePosition = position;
        }

        public static void Scroll(Vector2 delta)
        {
            s_PendingScroll = delta;
        }

        internal static void Clear()
        {
            s_Held.Clear();
            s_Current.Clear();
            s_Previous.Clear();
            mousePosition = Vector3.zero;
        }

        internal static void BeginFrame()
        {
            s_Current.Clear();
            s_Current.UnionWith(s_Held);
            mouseScrollDelta = s_PendingScroll;
            s_PendingScroll = Vector2.zero;
        }

        internal static void EndFrame()
        {
            s_Previous.Clear();
            s_Previous.UnionWith(s_Current);
        }

        public static bool GetKey(KeyCode key)
        {
            return s_Current.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_Current.Contains(key) && !s_Previous.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !s_Current.Contains(key) && s_Previous.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(KeyCode.Mouse0 + button);
        }

        public static bool anyKey
        {
            get { return s_Current.Count > 0; }
        }

        public static bool anyKeyDown
        {
            get { return s_Current.Any(k => !s_Previous.Contains(k)); }
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }
}
