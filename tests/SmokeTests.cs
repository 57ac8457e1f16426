using System;
using Xunit;

public class SmokeTests
{
    // SMOKE_TEST=1 (GameControl) starts the automated smoke test once the map is up: it plays level 1 from its marker
    // with the best moves and prints its log; a level it cannot finish ends the test with the level's objectives.
    [Fact]
    public void SmokeTestPlaysFromTheMapAndPrintsItsLog()
    {
        Environment.SetEnvironmentVariable("SMOKE_TEST", "1");
        PlayerRun run;
        try
        {
            run = PlayerRun.Play("wait 100");
        }
        finally
        {
            Environment.SetEnvironmentVariable("SMOKE_TEST", null);
        }
        Assert.Contains("Start Play Level Loop: 5247610657952963504", run.Log);
        Assert.Contains("Level: 5247610657952963504 Initialized and ready to Play.", run.Log);
        Assert.Contains("Making Move: Swap index", run.Log);
        Assert.Contains("SMOKE TEST LOG:", run.Log);
    }
}
