// Stand-in for the Google Play Games plug-in (GooglePlayGames): Activate() makes it the engine's Social platform;
// the local user signs in as the device's player (id derived from SystemInfo.deviceUniqueIdentifier); achievement
// progress and best scores are recorded (Achievements, Scores) and logged, and the achievements and leaderboard
// screens are logged as shown. DebugLogEnabled turns on the sign-in and report log lines.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        class Player : ILocalUser
        {
            readonly PlayGamesPlatform m_platform;
            public Player(PlayGamesPlatform platform) { m_platform = platform; }
            public bool authenticated { get; set; }
            public string userName { get; set; }
            public string id { get; set; }
            public void Authenticate(Action<bool> callback) { m_platform.Authenticate(this, callback); }
        }

        static PlayGamesPlatform s_instance;
        static PlayGamesPlatform() { EngineHost.Resetting += () => { s_instance = null; DebugLogEnabled = false; }; }

        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance { get { return s_instance ?? (s_instance = new PlayGamesPlatform()); } }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            Log("activated as the Social platform");
            return Instance;
        }

        static void Log(string message) { if (DebugLogEnabled) Debug.Log("[Play Games] " + message); }

        readonly Player m_player;
        public readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();
        public readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
        PlayGamesPlatform() { m_player = new Player(this); }

        public ILocalUser localUser { get { return m_player; } }

        /// <summary>
        /// In this stub, sign-in succeeds at once for any non-empty device id, with no sign-in
        /// screen, and the callback runs before Authenticate returns; the plug-in signs in through
        /// Google Play Games services.
        /// </summary>
        public void Authenticate(ILocalUser user, Action<bool> callback)
        {
            string device = SystemInfo.deviceUniqueIdentifier;
            if (!string.IsNullOrEmpty(device))
            {
                byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(device));
                m_player.id = "g" + BitConverter.ToUInt64(hash, 0).ToString("D20");
                m_player.userName = device;
                m_player.authenticated = true;
            }
            Log(m_player.authenticated ? "signed in as " + m_player.id : "sign-in failed: no device account");
            if (callback != null) callback(m_player.authenticated);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = m_player.authenticated && !string.IsNullOrEmpty(achievementID);
            if (ok) Achievements[achievementID] = Math.Max(progress, Achievements.GetValueOrDefault(achievementID));
            Log(ok ? "achievement " + achievementID + " at " + Achievements[achievementID] + "%" : "achievement " + achievementID + " not reported");
            if (callback != null) callback(ok);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = m_player.authenticated && !string.IsNullOrEmpty(board);
            if (ok) Scores[board] = Scores.ContainsKey(board) ? Math.Max(score, Scores[board]) : score;
            Log(ok ? "score " + score + " on " + board + ", best " + Scores[board] : "score on " + board + " not reported");
            if (callback != null) callback(ok);
        }

        /// <summary>
        /// Both screens only write log lines in this stub, where the plug-in opens the Play Games
        /// screens.
        /// </summary>
        public void ShowAchievementsUI()
        {
            Debug.Log("[Play Games] achievements screen shown: " + string.Join(", ", Achievements.Select(a => a.Key + " " + a.Value + "%")));
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("[Play Games] leaderboards screen shown: " + string.Join(", ", Scores.Select(s => s.Key + " " + s.Value)));
        }
    }
}
