/*
 * Serializable table of star thresholds keyed by level id as a string.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class StarMap : DataFile
{
    public Dictionary<string, StarChart> Levels = new Dictionary<string, StarChart>();

    public StarMap()
    {

    }

    /// <summary>
    /// Counts leading thresholds the score meets, stopping at the first one it falls short of. With
    /// Stars {100, 200, 300}, a score of 250 gives 2, and a score of exactly 300 gives 3. An
    /// unknown id gives 0.
    /// </summary>
    public int GetStars(long id, int score)
    {
        if (!Levels.ContainsKey(id.ToString()))
        {
            return 0;
        }
        for (int i = 0; i < 3; i++)
        {
            if (score < Levels[id.ToString()].Stars[i])
            {
                return i;
            }
        }
        return 3;
    }
}
