/*
 * Switches every listed background particle timer and rotating effect between normal speed and a
 * shared slow-motion scale. Reset restores normal speed, which is scale 1.
 */
using UnityEngine;

public class BackgroundManager : MonoBehaviour {
	public ParticleUnscaledTimer[] m_particleTimers;
	public RotatingEffect[] m_rotatingEffects;

	public float m_slowMoTimeScale = 0.2f;

	public void SetIsBackgroundSlowMo(bool value) {
		float timeScale = 1.0f;
		if(value) timeScale = m_slowMoTimeScale;
		for(int i = 0; i < m_particleTimers.Length; ++i) {
			m_particleTimers[i].SetCustomTimeScale(timeScale);
		}

		for(int i = 0; i < m_rotatingEffects.Length; ++i) {
			m_rotatingEffects[i].SetCustomTimeScale(timeScale);
		}
	}

	public void Reset() {
		SetIsBackgroundSlowMo(false);
	}
}
