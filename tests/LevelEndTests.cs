using Xunit;

public class LevelEndTests
{
    // A new player in level 1 pauses and picks Replay: the confirm dialog says RESTART, confirming costs a life and
    // brings back level 1's pre-game dialog; closing it returns to the map with 4 lives.
    [Fact]
    public void RestartFromPauseCostsALifeAndReturnsToThePreGameDialog()
    {
        using (ServerFixture server = new ServerFixture())
        {
            // The tutorial skip must be closed before the pause button can be reached on level 1.
            PlayerRun run = PlayerRun.Play("wait 25;touch 540 960;wait 5;click Tutorials/TutorialCanvas/TutorialSkipDialog/Content;wait 2;"
                + "click UICanvas/GameHUD/TopPanel/TopRight/Pause;wait 2;click UICanvas/PauseDialog/Content/ReplayButton;wait 2;screen;"
                + "click UICanvas/QuitConfirmDialog/Content/QuitButton;wait 4;screen;click UICanvas/PreGameDialog/Main/Panel/Close;wait 4;screen", server.Url);
            string[] screens = run.Screen.Split("=== screen");
            // Confirming the restart is what uses the life, and the map then shows 4.
            Assert.Contains("Use life", run.Log);
            Assert.Contains("\"RESTART\"  UICanvas/QuitConfirmDialog/Content/QuitButton/DestinationText", screens[1]);
            Assert.Contains("\"LEVEL1\"  UICanvas/PreGameDialog/Main/Panel/Top/LevelTitle", screens[2]);
            Assert.Contains("\"4\"  UICanvas/MapHUD/TopContent/TopLeft/LivesModule/NormalIcon/LivesText", screens[3]);
        }
    }
}
