/*
 * Throttles how one tile type, or the colour-letter group, falls onto the board. Count is how many
 * are on the board and TotalCount how many have dropped overall, while move and tile counters
 * measure the time since the last drop. Each move goes to HandleMove and each removal to
 * ItemRemoved. New falling tiles go through EvaluateItemDrop(s), or through TallyOtherItemDrops
 * when the tile is something else. DropNewItem checks the counters against SpawnData, and a drop
 * resets them through AddItem. When the gross move interval runs out, it sets the manager's
 * MercyTile so the next evaluation forces a drop.
 */
using System.Collections.Generic;

public class ControlledDropItem
{
    public SpawnData Data;
    /// <summary>
    /// GrossMovesCount counts every move since the last drop. NetMovesCount counts only moves made
    /// while Count was below MaxAtOnce.
    /// </summary>
    public int GrossMovesCount;
    public int NetMovesCount;
    /// <summary>
    /// GrossTilesCount counts tile slots evaluated since the last drop. NetTilesCount counts only
    /// those that got past the gross-move checks in DropNewItem.
    /// </summary>
    public int GrossTilesCount;
    public int NetTilesCount;
    public int Count;
    public int TotalCount;
    public bool Active;

    public ControlledDropItem(SpawnData data)
    {
        this.Data = data;
        this.GrossMovesCount = 0;
        this.NetMovesCount = 0;
        this.Count = 0;
        this.TotalCount = 0;
        this.Active = true;
    }

    /// <summary>
    /// Adds to Count without resetting it first. For ColorLetter it counts any colour tile that
    /// carries a letter.
    /// </summary>
    public void CountExisting()
    {
        for( int i = 0; i < Globals.Grid.Size; ++i )
        {
            if( !Globals.Grid.IsValid(i) )
                continue;

            if( this.Data.Type == GameTileType.ColorLetter )
            {
                if( Globals.Grid.GetGameTileAt(i).IsColorTile && Globals.Grid.GetGameTileAt(i).Letter != LetterType.None )
                    this.Count++;
            }
            else if( Globals.Grid.GetGameTileAt(i).Type == this.Data.Type )
            {
                this.Count++;
            }
        }
    }

    public void Clear()
    {
        this.GrossMovesCount = 0;
        this.NetMovesCount = 0;
        this.Count = 0;
        this.TotalCount = 0;
    }

    public void ItemRemoved(int count)
    {
        // Clamped so that removals the tracker never counted can't push Count below zero.
        this.Count -= count;

        if( this.Count < 0 )
            this.Count = 0;
    }

    public void HandleMove()
    {
        if( this.Count < this.Data.MaxAtOnce )
            this.NetMovesCount++;

        this.GrossMovesCount++;
    }

    /// <summary>
    /// Leaves GrossMovesCount alone; callers reset it themselves after a drop.
    /// </summary>
    public void ResetTileCounts()
    {
        this.GrossTilesCount = 0;
        this.NetTilesCount = 0;
        this.NetMovesCount = 0;
    }

    public void AddItem()
    {
        this.Count++;
        this.TotalCount++;
        this.ResetTileCounts();
    }

    public void ObjectiveMet()
    {
        if( this.Data.StopWhenObjectiveIsMet )
            this.Active = false;
    }

    /// <summary>
    /// Drops one item for the colour-letter path. A pending mercy tile forces this drop, whatever
    /// its type, before the Max check, and is then cleared.
    /// </summary>
    public bool EvaluateItemDrop()
    {
        if( !this.Active )
            return false;

        ControlledDropItemManager manager = Game.Instance.CurrentLevel.DropItemManager;

        if( manager.MercyTile != GameTileType.None )
        {
            manager.MercyTile = GameTileType.None;
            this.AddItem();
            return true;
        }

        if( this.TotalCount >= this.Data.Max )
            return false;

        if( this.Count >= this.Data.MaxAtOnce )
        {
            // While the board is full, the slot still counts toward the tile interval.
            this.GrossTilesCount++;
            return false;
        }

        if( !this.DropNewItem() )
            return false;

        this.AddItem();
        this.GrossMovesCount = 0;
        return true;
    }

    /// <summary>
    /// Tries each of newDropCount slots in turn and appends this type to dropItems for every drop.
    /// DropNewItem checks MaxAtOnce again after each AddItem.
    /// </summary>
    public void EvaluateItemDrops(int newDropCount, List<GameTileType> dropItems)
    {
        if( !this.Active || this.TotalCount >= this.Data.Max )
            return;

        if( this.Count >= this.Data.MaxAtOnce )
        {
            this.GrossTilesCount += newDropCount;
            return;
        }

        bool dropped = false;

        for( int i = 0; i < newDropCount; ++i )
        {
            if( this.TotalCount >= this.Data.Max )
                break;

            if( !this.DropNewItem() )
                continue;

            ControlledDropItemManager manager = Game.Instance.CurrentLevel.DropItemManager;
            if( manager.MercyTile != GameTileType.None )
                manager.MercyTile = GameTileType.None;

            dropped = true;
            dropItems.Add(this.Data.Type);
            this.AddItem();
        }

        if( dropped )
            this.GrossMovesCount = 0;
    }

    /// <summary>
    /// The checks run in order. A GrossInterval of 0 drops whenever there is room. A GrossInterval
    /// of 1 drops once any move has passed. Reaching any other GrossInterval refuses now but sets
    /// the mercy tile, so the next evaluation forces the drop. Otherwise all three thresholds must
    /// hold. Example: with GrossTileInterval 5, NetTileInterval 3 and NetInterval 2, it drops once
    /// 5 slots have been evaluated, 3 have passed and 2 net moves have been made.
    /// </summary>
    public bool DropNewItem()
    {
        this.GrossTilesCount++;

        if( this.Count >= this.Data.MaxAtOnce )
            return false;

        if( this.Data.GrossInterval == 0 )
            return this.ConfirmDropWithLetterManager();

        if( this.Data.GrossInterval == 1 && this.GrossMovesCount >= 1 )
        {
            if( !this.ConfirmDropWithLetterManager() )
                return false;

            this.GrossMovesCount = 0;
            return true;
        }

        if( this.GrossMovesCount >= this.Data.GrossInterval )
        {
            this.GrossMovesCount = 0;
            Game.Instance.CurrentLevel.DropItemManager.MercyTile = this.Data.Type;
            return false;
        }

        this.NetTilesCount++;

        if( this.GrossTilesCount < this.Data.GrossTileInterval )
            return false;

        if( this.NetTilesCount < this.Data.NetTileInterval )
            return false;

        if( this.NetMovesCount < this.Data.NetInterval )
            return false;

        return this.ConfirmDropWithLetterManager();
    }

    /// <summary>
    /// Only colour letters need the letter manager's approval. It uses the hint check during the
    /// hint phase and the letter check otherwise.
    /// </summary>
    private bool ConfirmDropWithLetterManager()
    {
        if( this.Data.Type != GameTileType.ColorLetter )
            return true;

        if( Game.Instance.CurrentLevel.DropItemManager.HintPhaseActive )
            return Game.Instance.CurrentLevel.LetterManager.CheckDropHint();

        return Game.Instance.CurrentLevel.LetterManager.CheckDropColorLetter();
    }

    /// <summary>
    /// Applies the same counter updates as DropNewItem when another kind of tile fills the slot,
    /// but never drops anything.
    /// </summary>
    public void TallyOtherItemDrops(int qty)
    {
        this.GrossTilesCount += qty;

        if( this.Count >= this.Data.MaxAtOnce )
            return;

        if( this.Data.GrossInterval == 0 )
            return;

        if( this.Data.GrossInterval == 1 && this.GrossMovesCount >= 1 )
            return;

        if( this.GrossMovesCount >= this.Data.GrossInterval )
            return;

        this.NetTilesCount++;
    }
}
