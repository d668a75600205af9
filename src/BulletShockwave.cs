/*
 * Bullet that, on its first hit on an appeared enemy, stops, hides and starts its child Shockwave.
 * When the wave's ended event fires, the bullet returns to the pool.
 */
using UnityEngine;

public class BulletShockwave : BulletBase 
{
	public Shockwave m_shockwave;

	private float m_maxShockwaveRadius;
	private float m_duration;

	protected override void Awake()
	{
		base.Awake();
		m_shockwave.OnShockwaveEndedCallback += HandleOnShockwaveEndedCallback;
		m_shockwave.OnShockwaveHitEnemyCallback += HandleOnShockwaveHitEnemyCallback;
	}

	public override void SetBulletVisible (bool value)
	{
		base.SetBulletVisible (value);
		// Activate also goes through here, so a reused bullet starts with its wave off.
		m_shockwave.DeactivateShockwave();
	}

	public void SetBulletShockwave(float radius, float duration)
	{
		m_maxShockwaveRadius = radius;
		m_duration = duration;
	}

	protected override void OnTriggerEnter2D (Collider2D coll)
	{
		if(coll.gameObject.CompareTag("Enemy"))
		{
			Enemy enemy = coll.gameObject.GetComponent<Enemy>();
			if(enemy.IsAppeared)
			{
				// Enemy hit by bullet
				if(enemy.IsDied == false)
				{
					if(enemy.TakeDamage (m_damage))
					{
						// Add score
						Singleton<GameSession>.Instance.IncreaseScore(1);

						enemy.Deactivate();
						MonoSingleton<EffectManager>.Instance.ShakeWorld();
					}
				}

				// Fade out bullet and play shockwave
				m_isMoving = false;
				// This must come before ActivateShockwave, because hiding also turns the wave off;
				// hiding drops the collider, so no further hits trigger here.
				SetBulletVisible(false);

				MonoSingleton<AudioManager>.Instance.PlaySFX(SFX.EXPLOSION);
				m_shockwave.ActivateShockwave(m_maxShockwaveRadius, m_duration);
			}
		}
		else if(coll.gameObject.CompareTag("Spawner"))
		{
			Deactivate();
		}
	}

	private void HandleOnShockwaveHitEnemyCallback (Enemy enemy)
	{
	}

	void HandleOnShockwaveEndedCallback (Shockwave wave)
	{
		// Raised once the wave reaches full radius.
		Deactivate();
	}
}
