/*
 * Collects overlapping matches of one tile type, with their combined indices and awards, and adds
 * up their point values. Index and award lookups scan the lists in order. WildDependents asks the
 * global grid about each index, so the grid must exist before it is read.
 */
using System.Collections.Generic;
using System.Text;

/// <summary>
/// A Set of one or more overlapping matches.
/// </summary>
public class MatchGroup
{
    public GameTileType Type;
    public bool PlayerMatch;

    public List<Match> Matches = new List<Match>();
    public List<int> Indices = new List<int>();

    public List<MatchAward> Awards = new List<MatchAward>();

    private int mValue;
    public ColorContract CurrentContract;

    public int WildDependents
    {
        get
        {
            // Recounts on every read by asking Globals.Grid for the type at each index, so the
            // result follows the grid's current state.
            int count = 0;
            for (int i = 0; i < Indices.Count; i++)
            {
                if (Globals.Grid.GetTypeForGridEvaluator(Indices[i]) == GameTileType.Wild)
                    count++;
            }

            return count;
        }
    }

    /// <summary>
    /// Linear scan; with duplicates in Indices it still just answers whether the index appears at
    /// all.
    /// </summary>
    public bool ContainsIndex(int index)
    {
        for (int i = 0; i < Indices.Count; i++)
        {
            if (index == Indices[i])
                return true;
        }

        return false;
    }

    /// <summary>
    /// Matches on an award's tile index only, whatever its match type or color.
    /// </summary>
    public bool ContainsAwardAtIndex(int index)
    {
        for (int i = 0; i < Awards.Count; i++)
        {
            if (index == Awards[i].Index)
                return true;
        }

        return false;
    }

    public void Print(string label = "")
    {
        StringBuilder builder = new StringBuilder();

        if (!string.IsNullOrEmpty(label))
            builder.Append(label + "\n");

        builder.Append(Type.ToString() + " MATCH GROUP \n     Indices: ");
        for (int i = 0; i < Indices.Count; i++)
        {
            builder.Append((i == 0 ? string.Empty : ", ") + Indices[i]);
        }

        builder.Append("\n     Matches:");
        for (int i = 0; i < Matches.Count; i++)
        {
            builder.Append("\n          " + Matches[i].Type + " - " + Matches[i].Tile);
        }

        builder.Append("\n     Awards:");
        for (int i = 0; i < Awards.Count; i++)
        {
            builder.Append("\n          " + Awards[i].MatchType + " on index " + Awards[i].Index);
        }

        // Builds the whole report first, then sends it as one log entry at level 1.
        Logger.Log(builder.ToString(), 1, LogTag.Default);
    }

    public float Value
    {
        get
        {
            // Adds the per-type values of the member matches; for example, an HThree plus a VThree
            // gives 0.75 + 0.5 = 1.25, and an empty group gives 0.
            float sum = 0;
            for (int i = 0; i < Matches.Count; i++)
            {
                sum += Matches[i].Value;
            }

            return sum;
        }
    }
}
