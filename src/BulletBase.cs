/*
 * Base for pooled projectiles. A weapon sets the owner, damage and movement, then calls Activate,
 * which shows the bullet and lets Update move it each frame by velocity times delta time.
 * Deactivate plays the owner's death effect, stops movement and hands the bullet back to the
 * owner's pool. Subclasses supply the trigger handling.
 */
using UnityEngine;

public abstract class BulletBase : MonoBehaviour 
{
	protected Transform m_transform;
	protected WeaponBase m_owner;
	protected tk2dSprite m_sprite;
	protected Renderer[] m_renderers;
	protected Collider2D m_collider;

	protected Vector2 m_velocity;
	private float m_speed;

	protected int m_damage;

	protected bool m_isMoving;

	protected abstract void OnTriggerEnter2D(Collider2D coll);

	protected virtual void Awake()
	{
		m_owner = null;
		m_transform = GetComponent<Transform>();
		m_sprite = GetComponent<tk2dSprite>();
		m_renderers = GetComponentsInChildren<Renderer>();
		m_collider = GetComponent<Collider2D>();

		m_isMoving = false;
	}

	protected virtual void Update()
	{
		if(m_isMoving == true)
		{
			// Assigning a Vector2 back to position sets z to 0 every frame; for example, velocity
			// (0,10) over a 0.02 s frame moves the bullet 0.2 units up.
			Vector2 pos = m_transform.position;
			pos += m_velocity * Time.deltaTime;
			m_transform.position = pos;
		}
	}

	public void SetBulletOwner(WeaponBase owner)
	{
		m_owner = owner;
	}

	public void SetBulletDamage(int value)
	{
		m_damage = value;
	}

	// Speed for bullet movement
	public void SetBulletMovement(Vector2 dir, float speed)
	{
		// Speed must be stored before SetDirection, which multiplies the direction by it; dir is
		// not normalized here, so (3,4) at speed 2 gives velocity (6,8).
		m_speed = speed;
		SetDirection(dir);
	}

	// Bullet direction
	public virtual void SetDirection(Vector2 dir)
	{
		m_velocity = dir * m_speed;
		GameUtils.UpdateRotation(m_transform);
	}

	public virtual void Activate()
	{
		m_isMoving = true;
		SetBulletVisible(true);
	}

	public virtual void SetBulletVisible(bool value)
	{
		// The collider is switched together with the renderers, so a hidden bullet cannot trigger
		// hits.
		m_collider.enabled = value;
		for(int i=0; i<m_renderers.Length; ++i)
		{
			m_renderers[i].enabled = value;
		}
	}

	// Deactivate bullet
	public virtual void Deactivate()
	{
		// Bullet dead VFX
		MonoSingleton<EffectManager>.Instance.ShowBulletDeadEffect(m_transform, m_owner.WeaponType);
		// SetBulletOwner must have run first, since both the death effect above and the pool
		// return below read m_owner.
		m_isMoving = false;
		m_owner.AddBulletToPool(this);
	}

	public virtual bool IsReflectable
	{
		get { return true; }
	}

	public Vector2 Velocity
	{
		get { return m_velocity; }
	}
}
