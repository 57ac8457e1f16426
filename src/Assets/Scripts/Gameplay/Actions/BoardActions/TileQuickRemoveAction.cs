using UnityEngine;
using System;

/// <summary>
/// A tile cleared by a boost wave: waits its turn, then pops quickly.
/// </summary>
public class TileQuickRemoveAction : TileAction
{
    Vector3 mScale;

    public TileQuickRemoveAction(GameTile tile, float delay) : base(tile)
    {
        mDelay = delay;
    }

    public override bool Start()
    {
        base.Start();
        if (mTile == null)
        {
            End();
            return true;
        }

        mScale = mTile.transform.localScale;
        Animate(mDelay, 0.1f, (float t) =>
        {
            mTile.transform.localScale = mScale * (1f - t);
        }, Remove);
        return true;
    }

    void Remove()
    {
        if (mTile != null)
        {
            GameObject effect = ResourceManager.Create("TileRemoveEffect", mTile.transform.position);
            if (effect != null && effect.GetComponent<TileRemoveEffect>() != null)
            {
                effect.GetComponent<TileRemoveEffect>().Initialize(mTile.Type, true);
            }
            Globals.Board.DestroyTileObject(mTile, mTile.Index, true);
        }
        End();
    }
}
