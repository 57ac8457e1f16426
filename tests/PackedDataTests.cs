using Xunit;

public class PackedDataTests
{
    // The episode schedule keeps its fields packed side by side in two ints: writing one must not disturb its neighbours,
    // and the top field (bits 28-31, the sign bit included) must read back unsigned.
    [Fact]
    public void EpisodeScheduleFieldsKeepTheirOwnBits()
    {
        // Every value written is all ones in its low bits (4095 is 12 bits, 16383 is 14, 15 is 4,
        // 255 is 8), so any spill into a neighbouring field changes another read.
        EpisodeSchedule schedule = new EpisodeSchedule(4095, 16383);
        schedule.LevelCount = 15;
        schedule.LevelIndexOffset = 40000;
        schedule.Duration = 255;
        Assert.Equal(4095, schedule.EventID);
        Assert.Equal(40000, schedule.LevelIndexOffset);
        Assert.Equal(15, schedule.LevelCount);
        Assert.Equal(16383, schedule.StartDay);
        Assert.Equal(255, schedule.Duration);
        // Writing a small EventID clears bits it had set; the fields beside it must keep their
        // values.
        schedule.EventID = 1;
        Assert.Equal(40000, schedule.LevelIndexOffset);
        Assert.Equal(15, schedule.LevelCount);
    }
}
