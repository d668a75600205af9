/*
 * Decides when a power-up appears, which type and tier it gets, and how long its effect lasts, all
 * through one reused PowerUp instance. UpdatePowerUpManager counts turns toward a randomized spawn
 * turn and raises PowerUpSpawnedCallback; GeneratePowerUp then configures and activates the
 * instance. A pickup starts the timer that Update uses to raise the expiring and expired events,
 * and ClearPowerUp stops that timer and schedules the next spawn. Reset must run before spawning,
 * since it builds the unlocked list and the tiers from the player's rank.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PowerUpManager : MonoSingleton<PowerUpManager> {
    public delegate void PowerUpManagerDelegate(PowerUp powerup);
    public event PowerUpManagerDelegate PowerUpSpawnedCallback;
    public event PowerUpManagerDelegate PowerUpCollectedCallback;
    public event PowerUpManagerDelegate PowerUpExpiredCallback;
    public delegate void PowerUpManagerExpiringDelegate(PowerUp powerup, float secLeft);
    public event PowerUpManagerExpiringDelegate PowerUpExpiringCallback;

    public PowerUp m_powerUp;
    public int m_firstSpawnTurn = 10;
    public int m_minSpawnTurn = 20;
    public int m_maxSpawnTurn = 25;
    public int m_spawnAfterLevel;
    public bool m_unlockAll;
    public bool m_unlockMaxTier;
    public int m_refreshPowerListCount = 4;
    public float m_expiringWarningSec = 2f;

    /// <summary>
    /// The hidden arrays are indexed by a POWER_UP_TYPE cast to int.
    /// </summary>
    [HideInInspector]
    public int[] m_powerUnlocks;
    [HideInInspector]
    public int m_maxPowerTier;
    [HideInInspector]
    public float[] m_powerDurations;
    [HideInInspector]
    public int m_tierIncrement;
    [HideInInspector]
    public string[] m_powerNames;
    [HideInInspector]
    public string[] m_powerDescs;

    public POWER_UP_TYPE m_debugPowerType = POWER_UP_TYPE.TOTAL;

    /// <summary>
    /// m_counter counts turns since the last clear, and -1 pauses counting while a power-up is out.
    /// m_time is -1 when no effect is running, otherwise seconds since pickup.
    /// </summary>
    private int m_counter;
    private float m_time;
    private int m_spawnTurn;
    private bool m_isExpiringCalled;
    private bool m_isFirstSpawn;
    /// <summary>
    /// Recently spawned types, which the random pick avoids.
    /// </summary>
    private Queue<POWER_UP_TYPE> m_lastPowerQueue;
    private List<POWER_UP_TYPE> m_unlockedList;
    private POWER_UP_TYPE[] m_powerOrders;
    private int[] m_powerTiers;

	protected override void Awake() {
        m_time = -1f;
        m_isFirstSpawn = true;
        m_lastPowerQueue = new Queue<POWER_UP_TYPE>();
        m_unlockedList = new List<POWER_UP_TYPE>();
        // One tier slot per type, sized from the unlock table.
        m_powerTiers = new int[m_powerUnlocks.Length];
        m_powerUp.OnPowerUpPickedUpCallback += OnPowerUpPickedUpCallback;
		m_powerUp.gameObject.SetActive(false);
        InitPowerOrders();
	}

    private void Update() {
        // m_time keeps growing after expiry until ClearPowerUp sets it back to -1, so the expired
        // event is raised on every frame until then.
        if (m_time >= 0f) {
            m_time += Time.deltaTime;

            // For example, a duration of 10 with a warning of 2 raises the expiring event on the
            // first frame where m_time reaches 8; m_isExpiringCalled limits it to once per pickup.
            if (!m_isExpiringCalled && m_powerUp.PowerDuration - m_time <= m_expiringWarningSec) {
                m_isExpiringCalled = true;
                if (PowerUpExpiringCallback != null) {
                    PowerUpExpiringCallback(m_powerUp, m_expiringWarningSec);
                }
            }

            if (m_time >= m_powerUp.PowerDuration) {
                if (PowerUpExpiredCallback != null) {
                    PowerUpExpiredCallback(m_powerUp);
                }
            }
        }
    }

    public void UpdatePowerUpManager(int level, int score) {
        // Counting starts only from m_spawnAfterLevel. Because of the pre-increment, an
        // m_spawnTurn of 10 fires on the tenth counted call after a clear, and later calls keep
        // counting without firing again.
        if (level >= m_spawnAfterLevel && m_counter >= 0) {
            if (++m_counter == m_spawnTurn) {
                if (PowerUpSpawnedCallback != null) {
                    PowerUpSpawnedCallback(m_powerUp);
                }
            }
        }
    }

    /// <summary>
    /// Returns null and changes nothing when no type is unlocked. Setting m_counter to -1 stops
    /// turn counting until ClearPowerUp.
    /// </summary>
    public PowerUp GeneratePowerUp() {
        if (m_unlockedList.Count > 0) {
            m_counter = -1;
            m_isExpiringCalled = false;
            m_powerUp.gameObject.SetActive(true);
            POWER_UP_TYPE type = MonoSingleton<PlayerData>.Instance.GetNewPowerUnlocked(true);
            // A type returned by PlayerData takes priority over the random choice and leaves the
            // recent-type queue untouched.
            if (type == POWER_UP_TYPE.TOTAL) {
                // Redraws until the type is not among the recent ones, and accepts at once when
                // only one type is unlocked. The trimming below keeps the queue shorter than the
                // unlocked list, so some type is always left to pick.
                while (true) {
                    int random = UnityEngine.Random.Range(0, m_unlockedList.Count);
                    POWER_UP_TYPE powerType = m_unlockedList[random];
                    int tier = GetPowerUpTier(powerType);
                    m_powerUp.SetPowerUp(powerType, GetPowerUpDuration(tier), tier);
                    if (m_unlockedList.Count > 1) {
                        if (!m_lastPowerQueue.Contains(m_powerUp.PowerUpType)) {
                            m_lastPowerQueue.Enqueue(m_powerUp.PowerUpType);
                            break;
                        }
                    }
                    else {
                        break;
                    }
                }

                // For example, with five unlocked types and m_refreshPowerListCount 4, the oldest
                // entry is dropped once four are queued, so the last three stay barred. If the
                // queue reaches the unlocked count first, it is emptied instead.
                if (m_unlockedList.Count > 1) {
                    if (m_lastPowerQueue.Count == m_unlockedList.Count) {
                        m_lastPowerQueue.Clear();
                    }
                    else if (m_lastPowerQueue.Count == m_refreshPowerListCount) {
                        m_lastPowerQueue.Dequeue();
                    }
                }
            }
            else {
                int tier = GetPowerUpTier(type);
                m_powerUp.SetPowerUp(type, GetPowerUpDuration(tier), tier);
            }

            // A debug type overrides whatever was chosen above and always uses the maximum tier.
            if (m_debugPowerType != POWER_UP_TYPE.TOTAL) {
                m_powerUp.SetPowerUp(m_debugPowerType, GetPowerUpDuration(m_maxPowerTier), m_maxPowerTier);
            }

            Debug.Log(GetPowerUpName(m_powerUp.PowerUpType, m_powerUp.Tier) + " spawned");
            return m_powerUp;
        }

        return null;
    }

    public void ClearPowerUp() {
        m_counter = 0;
        m_time = -1f;
        RandomizeSpawnTurn();
    }

    private void RandomizeSpawnTurn() {
        if (!m_isFirstSpawn) {
            // Random.Range with int bounds excludes the upper bound, so the + 1 makes
            // m_maxSpawnTurn reachable; the defaults give 20 to 25.
            m_spawnTurn = UnityEngine.Random.Range(m_minSpawnTurn, m_maxSpawnTurn + 1);
        }
        else {
            m_spawnTurn = m_firstSpawnTurn;
            m_isFirstSpawn = false;
        }

        Debug.Log("Power Up will be spawned at " + m_spawnTurn);
    }

    public override void Reset() {
        // m_isFirstSpawn is set before ClearPowerUp so the next spawn uses m_firstSpawnTurn, and
        // the lists are rebuilt from the current rank before any spawn.
        m_isFirstSpawn = true;
        m_isExpiringCalled = false;
        UpdateUnlockedPowerUpList();
        UpdatePowerUpTierList();
        ClearPowerUp();
        m_lastPowerQueue.Clear();
        m_powerUp.gameObject.SetActive(false);
    }

    /// <summary>
    /// Finds the type and tier that unlock exactly at rank, where tier j unlocks at
    /// m_powerUnlocks[i] + (j - 1) * m_tierIncrement. For example, an unlock of 5 with an increment
    /// of 3 gives tiers 1, 2 and 3 at ranks 5, 8 and 11. The first match in type order wins; with
    /// no match it returns TOTAL and tier 0.
    /// </summary>
    public POWER_UP_TYPE GetUnlockPowerUpType(int rank, out int tier) {
        tier = 0;
        for (int i = 0; i < m_powerUnlocks.Length; ++i) {
            for (int j = 1; j <= m_maxPowerTier; ++j) {
                if (m_powerUnlocks[i] + (j - 1) * m_tierIncrement == rank) {
                    tier = j;
                    return (POWER_UP_TYPE)i;
                }
            }
        }

        return POWER_UP_TYPE.TOTAL;
    }

    public float GetPowerUpDuration(int tier) {
        // Tiers are 1-based, so tier 1 reads index 0; a tier of 0 would read index -1.
        return m_powerDurations[tier - 1];
    }

    public int GetPowerUpTier(POWER_UP_TYPE type) {
        return m_powerTiers[(int)type];
    }

    public POWER_UP_TYPE[] GetPowerOrders(bool updateTierList) {
        if (updateTierList) {
            UpdatePowerUpTierList();
        }
        return m_powerOrders;
    }

    private void UpdateUnlockedPowerUpList() {
        m_unlockedList.Clear();
        int rank = MonoSingleton<PlayerData>.Instance.GetRank();
        for (int i = 0; i < m_powerUnlocks.Length; ++i) {
            if (m_powerUnlocks[i] <= rank || m_unlockAll) {
                m_unlockedList.Add((POWER_UP_TYPE)i);
            }
        }
        Debug.Log("PowerUp Unlocked Count: " + m_unlockedList.Count);
    }

    /// <summary>
    /// Counts the tier thresholds the rank has reached and stops at the first one it has not. In
    /// the same example, rank 9 reaches 5 and 8 but not 11, so the tier is 2. A type still locked
    /// gets 0 unless m_unlockAll raises it to 1.
    /// </summary>
    private void UpdatePowerUpTierList() {
        int rank = MonoSingleton<PlayerData>.Instance.GetRank();
        for (int i = 0; i < m_powerTiers.Length; ++i) {
            if (!m_unlockMaxTier) {
                int tier = 0;
                for (int j = 0; j < m_maxPowerTier; ++j) {
                    if (m_powerUnlocks[i] + (j * m_tierIncrement) <= rank) {
                        tier++;
                    }
                    else {
                        break;
                    }
                }
                if (m_unlockAll && tier == 0) {
                    tier = 1;
                }
                m_powerTiers[i] = tier;
            }
            else {
                m_powerTiers[i] = m_maxPowerTier;
            }
        }
    }

    /// <summary>
    /// Orders types by unlock rank like a selection sort: each pass takes the smallest value above
    /// the previous one. Values of 0 or below, and repeats of a value already taken, are never
    /// chosen, and a pass with no candidate writes type 0.
    /// </summary>
    private void InitPowerOrders() {
        m_powerOrders = new POWER_UP_TYPE[m_powerUnlocks.Length];
        int lastNum = 0;
        for (int i = 0; i < m_powerUnlocks.Length; ++i) {
            int index = 0;
            int min = int.MaxValue;
            for (int j = 0; j < m_powerUnlocks.Length; ++j) {
                if (m_powerUnlocks[j] < min && m_powerUnlocks[j] > lastNum) {
                    min = m_powerUnlocks[j];
                    index = j;
                }
            }
            m_powerOrders[i] = (POWER_UP_TYPE)index;
            lastNum = min;
        }
    }

    public string GetPowerUpName(POWER_UP_TYPE type) {
        return m_powerNames[(int)type];
    }

    public string GetPowerUpName(POWER_UP_TYPE type, int tier) {
        return m_powerNames[(int)type] + " " + UIUtils.GetTierLabel(tier);
    }

    public string GetPowerUpDescription(POWER_UP_TYPE type) {
        return m_powerDescs[(int)type];
    }

    private void OnPowerUpPickedUpCallback(PowerUp power) {
        // Setting m_time to 0 starts the expiry timing in Update.
        m_time = 0f;
        if (PowerUpCollectedCallback != null) {
            PowerUpCollectedCallback(power);
        }
    }
}
