using UnityEngine;

public class ParticleUnscaledTimer : MonoBehaviour {
    // initialize this component if particle isn't simulating
    // autoSimulate must be turned off
    public bool m_autoSimulate = true;

    public bool m_includeChildren;

    ParticleSystem[] m_particles;
    bool m_isSimulating;
    float m_customTimeScale = 1f;


    void Awake () {
        m_isSimulating = false;
        m_customTimeScale = 1f;

        // With m_includeChildren false only this object's own ParticleSystem is driven;
        // GetComponentsInChildren also includes this object.
        if (!m_includeChildren) {
            m_particles = new ParticleSystem[1];
            m_particles[0] = gameObject.GetComponent<ParticleSystem>();
        } else {
            m_particles = gameObject.GetComponentsInChildren<ParticleSystem> ();
        }
    }

    /// <summary>
    /// Matters only when m_autoSimulate is false; with it true, Update simulates every frame
    /// regardless.
    /// </summary>
    public void SetIsSimulate(bool value) {
        m_isSimulating = value;

        for (int i = 0; i < m_particles.Length; i++) {
            if (value) {
                m_particles[i].Play ();
            } else {
                m_particles[i].Stop ();
            }
        }
    }

    public void Stop() {
        for (var i = 0; i < m_particles.Length; i++) {
            m_particles[i].Stop();
        }
    }

    public void SetCustomTimeScale(float value) {
        m_customTimeScale = value;
    }

    void Update () {
        if (m_autoSimulate || m_isSimulating) {
            // Below half speed particles run in real time and ignore m_customTimeScale; at 0.5 or
            // above they follow scaled time, so timeScale 1 with a custom scale of 0.5 gives half
            // speed.
            if (Time.timeScale < 0.5f) {
                for (int i = 0; i < m_particles.Length; i++) {
                    // restart is false, so each call advances the system by the delta instead of
                    // starting over. Children in the array are not simulated a second time.
                    m_particles[i].Simulate (Time.unscaledDeltaTime, !m_includeChildren, false);
                }
            } else {
                for (int i = 0; i < m_particles.Length; i++) {
                    m_particles[i].Simulate (Time.deltaTime * m_customTimeScale, !m_includeChildren, false);
                }
            }
        }
    }
}
