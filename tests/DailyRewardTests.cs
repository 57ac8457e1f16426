using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

public class DailyRewardTests
{
    /// <summary>A player whose levels 1-3 are won (the game's save on the server) claims the daily gift once (a second claim finds
    /// no gift to open), then plays the slice-complete sequence: the prize lands, the theme already chosen is refused, Nature is
    /// chosen (level 4 then opens its pre-game at once), and the server keeps both the streak and the new slice theme.</summary>
    [Fact]
    public void DailyGiftOnceAndCompletedSliceChoosesTheNextTheme()
    {
        using (ServerFixture server = new ServerFixture())
        using (HttpClient http = new HttpClient())
        {
            // This first run only creates the account and its save folder.
            PlayerRun first = PlayerRun.Play("wait 12", server.Url);
            string user = first.User;
            // The profile PUT and the final GET rely on this login being made on the same client.
            http.PostAsync(server.Url + "api/v1/login/", new StringContent("username=" + user, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
            http.PutAsync(server.Url + "api/v1/profile/", new StringContent("{\"level_scores\":{\"1\":12587912,\"2\":12587912,\"3\":12587912}}")).Result.EnsureSuccessStatusCode();

            PlayerRun run = PlayerRun.Play("wait 15;click UICanvas/MenuPanelDialog/Content/MainTab;wait 3;screen;click MainButton;wait 2;click MainButton;wait 5;"
                + "click UICanvas/MenuPanelDialog/Content/OtherTabs/RetentionTab;wait 2;click UICanvas/MenuPanelDialog/Content/OtherTabs/RetentionTab;wait 2;"
                + "click MainButton;click UICanvas/MenuPanelDialog/Content/MainTab;wait 2;touch 540 960;wait 8;screen;click CollectButton;wait 8;"
                + "click UICanvas/ThemeSelectionDialog/Content/Wellness/ThemeSelectModule;wait 1;"
                + "click UICanvas/ThemeSelectionDialog/Content/Nature/ThemeSelectModule;wait 8;screen;touch 540 960;wait 5;touch 540 960;wait 3;screen", server.Url, first.SaveFolder);
            // Split leaves the text before the first screen at index 0, so screens[1] holds the
            // first screen command's output.
            string[] screens = run.Screen.Split("=== screen");
            Assert.Contains("\"DAY 1\"  UICanvas/MenuPanelDialog/Content/ModulePanel/MP_RetentionModule/Scroll/Content/RET_TodayRewardModule", screens[1]);
            // Exactly one Gem +2 shows that the second claim gave nothing.
            Assert.Single(Regex.Matches(run.Log, "Inventory\\]: Gem \\+2"));
            Assert.DoesNotContain("Could not find spine prefab", run.Log);
            Assert.Contains("retcal_open_tiny", run.Log);
            Assert.DoesNotContain("Couldn't find AudioCue", run.Log);
            // The second MainButton click finds no button once the gift has been opened.
            Assert.Contains("no object MainButton", run.Screen);
            Assert.Contains("\"You earned / a Bomb Booster\"", screens[2]);
            Assert.Contains("[Inventory]: PGBomb +1 = 1", run.Log);
            Assert.Contains("\"Quotes from the quiet wisdom of the natural world.\"", screens[3]);
            Assert.Contains("\"LEVEL4\"  UICanvas/PreGameDialog/Main/Panel/Top/LevelTitle", screens[4]);
            string profile = http.GetStringAsync(server.Url + "api/v1/profile/").Result;
            // These checks read the server's copy, not the device's, for the streak, the slice
            // theme and the gems.
            Assert.Contains("\"0:1\":2", profile);
            Assert.Contains("\"10304\":1", profile);
            Assert.Contains("\"gems\":2", profile);
        }
    }
}
