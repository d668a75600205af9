/*
 * Spins each listed transform forever from a random start angle, beginning at m_fastestRotDegree
 * degrees per second.
 */
using UnityEngine;
using DG.Tweening;

public class RotatingEffect : MonoBehaviour {
	public Transform[] m_trans;
	public int m_newDegreePerCount = 2;
	public float m_fastestRotDegree = -15f;

	private Tweener[] m_tweeners;

	// Use this for initialization
	private void Awake () {
		int count = 0;
		m_tweeners = new Tweener[m_trans.Length];

		float degreePerSec = m_fastestRotDegree;

		for(int i = 0; i < m_trans.Length; i++) {
			float randomDeg = Random.Range(0, 361);
			m_trans[i].localEulerAngles = new Vector3(0f, 0f, randomDeg);

			// Range gives 0 or 1, and the sign flip carries over, so each coin toss reverses the
			// direction used by the previous transform.
			int method = Random.Range(0, 2);
			if (method == 0) {
				degreePerSec *= -1f;
			}

			m_tweeners[i] = TweenUtils.RotateInfinite(m_trans[i], degreePerSec);

			// count equals m_newDegreePerCount only once, so the speed halves a single time. With
			// the defaults, the first two spin at 15 and the rest at 7.5 degrees per second.
			if (++count == m_newDegreePerCount) {
				degreePerSec *= 0.5f;
			}
		}
	}

	/// <summary>
	/// Applies one time scale to every tween, so all spins slow down or speed up together.
	/// </summary>
	public void SetCustomTimeScale(float value)
	{
		for (int i = 0; i < m_tweeners.Length; i++) {
			m_tweeners[i].timeScale = value;
		}
	}
}
