/*
 * Moves an enemy in a straight line from where the spawner placed it. Its heading, speed and
 * shield are set by InitEnemyProperties each time it is taken from a pool. A scale tween grows it
 * in, and until that tween finishes its movement ignores the slow-motion factor. An optional child
 * shield is dropped once the enemy travels far enough. Deactivate takes it off the spawner's list,
 * hides it, and after half a second returns it to its pool. Subclasses replace the movement or the
 * damage handling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class Enemy : MonoBehaviour {
	public GameObject m_shieldPrefab;
	public int m_minSpriteRotDegreePerSec = -10;
	public int m_maxSpriteRotDegreePerSec = -20;
	public float m_appearTime = 0.35f;

	protected EnemySpawner m_spawner;
	protected Renderer[] m_renderers;
	protected Transform m_transform;
	protected Collider2D m_collider;
	protected Vector2 m_velocity;
	protected float m_speed;
	protected bool m_isDied;
	protected bool m_isMoving;
	protected float m_degree;
	protected bool m_isClone;
	
	protected tk2dBaseSprite m_sprite;
	protected Shield m_shield;
	protected ENEMY_TYPE m_enemyType;

	protected Tweener m_rotTweener;
	protected Tweener m_scaleTweener;

	protected float m_gameTime;

	protected float m_maxShieldDistance;

	protected bool m_isAppeared;
	/// <summary>
	/// Sprite x scale read in Awake; the grow-in tween scales up to this value, so the prefab's
	/// size is kept.
	/// </summary>
	private float m_defaultScale;

	// Use this for initialization
	protected virtual void Awake () {
		m_gameTime = 1f;

		m_sprite = GetComponent<tk2dBaseSprite>();
		m_transform = GetComponent<Transform>();
		m_renderers = GetComponentsInChildren<Renderer>();
		m_collider = GetComponent<Collider2D>();
		m_spawner = null;

		m_defaultScale = m_sprite.scale.x;

		if (m_shieldPrefab != null) {
			// The shield is created once per enemy, centred on it and kept inactive until
			// InitEnemyProperties activates it.
			GameObject shield = Instantiate (m_shieldPrefab, Vector3.zero, Quaternion.identity);
			shield.transform.parent = m_transform;
			shield.transform.localPosition = Vector3.zero;		
			m_shield = shield.GetComponent<Shield>();
			m_shield.gameObject.SetActive(false);
		}

		m_enemyType = ENEMY_TYPE.NORMAL;
	}
	
	// Update is called once per frame
	protected virtual void Update () {
		if (m_isMoving) {
			Vector2 position = m_transform.localPosition;
			// Before the grow-in tween completes the enemy moves at full rate even in slow motion;
			// only afterwards is m_gameTime applied.
			if (m_isAppeared) {
				position +=  m_velocity * Time.deltaTime * m_gameTime;
			} else {
				position +=  m_velocity * Time.deltaTime;
			}
			m_transform.localPosition = position;

			// Compares the squared distance from the parent's origin with the squared threshold
			// set in InitEnemyProperties, which avoids a square root.
			if (m_shield.gameObject.activeSelf && position.sqrMagnitude >= m_maxShieldDistance) {
				m_shield.Disable();
			}
		}
	}

	public virtual void InitEnemyProperties(EnemySpawner spawner, float degree, float speed, float shieldDistance, float gameTime)
	{		
		m_spawner = spawner;
		m_speed = speed;
		
		Vector2 heading = GameUtils.CalculateHeading(degree);
		m_velocity = heading * speed;
		m_degree = degree;
		m_gameTime = gameTime;
		m_isDied = false;
		m_isAppeared = false;

		// The tween is built once with auto-kill off so that every reuse from the pool can Restart
		// it. It runs on unscaled time, and when it completes it marks the enemy as appeared.
		if (m_scaleTweener == null) {
			m_sprite.scale = Vector3.zero;
			m_scaleTweener = TweenUtils.ScaleTo(m_sprite, m_defaultScale, m_appearTime).SetUpdate(true).SetAutoKill(false).OnComplete(()=> {
				OnScaledCompleted();
			});
		}

		m_scaleTweener.Restart(true);

		RandomizeSprite();

		if (shieldDistance > 0f) {
			// This is a squared threshold. With WorldRadius 100 and shieldDistance 0.4 it is 4000,
			// so the shield drops at about 63 units from the origin (100 × √0.4).
			m_maxShieldDistance = spawner.WorldRadius * spawner.WorldRadius * shieldDistance;
			ActivateShield();
		} else {
			DeactivateShield();
		}
	}

	private void RandomizeSprite()
	{
		// Random.Range with ints excludes the upper bound, so id is 1 to 5.
		int id = Random.Range(0, 5) + 1;
		string sprite = "meteor0" + id.ToString();
		m_sprite.SetSprite(sprite);

		// Gives a starting angle from 0 to 360 inclusive.
		int randomDeg = Random.Range(0, 361);
		Vector3 local = m_transform.localEulerAngles;
		local.z = randomDeg;
		m_transform.localEulerAngles = local;

		// Spin speed is chosen once per instance; later reuses restart the same tween at that
		// speed.
		if (m_rotTweener == null) {
			float rotDegree = Random.Range(m_minSpriteRotDegreePerSec, m_maxSpriteRotDegreePerSec);
			m_rotTweener = TweenUtils.RotateInfinite(m_sprite.transform, rotDegree);
		}

		m_rotTweener.Restart(true);
	}

	public void SetIsClone(bool value)
	{
		m_isClone = value;
	}

	public bool HasShield()
	{
		return m_shield.IsActivated;
	}

	public void ActivateShield()
	{
		m_shield.InitShield(this);
	}

	public void DeactivateShield()
	{
		m_shield.gameObject.SetActive(false);
	}

	public virtual bool TakeDamage(int damage)
	{
		// The base enemy dies on any hit whatever the damage and always reports true; overrides
		// build on that result.
		MonoSingleton<AudioManager>.Instance.PlaySFX (SFX.ENEMY_DESTROYED_1, 2);
		MonoSingleton<EffectManager>.Instance.ShowEnemyDeadEffect (m_transform.localPosition);
		m_isDied = true;
		return true;
	}
	
	public void Activate()
	{
		m_isMoving = true;
	}
	
	public void Deactivate()
	{
		// Only an enemy still in the spawner's list is hidden and recycled, so a second call only
		// logs a warning and does not pool it twice.
		if (m_spawner.RemoveEnemy(this)) {
			m_isMoving = false;
			for(int i = 0; i < m_renderers.Length; i++) {
				m_renderers[i].enabled = false;
			}
			m_collider.enabled = false;

			if (m_shield != null) {
				m_shield.gameObject.SetActive(false);
			}

			if (m_rotTweener != null) {
				m_rotTweener.Pause();
			}

			if (m_scaleTweener != null) {
				m_scaleTweener.Pause();
			}

			// Renderers and collider stay off for the half-second delay, then are re-enabled just
			// before the enemy goes back into its pool.
			StartCoroutine(AddToPoolCoroutine(0.5f));
		} else {
			Debug.LogWarning("Trying to remove enemy doesn't exist!");
		}
	}

	public void SetGameTime(float gameTime)
	{
		m_gameTime = gameTime;
	}

	protected IEnumerator AddToPoolCoroutine(float sec)
	{
		yield return new WaitForSeconds(sec);
		for(int i = 0; i < m_renderers.Length; i++) {
			m_renderers[i].enabled = true;
		}
		m_collider.enabled = true;
		m_spawner.AddEnemyToPool(this);
	}

	public ENEMY_TYPE EnemyType
	{
		get { return m_enemyType; }
	}

	public float Speed
	{
		get {return m_speed;}
	}

	public Vector2 Velocity
	{
		get {return m_velocity;}
	}

	public bool IsClone
	{
		get {return m_isClone;}
	}

	public bool IsDied
	{
		get {return m_isDied;}
	}

	public bool IsAppeared 
	{
		get { return m_isAppeared; }
	}

	/// <summary>
	/// Scale tween callback; from here on Update applies m_gameTime to movement.
	/// </summary>
	private void OnScaledCompleted()
	{
		m_isAppeared = true;
	}
}
