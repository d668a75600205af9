using UnityEngine;

/// <summary>
/// Circles a radius of 60 once per second while its centre drifts outward.
/// </summary>
public class EnemySpiral : Enemy {
	private float m_rotTime;
	private float m_rotDegree;
	private float m_rotDuration;
	private float m_radius;
	private Vector2 m_posOffset;
	private bool m_isInversed;

	protected override void Awake ()
	{
		base.Awake ();
		m_enemyType = ENEMY_TYPE.SPIRAL;
	}

	// Update is called once per frame
	protected override void Update () {
		if (m_isMoving) {

			m_rotTime += Time.deltaTime * m_gameTime / m_rotDuration;
			
			if (m_rotTime > 1f) {
				m_rotTime = 1f;
			}
			
			m_rotDegree = Mathf.Lerp(0f, 360f, m_rotTime);
			
			// Velocity was normalised at init, so m_speed is counted here just once. Base.Update
			// is not called, so m_gameTime is applied here for slow motion; shield drop-off does not apply.
			m_posOffset += m_velocity * m_speed * Time.deltaTime * m_gameTime;
			
			if (m_isInversed) {
				m_rotDegree = -m_rotDegree;
			} 												

			Vector2 location = Vector2.zero;
			location.x = Mathf.Sin (m_rotDegree * Mathf.Deg2Rad) * m_radius + m_posOffset.x;
			location.y = Mathf.Cos (m_rotDegree * Mathf.Deg2Rad) * m_radius + m_posOffset.y;

			m_transform.localPosition = location;
			
			// Clamping first and then resetting at 1 makes the turn end exactly at 360 degrees
			// before it starts over.
			if (m_rotTime == 1f) {
				m_rotTime = 0f;
			}

		}
	}

	public override void InitEnemyProperties (EnemySpawner spawner, float degree, float speed, float shieldDistance, float gameTime)
	{
		base.InitEnemyProperties (spawner, degree, speed, shieldDistance, gameTime);

		m_rotTime = 0;
		m_radius = 60f;
		m_rotDegree = 0f;
		m_rotDuration = 1f;
		m_velocity.Normalize ();
		m_posOffset = Vector2.zero;
		m_isInversed = false;
	}
}
