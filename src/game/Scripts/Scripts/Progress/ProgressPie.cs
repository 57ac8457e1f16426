/*
 * Holds the slices of one pie and answers questions about them. Complete and Completed rescan the
 * slice list on every read, and the theme queries return the state of the first slice whose theme
 * matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProgressPie
{
    public List<ProgressSlice> Slices;
    public int PieLevel;
    public int SliceSize;
    
    public ProgressPie()
    {
        Slices = new List<ProgressSlice>();
    }

    /// <summary>
    /// With no slices at all, this returns true.
    /// </summary>
    public bool Complete
    {
        get
        {
            for (int i = 0; i < Slices.Count; i++)
            {
                if (!Slices[i].Complete)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// A new list is built on each read, so changing it does not affect the pie. Its Count is what
    /// PlaceSliceInPieAction compares against 5.
    /// </summary>
    public List<LifeFocusType> Completed
    {
        get
        {
            List<LifeFocusType> lis = new List<LifeFocusType>();

            for (int i = 0; i < Slices.Count; i++)
            {
                if (Slices[i].Complete)
                {
                    lis.Add(Slices[i].Theme);
                }
            }

            return lis;
        }
    }

    /// <summary>
    /// Only the first slice with the theme is checked. A theme that no slice has gives false.
    /// </summary>
    public bool IsThemeComplete(LifeFocusType theme)
    {
        for (int i = 0; i < Slices.Count; i++)
        {
            if (Slices[i].Theme == theme)
            {
                return Slices[i].Complete;
            }
        }
        return false;
    }

    public bool IsThemeChosen(LifeFocusType theme)
    {
        for (int i = 0; i < Slices.Count; i++)
        {
            if (Slices[i].Theme == theme)
            {
                return Slices[i].IsChosen;
            }
        }
        return false;
    }

    /// <summary>
    /// Themes are set back to None, so IsChosen becomes false for every slice. Levels, PieLevel and
    /// SliceSize are not changed.
    /// </summary>
    public void ResetProgress()
    {
        for (int i = 0; i < Slices.Count; i++)
        {
            Slices[i].Complete = false;
            Slices[i].Quotes.Clear();
            Slices[i].Theme = LifeFocusType.None;
        }
    }
}
