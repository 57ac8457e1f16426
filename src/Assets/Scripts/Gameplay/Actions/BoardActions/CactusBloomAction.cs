/*
 * Plays the tile's break animation, waits half a second, then spawns the bloom effect at the tile,
 * stops the tile's cascade, unlocks it and destroys the tile object; a missing tile ends the
 * action at once.
 */
using UnityEngine;

/// <summary>
/// A cactus that reached the bottom of the board blooms and is collected.
/// </summary>
public class CactusBloomAction : TileAction
{
    public CactusBloomAction(GameTile tile) : base(tile)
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

        if (mTile.SpineAnimObj != null)
        {
            mTile.SpineAnimObj.PlayAnimation("break");
        }
        Animate(0.5f, 0f, null, Bloom);
        return true;
    }

    void Bloom()
    {
        if (mTile != null)
        {
            GameObject bloom = ResourceManager.Create("CactusBloom", mTile.transform.position);
            if (bloom != null && bloom.GetComponent<CactusBreakEffect>() != null)
            {
                bloom.GetComponent<CactusBreakEffect>().Initialize();
            }
            // The tile's cascade and lock are cleared before the board destroys it.
            mTile.StopCurrentCascade();
            mTile.Unlock();
            Globals.Board.DestroyTileObject(mTile, mTile.Index, true);
        }
        End();
    }
}
