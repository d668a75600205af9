// Stand-in for the Facebook SDK for Unity (Facebook.Unity). The device's Facebook user and friends come from
// facebook.json in the engine's data folder ({"id":"..","name":"..","friends":[{"id":"..","name":".."}]});
// without it a login ends cancelled, as a user closing the dialog would. The access tokens it issues are kept
// with the user (and friends, permissions) they stand for in facebook_tokens.json - the service's side, where the
// PlayFab stand-in checks them - with the session the device keeps between launches; LogOut revokes its token.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    /// <summary>
    /// This stub's HttpMethod has only GET; the SDK's enum also has POST and DELETE.
    /// </summary>
    public enum HttpMethod { GET }

    public interface IResult { string Error { get; } bool Cancelled { get; } }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { IDictionary<string, object> ResultDictionary { get; } }

    class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
    }

    public class AccessToken
    {
        public string TokenString { get; private set; }
        public static AccessToken CurrentAccessToken { get; internal set; }
        internal AccessToken(string token) { TokenString = token; }
    }

    internal class FacebookProfile { public string Id { get; set; } public string Name { get; set; } }
    internal class FacebookUser : FacebookProfile
    {
        public List<FacebookProfile> Friends { get; set; } = new List<FacebookProfile>();
        public List<string> Permissions { get; set; } = new List<string>();
    }
    internal class FacebookSessions
    {
        public string Current { get; set; }
        public Dictionary<string, FacebookUser> Tokens { get; set; } = new Dictionary<string, FacebookUser>();
    }

    internal static class FacebookServer
    {
        static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, PropertyNamingPolicy = JsonNamingPolicy.CamelCase, WriteIndented = true };
        static string PathOf(string file) { return Path.Combine(Application.persistentDataPath, file); }

        internal static T Read<T>(string file) where T : class
        {
            return File.Exists(PathOf(file)) ? JsonSerializer.Deserialize<T>(File.ReadAllText(PathOf(file)), s_json) : null;
        }
        internal static FacebookSessions Sessions() { return Read<FacebookSessions>("facebook_tokens.json") ?? new FacebookSessions(); }
        internal static void Save(FacebookSessions sessions)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(PathOf("facebook_tokens.json"), JsonSerializer.Serialize(sessions, s_json));
        }
        // The user a token was issued for, or null for a token this stand-in did not issue or has revoked.
        internal static FacebookUser FindSession(string token)
        {
            FacebookUser user;
            return token != null && Sessions().Tokens.TryGetValue(token, out user) ? user : null;
        }
    }

    public static class FB
    {
        static bool s_initialized;
        static FB() { EngineHost.Resetting += () => { s_initialized = false; AccessToken.CurrentAccessToken = null; }; }

        public static bool IsInitialized { get { return s_initialized; } }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        // Restores the session the device kept from an earlier launch while its token is valid.
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            string token = FacebookServer.Sessions().Current;
            FacebookUser user = FacebookServer.FindSession(token);
            AccessToken.CurrentAccessToken = user == null ? null : new AccessToken(token);
            s_initialized = true;
            Debug.Log("FB initialized" + (user == null ? "" : ", session of " + user.Name + " restored"));
            if (onInitComplete != null) onInitComplete();
        }

        /// <summary>
        /// ActivateApp only writes a log line in this stub; the SDK sends an app activation event
        /// to Facebook.
        /// </summary>
        public static void ActivateApp()
        {
            if (s_initialized) Debug.Log("FB app activation event sent");
            else Debug.LogWarning("FB.ActivateApp before FB.Init: no event sent");
        }

        /// <summary>
        /// In this stub the callback runs before LogInWithReadPermissions returns and no login
        /// dialog is shown; the SDK answers later, after its dialog closes.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Result result = new Result();
            FacebookUser user = FacebookServer.Read<FacebookUser>("facebook.json");
            if (!s_initialized) result.Error = "FB.Init must be called first";
            else if (user == null || string.IsNullOrEmpty(user.Id)) result.Cancelled = true;
            else
            {
                FacebookSessions sessions = FacebookServer.Sessions();
                string token = "EAA" + Guid.NewGuid().ToString("N");
                user.Permissions = permissions == null ? new List<string>() : permissions.ToList();
                sessions.Tokens[token] = user;
                sessions.Current = token;
                FacebookServer.Save(sessions);
                result.AccessToken = AccessToken.CurrentAccessToken = new AccessToken(token);
            }
            Debug.Log("FB login: " + (result.AccessToken != null ? user.Name + " (" + user.Id + ")" : result.Cancelled ? "cancelled" : result.Error));
            if (callback != null) callback(result);
        }

        public static void LogOut()
        {
            FacebookSessions sessions = FacebookServer.Sessions();
            if (IsLoggedIn) sessions.Tokens.Remove(AccessToken.CurrentAccessToken.TokenString);
            sessions.Current = null;
            FacebookServer.Save(sessions);
            AccessToken.CurrentAccessToken = null;
        }

        // Graph API: GET me/friends answers the session user's friends under "data", each with id and name.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            // This stub answers only GET me/friends, and it calls back before API returns; the SDK
            // sends any Graph request and answers when the response arrives.
            Result result = new Result();
            FacebookUser me = IsLoggedIn ? FacebookServer.FindSession(AccessToken.CurrentAccessToken.TokenString) : null;
            if (me == null) result.Error = "An active access token must be used";
            else if (method != HttpMethod.GET || query == null || query.Trim('/') != "me/friends") result.Error = "Unsupported request: " + method + " " + query;
            else if (!me.Permissions.Contains("user_friends")) result.Error = "The user_friends permission was not granted";
            else result.ResultDictionary = new Dictionary<string, object>
            {
                { "data", me.Friends.Select(f => (object)new Dictionary<string, object> { { "id", f.Id }, { "name", f.Name } }).ToList() }
            };
            if (callback != null) callback(result);
        }
    }
}
