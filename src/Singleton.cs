/*
 * Creates one shared instance of a non-MonoBehaviour type T with new T() the first time instance
 * is read. Every later read returns the same object.
 */
using System;

/// <summary>
/// Синглытон не MonoBehaviour.
/// </summary>
public class Singleton<T> where T : new()
{
    protected static T m_Instance;

    public Singleton()
    { }

    public static T instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new T();
            }
            return m_Instance;
        }
    }
}
