using System;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

public class LeaderboardTests
{
    // Two other accounts and the player's Facebook account have level 1 on the server; only the player has level 2. A device with no
    // Facebook account has its login cancelled (settings stay); with a test user it signs in, and the next start's pre-game dialogs list
    // level 1's accounts best first and level 2 with the player alone.
    [Fact]
    public void FacebookLoginCancelledThenLeaderboardsListTheServersAccounts()
    {
        using (ServerFixture server = new ServerFixture())
        using (HttpClient http = new HttpClient(new HttpClientHandler { UseCookies = false }))
        {
            Put(http, server.Url, "ben", "{\"1\":8393608}");
            Put(http, server.Url, "cat", "{\"1\":12591912}");
            Put(http, server.Url, "10001", "{\"1\":12589912,\"2\":8392608}");
            const string settings = "wait 24;touch 540 960;wait 5;pause;resume;wait 2;click QuitButton;wait 2;click QuitConfirmDialog/Content/QuitButton;"
                + "wait 10;click SettingsTab;wait 3;click Facebook/ConnectButton;wait 6;screen";
            PlayerRun cancelled = PlayerRun.Play(settings, server.Url);
            Assert.Contains("[Facebook]: Login did not complete.", cancelled.Log);
            Assert.Contains("\"CONNECT TO FACEBOOK\"  UICanvas/MenuPanelDialog", cancelled.Screen);

            Environment.SetEnvironmentVariable("FACEBOOK_TEST_USER", "10001");
            try
            {
                PlayerRun signedIn = PlayerRun.Play(settings, server.Url);
                Assert.Contains("\"LOG OUT\"  UICanvas/MenuPanelDialog", signedIn.Screen);
                PlayerRun run = PlayerRun.Play("wait 24;touch 179 960;wait 4;screen;click UICanvas/PreGameDialog/Main/Panel/Close;wait 3;"
                    + "drag 300 960 800 960;wait 2;touch 900 960;wait 4;screen", server.Url, signedIn.SaveFolder);
                string[] screens = run.Screen.Split("=== screen");
                Assert.Contains("Leaderboard for Level 2 ----\n\tID: 10001 \tScore: 8392608\n\n", run.Log);
                Assert.Contains("Leaderboard for Level 1 ----\n\tID: cat \tScore: 12591912\n\tID: 10001 \tScore: 12589912\n\tID: ben \tScore: 8393608\n", run.Log);
                Assert.Contains("\"4,000\"  UICanvas/PreGameDialog/Main/Panel/Leaderboard/LeaderboardDialog/Content/LBD_PlayerModule/Score", screens[1]);
                Assert.Contains("\"7,000\"  UICanvas/PreGameDialog/Main/Panel/Leaderboard/LeaderboardDialog/Content/LBD_PlayerModule/Score", screens[2]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("FACEBOOK_TEST_USER", null);
            }
        }
    }

    static void Put(HttpClient http, string url, string user, string scores)
    {
        string login = http.PostAsync(url + "api/v1/login/", new StringContent("username=" + user + "&registering=true", Encoding.UTF8,
            "application/x-www-form-urlencoded")).Result.Content.ReadAsStringAsync().Result;
        HttpRequestMessage put = new HttpRequestMessage(HttpMethod.Put, url + "api/v1/profile/");
        put.Headers.Add("Cookie", "sessionid=" + Regex.Match(login, "\"sessionid\":\"(\\w+)\"").Groups[1].Value);
        put.Content = new StringContent("{\"level_scores\":" + scores + "}");
        http.SendAsync(put).Result.EnsureSuccessStatusCode();
    }
}
