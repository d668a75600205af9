/*
 * Keeps one persistent, invisible lightning bullet parented to the weapon, and on each base spawn
 * tick redraws a laser effect from the weapon to m_targetPoint. Starting or stopping spawning
 * switches a looping sound and a repeated world shake.
 */
using UnityEngine;

public class WeaponLightning : WeaponBase
{
    BulletLightning m_bulletLightning;

    public Transform m_targetPoint;
    LightningController m_laserLightning;

    bool m_isSFXPlaying;

	protected override void Awake () 
    {
        base.Awake();
        m_bulletPool.Init(m_bulletPrefab, 1, transform, GameManager.Instance.World);
        m_bulletLightning = null;
        m_isSFXPlaying = false;
        m_type = WEAPON_TYPE.LIGHTNING;
	}

    public override void Reset()
    {
        base.Reset();
        // base.Reset has already returned the bullet to the pool, so the reference is cleared and
        // the next Spawn takes one again.
        m_bulletLightning = null;
    }

    public override void SetStartSpawning(bool value)
    {
        base.SetStartSpawning(value);

        if (value == true)
        {
            // m_isSFXPlaying makes repeated calls with the same value do nothing, so the loop and
            // shake are not started twice or stopped when idle.
            if (m_isSFXPlaying == false)
            {
                m_isSFXPlaying = true;
                AudioManager.Instance.PlaySFXLoop(SFX_LOOP.LIGHTNING);
                EffectManager.Instance.ShakeWorldRepeat();
            }
        }

        else
        {
            if (m_isSFXPlaying == true)
            {
                m_isSFXPlaying = false;
                EffectManager.Instance.StopShakeWorldRepeat();
                AudioManager.Instance.StopSFXLoop(SFX_LOOP.LIGHTNING);
                EffectManager.Instance.HideLaser();
            }
        }
    }

    protected override void Spawn()
    {
        if (m_bulletLightning == null)
        {
            m_bulletLightning = (BulletLightning)m_bulletPool.Get();
            m_bulletLightning.transform.parent = this.transform;
            m_bulletLightning.transform.localPosition = Vector3.zero;
            m_bulletLightning.SetBulletDamage(1);
            m_bulletLightning.Activate();
            m_bulletList.Add(m_bulletLightning);

            Renderer rend = m_bulletLightning.GetComponent<Renderer>();
            // Only the renderer is turned off; the bullet stays activated with damage 1, while the
            // visible beam comes from the laser effect below.
            rend.enabled = false;
        }

        EffectManager.Instance.ShowLaser(this.transform.position, m_targetPoint.position);
    }
}
