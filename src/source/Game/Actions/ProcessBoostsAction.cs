/*
 * After half a second, resolves the level, collects every on-board tile with a special boost and
 * bursts them all through ActionGetters. The action ends when that batch reports back, or at once
 * when no boosted tile is found.
 */
using AssemblyCSharp;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProcessBoostsAction : BaseAction
{
    public ProcessBoostsAction()
    {
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        Wait.For(0.5f, BurstBoosts);
        return true;
    }

    public void BurstBoosts()
    {
        try
        {
            Game.Instance.CurrentLevel.Resolve();
            List<GameTile> boosts = new List<GameTile>();
            for (int i = 0; i < Globals.Grid.Size; i ++)
            {
                if (!Globals.Grid.IsOnBoard(i))
                    continue;
                GameTile tile = Globals.Grid.GetGameTileAt(i);
                // Tiles with Normal or Letter boosts are skipped; every other boost, such as Horz,
                // Vert or Cross, is collected.
                if (tile == null || tile.Boost == BoostType.Normal || tile.Boost == BoostType.Letter)
                    continue;
                boosts.Add(tile);
            }
            if (boosts.Count > 0)
            {
                ActionGetters.RunBurstAllBoostsActions(boosts, FinishProcessBoostsAction);
            }
            else
                FinishProcessBoostsAction();
        }
        catch (Exception)
        {
            Interrupt();
        }
    }

    public void FinishProcessBoostsAction()
    {
        End();
    }
}
