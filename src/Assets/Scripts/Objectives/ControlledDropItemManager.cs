/*
 * Keeps a level's drop trackers. There is one ControlledDropItem for each active, non-dispenser
 * spawn type with zero weight and a nonzero Max, plus two colour-letter trackers: normal letters
 * and hints. HintPhaseActive decides which of the two gets the counts, moves and removals.
 * GetItemsToDrop joins the pending mercy drop, drops held back from the last batch and each
 * tracker's new drops, then holds back anything beyond the batch size. HandleActivateSolve
 * switches over to the hint tracker.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ControlledDropItemManager
{
    /// <summary>
    /// mControlledTypes keeps the order in which types were added, so loops visit the trackers in
    /// the same order each time. Dictionary.Add throws on a repeated type.
    /// </summary>
    private Dictionary<GameTileType, ControlledDropItem> mDropItems = new Dictionary<GameTileType, ControlledDropItem>();
    private List<GameTileType> mControlledTypes = new List<GameTileType>();
    private ControlledDropItem mColorLetters;
    private ControlledDropItem mColorHints;
    /// <summary>
    /// Drops that did not fit in the previous batch; they go first in the next one.
    /// </summary>
    private List<GameTileType> mPriorityDrops = new List<GameTileType>();

    /// <summary>
    /// Set by a tracker when its gross move interval runs out; None means no drop is pending.
    /// </summary>
    public GameTileType MercyTile;
    public bool HintPhaseActive;

    public ControlledDropItemManager()
    {
    }

    public void Initialize(LevelData level)
    {
        List<SpawnData> spawnTiles = level.SpawnTiles;;

        for( int i = 0; i < spawnTiles.Count; ++i )
        {
            if( spawnTiles[i].IsDispenser )
                continue;

            if( !spawnTiles[i].Active )
                continue;

            // Weighted types are left out; only zero-weight types with a nonzero Max are throttled
            // here.
            if( spawnTiles[i].Weight != 0 )
                continue;

            if( spawnTiles[i].Max == 0 )
                continue;

            ControlledDropItem dItem = new ControlledDropItem(spawnTiles[i]);
            this.mDropItems.Add(spawnTiles[i].Type, dItem);
            this.mControlledTypes.Add(spawnTiles[i].Type);
        }

        SpawnData letter = new SpawnData();
        letter.Type = GameTileType.ColorLetter;
        // Normal letters are active only when the level allows more than zero in total.
        letter.Active = (level.GamePlay.LetterSpawnMaxTotal > 0);
        letter.Max = level.GamePlay.LetterSpawnMaxTotal;
        letter.MaxAtOnce = level.GamePlay.LetterSpawnMaxAtOnce;
        letter.NetTileInterval = level.GamePlay.LetterSpawnNetTileInterval;
        letter.GrossTileInterval = level.GamePlay.LetterSpawnGrossTileInterval;
        letter.NetInterval = level.GamePlay.LetterSpawnNetMovesInterval;
        letter.GrossInterval = level.GamePlay.LetterSpawnGrossMovesInterval;

        mColorLetters = new ControlledDropItem(letter);

        SpawnData hint = new SpawnData();
        hint.Type = GameTileType.ColorLetter;
        hint.Active = level.GamePlay.ColorLetterDrop;
        // Hints have a fixed total cap of 100.
        hint.Max = 100;
        hint.MaxAtOnce = level.GamePlay.ColorLetterMaxAtOnce;
        hint.NetTileInterval = level.GamePlay.ColorLetterNetTileInterval;
        hint.GrossTileInterval = level.GamePlay.ColorLetterGrossTileInterval;
        hint.NetInterval = level.GamePlay.ColorLetterNetMovesInterval;
        hint.GrossInterval = level.GamePlay.ColorLetterGrossMovesInterval;

        mColorHints = new ControlledDropItem(hint);
    }

    public void SetInitialCounts()
    {
        for ( int i = 0; i < mControlledTypes.Count; ++i )
        {
            mDropItems[mControlledTypes[i]].CountExisting();
        }

        if ( HintPhaseActive )
        {
            mColorHints.CountExisting();
        }
        else
        {
            mColorLetters.CountExisting();
        }
    }

    /// <summary>
    /// Controlled types are checked first. A letter on a colour tile only counts against the
    /// tracker of the current phase.
    /// </summary>
    public void RemoveTile(GameTile tile)
    {
        if( this.mDropItems.ContainsKey(tile.Type) )
        {
            this.mDropItems[tile.Type].ItemRemoved(1);
        }
        else if( tile.IsColorTile && tile.Letter != LetterType.None )
        {
            if ( HintPhaseActive )
            {
                 mColorHints.ItemRemoved(1);
            }
            else
            {
                mColorLetters.ItemRemoved(1);
            }
        }

        if( tile.Type == GameTileType.Item )
            GameCenterManager.Instance.IncrementAndReportProgress("<ACHIEVEMENT_ID_CONSUME_ITEM>");
        else if( tile.Type ==  GameTileType.ItemStrong  )
            GameCenterManager.Instance.IncrementAndReportProgress("<ACHIEVEMENT_ID_CONSUME_ITEM_STRONG>");
    }

    public void HandleMove()
    {
        for ( int i = 0; i < mControlledTypes.Count; ++i )
        {
            mDropItems[mControlledTypes[i]].HandleMove();
        }

        if ( HintPhaseActive )
        {
            mColorHints.HandleMove();
        }
        else
        {
            mColorLetters.HandleMove();
        }
    }

    /// <summary>
    /// Reaches only the controlled types; the colour-letter trackers never stop from an objective.
    /// </summary>
    public void ObjectiveMet(ObjectiveType obj)
    {
        GameTileType type = GameUtils.GetGameTileTypeFromObjectiveType(obj);
        if( type != GameTileType.None && mDropItems.ContainsKey(type))
        {
            mDropItems[type].ObjectiveMet();
        }
    }

    /// <summary>
    /// Each dispenser payload counts as one tile slot for every controlled type.
    /// </summary>
    public void TallyDispenserPayload()
    {
        for( int i = 0; i < this.mControlledTypes.Count; ++i )
        {
            this.mDropItems[this.mControlledTypes[i]].TallyOtherItemDrops(1);
        }
    }

    /// <summary>
    /// Example: newDropCount 2, MercyTile Item, held-back [ItemStrong], and the Item tracker drops
    /// once more. That gives [Item, ItemStrong, Item], and the last Item is held back. A mercy type
    /// with no tracker is cleared without a drop. Held-back items are stored in reverse order.
    /// </summary>
    public List<GameTileType> GetItemsToDrop(int newDropCount)
    {
        List<GameTileType> drops = new List<GameTileType>();

        if (this.MercyTile != GameTileType.None)
        {
            if (this.mDropItems.ContainsKey(this.MercyTile))
            {
                drops.Add(this.MercyTile);
                this.mDropItems[this.MercyTile].AddItem();
            }

            MercyTile = GameTileType.None;
        }

        drops.AddRange(mPriorityDrops);
        mPriorityDrops.Clear();

        for( int i = 0; i < mControlledTypes.Count; ++i )
        {
            mDropItems[mControlledTypes[i]].EvaluateItemDrops(newDropCount, drops);
        }

        if( drops.Count > newDropCount )
        {
            for( int i = drops.Count-1; i >= newDropCount; i-- )
            {
                mPriorityDrops.Add(drops[i]);
                drops.RemoveAt(i);
            }
        }

        return drops;
    }

    /// <summary>
    /// Never spawns after a win. The hint tracker also needs its data marked Active; the letter
    /// tracker checks its own Active flag inside EvaluateItemDrop.
    /// </summary>
    public bool CheckSpawnColorLetter()
    {
        if ( Game.Instance.CurrentLevel.Goals.LevelWon )
            return false;

        if ( HintPhaseActive )
        {
            if ( !mColorHints.Data.Active )
                return false;

            return mColorHints.EvaluateItemDrop();
        }

        return mColorLetters.EvaluateItemDrop();
    }

    /// <summary>
    /// Clears the letter counters and counts the letters already on the board into the hint tracker
    /// before the phase flips.
    /// </summary>
    public void HandleActivateSolve()
    {
        mColorLetters.Clear();
        mColorHints.CountExisting();
        HintPhaseActive = true;
    }
}
