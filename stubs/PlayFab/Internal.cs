// Stand-in for the PlayFab SDK's plumbing: PlayFab.Json (JSON of the title's player file) and PlayFab.Internal
// (PlayFabHttp delivers each client API answer on a later frame, as answers from the service would arrive;
// TitleStore keeps the title's players in playfab.json in the engine's data folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace PlayFab.Json
{
    public static class JsonWrapper
    {
        static readonly JsonSerializerOptions s_options = new JsonSerializerOptions { WriteIndented = true, IncludeFields = true };
        public static string SerializeObject(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), s_options); }
        public static T DeserializeObject<T>(string json) { return JsonSerializer.Deserialize<T>(json, s_options); }
    }
}

namespace PlayFab.Internal
{
    public class PlayFabHttp : MonoBehaviour
    {
        static PlayFabHttp s_instance;
        static readonly List<Action> s_answers = new List<Action>();
        static PlayFabHttp() { EngineHost.Resetting += () => { s_answers.Clear(); s_instance = null; }; }

        internal static void Enqueue(Action answer)
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject("PlayFabHttp");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<PlayFabHttp>();
            }
            s_answers.Add(answer);
        }

        void Update()
        {
            Action[] due = s_answers.ToArray();
            s_answers.Clear();
            foreach (Action answer in due) answer();
        }
    }

    // One player of the title as the service keeps it.
    internal class PlayerRecord
    {
        public string PlayFabId, CustomId, FacebookId, FacebookToken, DisplayName;
        public Dictionary<string, int> Statistics = new Dictionary<string, int>();
    }

    internal static class TitleStore
    {
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playfab.json"); } }

        internal static List<PlayerRecord> Load()
        {
            return File.Exists(FilePath) ? Json.JsonWrapper.DeserializeObject<List<PlayerRecord>>(File.ReadAllText(FilePath)) : new List<PlayerRecord>();
        }

        internal static void Save(List<PlayerRecord> players)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, Json.JsonWrapper.SerializeObject(players));
        }
    }
}
