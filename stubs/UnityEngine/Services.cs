// Stand-in for the engine's service front-ends: Analytics.CustomEvent (logged) and Social with its
// ISocialPlatform / ILocalUser interfaces, answered by the active platform (a local one until a
// platform such as Google Play Games sets Social.Active).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, InvalidData }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (string.IsNullOrEmpty(customEventName)) return AnalyticsResult.InvalidData;
            string values = eventData == null ? "" : string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value));
            Debug.Log("Analytics event " + customEventName + " {" + values + "}");
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    // The platform in use before another is activated: the device's own user, progress kept in memory.
    public class Local : ISocialPlatform
    {
        class User : ILocalUser
        {
            readonly Local m_platform;
            public User(Local platform) { m_platform = platform; }
            public bool authenticated { get; set; }
            public string userName => authenticated ? "Local User" : "";
            public string id => authenticated ? SystemInfo.deviceUniqueIdentifier : "0";
            public void Authenticate(Action<bool> callback) { m_platform.Authenticate(this, callback); }
        }

        readonly User m_user;
        public readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();
        public readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
        public Local() { m_user = new User(this); }
        public ILocalUser localUser => m_user;

        public void Authenticate(ILocalUser user, Action<bool> callback)
        {
            m_user.authenticated = true;
            callback?.Invoke(true);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = m_user.authenticated && !string.IsNullOrEmpty(achievementID);
            if (ok) Achievements[achievementID] = Math.Max(progress, Achievements.TryGetValue(achievementID, out double p) ? p : 0);
            callback?.Invoke(ok);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = m_user.authenticated && !string.IsNullOrEmpty(board);
            if (ok) Scores[board] = Math.Max(score, Scores.TryGetValue(board, out long s) ? s : long.MinValue);
            callback?.Invoke(ok);
        }

        public void ShowAchievementsUI() { Debug.Log("Achievements: " + string.Join(", ", Achievements.Select(kv => kv.Key + " " + kv.Value + "%"))); }
        public void ShowLeaderboardUI() { Debug.Log("Leaderboards: " + string.Join(", ", Scores.Select(kv => kv.Key + " " + kv.Value))); }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform s_active;
        static Social() { EngineHost.Resetting += () => s_active = null; }

        public static ISocialPlatform Active
        {
            get { return s_active ?? (s_active = new Local()); }
            set { s_active = value; }
        }

        public static ILocalUser localUser => Active.localUser;
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}
