using System;
using System.Text.RegularExpressions;
using Xunit;

public class GuessTests
{
    // A player with levels 1-10 won plays level 11 (a fixed board; every letter there is wild): the first swap matches the
    // blue carrying "?", the guess HUD opens with the letters; 'E' fills its four places in the quote, the HUD goes and the
    // next swap costs a move as before (20 -> 19 -> 18).
    [Fact]
    public void AWildLetterOpensTheGuessAndThePickedLetterFillsTheQuote()
    {
        // The old seed is kept so the finally block can restore it. Setting null there removes the
        // variable if none was set.
        string seed = Environment.GetEnvironmentVariable("UNITY_RANDOM_SEED");
        Environment.SetEnvironmentVariable("UNITY_RANDOM_SEED", "5");
        try
        {
            using (ServerFixture server = new ServerFixture())
            {
                PlayerRun first = PlayerRun.Play("wait 22", server.Url);
                // Levels 1 to 10 are won, and packs gives the first three slices their themes.
                server.PutProfile(first.User, "{\"level_scores\":{\"1\":4194804,\"2\":4194804,\"3\":4194804,\"4\":4194804,\"5\":4194804,"
                    + "\"6\":4194804,\"7\":4194804,\"8\":4194804,\"9\":4194804,\"10\":4194804},\"packs\":{\"0:1\":2,\"0:2\":3,\"0:3\":4}}");
                // The first drag is a vertical swap onto the blue carrying the wild letter. The
                // second drag is a horizontal swap after the guess.
                PlayerRun run = PlayerRun.Play("wait 22;touch 540 960;wait 4;click UICanvas/PreGameDialog/Main/Panel/Play;wait 14;"
                    + "drag 386 721 386 567;wait 3;screen;click UICanvas/GuessHUD/LetterEButtonModule/Button;wait 2;screen;"
                    + "drag 232 414 386 414;wait 3;screen", server.Url, first.SaveFolder);

                string[] screens = run.Screen.Split("=== screen");
                Assert.Contains("[button] UICanvas/GuessHUD/LetterEButtonModule/Button", screens[1]);
                // A move is already spent by the first swap while the guess HUD is open.
                Assert.Contains("\"19\"  UICanvas/GameInfoHUD/TopPanel/MovesContainer/MovesRemaining", screens[1]);
                Assert.DoesNotContain("UICanvas/GuessHUD", screens[2]);
                // The caret is escaped because the object name holds a literal ^. The count of 4
                // is one per E in the quote.
                Assert.Equal(4, Regex.Matches(screens[2], "\"E\"  Game/IMAGINATION\\^IS /Letter_E/Letter").Count);
                Assert.Contains("\"18\"  UICanvas/GameInfoHUD/TopPanel/MovesContainer/MovesRemaining", screens[3]);
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_RANDOM_SEED", seed);
        }
    }
}
