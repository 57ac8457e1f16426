using System;
using System.Text.RegularExpressions;
using Xunit;

public class SolveTests
{
    // A player with levels 1-9 won plays level 10 (two moves, a fixed board): two matching swaps run the moves out; +5 moves
    // bought for gems show on the HUD at once, five more swaps run them out again and the offer opens the Solve button. A
    // right letter fills every place it occurs, a wrong one ('Z') shows the first-fail dialog, Continue resumes, the last
    // letter wins the level. Next slides the map to level 11 and opens its pre-game; closed, a tap on the 11 there opens it again.
    [Fact]
    public void OutOfMovesThenWrongLetterShowsFailDialogAndLastLetterWins()
    {
        // The drag coordinates below only match the board that seed 5 gives.
        string seed = Environment.GetEnvironmentVariable("UNITY_RANDOM_SEED");
        Environment.SetEnvironmentVariable("UNITY_RANDOM_SEED", "5");
        try
        {
            // The server reads the gem count when it starts; it is cleared at once so later
            // processes don't inherit it.
            Environment.SetEnvironmentVariable("GAME_SERVER_START_GEMS", "20");
            using (ServerFixture server = new ServerFixture())
            {
                Environment.SetEnvironmentVariable("GAME_SERVER_START_GEMS", null);
                PlayerRun first = PlayerRun.Play("wait 22", server.Url);
                server.PutProfile(first.User, "{\"level_scores\":{\"1\":4194804,\"2\":4194804,\"3\":4194804,\"4\":4194804,\"5\":4194804,"
                    + "\"6\":4194804,\"7\":4194804,\"8\":4194804,\"9\":4194804},\"packs\":{\"0:1\":2,\"0:2\":3,\"0:3\":4}}");
                string letters = "";
                // One press per remaining letter, half a second apart.
                foreach (char c in "VRYATISWFNMU") letters += "click UICanvas/SolveHUD/Content/Letters/Letter" + c + "ButtonModule/Button;wait 0.5;";
                const string hud = "click UICanvas/SolveHUD/Content/Letters/Letter";
                // Two swaps use up the two moves. After the +5 moves are bought, five more swaps
                // run out again, and a touch at 540 1680 opens Solve.
                PlayerRun run = PlayerRun.Play("wait 22;touch 540 960;wait 4;click UICanvas/PreGameDialog/Main/Panel/Play;wait 14;"
                    + "drag 693 1182 693 1028;wait 3;drag 1000 1182 847 1182;wait 5;screen;"
                    + "click UICanvas/LevelContinueDialog/Panel/Options/Continue/ButtonArea/PurchaseButtonModule;wait 1;screen;"
                    + "drag 79 1335 232 1335;wait 4;drag 232 1335 232 1182;wait 4;drag 386 1335 539 1335;wait 4;drag 539 1335 693 1335;wait 4;"
                    + "drag 847 721 1000 721;wait 5;touch 540 1680;wait 2;"
                    + hud + "EButtonModule/Button;wait 1;screen;" + hud + "ZButtonModule/Button;wait 2;screen;"
                    + "touch 540 589;wait 1;" + letters + "wait 3;screen;wait 5;"
                    + "click UICanvas/LevelCompleteDialog/Content/Buttons/Next;wait 8;click UICanvas/PreGameDialog/Main/Panel/Close;wait 3;touch 540 960;wait 4;screen", server.Url, first.SaveFolder);

                string[] screens = run.Screen.Split("=== screen");
                // chapter 2's level environment comes only in an asset bundle, downloaded from the server as the level starts
                Assert.Contains("Downloading bundle environment02", run.Log);
                // screens[1] is after the first two swaps, once the moves are gone.
                Assert.Contains("OUT OF MOVES", screens[1]);
                Assert.Contains("\"5\"  UICanvas/GameInfoHUD/TopPanel/MovesContainer/MovesRemaining", screens[2]);
                // One E press must fill all three places where it occurs.
                Assert.Equal(3, Regex.Matches(screens[3], "\"E\"  Game/EVERY ARTIST\\^WA/Letter_E/Letter").Count);
                Assert.Contains("\"NO LETTER 'Z'\"  UICanvas/FirstSolveFailDialog/Content/Panel/Title", screens[4]);
                Assert.Contains("*** The Game is Won! ***", run.Log);
                Assert.Contains("Game Won!!!", run.Log);
                // screens[6] is the pre-game reopened by tapping level 11 after it was closed.
                Assert.Contains("\"LEVEL11\"  UICanvas/PreGameDialog/Main/Panel/Top/LevelTitle", screens[6]);
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_RANDOM_SEED", seed);
        }
    }
}
