/*
 * Serves as the base for single-tile board actions and also as a general action driven by
 * ActionType. Every animation goes through Animate, which stores a delay, a duration, a per-frame
 * step and a done callback; ActiveUpdate advances that timer by Time.deltaTime, calls step(t) with
 * t from 0 to 1, then calls done, which usually ends the action. Subclasses use the protected
 * constructor, while the public ones set mGeneral so that Start dispatches to StartGeneral.
 */
using UnityEngine;
using System;

/// <summary>
/// An action on one tile of the board. Its animation runs on the game clock in ActiveUpdate.
/// </summary>
public class TileAction : BaseAction
{
    protected GameTile mTile;
    protected int mIndex;
    protected float mDelay;
    ActionType mType;
    int mTargetId;
    bool mGeneral = false;

    /// <summary>
    /// Elapsed animation time, which starts at minus the delay, so reaching 0 means the delay is
    /// over.
    /// </summary>
    float mTime;
    float mDuration;
    bool mAnimating = false;
    Action<float> mStep;
    Action mDone;
    Vector3 mStartScale = Vector3.one;

    public GameTile Tile
    {
        get { return mTile; }
    }

    protected TileAction(GameTile tile)
    {
        mTile = tile;
        mIndex = (tile != null) ? tile.Index : -1;
        // The tag is the class name plus the tile index, e.g. TileRemoveAction12; a null tile
        // gives index -1.
        Tag = GetType().Name + mIndex;
    }

    public TileAction(GameTile tile, int index, ActionType type, int targetId, string name, float delay, Action end)
    {
        mGeneral = true;
        mTile = tile;
        mIndex = index;
        mType = type;
        mTargetId = targetId;
        mDelay = delay;
        Tag = name;
        EndCallback = end;
    }

    public TileAction(GameTile tile, int index, ActionType type, int targetId, string name)
        : this(tile, index, type, targetId, name, 0f, null)
    {
    }

    /// <summary>
    /// In this tile-less form the index is also the target id, and the tag is the type plus the
    /// index, e.g. BoostDamageAction7.
    /// </summary>
    public TileAction(int index, ActionType type, float delay)
        : this(null, index, type, index, type.ToString() + index, delay, null)
    {
    }

    public int GetAttractorId()
    {
        return mTargetId;
    }

    public void RemoveAttractor()
    {
        VFXEffectManager.Instance.DeactivateAttractor(mTargetId);
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        if (!base.Start())
        {
            return false;
        }
        if (mGeneral)
        {
            StartGeneral();
        }
        return true;
    }

    void StartGeneral()
    {
        // BoostDamageAction needs no tile: it waits out the delay, then damages the obstacle and
        // deep tiles at mIndex.
        if (mType == ActionType.BoostDamageAction)
        {
            Animate(mDelay, 0f, null, DamageAtIndex);
            return;
        }

        if (mTile == null)
        {
            End();
            return;
        }

        mTile.CurrentAction = this;
        // Pulse, Bounce and Shrink scale relative to this captured size, and FinishStarFall
        // restores it.
        mStartScale = mTile.transform.localScale;
        Vector3 start = mTile.transform.position;

        switch (mType)
        {
            case ActionType.BoostRemoveVertical:
            case ActionType.BoostRemoveHorizontal:
                mTile.SetDepth(true);
                Animate(mDelay, 0.3f, Pulse, End);
                break;
            case ActionType.StarFall:
            case ActionType.EndStarFall:
                Animate(mDelay, 0.4f, Bounce, FinishStarFall);
                break;
            case ActionType.GeneratorSplash:
                Vector3 source = Globals.Grid.GetPositionOf(mIndex);
                // The splash is emitted from mIndex's cell, and its attractor sits at the tile;
                // FinishSplash deactivates the attractor under the same id.
                VFXEffectManager.Instance.PlayEmitterEffect("GeneratorSplash", mTargetId, "Game", source, mDelay, null, this);
                VFXEffectManager.Instance.ActivateAttractor(mTargetId, start, 25.0f, 2.0f);
                Animate(mDelay, 0.6f, null, FinishSplash);
                break;
            case ActionType.BecomeButterfly:
                Vector3 target = Globals.Grid.GetPositionOf(mTargetId);
                Animate(mDelay, 0.4f, (float t) =>
                {
                    mTile.transform.position = Vector3.Lerp(start, target, t * t);
                    mTile.transform.localScale = mStartScale * (1f - t);
                }, FinishButterfly);
                break;
            case ActionType.BecomeButterflyQuick:
                Animate(mDelay, 0.25f, Shrink, FinishButterfly);
                break;
            default:
                Animate(mDelay, 0f, null, FinishButterfly);
                break;
        }
    }

    void Pulse(float t)
    {
        // Grows to 1.25 at the midpoint, then shrinks to 0: t=0.25 gives 1.125 and t=0.75 gives
        // 0.625.
        float s = (t < 0.5f) ? Mathf.Lerp(1f, 1.25f, t * 2f) : Mathf.Lerp(1.25f, 0f, (t - 0.5f) * 2f);
        mTile.transform.localScale = mStartScale * s;
    }

    void Bounce(float t)
    {
        mTile.transform.localScale = mStartScale * (1f + 0.3f * Mathf.Sin(t * Mathf.PI));
    }

    void Shrink(float t)
    {
        mTile.transform.localScale = mStartScale * (1f - t);
    }

    void FinishStarFall()
    {
        if (mTile != null)
        {
            mTile.transform.localScale = mStartScale;
            if (mType == ActionType.EndStarFall)
            {
                mTile.Unlock();
            }
        }
        End();
    }

    void FinishSplash()
    {
        RemoveAttractor();
        End();
    }

    void FinishButterfly()
    {
        // The tile is destroyed only when there is no end callback, and this is checked before End
        // is called.
        bool destroy = (EndCallback == null);
        End();
        if (destroy && mTile != null)
        {
            Globals.Board.DestroyTileObject(mTile, mTile.Index, true);
        }
    }

    void DamageAtIndex()
    {
        ObstacleTile obstacle = Globals.Grid.GetObstacleTileAt(mIndex);
        if (obstacle != null)
        {
            obstacle.InstantDamage(DamageType.Boost, GameTileType.None, 1);
        }
        ObstacleTile deep = Globals.Grid.GetDeepTileAt(mIndex);
        if (deep != null)
        {
            deep.InstantDamage(DamageType.Boost, GameTileType.None, 1);
        }
        End();
    }

    /// <summary>
    /// Runs step(t) for t from 0 to 1 over the given time after the delay, then done.
    /// </summary>
    protected void Animate(float delay, float duration, Action<float> step, Action done)
    {
        mTime = -delay;
        mDuration = duration;
        mStep = step;
        mDone = done;
        mAnimating = true;
        // With no delay and no duration, the step and done run at once inside Animate rather than
        // on the next update.
        if (delay <= 0f && duration <= 0f)
        {
            ActiveUpdate();
        }
    }

    public override void ActiveUpdate()
    {
        if (!mAnimating)
        {
            return;
        }
        // During the delay, frame time is added and nothing runs while it stays negative; time
        // past 0 counts toward the animation, e.g. -0.02 plus 0.05 leaves 0.03 elapsed.
        if (mTime < 0f)
        {
            mTime += Time.deltaTime;
            if (mTime < 0f)
            {
                return;
            }
        }
        else
        {
            mTime += Time.deltaTime;
        }

        // A zero duration jumps straight to t=1; for example, duration 0.3 with 0.15 elapsed gives
        // t=0.5.
        float t = (mDuration <= 0f) ? 1f : Mathf.Clamp01(mTime / mDuration);
        if (mStep != null && mTile != null)
        {
            mStep(t);
        }
        if (t >= 1f)
        {
            mAnimating = false;
            // The state is cleared before done runs, so done can call Animate again (as
            // TileCascadeAction.Land does) without the new callback being wiped.
            Action done = mDone;
            mDone = null;
            if (done != null)
            {
                done();
            }
        }
    }

    public override void End()
    {
        mAnimating = false;
        // CurrentAction is cleared only if it still points here, so a newer action on the tile is
        // left alone.
        if (mTile != null && mTile.CurrentAction == this)
        {
            mTile.CurrentAction = null;
        }
        base.End();
    }
}
