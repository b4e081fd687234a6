// The start: does the engine's part for the game's scripts. It registers the scenes (Scenes.cs),
// loads the first one, runs frames and feeds input from a script, printing what a player would see
// and hear. Usage: Example [--scene NAME] [--maps DIR] SCRIPT
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Reads the arguments, registers and loads the first scene, then runs the script one line at a
/// time, handing each line's words to Run.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // Both cultures are set to invariant so that float.Parse in "mouse" and the "0.##" formats
        // in Show always use '.'; on a comma-decimal machine "0.5" would otherwise be misread.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        string scene = "options", maps = Path.Combine(AppContext.BaseDirectory, "maps"), script = null;
        for (int i = 0; i < args.Length; i++)
        {
            // A flag is consumed only when a value follows it, so a trailing "--scene" falls
            // through and becomes the script; with several bare words the last one wins, e.g.
            // "a.txt b.txt" runs b.txt.
            if (args[i] == "--scene" && i + 1 < args.Length) scene = args[++i];
            else if (args[i] == "--maps" && i + 1 < args.Length) maps = args[++i];
            else script = args[i];
        }
        // Exit code 2 means no script was given; nothing is registered or loaded then.
        if (script == null) { Console.Error.WriteLine("usage: Example [--scene NAME] [--maps DIR] SCRIPT"); return 2; }

        // Plain logs print bare and other types get a "Type: " prefix; an exception is cut to its
        // first two lines, trimmed and joined with a space.
        EngineLoop.LogHandler = (type, message) => Console.WriteLine((type == LogType.Log ? "" : type + ": ")
            + (type == LogType.Exception ? string.Join(" ", message.Split('\n').Take(2).Select(l => l.Trim())) : message));
        Scenes.Register(maps);
        // The scene name must already be registered, so Register runs first.
        EngineLoop.LoadScene(scene);
        foreach (string raw in File.ReadAllLines(script))
        {
            // Everything after the first '#' is a comment, and lines that end up empty are
            // skipped.
            string line = raw.Split('#')[0].Trim();
            if (line.Length == 0) continue;
            // Checked before each line, so once the engine has quit, the remaining lines never
            // run.
            if (EngineLoop.HasQuit) break;
            // Words are split on spaces only, so tabs stay inside a word. A command that lacks its
            // arguments throws from the indexing and ends the run.
            Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        }
        return 0;
    }

    static void Run(string[] words)
    {
        switch (words[0])
        {
            case "wait": EngineLoop.RunFrames(int.Parse(words[1])); break;
            // The key is down for exactly one frame; "hold" and "release" spread the same two
            // steps over separate lines.
            case "key": Input.Simulate(Key(words[1]), true); EngineLoop.Frame(); Input.Simulate(Key(words[1]), false); break;
            case "hold": Input.Simulate(Key(words[1]), true); break;
            case "release": Input.Simulate(Key(words[1]), false); break;
            case "mouse": Input.SimulateMouse(float.Parse(words[1]), float.Parse(words[2])); break;
            case "down": Input.Simulate(KeyCode.Mouse0, true); break;
            case "up": Input.Simulate(KeyCode.Mouse0, false); break;
            case "click": if (!EventSystem.Click(Find(words[1]))) Console.WriteLine("> nothing to click: " + words[1]); break;
            case "send": Send(Find(words[1]), words[2], words.Length > 3 ? Arg(words[3]) : null); break;
            case "show": Show(); break;
            case "where":
                var go = Find(words[1]);
                if (go != null) Console.WriteLine("> " + go.name + " at " + go.transform.position + " rotated " + go.transform.eulerAngles);
                break;
            default: Console.WriteLine("> unknown command: " + string.Join(" ", words)); break;
        }
    }

    /// <summary>
    /// Case-insensitive, so "space" gives KeyCode.Space; an unknown name throws.
    /// </summary>
    static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }
    static object Arg(string word)
    {
        // Tried in the order int, float, bool, so "3" gives int 3, "3.5" a float, "True" a bool,
        // and anything else stays a string.
        if (int.TryParse(word, out int i)) return i;
        if (float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return f;
        if (bool.TryParse(word, out bool b)) return b;
        return word;
    }

    static GameObject Find(string name)
    {
        // An active object wins over an inactive one with the same name, so a hidden object is
        // still found when it is the only match.
        var go = EngineLoop.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy) ?? EngineLoop.Objects.FirstOrDefault(o => o.name == name);
        if (go == null) Console.WriteLine("> no object named " + name);
        return go;
    }

    // What an editor-wired button does: calls that public method of a component on the object.
    static void Send(GameObject go, string method, object arg)
    {
        if (go == null) return;
        // With no argument only parameterless methods match, and with one argument only
        // one-parameter methods.
        int count = arg == null ? 0 : 1;
        foreach (var c in go.GetComponents<Component>())
        {
            // Components are searched in GetComponents order, and the first with a matching public
            // instance method handles the call.
            var m = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == count);
            if (m == null) continue;
            // The argument is converted to the parameter's type, so int 1 reaches a float
            // parameter as 1f; an unconvertible word such as "abc" for an int throws.
            object result = m.Invoke(c, arg == null ? null : new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType) });
            // A method returning IEnumerator is started as a coroutine on its own MonoBehaviour; a
            // plain call would only create the enumerator without running it.
            if (result is System.Collections.IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            return;
        }
        Console.WriteLine("> " + go.name + " has no method " + method);
    }

    static string PathOf(GameObject go)
    {
        var parent = go.transform.parent;
        // The top-level ancestor is left out: an object under Canvas/WindowMode/Text prints as
        // "WindowMode/Text", and a root object prints its own name.
        return parent == null || parent.parent == null ? go.name : PathOf(parent.gameObject) + "/" + go.name;
    }

    static void Show()
    {
        Console.WriteLine("> frame " + EngineLoop.FrameCount + ", scene " + Application.loadedLevelName + ", screen "
            + Screen.width + " x " + Screen.height + (Screen.fullScreen ? " full screen" : " windowed") + ", time scale " + Time.timeScale.ToString("0.##"));
        // Only objects active in the hierarchy are reported.
        foreach (var go in EngineLoop.Objects.Where(o => o.activeInHierarchy))
        {
            foreach (var t in go.GetComponents<TextMesh>()) if (t.text.Length > 0) Console.WriteLine(">   text " + PathOf(go) + ": " + t.text);
            foreach (var t in go.GetComponents<TMPro.TextMeshPro>()) if (t.enabled && t.text.Length > 0) Console.WriteLine(">   text " + PathOf(go) + ": " + t.text);
            // UI Text whose alpha is at or below 0.01 is treated as faded out and not printed.
            foreach (var t in go.GetComponents<UnityEngine.UI.Text>()) if (t.enabled && t.text.Length > 0 && t.color.a > 0.01f) Console.WriteLine(">   text " + PathOf(go) + ": " + t.text);
            // A sprite is reported only when its object's name starts with "Logo".
            foreach (var s in go.GetComponents<SpriteRenderer>()) if (s.enabled && go.name.StartsWith("Logo")) Console.WriteLine(">   logo " + go.name);
            foreach (var a in go.GetComponents<AudioSource>())
                foreach (var clip in a.Sounding) if (a.volume > 0.01f) Console.WriteLine(">   sound " + clip.name + " (volume " + a.volume.ToString("0.##") + ")");
        }
    }
}
