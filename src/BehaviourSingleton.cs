/*
 * Lazily finds and caches the scene's T; instance is null when none exists and is searched again
 * after the cached one is destroyed.
 */
using UnityEngine;

public class BehaviourSingleton<T> : BaseBehaviour where T : BehaviourSingleton<T>
{
    static T m_Instance;

    public static T instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<T>();
            }
            return m_Instance;
        }
    }
}
