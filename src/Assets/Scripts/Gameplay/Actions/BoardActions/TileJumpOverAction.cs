/*
 * Moves a tile between the grid positions of two cells, while Pose sets its look and subclasses
 * override Pose. Start records the scale, sets the depth from mOnTop and starts the spine swap
 * animation. Finish places the tile at mTo, restores its scale and rotation, and resets its depth.
 */
using UnityEngine;

/// <summary>
/// A swapped tile hopping over the other one (grows on the way).
/// </summary>
public class TileJumpOverAction : TileAction
{
    protected int mFrom;
    protected int mTo;
    protected bool mReturn;
    protected Vector3 mScale;
    protected float mTime = 0.25f;
    protected bool mOnTop = true;

    public TileJumpOverAction(GameTile tile, int from, int to, bool returnSwap = false) : base(tile)
    {
        mFrom = from;
        mTo = to;
        mReturn = returnSwap;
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
        mTile.SetDepth(mOnTop);
        mTile.SpineSwap(Globals.Grid.GetDifferenceBetween(mTo, mFrom), mReturn);
        Vector3 a = Globals.Grid.GetPositionOf(mReturn ? mTo : mFrom);
        Vector3 b = Globals.Grid.GetPositionOf(mReturn ? mFrom : mTo);
        Animate(0f, mTime, (float t) =>
        {
            // For a return swap, the tile goes from mTo toward mFrom and back along sin(πt),
            // ending where it began; otherwise p follows t from mFrom to mTo.
            float p = mReturn ? Mathf.Sin(t * Mathf.PI) : t;
            mTile.transform.position = Vector3.Lerp(a, b, p);
            Pose(t, p);
        }, Finish);
        return true;
    }

    /// <summary>The tile's look at time t (0..1) of the move, p of the way there.</summary>
    protected virtual void Pose(float t, float p)
    {
        mTile.transform.localScale = mScale * (1f + 0.2f * Mathf.Sin(t * Mathf.PI));
    }

    void Finish()
    {
        if (mTile != null)
        {
            mTile.transform.position = Globals.Grid.GetPositionOf(mTo);
            mTile.transform.localScale = mScale;
            mTile.transform.eulerAngles = Vector3.zero;
            mTile.SetDepth(false);
        }
        End();
    }
}
