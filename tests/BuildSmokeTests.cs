using Xunit;

public class BootTests
{
    [Fact]
    public void PlayerStarts()
    {
        PlayerRun run = PlayerRun.Play("wait 1;screen");
        Assert.Contains("=== screen", run.Screen);
    }
}
