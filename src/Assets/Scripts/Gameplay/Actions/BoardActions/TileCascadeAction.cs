using UnityEngine;
using System;

/// <summary>
/// A tile falling down its column to the place the cascade found for it (new tiles fall in from above the board).
/// Rows nearest the bottom start first; the tile lands, gives a small bounce and settles.
/// </summary>
public class TileCascadeAction : TileAction
{
    const float kOrderDelay = 0.04f;
    const float kFallTimePerRow = 0.09f;
    const float kBounceTime = 0.12f;

    DropData mData;
    bool mLite;
    bool mNewTile;
    Vector3 mFrom;
    Vector3 mTo;
    bool mLanded = false;

    public TileCascadeAction(GameTile tile, DropData data, int order, bool lite, Action end) : base(tile)
    {
        mData = data;
        mLite = lite;
        mNewTile = (data.Spawn != null);
        mDelay = order * kOrderDelay;
        EndCallback = end;
        Tag = "Cascade" + data.Index;
    }

    public override bool Start()
    {
        base.Start();
        if (mTile == null)
        {
            End();
            return true;
        }

        mFrom = Globals.Grid.GetPositionOf(mData.Start);
        mTo = Globals.Grid.GetPositionOf(mData.End);
        mTile.transform.position = mFrom;
        int rows = Mathf.Max(1, mData.FallDist);
        float fallTime = Mathf.Sqrt(rows) * kFallTimePerRow * (mLite ? 0.75f : 1f) * 2f;
        Animate(mDelay, fallTime, Fall, Land);
        return true;
    }

    void Fall(float t)
    {
        mTile.transform.position = Vector3.LerpUnclamped(mFrom, mTo, t * t);
        if (mNewTile)
        {
            mTile.SetOpacity(Mathf.Clamp01(t * 3f));
        }
    }

    void Land()
    {
        if (mTile == null)
        {
            End();
            return;
        }

        mLanded = true;
        mTile.transform.position = mTo;
        mTile.SetOpacity(1f);
        mTile.DropHit(mData.FallDist, this);
        if (mLite)
        {
            Settle();
            return;
        }

        float bounce = Globals.Grid.SquareDimensions.y * 0.08f;
        Animate(0f, kBounceTime, (float t) =>
        {
            mTile.transform.position = mTo + new Vector3(0f, bounce * Mathf.Sin(t * Mathf.PI), 0f);
        }, Settle);
    }

    void Settle()
    {
        if (mTile != null)
        {
            mTile.transform.position = mTo;
            mTile.Settle(this);
        }
        End();
    }

    /// <summary>
    /// Stops the fall and puts the tile where it belongs at once.
    /// </summary>
    public void Cancel()
    {
        if (mTile != null)
        {
            mTile.transform.position = mTo;
            mTile.SetOpacity(1f);
        }
        End();
    }

    /// <summary>
    /// Stops the fall animation only, leaving the tile where it is for whoever takes it over.
    /// </summary>
    public void KillAnimation()
    {
        if (mTile != null && mNewTile && !mLanded)
        {
            mTile.SetOpacity(1f);
        }
        End();
    }

    public override void End()
    {
        if (mTile != null && mTile.CurrentCascadeAction == this)
        {
            mTile.CurrentCascadeAction = null;
        }
        base.End();
    }
}
