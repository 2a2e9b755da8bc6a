// Part of the engine stand-in: Time, Screen, Input, Application, Debug, QualitySettings, SystemInfo, PlayerPrefs, Resources.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum KeyCode { None = 0, Escape = 27 }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Russian = 30, Spanish = 34, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

    public static class Time
    {
        internal static float s_Time, s_Unscaled, s_Delta, s_Smooth;
        internal static int s_Frame;
        public static float timeScale = 1f;
        public static float time { get { return s_Time; } }
        public static float unscaledTime { get { return s_Unscaled; } }
        public static float deltaTime { get { return s_Delta * timeScale; } }
        public static float unscaledDeltaTime { get { return s_Delta; } }
        public static float smoothDeltaTime { get { return s_Smooth * timeScale; } }
        public static int frameCount { get { return s_Frame; } }
    }

    public static class Screen
    {
        /// <summary>
        /// These sizes stay fixed unless a caller assigns them, whereas Unity's width and height
        /// are read-only and report the real screen or window size.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    /// <summary>Mouse and keys as the host feeds them through EngineLoop.</summary>
    public static class Input
    {
        internal static bool s_Held, s_WasHeld;
        internal static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; internal set; }
        public static bool multiTouchEnabled { get; set; } = true;
        /// <summary>
        /// Only the left button (0) is tracked, so every other button reads as up here, unlike in
        /// Unity.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && s_Held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_Held && !s_WasHeld; }
        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
    }

    public static class Application
    {
        internal static string s_Data, s_Streaming;
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
        public static string version { get; internal set; } = "1.0.0";
        public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string persistentDataPath { get { return s_Data; } }
        public static string streamingAssetsPath { get { return s_Streaming; } }
        /// <summary>
        /// This value is only stored, and each frame still advances by EngineLoop.step, whereas
        /// Unity paces its frames to this rate.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>No browser here: the URL is printed.</summary>
        public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }
        /// <summary>Ends the host's run at the end of this frame.</summary>
        public static void Quit() { EngineLoop.quitRequested = true; Console.WriteLine("[Quit]"); }
    }

    public static class Debug
    {
        static void Write(LogType t, object msg, string trace = "")
        {
            string s = msg == null ? "Null" : msg.ToString();
            Console.WriteLine("[" + t + "] " + s + (string.IsNullOrEmpty(trace) ? "" : "\n" + trace));
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception e) { Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace); }
    }

    public static class QualitySettings
    {
        /// <summary>
        /// This value is only stored here, whereas Unity uses it to sync frames to the display
        /// refresh.
        /// </summary>
        public static int vSyncCount = 0;
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static string deviceModel { get { return Environment.MachineName; } }
    }

    public static class Resources
    {
        /// <summary>Unreferenced assets are left to the garbage collector.</summary>
        public static void UnloadUnusedAssets() { GC.Collect(); }
    }

    /// <summary>Kept in PlayerPrefs.json under persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Prefs;
        static string s_Path;

        static Dictionary<string, object> Prefs
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath ?? ".", "PlayerPrefs.json");
                if (s_Prefs == null || s_Path != path)
                {
                    s_Path = path;
                    s_Prefs = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) : null;
                    s_Prefs = s_Prefs ?? new Dictionary<string, object>();
                }
                return s_Prefs;
            }
        }
        static void Set(string key, object v) { Prefs[key] = v; Save(); }
        public static void Save()
        {
            if (s_Prefs == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(s_Path)));
            File.WriteAllText(s_Path, JsonConvert.SerializeObject(s_Prefs, Formatting.Indented));
        }
        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static void SetInt(string key, int value) { Set(key, (long)value); }
        public static void SetFloat(string key, float value) { Set(key, (double)value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return Prefs.TryGetValue(key, out var v) && v is long l ? (int)l : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Prefs.TryGetValue(key, out var v) && v is double d ? (float)d : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        internal static void Forget() { s_Prefs = null; }
    }
}
