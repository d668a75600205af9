/*
 * Homing variant of the basic bullet. While its target is alive and active, it re-aims every frame
 * and stretches a tracker sprite to the target. Once the target is lost, it flies toward the
 * origin.
 */
using UnityEngine;

public class BulletChaser : BulletBasic 
{
	public tk2dTiledSprite m_tracker;
	private Enemy m_targetEnemy;
	private Transform m_enemyTrans;

	protected override void Awake()
	{
		base.Awake();
		m_tracker.gameObject.SetActive(false);
	}

	protected override void Update()
	{
		if(m_isMoving == true)
		{
			if(m_targetEnemy != null && m_targetEnemy.gameObject.activeSelf &&
			   m_targetEnemy.IsDied == false)
			{
				// Recomputed each frame so the bullet follows a moving target before base.Update
				// moves it.
				Vector3 distVec = m_enemyTrans.localPosition - m_transform.localPosition;
				SetDirection(distVec.normalized);

				// Update tracker length
				if(m_targetEnemy.IsAppeared)
					UpdateTrackerLength();

				base.Update();
			}
			else
			{
				// Clearing the target makes this branch run only once; later frames keep the
				// origin heading.
				if(m_targetEnemy != null)
				{
					m_targetEnemy = null;
					m_enemyTrans = null;

					m_tracker.gameObject.SetActive(false);

					Vector3 distVec = -m_transform.localPosition;
					SetDirection(distVec.normalized);
				}

				base.Update();
			}
		}
	}

	public override void Deactivate()
	{
		// Clearing the target keeps a pooled bullet from chasing it again when it is reused.
		m_targetEnemy = null;
		m_enemyTrans = null;

		m_tracker.gameObject.SetActive(false);
		base.Deactivate();
	}

	public override void SetDirection(Vector2 dir)
	{
		base.SetDirection(dir);
		if(m_enemyTrans != null)
		{
			GameUtils.UpdateRotation(m_transform, m_enemyTrans.localPosition);
		}
	}

	public void SetChaserTarget(Enemy enemy)
	{
		m_targetEnemy = enemy;
		if(enemy != null)
		{
			m_enemyTrans = enemy.transform;
		}
	}

	private void UpdateTrackerLength()
	{
		m_tracker.gameObject.SetActive(true);

		Vector3 distVec = m_enemyTrans.localPosition - m_transform.localPosition;
		Vector2 dimensions = m_tracker.dimensions;
		// The length is the bullet-to-target distance; an offset of (3,4) gives 5.
		dimensions.y = distVec.magnitude;
		m_tracker.dimensions = dimensions;
	}
}
