/// <summary>
/// One day of the daily-login calendar packed into a save field: bit 0 claimed, bits 1-16 the streak day it counted as.
/// </summary>
public class LoginEvent
{
    public int DataInt;

    public LoginEvent(int data)
    {
        DataInt = data;
    }

    public LoginEvent(int streakDay, bool claimed)
    {
        BitUtil.SetBits(0, 1, claimed ? 1 : 0, ref DataInt);
        BitUtil.SetBits(1, 16, streakDay, ref DataInt);
    }

    public bool Claimed
    {
        get { return BitUtil.ReadBitsAsInt(0, 1, DataInt) == 1; }
    }

    public int StreakDay
    {
        get { return BitUtil.ReadBitsAsInt(1, 16, DataInt); }
    }
}
