using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

public class PowerUpTests
{
    // A player with levels 1-2 won, one hammer and one color-purge booster (granted through the server's profile) picks the
    // booster in level 3's pre-game dialog: its butterfly tile is on the board at the start. The hammer breaks a tile (score
    // rises, the count drops to 0); a second tap on the empty hammer opens the power-up store instead.
    [Fact]
    public void BoosterShowsHammerBreaksATileThenTheStoreOpens()
    {
        using (ServerFixture server = new ServerFixture())
        {
            PlayerRun first = PlayerRun.Play("wait 22", server.Url);
            string user = Regex.Match(first.Log, "\"username\":\"(\\w+)\"").Groups[1].Value;
            using (HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(server.Url) })
            {
                http.PostAsync("api/v1/login/", new StringContent("username=" + user, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
                http.PutAsync("api/v1/profile/", new StringContent("{\"level_scores\":{\"1\":4194804,\"2\":4194804,\"20004\":1,\"20015\":1}}")).Result.EnsureSuccessStatusCode();
            }

            PlayerRun run = PlayerRun.Play("wait 24;touch 540 960;wait 4;click UICanvas/PreGameDialog/Main/Panel/Boosters/PG_BoosterModule;"
                + "click UICanvas/PreGameDialog/Main/Panel/Play;wait 14;screen;touch 539 414;wait 1;click UICanvas/GameHUD/BotPanel/PowerBreak;wait 1;"
                + "touch 539 721;wait 5;screen;touch 539 414;wait 1;click UICanvas/GameHUD/BotPanel/PowerBreak;wait 3;screen", server.Url, first.SaveFolder);
            string[] screens = run.Screen.Split("=== screen");
            Assert.Contains("sprite Butterfly  Game/Grid/GameTile/Control/ButterflyPrefab/Butterfly", screens[1]);
            Assert.Contains("[Inventory]: PGPurge -1 = 0", run.Log);
            Assert.Contains("[Inventory]: PowerUpBreak -1 = 0", run.Log);
            Assert.Contains("Insuficient PowerBreak Power Ups", run.Log);
            Assert.Contains("UICanvas/PowerUpStoreDialog/Content/Title", screens[3]);
        }
    }
}
