using UnityEngine;

/// <summary>
/// A snowball rolling into its swap partner's place.
/// </summary>
public class SnowballRollAction : TileJumpOverAction
{
    public SnowballRollAction(GameTile tile, int from, int to, bool returnSwap = false) : base(tile, from, to, returnSwap)
    {
        mOnTop = false;
        mTime = 0.3f;
    }

    protected override void Pose(float t, float p)
    {
        mTile.transform.eulerAngles = new Vector3(0f, 0f, (mTo > mFrom ? -360f : 360f) * p);
    }
}
