using UnityEngine;

/// <summary>
/// The player's selected tile hopping over its swap partner, staying on top.
/// </summary>
public class SelectedTileJumpOverAction : TileJumpOverAction
{
    public SelectedTileJumpOverAction(GameTile tile, int from, int to, bool returnSwap = false) : base(tile, from, to, returnSwap)
    {
        mTime = 0.2f;
    }

    protected override void Pose(float t, float p)
    {
        mTile.transform.localScale = mScale * (1.1f + 0.15f * Mathf.Sin(t * Mathf.PI));
    }
}
