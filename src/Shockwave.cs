/*
 * Expanding circular trigger. ActivateShockwave resets it, then Update grows the collider radius
 * from zero to the maximum over the duration. At the end it turns itself off and raises the ended
 * event. Each enemy entering the growing circle takes 1 damage and raises the hit event.
 */
using UnityEngine;

public class Shockwave : MonoBehaviour 
{
	public delegate void OnShockwaveEnded(Shockwave wave);
	public event OnShockwaveEnded OnShockwaveEndedCallback;

	public delegate void OnShockwaveHitEnemy(Enemy enemy);
	public event OnShockwaveHitEnemy OnShockwaveHitEnemyCallback;

	private CircleCollider2D m_collider;
	private tk2dSpriteAnimator m_animator;
	private Renderer m_renderer;
	private bool m_start;
	private float m_time;
	private float m_duration;
	private float m_maxRadius;

	void Awake()
	{
		m_animator = GetComponent<tk2dSpriteAnimator>();
		m_collider = GetComponent<CircleCollider2D>();
		m_renderer = GetComponent<Renderer>();
		m_renderer.enabled = false;
	}

	void Update()
	{
		if(m_start)
		{
			m_time += Time.deltaTime / m_duration;
			// Clamping makes progress exactly 1, so the equality check below fires; for example, a
			// max radius of 3 over 0.5 s is 1.5 after 0.25 s.
			if(m_time > 1)
				m_time = 1.0f;

			float radius = Mathf.Lerp(0, m_maxRadius, m_time);
			m_collider.radius = radius;

			if(m_time == 1.0f)
			{
				// Turned off before the event, so m_start is already false when listeners react.
				DeactivateShockwave();
				// Ended
				if(OnShockwaveEndedCallback != null)
					OnShockwaveEndedCallback(this);
			}
		}
	}

	// Function to activate shockwave bullet
	public void ActivateShockwave(float maxRadius, float duration)
	{
		m_time = 0.0f;
		m_start = true;
		m_maxRadius = maxRadius;
		m_duration = duration;

		// Enable collider and renderer
		m_collider.radius = 0.0f;
		m_collider.enabled = true;
		m_renderer.enabled = true;
		m_animator.Play();
	}

	// Function to deactivate shockwave bullet
	public void DeactivateShockwave()
	{
		m_start = false;

		// Disable collider and renderer
		m_collider.enabled = false;
		m_renderer.enabled = false;
		m_animator.StopAndResetFrame();
	}

	void OnTriggerEnter2D(Collider2D coll)
	{
		if(coll.gameObject.CompareTag("Enemy"))
		{
			Enemy enemy = coll.gameObject.GetComponent<Enemy>();
			if(enemy.IsAppeared)
			{
				// Enemy hit by bullet
				if(enemy.IsDied == false)
				{
					// Fixed damage of 1, independent of the firing bullet's damage.
					if(enemy.TakeDamage(1))
					{
						// Add score
						Singleton<GameSession>.Instance.IncreaseScore(1);

						enemy.Deactivate();
					}
				}

				// Hit enemy
				if(OnShockwaveHitEnemyCallback != null)
					OnShockwaveHitEnemyCallback(enemy);
			}
		}
	}
}
