// Plain stand-ins for the engine's Time, Input (fed by the host through EngineLoop's input calls),
// KeyCode, PlayerPrefs (kept in memory, written to the file that PLAYERPREFS_FILE names on Save and
// on quit, read at start), Screen, Application and Debug. Written from the public scripting
// reference.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public const float FrameStep = 1f / 60f;
        static float scaledDelta, scale = 1f;
        static bool inFixedStep;

        public static float timeScale { get { return scale; } set { scale = Mathf.Max(0f, value); } }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : scaledDelta; } }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float fixedTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup { get; private set; }

        internal static void BeginFrame()
        {
            // Every frame counts as exactly 1/60 of a second, so unscaledDeltaTime and, at time
            // scale 1, deltaTime are always about 0.0167, and realtimeSinceStartup grows by that
            // step too, unlike Unity, which measures the real time that passed.
            unscaledDeltaTime = FrameStep;
            scaledDelta = FrameStep * scale;
            time += scaledDelta;
            realtimeSinceStartup += FrameStep;
        }
        internal static void BeginFixedStep() { inFixedStep = true; fixedTime += fixedDeltaTime; }
        internal static void EndFixedStep() { inFixedStep = false; }
        internal static void Reset()
        {
            scale = 1f; scaledDelta = 0f; unscaledDeltaTime = 0f; time = 0f; fixedTime = 0f; realtimeSinceStartup = 0f;
            fixedDeltaTime = 0.02f; inFixedStep = false;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly List<KeyValuePair<KeyCode, bool>> queued = new List<KeyValuePair<KeyCode, bool>>();

        public static Vector3 mousePosition { get; private set; }
        public static bool anyKeyDown { get { return down.Count > 0; } }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }

        /// <summary>Host side: a key or mouse button goes down (true) or up (false) before the next frame.</summary>
        public static void Simulate(KeyCode key, bool pressed) { queued.Add(new KeyValuePair<KeyCode, bool>(key, pressed)); }
        /// <summary>Host side: moves the mouse pointer (screen pixels, origin bottom left).</summary>
        public static void SimulateMouse(float x, float y) { mousePosition = new Vector3(x, y, 0f); }

        internal static void BeginFrame()
        {
            down.Clear(); up.Clear();
            foreach (var e in queued)
            {
                if (e.Value && held.Add(e.Key)) down.Add(e.Key);
                else if (!e.Value && held.Remove(e.Key)) up.Add(e.Key);
            }
            queued.Clear();
        }
        internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); queued.Clear(); mousePosition = Vector3.zero; }
    }

    public static class PlayerPrefs
    {
        public const string FileVariable = "PLAYERPREFS_FILE";
        static Dictionary<string, object> values;

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                string path = Environment.GetEnvironmentVariable(FileVariable);
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                    foreach (var line in File.ReadAllLines(path))
                    {
                        var parts = line.Split('\t');
                        if (parts.Length != 3) continue;
                        string key = Uri.UnescapeDataString(parts[1]), text = Uri.UnescapeDataString(parts[2]);
                        if (parts[0] == "i") values[key] = int.Parse(text, CultureInfo.InvariantCulture);
                        else if (parts[0] == "f") values[key] = float.Parse(text, CultureInfo.InvariantCulture);
                        else values[key] = text;
                    }
                return values;
            }
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            string path = Environment.GetEnvironmentVariable(FileVariable);
            // Without PLAYERPREFS_FILE set, Save writes nothing and the values last only in
            // memory, unlike Unity, which always keeps player prefs in persistent storage.
            if (string.IsNullOrEmpty(path)) return;
            File.WriteAllLines(path, Values.Select(p => (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t"
                + Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
        }

        /// <summary>Host side: forgets what is in memory, so the next read loads the file again.</summary>
        public static void Reload() { values = null; }
    }

    public static class Screen
    {
        static readonly Resolution[] list =
        {
            new Resolution { width = 640, height = 480, refreshRate = 60 },
            new Resolution { width = 800, height = 600, refreshRate = 60 },
            new Resolution { width = 1024, height = 768, refreshRate = 60 },
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;
        public static bool fullScreen { get; set; }
        public static Resolution[] resolutions { get { return (Resolution[])list.Clone(); } }
        /// <summary>
        /// Always the last entry of the fixed list, 1920 x 1080 at 60 Hz, whatever SetResolution
        /// was given, unlike Unity, which reports the display's actual mode.
        /// </summary>
        public static Resolution currentResolution { get { return list[list.Length - 1]; } }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width; Screen.height = height; fullScreen = fullscreen;
            // This log line is extra; Unity's SetResolution writes nothing to the log.
            Debug.Log("Screen set to " + width + " x " + height + (fullscreen ? " full screen" : " windowed"));
        }
        internal static void Reset() { width = 1024; height = 768; fullScreen = false; }
    }

    public enum RuntimePlatform { WindowsPlayer, LinuxPlayer, OSXPlayer, WindowsEditor }

    public static class Application
    {
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Fixed at LinuxPlayer whatever the machine, unlike Unity, which reports the platform the
        /// game really runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string loadedLevelName { get; internal set; } = "";

        public static void LoadLevel(string name) { EngineLoop.RequestScene(name); }
        public static void LoadLevel(int index) { EngineLoop.RequestScene(EngineLoop.SceneName(index)); }
        public static void Quit() { EngineLoop.quitRequested = true; }
        public static void CancelQuit() { EngineLoop.quitCancelled = true; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { EngineLoop.LogHandler(LogType.Log, Convert.ToString(message, CultureInfo.InvariantCulture)); }
        /// <summary>
        /// The context object is dropped; in Unity it links the message to that object in the
        /// editor's Console.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { EngineLoop.LogHandler(LogType.Warning, Convert.ToString(message, CultureInfo.InvariantCulture)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { EngineLoop.LogHandler(LogType.Error, Convert.ToString(message, CultureInfo.InvariantCulture)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { EngineLoop.LogHandler(LogType.Exception, exception.ToString()); }
        /// <summary>
        /// These draw nothing, unlike Unity, which shows the line in the editor's Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }
}
