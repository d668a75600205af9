/*
 * Fires one pooled chain-lightning bullet on each base spawn tick. It is aimed from the weapon
 * toward the world origin at m_speed with damage 1, and carries the chain count from m_chain.
 */
using UnityEngine;

public class WeaponChainLightning : WeaponBase
{
    public float m_speed = 2;
    public int m_chain = 1;

	protected override void Awake () 
    {
        base.Awake();
        m_bulletPool.Init(m_bulletPrefab, 25, transform, GameManager.Instance.World);
        m_type = WEAPON_TYPE.CHAIN_LIGHTNING;
	}

    protected override void Spawn()
    {
        AudioManager.Instance.PlaySFX(SFX.SHOOT_CHAIN_LIGHTNING);
        BulletChainLightning bullet = (BulletChainLightning)m_bulletPool.Get();
        bullet.transform.position = this.transform.position;
        Vector2 dir = -this.transform.position;
        bullet.SetBulletOwner(this);
        bullet.SetBulletMovement(dir.normalized, m_speed);
        bullet.SetBulletDamage(1);
        // m_chain is read at each spawn, so changing it affects only bullets spawned afterward.
        bullet.SetChainCount(m_chain);
        bullet.Activate();
        m_bulletList.Add(bullet);
    }
}
