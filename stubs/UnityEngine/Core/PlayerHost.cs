// The host side of the engine stand-in (what Unity's player does): set-up, frame stepping, application events, input.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class PlayerHost
    {
        public static string ResourcesPath { get; private set; }
        public static string PersistentDataPath { get; private set; }
        public static string Identifier = Environment.GetEnvironmentVariable("UNITY_APP_IDENTIFIER") ?? "com.velnetra.WordCharm";
        public static string Version = "3.19.0";
        public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static TextWriter Log = Console.Out;
        public static Func<string, bool> SceneBuilder;
        public static bool QuitRequested;
        public static readonly List<string> OpenedUrls = new List<string>();

        public static void Initialize(string resourcesPath = null, string persistentDataPath = null)
        {
            resourcesPath = resourcesPath ?? Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH") ?? FindResources();
            persistentDataPath = persistentDataPath ?? Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
                ?? Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
            ResourcesPath = Path.GetFullPath(resourcesPath);
            PersistentDataPath = Path.GetFullPath(persistentDataPath);
            Directory.CreateDirectory(PersistentDataPath);
        }

        // Destroys every object and scene and restarts the clock (for a fresh run in the same process).
        public static void Reset()
        {
            Engine.Reset();
            Resources.ClearCache();
            AssetBundle.sLoaded.Clear();
            Input.sTouches = new Touch[0];
            Input.sKeysDown.Clear();
            QuitRequested = false;
            OpenedUrls.Clear();
        }

        static string FindResources()
        {
            for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
            {
                string p = Path.Combine(d.FullName, "Resources");
                if (Directory.Exists(p)) return p;
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
        }

        internal static void EnsureInitialized() { if (ResourcesPath == null) Initialize(); }

        // Advances Time by dt seconds and runs one frame: Start, Update, coroutines, Invokes, LateUpdate, end of frame.
        public static void Frame(float dt)
        {
            EnsureInitialized();
            Engine.Frame(dt);
            Input.sMouseWasDown = Input.sMouseDown;
            Input.sKeysDown.Clear();
        }

        public static void SendApplicationPause(bool paused) { Engine.Broadcast(m => m.OnApplicationPause, paused); }
        public static void SendApplicationFocus(bool focused) { Engine.Broadcast(m => m.OnApplicationFocus, focused); }
        public static void SendApplicationQuit() { Engine.Broadcast(m => m.OnApplicationQuit); }

        // All live root objects of all loaded scenes, DontDestroyOnLoad ones last.
        public static IEnumerable<GameObject> RootObjects { get { return Engine.Roots(); } }

        public static void SetTouches(params Touch[] touches) { Input.sTouches = touches ?? new Touch[0]; }
        public static void PressKey(KeyCode key) { Input.sKeysDown.Add(key); }
        public static void SetMouse(Vector3 position, bool down) { Input.sMouse = position; Input.sMouseDown = down; }
    }
}
