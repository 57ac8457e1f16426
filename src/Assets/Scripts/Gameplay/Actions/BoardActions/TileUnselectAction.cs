/*
 * Shrinks the tile's ControlObj from its current scale back to 1 over 0.1 s, the reverse of
 * TileSelectionAction. End sets the scale to 1 however the action stops, and the optional callback
 * is stored as EndCallback.
 */
using UnityEngine;
using System;

/// <summary>
/// The released tile settles back to its resting size.
/// </summary>
public class TileUnselectAction : TileAction
{
    public TileUnselectAction(GameTile tile, Action end = null) : base(tile)
    {
        EndCallback = end;
    }

    public override bool Start()
    {
        base.Start();
        if (mTile == null || mTile.ControlObj == null)
        {
            End();
            return true;
        }

        Transform control = mTile.ControlObj.transform;
        float from = control.localScale.x;
        Animate(0f, 0.1f, (float t) =>
        {
            control.localScale = Vector3.one * Mathf.Lerp(from, 1f, t);
        }, End);
        return true;
    }

    public override void End()
    {
        if (mTile != null && mTile.ControlObj != null)
        {
            mTile.ControlObj.transform.localScale = Vector3.one;
        }
        base.End();
    }
}
