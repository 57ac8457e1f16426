using UnityEngine;

/// <summary>
/// A blossom that is a level objective breaks open and flies to its objective counter.
/// </summary>
public class BlossomCollectAction : TileAction
{
    public BlossomCollectAction(GameTile tile) : base(tile)
    {
    }

    public override bool Start()
    {
        base.Start();
        if (mTile == null)
        {
            End();
            return true;
        }

        mTile.Lock();
        mTile.StopCurrentCascadeAnimationOnly();
        if (mTile.SpineAnimObj != null)
        {
            mTile.SpineAnimObj.PlayAnimation("break");
        }
        Vector3 start = mTile.transform.position;
        Vector3 target = Globals.Level.Goals.ObjectiveControl.GetObjectiveIndicatorPosition(ObjectiveType.Blossom);
        Vector3 scale = mTile.transform.localScale;
        Animate(0.3f, 0.5f, (float t) =>
        {
            mTile.transform.position = Vector3.Lerp(start, target, t * t);
            mTile.transform.localScale = scale * (1f - 0.5f * t);
        }, Remove);
        return true;
    }

    void Remove()
    {
        if (mTile != null)
        {
            Globals.Board.DestroyTileObject(mTile, mTile.Index, true);
        }
        End();
    }
}
