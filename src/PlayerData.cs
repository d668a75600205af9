/*
 * Reads and writes the player's progress through ObscuredPrefs: name, top score, rank and
 * experience, save version, ad removal, unlocked power-ups, reminder states, and a flag written
 * when stored prefs are detected as altered. Each write is followed by Save, except in
 * UpdateSaveVersion. The play counter used for ad frequency lives only in memory and starts at
 * zero each launch. Start subscribes to PlayFabManager so that a higher online score overwrites
 * the local top score.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class PlayerData : MonoSingleton<PlayerData> {
	public const int DEFAULT_SAVE_VERSION = 0;
	public const int SAVE_VERSION = 2;

	[HideInInspector]
	public int[] m_expReqList;
	public int[] m_badgeReqList;

	private ObscuredString m_playerName;
	private bool m_isFirstTime;
	private bool m_isAdsTemporaryDisabled;

	private ObscuredInt m_totalPlays;

	public PlayerData() : base() {
		// Nothing to construct
	}

	protected override void Awake() {
		base.Awake();

		// Setup events listener
		ObscuredPrefs.onAlterationDetected += OnCheatDetected;

		m_playerName = ObscuredPrefs.GetString("player_name", Global.DEFAULT_PLAYER_NAME);
		m_totalPlays = 0;
		m_isFirstTime = true;

		Debug.Log("PlayerData initialized");
	}

	private void Start() {
		MonoSingleton<PlayFabManager>.Instance.OnPlayFabPlayerScoreFetchedCallback += OnPlayerScoreFetchedCallback;
	}

	/// <summary>
	/// Ranks start at 1 and read index rank - 1. A rank beyond the list reuses the last entry; for
	/// example, with 10 entries, rank 12 reads index 9. A rank of 0 or below is out of range.
	/// </summary>
	public int GetExpRequired(int rank) {
		if(rank > m_expReqList.Length) {
			// Reached max level
			return m_expReqList[m_expReqList.Length - 1];
		}
		return m_expReqList[rank-1];
	}

	public int GetUnlockBadge(int rank) {
		for(int i = 0; i < m_badgeReqList.Length; ++i) {
			if(m_badgeReqList[i] == rank) {
				return i;
			}
		}
		return -1;
	}

	public int GetBadgeRequiredRank(int badgeIndex) {
		return m_badgeReqList[badgeIndex];
	}

	public int GetExp() {
		return ObscuredPrefs.GetInt("player_exp", 0);
	}

	public float GetCurrentExpPercent() {
		return (float)GetExp() / (float)GetExpRequired(GetRank());
	}

	public bool GetIsNameUpdated() {
		return m_playerName != Global.DEFAULT_PLAYER_NAME;
	}

	public string GetPlayerName() {
		return m_playerName;
	}

	public int GetTopScore() {
		return ObscuredPrefs.GetInt("top_score", 0);
	}

	public int GetRank() {
		return ObscuredPrefs.GetInt("player_rank", 1);
	}

	public int GetSaveVersion() {
		return ObscuredPrefs.GetInt("save_version", DEFAULT_SAVE_VERSION);
	}

	public void UpdateSaveVersion() {
		ObscuredPrefs.SetInt("save_version", SAVE_VERSION);
	}

	public bool SetTopScore(int score, bool force = false) {
		if(force || GetTopScore() < score) {
			ObscuredPrefs.SetInt("top_score", score);
			ObscuredPrefs.Save();

			Debug.Log("New Top Score: " + score);

			return true;
		}
		return false;
	}

	public bool IsSubmittingScore() {
		// Only the key's presence marks a pending submission; the stored score value is not read
		// here.
		return ObscuredPrefs.HasKey("submitting_top_score");
	}

	public void SetIsSubmitTopScore(bool submitting, int highscore = 0) {
		if(submitting) {
			ObscuredPrefs.SetInt("submitting_top_score", highscore);
		}else{
			ObscuredPrefs.DeleteKey("submitting_top_score");
		}
		ObscuredPrefs.Save();
	}

	public bool GetNeedShowAds() {
		// Trace: the first IncreaseTotalPlays call only clears m_isFirstTime, so the count stays 0
		// and ads are due. Calls two to four raise the count to 1 through 3 and return false, and
		// the fifth reaches 4 and returns true again. A count of 0 returns true even when ads are
		// temporarily disabled.
		if((int)m_totalPlays == 0) return true;

		if(m_isAdsTemporaryDisabled) {
			return false;
		}

		return (int)m_totalPlays >= 4;
	}

	public void SetIsAdsTemporaryDisabled(bool value) {
		m_isAdsTemporaryDisabled = value;
	}

	public void ResetAdsCount() {
		m_totalPlays = 0;
	}

	public bool GetIsRemoveAds() {
		return ObscuredPrefs.GetBool("remove_ads", false);
	}

	public void SetIsRemoveAds(bool value) {
		ObscuredPrefs.SetBool("remove_ads", value);

		ObscuredPrefs.Save();
	}

	public void SetPlayerName(string value) {
		m_playerName = value;

		ObscuredPrefs.SetString("player_name", m_playerName);
		ObscuredPrefs.Save();
	}

	public void IncreaseTotalPlays() {
		if(!m_isFirstTime) {
			m_totalPlays++;
		}else{
			m_isFirstTime = false;
		}
	}

	/// <summary>
	/// Gains the exp.
	/// </summary>
	/// <returns>The number of Ranks that has been gained</returns>
	/// <param name="value">Value.</param>
	public int GainExp(int value) {
		// Doubling happens before the rank loop, so it also speeds up rank gains.
		if(GetIsRemoveAds()) value *= 2; // X2 Exp give if user remove ads

		Debug.Log("EXP Gained: " + value);

		int prevRank = GetRank();
		int currentRank = prevRank;
		int currentExp = GetExp();
		currentExp += value;
		// Carries leftover exp through as many ranks as it covers. For example, rank 1 with 50 exp
		// gains 100, with requirements 100 then 200: the total of 150 drops to 50 at rank 2, which
		// is under 200, so one rank is returned. Every requirement must be positive for the loop
		// to end.
		while(currentExp >= GetExpRequired(currentRank)) {
			currentExp -= GetExpRequired(currentRank);
			currentRank += 1;
		}

		ObscuredPrefs.SetInt("player_rank", currentRank);
		ObscuredPrefs.SetInt("player_exp", currentExp);
		ObscuredPrefs.Save();

		Debug.Log("New Exp requires for Rank " + currentRank + " = "+ GetExpRequired(currentRank));

		return currentRank - prevRank;
	}

	public void SetNewUnlockedPower(POWER_UP_TYPE type) {
		ObscuredPrefs.SetInt("new_power_unlocked", (int)type);
		ObscuredPrefs.Save();
	}

	public POWER_UP_TYPE GetNewPowerUnlocked(bool delete = true) {
		// TOTAL stands for nothing stored, since the default of -1 fails the check. Deleting by
		// default makes each unlock readable only once.
		POWER_UP_TYPE type = POWER_UP_TYPE.TOTAL;
		int t = ObscuredPrefs.GetInt("new_power_unlocked", -1);
		if(t >= 0) {
			type = (POWER_UP_TYPE)t;
		}

		if(delete) {
			ObscuredPrefs.DeleteKey("new_power_unlocked");
			ObscuredPrefs.Save();	
		}
		
		return type;
	}

	#region Reminders
	public void SetRatedUs(REMINDER_STATE state) {
		ObscuredPrefs.SetInt("rated_us", (int)state);
		ObscuredPrefs.Save();
	}

	public REMINDER_STATE GetRatedUs() {
		return (REMINDER_STATE)ObscuredPrefs.GetInt("rated_us", (int)REMINDER_STATE.NONE);
	}

	public void SetIAPReminder(REMINDER_STATE state) {
		ObscuredPrefs.SetInt("iap_reminder", (int)state);
		ObscuredPrefs.Save();
	}

	public REMINDER_STATE GetIAPReminder() {
		return (REMINDER_STATE)ObscuredPrefs.GetInt("iap_reminder", (int)REMINDER_STATE.NONE);
	}
	#endregion

	#region Anti-Cheat
	public bool GetIsCheater() {
		return ObscuredPrefs.GetBool("_follow_social_", false);
	}

	public void SetIsCheater(bool value) {
		// Overwrite the top score, set to 0 to void any score this user made
		if(value) SetTopScore(0, true);

		ObscuredPrefs.SetBool("_follow_social_", value);
		ObscuredPrefs.Save();
	}
	#endregion

	private void OnPlayerScoreFetchedCallback(int score) {
		// SetTopScore repeats the comparison and saves, so a lower or equal online score changes
		// nothing.
		if(GetTopScore() < score) {
			SetTopScore(score);
			Debug.Log("Updated local highscore from online");
		}
	}

	#region On events
	private void OnCheatDetected() {
		SetIsCheater(true);
	}
	#endregion
}
