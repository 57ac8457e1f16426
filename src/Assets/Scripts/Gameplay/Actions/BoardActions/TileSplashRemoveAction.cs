using UnityEngine;
using System;

/// <summary>
/// A tile washed away by a water drag, with a splash.
/// </summary>
public class TileSplashRemoveAction : TileAction
{
    Vector3 mScale;

    public TileSplashRemoveAction(GameTile tile) : base(tile)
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

        mScale = mTile.transform.localScale;
        Animate(0f, 0.25f, (float t) =>
        {
            mTile.transform.localScale = mScale * (1f - t);
        }, Remove);
        return true;
    }

    void Remove()
    {
        if (mTile != null)
        {
            GameObject effect = ResourceManager.Create("TileRemoveEffectSplash", mTile.transform.position);
            if (effect != null && effect.GetComponent<TileRemoveEffect>() != null)
            {
                effect.GetComponent<TileRemoveEffect>().Initialize(mTile.Type, false);
            }
            Globals.Board.DestroyTileObject(mTile, mTile.Index, true);
        }
        End();
    }
}
