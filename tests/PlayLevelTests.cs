using System;
using System.Text.RegularExpressions;
using Xunit;

public class PlayLevelTests
{
    // A player with levels 1-2 won plays level 3 from the map, with a fixed random seed (the same board every run). A swap
    // that matches nothing swaps back and costs no move; a matching swap clears tiles, the board refills, the score rises
    // and the move counter drops 22 -> 21; left idle, the hint nudges the two tiles of a possible swap towards each other.
    [Fact]
    public void SwapMatchesOrSwapsBackAndTheHintShows()
    {
        // The previous seed is kept so the finally block can put it back. Other tests in this
        // process read the same variable.
        string seed = Environment.GetEnvironmentVariable("UNITY_RANDOM_SEED");
        Environment.SetEnvironmentVariable("UNITY_RANDOM_SEED", "5");
        try
        {
            using (ServerFixture server = new ServerFixture())
            {
                PlayerRun first = PlayerRun.Play("wait 22", server.Url);
                // The profile can only be put once the first run has registered the account, since
                // first.User is read from that run's log.
                server.PutProfile(first.User, "{\"level_scores\":{\"1\":4194804,\"2\":4194804}}");

                // Passing first.SaveFolder starts the player on the same device save and account
                // as the first run.
                PlayerRun run = PlayerRun.Play("wait 24;touch 540 960;wait 4;click UICanvas/PreGameDialog/Main/Panel/Play;wait 14;"
                    + "drag 1000 1182 1000 1028;wait 2;screen;drag 386 1182 539 1182;wait 4;screen;wait 1;screen;wait 1;screen;wait 1;screen",
                    server.Url, first.SaveFolder);
                // The text before the first marker is at index 0, so screens[1] is the first
                // "screen" command's output.
                string[] screens = run.Screen.Split("=== screen");
                Assert.Contains("\"22\"  UICanvas/GameInfoHUD/TopPanel/MovesContainer/MovesRemaining", screens[1]);
                Assert.Contains("\"0\"  UICanvas/GameInfoHUD/TopPanel/ScorePanel/Score", screens[1]);
                Assert.Contains("\"21\"  UICanvas/GameInfoHUD/TopPanel/MovesContainer/MovesRemaining", screens[2]);
                Assert.DoesNotContain("\"0\"  UICanvas/GameInfoHUD/TopPanel/ScorePanel/Score", screens[2]);
                // The tile count after the refill depends on the board that seed 5 fixes.
                Assert.Equal(45, Regex.Matches(screens[2], " sprite \\w+  Game/Grid/GameTile/Control/Tile\n").Count);
                // a nudged tile sits off the grid's columns (79, 232, ... 1000) or rows (1335, 1182, ... 414)
                string[] xs = "79 232 386 539 693 847 1000".Split(' '), ys = "1335 1182 1028 875 721 567 414".Split(' ');
                // The three idle screens are taken a second apart, so the nudge only needs to show
                // in one of them.
                Assert.Contains(Regex.Matches(screens[3] + screens[4] + screens[5], "\\((\\d+),(\\d+)\\) sprite \\w+  Game/Grid/GameTile/Control/Tile\n"),
                    m => Array.IndexOf(xs, m.Groups[1].Value) < 0 || Array.IndexOf(ys, m.Groups[2].Value) < 0);
            }
        }
        finally
        {
            // Restoring a null seed removes the variable again.
            Environment.SetEnvironmentVariable("UNITY_RANDOM_SEED", seed);
        }
    }
}
