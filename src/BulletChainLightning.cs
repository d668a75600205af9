/*
 * Bullet that, on hitting an appeared enemy, damages it and then jumps to up to m_chain more
 * enemies before returning to the pool. Spawners simply remove it.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletChainLightning : BulletBase 
{
	private int m_chain;

	protected override void Awake()
	{
		base.Awake();
	}

	public void SetChainCount(int chain)
	{
		m_chain = chain;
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

				List<Enemy> exclusionList = new List<Enemy>();
				Vector3 prevPos = enemy.transform.localPosition;
				// Each link asks GameUtils for the farthest enemy from the origin that is not yet
				// in the exclusion list; a chain of 0 skips the loop, and a null result ends it
				// early.
				for(int i=0; i<m_chain; ++i)
				{
					Enemy further = GameUtils.GetFarthestEnemy(Vector3.zero, MonoSingleton<GameManager>.Instance.EnemyList, exclusionList);
					if(further != null)
					{
						if(further.TakeDamage(m_damage))
						{
							// Sound, arc and score only follow a link whose damage kills, and the
							// arc is drawn from the previous link's position.
							MonoSingleton<AudioManager>.Instance.PlaySFX(SFX.CHAIN_LIGHTNING);
							MonoSingleton<EffectManager>.Instance.ShowChainLightning(prevPos, further.transform.localPosition);

							// Add score
							Singleton<GameSession>.Instance.IncreaseScore(1);

							further.Deactivate();
						}
						prevPos = further.transform.localPosition;
						// The enemy is excluded even when it survives, so later links skip it.
						exclusionList.Add(further);
					}
					else
						break;
				}

				Deactivate();
			}
		}
		else if(coll.gameObject.CompareTag("Spawner"))
		{
			Deactivate();
		}
	}
}
