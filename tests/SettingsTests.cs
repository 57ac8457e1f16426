using Xunit;

public class SettingsTests : IClassFixture<ServerFixture>
{
    readonly ServerFixture mServer;

    public SettingsTests(ServerFixture server)
    {
        mServer = server;
    }

    /// <summary>A new user pauses the first level (the app goes to the background), mutes the music, quits to the map and opens
    /// settings; then the game restarts with the server gone: the mute is kept and the connection test fails.</summary>
    [Fact]
    public void PauseMutesSettingsShowAccountAndConnection()
    {
        const string toMap = "wait 30;touch 540 960;wait 5;pause;wait 1;resume;wait 2;screen;";
        const string quit = "click QuitButton;wait 2;click QuitConfirmDialog/Content/QuitButton;wait 10;click SettingsTab;wait 5;screen";
        PlayerRun run = PlayerRun.Play(toMap + "click PauseDialog/Content/MusicButton;" + quit, mServer.Url);
        Assert.Contains("\"PAUSED\"", run.Screen);
        Assert.Contains("[LocalNotification] scheduled #8", run.Log);
        Assert.Contains("[LocalNotification] cancelled #8 (BoldMoves", run.Log);
        Assert.Contains("MP_SettingsModule/MusicButton/Off/Text", run.Screen);
        Assert.Matches("\"CLIENT ID: [0-9a-f]{20}\"", run.Screen);
        Assert.DoesNotContain("NO NETWORK", run.Screen);

        PlayerRun again = PlayerRun.Play(toMap + quit, null, run.SaveFolder);
        Assert.Contains("\"MUSIC OFF\"  UICanvas/PauseDialog", again.Screen);
        Assert.Contains("\"NO NETWORK\"", again.Screen);
        Assert.Contains("\"CANNOT CONNECT\"", again.Screen);
    }
}
