// Stand-in for the Unity engine (not Unity itself): time, input, preferences, resources, application and logging.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Serves time, input, preferences and assets from internal static fields that are set outside
    /// these classes, so a test shapes a frame by filling them.
    /// </summary>
    public static class Time
    {
        /// <summary>
        /// timeScale is ignored here, unlike Unity, which scales deltaTime by it.
        /// </summary>
        public static float deltaTime { get { return Host.FrameTime; } }
        public static float time { get { return (float)(Host.frameCount * (double)Host.FrameTime); } }
        /// <summary>
        /// Game time in this stub, not wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }
        public static float timeScale = 1f;
    }

    public static class Screen
    {
        public static int width { get { return 1024; } }
        public static int height { get { return 768; } }
    }

    public enum KeyCode
    {
        None, Escape, Space, Return, F1, F2, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, LeftArrow, RightArrow, JoystickButton0, JoystickButton1
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
        internal static HashSet<string> buttonsDown = new HashSet<string>();
        internal static Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static bool[] mouseHeld = new bool[3], mouseDown = new bool[3];
        internal static Vector3 mouse;
        internal static List<Touch> touchList = new List<Touch>();
        internal static string[] joysticks = new string[0];

        public static bool GetKey(KeyCode key) { return keysHeld.Contains(key) || keysDown.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetButtonDown(string name) { return buttonsDown.Contains(name); }
        /// <summary>
        /// An unknown axis gives 0 here, while Unity throws an ArgumentException.
        /// </summary>
        public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
        public static bool GetMouseButton(int button) { return mouseHeld[button] || mouseDown[button]; }
        public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
        public static Vector3 mousePosition { get { return mouse; } }
        public static int touchCount { get { return touchList.Count; } }
        public static Touch GetTouch(int index) { return touchList[index]; }
        public static string[] GetJoystickNames() { return joysticks; }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Kept only in memory, unlike Unity, which saves preferences to disk.
        /// </summary>
        internal static Dictionary<string, object> values = new Dictionary<string, object>();
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { object v; return values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { object v; return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
    }

    public static class Resources
    {
        internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public static Object Load(string path) { Object o; return assets.TryGetValue(path, out o) ? o : null; }
    }

    public enum RuntimePlatform
    {
        OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsWebPlayer, WindowsEditor,
        IPhonePlayer, Android, LinuxPlayer, FlashPlayer, MetroPlayerX86, WP8Player, BlackBerryPlayer
    }

    public static class Application
    {
        internal static string pendingLevel;
        internal static string levelName = "";
        public static RuntimePlatform platform { get { return Host.platform; } }
        public static string loadedLevelName { get { return levelName; } }
        public static int targetFrameRate = -1;
        /// <summary>The load happens at the end of the frame.</summary>
        public static void LoadLevel(string name) { pendingLevel = name; }
        public static void OpenURL(string url) { Host.openedUrls.Add(url); Host.Print("url: " + url); }
        public static void Quit() { Host.quitRequested = true; Host.Print("quit"); }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return Host.deviceModel; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Host.Print(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { Host.errors.Add(message == null ? "Null" : message.ToString()); Host.Print("error: " + message); }
        public static void LogException(Exception e) { LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public struct LayerMask
    {
        public static int NameToLayer(string layerName) { int l; return Host.layers.TryGetValue(layerName, out l) ? l : -1; }
    }
}
