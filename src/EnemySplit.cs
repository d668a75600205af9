/*
 * A splitter: when destroyed, it has the spawner fan out two normal clones from its position and
 * heading.
 */
using UnityEngine;

public class EnemySplit : Enemy {
	protected override void Awake ()
	{
		base.Awake ();
		m_enemyType = ENEMY_TYPE.SPLITTER;
	}

	public override bool TakeDamage (int damage)
	{
		bool destroyed = base.TakeDamage (damage);
		if (destroyed) {
			m_spawner.SpawnClones(m_transform.localPosition, m_speed, m_degree);
		}
		return destroyed;
	}
}
