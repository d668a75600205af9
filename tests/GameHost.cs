// Test helper: builds a fresh scene through the game's own start, as the host example does, and drives it.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public sealed class GameHost : IDisposable {
    public readonly string DataPath;
    public readonly StringWriter Log = new StringWriter();

    public GameHost(string dataPath = null, string deviceId = "test-device") {
        EngineHost.Reset();
        ResetStatics();
        DataPath = dataPath ?? Directory.CreateTempSubdirectory("game-test").FullName;
        EngineHost.DataPath = DataPath;
        EngineHost.DeviceId = deviceId;
        EngineHost.LogWriter = Log;
        EngineHost.Seed(7);
        EngineHost.Boot(typeof(GameManager).Assembly);
        EngineHost.Frame();
    }

    // The game's plain singletons (GameSession, NotificationManager) outlive a scene; a fresh one per test.
    static void ResetStatics() {
        foreach (Type t in new[] { typeof(Singleton<GameSession>), typeof(Singleton<NotificationManager>) })
            t.GetField("m_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
    }

    public void Wait(float seconds) { EngineHost.Advance(seconds); }

    public bool Tap(string name, int n = 1) {
        tk2dUIItem item = Object.FindObjectsOfType<tk2dUIItem>().Where(i => i.name == name && i.IsTouchable).Skip(n - 1).FirstOrDefault();
        if (item == null) return false;
        item.Tap();
        EngineHost.Frame();
        return true;
    }

    public string Label(string name) {
        tk2dTextMesh t = Object.FindObjectsOfType<tk2dTextMesh>().FirstOrDefault(m => m.name == name);
        return t == null ? null : t.text;
    }

    public void Dispose() { EngineHost.Reset(); }
}
