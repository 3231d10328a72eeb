// Stand-in for Unity's Animator and its controller: the Animator keeps its bool, int, float and
// trigger parameters, and plays placeholder clips in place of states. A clip starts when its
// startParameter is set (a trigger fired, or a bool/int/float given a new value, equal to
// startValue if that is given); a clip without one is the default, started whenever the Animator is
// enabled. A playing clip raises its animation events at their times (sent, as Unity does, to the
// components of the Animator's object) and calls the OnStateEnter/Exit of its behaviours; when its
// time is over it stays, or goes on to its next clip if it has one. Time runs in the Animator's own
// Update, scaled by speed. Nothing is animated.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public enum AnimatorUpdateMode
    {
        Normal,
        AnimatePhysics,
        UnscaledTime
    }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
        public float defaultFloat;
        public int defaultInt;
        public bool defaultBool;

        internal object DefaultValue()
        {
            switch (type)
            {
                case AnimatorControllerParameterType.Float:
                    return defaultFloat;
                case AnimatorControllerParameterType.Int:
                    return defaultInt;
                default:
                    return defaultBool;
            }
        }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
    }

    /// <summary>A placeholder clip: a length, its events and what starts it (stand-in fields).</summary>
    public class AnimationClip : Object
    {
        public float length = 1;
        public bool isLooping;
        /// <summary>Stand-in: the parameter whose setting starts the clip; empty for the default clip.</summary>
        public string startParameter = "";
        /// <summary>Stand-in: if not empty, the value the parameter must be set to ("true", "2", "0.5").</summary>
        public string startValue = "";
        /// <summary>Stand-in: the behaviours of the state this clip stands for.</summary>
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        /// <summary>Stand-in: the clip entered when this one's time is over (an exit-time transition); none: it stays.</summary>
        public AnimationClip next;
        [SerializeField] List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public AnimationEvent[] events
        {
            get { return m_Events.OrderBy(e => e.time).ToArray(); }
        }

        public void AddEvent(AnimationEvent evt)
        {
            m_Events.Add(evt);
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
        /// <summary>Stand-in: the parameters the controller declares, with their defaults.</summary>
        public AnimatorControllerParameter[] parameters = new AnimatorControllerParameter[0];
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public struct AnimatorStateInfo
    {
        string m_Name;

        internal AnimatorStateInfo(AnimationClip clip)
        {
            m_Name = clip == null ? null : clip.name;
            speed = 1;
            speedMultiplier = 1;
        }

        public float speed { get; private set; }
        public float speedMultiplier { get; private set; }

        public bool IsName(string name)
        {
            return m_Name != null && (name == m_Name || name == "Base Layer." + m_Name);
        }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1;
        public AnimatorUpdateMode updateMode;

        [NonSerialized] readonly List<AnimatorControllerParameter> m_Parameters = new List<AnimatorControllerParameter>();
        [NonSerialized] readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        [NonSerialized] readonly HashSet<string> m_Changed = new HashSet<string>();
        [NonSerialized] AnimationClip m_Clip;
        [NonSerialized] float m_ClipTime;
        [NonSerialized] int m_NextEvent;
        [NonSerialized] bool m_Restart;

        public bool isInitialized
        {
            get { return isActiveAndEnabled; }
        }

        /// <summary>The controller's declared parameters, then those first set at run time.</summary>
        public AnimatorControllerParameter[] parameters
        {
            get
            {
                Declare();
                return m_Parameters.ToArray();
            }
        }

        public int parameterCount
        {
            get { return parameters.Length; }
        }

        /// <summary>
        /// Stand-in for the host: adds a placeholder clip (and a controller if there is none) that
        /// starts when startParameter is set (empty: whenever the Animator is enabled) and, when
        /// eventFunction is given, sends that message to this object's components after length seconds.
        /// </summary>
        public AnimationClip AddPlaceholderClip(string startParameter, float length, string eventFunction = null)
        {
            if (runtimeAnimatorController == null)
                runtimeAnimatorController = new RuntimeAnimatorController();
            var clip = new AnimationClip { length = length, startParameter = startParameter ?? "" };
            clip.name = string.IsNullOrEmpty(startParameter) ? "default" : startParameter;
            if (!string.IsNullOrEmpty(eventFunction))
                clip.AddEvent(new AnimationEvent { time = length, functionName = eventFunction });
            runtimeAnimatorController.animationClips = runtimeAnimatorController.animationClips.Concat(new[] { clip }).ToArray();
            return clip;
        }

        public void SetTrigger(string name)
        {
            Set(name, AnimatorControllerParameterType.Trigger, true);
        }

        public void SetBool(string name, bool value)
        {
            Set(name, AnimatorControllerParameterType.Bool, value);
        }

        public bool GetBool(string name)
        {
            object v = Get(name);
            return v is bool && (bool)v;
        }

        public void SetInteger(string name, int value)
        {
            Set(name, AnimatorControllerParameterType.Int, value);
        }

        public int GetInteger(string name)
        {
            object v = Get(name);
            return v is int ? (int)v : 0;
        }

        public void SetFloat(string name, float value)
        {
            Set(name, AnimatorControllerParameterType.Float, value);
        }

        public float GetFloat(string name)
        {
            object v = Get(name);
            return v is float ? (float)v : 0;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(m_Clip);
        }

        /// <summary>Clips switch at once: there is no blending.</summary>
        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        void Declare()
        {
            if (runtimeAnimatorController == null)
                return;
            foreach (var p in runtimeAnimatorController.parameters)
                if (!m_Parameters.Any(x => x.name == p.name))
                {
                    m_Parameters.Add(p);
                    m_Values[p.name] = p.DefaultValue();
                }
        }

        object Get(string name)
        {
            Declare();
            object v;
            return m_Values.TryGetValue(name, out v) ? v : null;
        }

        void Set(string name, AnimatorControllerParameterType type, object value)
        {
            Declare();
            if (!m_Parameters.Any(p => p.name == name))
                m_Parameters.Add(new AnimatorControllerParameter { name = name, type = type });
            object old;
            if (!m_Values.TryGetValue(name, out old) || !value.Equals(old))
                m_Changed.Add(name);
            m_Values[name] = value;
        }

        void OnEnable()
        {
            m_Restart = true;
        }

        void OnDisable()
        {
            m_Clip = null;
        }

        void Update()
        {
            Advance(updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        void Advance(float deltaTime)
        {
            if (runtimeAnimatorController == null)
                return;
            Declare();
            var clips = runtimeAnimatorController.animationClips;
            if (m_Restart)
            {
                m_Restart = false;
                var first = clips.FirstOrDefault(c => string.IsNullOrEmpty(c.startParameter));
                if (first != null)
                    Enter(first);
            }
            var started = clips.FirstOrDefault(c => !string.IsNullOrEmpty(c.startParameter) && Starts(c));
            m_Changed.Clear();
            if (started != null)
                Enter(started);

            var clip = m_Clip;
            if (clip == null)
                return;
            m_ClipTime += deltaTime * speed;
            while (m_Clip == clip)
            {
                var events = clip.events;
                while (m_NextEvent < events.Length && events[m_NextEvent].time <= m_ClipTime && m_Clip == clip)
                    Raise(events[m_NextEvent++]);
                if (!clip.isLooping || clip.length <= 0 || m_ClipTime < clip.length)
                    break;
                m_ClipTime -= clip.length;
                m_NextEvent = 0;
            }
            if (m_Clip == clip && clip.next != null && m_ClipTime >= clip.length)
                Enter(clip.next);
        }

        bool Starts(AnimationClip clip)
        {
            var p = m_Parameters.FirstOrDefault(x => x.name == clip.startParameter);
            if (p == null)
                return false;
            object v = m_Values[p.name];
            if (p.type == AnimatorControllerParameterType.Trigger)
            {
                if (!(v is bool) || !(bool)v)
                    return false;
                m_Values[p.name] = false;
                return true;
            }
            return m_Changed.Contains(p.name) && (string.IsNullOrEmpty(clip.startValue)
                || string.Equals(Convert.ToString(v, CultureInfo.InvariantCulture), clip.startValue, StringComparison.OrdinalIgnoreCase));
        }

        void Enter(AnimationClip clip)
        {
            if (m_Clip != null)
                foreach (var b in m_Clip.behaviours)
                    b.OnStateExit(this, GetCurrentAnimatorStateInfo(0), 0);
            m_Clip = clip;
            m_ClipTime = 0;
            m_NextEvent = 0;
            foreach (var b in clip.behaviours)
                b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
        }

        /// <summary>Sends an animation event to the components of this object, with the argument its receiver takes.</summary>
        void Raise(AnimationEvent evt)
        {
            bool received = false;
            foreach (var c in gameObject.m_Components.ToArray())
            {
                MethodInfo m = c.m_Destroyed ? null : Engine.FindMessage(c.GetType(), evt.functionName);
                if (m == null)
                    continue;
                received = true;
                var ps = m.GetParameters();
                Type t = ps.Length == 0 ? null : ps[0].ParameterType;
                object arg = t == typeof(string) ? evt.stringParameter : t == typeof(float) ? evt.floatParameter : t == typeof(int) ? (object)evt.intParameter : evt;
                Engine.Send(c, evt.functionName, arg);
            }
            if (!received)
                Debug.LogError("AnimationEvent '" + evt.functionName + "' on object '" + name + "' has no receiver!");
        }
    }
}
