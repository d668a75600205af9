/*
 * Wraps Unity's Social API, backed by Google Play Games, as a singleton. Awake activates the Play
 * Games platform and immediately starts authenticating the local user. OnUserAuthenticated
 * forwards the result to OnGSAuthenticated. Every UI and reporting method first checks
 * authentication and only logs and returns when it is missing, so calls made before authentication
 * finishes are dropped.
 */
using UnityEngine;

using UnityEngine.SocialPlatforms;
using GooglePlayGames;

public class GSManager : MonoSingleton<GSManager>
{
    public delegate void GSManagerDelegate(bool success, ILocalUser user);
    public event GSManagerDelegate OnGSAuthenticated;

    protected override void Awake()
    {
        base.Awake();

        // recommended for debugging:
        PlayGamesPlatform.DebugLogEnabled = true;

        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();

        // authenticate user:
        Social.localUser.Authenticate(OnUserAuthenticated);
    }

    public bool IsAuthenticated
    {
        get { return Social.localUser.authenticated; }
    }
    public string Username
    {
        get { return Social.localUser.userName; }
    }
    public string UserId
    {
        get { return Social.localUser.id; }
    }

    public void ShowAchievementUI()
    {
        if (!IsAuthenticated)
        {
            Debug.Log("User isn't authenticated!");
            return;
        }

        Social.ShowAchievementsUI();
    }
    public void ShowLeaderboardUI()
    {
        if (!IsAuthenticated)
        {
            Debug.Log("User isn't authenticated!");
            return;
        }

        Social.ShowLeaderboardUI();
    }
    /// <summary>
    /// Progress goes straight to Social.ReportProgress. The default of 100 reports the achievement
    /// as fully complete.
    /// </summary>
    public void ReportAchievement(string id, double progress = 100.0f)
    {
        if (!IsAuthenticated)
        {
            Debug.Log("User isn't authenticated!");
            return;
        }
        
        Social.ReportProgress(id, progress, null);
    }
    public void ReportScore(long score, string boardId)
    {
        if (!IsAuthenticated)
        {
            Debug.Log("User isn't authenticated!");
            return;
        }

        // The completion callback is null, so whether the report succeeded is never observed here.
        Social.ReportScore(score, boardId, null);
    }
    
    // EVENT:
    private void OnUserAuthenticated(bool success)
    {
        if (success)
        {
            Debug.Log("Successfully authenticated " + Social.localUser.userName);
        }
        else
        {
            Debug.LogWarning("Failed to authenticate!");
        }

        // Raised on both outcomes. It passes Social.localUser so listeners can read its name and
        // id.
        if (OnGSAuthenticated != null)
        {
            OnGSAuthenticated(success, Social.localUser);
        }
    }
}
