/*
 * Emits one pooled laser bullet on each base spawn tick. It is placed on the weapon, given the
 * direction toward the world origin and damage 1, and recorded for Reset.
 */
using UnityEngine;

public class WeaponLaser : WeaponBase
{
	protected override void Awake () 
    {
        base.Awake();
        m_bulletPool.Init(m_bulletPrefab, 30, transform, GameManager.Instance.World);
        m_type = WEAPON_TYPE.LASER;
	}

    protected override void Spawn()
    {
        AudioManager.Instance.PlaySFX(SFX.SHOOT_LASER);
        BulletLaser bullet = (BulletLaser)m_bulletPool.Get();
        bullet.transform.position = this.transform.position;
        Vector2 dir = -this.transform.position;
        // The speed is 0, unlike the projectile weapons, so the bullet gets a direction but no
        // travel speed.
        bullet.SetBulletMovement(dir.normalized, 0);
        bullet.SetBulletOwner(this);
        bullet.SetBulletDamage(1);
        bullet.SetBulletStayDuration(0.1f);
        bullet.Activate();
        m_bulletList.Add(bullet);
    }
}
