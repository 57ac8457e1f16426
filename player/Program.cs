// The host's part of the game: what Unity's player does. It builds the boot scene's objects in code, runs frames at a
// fixed step, hands the user's input to the engine stand-in and prints the screen as text.
// Usage: dotnet run --project player -- [COMMAND-FILE] [--scene NAME] [--log FILE]   (commands on stdin when no file)
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Player
{
    /// <summary>
    /// Length of one frame, a thirtieth of a second; every Tick advances game time by it and "wait"
    /// turns seconds into frames with it.
    /// </summary>
    const float Step = 1f / 30f;

    public static int Main(string[] args)
    {
        string file = null, scene = null, log = null;
        // "--scene" and "--log" take the following argument as their value; any other argument
        // names the command file, and with several the last one is used.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--scene") scene = args[++i];
            else if (args[i] == "--log") log = args[++i];
            else file = args[i];
        }
        // Fills in a default server address only when the environment has none, so an address
        // given from outside is kept.
        if (Environment.GetEnvironmentVariable("GAME_SERVER_URL") == null)
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:5080/");
        }
        if (log != null)
        {
            // The writer is wrapped to be usable from several threads and flushes on each write,
            // so log lines reach the file at once.
            PlayerHost.Log = TextWriter.Synchronized(new StreamWriter(log, false) { AutoFlush = true });
        }
        // As in Unity's player: an exception no code catches on another thread (a job's worker, a network callback) is
        // logged and the game goes on, where .NET would end the process.
        System.Runtime.ExceptionServices.ExceptionHandling.SetUnhandledExceptionHandler(e =>
        {
            Debug.LogException(e);
            return true;
        });
        // Boot runs before any command is read, so the first scene exists and one frame has
        // already run.
        Boot(scene);
        TextReader input = file != null ? new StreamReader(file) : Console.In;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with "#" are skipped silently; every other line is
            // echoed after "> " so the output shows which command caused what follows.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try
            {
                // Only Run returning false, on "quit" or when the game has asked to quit, ends the
                // loop; an exception from a command does not.
                if (!Run(line)) break;
            }
            catch (Exception e)
            {
                Debug.LogException(e);   // as in Unity: a handler's exception is logged and the game goes on
            }
        }
        // Once input ends or a quit is seen, the game gets its quit message and the log is flushed
        // before the process ends.
        PlayerHost.SendApplicationQuit();
        PlayerHost.Log.Flush();
        Environment.Exit(0);   // as Unity's player: quitting ends the process whatever threads still run (a tool scene's job queue)
        return 0;
    }

    /// <summary>Starts the player as Unity would: the first scene (the loading screen, which loads "Main"), or the named scene.</summary>
    public static void Boot(string scene = null)
    {
        // The resources folder comes from UNITY_RESOURCES_PATH when set, otherwise from the search
        // upward from the build folder, which can yield null.
        PlayerHost.Initialize(Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH") ?? RepoResources());
        // Only the scene "Main" is built in code; any other name makes the builder return false,
        // and BuildMain itself always returns true.
        PlayerHost.SceneBuilder = name => name == "Main" && BuildMain();
        // A named scene is loaded directly and skips the loading screen; otherwise the
        // loading-screen object gets a canvas and two Text children wired into IntroLoadingScreen.
        if (scene != null)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
        }
        else
        {
            GameObject loading = new GameObject("IntroLoadingScreen", typeof(RectTransform));
            loading.AddComponent<Canvas>();
            IntroLoadingScreen screen = loading.AddComponent<IntroLoadingScreen>();
            screen.TextLoading = NewChild<Text>(loading, "TextLoading");
            screen.TextPercent = NewChild<Text>(loading, "TextPercent");
        }
        Tick();
    }

    /// <summary>The repo's Resources folder, found from where the player was built.</summary>
    static string RepoResources()
    {
        // Walks from the build output folder up one parent at a time to the first folder holding
        // Game.sln and returns its Resources subfolder, or null when no ancestor has it.
        for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
        {
            if (File.Exists(Path.Combine(d.FullName, "Game.sln"))) return Path.Combine(d.FullName, "Resources");
        }
        return null;
    }

    /// <summary>The objects the boot scene "Main" holds: cameras, canvases, the game's parent and GameControl with InitManager.</summary>
    static bool BuildMain()
    {
        // Depth 0 is the game camera, tagged MainCamera by NewCamera; the UI canvas draws through
        // depth 1 and the tutorial canvas through depth 2.
        NewCamera("GameCamera", 0);
        Camera ui = NewCamera("UICamera", 1);
        Camera alert = NewCamera("AlertCamera", 2);
        new GameObject("EventSystem").AddComponent<EventSystem>();
        NewCanvas("UICanvas", ui);

        // The tutorial camera and canvas are parented without keeping world position, so they keep
        // the local placement they were made with.
        GameObject tutorials = new GameObject("Tutorials");
        TutorialsContainer container = tutorials.AddComponent<TutorialsContainer>();
        container.Camera = new GameObject("TutorialCamera");
        container.Camera.transform.SetParent(tutorials.transform, false);
        container.Camera.AddComponent<Camera>().orthographic = true;
        container.UICanvas = NewCanvas("TutorialCanvas", alert);
        container.UICanvas.transform.SetParent(tutorials.transform, false);

        // Adds an empty "Game" parent, then GameControl with Tween, InitManager and GameControl
        // added in that order.
        new GameObject("Game");
        GameObject control = new GameObject("GameControl");
        control.AddComponent<Tween>();
        control.AddComponent<InitManager>();
        control.AddComponent<GameControl>();
        return true;
    }

    static Camera NewCamera(string name, int depth)
    {
        Camera camera = new GameObject(name).AddComponent<Camera>();
        camera.orthographic = true;
        camera.depth = depth;
        // At z = -10 the orthographic camera sees objects at z = 0; only the depth-0 camera gets
        // the MainCamera tag, which Camera.main looks up.
        camera.transform.position = new Vector3(0f, 0f, -10f);
        if (depth == 0) camera.gameObject.tag = "MainCamera";
        return camera;
    }

    static GameObject NewCanvas(string name, Camera camera)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        Canvas canvas = go.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = camera;
        CanvasScaler scaler = go.AddComponent<CanvasScaler>();
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        // Scales UI against a 640 x 1136 portrait layout, and the raycaster lets pointer hits
        // reach this canvas's elements.
        scaler.referenceResolution = new Vector2(640f, 1136f);
        go.AddComponent<GraphicRaycaster>();
        return go;
    }

    static T NewChild<T>(GameObject parent, string name) where T : Component
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    /// <summary>Runs one command; false on quit.</summary>
    public static bool Run(string line)
    {
        // Splits into at most three parts so the text of "type PATH TEXT" keeps its spaces, e.g.
        // "type Panel/Input hello world" gives a[2] = "hello world"; "click" and "push" take the
        // rest of the raw line, and "touch" and "drag" split it again in full.
        string[] a = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        switch (a[0])
        {
            // Seconds are turned into frames rounded up: "wait 0.05" is 1.5 frames, run as 2.
            case "wait": Frames((int)Math.Ceiling(float.Parse(a[1]) / Step)); break;
            case "frames": Frames(int.Parse(a[1])); break;
            case "click":
                {
                    // "click " is six characters, so the rest of the line is the path; after the
                    // outcome is printed, two frames run so the tap's effect shows before the next
                    // command.
                    GameObject go = Find(line.Substring(6).Trim());
                    Console.WriteLine(go == null ? "no object " + line.Substring(6).Trim() : PointerInput.Click(go) ? "clicked " + PathOf(go.transform) : "nothing took the tap on " + PathOf(go.transform));
                    Frames(2);
                    break;
                }
            case "touch":
                {
                    string[] p = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    Vector2 at = new Vector2(float.Parse(p[1]), float.Parse(p[2]));
                    // FINGERS defaults to 1; the touch is pressed for one frame and released over
                    // the next two.
                    Press(at, p.Length > 3 ? int.Parse(p[3]) : 1);
                    Release(at);
                    break;
                }
            case "drag":
                {
                    string[] p = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    Vector2 from = new Vector2(float.Parse(p[1]), float.Parse(p[2]));
                    Vector2 to = new Vector2(float.Parse(p[3]), float.Parse(p[4]));
                    Press(from, 1);
                    // Moves in six equal steps, one frame each, ending exactly at the target: from
                    // (0,0) to (60,0) passes x = 10, 20 ... 60, for nine frames counting press and
                    // release.
                    for (int i = 1; i <= 6; i++)
                    {
                        Vector2 at = Vector2.Lerp(from, to, i / 6f);
                        PointerInput.Move(at);
                        // Each step sets both a moved touch for finger 0 and a held mouse, so code
                        // reading either input sees the drag.
                        PlayerHost.SetTouches(NewTouch(0, at, TouchPhase.Moved));
                        PlayerHost.SetMouse(at, true);
                        Tick();
                    }
                    Release(to);
                    break;
                }
            case "type":
                {
                    // The path is a single word here; with no text an empty string is typed.
                    GameObject go = Find(a[1]);
                    Console.WriteLine(go != null && PointerInput.Type(go, a.Length > 2 ? a[2] : "") ? "typed" : "nothing took the text");
                    Frames(2);
                    break;
                }
            // Pause also sends loss of focus and resume its return, each followed by one frame.
            case "pause": PlayerHost.SendApplicationPause(true); PlayerHost.SendApplicationFocus(false); Frames(1); break;
            case "resume": PlayerHost.SendApplicationPause(false); PlayerHost.SendApplicationFocus(true); Frames(1); break;
            // "push" is four characters, so the rest of the line is the delivered message.
            case "push": Firebase.Messaging.FirebaseMessaging.Deliver(line.Substring(4).Trim()); Frames(1); break;
            // Prints the screen without running a frame.
            case "screen": Console.Write(Screen()); break;
            case "quit": return false;
            default: Console.WriteLine("commands: wait S | frames N | click PATH | touch X Y [FINGERS] | drag X1 Y1 X2 Y2 | type PATH TEXT | pause | resume | push MESSAGE | screen | quit"); break;
        }
        // After any command other than "quit", the loop also stops if the game asked to quit
        // during that command's frames.
        return !PlayerHost.QuitRequested;
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Tick();
    }

    static readonly System.Diagnostics.Stopwatch sRealTime = System.Diagnostics.Stopwatch.StartNew();
    static double sGameTime;

    /// <summary>One frame; game time keeps pace with real time, as on a device, so network answers arrive in game time.</summary>
    static void Tick()
    {
        // Game time moves one step, then the thread sleeps while game time is ahead of real time;
        // when behind, frames run back to back until caught up. After 30 ticks game time is 1.0 s,
        // so if only 0.4 s of real time has passed the tick sleeps about 600 ms.
        sGameTime += Step;
        double ahead = sGameTime - sRealTime.Elapsed.TotalSeconds;
        if (ahead > 0) System.Threading.Thread.Sleep((int)(ahead * 1000));
        PlayerHost.Frame(Step);
    }

    static Touch NewTouch(int finger, Vector2 at, TouchPhase phase)
    {
        Touch t = new Touch();
        t.fingerId = finger;
        t.position = at;
        t.phase = phase;
        t.tapCount = 1;
        return t;
    }

    static void Press(Vector2 at, int fingers)
    {
        PointerInput.Down(at);
        Touch[] touches = new Touch[fingers];
        // Extra fingers sit 40 units to the right of each other: three fingers at (100, 200) touch
        // at x = 100, 140 and 180; the mouse is held at the first point.
        for (int i = 0; i < fingers; i++) touches[i] = NewTouch(i, at + new Vector2(40f * i, 0f), TouchPhase.Began);
        PlayerHost.SetTouches(touches);
        PlayerHost.SetMouse(at, true);
        Tick();
    }

    static void Release(Vector2 at)
    {
        // One frame shows finger 0 ended with the mouse up, then a frame with no touches, so the
        // end is seen once before touches clear; only finger 0 gets an ended touch.
        PointerInput.Up(at);
        PlayerHost.SetTouches(NewTouch(0, at, TouchPhase.Ended));
        PlayerHost.SetMouse(at, false);
        Tick();
        PlayerHost.SetTouches();
        Tick();
    }

    /// <summary>An object by its path from a root ("UICanvas/MapHUD/Menu"), or else the first active object with that name.</summary>
    public static GameObject Find(string path)
    {
        // The first path segment is matched against root names and the rest found under that root;
        // an exact path match returns at once, even on a later root. Otherwise the first active
        // object found depth-first whose name equals the whole string, or whose full path ends
        // with "/" and it, is returned: "MapHUD/Menu" matches "UICanvas/MapHUD/Menu".
        string[] parts = path.Split('/', 2);
        GameObject byName = null;
        foreach (GameObject root in PlayerHost.RootObjects)
        {
            if (root.name == parts[0])
            {
                Transform t = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
                if (t != null) return t.gameObject;
            }
            if (byName == null && root.activeInHierarchy) byName = FindByName(root.transform, path);
        }
        return byName;
    }

    static GameObject FindByName(Transform t, string name)
    {
        // Children of an inactive object are still visited, but they are inactive in the hierarchy
        // too, so nothing under an inactive object matches.
        if (t.gameObject.activeInHierarchy && (t.name == name || PathOf(t).EndsWith("/" + name))) return t.gameObject;
        for (int i = 0; i < t.childCount; i++)
        {
            GameObject found = FindByName(t.GetChild(i), name);
            if (found != null) return found;
        }
        return null;
    }

    static string PathOf(Transform t)
    {
        // Joins names from the root down, e.g. "UICanvas/MapHUD/Menu".
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    /// <summary>The screen as text: each active canvas with its texts and buttons, each world object with a sprite or text.</summary>
    public static string Screen()
    {
        StringBuilder sb = new StringBuilder("=== screen at " + Time.time.ToString("0.0") + "s ===\n");
        foreach (GameObject root in PlayerHost.RootObjects)
        {
            if (root.activeInHierarchy) Describe(root.transform, sb);
        }
        return sb.ToString();
    }

    static void Describe(Transform t, StringBuilder sb)
    {
        GameObject go = t.gameObject;
        // A zero-scale object is treated as not drawn, and its children are skipped along with it.
        if (!go.activeInHierarchy || t.localScale == Vector3.zero) return;   // not drawn
        string path = PathOf(t);
        Canvas canvas = go.GetComponent<Canvas>();
        // Only root canvases get a line; nested canvases are walked without one.
        if (canvas != null && canvas.isRootCanvas) sb.Append("[canvas] ").Append(path).Append('\n');
        Text text = go.GetComponent<Text>();
        // Empty or disabled texts are left out, and line breaks are shown as " / " to keep one
        // line per text.
        if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) sb.Append("  \"").Append(text.text.Replace("\n", " / ")).Append("\"  ").Append(path).Append('\n');
        Selectable button = go.GetComponent<Selectable>();
        // The element's type name in lower case, with ", off" when not interactable, e.g.
        // "[toggle, off]".
        if (button != null && button.enabled) sb.Append("  [").Append(button.GetType().Name.ToLower()).Append(button.interactable ? "" : ", off").Append("] ").Append(path).Append('\n');
        // Outside any canvas a TextMesh is listed before a sprite and even when disabled, while a
        // sprite is listed only when enabled. The position uses a camera under the same root, else
        // the main camera, and is cut to whole numbers; with no camera the raw world position is
        // shown.
        if (go.GetComponentInParent<Canvas>() == null)
        {
            SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
            TextMesh mesh = go.GetComponent<TextMesh>();
            string what = mesh != null ? "\"" + mesh.text + "\"" : sprite != null && sprite.enabled ? "sprite " + (sprite.sprite != null ? sprite.sprite.name : "none") : null;
            if (what != null)
            {
                Camera cam = t.root.GetComponentInChildren<Camera>() ?? Camera.main;
                Vector3 at = cam != null ? cam.WorldToScreenPoint(t.position) : t.position;
                sb.Append("  (").Append((int)at.x).Append(',').Append((int)at.y).Append(") ").Append(what).Append("  ").Append(path).Append('\n');
            }
        }
        // Children come after the object's own lines, so output follows the hierarchy depth-first.
        for (int i = 0; i < t.childCount; i++) Describe(t.GetChild(i), sb);
    }
}
