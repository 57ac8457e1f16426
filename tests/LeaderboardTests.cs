using System;
using System.Text.RegularExpressions;
using Xunit;

public class LeaderboardTests
{
    // Level 9 is on the server for two other accounts and the player's Facebook account (10001, levels 1-8 won too); nobody has
    // level 10. A device with no Facebook account has its login cancelled (settings stay); with a test user it signs in, and on the
    // next start level 9's pre-game leaderboard lists its accounts best first. The test user's Facebook friends are ben, cat and dan
    // (dan played level 4 only): the board shows Cat, the player and Ben with their names, and the map draws friends at levels 9 and 4.
    // Level 10 (fixed seed): the first swap matches beside its three rocks, each broken rock sends one achievement step to Play Games,
    // the second swap (away from them) none; the moves run out, the quote is solved and the level-complete dialog shows level 10's
    // leaderboard: the player alone (no friend played it).
    [Fact]
    public void FacebookLoginCancelledThenLeaderboardsAndAchievementStepsFromPlay()
    {
        using (ServerFixture server = new ServerFixture())
        {
            // ben, cat and dan are the friend ids used later by FACEBOOK_TEST_FRIENDS.
            server.PutProfile("ben", "{\"level_scores\":{\"9\":8393608}}");
            server.PutProfile("cat", "{\"level_scores\":{\"9\":12591912}}");
            server.PutProfile("dan", "{\"level_scores\":{\"4\":4198804}}");
            // Account 10001 is the Facebook test user set below. It has levels 1 to 9 and the
            // three themed slices.
            server.PutProfile("10001", "{\"level_scores\":{\"1\":4194804,\"2\":4194804,\"3\":4194804,\"4\":4194804,\"5\":4194804,\"6\":4194804,\"7\":4194804,"
                + "\"8\":4194804,\"9\":12589912},\"packs\":{\"0:1\":2,\"0:2\":3,\"0:3\":4}}");
            // The same script serves both runs, so only the Facebook variables tell the cancelled
            // login from the signed-in one.
            const string settings = "wait 24;touch 540 960;wait 5;pause;resume;wait 2;click QuitButton;wait 2;click QuitConfirmDialog/Content/QuitButton;"
                + "wait 10;click SettingsTab;wait 3;click Facebook/ConnectButton;wait 6;screen";
            // FACEBOOK_TEST_USER is not set yet, so the login must not complete and the settings
            // show the connect button.
            PlayerRun cancelled = PlayerRun.Play(settings, server.Url);
            Assert.Contains("[Facebook]: Login did not complete.", cancelled.Log);
            Assert.Contains("\"CONNECT TO FACEBOOK\"  UICanvas/MenuPanelDialog", cancelled.Screen);

            // Only the seed is restored later. The Facebook variables are cleared with null, which
            // removes them for later tests.
            string seed = Environment.GetEnvironmentVariable("UNITY_RANDOM_SEED");
            Environment.SetEnvironmentVariable("FACEBOOK_TEST_USER", "10001");
            Environment.SetEnvironmentVariable("FACEBOOK_TEST_FRIENDS", "ben:Ben,cat:Cat,dan:Dan");
            Environment.SetEnvironmentVariable("UNITY_RANDOM_SEED", "5");
            try
            {
                PlayerRun signedIn = PlayerRun.Play(settings, server.Url);
                Assert.Contains("\"LOG OUT\"  UICanvas/MenuPanelDialog", signedIn.Screen);
                string letters = "";
                // The thirteen letters are all different, so each button is clicked once.
                foreach (char c in "EVRYATISWFNMU") letters += "click UICanvas/SolveHUD/Content/Letters/Letter" + c + "ButtonModule/Button;wait 0.5;";
                // The first drag scrolls the map to level 9 and its pre-game opens. After closing
                // it, the map scrolls back and level 10 is played. The two swaps and the touch
                // open Solve.
                PlayerRun run = PlayerRun.Play("wait 22;drag 300 960 640 960;wait 2;touch 540 960;wait 4;screen;click UICanvas/PreGameDialog/Main/Panel/Close;"
                    + "wait 3;drag 640 960 300 960;wait 2;touch 540 960;wait 4;click UICanvas/PreGameDialog/Main/Panel/Play;wait 14;"
                    + "drag 693 1182 693 1028;wait 3;drag 1000 1182 847 1182;wait 5;touch 540 1680;wait 2;" + letters + "wait 8;screen",
                    server.Url, signedIn.SaveFolder);
                string[] screens = run.Screen.Split("=== screen");
                // The order is best score first: cat at 12591912 beats 10001 at 12589912, which
                // beats ben at 8393608.
                Assert.Contains("Leaderboard for Level 9 ----\n\tID: cat \tScore: 12591912\n\tID: 10001 \tScore: 12589912\n\tID: ben \tScore: 8393608\n", run.Log);
                Assert.Contains("\"7,000\"  UICanvas/PreGameDialog/Main/Panel/Leaderboard/LeaderboardDialog/Content/LBD_PlayerModule/Score", screens[1]);
                Assert.Contains("\"Cat\"  UICanvas/PreGameDialog/Main/Panel/Leaderboard/LeaderboardDialog/Content/LBD_PlayerModule/Name\n  \"9,000\"", screens[1]);
                Assert.Contains("\"Ben\"  UICanvas/PreGameDialog/Main/Panel/Leaderboard/LeaderboardDialog/Content/LBD_PlayerModule/Name\n  \"5,000\"", screens[1]);
                Assert.Contains("\"Test User\"  UICanvas/PreGameDialog/Main/Panel/Leaderboard/LeaderboardDialog/Content/LBD_PlayerModule/Name\n  \"7,000\"", screens[1]);
                Assert.DoesNotContain("\"Dan\"", screens[1]);
                Assert.Contains("Friend Data Found: {\"9\":[\"ben\",\"cat\"],\"4\":[\"dan\"]}", run.Log);
                // A friend avatar must sit at the same point as the level 9 marker.
                Assert.Matches("\\(540,960\\) \"9\"  Map02/LevelMarkerNew/Container/Marker/LevelNumber\n(.*\n)*?  \\(540,960\\) sprite Avatar_  Map02/LevelMarkerNew/Container/Friend", screens[1]);
                // The back-reference \1 makes the friend avatar's x equal the level 4 marker's x,
                // whatever that x is.
                Assert.Matches("\\((-?\\d+),960\\) \"4\"  Map02/LevelMarkerNew/Container/Marker/LevelNumber\n(.*\n)*?  \\(\\1,960\\) sprite Avatar_  Map02/LevelMarkerNew/Container/Friend", screens[1]);
                // There are two avatars in all. Level 9 shows one even though two friends played
                // it, and level 4 shows dan's.
                Assert.Equal(2, Regex.Matches(screens[1], "sprite Avatar_").Count);
                // The three rocks give exactly three increments, all from the first swap, and the
                // second swap adds none.
                Assert.Equal(3, Regex.Matches(run.Log, "\\[PlayGames\\] IncrementAchievement YOUR_ROCKS_ACHIEVEMENT_ID \\+1: no user signed in").Count);
                Assert.Equal(3, Regex.Matches(run.Log, "IncrementAchievement").Count);
                Assert.Contains("Achievement YOUR_ROCKS_ACHIEVEMENT_ID step 3 kept on this device", run.Log);
                Assert.Contains("*** The Game is Won! ***", run.Log);
                // The blank line ends the list, so the player must be the only entry.
                Assert.Matches("Leaderboard for Level 10 ----\n\tID: 10001 \tScore: \\d+\n\n", run.Log);
                Assert.Contains("\"LEVEL 10\"  UICanvas/LevelCompleteDialog/Content/StarBanner/Title/Level", screens[2]);
                Assert.Matches("\"[\\d,]+\"  UICanvas/LevelCompleteDialog/Content/Leaderboard/LeaderboardDialog/Content/LBD_PlayerModule/Score", screens[2]);
                Assert.Contains("\"Test User\"  UICanvas/LevelCompleteDialog/Content/Leaderboard/LeaderboardDialog/Content/LBD_PlayerModule/Name", screens[2]);
                Assert.DoesNotMatch("\"(Ben|Cat|Dan)\"", screens[2]);
            }
            finally
            {
                // Null removes these variables so later runs see no Facebook user.
                Environment.SetEnvironmentVariable("FACEBOOK_TEST_USER", null);
                Environment.SetEnvironmentVariable("FACEBOOK_TEST_FRIENDS", null);
                Environment.SetEnvironmentVariable("UNITY_RANDOM_SEED", seed);
            }
        }
    }
}
