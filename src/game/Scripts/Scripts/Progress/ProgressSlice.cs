/*
 * A single pie slice: the ids of its levels and quotes, its theme, and whether it is complete.
 */
using System.Collections.Generic;

public class ProgressSlice
{
    public List<long> Levels;
    public List<long> Quotes;
    public LifeFocusType Theme;
    public bool Complete;

    public ProgressSlice()
    {
        Levels = new List<long>();
        Quotes = new List<long>();
    }
    
    /// <summary>
    /// A slice counts as chosen once its theme is anything other than None;
    /// ProgressPie.ResetProgress clears it back to None.
    /// </summary>
    public bool IsChosen
    {
        get
        {
            return Theme != LifeFocusType.None;
        }
    }
}
