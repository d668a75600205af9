/*
 * Pre-instantiates a fixed number of copies of a prefab and hands out their T components from a
 * stack. Get moves an object under the world parent and activates it. Add deactivates it and
 * returns it under the pool parent.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonoPool<T> where T : MonoBehaviour {
    Stack<T> m_pool;
    Transform m_poolParent;
    Transform m_worldParent;

    public void Init(GameObject prefab, int count, Transform poolParent = null, Transform worldParent = null) {
        m_poolParent = poolParent;
        m_worldParent = worldParent;

        m_pool = new Stack<T>(count);

        for (int i = 0; i < count; i++) {
            // All copies are created up front. The pool never grows afterwards.
            var go = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
            go.transform.parent = m_poolParent;

            var comp = go.GetComponent<T>();

            m_pool.Push(comp);
            go.SetActive(false);
        }
    }

    public T Get() {
        if (m_pool.Count > 0) {
            // Last in, first out: the most recently returned object is reused first.
            var com = m_pool.Pop();

            com.transform.parent = m_worldParent;
            com.gameObject.SetActive(true);

            return com;
        }

        // When empty, this returns null rather than creating a new object, so callers must check.
        Debug.LogWarning("Pool is empty!");
        return null;
    }

    /// <summary>
    /// No duplicate check is made. Returning the same object twice makes Get hand it out twice.
    /// </summary>
    public void Add(T com) {
        com.transform.parent = m_poolParent;
        com.gameObject.SetActive(false);

        m_pool.Push(com);
    }
}
