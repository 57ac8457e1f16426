using System.IO;
using Xunit;

public class EventTests : IClassFixture<ServerFixture>
{
    readonly ServerFixture mServer;

    public EventTests(ServerFixture server)
    {
        mServer = server;
    }

    // The served event list holds a past event and an open one: only the open one is loaded; with level 1 won on the account (and the
    // event's downloaded bundle gone from the device, so the next start fetches it again) the map shows its banner, a tap opens the
    // event screen listing both tiers. Tier 1's level (2 moves, 3 blues) is played (a restart called off there refunds no life, as it
    // took none): the board's preset blue match meets the objective, Solve, the quote's letters win it; back on the event screen
    // tier 1 is done, Play is refused until its prize is claimed, and the claim gives the prize and opens tier 2.
    [Fact]
    public void PlayingAnEventLevelAdvancesTheTierAndGivesItsPrize()
    {
        PlayerRun first = PlayerRun.Play("wait 22", mServer.Url);
        mServer.PutProfile(first.User, "{\"level_scores\":{\"1\":4194804}}");
        File.Delete(Path.Combine(first.SaveFolder, "pd", "StreamingAssets", "ChallengeEventAssets.unity3d"));
        string letters = "";
        foreach (char c in "KNOWTHYSELF") letters += "click UICanvas/SolveHUD/Content/Letters/Letter" + c + "ButtonModule/Button;wait 0.5;";
        PlayerRun run = PlayerRun.Play("wait 24;screen;click UICanvas/MapHUD/ChallengeEventBanner(Clone);wait 3;screen;"
            + "click ChallengeEvent/PlayButton;wait 3;screen;click UICanvas/PreGameDialog/Main/Panel/Play;wait 14;"
            + "click UICanvas/GameHUD/TopPanel/TopRight/Pause;wait 2;click UICanvas/PauseDialog/Content/ReplayButton;wait 2;click UICanvas/QuitConfirmDialog/Content/ContinueButton;wait 2;"
            + "drag 386 721 386 567;wait 5;touch 540 1680;wait 2;" + letters + "wait 10;click UICanvas/LevelCompleteDialog/Content/Buttons/Next;wait 5;"
            + "click ChallengeEvent/PlayButton;wait 1;screen;click ChallengeEvent/PrizeButton;wait 2;screen", mServer.Url, first.SaveFolder);

        string[] screens = run.Screen.Split("=== screen");
        Assert.Contains("Event:WinterChallenge is open", first.Log);
        Assert.DoesNotContain("SpringChallenge", run.Log);
        Assert.Contains("\"WINTERCHALLENGE\"  UICanvas/MapHUD/ChallengeEventBanner(Clone)/Title", screens[1]);
        Assert.Contains("\"TIER 1: 0/1 LEVELS - PRIZE PowerUpBreak x2, Gem x5\"  UICanvas/ChallengeEvent/Tiers/Tier1/Label", screens[2]);
        Assert.Contains("\"TIER 2: 0/2 LEVELS - PRIZE PowerUpSwap x3\"  UICanvas/ChallengeEvent/Tiers/Tier2/Label", screens[2]);
        Assert.Contains("\"WINTERCHALLENGE\"  UICanvas/PreGameDialog/Main/Panel/Top/EventTitle", screens[3]);
        Assert.DoesNotContain("[Inventory]: Life +1", run.Log);
        Assert.Contains("Game Won!!!", run.Log);
        Assert.Contains("\"TIER 1: 1/1 LEVELS - PRIZE PowerUpBreak x2, Gem x5\"", screens[4]);
        Assert.Contains("\"CLAIM THE TIER 1 PRIZE FIRST\"  UICanvas/ChallengeEvent/Status", screens[4]);
        Assert.Contains("\"TIER 1: 1/1 LEVELS - PRIZE PowerUpBreak x2, Gem x5 (CLAIMED)\"", screens[5]);
        Assert.Contains("\"TIER 2 - LEVEL 1: TIMED\"  UICanvas/ChallengeEvent/Status", screens[5]);
        Assert.Contains("[Inventory]: Gem +5 = 5", run.Log);
        Assert.Contains("[Inventory]: PowerUpBreak +2 = 2", run.Log);
    }
}
