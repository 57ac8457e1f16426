/// <summary>
/// The old retention system, kept to carry its streak into the daily-login calendar.
/// </summary>
public static class RetentionManager
{
    /// <summary>
    /// The old system kept the day streak as the score of retention level 10300 (score bits of a packed level score).
    /// </summary>
    public static int ConvertToStreak(int score)
    {
        if (score <= 0)
        {
            return 0;
        }
        return BitUtil.ReadBitsAsInt(0, 22, score);
    }
}
