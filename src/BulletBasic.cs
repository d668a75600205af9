/*
 * Straight-flying bullet that damages appeared enemies, scoring and removing any it kills. It
 * vanishes on a spawner or, unless piercing, on any appeared enemy.
 */
using UnityEngine;

public class BulletBasic : BulletBase 
{
	public bool m_isPiercing;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void OnTriggerEnter2D(Collider2D coll)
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

				// This runs even when the enemy was already dead.
				if(m_isPiercing == false)
					Deactivate();
			}
		}
		else if(coll.gameObject.CompareTag("Spawner"))
		{
			Deactivate();
		}
	}
}
