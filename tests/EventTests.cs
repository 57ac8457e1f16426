using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

public class EventTests : IClassFixture<ServerFixture>
{
    readonly ServerFixture mServer;

    public EventTests(ServerFixture server)
    {
        mServer = server;
    }

    // The served event list holds a past event and an open one: only the open one is loaded; with level 1 won on the account the
    // map shows its banner, a tap opens the event screen listing both tiers, Play opens the event level's pre-game.
    [Fact]
    public void OpenEventBannerListsTiersAndPlays()
    {
        PlayerRun first = PlayerRun.Play("wait 22", mServer.Url);
        string user = Regex.Match(first.Log, "\"username\":\"(\\w+)\"").Groups[1].Value;
        using (HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(mServer.Url) })
        {
            http.PostAsync("api/v1/login/", new StringContent("username=" + user, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
            http.PutAsync("api/v1/profile/", new StringContent("{\"level_scores\":{\"1\":4194804}}")).Result.EnsureSuccessStatusCode();
        }
        PlayerRun run = PlayerRun.Play("wait 24;screen;click UICanvas/MapHUD/ChallengeEventBanner(Clone);wait 3;click ChallengeEvent/PlayButton;wait 3;screen",
            mServer.Url, first.SaveFolder);
        Assert.Contains("Event:WinterChallenge is open", first.Log);
        Assert.DoesNotContain("SpringChallenge", run.Log);
        Assert.Contains("\"WINTERCHALLENGE\"  UICanvas/MapHUD/ChallengeEventBanner(Clone)/Title", run.Screen);
        Assert.Contains("\"TIER 1: 0/2 LEVELS - PRIZE PowerUpBreak x2, Gem x5\"  UICanvas/ChallengeEvent/Tiers/Tier1/Label", run.Screen);
        Assert.Contains("\"TIER 2: 0/1 LEVELS - PRIZE PowerUpSwap x3\"  UICanvas/ChallengeEvent/Tiers/Tier2/Label", run.Screen);
        Assert.Contains("\"WINTERCHALLENGE\"  UICanvas/PreGameDialog/Main/Panel/Top/EventTitle", run.Screen);
    }
}
