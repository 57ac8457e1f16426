/*
 * Plain serializable data with no behaviour: the rewards list, the present names and a
 * string-keyed table of float offsets.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// DataType.Retention file (daily login calendar).
/// </summary>
[Serializable]
public class RetentionData : DataFile
{
    public List<RetentionReward> Rewards = new List<RetentionReward>();
    public List<string> PresentNames = new List<string>();
    public Dictionary<string, float> PresentOffsets = new Dictionary<string, float>();
}
