// Test helper: builds a fresh scene through the game's own start, as the host example does, and drives it.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public sealed class GameHost : IDisposable {
    public readonly string DataPath;
    public readonly StringWriter Log = new StringWriter();

    // beforeBoot: runs after the reset, before the game starts (e.g. to set a stand-in's price).
    public GameHost(string dataPath = null, string deviceId = "test-device", Action beforeBoot = null) {
        EngineHost.Reset();
        ResetStatics();
        DataPath = dataPath ?? Directory.CreateTempSubdirectory("game-test").FullName;
        EngineHost.DataPath = DataPath;
        EngineHost.DeviceId = deviceId;
        EngineHost.LogWriter = Log;
        EngineHost.Seed(7);
        if (beforeBoot != null) beforeBoot();
        EngineHost.Boot(typeof(GameManager).Assembly);
        EngineHost.Frame();
    }

    // The game's plain singletons (GameSession, NotificationManager) and IAPManager's store outlive a scene; fresh ones per test.
    static void ResetStatics() {
        foreach ((Type t, string f) in new[] { (typeof(Singleton<GameSession>), "m_instance"), (typeof(Singleton<NotificationManager>), "m_instance"),
            (typeof(IAPManager), "m_StoreController"), (typeof(IAPManager), "m_StoreExtensionProvider") })
            t.GetField(f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
    }

    public void Wait(float seconds) { EngineHost.Advance(seconds); }

    public bool Tap(string name, int n = 1) {
        tk2dUIItem item = Object.FindObjectsOfType<tk2dUIItem>().Where(i => i.name == name && i.IsTouchable).Skip(n - 1).FirstOrDefault();
        if (item == null) return false;
        item.Tap();
        EngineHost.Frame();
        return true;
    }

    // The host's touch/drag at a world point (the ring's centre is 0 0) or on the ship, held until Release.
    public void Touch(Vector3 world) { EngineHost.Touch(Camera.main.WorldToScreenPoint(world)); EngineHost.Frame(); }
    public void TouchShip() { Touch(GameObject.FindGameObjectWithTag("Player").transform.position); }
    public void Release() { EngineHost.Release(); EngineHost.Frame(); }

    public string Label(string name) {
        tk2dTextMesh t = Object.FindObjectsOfType<tk2dTextMesh>().FirstOrDefault(m => m.name == name);
        UnityEngine.UI.Text u = Object.FindObjectsOfType<UnityEngine.UI.Text>().FirstOrDefault(m => m.name == name);
        return t != null ? t.text : u != null ? u.text : null;
    }

    // A round that ends with this score: restart, touch the ship (play starts), score, lose all HP, decline the revive.
    public void EndRound(int score) {
        MonoSingleton<GameManager>.Instance.ResetGame();
        TouchShip();
        Release();
        Singleton<GameSession>.Instance.SetScore(score);
        Singleton<GameSession>.Instance.SetHP(0);
        Wait(2f);
        Tap("CancelButton");
        Wait(1f);
    }

    // The device's Facebook user (facebook.json for the Facebook stand-in); friends as id, name pairs.
    public void Facebook(string id, string name, params string[] friends) {
        var list = Enumerable.Range(0, friends.Length / 2).Select(i => new { id = friends[2 * i], name = friends[2 * i + 1] });
        File.WriteAllText(Path.Combine(DataPath, "facebook.json"), System.Text.Json.JsonSerializer.Serialize(new { id, name, friends = list }));
    }

    // Another phone on the same PlayFab title: a save of its own and a copy of this one's playfab.json.
    public GameHost Phone(string device) {
        string path = Directory.CreateTempSubdirectory("game-test").FullName;
        File.Copy(Path.Combine(DataPath, "playfab.json"), Path.Combine(path, "playfab.json"));
        return new GameHost(path, device);
    }

    public static bool Touchable(string name) {
        return Object.FindObjectsOfType<tk2dUIItem>().Any(i => i.name == name && i.IsTouchable);
    }

    public void Dispose() { EngineHost.Reset(); }
}
