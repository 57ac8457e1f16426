using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the player (the game from its start) as its own process on a command script, against the game-server
/// stand-in or with no server; returns what it printed and the game's log.</summary>
public sealed class PlayerRun
{
    /// <summary>
    /// Tests run one at a time: they set process-wide environment variables that every player and
    /// server they start inherits.
    /// </summary>
    public string Screen;
    public string Log;
    public string SaveFolder;

    /// <summary>The account the game registered on the server in this run.</summary>
    public string User
    {
        // Returns "" if the log has no username, for example when the run never reached a server.
        get { return Regex.Match(Log, "\"username\":\"(\\w+)\"").Groups[1].Value; }
    }

    static string Root
    {
        get
        {
            // Walks up from the test binaries to the folder holding Game.sln, and throws if there
            // is none.
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            {
                if (File.Exists(Path.Combine(d.FullName, "Game.sln"))) return d.FullName;
            }
            throw new DirectoryNotFoundException("repo root");
        }
    }

    public static string NewFolder()
    {
        // A new GUID each call, so runs never share a save folder unless one is passed in.
        string dir = Path.Combine(Path.GetTempPath(), "wordcharm-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Plays the commands (one a line); serverUrl null means no server is listening; scene a tool scene instead of the boot;
    /// atPause, when given, runs once the first "pause" command has run (the app in the background), before the commands after it.</summary>
    public static PlayerRun Play(string commands, string serverUrl = null, string saveFolder = null, string scene = null, Action atPause = null)
    {
        PlayerRun run = new PlayerRun();
        run.SaveFolder = saveFolder ?? NewFolder();
        string script = Path.Combine(run.SaveFolder, "commands.txt");
        string log = Path.Combine(run.SaveFolder, "game.log");
        // Each ';' becomes a line, so a command can't contain ';'. The trailing quit makes the
        // player exit so its output can be read to the end.
        File.WriteAllText(script, commands.Replace(";", "\n") + "\nquit\n");
        // With atPause, the script is fed on stdin instead of being passed as a file.
        ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\" " + (atPause == null ? "\"" + script + "\" " : "") + "--log \"" + log + "\"" + (scene != null ? " --scene " + scene : ""));
        info.WorkingDirectory = Root;
        info.RedirectStandardOutput = true;
        info.RedirectStandardInput = atPause != null;
        info.Environment["UNITY_PERSISTENT_DATA_PATH"] = Path.Combine(run.SaveFolder, "pd");
        // With no server, the URL points at a port just freed, so connections are refused.
        info.Environment["GAME_SERVER_URL"] = serverUrl ?? "http://127.0.0.1:" + FreePort() + "/";
        using (Process p = Process.Start(info))
        {
            // stdout is read to the end before WaitForExit; otherwise a full pipe would block the
            // player.
            run.Screen = atPause != null ? Interact(p, File.ReadAllText(script), atPause) : p.StandardOutput.ReadToEnd();
            p.WaitForExit();
        }
        // The log is "" if the player never created it.
        run.Log = File.Exists(log) ? File.ReadAllText(log) : "";
        return run;
    }

    /// <summary>Feeds the script on stdin: after the pause the player waits for its next line while atPause runs.</summary>
    static string Interact(Process p, string script, Action atPause)
    {
        // The script must contain "pause" on its own line, not as the first line. If it doesn't,
        // IndexOf gives -1 and the cut lands at 6, inside the first command.
        int cut = script.IndexOf("\npause\n") + "\npause\n".Length;
        // "frames 1" gives the player one more command after the pause. Its echoed "> " line marks
        // that the pause has run.
        p.StandardInput.Write(script.Substring(0, cut) + "frames 1\n");
        p.StandardInput.Flush();
        StringBuilder screen = new StringBuilder();
        bool paused = false;
        // Stops at the first echoed command after "> pause", or at the end of output.
        for (string line = p.StandardOutput.ReadLine(); line != null && !(paused && line.StartsWith("> ")); line = p.StandardOutput.ReadLine())
        {
            screen.Append(line + "\n");
            paused = paused || line == "> pause";
        }
        atPause();
        p.StandardInput.Write(script.Substring(cut));
        // Closing stdin tells the player there are no more lines.
        p.StandardInput.Close();
        return screen + p.StandardOutput.ReadToEnd();
    }

    public static int FreePort()
    {
        // Port 0 lets the OS pick a free port. It is freed again at once, so another process may
        // take it before it is used.
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }
}

/// <summary>The game-server stand-in on a free port with its own accounts, for the tests that talk to it. It serves its own
/// copy of the data host's files (Root), which a test may change as a developer would put new data on the server.</summary>
public sealed class ServerFixture : IDisposable
{
    public readonly string Url;
    public readonly string Root = PlayerRun.NewFolder();
    readonly Process mServer;

    public ServerFixture()
    {
        int port = PlayerRun.FreePort();
        Url = "http://127.0.0.1:" + port + "/";
        string www = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "stubs", "GameServer", "www"));
        foreach (string file in Directory.GetFiles(www, "*", SearchOption.AllDirectories))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Root, Path.GetRelativePath(www, file))));
            File.Copy(file, Path.Combine(Root, Path.GetRelativePath(www, file)));
        }
        ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "GameServer.dll") + "\" --port " + port
            + " --root \"" + Root + "\" --state \"" + PlayerRun.NewFolder() + "\"");
        info.RedirectStandardOutput = true;
        mServer = Process.Start(info);
        // The first line of output means the server is up before any test connects.
        mServer.StandardOutput.ReadLine();
    }

    /// <summary>Logs in as user (registering a new one) and puts this profile JSON on the account, as another device would.</summary>
    public void PutProfile(string user, string profile)
    {
        // With cookies off, the Cookie header set by hand below is sent as written.
        using (HttpClient http = new HttpClient(new HttpClientHandler { UseCookies = false }))
        {
            // registering=true creates the account if it doesn't exist yet.
            string login = http.PostAsync(Url + "api/v1/login/", new StringContent("username=" + user + "&registering=true", Encoding.UTF8,
                "application/x-www-form-urlencoded")).Result.Content.ReadAsStringAsync().Result;
            HttpRequestMessage put = new HttpRequestMessage(HttpMethod.Put, Url + "api/v1/profile/");
            // Uses the session id from the login's JSON answer.
            put.Headers.Add("Cookie", "sessionid=" + Regex.Match(login, "\"sessionid\":\"(\\w+)\"").Groups[1].Value);
            put.Content = new StringContent(profile);
            http.SendAsync(put).Result.EnsureSuccessStatusCode();
        }
    }

    public void Dispose()
    {
        mServer.Kill();
        mServer.Dispose();
    }
}
