/*
 * Serializable records for automated play: a history keyed by string, holding running averages per
 * level, and per-session results grouped by level ID and version.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class AutoPlayerHistoryData : DataFile
{
    public Dictionary<string,AutoPlayLevelData> Data;

    public AutoPlayerHistoryData()
    {
        this.Data = new Dictionary<string, AutoPlayLevelData>();
    }
}

[Serializable]
public class AutoPlayLevelData
{
    public int Ver;
    public int Plays;
    public float Percent;
    public float Moves;
    public int Score;

    public AutoPlayLevelData()
    {

    }

    public AutoPlayLevelData(int count, float per, float moves)
    {
        this.Plays = count;
        this.Percent = per;
        this.Moves = moves;
    }

    /// <summary>
    /// Folds a new batch into weighted averages. Example: 4 plays at 50 percent plus 2 at 80 gives
    /// (200+160)/6 = 60, and Plays becomes 6.
    /// </summary>
    public void UpdateHistory(int count, float per, float moves)
    {
        this.Percent = ((this.Percent * this.Plays) + (per*count)) / (this.Plays + count);
        this.Moves = ((this.Moves * this.Plays) + (moves*count)) / (this.Plays + count);

        this.Plays += count;
    }
}

public class AutoPlaySession
{
    public List<AutoPlayLevelResults> Results = new List<AutoPlayLevelResults>();

    public AutoPlaySession()
    {
    }
}

public class AutoPlayLevelResults
{
    public long LevelID;
    public int LevelVersion;
    public List<AutoPlayResults> Plays;
}

public class AutoPlayResults
{
    public bool Win;
    public int Score;
    public int MovesRemaining;
    public int MovesToWin;
}
