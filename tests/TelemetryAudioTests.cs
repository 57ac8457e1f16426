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
    /// the map music plays; four fingers open the log dialog with the latest lines, and filtering the Default tag's info hides some.
    /// With level 1 won, the player plays the challenge event's first level with sound effects muted from the pause dialog: a swap
    /// that matches nothing swaps back, a blue match meets the objective (its cue plays at volume 0), Solve, the quote's letters
    /// win; back to the map, the level's begin/complete funnel and win events reach Facebook and AppsFlyer.</summary>
    [Fact]
    public void TelemetryMusicLogDialogAndALevelWon()
    {
        // The server takes the tag when it starts; it is cleared after so later server processes
        // don't inherit it.
        Environment.SetEnvironmentVariable("GAME_SERVER_AB_TAG", "B");
        PlayerRun run, level;
        // Both runs end inside the using block, so their output and logs are complete before the
        // server stops.
        using (ServerFixture server = new ServerFixture())
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_AB_TAG", null);
            // The trailing 4 makes this touch use four fingers, which opens the log dialog.
            run = PlayerRun.Play("wait 24;touch 540 960 4;frames 3;screen;"
                + "click UICanvas/LogDialog/Content/Settings/Controls/LogControlModule/Info;frames 2;screen", server.Url);
            server.PutProfile(run.User, "{\"level_scores\":{\"1\":4194804}}");
            string letters = "";
            foreach (char c in "KNOWTHYSELF") letters += "click UICanvas/SolveHUD/Content/Letters/Letter" + c + "ButtonModule/Button;wait 0.5;";
            level = PlayerRun.Play("wait 24;click UICanvas/MapHUD/ChallengeEventBanner(Clone);wait 3;click ChallengeEvent/PlayButton;wait 3;"
                + "click UICanvas/PreGameDialog/Main/Panel/Play;wait 14;click UICanvas/GameHUD/TopPanel/TopRight/Pause;wait 1;"
                + "click PauseDialog/Content/SoundButton;click PauseDialog/Content/ResumeButton;wait 1;drag 79 1335 232 1335;wait 2;"
                + "drag 386 721 386 567;wait 4;touch 540 1680;wait 2;" + letters + "wait 11;screen;"
                + "click UICanvas/LevelCompleteDialog/Content/Buttons/Map;wait 5", server.Url, run.SaveFolder);
        }
        Assert.Contains("incoming value: B", run.Log);
        Assert.Contains("RedirectData_B.txt", run.Log);
        Assert.Contains("[AppsFlyer] setCustomerUserID", run.Log);
        Assert.Contains("[Server] Making request to server for stream data: APPSFLYER", run.Log);
        Assert.Contains("[AudioSource] Play Score_Menu vol=1", run.Log);
        Assert.Contains("\"first_launch_date\"", File.ReadAllText(Path.Combine(run.SaveFolder, "pd", "GameSave", "Report.json")));

        string[] screens = run.Screen.Split("=== screen");
        // The text before the first marker, plus the two screens.
        Assert.Equal(3, screens.Length);
        const string line = "\"\\[Default\\] [^\"]*\"  UICanvas/LogDialog/Content/Logs/LogDisplayModule/LogString";
        Assert.True(Count(screens[1], "LogDisplayModule/LogString") >= 20);
        // Filtering out the Default tag's info must leave fewer Default lines than before.
        Assert.True(Count(screens[2], line) < Count(screens[1], line));

        Assert.Contains("No Match!! RETURN", level.Log);
        Assert.Contains("[AudioSource] Play Score_Gameplay vol=1", level.Log);
        // Either form is accepted, as long as the cue is at volume 0.
        Assert.Matches("\\[AudioSource\\] (Play SolveReady vol=0|Volume SolveReady 0\n)", level.Log);
        Assert.Contains("[AudioSource] Play Score_LevelCompleteEnd vol=1", level.Log);
        Assert.Contains("\"COMPLETE!\"  UICanvas/LevelCompleteDialog/Content/StarBanner/Title/Complete", level.Screen);
        // The level number may be logged with a minus sign.
        Assert.Matches("\\[Facebook\\] LogAppEvent level_win_event \\{level_number=Level-?\\d+, level_id=5248000000000000701, score=\\d+, star_count=\\d, moves_left=\\d+", level.Log);
        Assert.Matches("\\[Facebook\\] LogAppEvent first_use_funnel \\{event=Level-?\\d+_begin\\}", level.Log);
        Assert.Contains("[AppsFlyer] trackRichEvent level_win_event {level_number=", level.Log);
    }
}
