// The host example: does the engine host's part for the game (loads it through the engine stand-in, runs frames on the
// virtual clock) and reads commands, one per line, from standard input or a script file. See README.md.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

static class Program {
    static int Main(string[] args) {
        // With no flags it uses the data directory "data", device "device-1", seed 1, and reads
        // commands from standard input.
        string data = "data", device = "device-1", script = null;
        int seed = 1;
        // Flags come in pairs; a lone trailing word is ignored, and any unknown flag prints usage
        // and exits with code 2.
        for (int i = 0; i + 1 < args.Length; i += 2) {
            switch (args[i]) {
                case "--data": data = args[i + 1]; break;
                case "--device": device = args[i + 1]; break;
                case "--seed": seed = int.Parse(args[i + 1]); break;
                case "--script": script = args[i + 1]; break;
                default: Console.Error.WriteLine("usage: [--data DIR] [--device ID] [--seed N] [--script FILE]"); return 2;
            }
        }
        // The directory is made first, then its absolute path is handed over; CreateDirectory does
        // nothing if it already exists.
        Directory.CreateDirectory(data);
        EngineHost.DataPath = Path.GetFullPath(data);
        EngineHost.DeviceId = device;
        EngineHost.Seed(seed);
        EngineHost.Boot(typeof(GameManager).Assembly);
        // One frame runs before the first command is read.
        EngineHost.Frame();
        TextReader input = script != null ? new StreamReader(script) : Console.In;
        string line;
        // Stops at a quit request, at end of input, or when Run returns false for "quit".
        while (!EngineHost.QuitRequested && (line = input.ReadLine()) != null) {
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped without an echo.
            if (w.Length == 0 || w[0].StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            try {
                if (!Run(w, line.Trim())) break;
            } catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
                Console.WriteLine("bad command: " + line.Trim());
            }
        }
        return 0;
    }

    /// <summary>
    /// The invariant culture makes "1.5" parse the same in every locale.
    /// </summary>
    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static bool Run(string[] w, string line) {
        switch (w[0]) {
            // Commands that feed input run one frame after it; "wait" only advances the clock and
            // "pause" runs no frame.
            case "wait": EngineHost.Advance(F(w[1])); break;
            case "touch":
            case "drag": EngineHost.Touch(ToScreen(w)); EngineHost.Frame(); break;
            case "release": EngineHost.Release(); EngineHost.Frame(); break;
            case "tap": Tap(w[1], w.Length > 2 ? int.Parse(w[2]) : 1); break;
            // Takes everything after "type" and one separator, keeping inner spaces: "type Ann
            // Lee" gives "Ann Lee".
            case "type": Type(line.Length > 5 ? line.Substring(5) : ""); break;
            case "back": EngineHost.PressKey(KeyCode.Escape); EngineHost.Frame(); break;
            case "pause": EngineHost.SendApplicationPause(true); break;
            case "resume": EngineHost.SendApplicationPause(false); EngineHost.Frame(); break;
            case "screen": Screen(); break;
            case "quit": return false;
            default: Console.WriteLine("unknown command: " + w[0]); break;
        }
        return true;
    }

    // "touch X Y" takes world coordinates (the ring's centre is 0 0); "touch ship" the ship's own position.
    static Vector2 ToScreen(string[] w) {
        // "drag" comes through here too, so a drag is a touch at a new point without a release;
        // the screen point is converted to a Vector2 by dropping z.
        Vector3 world = w[1] == "ship" ? GameObject.FindGameObjectWithTag("Player").transform.position : new Vector3(F(w[1]), F(w[2]), 0f);
        return Camera.main.WorldToScreenPoint(world);
    }

    static void Tap(string name, int n) {
        // n is 1-based: n = 2 picks the second touchable match in find order, and n of 0 or less
        // acts as 1 because Skip ignores counts below one.
        tk2dUIItem item = Object.FindObjectsOfType<tk2dUIItem>().Where(i => i.name == name && i.IsTouchable).Skip(n - 1).FirstOrDefault();
        if (item == null) { Console.WriteLine("nothing to tap: " + name); return; }
        item.Tap();
        EngineHost.Frame();
    }

    static void Type(string text) {
        UnityEngine.UI.InputField field = Object.FindObjectOfType<UnityEngine.UI.InputField>();
        if (field == null) { Console.WriteLine("no input field"); return; }
        // Only sets the text of the first field found; no frame runs.
        field.text = text;
    }

    static void Screen() {
        // A tk2d label is listed only when it is visible, with alpha above 0 and its renderer on;
        // UI Text is always listed.
        foreach (tk2dTextMesh t in Object.FindObjectsOfType<tk2dTextMesh>())
            if (t.color.a > 0f && t.GetComponent<Renderer>().enabled) Console.WriteLine("label  " + t.name + ": " + t.text);
        foreach (UnityEngine.UI.Text t in Object.FindObjectsOfType<UnityEngine.UI.Text>()) Console.WriteLine("label  " + t.name + ": " + t.text);
        Console.WriteLine("buttons: " + string.Join(" ", Object.FindObjectsOfType<tk2dUIItem>().Where(i => i.IsTouchable).Select(i => i.name)));
        GameObject ship = GameObject.FindGameObjectWithTag("Player");
        if (ship != null) Console.WriteLine("ship   " + P(ship.transform.position));
        // A meteor is marked shielded when a child Shield's collider is enabled.
        foreach (Enemy e in Object.FindObjectsOfType<Enemy>()) Console.WriteLine("meteor " + e.GetType().Name + " " + P(e.transform.position) + (e.GetComponentInChildren<Shield>() is Shield s && s.GetComponent<Collider2D>().enabled ? " shielded" : ""));
        foreach (PowerUp p in Object.FindObjectsOfType<PowerUp>()) Console.WriteLine("power-up " + p.PowerUpType + " " + P(p.transform.position));
    }

    /// <summary>
    /// Rounds to whole units with the invariant culture: (12.6, -3.2) gives "(13, -3)".
    /// </summary>
    static string P(Vector3 v) { return string.Format(CultureInfo.InvariantCulture, "({0:0}, {1:0})", v.x, v.y); }
}
