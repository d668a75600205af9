/*
 * Spawns groups of enemies on a timer from per-type pools. Each group's type, count, speed and
 * shield chance come from the current LevelData. Every live enemy is tracked, so slow motion,
 * removal and Reset reach all of them. SetSpawnerAttribute must supply level data and the world
 * radius before SetIsSpawning(true), since Update draws each next delay from that data. Enemies
 * call RemoveEnemy and AddEnemyToPool when they deactivate, and a splitter calls SpawnClones when
 * it dies.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemySpawner : MonoBehaviour {
	public List<GameObject> m_enemyPrefabs;

	public int m_maxEnemyType = 5;
	public int m_minSpawnGap = 10;
	public int m_maxSpawnGapPerUnit = 30;

	public float m_slowGameTime = 0.2f;
	public float m_shieldDistance = 0.4f;
	public float m_frenzyModeBoostSpawnTime = 0.7f;

	private float m_spawnDelay;

	private MonoPool<Enemy>[] m_enemyPools;
	private List<Enemy> m_enemyList;

	private float m_time;
	private bool m_start;

	private int m_totalSpawned;

	private float m_gameTime;
	private float m_spawnGameTime;

	private int m_shieldEnemyCount;

	private LevelData m_levelData;

	private float m_worldRadius;

	private float m_spawnTime;

	public delegate void EnemySpawnerDelegate(int totalEnemySpawned);
	public event EnemySpawnerDelegate EnemySpawnedCallback;

	// Use this for initialization
	private void Awake () {
		m_enemyList = new List<Enemy>();
		m_time = 0f;

		m_gameTime = 1f;
		m_spawnGameTime = 1f;

		m_totalSpawned = 0;
		m_shieldEnemyCount = 0;
		
		int length = (int)ENEMY_TYPE.COUNT;
		m_enemyPools = new MonoPool<Enemy>[length];
		for (int i = 0; i < length; i++) {
			MonoPool<Enemy> pool = new MonoPool<Enemy>();
			// Pools are indexed by ENEMY_TYPE value, so m_enemyPrefabs needs one prefab per type,
			// in enum order.
			pool.Init(m_enemyPrefabs[i], 50, transform, transform);
			m_enemyPools[i] = pool;
		}

		SetIsSpawning (false);
		SetIsFrenzyMode (false);
	}
	
	// Update is called once per frame
	private void Update () {
		if (m_start) {
			// Progress is counted in spawn delays, so a spawn falls due after m_spawnDelay ×
			// m_spawnTime / m_spawnGameTime seconds. A 2 s delay gives 2 s normally, 1.4 s in
			// frenzy mode and 5 s in slow motion at 0.4.
			m_time += (Time.deltaTime / m_spawnDelay) * m_spawnGameTime;
			if (m_time >= m_spawnTime) {
				Spawn();
				// Subtracting keeps any overshoot so the timing does not drift; a fresh delay is
				// drawn after each spawn.
				m_time -= m_spawnTime;
				m_spawnDelay = m_levelData.m_spawnDelayRange.GetRandomValue(1);
			}
		}
	}

	public void SetIsSlowMo(bool value)
	{
		if (value) {
			m_gameTime = m_slowGameTime;
			// Spawning slows half as much as movement: enemies run at 0.2 and the spawn timer at
			// 0.4.
			m_spawnGameTime = m_slowGameTime * 2;
		} else {
			m_gameTime = 1f;
			m_spawnGameTime = 1f;
		}
		for (int i = 0; i < m_enemyList.Count; i++) {
			m_enemyList[i].SetGameTime (m_gameTime);
		}
	}

	public void SetIsFrenzyMode(bool value)
	{
		if (value) {
			m_spawnTime = m_frenzyModeBoostSpawnTime;
		} else {
			m_spawnTime = 1f;
		}
		Debug.Log ("Frenzy Mode: " + value);
	}

	public void SetIsSpawning(bool value)
	{
		m_start = value;
	}

	public void SetSpawnerAttribute(LevelData data, float worldRadius)
	{
		m_worldRadius = worldRadius;
		m_levelData = data;
		m_spawnDelay = m_levelData.m_spawnDelayRange.GetRandomValue(1);
	}

	public void Spawn()
	{
		EnemyData data = m_levelData.GetRandomEnemyData();
		int spawnCount = data.m_multiSpawnRange.GetRandomValue();

		List<int> spawnedAngles = new List<int>(spawnCount);

		for(int i = 0; i < spawnCount; i++) {
			Enemy obj = m_enemyPools[(int)data.m_enemyType].Get();
			obj.transform.localPosition = Vector3.zero;

			// The allowed spread grows with the group size. In a group of three, each new angle
			// must be 10 to 90 degrees from every earlier one in the group.
			int degree = GetRandomDegree(spawnedAngles, m_minSpawnGap, spawnCount * m_maxSpawnGapPerUnit);

			bool withShield = data.HasShield();
			if (withShield) {
				// Caps the live shielded enemies at the level data's maximum; RemoveEnemy gives
				// the slot back.
				if (m_shieldEnemyCount < data.m_maxShieldCount) {
					m_shieldEnemyCount++;
				} else {
					withShield = false;
				}
			}

			float shieldDistance = 0f;
			if (withShield) {
				shieldDistance = m_shieldDistance;
			}

			obj.InitEnemyProperties(this, degree, data.m_speed, shieldDistance, m_gameTime);
			obj.SetIsClone(false);
			obj.Activate();

			m_enemyList.Add(obj);
			spawnedAngles.Add(degree);
		}

		m_totalSpawned += spawnCount;

		if (EnemySpawnedCallback != null) {
			EnemySpawnedCallback(m_totalSpawned);
		}
	}

	public void SpawnClones(Vector3 location, float speed, float degree)
	{
		float[] degrees = {degree + 30f, degree - 30f};
		for(int i = 0; i < 2; i++) {
			Enemy obj = m_enemyPools[(int)ENEMY_TYPE.NORMAL].Get();
			Vector2 heading = GameUtils.CalculateHeading(degrees[i]);
			// Each clone starts half as far from the origin as the dead enemy, along its own
			// heading 30 degrees to either side.
			obj.transform.localPosition = heading * location.magnitude * 0.5f;

			obj.InitEnemyProperties(this, degrees[i], speed, 0f, m_gameTime);
			obj.SetIsClone(true);
			obj.Activate();

			m_enemyList.Add(obj);
		}
	}

	public void Reset()
	{
		for (int i = 0; i < m_enemyList.Count; i++) {
			// Enemies are returned straight to their pools here, skipping Deactivate and its
			// delay, and the list is cleared afterwards.
			AddEnemyToPool(m_enemyList[i]);
		}

		m_gameTime = 1f;
		m_spawnGameTime = 1f;
		m_shieldEnemyCount = 0;
		m_time = 0f;
		m_totalSpawned = 0;

		m_enemyList.Clear();

		SetIsFrenzyMode (false);
		SetIsSlowMo (false);
	}

	public bool RemoveEnemy(Enemy enemy)
	{
		int index = m_enemyList.IndexOf(enemy);
		if (index >= 0) {
			// The shield count drops only while the enemy's shield still reports activated, and it
			// is clamped at zero.
			if (enemy.HasShield()) {
				if (--m_shieldEnemyCount < 0) {
					m_shieldEnemyCount = 0;
					Debug.LogWarning("Shield Enemy < 0: This shouldn't be happened at all!");
				}
			}
			m_enemyList.RemoveAt(index);
		}
		return index >= 0;
	}

	public void AddEnemyToPool(Enemy enemy)
	{
		m_enemyPools[(int)enemy.EnemyType].Add(enemy);
	}

	private int GetRandomDegree(List<int> currList, int minGap, int maxGap)
	{
		// Rejection sampling: up to 2000 random angles are tried against the plain absolute
		// difference to each earlier angle. If none fits, an unconstrained angle is returned.
		if (currList.Count > 0) {

			int looper = 0;
			while (true) {
				if (++looper > 2000) {
					Debug.LogWarning("Loop exceeded limits");
					break;
				}

				int rand = GameUtils.GetRandomCircleDegree();

				bool foundMatch = true;
				for(int i = 0; i < currList.Count; i++) {
					float dist = Mathf.Abs(currList[i] - rand);

					if (dist < minGap || dist > maxGap) {
						foundMatch = false;
						break;
					}
				}

				if (foundMatch) {
					return rand;
				}
			}

			return GameUtils.GetRandomCircleDegree();

		} else {
			return GameUtils.GetRandomCircleDegree();
			
		}
	}

	public float WorldRadius
	{
		get {return m_worldRadius;}
	}

	public List<Enemy> EnemyList
	{
		get {return m_enemyList;}
	}
}
