/*
 * Finds tile matches on a match-three board, resolves wild tiles into colour contracts, places the
 * boost awards a match earns, and lists possible swaps for hints. EvaluateGrid drives a pass. It
 * clears the per-pass state, settles the wilds around the player's swap with EvaluateWildTiles,
 * then runs Evaluate on every queued dirty index. Each evaluation flood-fills a same-type group
 * and cuts it into column and row runs. Those runs are merged into shapes, and the result is
 * committed to the board as a MatchGroup. Wild-locked tiles and committed indices are shared
 * static state, so later evaluations in the same pass skip them. EvaluateAllPossibleMoves is
 * separate: it fills PossibleMoves by testing each playable tile's four swaps without changing the
 * board.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;

/// <summary>
/// All state is static, so one evaluation pass at a time owns the fields below; the per-pass fields
/// are reset at the top of EvaluateGrid.
/// </summary>
public static class GridEvaluator
{

    #region PROPERTIES & FIELDS


    /// <summary>
    /// Read only in BestWildTileMatch: at value 2, a wild that is not one of the two swapped tiles
    /// may only try the colours of those swapped tiles.
    /// </summary>
    public static int WildMode = 2;

    /// <summary>
    /// Queue of indices waiting for the next EvaluateGrid pass. It persists between passes, and
    /// indices that could not be evaluated are put back at the end of a pass.
    /// </summary>
    public static List<int> Dirty = new List<int>();

    /// <summary>
    /// Resolved through Game.Instance on every access, so it always reflects the current level's
    /// board.
    /// </summary>
    public static Grid GameGrid
    {
        get { return Game.Instance.CurrentLevel.Board.Grid; }
    }

    /// <summary>
    /// Returns the live list itself, so callers see it refilled by each EvaluateAllPossibleMoves
    /// call.
    /// </summary>
    public static List<PotentialMatch> PossibleMoves
    { get { return mPossibleMoves; } }

    /// <summary>
    /// Ids of matches committed during the current pass. FindMatchesInOrthogonalGroup skips any
    /// line match whose Id is already here, so the same run is not committed twice.
    /// </summary>
    private static List<int> MatchIds = new List<int>();

    /// <summary>
    /// Indices already committed to a match group this pass; EvaluateGrid does not start a new
    /// evaluation from any of them.
    /// </summary>
    private static HashSet<int> MatchedIndices = new HashSet<int>();

    /// <summary>
    /// The two tiles of the player's swap, or -1 and -2 when none is set. These negative sentinels
    /// are distinct from each other and never equal a grid index.
    /// </summary>
    private static int PlayerInitiatedIndex1;

    private static int PlayerInitiatedIndex2;

    /// <summary>
    /// Filled only by EvaluateForLineMatches for CountPossibleMatches. It is keyed by MatchType, so
    /// it holds at most one vertical and one horizontal entry.
    /// </summary>
    private static Dictionary<MatchType, Match> MatchesAtIndex = new Dictionary<MatchType, Match>();

    private static List<PotentialMatch> mPossibleMoves = new List<PotentialMatch>();

    /// <summary>
    /// Every Match built by FindMatchesInOrthogonalGroup during a pass, whether trial or committed.
    /// </summary>
    private static List<Match> Matches = new List<Match>();

    #region Wild Contracts
    /// <summary>
    /// Incremented once per EvaluateGrid call.
    /// </summary>
    public static int TotalEvaluates = 0;
    /// <summary>
    /// One flag per grid index, reallocated by each EvaluateWildTiles call. It is true for tiles
    /// taken by a committed wild match group, and those tiles are then left out of flood fills and
    /// dirty evaluation.
    /// </summary>
    private static bool[] WildLocked;

    public static bool IsWildLocked(int index)
    {
        // Before the first pass, and for any out-of-range index such as an off-board neighbour, a
        // tile counts as not locked.
        if (WildLocked == null || index < 0 || index >= WildLocked.Length)
        {
            return false;
        }

        return WildLocked[index];
    }

    /// <summary>
    /// Work queue of wild indices still to be resolved. DissolveColorContract can push indices back
    /// onto it while EvaluateWildTiles is draining it.
    /// </summary>
    private static List<int> Wilds = new List<int>();
    #endregion
    #endregion
    #region GRID EVALUATION FOR MATCHES
    /// <summary>
    /// Returns true when the wild step or any dirty index produced at least one match. Omitting
    /// both arguments leaves the stored player indices unchanged rather than resetting them.
    /// </summary>
    public static bool EvaluateGrid(int playerIndex1 = -1, int playerIndex2 = -2)
    {
        // These three collections describe only the current pass, so they are emptied before any
        // matching starts.
        Matches.Clear();
        MatchedIndices.Clear();
        MatchIds.Clear();
        TotalEvaluates++;
        int matchCount = 0;
        // Stores both indices if either is valid, so a single valid index is paired with whatever
        // was passed for the other.
        if (playerIndex1 >= 0 || playerIndex2 >= 0)
        {
            PlayerInitiatedIndex1 = playerIndex1;
            PlayerInitiatedIndex2 = playerIndex2;
        }

        // Collects dirty indices that cannot be evaluated now, so they can be restored to Dirty
        // after the loop.
        List<int> pool = new List<int>();
        // Wilds run first because they fill WildLocked. The loop below reads that array directly,
        // and the flood fill skips locked tiles, so ordinary matches never take tiles already
        // claimed by a wild match.
        matchCount += EvaluateWildTiles();
        // Each iteration removes Dirty[0]: either Evaluate removes it, or the else branch does. A
        // single evaluation can also remove other indices from Dirty through the flood fill and
        // commit.
        while (Dirty.Count > 0)
        {
            // Skipped indices are locked, wild-locked, or already part of a committed group from
            // earlier in this pass.
            if (GameGrid.IsUnlocked(Dirty[0], true) && !WildLocked[Dirty[0]] && !MatchedIndices.Contains(Dirty[0]))
            {
                matchCount += Evaluate(Dirty[0], false);
            }
            else
            {
                pool.Add(Dirty[0]);
                Dirty.RemoveAt(0);
            }
        }
        // Skipped indices go back into Dirty so the next pass tries them again.
        Dirty.AddRange(pool);
        // Resets the swap indices so the next pass is not treated as player-initiated unless new
        // indices are passed.
        ClearPlayerIndices();
        Signal.Send(SigType.EvaluationComplete);
        Debug.Log("Evaluation found " + matchCount + " matches.");
        return matchCount > 0;
    }

    /// <summary>
    /// Clears the player indices.
    /// </summary>
    public static void ClearPlayerIndices()
    {
        PlayerInitiatedIndex1 = -1;
        PlayerInitiatedIndex2 = -2;
    }


    /// <summary>
    /// Returns the number of line and shape matches found in the group around index. With
    /// clearMatchIds true (the default) the matches are only computed and not committed;
    /// EvaluateGrid passes false so they are committed to the board.
    /// </summary>
    public static int Evaluate(int index, bool clearMatchIds = true)
    {
        // Removing the index first is what lets the EvaluateGrid loop advance.
        Dirty.Remove(index);
        GameTileType type = GameGrid.GetTypeForGridEvaluator(index);

        if (type == GameTileType.Wild)
        {
            // Evaluate Wild Moves elsewhere
            return 0;
        }

        // Flood fill without wilds: only tiles of exactly this type join the group.
        List<int> orthogonalGroup = new List<int>();
        List<int> availableTiles = new List<int> { index };
        FindOrthogonallyConnectedIndices(index, orthogonalGroup, availableTiles, type, 0, false);
        if (orthogonalGroup.Count < 3)
        {
            // A match requires a minimum of 3 similar contiguous tiles
            return 0;
        }

        // Besides building the group, this call also trims orthogonalGroup down to the tiles that
        // lie in some match.
        MatchGroup matchGroup = FindMatchesInOrthogonalGroup(orthogonalGroup, clearMatchIds, type);
        return matchGroup.Matches.Count;
    }


    /// <summary>
    /// Resposible for clearing any tile lockes, Finding possible matches and arranging color contracts.
    /// </summary>
    /// <returns>The wild tiles.</returns>
    private static int EvaluateWildTiles()
    {
        // A fresh array per pass, so locks from the previous pass never carry over.
        WildLocked = new bool[GameGrid.Size];
        Wilds.Clear();
        // Holds the tiles connected to either swapped tile, with wilds counted as that tile's
        // colour, so only wilds touching the moved colours are re-examined here.
        List<int> pool = GetPlayerInitiatedGroup();
        for (int i = 0; i < pool.Count; i++)
        {
            GameTileType type = GameGrid.GetTypeForGridEvaluator(pool[i]);
            if (type == GameTileType.Wild && GameGrid.IsUnlocked(pool[i], true))
            {
                // Remove color contracts from low value spots
                WildCardTile w = (WildCardTile)GameGrid.GetGameTileAt(pool[i]);
                // Clearing the contract lets this wild be reassigned from scratch in this pass.
                w.CurrentContract = null;
                Wilds.Add(pool[i]);
            }
        }
        // A swapped tile that is itself wild is queued even when it is not reached through the
        // flood fill above.
        GameTileType wcType1 = GameGrid.GetTypeForGridEvaluator(PlayerInitiatedIndex1);
        if (wcType1 == GameTileType.Wild && !Wilds.Contains(PlayerInitiatedIndex1))
        {
            Wilds.Add(PlayerInitiatedIndex1);
        }

        GameTileType wcType2 = GameGrid.GetTypeForGridEvaluator(PlayerInitiatedIndex2);
        if (wcType2 == GameTileType.Wild && !Wilds.Contains(PlayerInitiatedIndex2))
        {
            Wilds.Add(PlayerInitiatedIndex2);
        }

        List<MatchGroup> results = new List<MatchGroup>();
        // Drains the queue one wild at a time. BestWildTileMatch can re-queue wilds whose contract
        // it dissolves, so the loop runs until every affected wild has been settled.
        while (Wilds.Count > 0)
        {
            int i = Wilds[0];
            Wilds.RemoveAt(0);
            MatchGroup mg = BestWildTileMatch(i);
            if (mg != null)
            {
                results.Add(mg);
            }
        }
        if (results.Count == 0)
        {
            return 0;
        }

        // Only groups that still hold a contract are locked and committed. The count returned
        // below still includes any groups skipped here.
        for (int i = 0; i < results.Count; i++)
        {
            if (results[i].CurrentContract == null)
            {
                continue;
            }
            results[i].Print("-----   FINAL MATCH FOUND   -----");
            for (int j = 0; j < results[i].Indices.Count; j++)
            {
                // Locking these tiles removes them from the dirty-tile evaluation and from later
                // flood fills in this pass.
                WildLocked[results[i].Indices[j]] = true;
            }
            Game.Instance.CurrentLevel.Board.AddMatchGroup(results[i]);
            Signal.Send(SigType.MatchGroup, results[i]);
        }
        Logger.Log("Wild Matches Found: " + results.Count, 1, LogTag.Default);
        return results.Count;
    }


    /// <summary>
    /// True when any tile of the group is one of the two swapped tiles.
    /// </summary>
    private static bool MatchGroupContainsPlayerMove(MatchGroup mg)
    {
        for (int i = 0; i < mg.Indices.Count; i++)
        {
            if (mg.Indices[i] == PlayerInitiatedIndex1 || mg.Indices[i] == PlayerInitiatedIndex2)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Flood-fills from each swapped tile into a single shared result list, so the result is the
    /// union of both groups. Wilds are counted as the swapped tile's colour.
    /// </summary>
    private static List<int> GetPlayerInitiatedGroup()
    {
        List<int> result = new List<int>();
        List<int> availableTiles = new List<int>();

        GameTileType type1 = GameGrid.GetTypeForGridEvaluator(PlayerInitiatedIndex1);
        availableTiles.Add(PlayerInitiatedIndex1);
        FindOrthogonallyConnectedIndices(PlayerInitiatedIndex1, result, availableTiles, type1, 0, true);
        availableTiles.Clear();

        GameTileType type2 = GameGrid.GetTypeForGridEvaluator(PlayerInitiatedIndex2);
        availableTiles.Add(PlayerInitiatedIndex2);
        FindOrthogonallyConnectedIndices(PlayerInitiatedIndex2, result, availableTiles, type2, 0, true);
        return result;
    }

    /// <summary>
    /// Tries each colour tile type as the colour for the wild at index. It keeps only candidate
    /// groups that still contain the wild, need at least one wild, and include a player swap tile.
    /// The most valuable candidate is contracted and returned, or null is returned when there is
    /// none.
    /// </summary>
    private static MatchGroup BestWildTileMatch(int index)
    {
        Logger.Log("Checking Wild Tile at index: " + index, 1, LogTag.Grid);
        List<MatchGroup> possibleMatches = new List<MatchGroup>();
        for (int i = 0; i < Game.Instance.Tiles.ColorTiles.Count; i++)
        {
            GameTileType type = Game.Instance.Tiles.ColorTiles[i].Type;
            // With WildMode 2, a wild that was not swapped tries only the colours of the two
            // swapped tiles. For example, if red was swapped next to a wild chain, that chain is
            // tested as red only.
            if (WildMode == 2 && index != PlayerInitiatedIndex1 && index != PlayerInitiatedIndex2
                && type != GameGrid.GetTypeForGridEvaluator(PlayerInitiatedIndex1)
                && type != GameGrid.GetTypeForGridEvaluator(PlayerInitiatedIndex2))
            {
                continue;
            }
            List<int> orthogonalGroup = new List<int>();
            List<int> availableTiles = new List<int>();

            GameTile tile = GameGrid.GetGameTileAt(index);
            // availableTiles starts empty here; the start index is added to orthogonalGroup
            // directly by the callee.
            FindOrthogonallyConnectedIndices(index, orthogonalGroup, availableTiles, type, 0, true);
            if (orthogonalGroup.Count < 3)
            {
                tile.Type = GameTileType.Wild;
            }
            else
            {
                // Trial mode (true): nothing is committed, and orthogonalGroup is trimmed to the
                // tiles that lie in some match.
                MatchGroup mg = FindMatchesInOrthogonalGroup(orthogonalGroup, true, type);
                // After trimming, a group that no longer contains this wild forms no match that
                // uses it, so the colour is skipped.
                if (!orthogonalGroup.Contains(index))
                {
                    continue;
                }

                // Every rejected proposal removes at least one wild holding an equal or better
                // contract from orthogonalGroup, and the group is then re-matched. The group
                // therefore shrinks until it is accepted, runs out of matches, or no longer needs
                // a wild.
                while (mg.Matches.Count > 0 && mg.WildDependents > 0 && !ProposeColorContract(index, mg, orthogonalGroup))
                {
                    mg = FindMatchesInOrthogonalGroup(orthogonalGroup, true, type);
                }
                if (mg.Matches.Count > 0 && mg.WildDependents > 0 && MatchGroupContainsPlayerMove(mg))
                {
                    Logger.Log("Wild tile can make a " + type.ToString() + " match with " + orthogonalGroup.Count + " tiles.", 1, LogTag.Grid);
                    possibleMatches.Add(mg);
                }
            }

        }
        if (possibleMatches.Count == 0)
        {
            Logger.Log("No Matches can be made using WildTile at: " + index, 2, LogTag.Default);
            return null;
        }
        else if (possibleMatches.Count == 1)
        {
            FormColorContract(index, possibleMatches[0]);
            possibleMatches[0].Print("ONLY POSSIBLE MATCH FOR INDEX " + index + " :");
            return possibleMatches[0];
        }
        // Picks the highest Value; on a tie the earlier colour in ColorTiles keeps the spot,
        // because the comparison is strict.
        int highestValue = 0;
        for (int i = 1; i < possibleMatches.Count; i++)
        {
            if (possibleMatches[i].Value > possibleMatches[highestValue].Value)
            {
                highestValue = i;
            }
        }
        FormColorContract(index, possibleMatches[highestValue]);

        possibleMatches[highestValue].Print("BEST MATCH FOR INDEX " + index + " :");
        return possibleMatches[highestValue];
    }

    /// <summary>
    /// Binds every wild in the group to a new contract authored by the wild at author. Any contract
    /// a wild previously held is dissolved first. ProposeColorContract has already ensured each of
    /// those contracts was worth less than this group.
    /// </summary>
    private static void FormColorContract(int author, MatchGroup mg)
    {
        ColorContract cc = new ColorContract(author, mg.Type, mg.Value, mg);
        mg.CurrentContract = cc;
        for (int i = 0; i < mg.Indices.Count; i++)
        {
            GameTileType type = GameGrid.GetTypeForGridEvaluator(mg.Indices[i]);
            if (type != GameTileType.Wild)
            {
                continue;
            }
            WildCardTile wct = (WildCardTile)GameGrid.GetGameTileAt(mg.Indices[i]);
            if (wct.CurrentContract != null)
            {
                // Dissolving re-queues the old contract's other wilds, so they look for a new
                // match later in the same EvaluateWildTiles loop.
                DissolveColorContract(wct.CurrentContract, author);
            }
            cc.Signees.Add(wct);
            wct.CurrentContract = cc;
        }
    }

    /// <summary>
    /// Every signee except the wild now taking a new contract goes back onto the Wilds queue, and
    /// then the contract is released.
    /// </summary>
    private static void DissolveColorContract(ColorContract cc, int newAuthor)
    {
        for (int i = 0; i < cc.Signees.Count; i++)
        {
            if (cc.Signees[i].Index != newAuthor)
            {
                Wilds.Add(cc.Signees[i].Index);
            }
        }
        cc.ReleaseContract();
    }

    /// <summary>
    /// Returns true when no wild in the group already holds a contract of equal or greater value.
    /// Otherwise it removes those wilds from orthogonalGroup and returns false. For example, a wild
    /// holding a contract of value 30 rejects a new group of value 30, so the existing contract
    /// wins ties.
    /// </summary>
    private static bool ProposeColorContract(int sourceIndex, MatchGroup mg, List<int> orthogonalGroup)
    {
        List<int> badIndices = new List<int>();
        for (int i = 0; i < mg.Indices.Count; i++)
        {
            GameTileType type = GameGrid.GetTypeForGridEvaluator(mg.Indices[i]);
            if (type != GameTileType.Wild)
            {
                continue;
            }
            WildCardTile wct = (WildCardTile)GameGrid.GetGameTileAt(mg.Indices[i]);
            if (wct == null)
            {
                Logger.Log("Wild Tile at " + mg.Indices[i] + " is null", 2, LogTag.Grid);
                continue;
            }
            if (wct.CurrentContract != null && wct.CurrentContract.Value >= mg.Value)
            {
                Logger.Log("Wild Tile at " + wct.Index + " already has a better contract.", 1, LogTag.Grid);
                badIndices.Add(mg.Indices[i]);
                continue;
            }
        }
        if (badIndices.Count == 0)
        {
            return true;
        }
        for (int i = 0; i < badIndices.Count; i++)
        {
            orthogonalGroup.Remove(badIndices[i]);
        }
        return false;
    }

    /// <summary>
    /// Recursively Finds a group of tiles of the same type that are orthogonally contigious, forming a chain. Does not include diagonal tiles.
    /// THIS METHOD DOES NOT FIND THE EXACT MATCHES.
    /// </summary>
    /// <returns>The orthogonally connected indices.</returns>
    /// <param name="index">Index.</param>
    /// <param name="checkedList">Checked list.</param>
    /// <param name="toCheck">Adjacents To Check.</param>
    /// <param name="type">Type.</param>
    /// <param name="count">Count.</param>
    public static void FindOrthogonallyConnectedIndices(int index, List<int> checkedList, List<int> toCheck, GameTileType type, int count, bool includeWild)
    {
        // toCheck works as the frontier queue and checkedList as the visited group. Each recursive
        // call takes the frontier's head, so the whole call is a breadth-first flood fill written
        // as recursion.
        toCheck.Remove(index);
        if (!checkedList.Contains(index))
        {
            // The start tile joins the group without a type check; only neighbours are compared
            // with type.
            checkedList.Add(index);
        }
        // A None type still records the index but does not grow the group.
        if (type == GameTileType.None)
        {
            return;
        }
        List<int> adjacents = new List<int>();
        adjacents.Add(GameGrid.GetIndexRelativeTo(index, new Direction(0, -1)));
        adjacents.Add(GameGrid.GetIndexRelativeTo(index, new Direction(-1, 0)));
        adjacents.Add(GameGrid.GetIndexRelativeTo(index, new Direction(1, 0)));
        adjacents.Add(GameGrid.GetIndexRelativeTo(index, new Direction(0, 1)));
        for (int i = 0; i < adjacents.Count; i++)
        {
            // Wild-locked neighbours are skipped before their type is read, so tiles of a
            // committed wild group never join a new group.
            if (IsWildLocked(adjacents[i])) continue;

            GameTileType testType = GameGrid.GetTypeForGridEvaluator(adjacents[i]);
            // With includeWild, a wild neighbour counts as the target colour, so a chain can pass
            // through wilds.
            if (testType == GameTileType.Wild && includeWild)
            {
                testType = type;
            }
            if (adjacents[i] >= 0 && testType == type && !checkedList.Contains(adjacents[i]) && !toCheck.Contains(adjacents[i]))
            {
                toCheck.Add(adjacents[i]);
            }
        }
        // Each call handles one frontier tile and adds one level of recursion. The cap of 80 stops
        // the fill after about 81 tiles: it logs, and any remaining frontier tiles are left out of
        // the group.
        if (toCheck.Count > 0 && count < 80)
        {
            count++;
            FindOrthogonallyConnectedIndices(toCheck[0], checkedList, toCheck, type, count, includeWild);
        }
        else if (count >= 80)
        {
            Logger.Log("FindOrthogonallyConnectedIndices Stuck in Loop", 3, LogTag.Default);
        }
    }

    /// <summary>
    /// Examines the orthogonal group by columns and rows to find matches.
    /// </summary>
    /// <returns>The matches from orthogonal group.</returns>
    /// <param name="orthGroup">Orth group.</param>
    /// <param name="clearMatchIds">If set to <c>true</c> clear match identifiers.</param>
    /// <param name="tileType">Tile type.</param>
    public static MatchGroup FindMatchesInOrthogonalGroup(List<int> orthGroup, bool clearMatchIds, GameTileType tileType)
    {
        // Only logs; it has no effect on the result.
        if (tileType == GameTileType.Green && orthGroup.Count > 3) {
            Logger.Log("Looking for green match");
        }
        int width = GameGrid.Width;
        int height = GameGrid.Height;
        List<int> lineGroup = new List<int>();
        List<Match> lineMatches = new List<Match>();

        // Evaluate Columns
        for (int i = 0; i < width; i++)
        {
            // Grid indices are row-major, so a column is visited by stepping by width. With width
            // 8, column 2 visits 2, 10, 18 and so on. A tile outside the group ends the current
            // run, and that run is turned into a match if it is long enough.
            for (int j = i; j < (width * height); j += width)
            {
                if (orthGroup.Contains(j))
                {
                    lineGroup.Add(j);
                }
                else
                {
                    Match m = GetMatchFromLineGroup(lineGroup, true, tileType);
                    if (m != null && !MatchIds.Contains(m.Id))
                    {
                        lineMatches.Add(m);
                    }
                    lineGroup.Clear();
                }
            }
            // Flushes a run that reaches the bottom of the column, since no gap followed it to
            // trigger the check inside the loop.
            Match m2 = GetMatchFromLineGroup(lineGroup, true, tileType);
            if (m2 != null && !MatchIds.Contains(m2.Id))
            {
                lineMatches.Add(m2);
            }
            lineGroup.Clear();
        }

        // Evaluate Rows
        for (int j = 0; j < height; j++)
        {
            // Rows are contiguous index ranges, from j*width up to but not including (j+1)*width.
            for (int i = j * width; i < (j + 1) * width; i++)
            {
                if (orthGroup.Contains(i))
                {
                    lineGroup.Add(i);
                }
                else
                {
                    Match m = GetMatchFromLineGroup(lineGroup, false, tileType);
                    if (m != null && !MatchIds.Contains(m.Id))
                    {
                        lineMatches.Add(m);
                    }
                    lineGroup.Clear();
                }
            }
            // Flushes a run that reaches the end of the row.
            Match m2 = GetMatchFromLineGroup(lineGroup, false, tileType);
            if (m2 != null && !MatchIds.Contains(m2.Id))
            {
                lineMatches.Add(m2);
            }
            lineGroup.Clear();
        }

        if (lineMatches.Count == 0)
        {
            return new MatchGroup();
        }

        // Shape matches are appended before filtering, and the group is trimmed to tiles that
        // appear in some match, so tiles joined only diagonally or in runs shorter than three drop
        // out.
        CombineLineMatches(lineMatches, orthGroup);
        FilterOrthogonalGroup(lineMatches, orthGroup);

        MatchGroup mg = new MatchGroup();
        mg.Type = tileType;
        for (int i = 0; i < lineMatches.Count; i++)
        {
            if (lineMatches[i].PlayerMatch && !mg.PlayerMatch)
            {
                mg.PlayerMatch = true;
            }
            Matches.Add(lineMatches[i]);
            mg.Matches.Add(lineMatches[i]);
            // Each bonus index of each match becomes one award. ThrottleBoostAwards then cuts that
            // list down to what the group size allows.
            for (int j = 0; j < lineMatches[i].BonusIndices.Count; j++)
            {
                mg.Awards.Add(new MatchAward(lineMatches[i].Type, lineMatches[i].BonusIndices[j], tileType));
            }
        }
        mg.Indices.AddRange(orthGroup);
        ThrottleBoostAwards(mg);
        // The false value means commit: the indices and match ids are recorded so later
        // evaluations in this pass skip them, and the group is handed to the board and broadcast.
        if (!clearMatchIds)
        {
            for (int j = 0; j < mg.Indices.Count; j++)
            {
                MatchedIndices.Add(mg.Indices[j]);
            }
            for (int j = 0; j < mg.Matches.Count; j++)
            {
                MatchIds.Add(mg.Matches[j].Id);
            }
            Game.Instance.CurrentLevel.Board.AddMatchGroup(mg);
            Signal.Send(SigType.MatchGroup, mg);
        }
        return mg;
    }

    /// <summary>
    /// Throttles the boost awards based on the number of tiles found a given match group.
    /// </summary>
    /// <param name="matchGroup">Match group.</param>
    private static void ThrottleBoostAwards(MatchGroup matchGroup)
    {
        // Allowed awards: 1 below 7 tiles, 2 from 7 to 11 tiles, and 3 from 12 tiles up. For
        // example, a 9-tile group keeps at most 2 awards.
        int tilesFoundInMatchGroup = matchGroup.Indices.Count;
        int allowableBoostAwards = 1;

        if (tilesFoundInMatchGroup >= 12)
        {
            allowableBoostAwards = 3;
        }
        else if (tilesFoundInMatchGroup >= 7)
        {
            allowableBoostAwards = 2;
        }
        // With fewer awards than allowed, all of them are kept and only their positions are
        // checked.
        if (matchGroup.Awards.Count < allowableBoostAwards)
        {
            VerifyBoostAwardPositions(matchGroup);
            return;
        }
        List<int> indices = new List<int>();
        List<BoostType> typesFound = new List<BoostType>();

        // Each round picks one unpicked award. It prefers the most valuable award whose boost type
        // has not been picked yet, and falls back to the most valuable remaining award. For
        // example, with awards worth 5 and 5 of one boost type and 4 of another, two rounds pick
        // the first 5 and then the 4.
        for (int i = 0; i < allowableBoostAwards; i++)
        {
            int uniqueHIndex = -1;
            float uniqueHValue = 0.0f;
            BoostType uniqueHType = new BoostType();

            int highIndex = -1;
            float highValue = 0.0f;
            for (int j = 0; j < matchGroup.Awards.Count; j++)
            {
                if (indices.Contains(j))
                {
                    continue;
                }

                BoostType type = Match.MatchAwards[matchGroup.Awards[j].MatchType];
                float val = Match.MatchValues[matchGroup.Awards[j].MatchType];
                if (val > uniqueHValue && !typesFound.Contains(type))
                {
                    uniqueHIndex = j;
                    uniqueHValue = Match.MatchValues[matchGroup.Awards[j].MatchType];
                    uniqueHType = Match.MatchAwards[matchGroup.Awards[j].MatchType];
                    // An award recorded as the best unique candidate is not also compared for the
                    // fallback, so the fallback only ranks awards whose boost type is taken or
                    // whose value is lower.
                    continue;
                }
                if (val > highValue)
                {
                    highIndex = j;
                    highValue = Match.MatchValues[matchGroup.Awards[j].MatchType];
                }
            }
            if (uniqueHIndex != -1)
            {
                indices.Add(uniqueHIndex);
                typesFound.Add(uniqueHType);
            }
            else
            {
                indices.Add(highIndex);
            }
        }
        List<MatchAward> remainingBoostAwards = new List<MatchAward>();
        for (int i = 0; i < indices.Count; i++)
        {
            remainingBoostAwards.Add(matchGroup.Awards[indices[i]]);
        }
        // The kept awards replace the full list in the order they were picked.
        matchGroup.Awards.Clear();
        matchGroup.Awards.AddRange(remainingBoostAwards);
        VerifyBoostAwardPositions(matchGroup);
    }

    /// <summary>
    /// Validates proposed Boost Award 
    /// </summary>
    /// <param name="mg">Mg.</param>
    private static void VerifyBoostAwardPositions(MatchGroup mg)
    {
        // For each award, gathers every other award on the same index. When there is any overlap,
        // the award itself is added to that set and the set is resolved.
        for (int i = 0; i < mg.Awards.Count; i++)
        {
            List<int> overlapIndecies = new List<int>();
            for (int j = 0; j < mg.Awards.Count; j++)
            {
                if (i != j && mg.Awards[j].Index == mg.Awards[i].Index)
                {
                    overlapIndecies.Add(j);
                }
            }
            if (overlapIndecies.Count >= 1)
            {
                overlapIndecies.Add(i);
                ResolveAwardConflict(mg, overlapIndecies);
            }
        }
    }

    /// <summary>
    /// Resolves award placement conflict for the given match group.
    /// </summary>
    /// <param name="mg">Mg.</param>
    /// <param name="overlaps">Overlaps.</param>
    private static void ResolveAwardConflict(MatchGroup mg, List<int> overlaps)
    {
        // Repeatedly moves one award away until a single one remains on the contested index. Line
        // awards are moved before shape awards, and within the same kind the lower-valued award
        // moves first. For example, a ShapeL award and a VFour award sharing a tile leave the
        // ShapeL in place.
        while (overlaps.Count > 1)
        {

            int low = 0;
            for (int i = 1; i < overlaps.Count; i++)
            {
                bool isOnLowLine = IsLineAward(mg.Awards[overlaps[low]].MatchType);
                bool isOnTestLine = IsLineAward(mg.Awards[overlaps[i]].MatchType);
                if (isOnTestLine && !isOnLowLine)
                {
                    low = i;
                    continue;
                }
                if (isOnTestLine == isOnLowLine)
                {
                    float lowValue = Match.MatchValues[mg.Awards[overlaps[low]].MatchType];
                    float testValue = Match.MatchValues[mg.Awards[overlaps[i]].MatchType];
                    if (testValue < lowValue)
                    {
                        low = i;
                        continue;
                    }
                }
            }
            MoveBoostAward(mg, overlaps[low]);
            overlaps.RemoveAt(low);
        }
    }

    /// <summary>
    /// Tries to move the award two tiles away, up to four times, to a tile that belongs to the
    /// group and holds no award yet. The first direction depends on the award: up for vertical
    /// lines, right for horizontal lines, down for shapes. Each failed try alternates between the
    /// opposite direction and a right turn. If all four tries fail, the index becomes -1.
    /// </summary>
    private static void MoveBoostAward(MatchGroup mg, int award)
    {
        Logger.Log("Moving Award at " + mg.Awards[award].Index, 0, LogTag.Default);
        MatchType mt = mg.Awards[award].MatchType;
        Direction firstDirection = new Direction();
        if (IsLineAward(mt))
        {
            if (IsVertical(mt))
            {
                firstDirection = Direction.up;
            }
            else
            {
                firstDirection = Direction.right;
            }
        }
        else
        {
            firstDirection = Direction.down;
        }
        int angle = 0;
        bool found = false;
        Direction dir = firstDirection;
        while (!found && angle < 4)
        {
            Direction move = dir.Multiply(2);
            int target = Globals.Grid.GetIndexRelativeTo(mg.Awards[award].Index, move);
            if (mg.ContainsIndex(target) && !mg.ContainsAwardAtIndex(target))
            {
                mg.Awards[award].Index = target;
                return;
            }
            if (angle % 2 == 0)
            {
                dir = dir.Opposite;
            }
            else
            {
                dir = dir.RightOf;
            }
            angle++;
        }
        mg.Awards[award].Index = -1;
    }

    /// <summary>
    /// Determines whether this instance is line award the specified mt.
    /// </summary>
    /// <returns><c>true</c> if this instance is line award the specified mt; otherwise, <c>false</c>.</returns>
    /// <param name="mt">Mt.</param>
    private static bool IsLineAward(MatchType mt)
    {
        // Only these four shape types report false. Every other type, including FiveL, counts as a
        // line award.
        switch (mt)
        {
            case MatchType.ShapeL:
                return false;

            case MatchType.VertT:
                return false;

            case MatchType.HorzT:
                return false;
            case MatchType.FiveT:
                return false;

            default:
                return true;
        }
    }

    /// <summary>
    /// Determines whether the specified mt is vertical.
    /// </summary>
    /// <returns><c>true</c> if the specified mt is vertical; otherwise, <c>false</c>.</returns>
    /// <param name="mt">Mt.</param>
    private static bool IsVertical(MatchType mt)
    {
        // Only the horizontal types from four to nine report false. HThree is not listed, but a
        // three-tile line gets no bonus indices from GetMatchFromLineGroup and so never produces
        // an award.
        switch (mt)
        {
            case MatchType.HEight:
                return false;
            case MatchType.HNine:
                return false;
            case MatchType.HSeven:
                return false;
            case MatchType.HSix:
                return false;
            case MatchType.HFive:
                return false;
            case MatchType.HFour:
                return false;
            default:
                return true;
        }
    }

    /// <summary>
    /// Filters the indices of the found matches and removes them from the orthogonal group.
    /// </summary>
    /// <param name="matches">Matches.</param>
    /// <param name="og">Og.</param>
    private static void FilterOrthogonalGroup(List<Match> matches, List<int> og)
    {
        // Collects the positions of tiles that are in no match, then removes them from the highest
        // position down, so the positions still to be removed stay valid.
        List<int> remove = new List<int>();
        for (int i = 0; i < og.Count; i++)
        {
            bool add = false;
            for (int j = 0; j < matches.Count; j++)
            {
                if (matches[j].Indices.Contains(og[i]))
                {
                    add = true;
                }
            }
            if (!add)
            {
                remove.Add(i);
            }
        }
        for (int i = remove.Count - 1; i >= 0; i--)
        {
            og.RemoveAt(remove[i]);
        }
    }

    /// <summary>
    /// Combines the line matches found when evaluating orthogonal groups. Also deals with shape matching.
    /// </summary>
    public static void CombineLineMatches(List<Match> matches, List<int> og)
    {
        // Works on a snapshot, so the shape matches appended to matches below are not tested as
        // lines again. A tile lies in at most one column run and one row run, so a tile gets at
        // most two entries here.
        List<Match> matchesPool = new List<Match>();
        matchesPool.AddRange(matches);
        List<Match> possibleShapes = new List<Match>();
        // The shape type comes from the first tile of the group, so it matches the colour the
        // group was built from when that tile is not wild.
        GameTileType tileType = GameGrid.GetTypeForGridEvaluator(og[0]);
        for (int i = 0; i < og.Count; i++)
        {
            possibleShapes.Clear();
            int verticalIndex = -1;
            for (int j = 0; j < matchesPool.Count; j++)
            {
                if (matchesPool[j].Indices.Contains(og[i]))
                {
                    if (!matchesPool[j].Vertical)
                    {
                        // Records the position of the non-vertical run, which is used below to
                        // decide between a HorzT and a VertT.
                        verticalIndex = possibleShapes.Count;
                    }
                    possibleShapes.Add(matchesPool[j]);
                }
            }
            if (possibleShapes.Count < 2)
            {
                continue;
                // No Possible Shapes
            }
            if (possibleShapes[0].Indices.Count == 3 && possibleShapes[1].Indices.Count == 3
                && !IsIndexOnEdge(possibleShapes[0], og[i]) && !IsIndexOnEdge(possibleShapes[1], og[i]))
            {
                continue;
                // This is a 5 tile match
            }
            List<int> extraTiles = new List<int>();
            // Both runs end at the shared tile, which makes an L. If only the horizontal run ends
            // there, the vertical run passes through it and the shape is a HorzT. Otherwise the
            // shape is a VertT.
            if (IsIndexOnEdge(possibleShapes[0], og[i]) && IsIndexOnEdge(possibleShapes[1], og[i]))
            {
                // The shape match receives an empty extras list and the shared tile as its index
                // argument.
                Match nm = new Match(extraTiles, og[i], MatchType.ShapeL, tileType);
                matches.Add(nm);
            }
            else if (IsIndexOnEdge(possibleShapes[verticalIndex], og[i]))
            {
                Match nm = new Match(extraTiles, og[i], MatchType.HorzT, tileType);
                matches.Add(nm);
            }
            else
            {
                Match nm = new Match(extraTiles, og[i], MatchType.VertT, tileType);
                matches.Add(nm);
            }
        }
    }

    /// <summary>
    /// Gets the match from a given line in the grid. The line is extended to max length for bonus awards.
    /// </summary>
    /// <returns>The match from line group.</returns>
    /// <param name="lineGroup">Line group.</param>
    /// <param name="vertical">If set to <c>true</c> vertical.</param>
    /// <param name="tt">Tile Type.</param>
    public static Match GetMatchFromLineGroup(List<int> lineGroup, bool vertical, GameTileType tt)
    {
        // Runs shorter than three, runs longer than nine, and tiles that cannot be matched give no
        // match.
        if (lineGroup.Count < 3)
        {
            return null;
        }
        int firstMatchType;
        List<int> extras = new List<int>();
        int playerInitiated = lineGroup.Contains(PlayerInitiatedIndex1) ? PlayerInitiatedIndex1 : lineGroup.Contains(PlayerInitiatedIndex2) ? PlayerInitiatedIndex2 : -1;
        if (!Game.Instance.Tiles.IsMatchable(tt))
        {
            return null;
        }
        // Picks the line type from the run length and chooses its bonus tiles. For lengths four
        // and five, the swapped tile inside the run gets the bonus if there is one; otherwise a
        // fixed inner position does. Longer runs always use fixed positions. For example, a run of
        // seven [10..16] gets bonuses on 12 and 14.
        switch (lineGroup.Count)
        {
            case 3:
                firstMatchType = (vertical ? (int)MatchType.VThree : (int)MatchType.HThree);
                break;
            case 4:
                firstMatchType = (vertical ? (int)MatchType.VFour : (int)MatchType.HFour);
                extras.Add(playerInitiated >= 0 ? playerInitiated : lineGroup[1]);
                break;
            case 5:
                firstMatchType = (vertical ? (int)MatchType.VFive : (int)MatchType.HFive);
                extras.Add(playerInitiated >= 0 ? playerInitiated : lineGroup[2]);
                break;
            case 6:
                firstMatchType = (vertical ? (int)MatchType.VSix : (int)MatchType.HSix);
                extras.AddRange(new int[] { lineGroup[2] });
                break;
            case 7:
                firstMatchType = (vertical ? (int)MatchType.VSeven : (int)MatchType.HSeven);
                extras.AddRange(new int[] { lineGroup[2], lineGroup[4] });
                break;
            case 8:
                firstMatchType = (vertical ? (int)MatchType.VEight : (int)MatchType.HEight);
                extras.AddRange(new int[] { lineGroup[2], lineGroup[4] });
                break;
            case 9:
                firstMatchType = (vertical ? (int)MatchType.VNine : (int)MatchType.HNine);
                extras.AddRange(new int[] { lineGroup[2], lineGroup[4], lineGroup[6] });
                break;
            default:
                firstMatchType = (int)MatchType.None;
                break;
        }
        if (firstMatchType == (int)MatchType.None)
        {
            return null;
        }
        // The final flag marks the match as player-initiated when either swapped tile lies in the
        // run.
        Match m = new Match(lineGroup, extras, (MatchType)firstMatchType, tt, (playerInitiated >= 0));
        return m;
    }

    /// <summary>
    /// Determines if the given index is on edge of match line.
    /// </summary>
    /// <returns><c>true</c> if index is on edge of match line; otherwise, <c>false</c>.</returns>
    /// <param name="m">Match m.</param>
    /// <param name="index">Source Index</param>
    private static bool IsIndexOnEdge(Match m, int index)
    {
        // True only for the first or last index of the match's index list.
        int a = m.Indices[0];
        int b = m.Indices[m.Indices.Count - 1];
        return (index == a || index == b);
    }

    /// <summary>
    /// Checks in 4 lines (cardinal directions) from a matchable grid piece to see if it is part of a match.
    /// </summary>
    /// <param name="index">Source Location</param>
    /// <param name="tileType">Tile Identification</param>
    private static void EvaluateForLineMatches(int index, GameTileType tileType)
    {
        // Scans outward from index in both vertical directions and then in both horizontal
        // directions, counting the consecutive tiles that match its type, with wilds matching
        // anything. Each axis with three or more tiles records one match in MatchesAtIndex.
        if (tileType == GameTileType.Item)
        {
            return;
        }
        List<int> line = new List<int>();
        line.Add(index);
        int matchCount = 1;
        Direction current = new Direction(0, 0);
        Direction swipe = new Direction(0, 1);
        for (int i = 0; i < 2; i++)
        {
            for (int j = 0; j < 2; j++)
            {
                current = current.Add(swipe);
                // Each axis counts at most nine tiles, including the source tile.
                while (IsMatch(index, current, tileType) && matchCount < 9)
                {
                    matchCount++;
                    line.Add(Game.Instance.CurrentLevel.Board.Grid.GetIndexRelativeTo(index, current));
                    current = current.Add(swipe);
                }
                current = new Direction(0, 0);
                // Flips the scan to the other side of index before the second inner iteration.
                swipe.Reverse();
            }

            if (matchCount >= 3)
            {
                MatchType mt;
                if (i == 0)
                {
                    mt = matchCount >= 5 ? MatchType.VFive : matchCount >= 4 ? MatchType.VFour : MatchType.VThree;
                }
                else
                {
                    mt = matchCount >= 5 ? MatchType.HFive : matchCount >= 4 ? MatchType.HFour : MatchType.HThree;
                }
                Match m = new Match(line, -1, mt, tileType);
                if (!MatchIds.Contains(m.Id))
                {
                    MatchesAtIndex.Add(mt, m);
                    MatchIds.Add(m.Id);
                }
            }
            line.Clear();
            line.Add(index);
            matchCount = 1;
            // The second outer iteration switches to the horizontal axis.
            swipe = new Direction(1, 0);
        }
    }

    /// <summary>
    /// Matches a single test set of tile types.
    /// </summary>
    /// <returns><c>true</c>, if test was matched, <c>false</c> otherwise.</returns>
    /// <param name="tileType">Tile type.</param>
    /// <param name="testType">Test type.</param>
    /// <param name="ignoreWild">If set to <c>true</c> ignore wild.</param>
    private static bool MatchTest(GameTileType tileType, GameTileType testType, bool ignoreWild = false)
    {
        // None never matches. Both types must be matchable, and unless ignoreWild is set, a wild
        // on either side matches anything. Otherwise the two types must be equal.
        if (tileType == GameTileType.None)
        {
            return false;
        }
        if (!Game.Instance.Tiles.IsMatchable(tileType) || !Game.Instance.Tiles.IsMatchable(testType))
        {
            return false;
        }
        if (!ignoreWild)
        {
            if (tileType == GameTileType.Wild || testType == GameTileType.Wild)
            {
                return true;
            }
        }
        if (tileType != testType)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Matches test set of tile types in a given direction from a source index.
    /// </summary>
    /// <returns><c>true</c>, if match was ised, <c>false</c> otherwise.</returns>
    /// <param name="index">Source Index</param>
    /// <param name="dir">Direction</param>
    /// <param name="sourceType">Source type.</param>
    private static bool IsMatch(int index, Direction dir, GameTileType sourceType)
    {
        // Compares the tile at index offset by dir with sourceType, with wilds allowed to match.
        int s = Game.Instance.CurrentLevel.Board.Grid.GetIndexRelativeTo(index, dir);
        GameTileType testType = Globals.Grid.GetTypeForGridEvaluator(s);
        return MatchTest(testType, sourceType);
    }
    #endregion
    #region GRID EVALUATION FOR HINTS
    /// <summary>
    /// Evaluates all tiles on the grid for possible matches.
    /// This is primarily used for finding hint matches, but can be used to determine if a level still has potential matches for showing Game Over state.
    /// </summary>
    /// <param name="exitEarly">Causes the method to return once it finds a match.</param>
    public static bool EvaluateAllPossibleMoves(bool exitEarly)
    {
        // With exitEarly, returns at the first tile that has a move, so PossibleMoves holds only
        // the moves found up to that point.
        bool foundMatch;
        foundMatch = false;
        mPossibleMoves.Clear();

        for (int i = 0; i < GameGrid.Size; i++)
        {
            if (GameGrid.IsOnBoard(i) && !GameGrid.IsLockedOrBlocked(i) && GameGrid.IsPlayable(i) && EvaluateTileForPossibleMoves(i))
            {
                if (exitEarly)
                {
                    return true;
                }
                foundMatch = true;
            }
        }
        return foundMatch;
    }


    /// <summary>
    /// Evaluates a single tile for possible matches.
    /// </summary>
    /// <returns><c>true</c>, if tile for possible moves was evaluated, <c>false</c> otherwise.</returns>
    /// <param name="index">Source Index</param>
    private static bool EvaluateTileForPossibleMoves(int index)
    {
        if (!GameGrid.IsUnlocked(index, false))
        {
            return false;
        }
        bool foundMatch = false;
        GameTileType type = GameGrid.GetTypeForGridEvaluator(index);
        #region Special Matches
        // A bonus tile with at least one special swap returns straight away, and its ordinary
        // swaps are not checked.
        if (Globals.Game.Tiles.IsBonusTile(type) && EvaluateSpecialSwapPossibilities(index, type))
        {
            return true;
        }
        BoostType origBoostType = GameGrid.GetTileBoostAtIndex(index);
        // A colour tile carrying a Horz or Vert boost also checks its neighbours for a cross-clear
        // combination; any new entry in the list means a move was found.
        if (Globals.Game.Tiles.IsColor(type))
        {
            if (origBoostType == BoostType.Horz || origBoostType == BoostType.Vert)
            {
                int movesBefore = mPossibleMoves.Count;
                EvaluateColorCrossClear(index);
                foundMatch = mPossibleMoves.Count > movesBefore;
            }
        }
        #endregion
        for (int i = 0; i < 4; i++)
        {
            Direction swap = new Direction(i);
            int swapIndex = GameGrid.GetIndexRelativeTo(index, swap);
            // Swapping with an unlocked neighbour of exactly the same type would change nothing,
            // so such neighbours are skipped. A wild neighbour is still tried, because ignoreWild
            // is true.
            if (GameGrid.IsUnlocked(swapIndex, false) && !MatchTest(GameGrid.GetTypeForGridEvaluator(swapIndex), type, true))
            {
                List<PotentialMatch> pm = new List<PotentialMatch>();
                // A wild can take any colour, so one candidate is built per colour tile type.
                if (type == GameTileType.Wild)
                {
                    List<TileData> colors = Game.Instance.Tiles.ColorTiles;
                    for (int c = 0; c < colors.Count; c++)
                    {
                        pm.Add(EvaluateMoveForPossibleMatch(index, swap, colors[c].Type));
                    }
                }
                else
                {
                    pm.Add(EvaluateMoveForPossibleMatch(index, swap, type));
                }
                for (int j = 0; j < pm.Count; j++)
                {
                    if (pm[j] != null)
                    {
                        foundMatch = true;
                        PossibleMoves.Add(pm[j]);
                    }
                }
            }
        }
        return foundMatch;
    }

    /// <summary>
    /// Records a Special move for each neighbour that is a colour tile with a Horz or Vert boost
    /// and is neither trapped nor frozen. The cleared area is the cross through the source tile.
    /// </summary>
    private static void EvaluateColorCrossClear(int source)
    {
        for (int i = 0; i < 4; i++)
        {
            Direction dir = new Direction(i);
            int swapIndex = GameGrid.GetIndexRelativeTo(source, dir);
            GameTileType swapType = GameGrid.GetTypeForGridEvaluator(swapIndex);
            BoostType origBoostType = GameGrid.GetTileBoostAtIndex(swapIndex);
            if (Globals.Game.Tiles.IsColor(swapType))
            {
                if (origBoostType == BoostType.Horz || origBoostType == BoostType.Vert)
                {
                    if (GameGrid.GetGameTileAt(swapIndex).Trapped || GameGrid.GetGameTileAt(swapIndex).Frozen)
                    {
                        continue;
                    }
                    List<int> indices = GameGrid.GetIndicesAtCross(source);
                    PotentialMatch pm = new PotentialMatch(source, dir, MatchType.Special, swapType, indices);
                    mPossibleMoves.Add(pm);
                }
            }
        }
    }

    /// <summary>
    /// Evaluates a possible swap move for potential matches.
    /// </summary>
    /// <returns>The move for potential match.</returns>
    /// <param name="index">Source Index</param>
    /// <param name="dir">Swap Direction</param>
    /// <param name="type">Tile Type.</param>
    private static PotentialMatch EvaluateMoveForPossibleMatch(int index, Direction dir, GameTileType type)
    {
        // f is where the moved tile lands. n1 and n2 continue past f in the swap direction. pm1
        // and pm2 are f's two side neighbours, and dp1 and dp2 are two steps out on those sides.
        int f = GameGrid.GetIndexRelativeTo(index, dir);
        bool oneBack, perpendicularM1, perpendicularM2, doublePerpendicularM1, doublePerpendicularM2, perpendicularBothSides, tType;
        oneBack = perpendicularM1 = perpendicularM2 = doublePerpendicularM1 = doublePerpendicularM2 = perpendicularBothSides = tType = false;
        int n1, n2, pm1, pm2, dp1, dp2;
        n1 = n2 = pm1 = pm2 = dp1 = dp2 = 0;
        n1 = GameGrid.GetIndexRelativeTo(f, dir);
        GameTileType typeOne = GameGrid.GetTypeForGridEvaluator(n1);
        // oneBack means the two tiles beyond f match, which makes a three-line along the swap
        // direction.
        if (MatchTest(type, typeOne))
        {
            n2 = GameGrid.GetIndexRelativeTo(n1, dir);
            GameTileType typeTwo = GameGrid.GetTypeForGridEvaluator(n2);
            if (MatchTest(type, typeTwo))
            {
                oneBack = true;
            }
        }
        pm1 = GameGrid.GetIndexRelativeTo(f, dir.LeftOf);
        GameTileType pm1Type = GameGrid.GetTypeForGridEvaluator(pm1);
        pm2 = GameGrid.GetIndexRelativeTo(f, dir.RightOf);
        GameTileType pm2Type = GameGrid.GetTypeForGridEvaluator(pm2);
        if (MatchTest(type, pm1Type))
        {
            perpendicularM1 = true;
            if (MatchTest(type, pm2Type))
            {
                perpendicularM2 = true;
                perpendicularBothSides = true;
            }
            dp1 = GameGrid.GetIndexRelativeTo(pm1, dir.LeftOf);
            GameTileType dpmType = GameGrid.GetTypeForGridEvaluator(dp1);
            if (MatchTest(type, dpmType))
            {
                doublePerpendicularM1 = true;
            }
        }
        if (MatchTest(type, pm2Type))
        {
            perpendicularM2 = true;
            dp2 = GameGrid.GetIndexRelativeTo(pm2, dir.RightOf);
            GameTileType dpmType = GameGrid.GetTypeForGridEvaluator(dp2);
            if (MatchTest(type, dpmType))
            {
                doublePerpendicularM2 = true;
            }
        }
        // tType requires the tile at n1 and the tile currently at f to equal type exactly. It
        // yields a three-line of f, index and n1.
        if (MatchTest(type, typeOne, true))
        {
            GameTileType sourceType = GameGrid.GetTypeForGridEvaluator(f);
            if (MatchTest(type, sourceType, true))
            {
                tType = true;
            }
        }
        // A swap along the vertical axis gives vertical types for lines along the swap direction
        // and horizontal types for lines across it.
        bool vertical = (dir.x == 0);
        PotentialMatch match = null;
        // The checks run from most to least valuable, and only the first that applies becomes the
        // move. For example, on a vertical swap with pm1, dp1 and pm2 matching but nothing beyond
        // f, the move is an HFour over f, pm1, dp1 and pm2.
        if (oneBack)
        {
            if (perpendicularBothSides)
            {
                match = new PotentialMatch(index, dir, (vertical ? MatchType.FiveT : MatchType.FiveL), type, new List<int> { f, n1, n2, pm1, pm2 });
            }
            else if (doublePerpendicularM1)
            {
                match = new PotentialMatch(index, dir, MatchType.ShapeL, type, new List<int> { f, n1, n2, pm1, dp1 });
            }
            else if (doublePerpendicularM2)
            {
                match = new PotentialMatch(index, dir, MatchType.ShapeL, type, new List<int> { f, n1, n2, pm2, dp2 });
            }
            else
            {
                match = new PotentialMatch(index, dir, (vertical ? MatchType.VThree : MatchType.HThree), type, new List<int> { f, n1, n2 });
            }
        }
        else if (doublePerpendicularM1)
        {
            if (doublePerpendicularM2)
            {
                match = new PotentialMatch(index, dir, (vertical ? MatchType.HFive : MatchType.VFive), type, new List<int> { f, pm1, dp1, pm2, dp2 });
            }
            else if (perpendicularM2)
            {
                match = new PotentialMatch(index, dir, (vertical ? MatchType.HFour : MatchType.VFour), type, new List<int> { f, pm1, dp1, pm2 });
            }
            else
            {
                match = new PotentialMatch(index, dir, (vertical ? MatchType.HThree : MatchType.VThree), type, new List<int> { f, pm1, dp1 });
            }
        }
        else if (doublePerpendicularM2)
        {
            if (perpendicularM1)
            {
                match = new PotentialMatch(index, dir, (vertical ? MatchType.HFour : MatchType.VFour), type, new List<int> { f, pm2, dp2, pm1 });
            }
            else
            {
                match = new PotentialMatch(index, dir, (vertical ? MatchType.HThree : MatchType.VThree), type, new List<int> { f, pm2, dp2 });
            }
        }
        else if (perpendicularM1 && perpendicularM2)
        {
            match = new PotentialMatch(index, dir, (vertical ? MatchType.HThree : MatchType.VThree), type, new List<int> { f, pm1, pm2 });
        }
        else if (tType)
        {
            match = new PotentialMatch(index, dir, (vertical ? MatchType.VThree : MatchType.HThree), type, new List<int> { f, index, n1 });
        }
        return match;
    }

    /// <summary>
    /// Evaluates special swap possibilities.
    /// </summary>
    /// <returns><c>true</c>, if special swap possibilities was evaluated, <c>false</c> otherwise.</returns>
    /// <param name="source">Source.</param>
    /// <param name="type">Type.</param>
    private static bool EvaluateSpecialSwapPossibilities(int source, GameTileType type)
    {
        bool pm = false;
        // Only tiles that can move without a match, or that can match, produce special swaps.
        if (!Game.Instance.Tiles.IsMoveWithoutMatch(type) && !Game.Instance.Tiles.IsMatchable(type))
        {
            return false;
        }

        for (int i = 0; i < 4; i++)
        {
            Direction dir = new Direction(i);
            int swap = GameGrid.GetIndexRelativeTo(source, dir);
            // Each playable, unblocked neighbour adds one Special move, and the affected indices
            // depend on the bonus type.
            if (GameGrid.IsPlayable(swap) && !GameGrid.IsLockedOrBlocked(swap))
            {
                MatchType mt = MatchType.Special;
                List<int> indices = new List<int>();
                if (type == GameTileType.Box)
                {
                    // A Box covers the tiles surrounding the swap target with a radius argument of
                    // 1, plus the target itself.
                    indices = GameGrid.GetIndicesSurrounding(swap, 1, false);
                    indices.Add(swap);
                }
                else if (type == GameTileType.LineClear)
                {
                    indices = GameGrid.GetIndicesAtCross(source);
                }
                else if (type == GameTileType.ColorPurge)
                {
                    GameTile t = GameGrid.GetGameTileAt(swap);
                    // A ColorPurge is only offered against a neighbour that can move or match.
                    if (!Game.Instance.Tiles.IsMoveWithoutMatch(t.Type) && !Game.Instance.Tiles.IsMatchable(t.Type))
                    {
                        continue;
                    }
                    indices = GameGrid.GetIndicesOfColor(type, true);
                }
                else if (type == GameTileType.Wild)
                {
                    // The type is fixed for the call, so a wild source returns on its first
                    // playable neighbour and no special move is recorded for it.
                    return false;
                    // Wild Cards eventually will work differently
                }
                else
                {
                    // An unexpected type is logged and still adds a move with an empty index list.
                    Logger.Log("Unexpected tile match type in SpecialSwap!", 3, LogTag.Default);
                }
                mPossibleMoves.Add(new PotentialMatch(source, dir, mt, type, indices));
                pm = true;
            }
        }
        return pm;
    }
    #endregion
    #region HELPER METHODS
    /// <summary>
    /// Marks the available tile as dirty so that it is evaluated on the Dirty Tile Evaluation step.
    /// </summary>
    /// <param name="index">Tile Index</param>
    public static void MarkDirty(int index)
    {
        // Keeps the queue free of duplicates.
        if (!Dirty.Contains(index))
        {
            Dirty.Add(index);
        }
    }
    public static void ClearDirty()
    {
        Dirty.Clear();
    }

    /// <summary>
    /// Determines whether this instance is index dirty the specified index.
    /// </summary>
    /// <returns><c>true</c> if this instance is index dirty the specified index; otherwise, <c>false</c>.</returns>
    /// <param name="index">Index.</param>
    public static bool IsIndexDirty(int index)
    {
        return Dirty.Contains(index);
    }

    /// <summary>
    /// Determines whether the possible matches contains the specified source direction.
    /// </summary>
    /// <returns><c>true</c> if possible matches contains the specified src dir; otherwise, <c>false</c>.</returns>
    /// <param name="source">Source index</param>
    /// <param name="dir">Swap Direction</param>
    private static bool PossibleMatchesContains(int source, Direction dir)
    {
        // Compares both the source index and the swap direction, so moves from the same tile in
        // other directions do not count.
        for (int i = 0; i < mPossibleMoves.Count; i++)
        {
            if (mPossibleMoves[i].Source == source && mPossibleMoves[i].Swap.Equals(dir))
            {
                return true;
            }
        }
        return false;
    }
    #endregion
    #region DEBUG CODE
    public static void PrintOrthogonalGroup(List<int> list)
    {
        StringBuilder sb = StringUtils.GetStringBuilder();
        sb.Append("ORTHOGANAL GROUP:\n");
        for (int i = 0; i < list.Count; i++)
        {
            sb.Append(", " + list[i]);
        }
        Logger.Log(sb.ToString(), 2, LogTag.Default);
    }

    /// <summary>
    /// This is a helper method for debugging the number of matches a single tile can potentially form.
    /// </summary>
    /// <returns>The possible matches.</returns>
    /// <param name="index">Source Index</param>
    public static int CountPossibleMatches(int index)
    {
        // Clears MatchIds, which EvaluateGrid also uses, so calling this during a pass drops that
        // pass's record of committed matches.
        MatchesAtIndex.Clear();
        MatchIds.Clear();
        GameTileType type = Globals.Grid.GetTypeForGridEvaluator(index);
        if (type == GameTileType.None)
        {
            return 0;
        }
        EvaluateForLineMatches(index, type);
        int count = MatchesAtIndex.Count;
        MatchesAtIndex.Clear();
        return count;
    }

    /// <summary>
    /// Gets the potential match from move.
    /// </summary>
    /// <returns>The potential match from move.</returns>
    public static PotentialMatch GetPotentialMatchFromMove(int move, int to)
    {
        // The direction comes from the grid's difference between the two indices and is used as
        // the swap direction for the tile at move. A missing tile gives null.
        Direction dir = GameGrid.GetDifferenceBetween(to, move);
        GameTile gt = GameGrid.GetGameTileAt(move);
        if (gt == null)
        {
            return null;
        }
        GameTileType type = gt.Type;
        PotentialMatch pm = EvaluateMoveForPossibleMatch(move, dir, type);
        return pm;
    }

    /// <summary>
    /// Prints all possible moves describing their source, direction to swap and boost type of their potential match.
    /// </summary>
    public static void PrintPossibleMoves()
    {
        StringBuilder sb = new StringBuilder("All Possible Moves:\n");

        // An empty list is logged at level 0, and a non-empty one at level 1.
        if (mPossibleMoves.Count == 0)
        {
            sb.AppendLine("NONE");
            Logger.Log(sb.ToString(), 0, LogTag.Default);
            return;
        }
        for (int i = 0; i < mPossibleMoves.Count; i++)
        {
            sb.AppendLine(mPossibleMoves[i].ToString());
        }
        Logger.Log(sb.ToString(), 1, LogTag.Default);
    }
    #endregion
}
