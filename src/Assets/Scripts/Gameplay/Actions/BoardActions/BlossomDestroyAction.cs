using UnityEngine;

/// <summary>
/// A blossom caught by a boost is destroyed at once.
/// </summary>
public class BlossomDestroyAction : TileAction
{
    public BlossomDestroyAction(GameTile tile) : base(tile)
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
        Animate(0.2f, 0f, null, Remove);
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
