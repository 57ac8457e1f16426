using UnityEngine;
using System;

/// <summary>
/// A matched tile shrinks away, bursts and is collected.
/// </summary>
public class TileRemoveAction : TileAction
{
    Vector3 mScale;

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

        mScale = mTile.transform.localScale;
        Animate(0f, 0.2f, (float t) =>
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
                effect.GetComponent<TileRemoveEffect>().Initialize(mTile.Type, false);
            }
            Globals.Board.DestroyTileObject(mTile, mTile.Index, true);
        }
        End();
    }
}
