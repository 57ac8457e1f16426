using System.Text.RegularExpressions;
using Xunit;

public class MapTests : IClassFixture<ServerFixture>
{
    readonly ServerFixture mServer;

    public MapTests(ServerFixture server)
    {
        mServer = server;
    }

    // A new player's level 1 is open (its intro letter shows). With level 1 won on the account (as on another device), a tap
    // on locked level 3 is refused, a tap on level 2 opens its pre-game dialog with its number and objectives, Play starts it.
    [Fact]
    public void LockedLevelRefusedAndPreGameDialogPlaysLevelTwo()
    {
        PlayerRun first = PlayerRun.Play("wait 24;screen", mServer.Url);
        Assert.Contains("Map01/IntroMarker", first.Screen);
        Assert.Equal(2, Regex.Matches(first.Screen, "sprite LevelMarker_Locked").Count);
        mServer.PutProfile(first.User, "{\"level_scores\":{\"1\":4194804}}");

        PlayerRun run = PlayerRun.Play("wait 24;touch 900 960;wait 3;touch 200 960;wait 4;screen;"
            + "click UICanvas/PreGameDialog/Main/Panel/Play;wait 12;touch 540 100;wait 3;screen", mServer.Url, first.SaveFolder);
        Assert.Contains("Level Locked", run.Log);
        Assert.Contains("\"LEVEL2\"  UICanvas/PreGameDialog/Main/Panel/Top/LevelTitle", run.Screen);
        Assert.Contains("\"15\"  UICanvas/PreGameDialog/Main/Panel/Objectives/", run.Screen);
        Assert.Contains("Game State Set from: Transition to: Level", run.Log);
        Assert.Contains("UICanvas/GameHUD/", run.Screen.Substring(run.Screen.LastIndexOf("=== screen")));
    }
}
