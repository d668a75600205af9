/*
 * Fires a three-bullet spread on each base spawn tick: one straight toward the world origin and
 * two turned 35 degrees either way about the z axis. Each bullet is rotated so its sprite matches
 * its flight direction.
 */
using UnityEngine;

public class WeaponShotgun : WeaponBase
{
    public float m_speed = 5;

	protected override void Awake () 
    {
        base.Awake();
        m_bulletPool.Init(m_bulletPrefab, 50, transform, GameManager.Instance.World);
        m_type = WEAPON_TYPE.SHOTGUN;
	}

    protected override void Spawn()
    {
        AudioManager.Instance.PlaySFX(SFX.SHOOT_SHOTGUN);
        for(int i = 0; i < 3; ++i)
        {
            BulletBasic bullet = (BulletBasic)m_bulletPool.Get();
            bullet.transform.position = this.transform.position;
            bullet.SetBulletOwner(this);

            Vector2 finalDir = -this.transform.position;

            if (i == 0)
            {
                // Do Nothing
            }

            else if (i == 1)
            {
                // A positive z angle turns the vector counter-clockwise. For example, from
                // position (0,-5) the aim (0,5) at 90 degrees becomes 125 degrees.
                finalDir = Quaternion.Euler(0, 0, 35) * finalDir;
            }

            else
            {
                finalDir = Quaternion.Euler(0, 0, -35) * finalDir;
            }

            bullet.SetBulletMovement(finalDir.normalized, m_speed);
            bullet.SetBulletDamage(1);
            bullet.Activate();

            // Set rotation
            Vector3 rot = bullet.transform.localEulerAngles;
            // Atan2 gives the flight angle in degrees, 125 in the example above, and
            // SPRITE_ROT_OFFSET is added before it becomes the z rotation.
            rot.z = Mathf.Atan2(finalDir.y, finalDir.x) * Mathf.Rad2Deg + GameUtils.SPRITE_ROT_OFFSET;
            bullet.transform.localEulerAngles = rot;

            m_bulletList.Add(bullet);
        }
    }
}
