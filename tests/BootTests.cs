using Xunit;

public class BootTests
{
    [Fact]
    public void NewPlayerBootsThroughGameControlToTheMapOffline()
    {
        PlayerRun run = PlayerRun.Play("wait 15;screen");
        Assert.Contains("UICanvas/MapHUD", run.Screen);
        Assert.Contains("UICanvas/MenuPanelDialog", run.Screen);
        Assert.Contains("Map01/LevelMarkerNew", run.Screen);
        Assert.Contains("Play offline", run.Log);
    }
}
