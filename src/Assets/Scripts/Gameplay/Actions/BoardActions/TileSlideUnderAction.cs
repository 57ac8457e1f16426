using UnityEngine;

/// <summary>
/// A swapped tile sliding underneath the other one (shrinks on the way).
/// </summary>
public class TileSlideUnderAction : TileJumpOverAction
{
    public TileSlideUnderAction(GameTile tile, int from, int to, bool returnSwap = false) : base(tile, from, to, returnSwap)
    {
        mOnTop = false;
    }

    protected override void Pose(float t, float p)
    {
        mTile.transform.localScale = mScale * (1f - 0.15f * Mathf.Sin(t * Mathf.PI));
    }
}
