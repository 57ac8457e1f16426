using System;
using Xunit;

public class SmokeTests
{
    // SMOKE_TEST=1 (GameControl) starts the automated smoke test once the map is up: it plays level 1 from its marker with
    // the best moves, solves the quote, leaves the level complete dialog for the map and goes on to level 2. (All five
    // levels, to the "SMOKE TEST LOG:" at the end, take some four minutes: that run is by hand, see the README.)
    [Fact]
    public void SmokeTestPlaysLevelOneToItsEndAndGoesOnToLevelTwo()
    {
        // The player inherits this when it starts. The finally block clears it so later runs don't
        // start the smoke test.
        Environment.SetEnvironmentVariable("SMOKE_TEST", "1");
        PlayerRun run;
        try
        {
            // No server URL is given, so the run gets a port nobody listens on.
            run = PlayerRun.Play("wait 90");
        }
        finally
        {
            Environment.SetEnvironmentVariable("SMOKE_TEST", null);
        }
        // The level IDs are matched exactly as the game logs them.
        Assert.Contains("Level: 5247610657952963504 Initialized and ready to Play.", run.Log);
        Assert.Contains("Making Move: Swap index", run.Log);
        Assert.Contains("Making Correct Letter Guess:", run.Log);
        Assert.Contains("level_win_event {level_number=Level0001", run.Log);
        Assert.Contains("Transition to Chapter Map Complete.", run.Log);
        Assert.Contains("Start Play Level Loop: 5247747463802467954", run.Log);
    }
}
