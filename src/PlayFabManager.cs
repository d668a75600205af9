/*
 * Connects the game to PlayFab and keeps the player's PlayFab id and the last fetched
 * leaderboards. Start logs in with the device id, and every successful login (device or Facebook)
 * goes through OnLoggedIn: it records the id, clears the cached boards, fetches the stored top
 * score, and then either resends a pending top score or refreshes all three boards. Every request
 * answers only through the matching event, so callers subscribe before calling and read the cached
 * lists with GetLeaderboardList once a fetched event arrives. A successful top score send
 * refreshes the boards again. Failures are logged and reported as success false with the error
 * code, and the cached lists keep their previous contents.
 */
using UnityEngine;
using System.Collections.Generic;

using PlayFab;
using PlayFab.ClientModels;

public class PlayFabManager : MonoSingleton<PlayFabManager>
{
    // The statistic that holds each player's top score, and the leaderboards ranked by it.
    public const string TOP_SCORE_STAT = "TopScore";

    public delegate void PlayFabManagerScoreDelegate(int score);
    /// <summary>
    /// As raised by RaiseResult, success is true exactly when errorCode is
    /// PlayFabErrorCode.Success.
    /// </summary>
    public delegate void PlayFabManagerResultDelegate(bool success, PlayFabErrorCode errorCode);
    /// <summary>
    /// On failure, list is null and the matching cached list is left as it was.
    /// </summary>
    public delegate void PlayFabManagerLeaderboardDelegate(bool success, List<PlayerLeaderboardEntry> list, PlayFabErrorCode errorCode);
    /// <summary>
    /// pairList is null on failure.
    /// </summary>
    public delegate void PlayFabManagerIDPairDelegate(bool success, List<FacebookPlayFabIdPair> pairList);
    /// <summary>
    /// On success, name is the display name the service accepted; on failure it is the error
    /// message, so listeners must check success before showing it.
    /// </summary>
    public delegate void PlayFabManagerNameDelegate(bool success, string name);

    /// <summary>
    /// Raised only on a successful fetch, with 0 when the player has no top score statistic yet; a
    /// failed fetch is only logged.
    /// </summary>
    public event PlayFabManagerScoreDelegate OnPlayFabPlayerScoreFetchedCallback;
    public event PlayFabManagerResultDelegate OnTopScoreUpdatedCallback;
    public event PlayFabManagerResultDelegate OnFBLinkedCallback;
    public event PlayFabManagerResultDelegate OnLoginWithFBCallback;
    public event PlayFabManagerLeaderboardDelegate OnLeaderboardFetchedCallback;
    public event PlayFabManagerLeaderboardDelegate OnAroundLeaderboardFetchedCallback;
    public event PlayFabManagerLeaderboardDelegate OnFriendLeaderboardFetchedCallback;
    public event PlayFabManagerIDPairDelegate OnPlayFabFBIDPairFetchedCallback;
    public event PlayFabManagerNameDelegate OnPlayerNameUpdatedCallback;

    // Rows asked for the global and around-player boards, and for the friends board on refresh.
    public int m_leaderboardSize = 10;

    /// <summary>
    /// Null until a login succeeds; IsLoggedIn and IsPlayerStat depend on that, and each later
    /// login replaces it.
    /// </summary>
    private string m_playFabId;
    /// <summary>
    /// The three board caches are each replaced by their own successful fetch, set to null by every
    /// login, and left unchanged by a failed fetch.
    /// </summary>
    private List<PlayerLeaderboardEntry> m_globalList;
    private List<PlayerLeaderboardEntry> m_aroundList;
    private List<PlayerLeaderboardEntry> m_friendList;
    /// <summary>
    /// Replaced as a whole on each successful fetch and kept on failure; FindFBIDByPlayFabID
    /// searches only this list.
    /// </summary>
    private List<FacebookPlayFabIdPair> m_fbIdPairList;

    void Start()
    {
        // The same device always sends the same CustomId, so it returns to the same account, and
        // CreateAccount makes one on the first launch.
        LoginWithCustomIDRequest request = new LoginWithCustomIDRequest
        {
            CustomId = SystemInfo.deviceUniqueIdentifier,
            CreateAccount = true
        };
        // A failed login is only logged: no event is raised and nothing retries, so IsLoggedIn
        // stays false until a Facebook login succeeds.
        PlayFabClientAPI.LoginWithCustomID(request, OnLoggedIn, (error) =>
        {
            Debug.LogWarning("PlayFab login failed: " + error.GenerateErrorReport());
        });
    }

    public bool IsLoggedIn
    {
        get { return m_playFabId != null; }
    }

    // score: sent as the top score statistic. markPending: also marks it pending in PlayerData, so a
    // resend survives a failed answer (the pending mark is cleared by whoever hears the success).
    public void UpdateTopScore(int score, bool markPending = false)
    {
        // A cheater's score is never sent.
        if (MonoSingleton<PlayerData>.Instance.GetIsCheater())
        {
            Debug.LogWarning("PlayFab top score not sent: the player is flagged a cheater");
            return;
        }
        if (markPending)
        {
            MonoSingleton<PlayerData>.Instance.SetIsSubmitTopScore(true, score);
        }

        UpdatePlayerStatisticsRequest request = new UpdatePlayerStatisticsRequest
        {
            Statistics = new List<StatisticUpdate> { new StatisticUpdate { StatisticName = TOP_SCORE_STAT, Value = score } }
        };
        // On success the boards are fetched again so they include the new score; the pending mark
        // is not cleared here.
        PlayFabClientAPI.UpdatePlayerStatistics(request, (result) =>
        {
            Debug.Log("PlayFab top score sent: " + score);
            RaiseResult(OnTopScoreUpdatedCallback, null);
            UpdateLeaderboards();
        }, (error) =>
        {
            RaiseResult(OnTopScoreUpdatedCallback, error);
        });
    }

    /// <summary>
    /// The three requests are independent, so their answers can arrive in any order, each raising
    /// only its own event.
    /// </summary>
    public void UpdateLeaderboards()
    {
        GetLeaderboard();
        GetAroundLeaderboard();
        // Here the friends board is the same size as the other two; a direct call to
        // GetFriendLeaderboard chooses its own count.
        GetFriendLeaderboard(m_leaderboardSize);
    }

    public void GetFriendLeaderboard(int maxCount)
    {
        GetFriendLeaderboardRequest request = new GetFriendLeaderboardRequest
        {
            StatisticName = TOP_SCORE_STAT,
            MaxResultsCount = maxCount,
            IncludeFacebookFriends = true
        };
        PlayFabClientAPI.GetFriendLeaderboard(request, (result) =>
        {
            m_friendList = result.Leaderboard;
            RaiseLeaderboard(OnFriendLeaderboardFetchedCallback, m_friendList, null);
        }, (error) =>
        {
            RaiseLeaderboard(OnFriendLeaderboardFetchedCallback, null, error);
        });
    }

    /// <summary>
    /// Returns the cached list itself. It is null before the first fetch, after a login, after
    /// ClearFriendLeaderboardList for FRIENDS, and for any other type value.
    /// </summary>
    public List<PlayerLeaderboardEntry> GetLeaderboardList(LEADERBOARD_TYPE type)
    {
        switch (type)
        {
            case LEADERBOARD_TYPE.GLOBAL:
                return m_globalList;
            case LEADERBOARD_TYPE.AROUND:
                return m_aroundList;
            case LEADERBOARD_TYPE.FRIENDS:
                return m_friendList;
        }
        return null;
    }

    public void ClearFriendLeaderboardList()
    {
        // The next successful friends fetch fills it again; until then GetLeaderboardList gives
        // null for FRIENDS.
        m_friendList = null;
    }

    public bool IsPlayerStat(PlayerLeaderboardEntry entry)
    {
        // False before any login and for a null entry, so rows cannot match the player while the
        // id is unknown.
        return entry != null && m_playFabId != null && entry.PlayFabId == m_playFabId;
    }

    public void LinkWithFacebook(string accessToken)
    {
        LinkFacebookAccountRequest request = new LinkFacebookAccountRequest { AccessToken = accessToken };
        // Linking changes neither the current player id nor the cached boards; friends only appear
        // once GetFriendLeaderboard runs again.
        PlayFabClientAPI.LinkFacebookAccount(request, (result) =>
        {
            Debug.Log("PlayFab account linked with Facebook " + result.FacebookId);
            RaiseResult(OnFBLinkedCallback, null);
        }, (error) =>
        {
            RaiseResult(OnFBLinkedCallback, error);
        });
    }

    // Makes the account that holds this Facebook login the current one.
    public void LoginWithFacebook(string accessToken)
    {
        LoginWithFacebookRequest request = new LoginWithFacebookRequest { AccessToken = accessToken, CreateAccount = true };
        PlayFabClientAPI.LoginWithFacebook(request, (result) =>
        {
            // OnLoggedIn runs first, so the new id is set, the caches are cleared and the score
            // and board requests are sent before OnLoginWithFBCallback listeners run.
            OnLoggedIn(result);
            RaiseResult(OnLoginWithFBCallback, null);
        }, (error) =>
        {
            RaiseResult(OnLoginWithFBCallback, error);
        });
    }

    public void GetPlayFabIDsFromFacebookIDs(List<string> fbIds)
    {
        GetPlayFabIDsFromFacebookIDsRequest request = new GetPlayFabIDsFromFacebookIDsRequest { FacebookIDs = fbIds };
        PlayFabClientAPI.GetPlayFabIDsFromFacebookIDs(request, (result) =>
        {
            m_fbIdPairList = result.Data;
            if (OnPlayFabFBIDPairFetchedCallback != null)
            {
                OnPlayFabFBIDPairFetchedCallback(true, m_fbIdPairList);
            }
        }, (error) =>
        {
            Debug.LogWarning("PlayFab IDs from Facebook IDs failed: " + error.GenerateErrorReport());
            if (OnPlayFabFBIDPairFetchedCallback != null)
            {
                OnPlayFabFBIDPairFetchedCallback(false, null);
            }
        });
    }

    /// <summary>
    /// Linear search that returns the first pair with this PlayFab id, or null when the pairs were
    /// never fetched or the id is not among them.
    /// </summary>
    public string FindFBIDByPlayFabID(string playFabId)
    {
        if (m_fbIdPairList != null)
        {
            for (int i = 0; i < m_fbIdPairList.Count; i++)
            {
                if (m_fbIdPairList[i].PlayFabId == playFabId)
                {
                    return m_fbIdPairList[i].FacebookId;
                }
            }
        }
        return null;
    }

    public void UpdateUserDisplayName(string name)
    {
        UpdateUserTitleDisplayNameRequest request = new UpdateUserTitleDisplayNameRequest { DisplayName = name };
        PlayFabClientAPI.UpdateUserTitleDisplayName(request, (result) =>
        {
            if (OnPlayerNameUpdatedCallback != null)
            {
                OnPlayerNameUpdatedCallback(true, result.DisplayName);
            }
        }, (error) =>
        {
            Debug.LogWarning("PlayFab display name not updated: " + error.GenerateErrorReport());
            if (OnPlayerNameUpdatedCallback != null)
            {
                OnPlayerNameUpdatedCallback(false, error.ErrorMessage);
            }
        });
    }

    private void OnLoggedIn(LoginResult result)
    {
        m_playFabId = result.PlayFabId;
        // Boards from the previous account are dropped so they are not shown or checked with
        // IsPlayerStat against the new id.
        m_globalList = m_aroundList = m_friendList = null;
        Debug.Log("PlayFab logged in: " + m_playFabId + (result.NewlyCreated ? " (new account)" : ""));

        // The score fetch runs whatever branch follows and raises
        // OnPlayFabPlayerScoreFetchedCallback on its own.
        FetchPlayerScore();

        // A top score whose sending never got its answer goes again; its answer refreshes the boards.
        PlayerData playerData = MonoSingleton<PlayerData>.Instance;
        // The cheater check repeats the one in UpdateTopScore so that a cheater with a pending
        // score takes the else branch. Otherwise UpdateTopScore would return early and the boards
        // would not be refreshed after this login.
        if (playerData.IsSubmittingScore() && !playerData.GetIsCheater())
        {
            // markPending stays false because the pending mark is already set.
            UpdateTopScore(playerData.GetTopScore());
        }
        else
        {
            UpdateLeaderboards();
        }
    }

    private void FetchPlayerScore()
    {
        GetPlayerStatisticsRequest request = new GetPlayerStatisticsRequest { StatisticNames = new List<string> { TOP_SCORE_STAT } };
        PlayFabClientAPI.GetPlayerStatistics(request, (result) =>
        {
            // Stays 0 when the answer has no such statistic, as for a new account; if a name were
            // repeated, the last match would win.
            int score = 0;
            for (int i = 0; i < result.Statistics.Count; i++)
            {
                if (result.Statistics[i].StatisticName == TOP_SCORE_STAT)
                {
                    score = result.Statistics[i].Value;
                }
            }

            Debug.Log("PlayFab player score fetched: " + score);
            if (OnPlayFabPlayerScoreFetchedCallback != null)
            {
                OnPlayFabPlayerScoreFetchedCallback(score);
            }
        }, (error) =>
        {
            Debug.LogWarning("PlayFab player score not fetched: " + error.GenerateErrorReport());
        });
    }

    private void GetLeaderboard()
    {
        GetLeaderboardRequest request = new GetLeaderboardRequest
        {
            StatisticName = TOP_SCORE_STAT,
            StartPosition = 0,
            MaxResultsCount = m_leaderboardSize
        };
        PlayFabClientAPI.GetLeaderboard(request, (result) =>
        {
            m_globalList = result.Leaderboard;
            RaiseLeaderboard(OnLeaderboardFetchedCallback, m_globalList, null);
        }, (error) =>
        {
            RaiseLeaderboard(OnLeaderboardFetchedCallback, null, error);
        });
    }

    private void GetAroundLeaderboard()
    {
        GetLeaderboardAroundPlayerRequest request = new GetLeaderboardAroundPlayerRequest
        {
            StatisticName = TOP_SCORE_STAT,
            MaxResultsCount = m_leaderboardSize
        };
        PlayFabClientAPI.GetLeaderboardAroundPlayer(request, (result) =>
        {
            m_aroundList = result.Leaderboard;
            RaiseLeaderboard(OnAroundLeaderboardFetchedCallback, m_aroundList, null);
        }, (error) =>
        {
            RaiseLeaderboard(OnAroundLeaderboardFetchedCallback, null, error);
        });
    }

    // error null: the request succeeded.
    private void RaiseResult(PlayFabManagerResultDelegate callback, PlayFabError error)
    {
        if (error != null)
        {
            Debug.LogWarning("PlayFab request failed: " + error.GenerateErrorReport());
        }
        if (callback != null)
        {
            // For example, an error with code NameNotAvailable gives callback(false,
            // NameNotAvailable), and a null error gives callback(true, Success).
            callback(error == null, error == null ? PlayFabErrorCode.Success : error.Error);
        }
    }
    private void RaiseLeaderboard(PlayFabManagerLeaderboardDelegate callback, List<PlayerLeaderboardEntry> list, PlayFabError error)
    {
        if (error != null)
        {
            Debug.LogWarning("PlayFab leaderboard not fetched: " + error.GenerateErrorReport());
        }
        if (callback != null)
        {
            // The list passed on failure is null, so listeners get (false, null, code).
            callback(error == null, list, error == null ? PlayFabErrorCode.Success : error.Error);
        }
    }
}
