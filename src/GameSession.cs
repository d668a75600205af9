/*
 * Holds the running score and hit points for one play session, keeping the score in an obscured
 * integer. A cheat detector, started when the session is built, flags the player as a cheater.
 * Every change goes through SetHP or SetScore, so listeners always receive the new value. Reset
 * clears the ads flag, restores HP from GameManager's configured m_hp and zeroes the score.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Detectors;

public class GameSession : Singleton<GameSession> {
	private ObscuredInt m_score;
	private int m_hp;
	
	private bool m_hasWatchAds;
	
	public delegate void GameSessionDelegate(int value);
	public event GameSessionDelegate HPUpdatedCallback;
	public event GameSessionDelegate ScoreUpdatedCallback;
	
	public GameSession()
	{
		ObscuredCheatingDetector.StartDetection(OnCheatDetected);
		
		Debug.Log ("Initialize GameSession");
	}
	
	public override void Reset ()
	{		
		SetHasWatchAds (false);
		ResetHP ();
		SetScore (0);
	}
	
	public void SetHP(int value)
	{
		m_hp = value;
		if (HPUpdatedCallback != null) {
			HPUpdatedCallback(m_hp);
		}
	}
	
	public void ResetHP()
	{
		SetHP (GameManager.Instance.m_hp);
	}
	
	public void IncreaseHP(int value)
	{
		m_hp += value;
		SetHP(m_hp);
	}
	
	public void IncreaseScore(int value)
	{
		m_score += value;
		SetScore(m_score);
	}
	
	public void SetScore(int value)
	{
		m_score = value;
		if (ScoreUpdatedCallback != null) {
			ScoreUpdatedCallback(m_score);
		}
	}
	
	public int GetScore()
	{
		return m_score;
	}
	
	public void SetHasWatchAds(bool value)
	{
		m_hasWatchAds = value;
	}
	
	public bool HasWatchAds()
	{
		return m_hasWatchAds;
	}
	
	private void OnCheatDetected()
	{
		PlayerData.Instance.SetIsCheater(true);
	}
}
