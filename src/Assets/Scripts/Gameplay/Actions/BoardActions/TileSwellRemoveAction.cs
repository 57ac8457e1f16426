using UnityEngine;
using System;

/// <summary>
/// A tile caught in a bomb blast swells, then bursts.
/// </summary>
public class TileSwellRemoveAction : TileAction
{
    Vector3 mScale;

    public TileSwellRemoveAction(GameTile tile, float delay) : base(tile)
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
        Animate(mDelay, 0.3f, (float t) =>
        {
            mTile.transform.localScale = mScale * ((t < 0.5f) ? 1f + 0.6f * t : 1.3f * (1f - t) / 0.5f);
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
