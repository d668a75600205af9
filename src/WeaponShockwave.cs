/*
 * Fires one pooled shockwave bullet on each base spawn tick. It is aimed toward the world origin
 * at m_speed with damage 1, and is given the maximum radius and expansion duration from this
 * component's fields.
 */
using UnityEngine;

public class WeaponShockwave : WeaponBase
{
    public float m_speed = 5;
    public float m_shockwaveMaxRadius = 50;
    public float m_shockwaveExpandDuration = 0.4f;

	protected override void Awake () 
    {
        base.Awake();
        m_bulletPool.Init(m_bulletPrefab, 20, transform, GameManager.Instance.World);
        m_type = WEAPON_TYPE.SHOCKWAVE;
	}

    protected override void Spawn()
    {
        AudioManager.Instance.PlaySFX(SFX.SHOOT_EXPLOSION);
        BulletShockwave bullet = (BulletShockwave)m_bulletPool.Get();
        bullet.transform.position = this.transform.position;
        Vector2 dir = -this.transform.position;
        bullet.SetBulletOwner(this);
        bullet.SetBulletMovement(dir.normalized, m_speed);
        bullet.SetBulletDamage(1);
        // Both values are read at each spawn, so edits to the public fields apply only to later
        // bullets.
        bullet.SetBulletShockwave(m_shockwaveMaxRadius, m_shockwaveExpandDuration);
        bullet.Activate();
        m_bulletList.Add(bullet);
    }
}
