/*
 * Moves like the base enemy and each frame adds a push of sin(time × 10) × 600 × deltaTime along
 * the direction of degree plus GameUtils.SPRITE_ROT_OFFSET. Summed over frames, this swings it
 * between 0 and 120 units off its straight path, one cycle about every 0.63 seconds.
 */
using UnityEngine;

public class EnemySin : Enemy {
	private float m_frequency;
	private float m_magnitude;
	private float m_time;
	private float m_degreeInRad;

	protected override void Awake ()
	{
		base.Awake ();
		m_enemyType = ENEMY_TYPE.SIN_WAVE;
	}
	
	// Update is called once per frame
	protected override void Update () {
		if (m_isMoving) {
			base.Update();
			
			// m_time and the wave offset use Time.deltaTime without m_gameTime, so slow motion
			// does not slow the wave.
			m_time += Time.deltaTime;
			Vector3 position = m_transform.localPosition;
			
			position.x += (Mathf.Cos(m_degreeInRad) * (Mathf.Sin( m_time * m_frequency) * (m_magnitude * Time.deltaTime)));
			position.y += (Mathf.Sin(m_degreeInRad) * (Mathf.Sin( m_time * m_frequency) * (m_magnitude * Time.deltaTime)));
			
			m_transform.localPosition = position;
		}
	}
	
	public override void InitEnemyProperties (EnemySpawner spawner, float degree, float speed, float shieldDistance, float gameTime)
	{
		base.InitEnemyProperties (spawner, degree, speed, shieldDistance, gameTime);
		
		m_time = 0f;
		m_frequency = 10f;
		m_magnitude = 600f;
		m_degreeInRad = (degree + GameUtils.SPRITE_ROT_OFFSET) * Mathf.Deg2Rad;
	}
}
