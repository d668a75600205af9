/*
 * Fires one pooled homing bullet on each base spawn tick. It starts toward the world origin at
 * m_speed with damage 1, and is handed the enemy nearest its spawn point as its target.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponChaser : WeaponBase 
{
    public float m_speed = 5;

	protected override void Awake () 
    {
        base.Awake();
        m_bulletPool.Init(m_bulletPrefab, 20, transform, GameManager.Instance.World);
        m_type = WEAPON_TYPE.CHASER;
	}

    protected override void Spawn()
    {
        AudioManager.Instance.PlaySFX(SFX.SHOOT_CHASER);
        BulletChaser bullet = (BulletChaser)m_bulletPool.Get();
        bullet.transform.position = this.transform.position;
        Vector2 dir = -this.transform.position;
        bullet.SetBulletOwner(this);
        bullet.SetBulletMovement(dir.normalized, m_speed);
        bullet.SetBulletDamage(1);

        // The search starts from the bullet's position, so it must come after the bullet is moved
        // onto the weapon above. A new empty list is passed as the third argument on every shot.
        Enemy target = GameUtils.GetNearestEnemy(bullet.transform.localPosition, GameManager.Instance.EnemyList, new List<Enemy>());
        bullet.SetChaserTarget(target);
        bullet.Activate();
        m_bulletList.Add(bullet);
    }
}
