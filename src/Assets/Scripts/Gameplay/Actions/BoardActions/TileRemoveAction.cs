/*
 * After mDelay, Size(t) drives the tile's scale for mTime seconds. Remove then spawns the mEffect
 * prefab at the tile, passes it the tile type and mBoosted, and destroys the tile object.
 * Subclasses change only these fields or Size.
 */
using UnityEngine;
using System;

/// <summary>
/// A matched tile shrinks away, bursts and is collected.
/// </summary>
public class TileRemoveAction : TileAction
{
    protected Vector3 mScale;
    protected float mDelay = 0f;
    protected float mTime = 0.2f;
    protected string mEffect = "TileRemoveEffect";
    protected bool mBoosted = false;

    public TileRemoveAction(GameTile tile, Action end = null) : base(tile)
    {
        EndCallback = end;
    }

    public override bool Start()
    {
        base.Start();
        if (mTile == null)
        {
            End();
            return true;
        }

        // The scale is captured at Start, so Size multiplies the tile's size at that moment; the
        // default 1 - t shrinks it to nothing.
        mScale = mTile.transform.localScale;
        Animate(mDelay, mTime, (float t) =>
        {
            mTile.transform.localScale = mScale * Size(t);
        }, Remove);
        return true;
    }

    /// <summary>The tile's size at time t (0..1) of its removal.</summary>
    protected virtual float Size(float t)
    {
        return 1f - t;
    }

    void Remove()
    {
        if (mTile != null)
        {
            GameObject effect = ResourceManager.Create(mEffect, mTile.transform.position);
            if (effect != null && effect.GetComponent<TileRemoveEffect>() != null)
            {
                effect.GetComponent<TileRemoveEffect>().Initialize(mTile.Type, mBoosted);
            }
            Globals.Board.DestroyTileObject(mTile, mTile.Index, true);
        }
        End();
    }
}
