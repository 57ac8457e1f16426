/*
 * Recolors a wild card tile after an optional delay by spawning a color change effect at the tile.
 * When the effect reports completion, a trapped wild tile is replaced by a normal tile of the
 * chosen color, and an untrapped one is recolored in place; the action then ends 0.2 seconds
 * later. If the tile, the effect object or its component is missing, the action ends without
 * changing anything.
 */
using UnityEngine;
using System;

public class SetWildColorAction : BaseAction
{
    WildCardTile mWild;
    GameTileType mColor;
    float mDelay;

    #region Common
    public SetWildColorAction(WildCardTile tile, GameTileType color, float delay = 0)
    {
        mWild = tile;
        mColor = color;
        mDelay = delay;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        // Delays of 0.01 seconds or less run the change immediately, so the default delay of 0
        // never schedules a wait.
        if (mDelay > 0.01f)
        {
            Wait.For(mDelay, new Action(() => ChangeColor()));
        }
        else
        {
            ChangeColor();
        }
        return true;
    }

    private void ChangeColor()
    {
        if (mWild == null)
        {
            End();
            return;
        }

        var effectObj = ResourceManager.Create("ColorChangeEffect");
        if (effectObj == null)
        {
            End();
            return;
        }

        var cEffect = effectObj.GetComponent<ColorChangeEffect>();
        if (cEffect == null)
        {
            End();
            return;
        }
        

        cEffect.Initialize(Globals.Grid.GetPositionOf(mWild.Index), new Action(()=>
        {
            EffectEnd();
        }));
    }

    private void EffectEnd()
    {
        if (mWild.Trapped)
        {
            int i = mWild.Index;
            Game.Instance.CurrentLevel.Board.DestroyTileObject(mWild, i, false);
            GameTile t = Game.Instance.CurrentLevel.Board.CreateTileOnGrid(mColor, i, BoostType.Normal, false);
            ObstacleTile obstacle = Globals.Grid.GetObstacleTileAt(i);
            // The replacement tile stays trapped only while the obstacle in that cell still has
            // more than one health.
            if (obstacle != null && obstacle.Health > 1)
            {
                t.Trapped = true;
            }
        }
        else
        {
            mWild.Color = mColor;
            Globals.Grid.Change(mWild.Index);
            mWild.SetSprite();
        }
        
        Wait.For(0.2f, new Action(()=>
        {
            End();
        }));
    }
    #endregion
}
