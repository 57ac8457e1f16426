using System;
using Xunit;

public class TutorialTests : IClassFixture<ServerFixture>
{
    readonly ServerFixture mServer;

    public TutorialTests(ServerFixture server)
    {
        mServer = server;
    }

    // A new player's level 1 shows its tutorial: a tap dismisses the first alert, then only the highlighted tile moves (dragging
    // another tile, a move that would match, is refused), the shown swipe is taken and the last alert follows; a tap ends it. After a restart of
    // the player the tutorial is not shown again.
    [Fact]
    public void FirstLevelTutorialTakesOnlyTheShownMoveAndIsNotShownAgain()
    {
        PlayerRun run = PlayerRun.Play("wait 24;touch 540 960;wait 8;screen;touch 540 100;wait 2;drag 386 414 386 567;wait 3;screen;"
            + "drag 386 721 386 567;wait 4;screen;touch 540 100;wait 3", mServer.Url);
        // Index 0 holds the output before the first capture, so screens 1 to 3 follow the three
        // "screen" commands in script order.
        string[] screens = run.Screen.Split("=== screen");
        Assert.Contains("\"Swap two tiles to make a row of three of the same colour.\"  Tutorials/TutorialCanvas/TutorialAlert", screens[1]);
        Assert.Contains("Swipe the shown tile down", screens[2]);
        // The refused drag from 414 to 567 must leave both tiles where they were.
        Assert.Contains("(386,567) sprite Green_Normal  Game/Grid/GameTile/Control/Tile", screens[2]);
        Assert.Contains("(386,414) sprite Blue_Normal  Game/Grid/GameTile/Control/Tile", screens[2]);
        Assert.Contains("Match next to letter tiles", screens[3]);
        Assert.Contains("(386,721) sprite Green_Normal  Game/Grid/GameTile/Control/Tile", screens[3]);

        // Reusing the first run's save folder makes this the same player restarted rather than a
        // new one.
        PlayerRun again = PlayerRun.Play("wait 24;touch 540 960;wait 10;screen", mServer.Url, run.SaveFolder);
        Assert.DoesNotContain("TutorialAlert", again.Screen);
        Assert.Contains("UICanvas/GameHUD/", again.Screen);
    }
}
