using System;
using System.Text.RegularExpressions;
using Xunit;

public class SolveTests
{
    // A player with levels 1-9 won plays level 10 (two moves, a fixed board): two matching swaps run the moves out, the
    // out-of-moves offer opens the Solve button. A right letter fills every place it occurs, a wrong one ('Z') shows the
    // first-fail dialog, Continue resumes, the last letter wins the level.
    [Fact]
    public void OutOfMovesThenWrongLetterShowsFailDialogAndLastLetterWins()
    {
        string seed = Environment.GetEnvironmentVariable("UNITY_RANDOM_SEED");
        Environment.SetEnvironmentVariable("UNITY_RANDOM_SEED", "5");
        try
        {
            using (ServerFixture server = new ServerFixture())
            {
                PlayerRun first = PlayerRun.Play("wait 22", server.Url);
                server.PutProfile(first.User, "{\"level_scores\":{\"1\":4194804,\"2\":4194804,\"3\":4194804,\"4\":4194804,\"5\":4194804,"
                    + "\"6\":4194804,\"7\":4194804,\"8\":4194804,\"9\":4194804},\"packs\":{\"0:1\":2,\"0:2\":3,\"0:3\":4}}");
                string letters = "";
                foreach (char c in "VRYATISWFNMU") letters += "click UICanvas/SolveHUD/Content/Letters/Letter" + c + "ButtonModule/Button;wait 0.5;";
                const string hud = "click UICanvas/SolveHUD/Content/Letters/Letter";
                PlayerRun run = PlayerRun.Play("wait 22;touch 540 960;wait 4;click UICanvas/PreGameDialog/Main/Panel/Play;wait 14;"
                    + "drag 693 1182 693 1028;wait 3;drag 1000 1182 847 1182;wait 5;screen;touch 540 1680;wait 2;"
                    + hud + "EButtonModule/Button;wait 1;screen;" + hud + "ZButtonModule/Button;wait 2;screen;"
                    + "click UICanvas/FirstSolveFailDialog/Content/Panel/ContinueButton;wait 1;" + letters + "wait 3;screen", server.Url, first.SaveFolder);

                string[] screens = run.Screen.Split("=== screen");
                // chapter 2's level environment comes only in an asset bundle, downloaded from the server as the level starts
                Assert.Contains("Downloading bundle environment02", run.Log);
                Assert.Contains("OUT OF MOVES", screens[1]);
                Assert.Equal(3, Regex.Matches(screens[2], "\"E\"  Game/EVERY ARTIST\\^WA/Letter_E/Letter").Count);
                Assert.Contains("\"NO LETTER 'Z'\"  UICanvas/FirstSolveFailDialog/Content/Panel/Title", screens[3]);
                Assert.Contains("*** The Game is Won! ***", run.Log);
                Assert.Contains("Game Won!!!", run.Log);
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_RANDOM_SEED", seed);
        }
    }
}
