// Stand-in for Unity's platform services: Debug, Application, Screen, SystemInfo, Input and their enums.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string kind, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            PlayerHost.Log.WriteLine(kind == null ? text : "[" + kind + "] " + text);
        }

        public static void Log(object message) { Write(null, message); }
        /// <summary>
        /// The context argument is dropped in this stub; Unity attaches it to the console entry so
        /// the message can point at that object.
        /// </summary>
        public static void Log(object message, Object context) { Write(null, message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogWarning(object message, Object context) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogError(object message, Object context) { Write("Error", message); }
        public static void LogException(Exception exception) { Write("Exception", exception); }
        public static void LogException(Exception exception, Object context) { Write("Exception", exception); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning", string.Format(format, args)); }
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
    }

    public static class Application
    {
        public static string persistentDataPath { get { PlayerHost.EnsureInitialized(); return PlayerHost.PersistentDataPath; } }
        public static string dataPath { get { PlayerHost.EnsureInitialized(); return Path.GetDirectoryName(PlayerHost.ResourcesPath.TrimEnd('/', '\\')); } }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// Platform and systemLanguage are fixed values in this stub (Android and English), where
        /// Unity reports the device it is running on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string identifier { get { return PlayerHost.Identifier; } }
        public static string version { get { return PlayerHost.Version; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static NetworkReachability internetReachability { get { return PlayerHost.Reachability; } }

        // A scene is loadable when it is in the build (Resources/Scenes/<name>) or in a loaded asset bundle (the host builds its boot scene in code).
        public static bool CanStreamedLevelBeLoaded(string levelName)
        {
            return !string.IsNullOrEmpty(levelName) && (Resources.Loader.Exists("Scenes/" + levelName) || AssetBundle.HoldingScene(levelName) != null);
        }
        /// <summary>
        /// This stub only logs the URL and records it for the host; Unity hands the URL to the
        /// system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); PlayerHost.OpenedUrls.Add(url); }
        /// <summary>
        /// This stub only logs and raises a flag for the host to read; Unity's Quit shuts the
        /// player down.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); PlayerHost.QuitRequested = true; }
    }

    public static class Screen
    {
        /// <summary>
        /// Screen size is fixed at 1080 by 1920 in this stub rather than the real display size that
        /// Unity reports.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in Phone"; } }
        public static string operatingSystem { get { return "Android OS 9 / API-28 (stand-in)"; } }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> sKeysDown = new HashSet<KeyCode>();

        // The device lies flat, screen up.
        public static Vector3 acceleration { get { return new Vector3(0f, 0f, -1f); } }
        // A key pressed by the host counts as pressed (down and up) during the next frame.
        public static bool GetKeyDown(KeyCode key) { return sKeysDown.Contains(key); }

        internal static Touch[] sTouches = new Touch[0];
        internal static Vector3 sMouse;
        internal static bool sMouseDown, sMouseWasDown;

        public static Vector3 mousePosition { get { return sMouse; } }
        public static int touchCount { get { return sTouches.Length; } }
        public static Touch[] touches { get { return (Touch[])sTouches.Clone(); } }
        public static Touch GetTouch(int index) { return sTouches[index]; }
        /// <summary>
        /// Only button 0, the left button, is tracked in this stub, so buttons 1 and 2 always read
        /// false; Unity reports the right and middle buttons too.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && sMouseDown; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && sMouseDown && !sMouseWasDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !sMouseDown && sMouseWasDown; }
    }
}
