// Stand-in for Unity's immediate-mode GUI: the engine calls OnGUI once a frame after LateUpdate on
// live, enabled, started behaviours (GUI.CallOnGUI, from Engine.Frame). Nothing is drawn; each
// GUI.Label's text is recorded in GUI.labels, cleared every frame, so the host can show it.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        public struct DrawnLabel
        {
            public string text;
        }

        /// <summary>Stand-in for the host: the labels drawn by this frame's OnGUI calls.</summary>
        public static readonly List<DrawnLabel> labels = new List<DrawnLabel>();

        public static void Label(Rect position, string text)
        {
            labels.Add(new DrawnLabel { text = text });
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Label(position, text);
        }

        internal static void CallOnGUI()
        {
            labels.Clear();
            foreach (MonoBehaviour b in Engine.FindObjects(typeof(MonoBehaviour), false))
            {
                if (!b.m_Started || !b.m_OnEnableCalled || b.m_Destroyed || !b.enabled || Engine.FindMessage(b.GetType(), "OnGUI") == null)
                    continue;
                Engine.Send(b, "OnGUI");
            }
        }
    }
}
