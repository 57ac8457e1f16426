/*
 * Builds the queued steps for tile swaps, boost activations, combos and other board effects in a
 * match-three grid. It does this by adding actions to ActionSet and ActionGroup objects, which the
 * caller or these methods then play. Most boost methods follow one path: UseBoost locks and marks
 * the firing tiles, a ComboRemoveAction is queued, the hit grid indices are gathered and filtered,
 * one of three private removal helpers queues the per-tile removals and a closing Boost action,
 * and a wait set is appended. The index lists they return feed GetChainReactionActions, which
 * recursively fires any boosts those tiles hold. The double-purge sequence keeps static state
 * (DoublePurgeActive, a colour queue and an effect reference) across several played groups, and
 * RunBurstAllBoostsActions counts pending groups in a static field so its end action runs once.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every member is static, so the double-purge state and the burst counter are shared by all
/// callers.
/// </summary>
public class ActionGetters
{
    /// <summary>
    /// Assigned outside these methods; when the double purge ends through the stop path,
    /// ContinueDoublePurge calls Stop on it and clears the reference.
    /// </summary>
    public static BigButterflyEffect DoublePurgeBigButterflyEffect;

    /// <summary>
    /// Set by StartDoublePurgeActions and read by ContinueDoublePurge before each colour step, so
    /// clearing it ends the sequence at the next step instead of mid-animation.
    /// </summary>
    public static bool DoublePurgeActive { get; private set; }
    /// <summary>
    /// Colours still waiting to be purged in the current double purge; filled with one entry per
    /// board colour at start, and each step removes one at random.
    /// </summary>
    private static List<GameTileType> mDoublePurgeColors = new List<GameTileType>();

	/// <summary>
	/// Clearing the flag only takes effect through ContinueDoublePurge: a colour group that is
	/// already playing still finishes, and its callback chain then reaches the stop branch, which
	/// empties the colour queue and stops the effect.
	/// </summary>
	public static void StopDoubleButterflyImmediate ()
	{
		if (DoublePurgeActive)
		{
			DoublePurgeActive = false;

			CascadeUtil.CascadeTiles();   
		}
	}
    /// <summary>
    /// Locks both tiles, then queues t1 jumping over into t2's slot while t2 slides under into t1's
    /// slot.
    /// </summary>
    public static void GetColorPurgeSwapActions (GameTile t1, GameTile t2, ActionSet actionSet)
    {
        t1.Lock ();
        t2.Lock ();
        
        // Both indices are read before any action is built, so each action receives the pre-swap
        // positions of both tiles.
        int t1Index = t1.Index;
        int t2Index = t2.Index;

        actionSet.AddAction (new TileJumpOverAction (t1, t1Index, t2Index));
        actionSet.AddAction (new TileSlideUnderAction (t2, t2Index, t1Index));
    }

    public static void GetBombSwapActions (GameTile t1, GameTile t2, ActionSet actionSet)
    {
        t1.Lock ();
        t2.Lock ();

        int t1Index = t1.Index;
        int t2Index = t2.Index;
        actionSet.AddAction (new TileJumpOverAction (t1, t1Index, t2Index));
        actionSet.AddAction (new TileSlideUnderAction (t2, t2Index, t1Index));

        // Only a bomb-on-bomb swap spawns the DoubleBombEffect, and it is created right away
        // instead of through the action set, so it starts while the swap is still animating.
        if (t1.Boost == BoostType.Bomb && t2.Boost == BoostType.Bomb) 
        {
        	var bde = ResourceManager.Create ("DoubleBombEffect");
        	var doubleBombEffect = bde.GetComponent<DoubleBombEffect> ();
        	doubleBombEffect.Initialize (t2.Index);
        }
    }

    public static void GetLineClearSwapActions (GameTile t1, GameTile t2, ActionSet actionSet, bool combo)
    {
        t1.Lock ();
        t2.Lock ();

        int t1Index = t1.Index;
        int t2Index = t2.Index;

        // When t2 is itself a LineClear tile and this is a combo, only t1 moves onto t2's slot;
        // otherwise both tiles trade places as in a plain swap.
        if (t2.Type == GameTileType.LineClear && combo)
        {
            actionSet.AddAction (new TileJumpOverAction (t1, t1Index, t2Index));
        }
        else
        {
            actionSet.AddAction (new TileJumpOverAction (t1, t1Index, t2Index));
            actionSet.AddAction (new TileSlideUnderAction (t2, t2Index, t1Index));
        }
    }

    public static void GetNormalSwapActions (GameTile t1, GameTile t2, ActionSet actionSet)
    {
        t1.Lock();
        t2.Lock();

        int t1Index = t1.Index;
        int t2Index = t2.Index;

        // A snowball on either side rolls into the other slot and the other tile jumps over it. t1
        // is checked first, so if both are snowballs t1 rolls and t2 jumps.
        if (t1.Type == GameTileType.Snowball)
        {
            actionSet.AddAction(new SnowballRollAction(t1, t1Index, t2Index));
            actionSet.AddAction(new TileJumpOverAction(t2, t2Index, t1Index));
        }
        else if (t2.Type == GameTileType.Snowball)
        {
            actionSet.AddAction(new SnowballRollAction(t2, t2Index, t1Index));
            actionSet.AddAction(new TileJumpOverAction(t1, t1Index, t2Index));
        }
        else
        {
            // The selected-tile jump variant is used only when neither tile is a snowball.
            actionSet.AddAction(new SelectedTileJumpOverAction(t1, t1Index, t2Index));
            actionSet.AddAction(new TileSlideUnderAction(t2, t2Index, t1Index));
        }
    }

    /// <summary>
    /// Queues the move back after a swap that produced no match. It branches like
    /// GetNormalSwapActions, but the roll action gets an extra true argument, and in the plain case
    /// t1 slides under and t2 jumps over, each with true.
    /// </summary>
    public static void GetReturnSwapActions (GameTile t1, GameTile t2, ActionSet actionSet)
    {
        t1.Lock ();
        t2.Lock ();

        int t1Index = t1.Index;
        int t2Index = t2.Index;

        if (t1.Type == GameTileType.Snowball)
        {
            actionSet.AddAction(new SnowballRollAction(t1, t1Index, t2Index, true));
            actionSet.AddAction(new TileJumpOverAction(t2, t2Index, t1Index));
        }
        else if (t2.Type == GameTileType.Snowball)
        {
            actionSet.AddAction(new SnowballRollAction(t2, t2Index, t1Index, true));
            actionSet.AddAction(new TileJumpOverAction(t1, t1Index, t2Index));
        }
        else
        {
            actionSet.AddAction (new TileSlideUnderAction (t1, t1Index, t2Index, true));
            actionSet.AddAction (new TileJumpOverAction (t2, t2Index, t1Index, true));
        }
    }  

    /// <summary>
    /// Fires a band of rows and a band of columns around center. It tags the hit direction, merges
    /// both into one index list, queues the boost use and combo removal in a new set, then appends
    /// a timed removal set and a 0.5s wait.
    /// </summary>
    public static List<int> GetDoubleLineClearActions (int center, int other, ActionGroup ag)
    {
        List<int> affected = new List<int> ();
        affected.AddRange (Globals.Board.Grid.GetIndicesAtRows (Globals.Board.Grid.GetRowOfIndex (center), center, true ));
        List<int> vert = Globals.Board.Grid.GetIndicesAtCols (Globals.Board.Grid.GetColOfIndex (center), center, true );

        // The Vert tagging runs second, so a cell that lies in both the row band and the column
        // band ends up with BoostedHitBy Vert. GetChainBoostActions reads that tag to choose which
        // way a hit line boost fires.
        SetBoostHit (BoostType.Horz, affected);
        SetBoostHit (BoostType.Vert, vert);

        // Adds only column cells not already in the row list. For example, row cells {10,11,12}
        // and column cells {2,11,20} merge to {10,11,12,2,20}.
        for (int i = 0; i < vert.Count; i++)
        {
            if (affected.Contains (vert [i]) == false )
            {
                affected.Add (vert [i]);
            }
        }

        GameTile t1 = Globals.Grid.GetGameTileAt (center);
        GameTile t2 = Globals.Grid.GetGameTileAt (other);
        ActionSet t1Set = ag.AddActionSet (string.Empty );
        UseBoost (t1Set, t1, t2);

       
        ComboRemoveAction crAction = new ComboRemoveAction (center, other, ComboRemoveAction.Type.DoubeLineClearCombo );

        t1Set.AddAction (crAction);

        ActionSet removeSet = ag.AddActionSetToBack (string.Empty );
        // fullCount is taken from the unfiltered list plus one, so the Boost action reports the
        // whole covered area even after locked or empty cells are dropped.
        int fullCount = affected.Count + 1;
        affected = Globals.Board.NullOrLockedFilter (affected );
        // Each cell's delay grows with its orthogonal distance from center: 0.3s at distance 1,
        // and 0.3 + 2 × 0.12 = 0.54s at distance 3.
        RemoveBoostedTilesSequentially (affected, removeSet, t1.Boost, t1.Type, center, fullCount, 0.3f, 0.12f );

        ActionSet waitSet = ag.AddActionSetToBack (string.Empty );
        waitSet.AddAction (new SpecialAction (SpecialAction.Type.Wait, 0.5f));

        return affected;
    }

    /// <summary>
    /// Combines a line clear at lc with a coloured line clear at clc. The coloured tile's Boost
    /// picks the wide axis: a band of rows plus a single column for Horz, or a band of columns plus
    /// a single row otherwise.
    /// </summary>
    public static List<int> GetLineClearColorLineClearActions (int lc, int clc, int center, ActionGroup ag)
    {
        GameTile t1 = Globals.Grid.GetGameTileAt (lc);
        GameTile t2 = Globals.Grid.GetGameTileAt (clc);
        BoostType direction = t2.Boost;

        List<int> affected = new List<int> ();
        List<int> vert = new List<int>();

        if( direction == BoostType.Horz )
        {
            affected = Globals.Board.Grid.GetIndicesAtRows ( Globals.Board.Grid.GetRowOfIndex ( center ), lc, true );
            vert = Globals.Board.Grid.GetIndicesAtCol ( Globals.Board.Grid.GetColOfIndex ( center ), lc, true );

            // Walks backwards so RemoveAt doesn't shift entries that are still to be checked.
            // Dropping the column cells that are already in the row band keeps the two lists
            // disjoint before they are tagged and joined.
            for( int i = vert.Count - 1; i >= 0; i-- )
            {
                if( affected.Contains ( vert [i] ) )
                {
                    vert.RemoveAt ( i );
                }
            }
        }
        else
        {
            vert = Globals.Board.Grid.GetIndicesAtCols ( Globals.Board.Grid.GetColOfIndex ( center ), lc, true );
            affected = Globals.Board.Grid.GetIndicesAtRow ( Globals.Board.Grid.GetRowOfIndex ( center ), lc, true );

            // Same pruning for the vertical case: row cells already covered by the column band are
            // dropped, so each cell is tagged and listed once.
            for( int i = affected.Count - 1; i >= 0; i-- )
            {
                if( vert.Contains ( affected [i] ) )
                {
                    affected.RemoveAt ( i );
                }
            }
        }

        SetBoostHit (BoostType.Horz, affected);
        SetBoostHit (BoostType.Vert, vert);

        affected.AddRange(vert );
        ActionSet t1Set = ag.AddActionSet (string.Empty );
        UseBoost (t1Set, t1, t2 );
        // The partner index is whichever of lc and clc is not the center.
        ComboRemoveAction crAction = new ComboRemoveAction (center, center == lc ? clc : lc, ComboRemoveAction.Type.LineClearColorLineClearCombo );

        t1Set.AddAction (crAction);

        ActionSet removeSet = ag.AddActionSetToBack (string.Empty );
        int fullCount = affected.Count + 1;
        affected = Globals.Board.NullOrLockedFilter (affected );

        // Removal timing is measured from lc, not from center, with a tighter 0.25s start and
        // 0.08s per orthogonal step.
        RemoveBoostedTilesSequentially (affected, removeSet, t1.Boost, t1.Type, lc, fullCount, 0.25f, 0.08f );

        ActionSet waitSet = ag.AddActionSetToBack (string.Empty );
        waitSet.AddAction (new SpecialAction (SpecialAction.Type.Wait, 0.5f));

        return affected;
    }

    /// <summary>
    /// The blast area is a radius-3 surround of centerBomb. The Boost signal is sent while the
    /// actions are being built, not when they play. Removal is then timed by straight-line distance
    /// from the centre bomb.
    /// </summary>
    public static List<int> GetDoubleBombComboActions (int centerBomb, int otherBomb, ActionGroup actionGroup, int radius)
    {
        ActionSet comboActionSet = actionGroup.AddActionSet();
        GameTile centerB = Globals.Grid.GetGameTileAt (centerBomb);
        GameTile otherB = Globals.Grid.GetGameTileAt (otherBomb);

        UseBoost( comboActionSet, centerB, otherB );

        comboActionSet.AddAction (new ComboRemoveAction (centerBomb, otherBomb, ComboRemoveAction.Type.DoubleBombCombo ));

        // Filtering happens before the signal, so both the signal and the removal helper see only
        // the surviving cells, and fullCount is simply their count.
        List<int> adjacent = Globals.Board.Grid.GetIndicesSurrounding( centerBomb, 3, true );
        adjacent = Globals.Board.NullOrLockedFilter (adjacent );
        Signal.Send (SigType.Boost, new Boost (adjacent, centerBomb, BoostType.Bomb, adjacent.Count ));

        ActionSet actionSet = actionGroup.AddActionSetToBack ();

        RemoveBombComboWithDistanceDelay (adjacent, actionSet, centerBomb, adjacent.Count, 0, 0.18f );

        ActionSet waitSet = actionGroup.AddActionSetToBack ();
        waitSet.AddAction (new SpecialAction (SpecialAction.Type.Wait, 0.5f));

        return adjacent;
    }

    /// <summary>
    /// Returns each index of toVerify at most once, skipping any already in blacklist. Repeats and
    /// blacklisted entries instead get their tile locked. The blacklist is added to in place, so a
    /// list passed in by the caller grows. Example: toVerify {4,7,4} with no blacklist returns
    /// {4,7}, and the tile at 4 is locked when it comes up the second time.
    /// </summary>
    private static List<int> VerifyAndLock (List<int> toVerify, List<int> blacklist = null)
    {
        if (blacklist == null )
        {
            blacklist = new List<int> ();
        }
        List<int> outList = new List<int> ();

        for( int i = 0; i < toVerify.Count; i++ )
        {
            if( blacklist.Contains ( toVerify [i] ) == false )
            {
                outList.Add ( toVerify [i] );
                blacklist.Add ( toVerify [i] );
            }
            else
            {
                GameTile verifiedTile = Globals.Grid.GetGameTileAt ( toVerify [i] );

                if( verifiedTile != null )
                {
                    verifiedTile.Lock ();
                }
            }
        }

        return outList;
    }

    /// <summary>
    /// Combines a bomb with a coloured line clear. If either tile is missing it returns an empty
    /// list before anything is queued. Otherwise it clears a band of rows or a band of columns
    /// around center, depending on direction.
    /// </summary>
    public static List<int> GetBombColorLineClearComboActions (int center, int other, BoostType direction, ActionGroup group)
    {
        List<int> affected = new List<int>();
        GameTile c = Globals.Grid.GetGameTileAt( center );
        GameTile o = Globals.Grid.GetGameTileAt (other );

        if (c == null || o == null )
        {
            return affected;
        }

        ActionSet t1Set = group.AddActionSet (string.Empty  );
        UseBoost (t1Set, c, o );

        ComboRemoveAction crAction = new ComboRemoveAction (center, other, ComboRemoveAction.Type.BombColorLineClearCombo );

        t1Set.AddAction (crAction);

        if( direction == BoostType.Horz )
        {
            affected = Globals.Board.Grid.GetIndicesAtRows ( Globals.Board.Grid.GetRowOfIndex ( center ), center, true );
        }
        else
        {
            affected = Globals.Board.Grid.GetIndicesAtCols ( Globals.Board.Grid.GetColOfIndex ( center ), center, true );
        }

        SetBoostHit (direction, affected );

        // Unlike most other methods here, fullCount gets no extra one.
        int fullCount = affected.Count;
        affected = Globals.Board.NullOrLockedFilter (affected);
        // The partner tile is taken out after filtering, so it gets no removal action from this
        // call and isn't in the returned list.
        affected.Remove (other);

        ActionSet removeSet = group.AddActionSetToBack (string.Empty);
        // The removal is reported as a Bomb boost with no colour, whichever direction was used.
        RemoveBoostedTiles (affected, removeSet, BoostType.Bomb, GameTileType.None, center, fullCount);

        return affected;
    }

    /// <summary>
    /// Marks the double purge active, loads one queue entry per board colour, queues the boost use
    /// and combo removal for both purge tiles in actionGroup, then starts the first colour step
    /// right away. That step builds and plays its own group, separate from actionGroup.
    /// </summary>
    public static void StartDoublePurgeActions(GameTile purge1, GameTile purge2, int center, ActionGroup actionGroup)
    {
		DoublePurgeActive = true;

        mDoublePurgeColors.Clear();

		var colors = Game.Instance.Tiles.GetColors;

        for (int i = 0; i < colors.Count; i++)
        {
            mDoublePurgeColors.Add(colors[i].Type);
        }

        ActionSet comboActionSet = actionGroup.AddActionSet();

        UseBoost(comboActionSet, purge1, purge2);

        // The partner index is whichever purge tile is not at center.
        int other = purge1.Index == center ? purge2.Index : purge1.Index;

        ComboRemoveAction crAction = new ComboRemoveAction(center, other, ComboRemoveAction.Type.DoublePurgeCombo);

        comboActionSet.AddAction(crAction);

        ContinueDoublePurge();
    }

    /// <summary>
    /// Handles one colour per call. If the level has stopped or the flag has been cleared, it tears
    /// down the state and returns. If no colours remain, it resumes the level, clears the flag and
    /// cascades. Otherwise it purges one random colour and schedules the next call after that group
    /// finishes and the board cascades.
    /// </summary>
    public static void ContinueDoublePurge()
    {
        // The level state is compared by its string value. This branch is the only place that
        // stops and releases DoublePurgeBigButterflyEffect.
        if (Game.Instance.CurrentLevel.LevelState == "Stopped" || DoublePurgeActive == false )
        {
            mDoublePurgeColors.Clear();
			if (DoublePurgeBigButterflyEffect != null)
			{
				DoublePurgeBigButterflyEffect.Stop();
			}
			DoublePurgeBigButterflyEffect = null;
            return;
        }

        if (mDoublePurgeColors.Count == 0)
        {
            Game.Instance.CurrentLevel.Resume(true);

			DoublePurgeActive = false;

            CascadeUtil.CascadeTiles();
        }
        else
        {
            // Random.Range with integer bounds excludes the upper bound, so any queued colour can
            // be picked. Removing it at once means each colour is purged at most once.
            int index = Random.Range(0, mDoublePurgeColors.Count);
            GameTileType typeToPurge = mDoublePurgeColors[index];
            mDoublePurgeColors.RemoveAt(index);

            List<int> candidates = Globals.Board.Grid.GetIndicesOfColor(typeToPurge, false);
            candidates = Game.Instance.CurrentLevel.Board.NullOrLockedFilter(candidates);

            // A colour with no usable tiles moves straight on to the next colour. The recursion is
            // at most as deep as the number of colours left, and it ends in the empty-queue
            // branch.
            if (candidates.Count == 0)
            {
                ContinueDoublePurge();
            }
            else
            {
                int fullCount = candidates.Count;

                ActionGroup actionGroup = Game.Instance.TileActions.CreateGroup("colorPurge_" + typeToPurge);

                ActionSet actionSet = actionGroup.AddActionSetToBack();

                // The Boost signal uses 0 as its centre index and the filtered candidates as its
                // count.
                Signal.Send(SigType.Boost, new Boost(candidates, 0, BoostType.ColorPurge, fullCount));

                List<int> adjacentIndices = new List<int>();

                // Only untrapped candidates become butterflies and sources of adjacent damage.
                // Trapped ones receive only the direct damage queued below.
                for (int i = 0; i < candidates.Count; i++)
                {
                    if (Globals.Grid.IsUnTrapped(candidates[i]))
                    {
                        adjacentIndices.Add(candidates[i]);
                    }
                }

                // Adjacent damage around the untrapped group is queued before the direct damage to
                // the candidates themselves, both in the same set.
                Globals.Board.ApplyBulkDamage(Globals.Board.Grid.GetIndicesAdjacentToGroup(adjacentIndices), DamageType.Adjacent, GameTileType.None, actionSet);
                Globals.Board.ApplyBulkDamage(candidates, DamageType.Direct, typeToPurge, actionSet);

                for (int i = 0; i < adjacentIndices.Count; ++i)
                {
                    GameTile gTile = Globals.Board.Grid.GetGameTileAt(adjacentIndices[i]);

                    if (gTile == null)
                    {
                        continue;
                    }

                    // Tiles holding a real boost are left on the board; Letter counts as a plain
                    // tile here.
                    if (gTile.Boost != BoostType.None && gTile.Boost != BoostType.Letter)
                    {
                        continue;
                    }

                    gTile.Lock();
                    gTile.CollectLetter();

                    // The lambda captures these per-iteration locals rather than i, which would
                    // already hold its final value by the time the destroy callback runs.
                    int index2 = adjacentIndices[i];
                    var action = new TileAction(gTile, index2, ActionType.BecomeButterflyQuick, index2, "ColorPurged", 0.0f, () => { Globals.Board.DestroyTileObject(gTile, index2, true); });
                    actionSet.AddAction(action);
                }

                // When this colour's group finishes, CascadeLite is run with
                // ContinueDoublePurgeRecursive as its callback, which drives the next colour step.
                actionGroup.SetCallback(() =>
                {
                    CascadeUtil.CascadeLite(ContinueDoublePurgeRecursive);
                });

                actionGroup.Play();
                
                int delayMs = 500;
                // Random.Range(0,5) gives 0–4, so the cue suffix runs from 1 to 5.
                int randomCue = Random.Range(0,5) + 1;
                string cueName1 = "Audio/Cues/ReactionDoubleButterflyClear" + randomCue;
                AudioManager.Instance.PlayCue(cueName1, delayMs, true);
            }
        }
    }

    /// <summary>
    /// The callback entry between colour steps. A stopped level only empties the colour queue here;
    /// stopping the effect is left to the stop branch of ContinueDoublePurge.
    /// </summary>
    public static void ContinueDoublePurgeRecursive ()
    {
        if( Game.Instance.CurrentLevel.LevelState == "Stopped" )
        {
            mDoublePurgeColors.Clear();
            return;
        }
        ContinueDoublePurge();
    }

    /// <summary>
    /// Combines a purge with a bomb. It picks up to three random coloured, untrapped tiles outside
    /// the bomb's radius-1 surround, turns each into a Box tile holding a Bomb boost through its
    /// own staggered fall group, then detonates the original bomb. It returns the indices hit by
    /// that detonation.
    /// </summary>
    public static List<int> GetPurgeBombActions (GameTile purge, GameTile bomb, int center, ActionGroup actionGroup)
    {
        List<int> adjacents = Globals.Grid.GetIndicesSurrounding( bomb.Index, 1, false );
        List<int> affected = new List<int>();

        List<int> all = Globals.Grid.GetAllColoredIndices( false, false );
        // Cells around the bomb are taken out of the pool so no pick lands next to it.
        for( int i = 0; i < adjacents.Count; i++ )
        {
            if( all.Contains ( adjacents [i] ) )
            {
                all.Remove ( adjacents [i] );
            }
        }

        for( int i = all.Count - 1; i >= 0; i-- )
        {
            if( Globals.Grid.IsUnTrapped ( all [i] ) == false )
            {
                all.RemoveAt ( i );
            }
        }

        // After each pick, that tile's neighbours are taken out of the pool, so no two picks are
        // adjacent. The loop stops at three picks or when the pool runs out.
        while( all.Count > 0 && affected.Count < 3 )
        {
            int index = Random.Range ( 0, all.Count );
            int num = all [index];
            affected.Add ( num );
            all.Remove ( num );

            List<int> adj = Globals.Grid.GetIndicesAdjacent ( num );
            for( int j = 0; j < adj.Count; j++ )
            {
                if( all.Contains ( adj [j] ) )
                {
                    all.Remove ( adj [j] );
                }
            }
        }

        ActionSet t1Set = actionGroup.AddActionSet( string.Empty );
        UseBoost (t1Set, purge, bomb );

        // The combo removal gets a duration of 0.35s per pick plus 0.35s, which is 1.4s for three
        // picks; this matches the wait set appended below.
        ComboRemoveAction crAction = new ComboRemoveAction (center, purge.Index == center ? bomb.Index : purge.Index, ComboRemoveAction.Type.PurgeBombCombo, null, affected.Count * 0.35f + 0.35f );
        t1Set.AddAction (crAction);

        for( int i = 0; i < affected.Count; i++ )
        {
            GameTile gt = Globals.Grid.GetGameTileAt ( affected [i] );

            int index = affected [i];

            // Each pick gets its own group, played now and delayed by 0.35s per position, so three
            // picks land at 0s, 0.35s and 0.7s.
            ActionGroup fallSequence = Game.Instance.TileActions.CreateGroup ( "fall" );
            ActionSet fallWait = fallSequence.AddActionSet ( string.Empty );
            fallWait.AddAction ( new SpecialAction ( SpecialAction.Type.Wait, i * 0.35f ) );
            GetFlowerFallActions ( gt, 0f, fallSequence, GameTileType.Box, BoostType.Bomb );
            fallSequence.SetCallback ( () => {
                // The callback captures the shared affected list, so each landing signals all
                // picked indices, with a fixed count of 5 and that pick's index as the centre.
                Signal.Send ( SigType.Boost, new Boost ( affected, index, BoostType.ColorPurge, 5 ) );
            } );

            fallSequence.Play ();
        }

        ActionSet waitSet = actionGroup.AddActionSetToBack ( string.Empty );
        waitSet.AddAction ( new SpecialAction ( SpecialAction.Type.Wait, affected.Count * 0.35f + 0.35f ) );


        // GetBombActions appends its sets after the wait set, so the original bomb fires only once
        // all the picks have landed.
        List<int> returnables = GetBombActions ( bomb.Index, actionGroup, 1 );

        return returnables;
    }

    /// <summary>
    /// Same pick-and-drop scheme as GetPurgeBombActions, but picks avoid the row and column of
    /// lineTile and become LineClear tiles with a Cross boost. The original line clear then fires
    /// as a neutral cross.
    /// </summary>
    public static List<int> GetPurgeLineClearActions (GameTile purge, GameTile lineTile, int center, ActionGroup actionGroup)
    {
        List<int> crosses = Globals.Grid.GetIndicesAtRow ( Globals.Grid.GetRowOfIndex ( lineTile.Index ), 1, false );
        // The line tile is taken out of the row list before the column list is added, so it isn't
        // counted twice if both lists contain it.
        crosses.Remove ( lineTile.Index );
        crosses.AddRange ( Globals.Grid.GetIndicesAtCol ( Globals.Grid.GetColOfIndex( lineTile.Index ), 1, false ) );

        List<int> affected = new List<int>();

        List<int> all = Globals.Grid.GetAllColoredIndices( false, false );
        for( int i = 0; i < crosses.Count; i++ )
        {
            if( all.Contains ( crosses [i] ) )
            {
                all.Remove ( crosses [i] );
            }
        }

        for( int i = all.Count - 1; i >= 0; i-- )
        {
            if( Globals.Grid.IsUnTrapped ( all [i] ) == false )
            {
                all.RemoveAt ( i );
            }
        }

        while( all.Count > 0 && affected.Count < 3 )
        {
            int index = Random.Range ( 0, all.Count );
            int num = all [index];
            affected.Add ( num );
            all.Remove ( num );

            List<int> adj = Globals.Grid.GetIndicesAdjacent ( num );
            for( int j = 0; j < adj.Count; j++ )
            {
                if( all.Contains ( adj [j] ) )
                {
                    all.Remove ( adj [j] );
                }
            }
        }

        ActionSet t1Set = actionGroup.AddActionSet( string.Empty );
        UseBoost (t1Set, purge, lineTile );

        // This combo is queued with the PurgeBombCombo type and the same pick-based duration
        // formula as the bomb variant.
        ComboRemoveAction crAction = new ComboRemoveAction (center, purge.Index == center ? lineTile.Index : purge.Index, ComboRemoveAction.Type.PurgeBombCombo, null, affected.Count * 0.35f + 0.35f );
        t1Set.AddAction (crAction);

        for( int i = 0; i < affected.Count; i++ )
        {
            GameTile gt = Globals.Grid.GetGameTileAt ( affected [i] );

            int index = affected [i];

            ActionGroup fallSequence = Game.Instance.TileActions.CreateGroup ( "fall" );
            ActionSet fallWait = fallSequence.AddActionSet ( string.Empty );
            fallWait.AddAction ( new SpecialAction ( SpecialAction.Type.Wait, i * 0.35f ) );
            GetFlowerFallActions ( gt, 0f, fallSequence, GameTileType.LineClear, BoostType.Cross );
            fallSequence.SetCallback ( () => {
                Signal.Send ( SigType.Boost, new Boost ( affected, index, BoostType.ColorPurge, 5 ) );
            } );

            fallSequence.Play ();
        }

        ActionSet waitSet = actionGroup.AddActionSetToBack ( string.Empty );
        waitSet.AddAction ( new SpecialAction ( SpecialAction.Type.Wait, affected.Count * 0.35f + 0.35f ) );


        // GetNeutralLineClearActions appends its sets at the back, after the wait set, so the
        // cross fires once the picks have landed.
        List<int> returnables = GetNeutralLineClearActions ( lineTile.Index, actionGroup );

        return returnables;
    }

    /// <summary>
    /// Turns every tile of the line tile's colour into a random horizontal or vertical line boost,
    /// and then fires each one. The purge's own use and combo removal go in a separate group played
    /// at the end of this method. The replacement actions go in a set appended to the caller's
    /// group, and each replacement, when it completes, plays that tile's own boost group.
    /// </summary>
    public static List<int> GetPurgeColorLineClearActions (GameTile purge, GameTile line, int center, ActionGroup group)
    {
        GameTileType color = line.Type;
        ActionGroup replaceGroup = Game.Instance.TileActions.CreateGroup ( "PurgeColorLineClearRemoval" );

        ActionSet purgeSet = replaceGroup.AddActionSet( string.Empty );
        UseBoost (purgeSet, purge );

        ComboRemoveAction crAction = new ComboRemoveAction (center, purge.Index == center ? line.Index : purge.Index, ComboRemoveAction.Type.PurgeColorLineClearCombo );
        purgeSet.AddAction (crAction);

        // The Boost signal is sent with the unfiltered colour list and its count, before locked or
        // empty cells are filtered out.
        List<int> affected = Globals.Board.Grid.GetIndicesOfColor(color, false);
        Signal.Send(SigType.Boost, new Boost(affected, center, purge.Boost, affected.Count ));
        affected = Globals.Board.NullOrLockedFilter (affected);

        List<int> toRemove = new List<int>();

        ActionSet replaceSet = group.AddActionSetToBack();
        // Every target is locked before any line is built. The Locked check in the inner loop then
        // skips them, so one line doesn't remove a tile that is still waiting to fire its own
        // line.
        for (int i = 0; i < affected.Count; i++)
        {
            GameTile gt = Globals.Grid.GetGameTileAt(affected[i]);
            gt.Lock();
        }
        

        for( int i = 0; i < affected.Count; i++ )
        {
            GameTile gt = Globals.Grid.GetGameTileAt ( affected [i] );
            gt.CollectLetter ();
            int index = affected [i];
            int setIndex = i;
            // flip is 0–99, so each tile has an even chance of becoming horizontal or vertical.
            int flip = Random.Range ( 0, 100 );
            bool horz = flip < 50;

            ActionGroup boostedTileGroup = Game.Instance.TileActions.CreateGroup ( "PurgeColorLineClearBoosted" );

            ActionSet undoSet = boostedTileGroup.AddActionSet( string.Empty );
            ActionSet finalSet = boostedTileGroup.AddActionSetToBack( string.Empty );

            ReplaceTileAction action = new ReplaceTileAction ( affected [i], horz ? BoostType.Horz : BoostType.Vert, delegate () {
                boostedTileGroup.Play();
            } );
            replaceSet.AddAction ( action );

            // A trapped target takes one direct damage and is unlocked instead of firing a line.
            if (gt.Trapped)
            {
                Globals.Grid.ApplyDamage ( affected [i], DamageType.Direct, gt.Type, 1, replaceSet );
                gt.Unlock ();
            }
            else
            {
                List<int> potentials = new List<int> ();
                if (horz)
                {
                    potentials = Globals.Board.Grid.GetIndicesAtRow (
                    Globals.Board.Grid.GetRowOfIndex (index), index, true);
                }
                else
                {
                    potentials = Globals.Board.Grid.GetIndicesAtCol (
                    Globals.Board.Grid.GetColOfIndex (index), index, true);
                }

                // Bulk damage goes to the whole unfiltered line. The filtered line is added to the
                // returned list, and only plain, breakable, untrapped, unlocked tiles get a
                // removal action.
                Globals.Board.ApplyBulkDamage (potentials, DamageType.Boost, color, finalSet);
                potentials = Globals.Board.NullOrLockedFilter (potentials);
                toRemove .AddRange ( potentials );

                for (int j = 0; j < potentials.Count; j++)
                {
                    GameTile potential = Globals.Board.Grid.GetGameTileAt (potentials[j] );

                    if (potential == null || potential.Locked || potential.Trapped || Game.Instance.Tiles.IsBoostBreakable(potential.Type) == false)
                    {
                        continue;
                    }

                    if (potential.Boost != BoostType.None && potential.Boost != BoostType.Letter)
                    {
                        continue;
                    }

                    potential.Lock();
                    potential.CollectLetter();

                    int index2 = potentials[j];
                    finalSet.AddAction (new TileRemoveAction (potential, null));
                }

                // The boost animations are staggered 0.15s apart by loop position, which also
                // counts trapped targets; the fifth target (i = 4) starts at 0.6s.
                undoSet.Delay = setIndex * 0.15f;
                TileAction undoAction = new TileAction (gt, index, horz ? ActionType.BoostRemoveHorizontal : ActionType.BoostRemoveVertical, index, "HorizontalBoostAction");
                undoSet.AddAction (undoAction);

                // The firing tile itself becomes a butterfly at the end of its line, and its
                // object is destroyed in the callback.
                TileAction removeAction = new TileAction (gt, index, ActionType.BecomeButterflyInstant, index, "ColorPurged", 0.1f, delegate() {
                    Globals.Board.DestroyTileObject (gt, index, true);
                });
                finalSet.AddAction (removeAction);

                Globals.Board.RegisterActiveChainActionCallback ( boostedTileGroup );
            }

        }

        replaceGroup.Play ();
        // Returns the cells hit by the lines; the recoloured targets themselves are not included.
        return toRemove;
    }

    /// <summary>
    /// Clears the full column and the full row through index1. Row tagging runs second, so the
    /// crossing cell ends up with BoostedHitBy Horz. Returns an empty list if either tile is
    /// missing.
    /// </summary>
    public static List<int> GetDoubleColorLineClearActions (int index1, int index2, ActionGroup group)
    {
        GameTile gt1 = Globals.Grid.GetGameTileAt ( index1 );
        GameTile gt2 = Globals.Grid.GetGameTileAt ( index2 );
        if( gt1 == null || gt2 == null )
        {
            return new List<int>();
        }

        ActionSet t1Set = group.AddActionSet( string.Empty );
        UseBoost (t1Set, gt1, gt2);

        ComboRemoveAction crAction = new ComboRemoveAction (index1, index2, ComboRemoveAction.Type.DoubleColorLineClearCombo );
        t1Set.AddAction (crAction);

        List<int> vert = Globals.Board.Grid.GetIndicesAtCol ( Globals.Board.Grid.GetColOfIndex ( index1 ), index1, true );
        for( int i = 0; i < vert.Count; i++ )
        {
            GameTile gt = Globals.Board.Grid.GetGameTileAt ( vert [i] );
            if( gt != null )
            {
                gt.BoostedHitBy = BoostType.Vert;
            }
        }
        List<int> horz = Globals.Board.Grid.GetIndicesAtRow ( Globals.Board.Grid.GetRowOfIndex ( index1 ), index1, true );
        for( int i = 0; i < horz.Count; i++ )
        {
            GameTile gt = Globals.Board.Grid.GetGameTileAt ( horz [i] );
            if( gt != null )
            {
                gt.BoostedHitBy = BoostType.Horz;
            }
        }

        List<int> affected = new List<int>(vert );
        affected.AddRange ( horz );

        int fullCount = affected.Count;
        affected = Globals.Board.NullOrLockedFilter (affected);
        // The partner tile is taken out after filtering, so it gets no removal action from this
        // call and isn't returned.
        affected.Remove (index2);

        ActionSet removeSet = group.AddActionSetToBack ();
        RemoveBoostedTiles (affected, removeSet, BoostType.Horz, gt1.Type, index1, fullCount);

        return affected;
    }

    /// <summary>
    /// Hits every index on the board, with removal timed outward from center. No UseBoost call is
    /// made here; the ComboRemoveAction opens a set at the back of the group.
    /// </summary>
    public static List<int> GetBombLineClearActions (int center, int other, ActionGroup group)
    {
        List<int> boosted = Globals.Grid.GetAllIndicesOnBoard( center );
        boosted = Globals.Board.NullOrLockedFilter (boosted);

        ActionSet removeSet = group.AddActionSetToBack ();
        ComboRemoveAction crAction = new ComboRemoveAction (center, other, ComboRemoveAction.Type.BombLineClearCombo);
        removeSet.AddAction (crAction);

        ActionSet actionSet = group.AddActionSetToBack ();


        // Delays start at 0 and grow by 0.18s per grid unit of straight-line distance from center.
        RemoveBombComboWithDistanceDelay (boosted, actionSet, center, boosted.Count, 0f, 0.18f);

        ActionSet waitSet = group.AddActionSetToBack ();
        waitSet.AddAction (new SpecialAction (SpecialAction.Type.Wait, 0.5f));

        return boosted;
    }

    /// <summary>
    /// The radius-limited blast around bombIndex is delayed by how far the bomb lies from source,
    /// so bombs set off further away start later: distance 1 gives 0.3s, distance 4 gives 0.3 + 3 ×
    /// 0.12 = 0.66s.
    /// </summary>
    public static List<int> GetSoftBombActions(int source, int bombIndex, ActionSet actionSet, int radius)
    {
        List<int> boosted = new List<int>();
        boosted = Globals.Board.Grid.GetIndicesSurrounding(bombIndex, radius, true);
        int fullCount = boosted.Count;
        boosted = Globals.Board.NullOrLockedFilter(boosted);

        // When nothing survives the filter, it returns before any action is queued or the ring
        // effect is spawned.
        if (boosted.Count == 0)
        {
            return boosted;
        }

        int dist = Globals.Grid.GetOrthogonalDistanceBetween(source, bombIndex);
        float initialDelay = 0.3f + ((dist - 1) * 0.12f);
        RemoveBoostedTilesSequentially(boosted, actionSet, BoostType.Bomb, GameTileType.None, bombIndex, fullCount, initialDelay, 0.1f);

		var go = ResourceManager.Create("FX_SoftBombRingEffect", Globals.Grid.GetPositionOf(bombIndex));
		var effect = go.GetComponent<SoftBombEffect>();
		// The ring effect is timed to start 0.25s after the first removal.
		effect.Initialize(initialDelay + .25f);

        return boosted;
    }

    /// <summary>
    /// A Frozen obstacle under the bomb stops it: nothing is queued and an empty list is returned.
    /// </summary>
    public static List<int> GetBombActions (int bombIndex, ActionGroup actionGroup, int radius = 1)
    {
        ObstacleTile rock = Globals.Board.Grid.GetObstacleTileAt ( bombIndex );

        if (rock != null && rock.Type == BoardTileType.Frozen )
        {
            return new List<int>();
        }

        List<int> boosted = new List<int>();
        boosted = Globals.Board.Grid.GetIndicesSurrounding (bombIndex, radius, true);
        int fullCount = boosted.Count + 1;
        boosted = Globals.Board.NullOrLockedFilter (boosted);

        ActionSet removeSet = actionGroup.AddActionSetToBack ();
        GameTile bomb = Globals.Board.Grid.GetGameTileAt ( bombIndex );
        // The bomb is consumed and its combo removal queued before the empty check, so it goes off
        // even when no neighbour qualifies. The 0.3s wait is added only when something is removed.
        UseBoost( removeSet, bomb );
        removeSet.AddAction (new ComboRemoveAction (bombIndex, -1, ComboRemoveAction.Type.SimpleBomb));

        if (boosted.Count == 0)
        {
            return boosted;
        }

        ActionSet actionSet = actionGroup.AddActionSetToBack ();
        RemoveBoostedTiles (boosted, actionSet, BoostType.Bomb, GameTileType.None, bombIndex, fullCount);

        ActionSet waitSet = actionGroup.AddActionSetToBack ();
        waitSet.AddAction ( new SpecialAction ( SpecialAction.Type.Wait, 0.3f ) );

        return boosted;
    }

    /// <summary>
    /// Clears the surround of center together with center itself. Its removal is reported through a
    /// StarFall special action using the Guess boost type.
    /// </summary>
    public static List<int> BurstSurroundingTiles(int center, ActionGroup actionGroup, int radius)
    {
        GameTile removeTile = Globals.Grid.GetGameTileAt(center);
        // The centre tile is unlocked and added after filtering, so it stays in the list and
        // passes the Locked check in the loop.
        removeTile.Unlock();

        List<int> boosted = new List<int>();
        boosted = Globals.Board.Grid.GetIndicesSurrounding(center, radius, true);
        boosted = Globals.Board.NullOrLockedFilter(boosted);
        boosted.Add(center);

        int fullCount = boosted.Count;
        if (boosted.Count == 0)
        {
            return boosted;
        }

        ActionSet actionSet = actionGroup.AddActionSetToBack();

        List<int> removeList = new List<int>();

        for (int i = 0; i < boosted.Count; i++)
        {
            GameTile target = Globals.Board.Grid.GetGameTileAt(boosted[i]);

            if (target == null || target.Locked || Game.Instance.Tiles.IsBoostBreakable(target.Type) == false || target.Trapped)
            {
                // Positions, not indices, are recorded, in ascending order, so the later reverse
                // pass can remove them with RemoveAt.
                removeList.Add(i);
                continue;
            }

            if (target.Boost != BoostType.None && target.Boost != BoostType.Letter)
            {
                continue;
            }

            target.Lock();

            int index = boosted[i];
            actionSet.AddAction(new TileRemoveAction(target, null ));
        }

        // Bulk damage uses the list before pruning, so skipped cells still receive boost damage.
        Globals.Board.ApplyBulkDamage(boosted, DamageType.Boost, GameTileType.None, actionSet);

        // Removing from the highest position down keeps the lower positions valid: positions {0,2}
        // in {3,4,5} leave {4}.
        for (int i = removeList.Count - 1; i >= 0; i--)
        {
            boosted.RemoveAt(removeList[i]);
        }



        actionSet.AddAction(new SpecialAction(SpecialAction.Type.StarFall, new Boost(boosted, center, BoostType.Guess, boosted.Count)));

        ActionSet waitSet = actionGroup.AddActionSetToBack();
        waitSet.AddAction(new SpecialAction(SpecialAction.Type.Wait, 0.1f));

        return boosted;

    }

    /// <summary>
    /// Clears every tile of one colour. None or Wild is resolved to the most common boostable
    /// colour. A Frozen obstacle under the purge tile stops everything. Untrapped targets become
    /// butterflies and deal adjacent damage; only those are returned.
    /// </summary>
    public static List<int> GetColorPurgeActions (GameTile bomb, GameTileType type, ActionGroup actionGroup, GameTile swap = null)
    {
        ObstacleTile rock = Globals.Board.Grid.GetObstacleTileAt ( bomb.Index );

        if (rock != null && rock.Type == BoardTileType.Frozen )
        {
            return new List<int>();
        }

        ActionSet actionSet = actionGroup.AddActionSet( string.Empty );
        UseBoost (actionSet, bomb);

        ComboRemoveAction crAction = new ComboRemoveAction (bomb.Index, -1, ComboRemoveAction.Type.SimplePurge);
        actionSet.AddAction (crAction);

        if (type == GameTileType.None || type == GameTileType.Wild)
        {
            type = Globals.Grid.GetMostPrevelantBoostableGameTileType(GameTileType.Wild);
        }

        // When swapped with a wild tile, that tile and every other wild tile are rebuilt in the
        // chosen colour before targets are collected, so they are cleared with the rest.
        if (swap != null && swap.Type == GameTileType.Wild)
        {
            WildCardTile wildSwap = (WildCardTile)swap;

            if (wildSwap != null)
            {
                int wsIndex = wildSwap.Index;

                Globals.Board.DestroyTileObject(wildSwap, wsIndex, false);
                Globals.Board.CreateTileOnGrid(type, wsIndex);
            }

            List<int> others = Globals.Grid.GetIndicesOfColor(GameTileType.Wild, false);
            others.Add(wildSwap.Index);
            others = Globals.Board.NullOrLockedFilter(others);
            for (int i = 0; i < others.Count; i++)
            {
                GameTile other = Globals.Grid.GetGameTileAt(others[i]);

                Globals.Board.DestroyTileObject(other, others[i], false);
                Globals.Board.CreateTileOnGrid(type, others[i]);
            }
        }

        List<int> affected = Globals.Board.Grid.GetIndicesOfColor(type, false);
        affected = Globals.Board.NullOrLockedFilter(affected);
        int fullCount = affected.Count + 1;
        // The Boost signal is sent even when no target remains, and the purge tile's use and combo
        // removal are already queued by then.
        Signal.Send(SigType.Boost, new Boost(affected, bomb.Index, bomb.Boost, fullCount));

        if (affected.Count <= 0)
        {
            return affected;
        }

        // Direct damage covers trapped targets too; only untrapped ones go on to adjacent damage
        // and the butterfly step.
        Globals.Board.ApplyBulkDamage(affected, DamageType.Direct, type, actionSet);

        List<int> returnables = new List<int>();

        for (int i = 0; i < affected.Count; i++)
        {
            if (Globals.Grid.IsUnTrapped(affected[i]))
            {
                returnables.Add(affected[i]);
            }
        }

        if (returnables.Count <= 0)
        {
            return returnables;
        }

        Globals.Board.ApplyBulkDamage(Globals.Board.Grid.GetIndicesAdjacentToGroup(returnables), DamageType.Adjacent, GameTileType.None, actionSet);


        for (int i = 0; i < returnables.Count; i++)
        {
            GameTile gTile = Globals.Board.Grid.GetGameTileAt(returnables[i]);

            if (gTile == null)
            {
                continue;
            }

            if (gTile.Boost != BoostType.None && gTile.Boost != BoostType.Letter)
            {
                continue;
            }

            gTile.Lock();
            gTile.CollectLetter();

            int index = returnables[i];
            // bomb.Index is passed as the action's target index, so every butterfly action refers
            // back to the purge tile.
            TileAction action = new TileAction(gTile, index, ActionType.BecomeButterfly, bomb.Index, "ColorPurged");
            actionSet.AddAction(action);
        }

        return returnables;
    }

    /// <summary>
    /// Fires a single row and a single column through effectSource. It returns nothing and queues
    /// nothing when a Frozen obstacle sits there. Its boost set is appended at the back, after any
    /// sets the caller has already queued.
    /// </summary>
    public static List<int> GetNeutralLineClearActions (int effectSource, ActionGroup group)
    {
        ObstacleTile rock = Globals.Board.Grid.GetObstacleTileAt ( effectSource );

        if (rock != null && rock.Type == BoardTileType.Frozen )
        {
            return new List<int>();
        }

        List<int> affected = new List<int> ();
        affected.AddRange ( Globals.Board.Grid.GetIndicesAtRow ( Globals.Board.Grid.GetRowOfIndex ( effectSource ), effectSource, true ) );
        SetBoostHit (BoostType.Horz, affected);
        List<int> vert = new List<int> ();
        vert.AddRange ( Globals.Board.Grid.GetIndicesAtCol ( Globals.Board.Grid.GetColOfIndex( effectSource ), effectSource, true ) );
        // Column tagging runs second, so the source cell itself ends up tagged Vert.
        SetBoostHit (BoostType.Vert, vert);
        affected.AddRange(vert );

        int fullCount = affected.Count + 1;

        GameTile lineClear = Globals.Grid.GetGameTileAt ( effectSource );
        ActionSet t1Set = group.AddActionSetToBack ();
        UseBoost (t1Set, lineClear);

        ComboRemoveAction crAction = new ComboRemoveAction (effectSource, effectSource, ComboRemoveAction.Type.SimpleLineClear );
        t1Set.AddAction (crAction);

        ActionSet removeSet = group.AddActionSetToBack ();
        affected = Globals.Board.NullOrLockedFilter (affected);
        // Timing uses the line tile's own Boost and Type and is measured by orthogonal distance
        // from the source: 0.3s at distance 1, plus 0.12s per extra step.
        RemoveBoostedTilesSequentially (affected, removeSet, lineClear.Boost, lineClear.Type, effectSource, fullCount, 0.3f, 0.12f );

        ActionSet waitSet = group.AddActionSetToBack ();
        waitSet.AddAction (new SpecialAction (SpecialAction.Type.Wait, 0.5f));


        return affected;
    }

    /// <summary>
    /// triple clears a band of columns around index; otherwise only index's column. The boost tile
    /// is removed by a vertical boost animation that destroys its object on completion. Returns
    /// nothing for a Frozen obstacle or an empty cell.
    /// </summary>
    public static List<int> GetVertBoostActions(int index, ActionGroup group, bool triple = false)
    {
        ObstacleTile rock = Globals.Board.Grid.GetObstacleTileAt(index);

        if (rock != null && rock.Type == BoardTileType.Frozen)
        {
            return new List<int>();
        }

        GameTile boostedTile = Globals.Board.Grid.GetGameTileAt(index);

        if (boostedTile == null)
        {
            return new List<int>();
        }
        ActionSet interactionSet = group.AddActionSetToBack();

        UseBoost(interactionSet, boostedTile);

        List<int> boosted = new List<int>();

        if (boostedTile.BoostedHitBy == BoostType.Vert)
        {
            Debug.Log("[ActionGetter]: Vert boost: " + index + " hit by another vert, need to swap");
        }
        if (triple)
        {
            boosted = Globals.Board.Grid.GetIndicesAtCols(Globals.Board.Grid.GetColOfIndex(index), index, true);
        }
        else
        {
            boosted = Globals.Board.Grid.GetIndicesAtCol(Globals.Board.Grid.GetColOfIndex(index), index, true);
        }

        // The unfiltered count plus one is used as the Boost action's fullCount, taken before the
        // filter.
        int fullCount = boosted.Count + 1;
        SetBoostHit(BoostType.Vert, boosted);
        boosted = Globals.Board.NullOrLockedFilter(boosted);

        interactionSet.AddAction(new TileAction(boostedTile, index, ActionType.BoostRemoveVertical, index, "VerticalBoostAction", 0f, delegate()
        {
            Globals.Board.DestroyTileObject(boostedTile, index, true);
        }));

        ActionSet actionSet = group.AddActionSetToBack();
        RemoveBoostedTiles(boosted, actionSet, BoostType.Vert, boostedTile.Type, index, fullCount);

        ActionSet waitSet = group.AddActionSetToBack();
        waitSet.AddAction(new SpecialAction(SpecialAction.Type.Wait, 0.5f));
        return boosted;
    }

    /// <summary>
    /// Horizontal counterpart of GetVertBoostActions, using rows instead of columns and ending with
    /// a shorter 0.35s wait.
    /// </summary>
    public static List<int> GetHorzBoostActions(int index, ActionGroup group, bool triple = false)
    {
        ObstacleTile rock = Globals.Board.Grid.GetObstacleTileAt(index);

        if (rock != null && rock.Type == BoardTileType.Frozen)
        {
            return new List<int>();
        }

        GameTile boostedTile = Globals.Board.Grid.GetGameTileAt(index);

        if (boostedTile == null)
        {
            return new List<int>();
        }
        boostedTile.Lock();

        ActionSet interactionSet = group.AddActionSetToBack();
        UseBoost(interactionSet, boostedTile);
        List<int> boosted = new List<int>();
        if (triple)
        {
            boosted = Globals.Board.Grid.GetIndicesAtRows(Globals.Board.Grid.GetRowOfIndex(index), index, true);
        }
        else
        {
            boosted = Globals.Board.Grid.GetIndicesAtRow(Globals.Board.Grid.GetRowOfIndex(index), index, true);
        }

        int fullCount = boosted.Count + 1;
        SetBoostHit(BoostType.Horz, boosted);
        boosted = Globals.Board.NullOrLockedFilter(boosted);

        interactionSet.AddAction(new TileAction(boostedTile, index, ActionType.BoostRemoveHorizontal, index, "HorizontalBoostAction", 0f, delegate()
        {
            Globals.Board.DestroyTileObject(boostedTile, index, true);
        }));

        ActionSet actionSet = group.AddActionSetToBack();
        RemoveBoostedTiles(boosted, actionSet, BoostType.Horz, boostedTile.Type, index, fullCount);

        ActionSet waitSet = group.AddActionSetToBack();
        waitSet.AddAction(new SpecialAction(SpecialAction.Type.Wait, 0.35f));
        return boosted;
    }

    /// <summary>
    /// Fires a single column from a boost tile made by a match, and handles the match award when
    /// the tile's object is destroyed. It uses AddActionSet rather than AddActionSetToBack and
    /// doesn't call UseBoost, so the boost tile itself takes no direct damage here.
    /// </summary>
    public static List<int> GetVertBoostAndAwardActions(int index, ActionGroup group, MatchAward award)
    {
        GameTile boostedTile = Globals.Board.Grid.GetGameTileAt(index);

        if (boostedTile == null)
        {
            return new List<int>();
        }
        ActionSet interactionSet = group.AddActionSet();

        List<int> boosted = new List<int>();

        boosted = Globals.Board.Grid.GetIndicesAtCol(Globals.Board.Grid.GetColOfIndex(index), index, true);

        int fullCount = boosted.Count + 1;
        SetBoostHit(BoostType.Vert, boosted);
        boosted = Globals.Board.NullOrLockedFilter(boosted);

        // If the column leaves nothing after filtering, FlipBoostDirection supplies other indices,
        // and both the count and the filter are recomputed from them.
        if (boosted.Count == 0)
        {
            boosted.AddRange(Globals.Board.FlipBoostDirection(boostedTile));
            fullCount = boosted.Count + 1;
            boosted = Globals.Board.NullOrLockedFilter(boosted);
        }

        boostedTile.Lock();
        boostedTile.BoostUsed = true;
        interactionSet.AddAction(new TileAction(boostedTile, index, ActionType.BoostRemoveVertical, index, "VerticalBoostAction", 0f, delegate()
        {
            Globals.Board.DestroyTileObject(boostedTile, index, true);
            Game.Instance.CurrentLevel.Board.HandleAwardAction(award);
        }));

        ActionSet actionSet = group.AddActionSetToBack();
        RemoveBoostedTiles(boosted, actionSet, BoostType.Vert, boostedTile.Type, index, fullCount);

        ActionSet waitSet = group.AddActionSetToBack();
        waitSet.AddAction(new SpecialAction(SpecialAction.Type.Wait, 0.35f));
        return boosted;
    }


    /// <summary>
    /// Row counterpart of GetVertBoostAndAwardActions, with the same flip fallback and award
    /// handling.
    /// </summary>
    public static List<int> GetHorzBoostAndAwardActions(int index, ActionGroup group, MatchAward award)
    {
        GameTile boostedTile = Globals.Board.Grid.GetGameTileAt(index);

        if (boostedTile == null)
        {
            return new List<int>();
        }
        ActionSet interactionSet = group.AddActionSet();

        List<int> boosted = new List<int>();

        boosted = Globals.Board.Grid.GetIndicesAtRow(Globals.Board.Grid.GetRowOfIndex(index), index, true);

        int fullCount = boosted.Count + 1;
        SetBoostHit(BoostType.Horz, boosted);
        boosted = Globals.Board.NullOrLockedFilter(boosted);

        if (boosted.Count == 0)
        {
            boosted.AddRange(Globals.Board.FlipBoostDirection(boostedTile));
            fullCount = boosted.Count + 1;
            boosted = Globals.Board.NullOrLockedFilter(boosted);
        }

        boostedTile.Lock();
        boostedTile.BoostUsed = true;
        interactionSet.AddAction(new TileAction(boostedTile, index, ActionType.BoostRemoveHorizontal, index, "HorizontalBoostAction", 0f, delegate()
        {
            Globals.Board.DestroyTileObject(boostedTile, index, true);
            Game.Instance.CurrentLevel.Board.HandleAwardAction(award);
        }));

        ActionSet actionSet = group.AddActionSetToBack();
        RemoveBoostedTiles(boosted, actionSet, BoostType.Horz, boostedTile.Type, index, fullCount);

        ActionSet waitSet = group.AddActionSetToBack();
        waitSet.AddAction(new SpecialAction(SpecialAction.Type.Wait, 0.35f));
        return boosted;
    }

    /// <summary>
    /// Fires every unused boost found in affected, each in its own group, and recurses into the
    /// cells each boost hits. Groups are built at once but played after chainCount × 0.6s, taken
    /// before the increment: depth 0 plays at once as "ChainReaction1", and its results play at
    /// 0.6s as "ChainReaction2". Recursion stops at depth 30 with a warning.
    /// </summary>
    public static void GetChainReactionActions (int chainCount, List<int> affected)
    {
        List<int> activeIndices = new List<int>();
        float timer = chainCount * 0.6f;
        chainCount++;

        for( int i = 0; i < affected.Count; i++ )
        {
            activeIndices.Clear ();
            int index = affected [i];

            GameTile gTile = Globals.Grid.GetGameTileAt ( index );

            // ChainEvaluate marks a tile as handled, so a cell reached from several boosts fires
            // at most once.
            if ( gTile == null || gTile.ChainEvaluate == true )
            {
                continue;
            }
            gTile.ChainEvaluate = true;

            // The tile is marked before this check, so plain, Letter and already-used tiles are
            // skipped for the rest of the chain too.
            if (gTile.Boost == BoostType.None || gTile.Boost == BoostType.Letter || gTile.BoostUsed == true )
            {
                continue;
            }

            ActionGroup chainActionGroup = Game.Instance.TileActions.CreateGroup ("ChainReaction" + chainCount);
            // Building the group now locks tiles and sets BoostUsed at once, even though the group
            // plays only after the Wait.
            activeIndices.AddRange ( GetChainBoostActions( affected [i], chainActionGroup ));
            Game.Instance.CurrentLevel.Board.RegisterActiveChainActionCallback ( chainActionGroup );
            Wait.For ( timer, delegate() {
                chainActionGroup.Play ();
            }, true );


            // activeIndices is cleared at the top of each pass, so each recursive call receives
            // only the cells hit by this one boost.
            if( activeIndices.Count > 0 && chainCount < 30 )
            {
                GetChainReactionActions ( chainCount, activeIndices );
            }
            else if( chainCount > 29 )
            {
                Logger.Log ( "GetChainReactionActions Caught in larger than 30 loop", LogType.Warning );
            }
        }
    }

    /// <summary>
    /// Builds the firing actions for one boost tile and returns the cells it hits. The checks run
    /// in a fixed order: ColorPurge, Bomb, any LineClear-type tile, Horz, Vert, then VShape. Any
    /// other boost returns an empty list. The group name gains a suffix naming the branch taken.
    /// </summary>
    public static List<int> GetChainBoostActions (int index, ActionGroup group)
    {
        GameTile gTile = Globals.Grid.GetGameTileAt ( index );

        if (gTile.Boost == BoostType.ColorPurge )
        {
            group.name = group.name + "-ColorPurge";
            // GameTileType.None makes GetColorPurgeActions pick the most common boostable colour.
            return GetColorPurgeActions ( gTile, GameTileType.None, group );
        }

        if (gTile.Boost == BoostType.Bomb )
        {
            group.name = group.name + "-Bomb";
            return GetBombActions ( index, group, 1 );
        }

        if( gTile.Type == GameTileType.LineClear )
        {
            group.name = group.name + "-NeutralLineClear" + gTile.Boost.ToString ();
            return GetNeutralLineClearActions ( index, group );
        }

        // A line boost hit along its own axis fires across it instead: Horz hit by Horz fires
        // vertically, and Vert hit by Vert fires horizontally.
        if (gTile.Boost == BoostType.Horz)
        {
            if (gTile.BoostedHitBy == BoostType.Horz)
            {
                group.name = group.name + "-VertLineClear";
                return GetVertBoostActions(index, group);
            }
            else
            {
                group.name = group.name + "-HorzLineClear";
                return GetHorzBoostActions(index, group);
            }

        }

        if (gTile.Boost == BoostType.Vert)
        {
            if (gTile.BoostedHitBy == BoostType.Vert)
            {
                group.name = group.name + "-HorzLineClear";
                return GetHorzBoostActions(index, group);
            }
            else
            {
                group.name = group.name + "-VertLineClear";
                return GetVertBoostActions(index, group);
            }

        }

        if (gTile.Boost == BoostType.VShape )
        {
            group.name = group.name + "-Cactus Clear";
            return GetStaticCactusBreakActions ( index, group, false );
        }

        return new List<int>();
    }

    /// <summary>
    /// Overwrites BoostedHitBy on every non-empty cell listed, so when cells are tagged twice the
    /// later call wins.
    /// </summary>
    public static void SetBoostHit ( BoostType boost, List<int> tiles )
    {
        for( int i = 0; i < tiles.Count; i++ )
        {
            GameTile gt = Globals.Grid.GetGameTileAt ( tiles [i] );

            if( gt != null )
            {
                gt.BoostedHitBy = boost;
            }
        }
    }

    /// <summary>
    /// Skips empty, locked or trapped cells. Locking each removed tile keeps later passes in the
    /// same settle from queuing it again.
    /// </summary>
    public static void GetRemovalActionsForMatchTiles (List<int> toRemove, ActionSet set)
    {
        for (int i = 0; i < toRemove.Count; i++)
        {
            GameTile gt = Globals.Grid.GetGameTileAt (toRemove [i]);
            if (gt == null || gt.Locked || gt.Trapped)
            {
                continue;
            }

            gt.Lock ();
            gt.CollectLetter ();

            int index = toRemove [i];
            set.AddAction (new TileRemoveAction (gt));
        }
    }

    /// <summary>
    /// For each award: a plain award tile is removed and its award handled when the removal
    /// completes. An award tile that is also in toBoost is fired as a line boost, and the award is
    /// handled when that boost tile is destroyed. Any other boost tiles in toBoost are then fired.
    /// Returns every index hit, for chain reactions.
    /// </summary>
    public static List<int> GetAwardActionsForMatchTiles (List<MatchAward> toAward, List<int> toBoost, ActionSet set)
    {
        List<int> activeBoosters = new List<int>();

        for (int i = 0; i < toAward.Count; i++)
        {

            GameTile gt = Globals.Grid.GetGameTileAt (toAward[i].Index);
            if (gt == null || gt.Locked)
            {
                continue;
            }

            if (!toBoost.Contains(toAward[i].Index))
            {
                gt.Lock();
                gt.CollectLetter();

                MatchAward ma = toAward[i];
                set.AddAction(new TileRemoveAction(gt, delegate () {
                    Game.Instance.CurrentLevel.Board.HandleAwardAction(ma);
                }));

            }

            else
            {
                // Taking the index out of the caller's toBoost list stops the second loop from
                // firing it a second time.
                toBoost.Remove(toAward[i].Index);

                ActionGroup boostResultGroup = Game.Instance.TileActions.CreateGroup("ProcessMatchesAwardActionsGroup");


                // Any boost that isn't Horz is fired vertically, here and in the second loop.
                if( gt.Boost == BoostType.Horz )
                {
                    activeBoosters.AddRange(GetHorzBoostAndAwardActions(toAward[i].Index, boostResultGroup, toAward[i]));
                }
                else
                {
                    activeBoosters.AddRange(GetVertBoostAndAwardActions(toAward[i].Index, boostResultGroup, toAward[i]));
                }

                Game.Instance.CurrentLevel.Board.RegisterActiveChainActionCallback ( boostResultGroup );
                boostResultGroup.Play();
            }
        }


        for (int i = 0; i < toBoost.Count; i++)
        {
            GameTile gt = Globals.Grid.GetGameTileAt(toBoost[i]);
            if (gt == null || gt.Locked || gt.Trapped)
            {
                continue;
            }

            ActionGroup boostResultGroup = Game.Instance.TileActions.CreateGroup("ProcessMatchesBoostActionsGroup");

            if( gt.Boost == BoostType.Horz )
            {
                activeBoosters.AddRange(GetHorzBoostActions(toBoost[i], boostResultGroup));
            }
            else
            {
                activeBoosters.AddRange(GetVertBoostActions(toBoost[i], boostResultGroup));
            }

            Game.Instance.CurrentLevel.Board.RegisterActiveChainActionCallback ( boostResultGroup );
            boostResultGroup.Play();
        }

        return activeBoosters;
    }

    /// <summary>
    /// Re-colours the board's coloured tiles, leaving Wild tiles out, from a shuffled type list. It
    /// returns false and queues nothing when GetShuffledTilesList returns null.
    /// </summary>
    public static bool ShuffleBoardTiles (ActionGroup ag)
    {
        Dictionary<int, GameTileType> shuffle = new Dictionary<int, GameTileType> ();

        List<int> all = Globals.Grid.GetAllColoredIndices( true, true );
        List<int> free = Globals.Grid.FilterOutTileTypes ( all, GameTileType.Wild );

        List<int> untrapped = new List<int> ();

        for( int i = 0; i < all.Count; i++ )
        {
            if( Globals.Grid.GetGameTileAt(all [i] ).Trapped )
            {
                untrapped.Add ( all [i] );
            }
        }

        List<GameTileType> types = Globals.Board.GetShuffledTilesList (all, untrapped );

        if( types == null )
        {
            return false;
        }

        // Pairs each non-wild index with the type at the same position, so the shuffled list must
        // have at least as many entries as free.
        for( int i = 0; i < free.Count; i++ )
        {
            shuffle.Add( free [i], types [i] );
        }

        ActionSet set = ag.AddActionSetToBack( );
        // Colour changes roll across the board by column, 0.15s per column: column 0 changes at
        // once, column 4 at 0.6s.
        for( int i = 0; i < Globals.Grid.Width; i++ )
        {
            List<int> inX = Globals.Grid.GetIndicesAtCol ( i, -1, false );
            for( int j = 0; j < inX.Count; j++ )
            {
                if( shuffle.ContainsKey ( inX [j] ) )
                {
                    ColorChangeAction action = new ColorChangeAction ( inX [j], shuffle [inX [j]], null, 0.15f * i );
                    set.AddAction ( action );
                }
            }
        }

        return true;
    }

	public static void GetHintActions (GameTile t1, GameTile t2, ActionSet set)
	{
        set.AddAction(new TileHintAction(t1, t2));
    }

    /// <summary>
    /// Every listed cell is assumed to hold a tile; each is locked and its letter collected before
    /// its sink action is queued.
    /// </summary>
    public static void GetSinkableActions (List<int> sinkables, ActionSet actionSet)
    {
        for (int i = 0; i < sinkables.Count; i++)
        {
            GameTile gt = Globals.Grid.GetGameTileAt (sinkables [i]);
            gt.Lock ();
            gt.CollectLetter ();

            TileSinkAction act = new TileSinkAction (gt);
            actionSet.AddAction (act);
        }
    }

    public static void GetCactusBloomAcitons (List<int> cactusBlooms, ActionSet actionSet)
    {
        for (int i = 0; i < cactusBlooms.Count; i++)
        {
            GameTile gt = Globals.Grid.GetGameTileAt (cactusBlooms [i]);
            gt.Lock ();
            gt.CollectLetter ();

            CactusBloomAction act = new CactusBloomAction (gt);
            actionSet.AddAction (act);
        }
    }

    public static void GetSingleCactusBloomAction (int cactus, ActionGroup actionGroup)
    {
        ActionSet actionSet = actionGroup.AddActionSet();

        GameTile gt = Globals.Grid.GetGameTileAt ( cactus );
        gt.Lock();
        gt.CollectLetter();

        CactusBloomAction act = new CactusBloomAction (gt);
        actionSet.AddAction (act);

    }

    /// <summary>
    /// Fires each listed boost in its own group, staggered by a 0.5s wait per list position, and
    /// calls endAction once every fired group has finished. Example: boosts [Bomb, Letter, Vert]
    /// give waits of 0s and 1.0s; the Letter entry is skipped.
    /// </summary>
    public static void RunBurstAllBoostsActions(List<GameTile> boosts, System.Action endAction)
    {
        // The counter is reset here, so starting a new burst while an earlier one is still pending
        // loses the earlier count.
        pendingBoostCount = 0;

        for (int i = 0; i < boosts.Count; i++)
        {
            ActionGroup ag = Game.Instance.TileActions.CreateGroup("BoostBurst: " + boosts[i].Boost);
            ActionSet set = ag.AddActionSet();
            set.AddAction(new SpecialAction(SpecialAction.Type.Wait, i * 0.5f));

            switch (boosts[i].Boost)
            {
                case BoostType.ColorPurge:
                    GameTileType type = Globals.Grid.GetMostPrevelantBoostableGameTileType();
                    GetColorPurgeActions(boosts[i], type, ag);
                    break;

                case BoostType.Cross:
                    GetNeutralLineClearActions(boosts[i].Index, ag);
                    break;

                case BoostType.Bomb:
                    GetBombActions(boosts[i].Index, ag, 1);
                    break;

                case BoostType.Horz:
                    GetHorzBoostActions(boosts[i].Index, ag);
                    break;

                case BoostType.Vert:
                    GetVertBoostActions(boosts[i].Index, ag);
                    break;

                case BoostType.VShape:
                    GetStaticCactusBreakActions(boosts[i].Index, ag, true);
                    break;

                // Unsupported boosts hit continue, so they are neither counted nor played and
                // don't hold up endAction.
                default:
                    continue;
            }

            RegisterAllBoostBurst(ag, endAction);
            ag.Play();
        }

    }

    /// <summary>
    /// Counts the group as pending before it plays. When its callback runs, the count drops, and
    /// endAction runs only from the callback that brings it to zero. Example: two groups count up
    /// to 2, the first finish leaves 1 and does nothing, and the second reaches 0 and triggers
    /// endAction.
    /// </summary>
    public static void RegisterAllBoostBurst(ActionGroup group, System.Action endAction)
    {
        pendingBoostCount++;

        group.SetCallback(delegate ()
        {
            pendingBoostCount--;

            // If the cascade dropped tiles, endAction waits for a one-shot BoardSettled signal;
            // otherwise the board is already settled and endAction is called directly.
            if (CascadeUtil.CascadeTiles())
            {
                if (pendingBoostCount == 0)
                {
                    Signal.OneShot(SigType.BoardSettled, new Callback(delegate ()
                    {
                        if (endAction != null)
                        {
                            endAction();
                        }
                    }), true);
                }
            }
            else
            {
                Logger.Log("Cascade Ran but there were no tiles to drop. board is settled.");

                if (pendingBoostCount == 0 && endAction != null)
                {
                    endAction();
                }
            }
        });
    }

    /// <summary>
    /// Replaces the target tile with a random boost, each with a 1 in 4 chance: a Cross LineClear,
    /// a Box Bomb, or a Horz or Vert line that keeps the tile's colour. Returns targetIndex.
    /// </summary>
    public static int PlaceRemainingMoveRewardAction (int targetIndex, ActionGroup group)
    {
        GameTile gt = Globals.Grid.GetGameTileAt ( targetIndex );
        gt.Lock ();

        ActionSet replaceSet = group.AddActionSetToBack ();

        int boostType = Random.Range( 0, 4 );

        if (boostType == 0)
        {
            replaceSet.AddAction(new ReplaceTileAction(targetIndex, GameTileType.LineClear, BoostType.Cross ));
        }
        else if( boostType == 1 )
        {
            replaceSet.AddAction(new ReplaceTileAction(targetIndex, GameTileType.Box, BoostType.Bomb ));
        }
        else if( boostType == 2 )
        {
            replaceSet.AddAction ( new ReplaceTileAction ( targetIndex, gt.Type, BoostType.Horz ) );
        }
        else
        {
            replaceSet.AddAction ( new ReplaceTileAction ( targetIndex, gt.Type, BoostType.Vert ) );
        }

        ActionSet waitSet = group.AddActionSetToBack ();
        waitSet.AddAction (new SpecialAction (SpecialAction.Type.Wait, 0.5f));
        return targetIndex;
    }

    /// <summary>
    /// Same dispatch as RunBurstAllBoostsActions without the VShape case; any other boost queues
    /// nothing.
    /// </summary>
    public static void GetBurstABoostActions (GameTile gt, ActionGroup group)
    {
        int index = gt.Index;

        switch (gt.Boost)
        {
            case BoostType.ColorPurge:
                GameTileType type = Globals.Grid.GetMostPrevelantBoostableGameTileType();
                GetColorPurgeActions(gt, type, group);
                break;

            case BoostType.Cross:
                GetNeutralLineClearActions(index, group);
                break;

            case BoostType.Bomb:
                GetBombActions(index, group, 1);
                break;

            case BoostType.Horz:
                GetHorzBoostActions(index, group);
                break;

            case BoostType.Vert:
                GetVertBoostActions(index, group);
                break;
        }
    }

    public static void GetMoveRewardFallActions (GameTile tile, ActionGroup group)
    {
        ActionSet set = group.AddActionSetToBack ();
        tile.Lock ();

        TileAction action = new TileAction ( tile, tile.Index, ActionType.EndStarFall, tile.Index, "bounce Star Fall Target" );
        set.AddAction ( action );
    }

    public static void GetBlossomCollectActions ( GameTile tile, ActionGroup actionGroup )
    {
        ActionSet actionSet = actionGroup.AddActionSet ();
        actionSet.AddAction ( new BlossomCollectAction ( tile ) );
    }

    public static void GetBlossomBreakActions ( GameTile tile, ActionGroup actionGroup )
    {
        ActionSet actionSet = actionGroup.AddActionSet ();
        actionSet.AddAction ( new BlossomBreakAction ( tile ) );
    }

    /// <summary>
    /// The cactus break and the CactusHitAction at its index go in separate back sets, followed by
    /// a 0.3s wait.
    /// </summary>
    public static void GetFallingCactusBreakActions (int cactusIndex, ActionGroup actionGroup, bool quick)
    {
        GameTile gt = Globals.Board.Grid.GetGameTileAt(cactusIndex);


        ActionSet clearSet = actionGroup.AddActionSetToBack();
        gt.Lock ();
        clearSet.AddAction (new CactusBreakAction (gt, quick));

        ActionSet bumpSet = actionGroup.AddActionSetToBack ();
        bumpSet.AddAction (new CactusHitAction (gt.Index, quick));

        ActionSet waitSet = actionGroup.AddActionSetToBack ();
        waitSet.AddAction (new SpecialAction (SpecialAction.Type.Wait, 0.3f));
    }

    /// <summary>
    /// Locks the cactus and queues its break even when its V pattern holds no removable cell. Cells
    /// in the pattern are removed with timing measured from the cactus: 0.2s at distance 1, plus
    /// 0.075s per extra step.
    /// </summary>
    public static List<int> GetStaticCactusBreakActions (int cactusIndex, ActionGroup actionGroup, bool quick)
    {
        GameTile gt = Globals.Board.Grid.GetGameTileAt(cactusIndex);
        List<int> boosted = Globals.Grid.GetVPattern ( cactusIndex );
        boosted = Globals.Board.NullOrLockedFilter ( boosted );

        ActionSet clearSet = actionGroup.AddActionSetToBack ();
        gt.Lock ();
        clearSet.AddAction ( new CactusBreakAction ( gt, quick ) );

        if( boosted.Count == 0 )
        {
            return boosted;
        }

        ActionSet removeSet = actionGroup.AddActionSetToBack();
        RemoveBoostedTilesSequentially ( boosted, removeSet, BoostType.VShape, GameTileType.Cactus, cactusIndex, boosted.Count, 0.2f, 0.075f );

        ActionSet waitSet = actionGroup.AddActionSetToBack ();
        waitSet.AddAction (new SpecialAction (SpecialAction.Type.Wait, 0.6f));


        return boosted;
    }

    public static void GetVirusReplaceActions (GameTile toRemove, ActionGroup aGroup)
    {
        ReplaceTileAction replaceAction = new ReplaceTileAction (Globals.Grid.GetIndexAt (toRemove), ReplaceTileAction.Type.Virus);
        ActionSet set = aGroup.AddActionSet ();
        set.AddAction ( replaceAction );
    }

    /// <summary>
    /// Removes the consumer obstacle, then clears its adjacent cells, reported as a Cross boost
    /// with the unfiltered count.
    /// </summary>
    public static List<int> GetConsumerRewardActions (ConsumerObstacle obstacle, ActionGroup group)
    {
        int index = obstacle.Index;

        ActionSet rewardSet = group.AddActionSetToBack();
        WildFlowerRemoveAction wfAction = new WildFlowerRemoveAction (obstacle);
        rewardSet.AddAction (wfAction);

        List<int> boosted = Globals.Grid.GetIndicesAdjacent ( index );
        ActionSet actionSet = group.AddActionSetToBack();

        int fullCount = boosted.Count;
        boosted = Globals.Board.NullOrLockedFilter ( boosted );
        RemoveBoostedTiles (boosted, actionSet, BoostType.Cross, GameTileType.None, index, fullCount);

        return boosted;
    }

    public static List<int> GetConsumerRewardAndRemoveActions (ConsumerObstacle obstacle, ActionGroup group)
    {
        int index = obstacle.Index;

        ActionSet rewardSet = group.AddActionSetToBack();
        WildFlowerRemoveAction wfAction = new WildFlowerRemoveAction (obstacle);
        rewardSet.AddAction (wfAction);

        List<int> boosted = Globals.Grid.GetIndicesAdjacent ( index );
        ActionSet actionSet = group.AddActionSetToBack();

        int fullCount = boosted.Count;
        boosted = Globals.Board.NullOrLockedFilter ( boosted );
        RemoveBoostedTiles (boosted, actionSet, BoostType.Cross, GameTileType.None, index, fullCount);

        return boosted;
    }

    /// <summary>
    /// Each letter placement gets its own set, appended in order.
    /// </summary>
    public static void GetLetterPlaceActions (int count, ActionGroup group)
    {
        for( int i = 0; i < count; i++ )
        {
            ActionSet set = group.AddActionSetToBack ();
            PlaceSolveLetterAction action = new PlaceSolveLetterAction ();
            set.AddAction ( action );
        }
    }

    /// <summary>
    /// Empty or locked cells are ignored. Otherwise the tile is removed and its cell also takes one
    /// direct damage in the same set.
    /// </summary>
    public static void GetTileBreakPowerActions ( int index, ActionGroup group )
    {
        GameTile gt = Globals.Grid.GetGameTileAt ( index );

        if( gt == null || gt.Locked )
        {
            return;
        }

        ActionSet set = group.AddActionSetToBack ();
        gt.Lock ();
        gt.CollectLetter ();

        set.AddAction ( new TileRemoveAction ( gt ) );
        Globals.Grid.ApplyDamage ( index, DamageType.Direct, GameTileType.None, 1, set );
    }

    /// <summary>
    /// The lightning object is placed at the cell's position and destroyed after 3 seconds by
    /// Wait.For.
    /// </summary>
    public static void GetTileBreakPowerSpecialEffect (int index, ActionGroup group)
    {
        Vector3 position = Globals.Grid.GetPositionOf(index);
        GameObject lightning = ResourceManager.Create("FX_lightningStrike");
        lightning.transform.position = position;

        Wait.For (3f, delegate() {
            GameObject.Destroy (lightning);
        }, true);
    }

    /// <summary>
    /// After the star fall animation, every coloured neighbour is recoloured to the landing tile's
    /// type with no delay, and then a wait of the given delay follows.
    /// </summary>
    public static void GetStarFallActions (GameTile tile, float delay, ActionGroup group)
    {
        ActionSet star = group.AddActionSetToBack ();
        TileAction action = new TileAction ( tile, tile.Index, ActionType.StarFall, tile.Index, "bounce Star Fall Target" );
        star.AddAction ( action );

        ActionSet colorChange = group.AddActionSetToBack ();
        List<int> adjacents = Globals.Grid.GetColoredIndicesAdjacent ( tile.Index );
        for( int i = 0; i < adjacents.Count; i++ )
        {
            GameTile gtAdj = Globals.Grid.GetGameTileAt ( adjacents [i] );
            ColorChangeAction ccAction = new ColorChangeAction (gtAdj.Index, tile.Type, null, 0f);
            colorChange.AddAction (ccAction);
        }

        ActionSet waitSet = group.AddActionSetToBack ();
        waitSet.AddAction ( new SpecialAction ( SpecialAction.Type.Wait, delay ) );
    }
    /// <summary>
    /// After the star fall, the tile at the same index is replaced with the given type and boost,
    /// followed by the given wait.
    /// </summary>
    public static void GetFlowerFallActions (GameTile tile, float delay, ActionGroup group, GameTileType type, BoostType boostType)
    {
        ActionSet star = group.AddActionSetToBack ();
        TileAction action = new TileAction (tile, tile.Index, ActionType.StarFall, tile.Index, "bounce Star Fall Target");
        star.AddAction (action);

        ActionSet replaceSet = group.AddActionSetToBack ();
        GameTile gtAdj = Globals.Grid.GetGameTileAt (tile.Index);
        ReplaceTileAction replaceAction = new ReplaceTileAction (gtAdj.Index, type, boostType);
        replaceSet.AddAction (replaceAction);

        ActionSet waitSet = group.AddActionSetToBack ();
        waitSet.AddAction (new SpecialAction (SpecialAction.Type.Wait, delay));
    }

    /// <summary>
    /// remove[0] is used as the centre, so the list must not be empty. The water-drag power uses
    /// splash removals and direct damage; other powers use normal removal and boost damage. The
    /// power's highlight is finished and the power completed once the removal set finishes.
    /// </summary>
    public static void GetDragRemovalActions (List<int> remove, ActionGroup group, BaseGamePowerup power)
    {
        ActionSet removeSet = group.AddActionSetToBack ();

        if (power.Type == PowerUpType.PowerDrag)
        {
            RemoveBoostedTiles (remove, removeSet, BoostType.WaterDrag, GameTileType.None, remove [0], remove.Count);
        }
        else
        {
            RemoveBoostedTiles (remove, removeSet, BoostType.Normal, GameTileType.None, remove [0], remove.Count);
        }

        removeSet.AddCallback ( () => {
            power.FinishHighlight ();
            power.Complete ();
        } );

        ActionSet waitSet = group.AddActionSetToBack ();
        waitSet.AddAction (new SpecialAction (SpecialAction.Type.Wait, 0.5f));
    }

    /// <summary>
    /// Queues removal for each plain, breakable, untrapped, unlocked cell and bulk damage for all
    /// listed cells. It then prunes the list in place to the cells it could act on and closes with
    /// a Boost special action. Boost tiles are locked but not removed, and they stay in the list so
    /// chain reactions can fire them.
    /// </summary>
    private static void RemoveBoostedTiles (List<int> boosted, ActionSet set, BoostType type, GameTileType boostColor, int centerIndex, int fullCount )
    {
        List<int> removeList = new List<int>();

        for( int i = 0; i < boosted.Count; i++ )
        {
            GameTile removeTile = Globals.Board.Grid.GetGameTileAt ( boosted [i] );

            if( removeTile == null || removeTile.Locked || Game.Instance.Tiles.IsBoostBreakable(removeTile.Type) == false || removeTile.Trapped )
            {
                removeList.Add ( i );
                continue;
            }

            removeTile.Lock ();

            // Boost tiles are locked before this check, so later filters skip them until the chain
            // reaction fires them.
            if( removeTile.Boost != BoostType.None && removeTile.Boost != BoostType.Letter )
            {
                continue;
            }

            int index = boosted [i];
            if (type == BoostType.WaterDrag)
            {
                set.AddAction(new TileSplashRemoveAction(removeTile));
            }
            else if (removeTile.Type == GameTileType.Blossom)
            {
                set.AddAction(new BlossomDestroyAction(removeTile));
            }
            else
            {
                set.AddAction(new TileRemoveAction(removeTile));
            }

        }

        // Bulk damage runs before pruning, so cells skipped above, such as trapped ones, still
        // take damage.
        if (type == BoostType.WaterDrag)
        {
            Globals.Board.ApplyBulkDamage(boosted, DamageType.Direct, boostColor, set);
        }
        else
        {
            Globals.Board.ApplyBulkDamage(boosted, DamageType.Boost, boostColor, set);
        }

        // The list is the caller's own and shrinks in place. Removing recorded positions from the
        // highest down keeps the others valid: positions {1,3} in {8,9,10,11} leave {8,10}.
        for( int i = removeList.Count - 1; i >= 0; i-- )
        {
            boosted.RemoveAt ( removeList [i] );
        }

        set.AddAction ( new SpecialAction ( SpecialAction.Type.Boost, new Boost ( boosted, centerIndex, type, fullCount ) ) );
    }

    /// <summary>
    /// Like RemoveBoostedTiles, but every listed cell, skipped or not, gets a BoostDamageAction
    /// delayed by initialDelay + (orthogonal distance − 1) × incrementalDelay. Removals use the
    /// same delay. No bulk damage is applied.
    /// </summary>
    private static void RemoveBoostedTilesSequentially (List<int> boosted, ActionSet set, BoostType type, GameTileType boostColor, int centerIndex, int fullCount, float initialDelay, float incrementalDelay)
    {
        List<int> removeList = new List<int>();

        for( int i = 0; i < boosted.Count; i++ )
        {
            GameTile removeTile = Globals.Board.Grid.GetGameTileAt ( boosted [i] );

            int index = boosted [i];
            int dist = Globals.Grid.GetOrthogonalDistanceBetween ( centerIndex, index );
            // With initialDelay 0.3 and incrementalDelay 0.12, a cell at distance 1 waits 0.3s and
            // a cell at distance 4 waits 0.66s.
            float delay = initialDelay + ( ( dist - 1 ) * incrementalDelay );
            set.AddAction ( new TileAction ( index, ActionType.BoostDamageAction, delay ));


            if ( removeTile == null || removeTile.Locked || Game.Instance.Tiles.IsBoostBreakable(removeTile.Type) == false || removeTile.Trapped )
            {
                removeList.Add ( i );
                continue;
            }

            removeTile.Lock ();

            if( removeTile.Boost != BoostType.None && removeTile.Boost != BoostType.Letter )
            {
                continue;
            }

            if (removeTile.Type == GameTileType.Blossom)
            {
                set.AddAction(new BlossomDestroyAction(removeTile));
            }
            else
            {
                set.AddAction(new TileQuickRemoveAction(removeTile, delay));
            }
        }

        for( int i = removeList.Count - 1; i >= 0; i-- )
        {
            boosted.RemoveAt ( removeList [i] );
        }

        set.AddAction ( new SpecialAction ( SpecialAction.Type.Boost, new Boost ( boosted, centerIndex, type, fullCount ) ) );
    }

    /// <summary>
    /// Times each cell by straight-line world distance from the centre, scaled by 1 /
    /// InnerGridScale. Example: a world distance of 3 with scale 1.5 gives 2 units, which with
    /// incrementalDelay 0.18 means a 0.36s delay. The closing Boost action is always reported as a
    /// Bomb.
    /// </summary>
    private static void RemoveBombComboWithDistanceDelay (List<int> boosted, ActionSet set, int centerIndex, int fullCount, float initialDelay, float incrementalDelay)
    {
        List<int> removeList = new List<int> ();

        Vector3 c = Globals.Grid.GetPositionOf ( centerIndex );

        float innerGridMod = 1f / Game.Instance.InnerGridScale;
        float distance;

        for( int i = 0; i < boosted.Count; i++ )
        {
            GameTile removeTile = Globals.Board.Grid.GetGameTileAt ( boosted [i] );
            int index = boosted [i];

            distance = Vector2.Distance( c, Globals.Grid.GetPositionOf ( boosted [i] ) ) * innerGridMod;
            float delay = initialDelay + ( distance * incrementalDelay );
            set.AddAction ( new TileAction ( index, ActionType.BoostDamageAction, delay ) );

            if ( removeTile == null || removeTile.Locked || Game.Instance.Tiles.IsBoostBreakable(removeTile.Type) == false || removeTile.Trapped )
            {
                removeList.Add ( i );
                continue;
            }

            // Here boost tiles are skipped before locking, so they stay unlocked, unlike in the
            // other two removal helpers.
            if( removeTile.Boost != BoostType.None && removeTile.Boost != BoostType.Letter )
            {
                continue;
            }

            removeTile.Lock ();

            if (removeTile.Type == GameTileType.Blossom)
            {
                set.AddAction(new BlossomDestroyAction(removeTile));
            }
            else
            {
                set.AddAction(new TileSwellRemoveAction(removeTile, delay));
            }
        }

        for( int i = removeList.Count - 1; i >= 0; i-- )
        {
            boosted.RemoveAt ( removeList [i] );
        }

        set.AddAction ( new SpecialAction ( SpecialAction.Type.Boost, new Boost ( boosted, centerIndex, BoostType.Bomb, fullCount ) ) );
    }

    /// <summary>
    /// Each given tile is locked, marked BoostUsed, and takes one direct damage at its own index
    /// with its own type. BoostUsed keeps GetChainReactionActions from firing the tile again.
    /// </summary>
    private static void UseBoost (ActionSet set, GameTile t1, GameTile t2 = null)
    {
        t1.Lock ();
        t1.BoostUsed = true;
        Globals.Board.Grid.ApplyDamage ( t1.Index, DamageType.Direct, t1.Type, 1, set );

        if( t2 !=null )
        {
            t2.Lock ();
            t2.BoostUsed = true;
            Globals.Board.Grid.ApplyDamage ( t2.Index, DamageType.Direct, t2.Type, 1, set );
        }
    }

    /// <summary>
    /// Number of burst groups whose callback hasn't run yet. It is raised by RegisterAllBoostBurst,
    /// lowered in each group's callback, and reset by RunBurstAllBoostsActions.
    /// </summary>
    private static int pendingBoostCount;
}
