/*
 * Lazily resolved singleton base for MonoBehaviours. Instance first looks for an existing T in the
 * scene, then creates a new GameObject carrying T. Awake lets the first instance to wake claim the
 * slot and survive scene loads.
 */
using UnityEngine;

public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T> {
    private static T m_instance;

    public static T Instance {
        get {
            if (m_instance == null) {
                m_instance = FindObjectOfType(typeof(T)) as T;
                if (m_instance == null) {
                    // Generate a new singleton
                    m_instance = new GameObject(typeof(T).ToString(), typeof(T)).GetComponent<T>();

                    if (m_instance == null) {
                        Debug.LogError("MonoSingleton: Problem during the creation of " + typeof(T).ToString());
                    }
                    Debug.Log("Singleton not found! Creating a new one");
                }
            }

            return m_instance;
        }
    }

    protected virtual void Awake() {
        // Later instances do not replace the first one. Instance keeps returning the first.
        if (m_instance == null) {
            m_instance = this as T;

            // Keeps the first instance alive across scene loads.
            DontDestroyOnLoad(this);
        }
    }

    public virtual void Reset() { }
}
