using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class is used to track potential matches that are found on the grid.
/// When a tile runs out of possible moves, this will help us pick a random
/// "Auto-Swap" that will continue to give us matches. 
/// </summary>
public class PotentialMatch
{
    public int Source;
    public Direction Swap;
    public MatchType mMatch;
    public GameTileType Tile;
    public List<int> Indices;

    public float Value;

    public PotentialMatch(int source, Direction dir, MatchType match, GameTileType tile, List<int> affected)
    {
        Source = source;
        Swap = dir;
        mMatch = match;
        Tile = tile;
        // The caller's list is kept, not copied, so later changes to it show up here.
        Indices = affected;
        // Starts at 0 and is set by whoever ranks the candidate swaps.
        Value = 0;

        // Logs on every construction, so a full grid scan logs once per candidate.
        Logger.Log("Found A new possible Match" + this.ToString(), 0, LogTag.Default);
    }

    public Grid GameGrid { get { return Game.Instance.CurrentLevel.Board.Grid; } }

    public override string ToString()
    {
        string result = "";
        // Zero x is treated as a vertical swap, and negative y is named up.
        if (this.Swap.x == 0)
        {
            if (this.Swap.y < 0)
                result = "up";
            else
                result = "down";
        }
        else
        {
            if (this.Swap.x > 0)
                result = "right";
            else
                result = "left";
        }

        return "Swap index " + Source + " " + result + " to make " + Tile + " " + mMatch + " Match.";
    }
}
