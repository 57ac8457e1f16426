using UnityEngine;

/// <summary>
/// A blossom hit by a match next to it breaks open and is cleared.
/// </summary>
public class BlossomBreakAction : TileAction
{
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
        Animate(0.6f, 0f, null, Remove);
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
