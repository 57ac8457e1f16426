using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class TelemetryAudioTests
{
    static int Count(string screen, string pattern)
    {
        return Regex.Matches(screen, pattern).Count;
    }

    /// <summary>A new player reaches the map: the server's A/B tag is taken, the install is reported (AppsFlyer, Report.json),
    /// the map music plays; four fingers open the log dialog with the latest lines, and filtering the Default tag's info hides some.</summary>
    [Fact]
    public void MapTelemetryMusicAndLogDialog()
    {
        Environment.SetEnvironmentVariable("GAME_SERVER_AB_TAG", "B");
        PlayerRun run;
        using (ServerFixture server = new ServerFixture())
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_AB_TAG", null);
            run = PlayerRun.Play("wait 24;touch 540 960 4;frames 3;screen;"
                + "click UICanvas/LogDialog/Content/Settings/Controls/LogControlModule/Info;frames 2;screen", server.Url);
        }
        Assert.Contains("incoming value: B", run.Log);
        Assert.Contains("RedirectData_B.txt", run.Log);
        Assert.Contains("[AppsFlyer] setCustomerUserID", run.Log);
        Assert.Contains("[Server] Making request to server for stream data: APPSFLYER", run.Log);
        Assert.Contains("[AudioSource] Play Score_Menu vol=1", run.Log);
        Assert.Contains("\"first_launch_date\"", File.ReadAllText(Path.Combine(run.SaveFolder, "pd", "GameSave", "Report.json")));

        string[] screens = run.Screen.Split("=== screen");
        Assert.Equal(3, screens.Length);
        const string line = "\"\\[Default\\] [^\"]*\"  UICanvas/LogDialog/Content/Logs/LogDisplayModule/LogString";
        Assert.True(Count(screens[1], "LogDisplayModule/LogString") >= 20);
        Assert.True(Count(screens[2], line) < Count(screens[1], line));
    }
}
