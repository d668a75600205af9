using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

// Abstract class for all weapon base types
public abstract class WeaponBase : MonoBehaviour
{
    // Publics
    public GameObject m_bulletPrefab;
    public float m_spawnDelay = 2;
    public tk2dSprite m_burstSprite;

    // Private
    protected tk2dSprite m_weaponSprite;
    protected MonoPool<BulletBase> m_bulletPool;
    protected List<BulletBase> m_bulletList;

    protected WEAPON_TYPE m_type;
    protected bool m_isActive;
    protected float m_time;
    protected bool m_start;                     // Active Weapon Spawning
    protected Tweener m_burstTweener;

    // Virtual Methods
    protected virtual void Awake()
    {
        m_bulletList = new List<BulletBase>();
        m_bulletPool = new MonoPool<BulletBase>();
        m_weaponSprite = GetComponent<tk2dSprite>();

        // Variable Setting
        m_time = 0;
        m_burstSprite.gameObject.SetActive(false);
        // Weapons start hidden and not spawning. Deactivating the GameObject also stops Update.
        SetIsActive(false);
    }
	
	// Update is called once per frame
	void Update () 
    {
        if (m_start == true)
        {
            // Time is missed (useful when the frame rate drops)
            if (m_spawnDelay > 0.0f)
            {
                // m_time counts fractions of m_spawnDelay, not seconds. With a delay of 2 at 60
                // fps each frame adds about 0.0083, so a shot fires after about 120 frames.
                m_time += Time.deltaTime / m_spawnDelay;
                if (m_time >= 1.0f)
                {
                    ShowBurst();

                    Spawn();
                    // Subtracting 1 instead of zeroing keeps the overshoot, so 1.03 leaves 0.03
                    // toward the next shot. At most one shot fires per frame.
                    m_time -= 1;
                }
            }

            // Direct Spawning (If time is 0)
            else
            {
                // A delay of zero or less fires a shot on every frame.
                ShowBurst();
                Spawn();
            }
        }
	}

    // Accesor/ Mutator
    public WEAPON_TYPE WeaponType
    {
        get { return m_type; }
        set { m_type = value; }
    }

    // Reset variables
    public virtual void Reset()
    {
        m_time = 0;

        if (m_burstTweener != null) m_burstTweener.Pause();
        m_burstSprite.gameObject.SetActive(false);

        // Remove all the bullet in bullet list
        while(m_bulletList.Count > 0)
        {
            // AddBulletToPool removes the bullet from m_bulletList, so the list shrinks each pass
            // and the loop ends when it is empty.
            AddBulletToPool(m_bulletList[m_bulletList.Count-1]);
        }
    }

    // Push bullet to bullet pool
    public void AddBulletToPool(BulletBase bullet)
    {
        m_bulletList.Remove(bullet);
        m_bulletPool.Add(bullet);
    }

    // Virtual Methods
    public virtual void SetIsActive(bool value)
    {
        SetStartSpawning(value);
        SetIsVisible(value);
    }

    public virtual void SetStartSpawning(bool value)
    {
        m_start = value;
    }

    public void SetIsVisible(bool value)
    {
        gameObject.SetActive(value);
    }

    // Shows the burst effect
    private void ShowBurst()
    {
        m_burstSprite.gameObject.SetActive(true);
        // Create tweener
        if (m_burstTweener == null)
        {
            // The tweener is built once with auto-kill off so Restart can replay the same fade.
            // Reset only pauses it.
            m_burstTweener = TweenUtils.FadeOut(m_burstSprite, 0.2f).SetAutoKill(false);
        }
        m_burstTweener.Restart();

    }

    // Abstract Methods
    protected abstract void Spawn();
}
