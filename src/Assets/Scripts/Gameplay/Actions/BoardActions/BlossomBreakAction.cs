using UnityEngine;

/// <summary>
/// A blossom hit by a match next to it breaks open and is cleared.
/// </summary>
public class BlossomBreakAction : TileAction
{
    protected float mDelay = 0.6f;

    public BlossomBreakAction(GameTile tile) : base(tile)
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
        Open();
        return true;
    }

    /// <summary>What the opened blossom does before it is cleared.</summary>
    protected virtual void Open()
    {
        Animate(mDelay, 0f, null, Remove);
    }

    protected void Remove()
    {
        if (mTile != null)
        {
            Globals.Board.DestroyTileObject(mTile, mTile.Index, true);
        }
        End();
    }
}
