// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners.
// Listeners live in a delegate field, so Instantiate copies them and points the ones aimed at
// objects of the copied hierarchy at the copy (as a prefab's persistent calls would be). A listener
// that throws is logged and the others still run, as in Unity.
using System;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        protected Delegate m_Calls;

        protected void Add(Delegate call)
        {
            m_Calls = Delegate.Combine(m_Calls, call);
        }

        public void RemoveAllListeners()
        {
            m_Calls = null;
        }

        /// <summary>Calls each listener of a snapshot of the list; an exception is logged and the rest still run.</summary>
        protected void Call(Action<Delegate> invoke)
        {
            if (m_Calls == null)
                return;
            foreach (var d in m_Calls.GetInvocationList())
            {
                try
                {
                    invoke(d);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Add(call);
        }

        public void Invoke()
        {
            Call(d => ((UnityAction)d)());
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            Add(call);
        }

        public void Invoke(T0 arg0)
        {
            Call(d => ((UnityAction<T0>)d)(arg0));
        }
    }
}
