using System;
using System.Collections.Generic;

/// <summary>
/// DataType.Rewards file: reward tracks, each the list of chapter-slice rewards in order (Game.GetRewardForSlice).
/// </summary>
[Serializable]
public class RewardsData : DataFile
{
    [Serializable]
    public class Track
    {
        public List<RewardData> Rewards;

        public Track()
        {
            Rewards = new List<RewardData>();
        }
    }

    public List<Track> Tracks;

    public RewardsData()
    {
        Tracks = new List<Track>();
    }
}
