using System;

/// <summary>
/// One prize of a reward track (RewardsData): the item given for completing a slice and its card text ('^' separates lines).
/// </summary>
[Serializable]
public class RewardData
{
    public RCR Reward;
    public string Message;

    public RewardData()
    {
        Reward = new RCR();
        Message = string.Empty;
    }
}
