using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

public class PowerUpTests
{
    // A player with levels 1-9 won (chapter 2's slices themed), a hammer, a swap and the four pre-game boosters (granted
    // through the server's profile) picks all four boosters for level 10: its line-clear, bomb (sunflower) and purge
    // (butterfly) tiles are on the board at the start and the star fall has broken tiles; the unlocks are saved. The hammer
    // breaks a tile and the swap exchanges two tiles, once a first pick tapped again is let go (each count drops to 0 on the HUD,
    // the server's grants are cleared); a second tap on the empty hammer opens the power-up store instead.
    [Fact]
    public void BoostersShowAtTheStartPowerUpsChangeTheBoardThenTheStoreOpens()
    {
        // The seed fixes the board, so the touch coordinates below always hit the same tiles.
        string seed = Environment.GetEnvironmentVariable("UNITY_RANDOM_SEED");
        Environment.SetEnvironmentVariable("UNITY_RANDOM_SEED", "7");
        try
        {
            using (ServerFixture server = new ServerFixture())
            using (HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(server.Url) })
            {
                PlayerRun first = PlayerRun.Play("wait 22", server.Url);
                string login = "username=" + first.User;
                // The account exists only after the first run has registered it.
                http.PostAsync("api/v1/login/", Form(login)).Result.EnsureSuccessStatusCode();
                string scores = "\"1\":4194804,\"2\":4194804,\"3\":4194804,\"4\":4194804,\"5\":4194804,\"6\":4194804,\"7\":4194804,\"8\":4194804,\"9\":4194804";
                // These grants are set through the server, as another device would, and the next
                // run picks them up.
                http.PutAsync("api/v1/profile/", new StringContent("{\"level_scores\":{" + scores + ",\"20004\":1,\"20005\":1,\"20015\":1,\"20016\":1,\"20017\":1,\"20018\":1},"
                    + "\"packs\":{\"0:1\":2,\"0:2\":3,\"0:3\":4}}")).Result.EnsureSuccessStatusCode();

                // The four touches on row 1247 pick the four boosters before Play.
                PlayerRun run = PlayerRun.Play("wait 24;touch 540 960;wait 4;touch 236 1247;touch 439 1247;touch 641 1247;touch 844 1247;"
                    + "click UICanvas/PreGameDialog/Main/Panel/Play;wait 14;screen;touch 539 414;wait 1;click UICanvas/GameHUD/BotPanel/PowerBreak;wait 1;"
                    + "touch 539 721;wait 4;screen;click UICanvas/GameHUD/BotPanel/PowerSwap;wait 1;touch 693 1182;wait 1;touch 693 1182;"
                    + "touch 847 1182;wait 1;touch 1000 1182;wait 4;screen;"
                    + "click UICanvas/GameHUD/BotPanel/PowerBreak;wait 3;screen", server.Url, first.SaveFolder);
                // Index 0 is the text before the first marker, so screens[1] is the level's first
                // screen.
                string[] screens = run.Screen.Split("=== screen");
                Assert.Contains("\"Level 10\"  UICanvas/GameInfoHUD/TopPanel/LevelName", screens[1]);
                Assert.Contains("sprite LineClear  Game/Grid/GameTile/Control/LineClearPrefab/LineClear", screens[1]);
                Assert.Contains("sprite Sunflower  Game/Grid/GameTile/Control/SunflowerPrefab/Sunflower", screens[1]);
                Assert.Contains("sprite Butterfly  Game/Grid/GameTile/Control/ButterflyPrefab/Butterfly", screens[1]);
                Assert.DoesNotContain("\"0\"  UICanvas/GameInfoHUD/TopPanel/ScorePanel/Score", screens[1]);
                // A "-1 = 0" line shows that one item was used and none are left.
                foreach (string id in new[] { "PGPurge", "PGStar", "PGBomb", "PGLineClear", "PowerUpBreak", "PowerUpSwap" })
                {
                    Assert.Contains("[Inventory]: " + id + " -1 = 0", run.Log);
                }
                Assert.Contains("\"0\"  UICanvas/GameHUD/BotPanel/PowerBreak/PowerBreakLeft", screens[2]);
                Assert.Contains("\"0\"  UICanvas/GameHUD/BotPanel/PowerSwap/PowerSwapLeft", screens[3]);
                // Tile returns "" when no tile sprite is found at that spot. Without these checks,
                // two missing tiles would pass the swap comparison below.
                Assert.NotEqual("", Tile(screens[2], 847));
                Assert.NotEqual("", Tile(screens[2], 1000));
                // The two tiles on row 1182 must have traded places after the swap.
                Assert.Equal(Tile(screens[2], 847), Tile(screens[3], 1000));
                Assert.Equal(Tile(screens[2], 1000), Tile(screens[3], 847));
                Assert.Contains("Insuficient PowerBreak Power Ups", run.Log);
                Assert.DoesNotContain("Couldn't find AudioCue", run.Log);
                Assert.Contains("UICanvas/PowerUpStoreDialog/Content/Title", screens[4]);
                // Latin1 maps every byte to one char, so the binary save reads without decoding
                // errors and its ASCII names can still be found.
                Assert.Contains("PowerUpsUnlocks", File.ReadAllText(Path.Combine(first.SaveFolder, "pd", "GameSave", "Save01.rbd"), Encoding.Latin1));
                // Logging in again returns the account's profile as the server now holds it.
                string profile = http.PostAsync("api/v1/login/", Form(login)).Result.Content.ReadAsStringAsync().Result;
                Assert.Contains("\"20004\":0", profile);
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_RANDOM_SEED", seed);
        }
    }

    static StringContent Form(string body)
    {
        return new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded");
    }

    static string Tile(string screen, int x)
    {
        // Row 1182 is fixed, so this finds the sprite in column x, or "" if there is none.
        return Regex.Match(screen, "\\(" + x + ",1182\\) sprite (\\w+)  Game/Grid/GameTile/Control/Tile\n").Groups[1].Value;
    }
}
