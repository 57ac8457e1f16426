/*
 * Refills the match board under gravity. It works out where tiles fall, gives newly dispensed
 * tiles their types, animates the moves, and keeps chaining passes until nothing moves. A full
 * cascade (CascadeTiles) first runs straight-down drops, computed from the live Grid into
 * DropList. When that animation ends, EndCascadeDrop either repeats the drop or simulates step by
 * step on a ScratchGrid, where tiles can also slide diagonally and through slick cells; each
 * tile's per-step path goes into PropogationDict for AnimatePropogate. A lite cascade repeats only
 * the straight drops until none remain, then sends BoardSettled. All state is static:
 * mCascadeInProgress allows one cascade at a time, requests made meanwhile are recorded in the
 * queued flags and started by the end handlers, and EndCascade finally checks for matches and item
 * sinks.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

public static class CascadeUtil
{
    /// <summary>
    /// Copy of the current level's SpawnTiles list, built lazily by the first selection call and
    /// set back to null by ResetCascade. Removing entries here leaves the level's own list
    /// unchanged, because the constructor call builds a new list.
    /// </summary>
    private static List<SpawnData>      mTilesData; //CURRENT LEVELS RULES
    /// <summary>
    /// Callback of the running cascade. EndCascade and EndCascadeLite invoke it once and then clear
    /// it.
    /// </summary>
    private static System.Action        mCustomEndAction;
    /// <summary>
    /// A single slot shared by queued full and lite requests. A later queue request or
    /// SetQueuedEndAction replaces whatever callback was stored before.
    /// </summary>
    private static System.Action        mCustomQueuedEndAction;

    /// <summary>
    /// Step counter of the propagation simulation. CheckSlickDrop also advances it, so a slide into
    /// a slick chute uses one extra step.
    /// </summary>
    private static int  mPropogationStep;
    /// <summary>
    /// Increases once per AnimateCascade. It names the action group and goes with the StartCascade
    /// signal. AnimatePropogate reuses the value left by the last drop animation.
    /// </summary>
    private static int  mCascadeId = 0;
    
    /// <summary>
    /// The number of animating swaps in progress
    /// </summary>
    private static int  mSwapInProgress;
    
    
    /// <summary>
    /// Is the base grid cascading (based on gravity)
    /// </summary>
    private static bool mCascadeInProgress      = false;
    /// <summary>
    /// Set when CascadeTiles is called during a cascade. It is read by EndCascade, but only after a
    /// queued lite request has been handled.
    /// </summary>
    private static bool mCascadeQueued          = false;
    /// <summary>
    /// Queued lite request. Every end handler checks this before anything else, so it runs ahead of
    /// a queued full cascade.
    /// </summary>
    private static bool mCascadeLiteQueued      = false;
    /// <summary>
    /// Replaced at the start of every ProcessPropogationData, so each simulation starts from a new
    /// grid.
    /// </summary>
    private static ScratchGrid                      CascadeGrid      = new ScratchGrid();
    /// <summary>
    /// One path record per moving scratch tile, keyed by the scratch tile id. Dispenser tiles get
    /// fresh ids from CascadeGrid.GetNextId.
    /// </summary>
    private static Dictionary<int, PropogateData>   PropogationDict  = new Dictionary<int, PropogateData>();
    /// <summary>
    /// Replaced by each ProcessCascadeData call. AnimatePropogate also reads it through
    /// OpenDispensers, so it always holds the most recent drop computation.
    /// </summary>
    private static List<DropData>                   DropList         = new List<DropData>();
    private static float                            mPropogateStepTime  = 0.16f;
    /// <summary>
    /// Read again on every access, so it always refers to the board of whichever level is current.
    /// </summary>
    private static Grid Grid { get { return Game.Instance.CurrentLevel.Board.Grid; } }
    private static NewSpawnerData Spawners { get { return Game.Instance.CurrentLevel.Spawners; } }
    public static List<SpawnData>   TilesData      { get { return mTilesData; } }
    public static bool              CascadeInProgress   { get { return mCascadeInProgress; } }
    public static float             PropogateStepTime   { get { return mPropogateStepTime; } }
    /// <summary>
    /// Only fills the queued slot. The callback runs once a queued cascade actually starts and then
    /// completes.
    /// </summary>
    public static void              SetQueuedEndAction(System.Action a) { mCustomQueuedEndAction = a; }

    //Property / Setter to prevent negative values
    public static int SwapsInProgress
    {
        get { return mSwapInProgress;}
        set 
        {
            // Values below zero are clamped to 0. For example, a count of 1 decremented by 2 ends
            // at 0, so a surplus decrement cannot stop later cascades from starting.
            mSwapInProgress = value;
            if (mSwapInProgress < 0)
            {
                mSwapInProgress = 0;
            }
        }
    }
    
    public static void ResetCascade()
    {
        // Clears only this class's copy. The next call to SelectNewTileTypes,
        // GetAvailableTileTypesForCurrentLevel or GetRandomDropTile rebuilds it from the current
        // level.
        if(mTilesData != null) mTilesData.Clear();
        mTilesData = null;
        mCascadeInProgress  = false;
        mCascadeQueued      = false;
        SwapsInProgress     = 0;
        // DropList and CascadeGrid are left as they are, but both are rebuilt before their next
        // use.
        PropogationDict.Clear();
    }

    /// <summary>
    /// Starts a full cascade. Returns true only when a straight-drop animation has begun. A false
    /// result can mean the level is stopped (end already invoked), swaps or a double purge are
    /// running (request dropped, end not invoked), the request was queued, or nothing had to drop.
    /// </summary>
    public static bool CascadeTiles(System.Action end = null)
    {
        if(Game.Instance.CurrentLevel.LevelState == "Stopped")
        {
            if (end != null)
            {
                // Invoked right away so that callers waiting on the callback still continue after
                // the level has stopped.
                end();
            }
            return false;
        }

        //Prevent Cascades while Swaps are happening
        if (SwapsInProgress > 0) 
        {
            // The request is not queued here, so the caller has to call again once SwapsInProgress
            // falls back to 0.
            return false;
        }

        // Runs before the double purge and in-progress checks, so the player indices are cleared
        // even when no cascade starts.
        GridEvaluator.ClearPlayerIndices();

        //Prevent cascades during double purge (removal animation)
        if (ActionGetters.DoublePurgeActive) 
        { 
            return false; 
        }

        //Cannot Call a new Cascade until finished. Mark it for later.
        if (mCascadeInProgress)
        {
            // Only one pending full cascade is remembered. Repeated calls just overwrite the
            // queued callback.
            mCascadeQueued = true;
            mCustomQueuedEndAction = end;
            return false;
        }

        // Stored before DropTiles runs, because DropTiles may reach EndCascade synchronously, and
        // EndCascade invokes this callback.
        mCustomEndAction = end;
        
        mCascadeInProgress = true;
        return DropTiles();
    }

    /// <summary>
    /// Runs only straight-down drops, with no diagonal or slick propagation. Unlike CascadeTiles,
    /// it does not check the level state, swaps or double purge.
    /// </summary>
    public static void CascadeLite(System.Action end = null)
    {
        if (mCascadeInProgress)
        {
            mCascadeLiteQueued = true;
            mCustomQueuedEndAction = end;
            return;
        }

        mCascadeInProgress = true;
        mCustomEndAction = end;
        
        // If nothing has to drop, EndCascadeLite still runs. It recomputes the drops, finds none
        // and sends BoardSettled after invoking the end callback.
        ProcessCascadeData(true);
        if (DropList.Count > 0)
        {
            AnimateCascade(true);
        }
        else
        {
            EndCascadeLite();
        }
    }

    /// <summary>
    /// Sets the flag whether or not a cascade is running. It is consumed only when a running
    /// cascade reaches one of the end handlers.
    /// </summary>
    public static void QueueCascadeLite(System.Action end = null)
    {
        mCascadeLiteQueued = true;
        mCustomQueuedEndAction = end;
    }

    /// <summary>
    /// Decides between the two animation paths. Straight drops are tried first; only when no tile
    /// has to fall does the propagation simulation run, and if that finds no moves either, the
    /// cascade ends at once.
    /// </summary>
    private static bool DropTiles()
    {
        mCascadeInProgress = true;
        Logger.Log("Start Cascade", Logger.Level.Default, LogTag.Cascade);

        if(Game.Instance.CurrentLevel.LevelState == "Stopped")
        {
            Logger.Log("Game Over, Cancel Cascade");
            return false;
        }

        ProcessCascadeData(false);
        if(DropList.Count > 0)
        {
            // Returns true here only. When the animation completes, EndCascadeDrop continues the
            // chain.
            AnimateCascade(false);
            return true;
        }

        ProcessPropogationData();
        
        if(PropogationDict.Count > 0)
        {
            AnimatePropogate();
        }
        else
        {
            EndCascade();
        }

        // False is also returned when propagation was started, so the result does not tell whether
        // anything moved.
        return false;
    }

    public static void ProcessCascadeData(bool lite)
    {
        // Existing tiles come first and dispenser tiles after them. Both lists are computed from
        // the grid before any tile moves, because tiles are placed only later, in
        // CreateCascadeAction.
        DropList = GetExistingTilesToDrop();
        DropList.AddRange(GetNewTilesToDrop());
        
        // Moves each drop's end past slick cells, so later code reads the final landing index from
        // DropData.Index.
        CheckDropsLandingOnSlick();
    }

    /// <summary>
    /// Generate list of all movement needed for non-empty cells
    /// </summary>
    /// <returns></returns>
    private static List<DropData> GetExistingTilesToDrop()
    {
        // Scans each column from the second-lowest row upward. The bottom row is skipped because
        // nothing lies below it.
        List<DropData> list = new List<DropData>();
        for( int i = 0 ; i < Grid.Width; i++)
        {
            int numEmpty = 0;
            for( int j = Grid.Height - 2; j >= 0; j--)
            {              
                int ind = Grid.GetIndexAt( new Direction(i, j) );
                if (Grid.IsPlayable(ind) && !Grid.IsLockedOrBlocked(ind) )
                {
                    // Each tile falls by the number of empty non-slick cells below it, because
                    // everything underneath compacts. For example, a tile in row 2 with rows 3 and
                    // 5 empty and row 4 occupied gets a fall of 2.
                    int emptyBelow = GetEmptyCountBelow(ind);
                    if (emptyBelow > 0)
                    {
                        DropData data = new DropData(ind, emptyBelow);
                        list.Add(data);
                        
                        if (Game.Instance.CurrentLevel.ActiveTileIndex == ind)
                        {
                            // The tile the player is holding is about to move, so it is released
                            // first and the drag cannot continue on a tile that is animating away.
                            Game.Instance.CurrentLevel.Release(Vector2.zero);
                        }
                    }
                }
            }
        }
        return list;
    }
    
    /// <summary>
    /// Is there a spawner at a given column
    /// </summary>
    public static bool SpawnerAtColumn(int col)
    {
        // Delegates to the level's spawner data.
        return Spawners.IsSpawnerAt(col);
    }
    
    
    /// <summary>
    /// Cactus tiles are special scenes implemented as tile types. 
    /// They cannot drop onto the board without special rules.
    /// </summary>
    /// <param name="tiles">List of tiles/dispensers to drop. 
    /// "Tiles" may also refer to a dispenser. </param>
    /// <param name="types">List of dropped tile types from dispensers.</param>
    private static void SetCactusTiles(ref List<DropData> tiles, ref List<GameTileType> types)
    {
        // Cactus types are taken out of the type list and instead written into drops that have no
        // type yet, one random column at a time. The number of None drops therefore shrinks by the
        // same amount as the type list, and the later assignment loop still has one type per
        // untyped drop.
        int cactusCount = 0;
        //Remove cactus tiles from tile types and save the count
        for (int i = types.Count-1; i >= 0; i--)
        {
            if (types[i] == GameTileType.Cactus)
            {
                cactusCount++;
                types.RemoveAt(i);
            }
        }
        // With no cactus types, the tiles are left untouched and the dictionary is never built.
        if (cactusCount == 0) return;
        
        /// Create a dictionary of drops per column and a list of those columns. 
        /// Drops per column is a list of indices of drop info in the tiles list.
        Dictionary<int, List<int>> dictionary = new Dictionary<int, List<int>>();
        List<int> colList = new List<int>();
        // Groups drop positions by their starting column, keeping the order of the list. colList
        // gives each column one entry, so every column is equally likely to be picked regardless
        // of how many drops it has.
        for (int i = 0; i < tiles.Count; i++)
        {
            int col = tiles[i].Start.x;
            if (!dictionary.ContainsKey(col))
            {
                dictionary.Add(col, new List<int>());
                colList.Add(col);
            }
            dictionary[col].Add(i);
        }
        
        //For each cactus stored earlier, 
        while (cactusCount > 0)
        {
            int randomCol = colList[Random.Range(0, colList.Count) ];
            // Walks the column's drops from the last added backwards and gives the cactus to the
            // first untyped drop found. In GetNewTilesToDrop's ordering, that is the entry with
            // the smallest row offset that is still untyped.
            for (int i = dictionary[randomCol].Count-1; i >= 0; i--)
            {
                int dropNum = dictionary[randomCol][i];
                if (tiles[dropNum].DropTileType == GameTileType.None)
                {
                    tiles[dropNum].DropTileType = GameTileType.Cactus;
                    cactusCount--;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Get count of continuous empty indices below a given tile.
    /// </summary>
    /// <param name="index">The board index to evaluate</param>
    /// <returns>The count of continous empty indices</returns>
    private static int GetEmptyCountBelow(int index)
    {
        // The count starts at the given cell itself, which adds nothing when that cell holds a
        // tile. It then includes every empty non-slick cell below, not only neighbouring ones,
        // until a locked or blocked cell or the board edge.
        int emptyCount = 0;
        
        for (int i = index; i < Grid.Size; i += Grid.Width)
        {
            if (Grid.IsLockedOrBlocked(i) || !Grid.IsOnBoard(i))
            {
                return emptyCount;
            }
            if (Grid.IsEmptyAt(i) && !Grid.IsSlick(i) )
            {
                emptyCount ++;
            }
        }
        return emptyCount;
    }

    /// <summary>
    /// Get the empty count below a given dispenser
    /// </summary>
    /// <param name="dispenser">The dispenser to evaluate</param>
    /// <returns>Count of continuous empty indices</returns>
    private static int GetEmptyCountBelowDispenser(Dispenser dispenser)
    {
        //Begin count at dispensers top index since it starts off board
        int ind = -1;
        if (dispenser.Top)
        {
            // A top dispenser sits above the board, so the column is walked down to its first
            // on-board cell, and counting starts there.
            for (int i = dispenser.Index; i < Grid.Size; i += Grid.Width)
            {
                if (Grid.IsOnBoard(i))
                {
                    ind = i;
                    break;
                }
            }
        }
        else
        {
            // A dispenser that is not on top counts from the cell directly below its own index.
            ind = dispenser.Index + Grid.Width;   
        }

        int emptyCount = 0;
        // Uses the same counting rule as GetEmptyCountBelow: every empty non-slick cell counts,
        // and a locked, blocked or off-board cell ends the count.
        for (int i = ind; i < Grid.Size; i += Grid.Width)
        {
            if (Grid.IsLockedOrBlocked(i) || !Grid.IsOnBoard(i))
            {
                return emptyCount;
            }
            if (Grid.IsEmptyAt(i) && !Grid.IsSlick(i) )
            {
                emptyCount ++;
            }
        }
        return emptyCount;
    }

    /// <summary>
    /// Find an empty below a slick. If the tile lands on a slick, adjust the drop end accordingly.
    /// </summary>
    private static void CheckDropsLandingOnSlick()
    {
        // Each slick cell met on the way down pushes the end one row lower. Because FallDist grows
        // inside the loop, the loop also reaches the extra rows, so a run of slicks is followed to
        // its end. For example, with FallDist 2 and the second cell slick, the end moves one row
        // down, and a third cell is tested.
        for (int i = 0; i < DropList.Count; i++)
        {
            int endInd = Globals.Grid.GetIndexAt( DropList[i].End );
            int realFalldist = 0;
            
            for( int fallDistStep = 1; fallDistStep <= DropList[i].FallDist; fallDistStep++ )
            {
                // Step 1 tests FirstBoardIndex itself, and each further step tests one row lower.
                int testInd = DropList[i].FirstBoardIndex + (Globals.Grid.Width * (fallDistStep - 1));
                if (!Globals.Grid.IsOnBoard(testInd))
                {
                    Logger.Log("Error - Cascade util is trying to place a tile off the board.", Logger.Level.Error, LogTag.Cascade);
                    break;
                }
                
                if ( Globals.Grid.IsSlick( testInd ) )
                {
                    endInd += Globals.Grid.Width;
                    DropList[i].FallDist++;
                }
            }
            DropList[i].End = Globals.Grid.GetDirectionAt(endInd);
            // Index is updated together with End, and AnimateCascade and CreateCascadeAction place
            // and order tiles by it.
            DropList[i].Index = endInd;
        }
    }

    /// <summary>
    /// Select new random gameTiles to place in the dispenser tiles
    /// </summary>
    /// <param name="count">How many types to select</param>
    /// <param name="allowSpecialTiles">Do we use weighted tiles or just color tiles</param>
    public static List<GameTileType> SelectNewTileTypes(int count, bool allowSpecialTiles)
    {
        // The spawn table is copied lazily, so the first call per level takes that level's
        // SpawnTiles.
        if (mTilesData == null)
        {
            mTilesData = new List<SpawnData>((Game.Instance.CurrentLevel.Data.SpawnTiles));
        }
        int tileAmount = count;
        List<GameTileType> list = new List<GameTileType>();

        if (count == 0)
        {
            // Returning before the special-item request keeps the DropItemManager from being asked
            // for zero items.
            return list;
        }
        
        //use ItemDropManager to get items to drop (hero items)
        if (allowSpecialTiles && Game.Instance.CurrentLevel.States.CurrentState != "MoveResolve")
        {
            // Hero items from the DropItemManager fill part of the request. They are not requested
            // while the level state is "MoveResolve". Only the remaining count is chosen by
            // weight.
            List<GameTileType> specialTiles = Game.Instance.CurrentLevel.DropItemManager.GetItemsToDrop(count);
            if (specialTiles.Count > 0)
            {
                tileAmount -= specialTiles.Count;
                list.AddRange(specialTiles);
            }
        }
        //Count total weight 
        int weight = 0;
        // Sums the weights of the entries that can be chosen: active ones that no objective stops.
        // When special tiles are not allowed, only color types count. The selection loop below
        // applies the same filter, so the two stay consistent.
        for (int i = 0; i < mTilesData.Count; i++)
        {
            if(!allowSpecialTiles && (!Game.Instance.Tiles.IsColor(mTilesData[i].Type)) )
            {
                continue;
            }
            if ( mTilesData[i].Active && !Game.Instance.CurrentLevel.Goals.ObjectiveStopDrop(mTilesData[i].Type))
            {
                weight += mTilesData[i].Weight;
            }
        }
        
        //Select from the spawn list, weighted
        for (int i = 0; i < tileAmount; i++)
        {
            // Picks from [0, weight) and walks the cumulative weights. For example, with weights
            // 5, 3 and 2 the total is 10, and randVal 6 passes 5 but is below 8, so the second
            // entry is chosen.
            int randVal = Random.Range(0, weight);
            GameTileType type = GameTileType.None;
            int cumulativeWeight = 0;
            for (int j = 0; j < TilesData.Count; j++)
            {
                if(!allowSpecialTiles && (!Game.Instance.Tiles.IsColor(mTilesData[j].Type)) ) continue;
                if( !mTilesData[j].Active || Game.Instance.CurrentLevel.Goals.ObjectiveStopDrop(mTilesData[j].Type)) continue;
                
                cumulativeWeight += mTilesData[j].Weight;
                if (randVal < cumulativeWeight)
                {
                    type = mTilesData[j].Type;
                    list.Add(type);
                    break;
                }
            }
            // Happens when no entry qualifies, for example when the total weight is 0. The
            // fallback picks uniformly from the whole table, including inactive entries.
            if (type == GameTileType.None)
            {
                Logger.Log( "Warning - Weighted selection failed. Selecting Random", Logger.Level.Warning, LogTag.Cascade);
                list.Add (GetRandomDropTile());
            }
        }

        // A mismatch is only logged. It can arise when the item manager returns more items than
        // requested, which makes tileAmount negative so the weighted loop is skipped.
        if (list.Count != count)
        {
            Logger.Log("Error creating new tile types!", Logger.Level.Error, LogTag.Cascade);
        }
        return list;
    }

    /// <summary>
    /// Get a list of available tiletypes for the current level.
    /// </summary>
    public static List<GameTileType> GetAvailableTileTypesForCurrentLevel()
    {
        if (mTilesData == null)
        {
            mTilesData = new List<SpawnData>((Game.Instance.CurrentLevel.Data.SpawnTiles));
        }
        
        List<GameTileType> list = new List<GameTileType>();
        // Inactive entries are skipped. A type listed more than once in the table also appears
        // more than once here.
        for(int i = 0; i < mTilesData.Count; i++)
        {
            if( !mTilesData[i].Active) continue;
            list.Add (mTilesData[i].Type);
        }
        return list;
    }
    
    /// <summary>
    /// Get a random gameTile
    /// </summary>
    /// <returns></returns>
    public static GameTileType GetRandomDropTile()
    {
        if (mTilesData == null)
        {
            mTilesData = new List<SpawnData>((Game.Instance.CurrentLevel.Data.SpawnTiles));
        }
        // Uniform pick over every entry, ignoring Active, weights and objectives.
        return mTilesData[Random.Range(0, mTilesData.Count)].Type;
    }
    
    /// <summary>
    /// Generate a list of drop data for new tiles from the dispensers
    /// </summary>
    private static List<DropData> GetNewTilesToDrop()
    {
        List<DropData> list = new List<DropData>();
        int tileCount = 0;
        // Builds the drops for dispenser tiles. Only drops whose type is still None are counted,
        // so exactly that many types are requested, and each is then consumed once.
        for (int i = 0; i < Game.Instance.CurrentLevel.Dispensers.Dispensers.Count; i++)
        {
            int emptyCount = GetEmptyCountBelowDispenser(Game.Instance.CurrentLevel.Dispensers.Dispensers[i]);
            
            //Drop each of these indices directly into the list ordered first by the furthest row
            for(int j = emptyCount; j >= 1; j--)
            {
                // j runs from emptyCount down to 1, so each dispenser's drops are added starting
                // with the farthest row.
                DropData data = new DropData(Game.Instance.CurrentLevel.Dispensers.Dispensers[i], j, emptyCount);
                if (data.DropTileType == GameTileType.None)
                {
                    tileCount ++;
                }
                list.Add(data);
            }
        }

        // Special tiles are allowed here, so hero items from the DropItemManager can enter the
        // board through dispensers.
        List<GameTileType> spawnList = SelectNewTileTypes(tileCount, true);
        if (spawnList.Count != tileCount )
        {
            Logger.Log("An Error occured finding new tile types to cascade\n " + 
                             "Tiles Count: " + list.Count + "  TypesCount: "+ spawnList.Count, Logger.Level.Error);
            // On a count mismatch, the drops are returned with untyped entries still None.
            return list;
        }
        
        // Must run before the random assignment below, so cactus types take untyped slots first
        // and the remaining types match the remaining None drops one for one.
        SetCactusTiles(ref list, ref spawnList);
        
        //Assign Spawn List to the type count list if type has not been predetermined
        for (int i = 0; i < list.Count; i++)
        {
            if(list[i].DropTileType != GameTileType.None) continue;
            
            // Taking a random index and removing it shuffles the types over the drops, so each
            // chosen type is used exactly once.
            int rand = Random.Range(0, spawnList.Count);
            list[i].DropTileType = spawnList[rand];
            spawnList.RemoveAt(rand);
        }
        return list;
    }
    
    /// <summary>
    /// Open the appropriate dispensers before dropping new tiles
    /// </summary>
    private static void OpenDispensers()
    {
        List<Dispenser> dispensers = new List<Dispenser>();

        for (int i  = 0; i < DropList.Count; i++)
        {
            // Only dispensers that are not on top are opened. Top dispensers feed from above the
            // board and are never put in the list.
            if (DropList[i].Spawn != null && !DropList[i].Spawn.Top)
            {   dispensers.Add(DropList[i].Spawn); }
        }
        
        Game.Instance.CurrentLevel.Dispensers.OpenDispensers(dispensers);
    }

    private static void OpenDispensers(List<PropogateData> list)
    {
        List<Dispenser> dispensers = new List<Dispenser>();

        for (int i  = 0; i < list.Count; i++)
        {
            if (list[i].Spawn != null && !list[i].Spawn.Top)
            {   dispensers.Add(list[i].Spawn); }
        }
        
        Game.Instance.CurrentLevel.Dispensers.OpenDispensers(dispensers);

    }
    
    /// <summary>
    /// Create an action with each tile moving to its path
    /// </summary>
    /// <param name="lite">Do we animate with two stages</param>
    public static void AnimateCascade(bool lite)
    {
        // Dispensers are opened before the actions are built, so new tiles come out of open
        // dispensers.
        OpenDispensers();

        Signal.Send(SigType.StartCascade, mCascadeId);
        ActionGroup action = Game.Instance.TileActions.CreateGroup("CascadeTiles_" + mCascadeId);
        ActionSet set = action.AddActionSet(string.Empty);
        mCascadeId ++;
        
        List<GameTile> newTiles = new List<GameTile>();
        
        int newTilePileSize = 0;
        //Find Farthest Row
        int maxRow = 0;
        // Finds the deepest landing row of this batch. Order is counted from it.
        for (int i = 0; i < DropList.Count; i++)
        {
            int row = Globals.Grid.GetRowOfIndex(DropList[i].Index);
            if (row > maxRow) maxRow = row;
        }
        
        for (int i = 0; i < DropList.Count; i++)
        {
            int row = Globals.Grid.GetRowOfIndex(DropList[i].Index);

            // Order is the distance from the deepest landing row. For example, with landings in
            // rows 7 and 5, the row-7 tile gets order 0 and the row-5 tile gets order 2.
            set.AddAction(CreateCascadeAction(DropList[i], lite, maxRow - row, ref newTiles, ref newTilePileSize));
        }

        // newTilePileSize counts the new color tiles for which the item manager allowed a color
        // letter. Those letters are then spread over random eligible new tiles, not necessarily
        // the ones that were counted.
        if (newTilePileSize > 0 && newTiles.Count > 0)
        {
            //Filter tiles without Boosts or Letters
            List<GameTile> possibles = new List<GameTile>();
            for (int i = 0; i < newTiles.Count; i++)
            {
                if (newTiles[i].IsColorTile && newTiles[i].Letter == LetterType.None && newTiles[i].Boost == BoostType.None)
                {
                    possibles.Add(newTiles[i]);
                }
            }

            //Give the letters randomly to those that are possible to have them.
            for (int i = 0; i < newTilePileSize; i++)
            {
                if (possibles.Count == 0) break;

                // Each pick is removed, so no tile gets two letters. The loop stops early when
                // there are fewer eligible tiles than letters.
                int index = UnityEngine.Random.Range(0, possibles.Count);
                GameTile target = possibles[index];
                Game.Instance.CurrentLevel.LetterManager.AssignLetterToTile(target, DistributionListType.Fill);
                possibles.RemoveAt(index);
            }
        }

        // A lite cascade continues in EndCascadeLite. A full one continues in EndCascadeDrop,
        // which may add propagation.
        if(lite) action.SetCallback( () =>  { EndCascadeLite(); });
        else action.SetCallback(        () =>  { EndCascadeDrop(); });
        
        action.Play();
    }

    /// <summary>
    /// Create a new action for each tile with its path
    /// </summary>
    /// <param name="data">the data for the action</param>
    /// <param name="lite">Is it a lite move?</param>
    /// <param name="order">The order of the action</param>
    /// <returns>The created action</returns>
    private static TileCascadeAction CreateCascadeAction(DropData data, bool lite, 
                            int order, ref List<GameTile> newTileList, ref int numberOfLetters)
    {
        // Updates the logical grid at once and returns an animation that catches the visuals up.
        // The tile is placed at its landing index before the action plays, so the grid already
        // shows the final layout while tiles are still falling.
        TileCascadeAction action = null;
        GameTile tile = null;

        //Tiles will fall from Off Board
        if (data.Spawn != null)
        {
            Vector3 pos = Game.Instance.CurrentLevel.Board.Grid.GetPositionOf(data.Start);
            // The new tile is created at the drop's start position above the board, using the type
            // chosen in GetNewTilesToDrop.
            tile = Game.Instance.CurrentLevel.Board.CreateTileAbove(data.DropTileType, pos);

            if (data.UsePayloadSettings)
            {
                // Only color tiles take the dispenser's boost. Every payload tile takes the
                // dispenser's swap count, and SetSprite then refreshes the look.
                if (tile.IsColorTile)
                {
                    tile.Boost = data.Spawn.Boost;
                }
                tile.Swaps = data.Spawn.Swaps;
                tile.SetSprite();

            }

            // Starts invisible and soft-locked. Its EndCallback unlocks it when the fall finishes.
            tile.SetOpacity(0);
            tile.SoftLock();
            Grid.PlaceTile(tile, data.Index);
            newTileList.Add(tile);

            //track tiles that have the potential to spawn a color letter
            if(tile.IsColorTile && tile.Boost == BoostType.None && Game.Instance.CurrentLevel.DropItemManager.CheckSpawnColorLetter())
            {
                // Only counts a possible letter. AnimateCascade decides which tile gets it.
                numberOfLetters ++;
            }

            action = new TileCascadeAction(tile, data, order, lite, null);
            action.EndCallback = () => { tile.Unlock();};
        }
        else //Tiles will fall from on-Board
        {
            int oldIndex = Globals.Grid.GetIndexAt( data.Start );
            // The tile is lifted from its old cell before it is placed at the landing index, so
            // both cells are correct when the layout is read.
            tile = Grid.LiftTile(oldIndex);
            tile.SoftLock(); //No dragging until action is by itself
            int newIndex = data.Index;
            Grid.PlaceTile(tile, data.Index);

            action = new TileCascadeAction(tile, data, order, lite, null);
            action.EndCallback = () => { tile.Unlock(); };
        }

        // A tile that is still falling from an earlier cascade has that action stopped, so two
        // cascade actions never drive the same tile.
        if (tile.CurrentCascadeAction != null)
        {
            tile.StopCurrentCascade();
        }
        
        tile.CurrentCascadeAction = action;
        
        return action;
    }
    
    /// <summary>
    /// Get the data required to animate the propogation of gems
    /// </summary>
    private static void ProcessPropogationData()
    {
        // Clears the path records and builds a new scratch grid, then advances one simulated step
        // at a time until a pass makes no change, or until the counter reaches 60.
        PropogationDict.Clear();
        
        CascadeGrid = new ScratchGrid();

        mPropogationStep = 0;
        // CheckSlickDrop also raises mPropogationStep, so the cap of 60 counts those extra steps
        // too.
        while (StepPropogation() && mPropogationStep < 60)
        {
            mPropogationStep++;
        }
    }
    
    /// <summary>
    /// Calculate the cascade result in a single cascading step
    /// </summary>
    private static bool StepPropogation()
    {
        // Clears the marks that Check() set on tiles moved in the previous step.
        CascadeGrid.UnCheckAll();
        bool changesFound = false;
        // Scans from the bottom row upward, so lower cells are settled before the tiles above them
        // are evaluated. The left/right direction alternates by step parity, so sideways slides do
        // not always favour the same side.
        for(int y = Globals.Grid.Height-1; y >= 0; y--)
        {
            //Step left to right for even numbered steps, right to left for odd steps
            if (mPropogationStep % 2 == 0)
            {
                for (int x = 0; x < Globals.Grid.Width; x ++)
                {
                    if (EvaluateIndex(new Direction(x,y)))
                    {
                        changesFound = true;
                    }
                }
            }
            else
            {
                for (int x = Globals.Grid.Width-1; x >= 0; x --)
                {
                    if (EvaluateIndex(new Direction(x,y)))
                    {
                        changesFound = true;
                    }
                }
            }
        }

        //Remove the last index if the drop was unsuccessful (no changes occured)
        if (!changesFound)
        {
            // After a pass with no moves, this trims each path record's last entry; in that pass
            // the only entries added were holds from HoldPropoPath.
            foreach (PropogateData data in PropogationDict.Values)
            {
                data.RemoveLast();
            }
        }

        //Evaluate again if changes were found
        return changesFound;
    }

    /// <summary>
    /// Evaluate the index in the grid
    /// </summary>
    /// <param name="dir">Direction of a certain grid index</param>
    /// <returns>Were there changes?</returns>
    public static bool EvaluateIndex( Direction dir )
    {
        // A tile is tried first straight down, then down-right, then down-left, then through a
        // slick chute. The first option that is possible is taken, and true is returned.
        int index = Globals.Grid.GetIndexAt(dir);
        if (!CascadeGrid.IsOnBoard(index)) return false; //Invalid board index
        if (!CascadeGrid.GetTileAt(index).IsFree) return false; //Occupied Index
        // Slick cells do not start moves here. Tiles on them are moved by the code that handles
        // chutes.
        if (Grid.IsSlick(index)) return false;

        if (CascadeGrid.GetBelow(index).IsEmpty)
        {
            DropDirectlyDown(index);
            return true;
        }
        
        if (CascadeGrid.GetRightBelow(index).IsEmpty)
        {
            DropRight(index);
            return true;
        }
        
        if (CascadeGrid.GetLeftBelow(index).IsEmpty)
        {
            DropLeft(index);
            return true;
        }
        
        if (CheckSlickDrop(index))
        {
            return true;
        }

        //Hold path if no moves were made
        ScratchTile tile = CascadeGrid.GetTileAt(index);
        // Tiles that already have a path get a repeat of their last position. PropoPath[i] is the
        // position at step PropoStepStart + i, so tiles that wait keep every timeline aligned with
        // the steps.
        if(  tile != null && PropogationDict.ContainsKey(tile.Id) 
            && PropogationDict[tile.Id].PropoPath.Count > 0)
        {
            HoldPropoPath(tile);
        }
        return false;
    }

    public static bool CheckSlickDrop(int index)
    {
        // Works only when the cell directly below is slick. It follows the slick run to its last
        // cell and checks the three cells below that.
        int testInd = index + Grid.Width;
        if (!Grid.IsSlick(testInd)) return false;
               
        // Advances while cells are slick, then steps back one row, so testInd is the lowest slick
        // cell in the run.
        for (; Grid.IsSlick(testInd); testInd += Grid.Width);
        testInd -= Grid.Width;
        
        if (CascadeGrid.GetBelow(testInd).IsEmpty)
        {
            // The tile first moves onto the last slick. The step counter then advances, so the
            // drop out of the chute is recorded as the next step. For example, a tile in row 2
            // above slicks in rows 3 and 4 reaches row 4 at step s and row 5 at step s+1.
            PropogateTileToLastSlick(index, testInd);
            mPropogationStep ++;
            CascadeGrid.PrintGrid("Step " + mPropogationStep);
            DropDirectlyDown(testInd);
            return true;
        }
        if (CascadeGrid.GetRightBelow(testInd).IsEmpty)
        {
            PropogateTileToLastSlick(index, testInd);
            mPropogationStep ++;
            CascadeGrid.PrintGrid("Step " + mPropogationStep);
            DropRight(testInd);
            return true;
        }
        if (CascadeGrid.GetLeftBelow(testInd).IsEmpty)
        {
            PropogateTileToLastSlick(index, testInd);
            mPropogationStep ++;
            CascadeGrid.PrintGrid("Step " + mPropogationStep);
            DropLeft(testInd);
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Animate a game tile to the last slick in the column
    /// </summary>
    /// <param name="fromIndex">The index the tile is in</param>
    /// <param name="lastSlick">The last slick in the column</param>
    public static void PropogateTileToLastSlick(int fromIndex, int lastSlick)
    {
        ScratchTile tile = CascadeGrid.GetTileAt(fromIndex);
        int toIndex = lastSlick;
        UpdatePropoPath(tile, fromIndex, toIndex, mPropogationStep);
        // MoveGameTileOnly is used because the target is a slick cell. The tile above is then
        // pulled into the cell just left empty.
        CascadeGrid.MoveGameTileOnly(fromIndex, toIndex);
        tile.Check();
        DropTileAboveRecursive(fromIndex);
    }

    /// <summary>
    /// Drop the given tile directly down.
    /// </summary>
    /// <param name="index">The index of the tile to drop</param>
    public static void DropDirectlyDown( int index )
    {
        ScratchTile tile = CascadeGrid.GetTileAt(index);
        int toIndex = index + Globals.Grid.Width;

        // A tile sitting on a slick moves only one row, without skipping further slicks or pulling
        // down the tile above it.
        if (tile.Board == BoardTileType.Slick)
        {
            UpdatePropoPath(tile, index, toIndex, mPropogationStep);
            CascadeGrid.MoveGameTileOnly(index, toIndex);
            tile.Check();
            return;
        }
        
        // A normal drop passes straight through any slick cells below and lands on the first cell
        // that is not slick.
        for(; Grid.IsSlick(toIndex); toIndex += Grid.Width); //Skip Slicks

        CascadeGrid.MoveTile( tile, index, toIndex );
        UpdatePropoPath( tile, index, toIndex, mPropogationStep );
        tile.Check();
        // Pulls the tile above into the cell just left empty. Each pull does the same, so a whole
        // column can shift in one step.
        DropTileAboveRecursive(index);
    }

    public static void DropRight( int index )
    {
        var currentTile = CascadeGrid.GetTileAt(index);
        // The target is one row down and one column right. EvaluateIndex has already checked that
        // it is empty.
        int toIndex = index + Globals.Grid.Width + 1;

        if (currentTile.Board == BoardTileType.Slick)
        {
            UpdatePropoPath(currentTile, index, toIndex, mPropogationStep);
            CascadeGrid.MoveGameTileOnly(index, toIndex);
            currentTile.Check();
            return;
        }
        
        CascadeGrid.MoveTile( currentTile, index, toIndex);
        UpdatePropoPath( currentTile, index, toIndex, mPropogationStep);
        currentTile.Check();
        DropTileAboveRecursive(index);
    }

    public static void DropLeft( int index )
    {
        var currentTile = CascadeGrid.GetTileAt(index);
        // The target is one row down and one column left, mirroring DropRight.
        int toIndex = index + Globals.Grid.Width - 1;

        if (currentTile.Board == BoardTileType.Slick)
        {
            UpdatePropoPath(currentTile, index, toIndex, mPropogationStep);
            CascadeGrid.MoveGameTileOnly(index, toIndex);
            currentTile.Check();
            return;
        }

        CascadeGrid.MoveTile( currentTile, index, toIndex);
        UpdatePropoPath( currentTile, index, toIndex, mPropogationStep);
        currentTile.Check();
        DropTileAboveRecursive(index);
    }

    /// <summary>
    /// Check 1 index above the given index
    ///     if that index is empty drop it
    /// </summary>
    /// <param name="index"></param>
    public static void DropTileAboveRecursive(int index)
    {
        // Fills the cell left empty below from whatever lies above it. A dispenser there spawns a
        // new scratch tile, a slick cell passes the pull further up, and a movable tile drops.
        int aboveInd = index - Globals.Grid.Width;
        Dispenser dispenser = Game.Instance.CurrentLevel.Dispensers.GetDispenserAtIndex(aboveInd);
        // A dispenser directly above feeds a new tile into the empty cell, and the pull up the
        // column stops here.
        if (dispenser != null)
        {
            DropNewPropogateTile(index, dispenser);
            return;
        }

        if ( !CascadeGrid.IsOnBoard(aboveInd)) return;
        // The tile above a slick falls through it. DropDirectlyDown then skips the slick and lands
        // in the original empty cell.
        if (Grid.IsSlick(aboveInd))
        {
            DropTileAboveRecursive(aboveInd);
            return;
        }
        // An occupied or already checked cell above ends the chain for this step.
        if ( CascadeGrid.GetTileAt(aboveInd).IsFree == false ) return; //cascade grid cannot be at top row
        DropDirectlyDown(aboveInd);
    }
    
    public static void UpdatePropoPath( ScratchTile t, int fromIndex, int toIndex, int step)
    {
        // An existing record gets only the new position. A new record stores both the start and
        // the destination and remembers the step it started on.
        if (PropogationDict.ContainsKey(t.Id))
        {
           PropogationDict[t.Id].PropoPath.Add(Globals.Grid.GetDirectionAt(toIndex));
        }
        else
        {
            PropogateData data = new PropogateData( Globals.Grid.GetDirectionAt(fromIndex), 
                                                    Globals.Grid.GetDirectionAt(toIndex) );
            data.PropoStepStart = step;
            PropogationDict.Add( t.Id, data);
        }
    }
    
    public static void HoldPropoPath( ScratchTile t )
    {
        // Assumes the record has at least one entry. EvaluateIndex calls this only when
        // PropoPath.Count > 0.
        Direction pos = PropogationDict[t.Id].PropoPath[ PropogationDict[t.Id].PropoPath.Count - 1];
        PropogationDict[t.Id].PropoPath.Add(pos);
    }
    
    public static void DropNewPropogateTile(int index, Dispenser dispenser)
    {
        // The scratch tile only needs a placeholder type. AnimatePropogate picks the real type for
        // records whose TileType is None.
        GameTileType type = GameTileType.Blue;
        int id = CascadeGrid.GetNextId();
        int col = Globals.Grid.GetColOfIndex(index);
        ScratchTile newTile = new ScratchTile (type, BoardTileType.Normal, id);
        newTile.Check();
        
        CascadeGrid.PlaceTile(newTile, index);

        Direction startPosDir = Globals.Grid.GetDirectionAt(index);
        int stepStart = mPropogationStep + 1 - startPosDir.y; //Use the offboard position to determine the start step

        PropogateData data = new PropogateData(dispenser);
        // The path starts with the cell the tile is fed into, at the current step.
        data.PropoStepStart = mPropogationStep;
        data.PropoPath.Add( Globals.Grid.GetDirectionAt(index) ); //start position
        
        PropogationDict.Add(id, data);
    }

    public static void LockPropogate(List<PropogateData> cascade)
    {
        for (int i = 0; i < cascade.Count; i++)
        {
            // Existing tiles at the records' starting cells are locked before they are moved.
            // Records with no tile at their start cell are skipped.
            GameTile tile = Globals.Grid.GetGameTileAt( cascade[i].StartDirection);
            if (tile == null) continue;
            
            tile.Lock();
        }
    }

    public static void AnimatePropogate()
    {
        OpenDispensers();
    
        List<PropogateData> cascade = new List<PropogateData>( PropogationDict.Values );
        LockPropogate(cascade);
        // The parameterless overload opens dispensers from the last DropList. This one opens the
        // dispensers found in the propagation records.
        OpenDispensers(cascade);
        
        int numSpawns = 0;
        for (int i = 0; i < cascade.Count; i++)
        {
            if (cascade[i].Spawn != null && cascade[i].TileType == GameTileType.None)
            {
                numSpawns ++;
            }
        }
        // One type per spawn record that still has none. The random picks below use each type
        // exactly once.
        List<GameTileType> spawnTypes = SelectNewTileTypes(numSpawns, true);

        // First pass: new tiles are created for spawn records, and existing tiles are lifted from
        // their start cells. All lifting finishes before the placement pass, so no placement lands
        // on a cell whose old occupant is still in the grid.
        for (int i = cascade.Count - 1; i >= 0; i--)
        {
            
            //Create new tiles on spawn locations
            if (cascade[i].Spawn != null)
            {
                if (cascade[i].TileType == GameTileType.None)
                {
                    int rand = Random.Range(0, spawnTypes.Count);
                    cascade[i].TileType = spawnTypes[rand];
                    spawnTypes.RemoveAt(rand);
                }
                
                Vector3 position = Game.Instance.CurrentLevel.Board.Grid.GetPositionOf(cascade[i].StartDirection);
                GameTile tile = Game.Instance.CurrentLevel.Board.CreateTileAbove(cascade[i].TileType, position );
                
                if (tile == null) continue;
                
                if (cascade[i].UsePayloadSettings)
                {
                    if (tile.IsColorTile)
                    {
                        tile.Boost = cascade[i].Spawn.Boost;
                    }
                    tile.Swaps = cascade[i].Spawn.Swaps;
                    tile.SetSprite();
                }
                
                //Assign color letters through drop item manager
                if (tile.IsColorTile &&  tile.Boost == BoostType.None 
                    && Game.Instance.CurrentLevel.DropItemManager.CheckSpawnColorLetter())
                {
                    Game.Instance.CurrentLevel.LetterManager
                                    .AssignLetterToTile(tile, DistributionListType.Fill);
                }

                // The tile is made invisible, and the propagation action brings it into view as it
                // moves along the recorded path.
                tile.Arm();
                tile.SetOpacity(0);
                cascade[i].Tile = tile;
            }
            else
            {
                // Lifting only clears the grid cell. The tile is placed at its final index in the
                // next loop.
                int ind = Globals.Grid.GetIndexAt(cascade[i].StartDirection);
                Globals.Grid.LiftTile(ind);
            }
        }

        ActionGroup action = Game.Instance.TileActions.CreateGroup("PropogateTiles_" + mCascadeId);
        ActionSet set = action.AddActionSetToBack(string.Empty);
        
        for (int i = 0; i < cascade.Count; i++)
        {
            cascade[i].Tile.Lock();
            // Each tile is placed at its final index before its animation starts, so the grid
            // already holds the settled layout during playback.
            Globals.Grid.PlaceTile(cascade[i].Tile, cascade[i].Index);
            
            PropogateAction pAct = new PropogateAction(cascade[i].Tile, cascade[i]);
            set.AddAction(pAct);
        }
        
        // When every propagation action has finished, dispensers close and EndCascade decides what
        // happens next.
        action.SetCallback( () =>{ UnlockAllCascadeTiles(cascade); 
                                   Game.Instance.CurrentLevel.Dispensers.CloseAllDispensers();
                                   EndCascade(); });
        action.Play();
    }

    public static void UnlockAllCascadeTiles(List<PropogateData> cascade)
    {
    }

    /// <summary>
    /// Completes one lite pass. The end callback runs after the first pass only. A queued lite
    /// request takes over; otherwise the drops are recomputed and animated again until none remain,
    /// and then BoardSettled is sent.
    /// </summary>
    public static void EndCascadeLite()
    {
        Game.Instance.CurrentLevel.Dispensers.CloseAllDispensers();

        // Cleared before the callback, so a callback that calls CascadeTiles or CascadeLite starts
        // a cascade instead of queuing one.
        mCascadeInProgress = false;
        mCascadeQueued = false;

        if (mCustomEndAction != null)
        {
            mCustomEndAction();
            mCustomEndAction = null;
        }

        // A queued lite request restarts with its own callback, which is taken from the queued
        // slot and cleared there first.
        if (mCascadeLiteQueued)
        {
            mCascadeLiteQueued = false;
            System.Action queuedEnd = mCustomQueuedEndAction;
            mCustomQueuedEndAction = null;
            CascadeLite(queuedEnd);
            return;
        }
        
        ProcessCascadeData(true);
        if (DropList.Count > 0)
        {
           // Set again because the flag was cleared above and another animation is about to start.
           mCascadeInProgress = true;
           AnimateCascade(true);
        }
        else
        {
            Signal.Send(SigType.BoardSettled);
        }
    }

    /// <summary>
    /// Finishes a full cascade. Queued requests run first; otherwise the board is checked for
    /// matches, then for item sinks, and only when no actions are pending is it reported as
    /// settled.
    /// </summary>
    public static void EndCascade()
    {
        if(Game.Instance.CurrentLevel == null ||
           Game.Instance.CurrentLevel.LevelState == "Stopped")
        {
            Logger.Log("Game Over, Stop Cascades", Logger.Level.Default, LogTag.Cascade);
            return;
        }

        // The callback runs while mCascadeInProgress is still true, so any cascade it requests is
        // queued and picked up just below.
        if (mCustomEndAction != null)
        {
            mCustomEndAction();
            mCustomEndAction = null;
        }
        mCascadeInProgress = false;

        // A queued lite request wins over a queued full one. The full request stays flagged until
        // a later end handler sees it.
        if (mCascadeLiteQueued)
        {
            mCascadeLiteQueued = false;
            System.Action queuedEnd = mCustomQueuedEndAction;
            mCustomQueuedEndAction = null;
            CascadeLite(queuedEnd);
        }
        else if (mCascadeQueued)
        {
            mCascadeQueued = false;
            // The queued callback becomes the current one. CascadeTiles then stores it again as
            // the cascade's end action.
            mCustomEndAction = mCustomQueuedEndAction;
            mCustomQueuedEndAction = null;
            CascadeTiles(mCustomEndAction);
        }
        else
        {
            //Check for matches
            bool matchFound = GridEvaluator.EvaluateGrid();
            
            // A match is processed at once, and whatever that triggers must start the next
            // cascade.
            if (matchFound)
            {
                //Check for Test for Item Sinks
                Game.Instance.CurrentLevel.Board.HandleItemSinks();

                //Process found Matches that do not pop goal items
                Game.Instance.CurrentLevel.Board.ProcessMatches(null);
            }

            else if (!Game.Instance.TileActions.HasPendingActions() )
            {
                //Check for Test for Item Sinks
                if (Game.Instance.CurrentLevel.Board.HandleItemSinks())
                {
                    Logger.Log("Found Item Sinks, Re-Call cascade.", Logger.Level.Debug);
                    // A handled item sink changes the board, so a new full cascade is started
                    // instead of reporting the board as settled.
                    CascadeTiles();
                }
                else
                {
                    Game.Instance.PriorityHandleBoardSettled();
                }
            }
            else
            {
                // Running actions keep the board from counting as settled. Nothing is restarted
                // here, and only a log is written.
                Logger.Log("Cascade Ended but Actions are running.", Logger.Level.Warning, LogTag.Cascade);
                Game.Instance.TileActions.PrintActions();
            }
        }
    }

    /// <summary>
    /// Action after cascading
    /// </summary>
    private static void EndCascadeDrop()
    {
        // Runs when the straight-drop animation completes. Dispensers close before any follow-up,
        // so each follow-up opens the ones it needs.
        Game.Instance.CurrentLevel.Dispensers.CloseAllDispensers();

        if (mCascadeLiteQueued)
        {
            mCascadeInProgress = false;
            mCascadeLiteQueued = false;
            System.Action queuedEnd = mCustomQueuedEndAction;
            mCustomQueuedEndAction = null;
            CascadeLite(queuedEnd);
            return;
        }
        
        // When the level has stopped, EndCascade handles it; EndCascade returns at once in that
        // case.
        if(Game.Instance.CurrentLevel == null ||
           Game.Instance.CurrentLevel.LevelState == "Stopped")
        {
            EndCascade();
            return;
        }

        //Cascade again if we have some weird circumstances; Otherwise, call the standard params
        if (CascadeDropQuickCheck())
        {
            // The flags are cleared, and the same end callback is passed back, so the repeated
            // drop acts as a continuation of this cascade rather than a new one.
            mCascadeInProgress = false;
            mCascadeQueued = false;
            CascadeTiles(mCustomEndAction);
            return;
        }
        
        //Continue propogation overflow
        ProcessPropogationData();
        // Runs after the straight drops have left no reachable empty cell, so tiles can still
        // slide diagonally or through slicks. The simulation starts from the grid as it is after
        // the drops.
        AnimatePropogate();
    }
    
    /// <summary>
    /// Scan every column in the grid for two conditions
    /// One, a consecutive drop from top dispensers to open tiles below them is left after cascade
    /// Two, a dispenser is located above a floating tile that is able to drop
    /// </summary>
    /// <returns></returns>
    private static bool CascadeDropQuickCheck()
    {
        // Walks each column from top to bottom. Off-board cells before the first on-board cell are
        // passed over, and after it the first off-board cell ends the column.
        for (int i = 0; i < Grid.Width; i++)
        {
            int curEmptyCount = 0;
            bool isAllEmpty = true;
            
            for( int j = i; j < Grid.Size; j += Grid.Width)
            {
                bool onBoard = Grid.IsOnBoard(j);
                if (onBoard)
                {
                    isAllEmpty = false;
                    bool locked = Grid.IsLockedOrBlocked(j);
                    // A locked or blocked cell ends the column, because nothing can fall past it.
                    if (locked ) break;
 
                    bool isEmpty = Grid.IsEmptyAt(j);
                    bool slick = Grid.IsSlick(j);
                    
                    // Any empty non-slick cell before the column's first blocker counts, whether
                    // or not something above could fill it.
                    if (isEmpty && !slick)
                    {
                        Logger.Log("FOUND DROP POTENTIAL!!!", Logger.Level.Default, LogTag.Cascade); 
                        return true;
                    }
                }
                else //offboard
                {
                    // Off-board cells are passed over only while no on-board cell has been seen,
                    // which is the gap above the board.
                    if ( !isAllEmpty ) break;
                    curEmptyCount ++;
                }
            }
        }
        return false;
    }

    
    #region Debugging
    
    /// <summary>
    /// Logs each path record as one line per step, numbered from PropoStepStart. A position equal
    /// to the previous one is shown as a hold.
    /// </summary>
    private static void PrintPropogationData()
    {
        StringBuilder sb = new StringBuilder("PROPOGATION DATA:\n");
        foreach(KeyValuePair<int, PropogateData> kvp in PropogationDict)
        {
            PropogateData data = kvp.Value;
            
            if(data.Spawn == null) sb.Append("Propogate " + data.Tile.Type + " Tile at " + data.StartDirection + "\n");
            else sb.Append("Propogate New Tile from Dispenser " + data.Spawn.Index + "\n");
            
            Direction prev = new Direction(-1, -1);
            for ( int i = 0; i < data.PropoPath.Count; i++)
            {
                Direction cur = data.PropoPath[i];
                if (cur.Equals(prev))
                {
                    sb.Append("Step " + (data.PropoStepStart + i) + ": Hold\n");
                }
                else
                {
                    sb.Append("Step " + (data.PropoStepStart + i) + ": Move To " + data.PropoPath[i] + "\n");
                }
                prev = cur;
            }
            sb.Append("Rest at Index: " + data.Index + "\n\n");
        }
        Logger.Log(sb.ToString(), Logger.Level.Warning, LogTag.Cascade);
    }
    
    /// <summary>
    /// Logs every entry in DropList with start, end and fall distance, and the dispenser index for
    /// new tiles.
    /// </summary>
    public static void PrintDropData()
    {
        StringBuilder sb = new StringBuilder("DROP DATA...\n----------------\n");
        for (int i = 0; i < DropList.Count; i++)
        {
            if (DropList[i].Spawn == null)
            {
                sb.Append("Drop From " + DropList[i].Start + " to " + DropList[i].End + 
                          " - Dist = " + DropList[i].FallDist + "\n");
            }
            else
            {
                sb.Append("From Dispenser " + DropList[i].Spawn.Index + ": from " 
                    + DropList[i].Start + " to " + DropList[i].End + " - Dist = " + DropList[i].FallDist + "\n");
            }
        }
        sb.Append("\n-----------------\n");
        Logger.Log(sb.ToString(), Logger.Level.Warning, LogTag.Cascade);
    }
    
    public static void PrintCascade(Dictionary<int, int> list)
    {
        string result = "CASCADE DATA...\n----------------\n";
        for (int i = 0; i < Grid.Size; i++)
        {
            // True for the last cell of each row, which adds a line break after it.
            bool row = (i + 1) % Grid.Width == 0;
            string column = string.Empty;
            if (!Grid.IsOnBoard(i) )
            {
                column = "   ";
            }
            else if (list.ContainsKey(i))
            {
                column = " " + list[i] + " ";
            }
            else if(Grid.IsEmptyAt(i))
            {
                column = " x ";
            }
            else if (Grid.IsPlayable(i))
            {
                column = " . ";
            }
            
            // Locked or blocked cells are drawn as a dash even when the map has a value for them.
            if( Grid.IsLockedOrBlocked(i) ) column = " — ";

            result += column + (row ? "\n" : string.Empty);
        }
        result += "\n-----------------\n";
        
        Logger.Log(result, Logger.Level.Warning);
    }
    
    
    #endregion

    #region Adding Hero Generators
    /// <summary>
    /// Remove a special tile type so that it stops dropping.
    /// </summary>
    /// <param name="i_type"></param>
    public static void RemoveTileTypeFromTileList(GameTileType i_type)
    {
        // Does nothing until the spawn table has been copied, so a call before the first selection
        // has no effect.
        if (mTilesData == null) { return; }
        
        SpawnData foundData = null;
        for (int i = 0; i < mTilesData.Count; i++)
        {
            if (mTilesData[i].Type == i_type)
            {   // don't remove it as we can have multiples of tiles.
                foundData = mTilesData[i];
                break;
            }
        }
        
        if (foundData != null)
        {
            // Only the first matching entry is removed, so other entries of the same type keep
            // dropping.
            mTilesData.Remove(foundData);
        }
    }
    #endregion
}
