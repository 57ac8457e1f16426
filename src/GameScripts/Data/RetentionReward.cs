using System;
using System.Collections.Generic;

/// <summary>
/// A daily-login (or episode) prize: the one to three items given together.
/// </summary>
[Serializable]
public class RetentionReward
{
    public List<RCR> Goodies = new List<RCR>();

    public RetentionReward()
    {
    }
}
