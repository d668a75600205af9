/*
 * Lazily created singleton base for plain classes. The new() constraint lets
 * Activator.CreateInstance build T on first access.
 */
using System;

public abstract class Singleton<T> where T : class, new() {
    static T m_instance;
    protected Singleton() {
    }

    public static T Instance {
        get {
            if (m_instance == null) {
                m_instance = Activator.CreateInstance<T>();
            }

            return m_instance;
        }
    }

    public virtual void Reset() { }

    /// <summary>
    /// Creates the instance eagerly, ahead of the first Instance access. It does nothing if one
    /// already exists.
    /// </summary>
    public static void InitInstance() {
        if (m_instance == null) {
            m_instance = Activator.CreateInstance<T>();
        }
    }
}
