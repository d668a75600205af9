// Stand-in for the Unity engine's services (Time, Input, Random, PlayerPrefs, Application, SystemInfo, Screen, Debug)
// plus EngineHost, the stand-in's own handle for a host or a test: it runs frames on a virtual clock and feeds input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.Json;

namespace UnityEngine {
    public static class EngineHost {
        static string s_dataPath;
        static TextWriter s_log;

        /// <summary>Folder of the PlayerPrefs file and the stand-ins' files, set by the host.</summary>
        public static string DataPath {
            get => s_dataPath;
            set { s_dataPath = value; PlayerPrefs.Drop(); }
        }
        public static string DeviceId { get; set; }
        public static float FrameStep { get; } = 1f / 60f;
        public static bool QuitRequested { get; internal set; }
        public static TextWriter LogWriter { get => s_log ?? Console.Out; set => s_log = value; }
        public static event Action Resetting;

        public static void Seed(int seed) => Random.s_rng = new System.Random(seed);

        /// <summary>Runs every static [RuntimeInitializeOnLoadMethod] method found in the assemblies.</summary>
        public static void Boot(params Assembly[] assemblies) {
            foreach (MethodInfo m in assemblies.SelectMany(a => a.GetTypes())
                         .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                         .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))).ToList()) {
                try { m.Invoke(null, null); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }

        /// <summary>One frame: clock, Start, Update, coroutines, 2D physics, input edges cleared.</summary>
        public static void Frame() {
            Time.Tick(FrameStep);
            List<MonoBehaviour> all = Scene.Behaviours().ToList();
            foreach (MonoBehaviour b in all)
                if (b.m_on && !b.m_started) { b.m_started = true; Scene.Call(b, "Start"); }
            foreach (MonoBehaviour b in all)
                if (b.m_on && b.m_started) Scene.Call(b, "Update");
            foreach (Coroutine c in Scene.s_coroutines.ToArray())
                if (c.Running && c.Ready) c.Step();
            Physics2D.Step();
            Input.EndFrame();
        }

        /// <summary>Runs frames until that much unscaled time has passed (or the game asked to quit).</summary>
        public static void Advance(float seconds) {
            double end = Time.s_unscaledTime + seconds - 1e-6;
            while (Time.s_unscaledTime < end && !QuitRequested) Frame();
        }

        public static void Touch(Vector2 screenPos) {
            Input.s_position = screenPos;
            if (!Input.s_held) Input.s_held = Input.s_down = true;
        }
        public static void Release() {
            if (Input.s_held) { Input.s_held = false; Input.s_up = true; }
        }
        public static void PressKey(KeyCode key) => Input.s_keys.Add(key);

        public static void SendApplicationPause(bool paused) {
            foreach (MonoBehaviour b in Scene.Behaviours())
                if (!b.m_destroyed && b.gameObject.activeInHierarchy) Scene.Call(b, "OnApplicationPause", paused);
        }

        /// <summary>Tears the scene down: every object destroyed, clock, time scale, input and quit flag reset, caches dropped.</summary>
        public static void Reset() {
            Scene.Clear();
            Time.Reset();
            Input.Reset();
            QuitRequested = false;
            PlayerPrefs.Drop();
            Resetting?.Invoke();
        }
    }

    public static class Time {
        internal static double s_time, s_unscaledTime;
        static float s_delta, s_scale = 1f;
        internal static int s_frames;

        public static float deltaTime => s_delta * s_scale;
        public static float unscaledDeltaTime => s_delta;
        /// <summary>
        /// Reads the virtual clock that EngineHost.Frame advances by FrameStep, not wall time as in
        /// Unity, so it stands still between frames.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_unscaledTime;
        public static int frameCount => s_frames;
        public static float timeScale { get => s_scale; set => s_scale = Math.Max(0f, value); }

        internal static void Tick(float step) {
            s_frames++;
            s_delta = step;
            s_unscaledTime += step;
            s_time += step * s_scale;
        }
        internal static void Reset() { s_time = s_unscaledTime = 0; s_delta = 0; s_scale = 1f; s_frames = 0; }
    }

    public enum KeyCode { Escape = 27 }

    /// <summary>One pointer (mouse button 0 / a finger) and key presses, set by EngineHost; down/up edges last one frame.</summary>
    public static class Input {
        internal static bool s_held, s_down, s_up;
        internal static Vector3 s_position;
        internal static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition => s_position;
        /// <summary>
        /// Only button 0 ever reads as pressed here, while in Unity the other mouse buttons report
        /// their own state.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && s_held;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_down;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_up;
        public static bool GetKeyDown(KeyCode key) => s_keys.Contains(key);

        internal static void EndFrame() { s_down = s_up = false; s_keys.Clear(); }
        internal static void Reset() { EndFrame(); s_held = false; s_position = Vector3.zero; multiTouchEnabled = true; }
    }

    public static class Random {
        internal static System.Random s_rng = new System.Random();

        /// <summary>min inclusive, max exclusive (min when max is not above it).</summary>
        public static int Range(int min, int max) => max <= min ? min : s_rng.Next(min, max);
        /// <summary>Both ends inclusive.</summary>
        public static float Range(float min, float max) => min + (max - min) * value;
        public static float value => (float)(s_rng.Next() / (double)(int.MaxValue - 1));
    }

    /// <summary>Key/value store kept as JSON in EngineHost.DataPath/prefs.json, written on every change.</summary>
    public static class PlayerPrefs {
        static Dictionary<string, string> s_prefs;
        static string FilePath => Path.Combine(EngineHost.DataPath, "prefs.json");

        static Dictionary<string, string> Prefs =>
            s_prefs ??= File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

        internal static void Drop() => s_prefs = null;

        static string Get(string key, char kind) => Prefs.TryGetValue(key, out string v) && v.Length > 1 && v[0] == kind ? v.Substring(2) : null;
        /// <summary>
        /// Every set rewrites prefs.json at once, while Unity keeps changes in memory until
        /// PlayerPrefs.Save or a normal quit.
        /// </summary>
        static void Set(string key, char kind, string value) { Prefs[key] = kind + ":" + value; Save(); }

        public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, 's', value ?? "");
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }

        public static void Save() {
            Directory.CreateDirectory(EngineHost.DataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }

    public static class Application {
        /// <summary>
        /// Stored but never read, so frames still come one per FrameStep whatever is set, unlike
        /// Unity, which paces frames by it.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Always Android here, whatever machine runs the code, while Unity reports the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string persistentDataPath => EngineHost.DataPath;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>
        /// Only logs the address, while Unity hands it to the device's browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        /// <summary>
        /// Only raises EngineHost.QuitRequested, which stops Advance, while Unity ends the player.
        /// </summary>
        public static void Quit() { EngineHost.QuitRequested = true; Debug.Log("Application.Quit"); }
    }

    public static class SystemInfo {
        public static string deviceUniqueIdentifier => EngineHost.DeviceId;
    }

    public static class Screen {
        /// <summary>
        /// Fixed portrait size of 720 by 1280, while Unity reports the real screen or window size.
        /// </summary>
        public static int width => 720;
        public static int height => 1280;
    }

    public static class Debug {
        static void Write(string level, object message) => EngineHost.LogWriter.WriteLine("[" + level + "] " + (message ?? "Null"));
        public static void Log(object message) => Write("Log", message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
    }
}
