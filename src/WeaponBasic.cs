/*
 * Fires one pooled straight bullet on each spawn tick from the base timer. It is aimed from the
 * weapon toward the world origin at m_speed with damage 1, and is recorded in m_bulletList so
 * Reset can return it to the pool.
 */
using UnityEngine;

public class WeaponBasic : WeaponBase
{
    public float m_speed = 5;

	protected override void Awake () 
    {
        base.Awake();
        m_bulletPool.Init(m_bulletPrefab, 20, transform, GameManager.Instance.World);
        m_type = WEAPON_TYPE.BASIC_WEAPON;
	}

    protected override void Spawn()
    {
        AudioManager.Instance.PlaySFX(SFX.SHOOT_NORMAL);
        BulletBasic bullet = (BulletBasic)m_bulletPool.Get();
        bullet.transform.position = this.transform.position;
        Vector2 dir = -this.transform.position;
        bullet.SetBulletOwner(this);
        bullet.SetBulletMovement(dir.normalized, m_speed);
        bullet.SetBulletDamage(1);
        bullet.Activate();
        m_bulletList.Add(bullet);
    }
}
