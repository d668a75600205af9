/*
 * Stationary beam that lasts a set time and damages appeared enemies both on entry and on every
 * stay frame. It is never reflectable.
 */
using UnityEngine;

public class BulletLaser : BulletBase 
{
	private float m_duration;
	private float m_time;

	protected override void Awake()
	{
		base.Awake();	
	}

	protected override void Update()
	{
		if(m_isMoving == true)
		{
			// Progress is normalized by duration: 0.5 s at 60 fps adds about 0.033 per frame and
			// ends after about 30 frames. base.Update is not called, so the laser never moves.
			m_time += (Time.deltaTime / m_duration);
			if(m_time >= 1.0f)
			{
				Deactivate();
			}
		}
	}

	public void SetBulletStayDuration(float duration)
	{
		m_duration = duration;
	}

	public override void Deactivate()
	{
		// Dead VFX
		MonoSingleton<EffectManager>.Instance.ShowLaserDeadEffect(m_transform);

		// Reset so a pooled laser starts its next run from zero; this replaces the base death
		// effect with the laser's own.
		m_time = 0.0f;
		m_isMoving = false;
		m_owner.AddBulletToPool(this);
	}

	protected override void OnTriggerEnter2D(Collider2D coll)
	{
		CheckCollision(coll);
	}

	void OnTriggerStay2D(Collider2D coll)
	{
		CheckCollision(coll);
	}

	void CheckCollision(Collider2D coll)
	{
		if(coll.gameObject.CompareTag("Enemy"))
		{
			Enemy enemy = coll.gameObject.GetComponent<Enemy>();
			if(enemy.IsAppeared)
			{
				if(enemy.IsDied == false)
				{
					if(enemy.TakeDamage(m_damage))
					{
						// Add score
						Singleton<GameSession>.Instance.IncreaseScore(1);

						enemy.Deactivate();
						MonoSingleton<EffectManager>.Instance.ShakeWorld();
					}
				}
			}
		}
	}

	public override bool IsReflectable
	{
		get { return false; }
	}
}
