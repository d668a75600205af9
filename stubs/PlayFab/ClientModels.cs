// Stand-in for the PlayFab client SDK's request and result models (PlayFab.ClientModels): the requests the
// game's PlayFabManager sends and the answers the PlayFab stand-in (PlayFabClientAPI) fills in.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest { public string CustomId; public bool CreateAccount; }
    public class LoginWithFacebookRequest { public string AccessToken; public bool CreateAccount; }
    /// <summary>
    /// This stub's LoginResult carries only the id and the new-account flag; the SDK's LoginResult
    /// also carries a session ticket and other fields.
    /// </summary>
    public class LoginResult { public string PlayFabId; public bool NewlyCreated; }

    public class LinkFacebookAccountRequest { public string AccessToken; }
    public class LinkFacebookAccountResult { public string FacebookId; }

    public class GetPlayFabIDsFromFacebookIDsRequest { public List<string> FacebookIDs; }
    public class GetPlayFabIDsFromFacebookIDsResult { public List<FacebookPlayFabIdPair> Data; }
    public class FacebookPlayFabIdPair { public string FacebookId; public string PlayFabId; }

    public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult { public string DisplayName; }

    public class StatisticUpdate { public string StatisticName; public int Value; }
    public class StatisticValue { public string StatisticName; public int Value; }
    public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult { }
    public class GetPlayerStatisticsRequest { public List<string> StatisticNames; }
    public class GetPlayerStatisticsResult { public List<StatisticValue> Statistics; }

    public class GetLeaderboardRequest { public string StatisticName; public int StartPosition; public int? MaxResultsCount; }
    public class GetLeaderboardAroundPlayerRequest { public string StatisticName; public int? MaxResultsCount; }
    public class GetFriendLeaderboardRequest { public string StatisticName; public int? MaxResultsCount; public bool IncludeFacebookFriends; }
    public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class GetLeaderboardAroundPlayerResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class GetFriendLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class PlayerLeaderboardEntry { public string PlayFabId; public string DisplayName; public int StatValue; public int Position; }
}
