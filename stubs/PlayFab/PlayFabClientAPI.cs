// Stand-in for the PlayFab client SDK (PlayFab): the game's PlayFab title, with its players (custom id, linked
// Facebook id and token, display name, statistics) kept in playfab.json in the engine's data folder, read and
// written on every call, so phones whose folders link one such file fill one board. Each call answers through
// its result or error callback on a later frame (PlayFab.Internal.PlayFabHttp). Facebook access tokens are
// checked with the Facebook stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using PlayFab.ClientModels;
using PlayFab.Internal;
using UnityEngine;

namespace PlayFab
{
    public enum PlayFabErrorCode
    {
        Success, InvalidParams, NotAuthenticated, FacebookAPIError, AccountAlreadyLinked,
        LinkedAccountAlreadyClaimed, NameNotAvailable
    }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public PlayFabError(PlayFabErrorCode error, string message) { Error = error; ErrorMessage = message; }
        public string GenerateErrorReport() { return Error + ": " + ErrorMessage; }
    }

    public static class PlayFabClientAPI
    {
        class Failure : Exception { public readonly PlayFabError Error; public Failure(PlayFabErrorCode c, string m) { Error = new PlayFabError(c, m); } }

        static string s_playFabId; // the logged-in player of this client
        static PlayFabClientAPI() { EngineHost.Resetting += () => s_playFabId = null; }

        // Runs a request against the stored players (me: the logged-in one) and queues its answer.
        static void Call<T>(bool needsLogin, Func<List<PlayerRecord>, PlayerRecord, T> work, Action<T> onResult, Action<PlayFabError> onError)
        {
            List<PlayerRecord> players = TitleStore.Load();
            PlayerRecord me = players.Find(p => p.PlayFabId == s_playFabId);
            PlayFabError error = null;
            T result = default(T);
            try
            {
                // In this stub, a call that needs a login and has none reaches the error callback
                // with NotAuthenticated; the SDK throws a PlayFabException (NotLoggedIn) at once
                // and sends nothing.
                if (needsLogin && me == null) throw new Failure(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
                result = work(players, me);
                TitleStore.Save(players);
            }
            catch (Failure f) { error = f.Error; }
            PlayFabHttp.Enqueue(() => { if (error == null) { if (onResult != null) onResult(result); } else if (onError != null) onError(error); });
        }

        // The game always asks to create the account, so a player not found is a new one.
        static LoginResult Login(List<PlayerRecord> players, PlayerRecord player, Action<PlayerRecord> bind)
        {
            // Neither login reads request.CreateAccount, so an unknown id always gets a new player
            // here; PlayFab answers AccountNotFound when CreateAccount is false.
            bool created = player == null;
            if (created)
            {
                player = new PlayerRecord { PlayFabId = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant() };
                players.Add(player);
            }
            bind(player);
            s_playFabId = player.PlayFabId;
            return new LoginResult { PlayFabId = player.PlayFabId, NewlyCreated = created };
        }

        static FacebookUser FacebookOf(string token)
        {
            FacebookUser user = FacebookServer.FindSession(token);
            if (user == null) throw new Failure(PlayFabErrorCode.FacebookAPIError, "Facebook rejected the access token");
            return user;
        }

        static string Need(string value, string name)
        {
            if (string.IsNullOrEmpty(value)) throw new Failure(PlayFabErrorCode.InvalidParams, name + " is required");
            return value;
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(false, (players, me) =>
            {
                string id = Need(request.CustomId, "CustomId");
                return Login(players, players.Find(p => p.CustomId == id), p => p.CustomId = id);
            }, resultCallback, errorCallback);
        }

        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(false, (players, me) =>
            {
                FacebookUser fb = FacebookOf(request.AccessToken);
                return Login(players, players.Find(p => p.FacebookId == fb.Id), p => { p.FacebookId = fb.Id; p.FacebookToken = request.AccessToken; });
            }, resultCallback, errorCallback);
        }

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(true, (players, me) =>
            {
                FacebookUser fb = FacebookOf(request.AccessToken);
                if (players.Exists(p => p.FacebookId == fb.Id && p != me))
                    throw new Failure(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "This Facebook account is already linked to another player");
                if (me.FacebookId != null && me.FacebookId != fb.Id)
                    throw new Failure(PlayFabErrorCode.AccountAlreadyLinked, "This player is already linked to another Facebook account");
                me.FacebookId = fb.Id;
                me.FacebookToken = request.AccessToken;
                return new LinkFacebookAccountResult { FacebookId = fb.Id };
            }, resultCallback, errorCallback);
        }

        public static void GetPlayFabIDsFromFacebookIDs(GetPlayFabIDsFromFacebookIDsRequest request, Action<GetPlayFabIDsFromFacebookIDsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(true, (players, me) =>
            {
                if (request.FacebookIDs == null) throw new Failure(PlayFabErrorCode.InvalidParams, "FacebookIDs is required");
                return new GetPlayFabIDsFromFacebookIDsResult
                {
                    Data = request.FacebookIDs.Select(id => new FacebookPlayFabIdPair { FacebookId = id, PlayFabId = players.Find(p => id != null && p.FacebookId == id)?.PlayFabId })
                        .Where(pair => pair.PlayFabId != null).ToList()
                };
            }, resultCallback, errorCallback);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(true, (players, me) =>
            {
                string name = request.DisplayName;
                if (name == null || name.Length < 3 || name.Length > 25) throw new Failure(PlayFabErrorCode.InvalidParams, "Display name must be 3 to 25 characters long");
                if (players.Exists(p => p != me && string.Equals(p.DisplayName, name, StringComparison.OrdinalIgnoreCase)))
                    throw new Failure(PlayFabErrorCode.NameNotAvailable, "Name not available");
                me.DisplayName = name;
                return new UpdateUserTitleDisplayNameResult { DisplayName = name };
            }, resultCallback, errorCallback);
        }

        // Statistics keep the highest value sent.
        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(true, (players, me) =>
            {
                if (request.Statistics == null || request.Statistics.Count == 0) throw new Failure(PlayFabErrorCode.InvalidParams, "Statistics is required");
                foreach (StatisticUpdate update in request.Statistics)
                {
                    string stat = Need(update.StatisticName, "StatisticName");
                    int old;
                    // This stub always keeps the highest value. On PlayFab each statistic's
                    // aggregation is set for the title, and unless it is set otherwise the last
                    // value sent replaces the old one.
                    if (!me.Statistics.TryGetValue(stat, out old) || update.Value > old) me.Statistics[stat] = update.Value;
                }
                return new UpdatePlayerStatisticsResult();
            }, resultCallback, errorCallback);
        }

        public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(true, (players, me) => new GetPlayerStatisticsResult
            {
                Statistics = me.Statistics.Where(s => request.StatisticNames == null || request.StatisticNames.Contains(s.Key))
                    .Select(s => new StatisticValue { StatisticName = s.Key, Value = s.Value }).ToList()
            }, resultCallback, errorCallback);
        }

        // Players holding the statistic, highest first (earlier players first on ties); me, if given, is
        // ranked too, last among equals and at 0 when it has no value yet.
        static List<PlayerLeaderboardEntry> Rank(IEnumerable<PlayerRecord> players, string stat, PlayerRecord me)
        {
            Need(stat, "StatisticName");
            return players.Where(p => p == me || p.Statistics.ContainsKey(stat))
                .OrderByDescending(p => p.Statistics.GetValueOrDefault(stat)).ThenBy(p => p.Statistics.ContainsKey(stat) ? 0 : 1)
                .Select((p, i) => new PlayerLeaderboardEntry { PlayFabId = p.PlayFabId, DisplayName = p.DisplayName, StatValue = p.Statistics.GetValueOrDefault(stat), Position = i })
                .ToList();
        }

        static List<PlayerLeaderboardEntry> Page(List<PlayerLeaderboardEntry> board, int start, int? max)
        {
            if (start < 0 || max < 1 || max > 100) throw new Failure(PlayFabErrorCode.InvalidParams, "StartPosition or MaxResultsCount out of range");
            return board.Skip(start).Take(max ?? 10).ToList();
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(true, (players, me) => new GetLeaderboardResult { Leaderboard = Page(Rank(players, request.StatisticName, null), request.StartPosition, request.MaxResultsCount) },
                resultCallback, errorCallback);
        }

        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(true, (players, me) =>
            {
                List<PlayerLeaderboardEntry> board = Rank(players, request.StatisticName, me);
                int count = request.MaxResultsCount ?? 10;
                int start = Math.Max(0, Math.Min(board.FindIndex(e => e.PlayFabId == me.PlayFabId) - count / 2, board.Count - count));
                return new GetLeaderboardAroundPlayerResult { Leaderboard = Page(board, start, count) };
            }, resultCallback, errorCallback);
        }

        // The player and those players linked to the Facebook friends of the player's linked Facebook account.
        public static void GetFriendLeaderboard(GetFriendLeaderboardRequest request, Action<GetFriendLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(true, (players, me) =>
            {
                HashSet<string> friends = new HashSet<string>();
                if (request.IncludeFacebookFriends && me.FacebookId != null) friends.UnionWith(FacebookOf(me.FacebookToken).Friends.Select(f => f.Id));
                List<PlayerLeaderboardEntry> board = Rank(players.Where(p => p == me || (p.FacebookId != null && friends.Contains(p.FacebookId))), request.StatisticName, me);
                return new GetFriendLeaderboardResult { Leaderboard = Page(board, 0, request.MaxResultsCount) };
            }, resultCallback, errorCallback);
        }
    }
}
