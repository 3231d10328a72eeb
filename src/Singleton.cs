using System;

/// <summary>
/// Синглытон не MonoBehaviour.
/// </summary>
public class Singleton<T> where T : new()
{
    protected static T m_Instance;

    public Singleton()
    { }

    /// <summary>
    /// Created lazily on the first read. The public constructor still allows other instances.
    /// </summary>
    public static T instance
    {
        get
        {
            if (m_Instance == null)
            {
                T obj = default(T);
                m_Instance = (obj != null) ? obj : Activator.CreateInstance<T>();
            }
            return m_Instance;
        }
    }
}
