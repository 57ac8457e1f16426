/*
 * Records a player's progress through one episode: per-level records keyed by the level index
 * written as a decimal string, plus the episode's offset and whether its reward was collected.
 * GetLevelRecord adds a record the first time an index is asked for, and LastCompleted scans those
 * same records, so reading a level can change what LastCompleted returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using Facebook.Unity;
using UI;

[Serializable]
public class EpisodeProgressData : DataFile
{
    public int EpisodeId;
    public int Offset;
    public Dictionary<string, EpisodeLevelRecord> LevelProgress = new Dictionary<string, EpisodeLevelRecord>();
    public bool RewardCollected;

    public EpisodeProgressData() { }
    public EpisodeProgressData(int offset, int episode)
    {
        EpisodeId = episode;
        Offset = offset;
        RewardCollected = false;
    }

    /// <summary>
    /// Starts at 0 and walks the records; while no record is keyed by the current value, the
    /// record's index is taken whatever its score, otherwise only a record with a positive score
    /// and a higher index moves it. Example: records 0 (score 0), 1 (score 5) and 2 (score 0) give
    /// 1.
    /// </summary>
    public int LastCompleted 
    {
        get
        {
            if (LevelProgress.Count == 0)
                return 0;
            
            int latest = 0;
            foreach (EpisodeLevelRecord record in LevelProgress.Values)
            {
                if (!LevelProgress.ContainsKey(latest.ToString()))
                    latest = record.Index;
                else if (record.Score > 0 && record.Index > latest)
                    latest = record.Index;
            }
            return latest;
        }
    }

    /// <summary>
    /// Returns the record for a level index, first adding one with zero score and stars when
    /// absent; its level id comes from the current episode's level data through EpisodeManager and
    /// is 0 when that lookup returns null.
    /// </summary>
    public EpisodeLevelRecord GetLevelRecord(int index)
    {
        string ind = index.ToString();
        if (!LevelProgress.ContainsKey(ind))
        {
            LevelData data = EpisodeManager.Instance.Current.GetLevelDataAtIndex(index);
            long id = 0;
            if (data != null)
                id = data.ID;

            LevelProgress.Add(ind, new EpisodeLevelRecord(index, 0, 0, id));
        }

        return LevelProgress[ind];
    }
}

/// <summary>
/// Index matches the key the record is stored under, and LevelID is 0 when no level data was found
/// for it.
/// </summary>
[Serializable]
public class EpisodeLevelRecord
{
    public int Index;
    public int Score;
    public int Stars;
    public long LevelID;

    public EpisodeLevelRecord() { }
    public EpisodeLevelRecord(int index, int score, int stars, long level)
    {
        Index = index;
        Score = score;
        Stars = stars;
        LevelID = level;
    }
}
