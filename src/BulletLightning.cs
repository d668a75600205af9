/*
 * Bullet that moves like the base and damages appeared enemies on entry and on each stay frame. It
 * is not reflectable.
 */
using UnityEngine;

public class BulletLightning : BulletBase 
{
	protected override void Awake()
	{
		base.Awake();	
	}

	protected override void OnTriggerEnter2D(Collider2D coll)
	{
		CheckCollision(coll);
	}

	void OnTriggerStay2D(Collider2D coll)
	{
		CheckCollision(coll);
	}

	/// <summary>
	/// Hits never deactivate it and spawners are ignored, so it passes through both.
	/// </summary>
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
		else if(coll.gameObject.CompareTag("Spawner"))
		{
		}
	}

	public override bool IsReflectable
	{
		get { return false; }
	}
}
