/*
 * Runs the game for 15 seconds from a script alone, then checks that the log says it played
 * offline and that the screen shows Map01's level marker and its letter text.
 */
using Xunit;

public class BootTests
{
    [Fact]
    public void NewPlayerBootsThroughGameControlToTheMapOffline()
    {
        PlayerRun run = PlayerRun.Play("wait 15;screen");
        Assert.Contains("Play offline", run.Log);
        Assert.Contains("Map01/LevelMarkerNew", run.Screen);
        Assert.Contains("\"Quotes to keep you well in body and mind.\"  Map01/PerspectiveCanvas/Letter", run.Screen);
    }
}
