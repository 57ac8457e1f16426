/*
 * Simulates a single swap on a copy of the level grid and counts, per grid index, the hits that
 * move would deal. MakeMove copies the board, clears the counters, swaps the two tiles and routes
 * to a handler chosen by the tiles' boost types. Each handler adds damage to an area, then passes
 * the unmarked cells to ProcessChainReaction, which fires any boosted tiles among them
 * recursively. CactusFallCheck runs last so it sees every boosted cell. Callers read results
 * through the DamageAt accessors and Boosted after MakeMove returns, and each MakeMove discards
 * the previous results.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class VirtualLayout
{
  public Grid VirtualGrid;
  PotentialMatch mMove;

  /// <summary>
  /// These are per-index hit counters with one slot per grid cell. Every hit increments a slot, so
  /// overlapping effects stack: a cell reached by two boosts reads 2.
  /// </summary>
  int[] mAdjacentDamage;
  int[] mDirectDamage;
  int[] mBoostDamage;

  /// <summary>
  /// An index becomes true once it has been triggered or expanded. This is the visited set that
  /// stops chain reactions from firing a tile twice and from recursing forever.
  /// </summary>
  bool[] mBoosted;
  public bool[] Boosted { get { return mBoosted; } }

  public VirtualLayout()
  {
    // Copies the current level's grid so the accessors return zeros before any move. MakeMove
    // replaces this copy.
    VirtualGrid = new Grid(Game.Instance.CurrentLevel.Board.Grid);
    ClearAffected();
  }

  void ClearAffected()
  {
    // The damage arrays are sized from Globals.Grid and mBoosted from VirtualGrid. Any index
    // passed to the accessors must be below these sizes.
    mAdjacentDamage = new int[Globals.Grid.Size];
    mDirectDamage = new int[Globals.Grid.Size];
    mBoostDamage = new int[Globals.Grid.Size];
    mBoosted = new bool[VirtualGrid.Size];
  }

  public void MakeMove(PotentialMatch move)
  {
    // A fresh copy and cleared counters on each call mean that results never carry over between
    // moves evaluated on the same instance.
    VirtualGrid = new Grid(Game.Instance.CurrentLevel.Board.Grid);
    ClearAffected();
    mMove = move;
    // The swap partner is the neighbour of move.Source in the direction move.Swap.
    int swapIndex = VirtualGrid.GetIndexRelativeTo(move.Source, move.Swap);
    GameTile t1 = VirtualGrid.GetGameTileAt(move.Source);
    GameTile t2 = VirtualGrid.GetGameTileAt(swapIndex);
    ProcessSwap(t1, move.Source, t2, swapIndex, move);
  }

  public int BoostDamageAt(int index)
  {
    return mBoostDamage[index];
  }

  public int AdjacentDamageAt(int index)
  {
    return mAdjacentDamage[index];
  }

  public int DirectDamageAt(int index)
  {
    return mDirectDamage[index];
  }


  void ProcessSwap(GameTile t1, int index1, GameTile t2, int index2, PotentialMatch move)
  {
    // A missing tile at either end leaves every counter at zero and also skips the cactus check.
    if (t1 == null || t2 == null)
    {
      return;
    }

    VirtualGrid.VirtualSwap(index1, index2);

    // Add damage
    if (move.mMatch != MatchType.Special)
    {
      // The matched cells of a move that isn't a Special match take one direct hit each.
      AddDamage(move.Indices, DamageType.Direct);
    }

    // Dispatch priority is as follows. Two real boosts, neither None nor Letter, form a combo.
    // Otherwise a colour purge wins, then a bomb, then a line-clear tile type, then a plain match.
    // The tiles are passed crossed: t2 goes with index1 and t1 with index2.
    if (t1.Boost != BoostType.None && t1.Boost != BoostType.Letter && t2.Boost != BoostType.None && t2.Boost != BoostType.Letter)
    {
      // Because of the crossed arguments, combo handlers receive index2, the swap target cell, as
      // the centre of the combined effect.
      ProcessComboSwap(t2, index1, t1, index2);
    }
    else if (t1.Boost == BoostType.ColorPurge || t2.Boost == BoostType.ColorPurge)
    {
      HandleColorPurgeSwap(t2, index1, t1, index2);
    }
    else if (t1.Boost == BoostType.Bomb || t2.Boost == BoostType.Bomb)
    {
      HandleBombSwap(t2, index1, t1, index2);
    }
    else if (t1.Type == GameTileType.LineClear || t2.Type == GameTileType.LineClear)
    {
      HandleLineClearSwap(t2, index1, t1, index2);
    }
    else
    {
      HandleNormalSwap(t2, index1, t1, index2);
    }

    // Runs after the handler so every cell boosted by the swap and its chains counts toward the
    // falling-cactus line.
    CactusFallCheck();
  }

  void ProcessComboSwap(GameTile t1, int index1, GameTile t2, int index2)
  {
    // Both swapped cells are marked first, so chain reactions started by the combo area never fire
    // these two tiles again.
    mBoosted[index1] = true;
    mBoosted[index2] = true;

    // Combo order is line-clear type, then colour purge, then bomb, then two matchable tiles. A
    // pair that matches no branch in the chosen helper adds nothing beyond these marks and the
    // direct damage already added by ProcessSwap.
    if (t1.Type == GameTileType.LineClear || t2.Type == GameTileType.LineClear)
    {
      ProcessCrossClearCombos(t1, t2, index2);
    }
    else if (t1.Boost == BoostType.ColorPurge || t2.Boost == BoostType.ColorPurge)
    {
      ProcessColorPurgeCombos(t1, t2, index2);
    }
    else if (t1.Boost == BoostType.Bomb || t2.Boost == BoostType.Bomb)
    {
      ProcessBombCombos(t1, t2, index2);
    }
    else if (Game.Instance.Tiles.IsMatchable(t1.Type) && Game.Instance.Tiles.IsMatchable(t2.Type))
    {
      ProcessColorRowCombos(t1, t2, index2);
    }
  }

  void ProcessCrossClearCombos(GameTile t1, GameTile t2, int source)
  {
    // Whichever tile has the line-clear type becomes cross. When both do, t1 is taken and the pair
    // goes to the double handler.
    GameTile cross = t1.Type == GameTileType.LineClear ? t1 : t2;
    GameTile other = t1.Type == GameTileType.LineClear ? t2 : t1;

    if (other.Type == GameTileType.LineClear)
    {
      HandleDoubleCrossClear(cross, other, source);
    }
    else if (other.Boost == BoostType.ColorPurge)
    {
      HandleColorPurgeCrossClear(cross, other, source);
    }
    else if (other.Boost == BoostType.Bomb || other.Boost == BoostType.Bomb)
    {
      HandleCrossClearBomb(cross, other, source);
    }
    else if (other.Boost == BoostType.Horz || other.Boost == BoostType.Vert)
    {
      HandleCrossClearColorLineClear(cross, other, source);
    }
  }

  void ProcessColorPurgeCombos(GameTile t1, GameTile t2, int source)
  {
    GameTile purge = t1.Boost == BoostType.ColorPurge ? t1 : t2;
    GameTile other = t1.Boost == BoostType.ColorPurge ? t2 : t1;

    if (other.Boost == BoostType.ColorPurge)
    {
      HandleDoubleColorPurge(purge, other, source);
    }
    else if (other.Boost == BoostType.Bomb)
    {
      HandleColorPurgeBomb(purge, other, source);
    }
    else if (other.Boost == BoostType.Horz || other.Boost == BoostType.Vert)
    {
      HandleColorPurgeLineClear(purge, other, source);
    }
  }

  void ProcessBombCombos(GameTile t1, GameTile t2, int source)
  {
    GameTile bomb = t1.Boost == BoostType.Bomb ? t1 : t2;
    GameTile other = t1.Boost == BoostType.Bomb ? t2 : t1;

    if (other.Boost == BoostType.Bomb)
    {
      HandleDoubleBomb(bomb, other, source);
    }
    else if (other.Boost == BoostType.Horz || other.Boost == BoostType.Vert)
    {
      HandleBombColorLineClear(bomb, other, source);
    }
  }

  void ProcessColorRowCombos(GameTile t1, GameTile t2, int source)
  {
    HandleDoubleColorLineClear(t1, t2, source);
  }

  void HandleNormalSwap(GameTile t1, int index1, GameTile t2, int index2)
  {
    List<int> affected = new List<int>();
    // Only the matched cells are fed to the chain reaction, so a boosted tile inside the match
    // fires. The tile arguments play no part here.
    affected.AddRange(mMove.Indices);

    // the matched indices damage their neighbours before chains are processed
    AddDamage(VirtualGrid.GetIndicesAdjacentToGroup(mMove.Indices), DamageType.Adjacent);

    ProcessChainReaction(affected);
  }

  void HandleColorPurgeSwap(GameTile t1, int index1, GameTile t2, int index2)
  {
    // The purge cell takes direct damage and is marked so the chain skips it. The colour cleared
    // is the partner tile's type. For example, a purge swapped with a red tile hits every red cell
    // once with boost damage, and every cell next to a red cell with adjacent damage.
    int indexOfPurge = t1.Boost == BoostType.ColorPurge ? index1 : index2;

    AddDamage(indexOfPurge, DamageType.Direct); 
    mBoosted[indexOfPurge] = true;

    GameTileType type = t1.Boost == BoostType.ColorPurge ? t2.Type : t1.Type;

    List<int> affected = AffectedIndexGetters.GetColorPurgeAffected(type);
    AddDamage(affected, DamageType.Boost);
    AddDamage(VirtualGrid.GetIndicesAdjacentToGroup(affected), DamageType.Adjacent);

    // Filtering happens after damage is added, so already-marked cells still count the hit but are
    // not expanded again.
    affected = FilterBoosted(affected);
    ProcessChainReaction(affected);
  }

  void HandleBombSwap(GameTile t1, int index1, GameTile t2, int index2)
  {
    // Follows the same pattern as the purge swap: the bomb cell takes direct damage and is
    // excluded from chaining, while its surrounding ring takes boost damage.
    int indexOfPurge = t1.Boost == BoostType.Bomb ? index1 : index2;
    mBoosted[indexOfPurge] = true;
    AddDamage(indexOfPurge, DamageType.Direct);

    List<int> affected = AffectedIndexGetters.GetBombAffected(indexOfPurge, true);
    AddDamage(affected, DamageType.Boost);
    affected = FilterBoosted(affected);

    ProcessChainReaction(affected);
  }

  void HandleLineClearSwap(GameTile t1, int index1, GameTile t2, int index2)
  {
    // Uses index1 when t1's boost is Cross and index2 otherwise.
    int indexOfPurge = t1.Boost == BoostType.Cross ? index1 : index2;
    mBoosted[indexOfPurge] = true;
    AddDamage(indexOfPurge, DamageType.Direct);

    List<int> affected = AffectedIndexGetters.GetCrossAffected(indexOfPurge, true);
    AddDamage(affected, DamageType.Boost);
    affected = FilterBoosted(affected);

    ProcessChainReaction(affected);
  }

  void HandleDoubleCrossClear(GameTile selected, GameTile other, int target)
  {
    // when both tiles are cross tiles, clear the intersection of 2 rows and 2 columns
    List<int> affected = AffectedIndexGetters.GetDoubleCrossAffected(target, true);
    AddDamage(affected, DamageType.Boost);
    affected = FilterBoosted(affected);

    ProcessChainReaction(affected);
  }

  void HandleDoubleColorPurge(GameTile selected, GameTile other, int target)
  {
    // when both tiles are color purge tiles, clear the whole board
    List<int> affected = VirtualGrid.GetAllIndicesOnBoard(-1);
    AddDamage(affected, DamageType.Boost);
    AddDamage(affected, DamageType.Adjacent);
    affected = FilterBoosted(affected);

    ProcessChainReaction(affected);
  }

  void HandleDoubleBomb(GameTile selected, GameTile other, int target)
  {
    // when both tiles are bomb, clear a 5x5 area around the speacial tile
    List<int> affected = AffectedIndexGetters.GetDoubleBombAffected(target, true);
    AddDamage(affected, DamageType.Boost);
    affected = FilterBoosted(affected);

    ProcessChainReaction(affected);
  }

  void HandleDoubleColorLineClear(GameTile selected, GameTile other, int target)
  {
    List<int> affected = AffectedIndexGetters.GetCrossAffected(target, true);
    AddDamage(affected, DamageType.Boost);
    affected = FilterBoosted(affected);

    ProcessChainReaction(affected);
  }

  void HandleColorPurgeCrossClear(GameTile selected, GameTile other, int target)
  {
    // Delegates to the line-clear handler using each tile's own Index field rather than target.
    HandleLineClearSwap(selected, selected.Index, other, other.Index);
  }

  void HandleColorPurgeBomb(GameTile selected, GameTile other, int target)
  {
    HandleBombSwap(selected, selected.Index, other, other.Index);
  }

  void HandleColorPurgeLineClear(GameTile selected, GameTile other, int target)
  {
    // A HashSet collects the cells, so an index reached by several lines is damaged only once.
    HashSet<int> indexes = new HashSet<int>();
    List<int> colorsAffected = AffectedIndexGetters.GetColorPurgeAffected(other.Type);
    indexes.UnionWith(colorsAffected);

    for (int i = 0, max = colorsAffected.Count; i < max; i++)
    {
      // pick a random index to cleared around
      int index = colorsAffected[i];
      // Random.Range with ints excludes the upper bound, so rand runs from 0 to 99 and each purged
      // cell picks row or column with even odds. Evaluating the same move twice can therefore give
      // different counts.
      int rand = Random.Range(0, 100);
      bool horz = rand < 50;

      List<int> toAdd = null;
      if (horz)
      {
        toAdd = AffectedIndexGetters.GetRowAffected(index);
      }
      else
      {
        toAdd = AffectedIndexGetters.GetColumnAffected(index);
      }

      indexes.UnionWith(toAdd);
    }

    List<int> affected = new List<int>(indexes);
    AddDamage(affected, DamageType.Boost);
    affected = FilterBoosted(affected);
    ProcessChainReaction(affected);
  }

  void HandleCrossClearBomb(GameTile selected, GameTile other, int target)
  {
    // when one is bomb and the other a cross, we clear 3 wide from the cross
    AddDamage(target, DamageType.Direct);

    List<int> affected = AffectedIndexGetters.GetCrossBombAffected(target, true);
    AddDamage(affected, DamageType.Boost);
    affected = FilterBoosted(affected);

    ProcessChainReaction(affected);
  }

  void HandleCrossClearColorLineClear(GameTile selected, GameTile other, int target)
  {
    // when one is a color line clear and other a cross, we clear 3 wide perpendicular to the line clear direction
    List<int> affected = new List<int>();
    // Horz picks the plural rows pattern plus the target column. Any other boost, including Vert,
    // picks the target row plus plural columns.
    if (other.Boost == BoostType.Horz)
    {
      affected.AddRange(AffectedIndexGetters.GetCrossRowAffected(target, true));
    }
    else
    {
      affected.AddRange(AffectedIndexGetters.GetCrossColAffected(target, true));
    }

    AddDamage(affected, DamageType.Boost);
    affected = FilterBoosted(affected);

    ProcessChainReaction(affected);
  }

  void HandleBombColorLineClear(GameTile selected, GameTile other, int target)
  {
    // when one is a color line clear and other a bomb, we clear 3 wide perpendicular to the line clear direction
    List<int> affected = new List<int>();
    // Horz uses the plural rows around target. Any other boost uses the plural columns.
    if (other.Boost == BoostType.Horz)
    {
      affected.AddRange(AffectedIndexGetters.GetBombRowAffected(target, true));
    }
    else
    {
      affected.AddRange(AffectedIndexGetters.GetBombColAffected(target, true));
    }

    AddDamage(affected, DamageType.Boost);
    affected = FilterBoosted(affected);

    ProcessChainReaction(affected);
  }

  void AddDamage(List<int> damaged, DamageType dt)
  {
    // Any type other than Adjacent or Boost counts as direct. A duplicate index in the list is
    // counted once per occurrence.
    if (dt == DamageType.Adjacent)
    {
      for (int i = 0, max = damaged.Count; i < max; i++)
      {
        mAdjacentDamage[damaged[i]]++;
      }
    }
    else if (dt == DamageType.Boost)
    {
      for (int i = 0, max = damaged.Count; i < max; i++)
      {
        mBoostDamage[damaged[i]]++;
      }
    }
    else
    {
      for (int i = 0, max = damaged.Count; i < max; i++)
      {
        mDirectDamage[damaged[i]]++;
      }
    }
  }

  void AddDamage(int damaged, DamageType dt)
  {
    if (dt == DamageType.Adjacent)
    {
      mAdjacentDamage[damaged]++;
    }
    else if (dt == DamageType.Boost)
    {
      mBoostDamage[damaged]++;
    }
    else
    {
      mDirectDamage[damaged]++;
    }
  }

  List<int> FilterBoosted(List<int> boosted)
  {
    // Keeps the input order and any duplicates, dropping only indices that are already marked.
    List<int> toProcess = new List<int>();
    for (int i = 0, max = boosted.Count; i < max; i++)
    {
      if (!mBoosted[boosted[i]])
      {
        toProcess.Add(boosted[i]);
      }
    }
    return toProcess;
  }

  void ProcessChainReaction(List<int> affected)
  {
    // Works depth-first. Each cell is marked before its effect is expanded, so an index expands at
    // most once per move and recursion ends when no unmarked cells remain. Off-board indices are
    // skipped without being marked, while empty cells are marked but fire nothing.
    for (int i = 0, max = affected.Count; i < max; i++)
    {
      if (mBoosted[affected[i]])
      {
        continue;
      }

      if (!VirtualGrid.IsOnBoard(affected[i]))
      {
        continue;
      }

      mBoosted[affected[i]] = true;

      // get the boosted tile at this index and do stuff
      GameTile t = VirtualGrid.GetGameTileAt(affected[i]);
      if (t == null)
      {
        continue;
      }

      if (t.Boost != BoostType.None)
      {
        List<int> chainAffected = GetChainBoostedTiles(affected[i], t.Boost);
        // Boost damage is added for every cell the effect reaches, including already-marked ones.
        // Only the unmarked cells recurse.
        AddDamage(chainAffected, DamageType.Boost);

        List<int> toProcess = new List<int>();
        for (int j = 0, max2 = chainAffected.Count; j < max2; j++)
        {
          if (!mBoosted[chainAffected[j]])
          {
            toProcess.Add(chainAffected[j]);
          }
        }

        if (toProcess.Count > 0)
        {
          ProcessChainReaction(toProcess);
        }
      }
    }
  }

  /// <summary>
  /// Boosts not handled below fall through to an empty list, so such tiles are marked but trigger
  /// nothing further.
  /// </summary>
  List<int> GetChainBoostedTiles(int index, BoostType boost)
  {
    GameTile t = VirtualGrid.GetGameTileAt(index);
    if (t.Boost == BoostType.ColorPurge)
    {
      // DESTROY ALL OF THE MOST PREVELENT COLOR
      GameTileType disintegrateColor = VirtualGrid.GetMostPrevelantBoostableGameTileType();
      return AffectedIndexGetters.GetColorPurgeAffected(disintegrateColor);
    }
    else if (t.Boost == BoostType.Bomb)
    {
      //NOTES:
      // Bombs are special and make everything around them get blown up, and give chain reaction in the area
      return AffectedIndexGetters.GetBombAffected(index);
    }
    else if (t.Type == GameTileType.LineClear)
    {
      // Cross clear gets everything in the same column or same row and give chain reaction
      return AffectedIndexGetters.GetCrossAffected(index);
    }
    else
    {
      // horizontal and vertical take from top left corner
      switch (t.Boost)
      {
        case BoostType.Horz:
          {
            // A Horz tile already hit by a horizontal clear fires vertically instead, and a Vert
            // tile reverses the same way. For example, a row clear reaching Horz tile B tags B
            // with Horz, so B clears its column and tags that column Vert. A Vert tile in that
            // column then clears its row.
            if (t.BoostedHitBy == BoostType.Horz)
            {
              // Clear a line vertically
              List<int> affected = AffectedIndexGetters.GetColumnAffected(index);
              MarkBoostHitBy(affected, BoostType.Vert);
              return affected;
            }
            else
            {
              // Clear a line horizontally
              List<int> affected = AffectedIndexGetters.GetRowAffected(index);
              MarkBoostHitBy(affected, BoostType.Horz);
              return affected;
            }
          }
        case BoostType.Vert:
          {
            if (t.BoostedHitBy == BoostType.Vert)
            {
              // Clear the line horizontally
              List<int> affected = AffectedIndexGetters.GetRowAffected(index);
              MarkBoostHitBy(affected, BoostType.Horz);
              return affected;
            }
            else
            {
              // Clear a line vertically
              List<int> affected = AffectedIndexGetters.GetColumnAffected(index);
              MarkBoostHitBy(affected, BoostType.Vert);
              return affected;
            }
          }
        case BoostType.VShape:
          {
            // Clear a 4 long V

            /*
            *   Four pieces long V pattern:
            *      o     </
            *      X      X
            *     /o      o\
            */
            List<int> affected = AffectedIndexGetters.GetVShapeAffected(index);
            return affected;
          }
      }
    }

    return new List<int>();
  }

  void MarkBoostHitBy(List<int> hit, BoostType type)
  {
    for (int i = 0, max = hit.Count; i < max; i++)
    {
      // Empty cells are skipped. The tag is set on the tile objects held by VirtualGrid.
      GameTile hitTile = VirtualGrid.GetGameTileAt(hit[i]);
      if (hitTile != null)
      {
        hitTile.BoostedHitBy = type;
      }
    }
  }

  void CactusFallCheck()
  {
    List<int> c = VirtualGrid.GetIndicesOfGameTileType(GameTileType.Cactus);

    List<int> affected = new List<int>();

    // For each cactus, walks downward counting consecutive boosted cells. An edge fall sets the
    // count to -1, and the walk also stops at the board edge, at a locked or blocked cell, or at
    // the first unboosted cell.
    for (int i = 0, max = c.Count; i < max; i++)
    {
      int cactusIndex = c[i];
      Direction dir = Direction.down;
      int boostLine = 0;
      int next = VirtualGrid.GetIndexRelativeTo(cactusIndex, dir);
      int last = cactusIndex;
      while (VirtualGrid.IsOnBoard(next) && !VirtualGrid.IsLockedOrBlocked(next))
      {
        // if this spot is a edge fall, mark it
        if (VirtualGrid.IsEdgeFall(next))
        {
          boostLine = -1;
          break;
        }

        if (mBoosted[next])
        {
          boostLine++;
        }
        else
        {
          break;
        }
        last = next;
        next = VirtualGrid.GetIndexRelativeTo(next, dir);
      }

      // For example, two boosted cells below a cactus with an unboosted third give boostLine 2 and
      // last pointing at the second cell, so a V fires there. A single boosted cell gives 1 and
      // nothing fires.
      if (boostLine > 1)
      {
        // This cactus is at the end of a boosted line and should create a V pattern	
        affected.AddRange(AffectedIndexGetters.GetVShapeAffected(last));
      }
    }

    // V cells from every cactus are merged, cleared of marked cells, and chained together in a
    // single pass.
    if (affected != null && affected.Count > 0)
    {
      // filter
      List<int> toProcess = new List<int>();
      for (int i = 0, max = affected.Count; i < max; i++)
      {
        if (!mBoosted[affected[i]])
        {
          toProcess.Add(affected[i]);
        }
      }

      if (toProcess.Count > 0)
      {
        ProcessChainReaction(toProcess);
      }
    }
  }

  public void PrintVirtualGridDamage()
  {
    StringBuilder sb = new StringBuilder();
    // The partner index is recomputed from Globals.Grid rather than from VirtualGrid.
    sb.Append("Swap " + mMove.Source + " with " + Globals.Grid.GetIndexRelativeTo(mMove.Source, mMove.Swap) + "\n");

    sb.Append("--- ADJACENT DAMAGE ---\n");
    for (int i = 0; i < Globals.Grid.Height; i++)
    {
      for (int j = 0; j < Globals.Grid.Width; j++)
      {
        // Uses row-major layout, with index = row * Width + column. Counts are appended with no
        // separator, one grid row per text line.
        sb.Append(mAdjacentDamage[i * Globals.Grid.Width + j]);
      }
      sb.Append("\n");
    }

    sb.Append("--- BOOST DAMAGE---\n");
    for (int i = 0; i < Globals.Grid.Height; i++)
    {
      for (int j = 0; j < Globals.Grid.Width; j++)
      {
        sb.Append(mBoostDamage[i * Globals.Grid.Width + j]);
      }
      sb.Append("\n");
    }

    sb.Append("--- DIERCT DAMAGE---\n");
    for (int i = 0; i < Globals.Grid.Height; i++)
    {
      for (int j = 0; j < Globals.Grid.Width; j++)
      {
        sb.Append(mDirectDamage[i * Globals.Grid.Width + j]);
      }
      sb.Append("\n");
    }

    Logger.Log(sb.ToString(), 2, LogTag.Default);
  }
}
