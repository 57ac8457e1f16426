/*
 * Maps each boost effect to the list of grid indices it hits, and VirtualLayout calls these while
 * simulating a move. Each method reads the row or column of the source index from the grid and
 * asks that grid for the matching indices, so every result follows whatever the grid queries
 * return. GetColorPurgeAffected and GetCrossAffected query Globals.Grid, while the rest query
 * Globals.Board.Grid. Only the double cross getter and the cross row and cross column getters
 * remove duplicates, by checking each index before adding it. The other getters return their lists
 * as built.
 */
using UnityEngine;
using System.Collections.Generic;

public static class AffectedIndexGetters
{
  /// <summary>
  /// Returns every index whose tile has the given type, passing true through to GetIndicesOfColor.
  /// </summary>
  public static List<int> GetColorPurgeAffected(GameTileType type)
  {
    return Globals.Grid.GetIndicesOfColor(type, true);
  }

  public static List<int> GetCrossAffected(int source, bool includeSource = false)
  {
    // get all of the indices in the same row and column as this one
    int row = Globals.Grid.GetRowOfIndex(source);
    int col = Globals.Grid.GetColOfIndex(source);

    // Row indices come first and column indices follow. Both queries receive source and false.
    List<int> indices = Globals.Grid.GetIndicesAtRow(row, source, false);
    indices.AddRange(Globals.Grid.GetIndicesAtCol(col, source, false));
    return indices;
  }

  public static List<int> GetBombAffected(int source, bool includeSource = false)
  {
    return Globals.Board.Grid.GetIndicesSurrounding(source, 1, true);
  }

  public static List<int> GetColumnAffected(int source, bool includeSource = false)
  {
    int col = Globals.Board.Grid.GetColOfIndex(source);
    return Globals.Board.Grid.GetIndicesAtCol(col, source, true);
  }

  public static List<int> GetRowAffected(int source, bool includeSource = false)
  {
    int row = Globals.Board.Grid.GetRowOfIndex(source);
    return Globals.Board.Grid.GetIndicesAtRow(row, source, true);
  }

  public static List<int> GetDoubleBombAffected(int source, bool includeSource = false)
  {
    // when both tiles are bomb, clear a 5x5 area around the speacial tile
    List<int> affected = Globals.Board.Grid.GetIndicesSurrounding(source, 1, true);
    // The list is extended in place, so the second call sees the ring added by the first and grows
    // the group one step further. The result is the ring around source plus two more rings of
    // neighbours.
    affected.AddRange(Globals.Board.Grid.GetIndicesAdjacentToGroup(affected));
    affected.AddRange(Globals.Board.Grid.GetIndicesAdjacentToGroup(affected));
    return affected;
  }

  public static List<int> GetDoubleCrossAffected(int source, bool includeSource = false)
  {
    // when both tiles are cross tiles, clear the intersection of 2 rows and 2 columns
    int row = Globals.Board.Grid.GetRowOfIndex(source);
    int col = Globals.Board.Grid.GetColOfIndex(source);

    List<int> affected = new List<int>();

    // Starts from the plural rows query around row, then merges in the plural columns query.
    affected.AddRange(Globals.Board.Grid.GetIndicesAtRows(row, source, true));

    List<int> cols = Globals.Board.Grid.GetIndicesAtCols(col, source, true);
    for (int i = 0, max = cols.Count; i < max; i++)
    {
      // A linear Contains check keeps each index once, so cells where the rows and columns
      // intersect appear a single time.
      if (!affected.Contains(cols[i]))
      {
        affected.Add(cols[i]);
      }
    }

    return affected;
  }

  public static List<int> GetCrossBombAffected(int source, bool includeSource = false)
  {
    // The result is whatever GetAllIndicesOnBoard returns for source. No row or column is computed
    // here.
    List<int> affected = Globals.Board.Grid.GetAllIndicesOnBoard(source);
    return affected;
  }

  public static List<int> GetCrossRowAffected(int source, bool includeSource = false)
  {
    int col = Globals.Board.Grid.GetColOfIndex(source);
    int row = Globals.Board.Grid.GetRowOfIndex(source);

    List<int> affected = new List<int>();
    List<int> cols = new List<int>();

    // Combines the plural rows query with a single column query. GetCrossColAffected is the
    // mirror: one row with plural columns.
    affected = (Globals.Board.Grid.GetIndicesAtRows(row, source, true));

    cols = Globals.Board.Grid.GetIndicesAtCol(col, source, true);

    for (int i = 0, max = cols.Count; i < max; i++)
    {
      if (!affected.Contains(cols[i]))
      {
        affected.Add(cols[i]);
      }
    }

    return affected;
  }

  public static List<int> GetCrossColAffected(int source, bool includeSource = false)
  {
    int col = Globals.Board.Grid.GetColOfIndex(source);
    int row = Globals.Board.Grid.GetRowOfIndex(source);

    List<int> affected = new List<int>();
    List<int> cols = new List<int>();

    affected = (Globals.Board.Grid.GetIndicesAtRow(row, source, true));

    cols = Globals.Board.Grid.GetIndicesAtCols(col, source, true);

    for (int i = 0, max = cols.Count; i < max; i++)
    {
      if (!affected.Contains(cols[i]))
      {
        affected.Add(cols[i]);
      }
    }

    return affected;
  }

  public static List<int> GetBombRowAffected(int source, bool includeSource = false)
  {
    int row = Globals.Board.Grid.GetRowOfIndex(source);

    List<int> affected = new List<int>();
    // Only the plural rows query around the source row is used, with no column part.
    affected = Globals.Board.Grid.GetIndicesAtRows(row, source, true);

    return affected;
  }

  public static List<int> GetBombColAffected(int source, bool includeSource = false)
  {
    int col = Globals.Board.Grid.GetColOfIndex(source);
    List<int> affected = new List<int>();
    affected = Globals.Board.Grid.GetIndicesAtCols(col, source, true);

    return affected;
  }

  public static List<int> GetVShapeAffected(int source, bool includeSource = false)
  {
    // The shape comes entirely from GetVPattern on the board grid.
    List<int> affected = Globals.Board.Grid.GetVPattern(source);
    return affected;
  }
}
