/*
 * Grows the tile's ControlObj from its current scale to 1.15 over 0.1 s; End sets it to 1.15, so
 * an interrupted grow still leaves the selected size.
 */
using UnityEngine;

/// <summary>
/// The touched tile pops up a little while the player holds it.
/// </summary>
public class TileSelectionAction : TileAction
{
    public const float SelectedScale = 1.15f;

    public TileSelectionAction(GameTile tile) : base(tile)
    {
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
        // Only x is read, so the scale is treated as uniform.
        float from = control.localScale.x;
        Animate(0f, 0.1f, (float t) =>
        {
            control.localScale = Vector3.one * Mathf.Lerp(from, SelectedScale, t);
        }, End);
        return true;
    }

    public override void End()
    {
        if (mTile != null && mTile.ControlObj != null)
        {
            mTile.ControlObj.transform.localScale = Vector3.one * SelectedScale;
        }
        base.End();
    }
}
