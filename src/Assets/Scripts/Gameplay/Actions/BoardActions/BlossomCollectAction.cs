using UnityEngine;

/// <summary>
/// A blossom that is a level objective breaks open and flies to its objective counter.
/// </summary>
public class BlossomCollectAction : BlossomBreakAction
{
    public BlossomCollectAction(GameTile tile) : base(tile)
    {
    }

    protected override void Open()
    {
        Vector3 start = mTile.transform.position;
        Vector3 target = Globals.Level.Goals.ObjectiveControl.GetObjectiveIndicatorPosition(ObjectiveType.Blossom);
        Vector3 scale = mTile.transform.localScale;
        Animate(0.3f, 0.5f, (float t) =>
        {
            mTile.transform.position = Vector3.Lerp(start, target, t * t);
            mTile.transform.localScale = scale * (1f - 0.5f * t);
        }, Remove);
    }
}
