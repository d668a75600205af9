/*
 * Tracks the current index into a list of LevelData and decides when to advance. Awake clamps the
 * configured start index, and Reset and SetLevelIndex load the next level's m_targetScore as the
 * target. CheckNextLevel moves up one level once the count it is given reaches that target, except
 * in test mode or on the last level.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : MonoBehaviour {
    public int m_startLevelIndex;
    public List<LevelData> m_levelList;

    private int m_levelIndex = 0;
    private int m_nextTargetScore = 0;
    private bool m_isTestMode;

    private void Awake() {
        // With 5 levels and a start index of 7, the start index becomes 4.
        if(m_startLevelIndex >= m_levelList.Count) {
            m_startLevelIndex = m_levelList.Count - 1;
        }
        m_levelIndex = m_startLevelIndex;
    }

    public void Reset() {
        SetLevelIndex(m_startLevelIndex);
    }

    public void SetLevelIndex(int index) {
        if (index < m_levelList.Count) {
            m_levelIndex = index;
            UpdateNextTargetScore();
        }
        else {
            Debug.LogWarning("Level Index exceeds total levels");
        }
    }

    public bool CheckNextLevel(int score) {
        if(m_isTestMode) {
            return false;
        }

        if(GetIsMaxLevel()) {
            return false;
        }

        // Advances at most one level per call, even if the count passes several targets.
        if(score >= m_nextTargetScore) {
            m_levelIndex++;
            UpdateNextTargetScore();
            return true;
        }
        return false;
    }

    public int GetCurrentLevel() {
        return m_levelIndex + 1;
    }

    public int GetLevelIndex() {
        return m_levelIndex;
    }

    public bool GetIsMaxLevel() {
        // True on the last index; for example, index 4 of 5 levels.
        return (m_levelIndex + 1) == m_levelList.Count;
    }

    public LevelData GetLevelData() {
        return m_levelList[m_levelIndex];
    }

    public void _SetTestMode(bool value) {
        m_isTestMode = value;
    }

    public void _NextLevel() {
        int newIndex = m_levelIndex + 1;
        // Wraps around, so the next level after the last is index 0.
        if(newIndex == m_levelList.Count) {
            newIndex = 0;
        }
        SetLevelIndex(newIndex);
    }

    public void _PrevLevel() {
        int newIndex = m_levelIndex - 1;
        if(newIndex < 0) {
            newIndex = m_levelList.Count - 1;
        }
        SetLevelIndex(newIndex);
    }

    public void UpdateNextTargetScore() {
        int newIndex = m_levelIndex + 1;
        // On the last level the previous target is kept, and CheckNextLevel stops there through
        // GetIsMaxLevel.
        if (newIndex < m_levelList.Count) {
            m_nextTargetScore = m_levelList[newIndex].m_targetScore;
        }
        else {
            Debug.Log("Reaches max level");
        }
    }
}
