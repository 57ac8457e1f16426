using System.Text;
using Xunit;

public class SolveTests : IClassFixture<ServerFixture>
{
    readonly ServerFixture mServer;

    public SolveTests(ServerFixture server)
    {
        mServer = server;
    }

    // A new player's level 1: after the tutorial swipe, swaps (every pair of neighbours, over and over: a board with no match
    // swaps back for free) run the 20 moves out; the out-of-moves offer opens the Solve button. Two right letters fill
    // every place they occur, a wrong one ('Z') shows the first-fail dialog, Continue resumes, the last letter wins the level.
    [Fact]
    public void WrongLetterShowsFailDialogAndLastLetterWins()
    {
        int[] xs = { 79, 232, 386, 539, 693, 847, 1000 };
        int[] ys = { 1335, 1182, 1028, 875, 721, 567, 414 };
        StringBuilder pass = new StringBuilder();
        for (int r = 0; r < 6; r++)
        {
            foreach (int x in xs) pass.Append("drag " + x + " " + ys[r] + " " + x + " " + ys[r + 1] + ";frames 3;");
        }
        foreach (int y in ys)
        {
            // (the row under the out-of-moves dialog's Continue button is left to the vertical swaps)
            if (y == 721) continue;
            foreach (int i in new int[] { 0, 2, 4, 1, 3, 5 }) pass.Append("drag " + xs[i] + " " + y + " " + xs[i + 1] + " " + y + ";frames 3;");
        }
        string letters = "";
        foreach (char c in "WBGUNISHAFDO") letters += "click UICanvas/SolveHUD/Content/Letters/Letter" + c + "ButtonModule/Button;wait 0.5;";
        const string hud = "click UICanvas/SolveHUD/Content/Letters/Letter";
        PlayerRun run = PlayerRun.Play("wait 22;touch 540 960;wait 12;touch 540 1800;wait 1;drag 386 721 386 567;wait 3;"
            + pass + pass + pass + pass + pass + pass + pass + "wait 3;touch 540 1680;wait 2;"
            + hud + "EButtonModule/Button;wait 1;" + hud + "LButtonModule/Button;wait 1;screen;"
            + hud + "ZButtonModule/Button;wait 2;screen;click UICanvas/FirstSolveFailDialog/Content/Panel/ContinueButton;wait 1;"
            + letters + "wait 3;screen", mServer.Url);

        string[] screens = run.Screen.Split("=== screen");
        Assert.Contains("\"E\"  Game/WELL BEGUN^IS H/Letter_E/Letter", screens[1]);
        Assert.Equal(3, screens[1].Split("\"L\"  Game/WELL BEGUN^IS H/Letter_L/Letter").Length - 1);
        Assert.Contains("\"\"  Game/WELL BEGUN^IS H/Letter_W/Letter", screens[1]);
        Assert.Contains("\"NO LETTER 'Z'\"  UICanvas/FirstSolveFailDialog/Content/Panel/Title", screens[2]);
        Assert.Contains("*** The Game is Won! ***", run.Log);
        Assert.Contains("\"O\"  ", screens[3]);
        Assert.Contains("Game Won!!!", run.Log);
    }
}
