/*
 * Serializable level settings: a score target, a spawn delay range and a list of enemy types, each
 * with its own spawn count range, speed and shield odds.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EnemyData
{
    public ENEMY_TYPE m_enemyType;
    public RangeValueInt m_multiSpawnRange;
    public int m_speed;
    public int m_shieldChance;
    public int m_maxShieldCount;

    public bool HasShield() {
        // Range(0, 100) gives 0 to 99, so rand is 1 to 100. A chance of 25 matches 25 of the 100
        // values. A chance of 0 never matches, and 100 or more always does.
        int rand = UnityEngine.Random.Range (0, 100) + 1;

        if (rand <= m_shieldChance) return true;
        else return false;
    }
}

[System.Serializable]
public class LevelData {
    public int m_targetScore;
    public RangeValueFloat m_spawnDelayRange;
    public List<EnemyData> m_enemyDataList;

    public EnemyData GetRandomEnemyData() {
        // Uniform pick over the list. An empty list makes the index out of range.
        var rand = UnityEngine.Random.Range (0, m_enemyDataList.Count);
        return m_enemyDataList[rand];
    }
}
