/*
 * Two board actions for cactus tiles. CactusBreakAction plays a break sound and animation on one
 * locked tile, then after a short wait spawns a bloom effect and destroys the tile.
 * CactusHitAction clears the ordinary tiles returned for an index. It then deals one point of
 * cactus boost damage to the obstacle and deep layers at every index from GetIndicesAtV. Both
 * actions finish by calling End, directly or through Wait.For.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

public class CactusBreakAction : BaseAction
{
    GameTile Tile;
    bool Quick;
    int Index;

    public CactusBreakAction(GameTile t, bool quick) 
    {
        Tile = t;
        Quick = quick;
        // The index is captured here so the failure log in EndBloom can still name the cell after
        // the tile has been destroyed.
        Index = Tile.Index;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        base.Start();

        if (Tile == null)
        {
            End();
            return false;
        }

        AudioManager.Instance.PlayCue("Audio/Cues/Cactus_break", 0, (GameObject)null, true);
        Tile.Lock();
        // Quick breaks wait 0.2 seconds before the bloom; normal breaks wait 0.7 seconds.
        float time = Quick ? 0.2f : 0.7f;
        Tile.SpineAnimObj.PlayAnimation("break");
        Wait.For(time, EndBloom);

        return true;
    }

    void EndBloom()
    {
        // If any step here throws, the log reports the tile as already destroyed. End still runs
        // afterwards, so the action never stays open.
        try
        {
            var breakObj = ResourceManager.Create("CactusBloom", Tile.transform.position);
            breakObj.GetComponent<CactusBreakEffect>().Initialize();
            Tile.StopCurrentCascade();
            Tile.Unlock();
            Globals.Board.DestroyTileObject(Tile, Tile.Index);
        }
        catch
        {
            Logger.Log("Cactus Tile at Index " + Index + " Has Already been destroyed", 3, LogTag.Default);
        }

        End();
    }
}

public class CactusHitAction : BaseAction
{
    int Index;
    bool Quick;
    public CactusHitAction(int index, bool quick)
    {
        Index = index;
        Quick = quick;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        base.Start();

        // The instant grid is refreshed first so the tiles and soft-lock positions checked below
        // reflect the board as it is now.
        Globals.Grid.SetInstantGrid();

        var instantTiles = Globals.Grid.GetInstantTilesAtV(Index);
        List<int> removeIndices = new List<int>();

        for (int i = 0; i < instantTiles.Count; i++)
        {
            var tile = instantTiles[i];

            // Missing, trapped and hard-locked tiles are neither collected nor destroyed.
            if (tile == null || tile.Trapped || tile.HardLocked)
            {
                removeIndices.Add(i);
                continue;
            }

            // Boosted tiles, except letter boosts, survive the hit. A soft-locked one is also
            // dropped from the list when its stored index no longer matches the grid cell under
            // its position.
            if (tile.Boost != BoostType.None && tile.Boost != BoostType.Letter)
            {
                if (tile.SoftLocked)
                {
                    if (tile.Index != Globals.Grid.GetIndexAt(tile.gameObject.transform.position))
                    {
                        removeIndices.Add(i);
                        continue;
                    }
                }
                
                continue;
            }

            tile.StopCurrentCascade();
            tile.CollectLetter(true);
            Globals.Board.DestroyTileObject(tile, tile.Index);
        }

        // Removal runs from the highest recorded position down, because removing a lower position
        // first would shift the later ones.
        for (int i = removeIndices.Count - 1; i >= 0; i--)
        {
            instantTiles.RemoveAt(removeIndices[i]);
        }

        var allIndices = Globals.Grid.GetIndicesAtV(Index);

        for (int i = 0; i < allIndices.Count; i++)
        {
            ActionGetters.GetChainReactionActions(0, allIndices);
        }

        // Damage is applied to every index from GetIndicesAtV, including cells whose top tile was
        // skipped above.
        for (int i = 0; i < allIndices.Count; i++)
        {
            var obstTile = Globals.Grid.GetObstacleTileAt(allIndices[i]);

            if (obstTile != null)
            {
                obstTile.InstantDamage(DamageType.Boost, GameTileType.Cactus, 1);
            }

            var deepTile = Globals.Grid.GetDeepTileAt(allIndices[i]);

            if (deepTile != null)
            {
                deepTile.InstantDamage(DamageType.Boost, GameTileType.Cactus, 1);
            }
        }

        Wait.For(0.4f, End);

        return true;
    }
}
