/*
 * Drives one timed step of an animation on the GameObject owned by its TweenSequence: moving,
 * holding, rotating or scaling the transform, or feeding an eased 0–1 value to a callback.
 * Activate, optionally after a Wait.For delay, captures the start state and sets Initialized. Each
 * Update then adds the frame time to mTicker and eases between mOrigin and mTarget; once mTicker
 * passes mTime it snaps to the end and calls CheckComplete. CheckComplete either replays the clip
 * (Loop, PingPong) or calls End, which fires OnComplete and hands Sequence.ClipComplete an offset
 * for the next clip to start from. Chief, set by TweenSequence.AddClip, decides whether moves and
 * scales write absolute values or add on top of another sequence on the same object.
 */
using System;
using UnityEngine;

public class TweenClip
{
    public bool Initialized;

    /// <summary>
    /// InitialOffset is the displacement carried in from earlier clips of the sequence.
    /// CurrentOffset is this clip's own displacement so far, used by relative moves, off-center
    /// scales and Reverse.
    /// </summary>
    public Vector3 InitialOffset, CurrentOffset;

    protected bool mComplete;
    /// <summary>
    /// When set, ActivateForMove and ActivateForHold add the start position to mTarget, so the end
    /// value is read as a displacement rather than a position.
    /// </summary>
    protected bool mLocalMove;
    protected TweenLoopType mLoop;
    protected int mLoopCount;

    /// <summary>
    /// mLocalPivot and mOffCenter are set only by RelativeTo. mPivot is the point given there, and
    /// it is rewritten at activation for rotation and for world-space scale pivots.
    /// </summary>
    protected bool mLocalPivot;
    protected bool mOffCenter;
    protected Easing.Function mFunction;
    protected Vector3 mOrigin;
    protected Vector3 mPivot;
    protected Vector3 mStartPos;
    protected Vector3 mTarget;
    protected float mTicker;
    protected float mTime;
    public TweenClipType mType;

    /// <summary>
    /// mDelayTimer holds the pending Wait.For timer so Kill can cancel it. mTotalLoops counts whole
    /// passes, including the first.
    /// </summary>
    protected float mDelay;
    protected Timer mDelayTimer;
    protected int mTotalLoops;
    public System.Action OnComplete, OnStart;
    public TweenSequence Sequence;
    public UpdateFunction updateFunc;

    public TweenClip(TweenClipType type, EaseType ease, Vector3 end, float time, float delay, bool local)
    {
        mType = type;
        mFunction = Easing.EaseFunction(ease);
        mLocalMove = local;
        mTarget = end;
        mTime = time;
        mTicker = 0.0f;
        mOffCenter = false;
        mLoop = TweenLoopType.None;
        mLoopCount = 0;
        Initialized = false;
        mComplete = false;
        mDelay = delay;
    }

    /// <summary>
    /// Builds an Update or LateUpdate clip: it has no transform target, and the callback receives
    /// the eased progress instead.
    /// </summary>
    public TweenClip(TweenClipType type, EaseType ease, float time, float delay, UpdateFunction func)
    {
        mType = type;
        mFunction = Easing.EaseFunction(ease);
        mTime = time;
        mTicker = 0.0f;
        mOffCenter = false;
        mLoop = TweenLoopType.None;
        mLoopCount = 0;
        Initialized = false;
        mComplete = false;
        updateFunc = func;
        mDelay = delay;
    }

    public TweenClip()
    {
    }

    /// <summary>
    /// Set by TweenSequence.AddClip. It is false only when this clip's sequence is not the comp's
    /// first yet animates the same object as the first; MoveTo and ScaleTo then add offsets instead
    /// of writing absolute values.
    /// </summary>
    public bool Chief;

    public virtual void Update()
    {
        if (!Initialized)
        {
            return;
        }

        // Ends the clip at once when the object is gone, since every evaluator below reads its
        // transform.
        if (Sequence.Object == null)
        {
            End();
        }
        else
        {
            mTicker += Time.deltaTime;
            switch (mType)
            {
                case TweenClipType.MoveTo:
                    // Non-chief moves rely on TweenComp updating sequence 0 first in the same
                    // frame, so the absolute position it writes is the base that the relative
                    // offset is added to.
                    if (Chief)
                    {
                        EvaluateFade();
                    }
                    else
                    {
                        EvaluateRelativeMove();
                    }

                    break;
                case TweenClipType.LocalMoveTo:
                    EvaluateLocalMove();
                    break;
                case TweenClipType.Hold:
                    EvaluateHold();
                    break;
                case TweenClipType.RotateTo:
                    EvaluateRotate();
                    break;
                case TweenClipType.ScaleTo:
                    if (Chief)
                    {
                        EvaluateScale();
                    }
                    else
                    {
                        EvaluateRelativeScale();
                    }

                    break;
                case TweenClipType.Update:
                    EvaluateUpdate();
                    break;
            }
        }
    }

    public void LateUpdate()
    {
        // Only LateUpdate-type clips do work here. Their Update does nothing, because the switch
        // in Update has no LateUpdate case.
        if (mType == TweenClipType.LateUpdate && Initialized)
        {
            EvaluateUpdate();
        }
    }

    public TweenClip SetOnComplete(System.Action a)
    {
        OnComplete = a;
        return this;
    }

    public TweenClip SetOnStart(System.Action a)
    {
        OnStart = a;
        return this;
    }

    public void Activate(Vector3 offset)
    {
        // Delays under a millisecond are treated as none. The timer handle is kept so Kill can
        // remove it before it fires.
        if (mDelay > 0.001f)
        {
            mDelayTimer = Wait.For(mDelay,
                () => { ActivateInternal(offset); },
                true
            );
        }
        else
        {
            ActivateInternal(offset);
        }
    }
    protected virtual void ActivateInternal(Vector3 offset)
    {
        // If the object is already gone, the clip stays uninitialized and OnStart is not fired.
        if (Sequence.Object == null)
        {
            return;
        }

        // Clearing the handle marks the delay as spent, so a later Kill does not try to remove a
        // timer that already ran.
        mDelayTimer = null;

        mTicker = 0.0f;

        InitialOffset = offset;
        try
        {
            // Local moves start from localPosition and all other types from world position.
            // Rotation and scale read their own origin in the ActivateFor methods.
            if (mType == TweenClipType.LocalMoveTo)
            {
                mStartPos = Sequence.Object.transform.localPosition;
            }
            else
            {
                mStartPos = Sequence.Object.transform.position;
            }

            switch (mType)
            {
                case TweenClipType.MoveTo:
                    ActivateForMove();
                    break;
                case TweenClipType.LocalMoveTo:
                    ActivateForMove();
                    break;
                case TweenClipType.Hold:
                    ActivateForHold();
                    break;
                case TweenClipType.RotateTo:
                    ActivateForRotation();
                    break;
                case TweenClipType.ScaleTo:
                    ActivateForScale();
                    break;
                case TweenClipType.Update:
                    ActivateForUpdate();
                    break;
                case TweenClipType.LateUpdate:
                    ActivateForUpdate();
                    break;
            }
        }
        catch (Exception e)
        {
            // A failure is logged with the comp tag and swallowed. OnStart below still runs, but
            // Initialized may be left false.
            Logger.Log("Failed to Activate " + mType.ToString() + " inside Comp: " + Sequence.MyComp.Tag + "\n" + e.ToString(), 3, LogTag.Default);
        }

        if (OnStart != null)
        {
            OnStart();
        }
    }

    public void ActivateForHold()
    {
        mOrigin = mStartPos;
        if (mLocalMove)
        {
            mTarget += mStartPos;
        }
        Initialized = true;

        // A negative time means the hold never finishes on its own, because EvaluateHold only
        // completes when mTime is positive. When this is the comp's only sequence, the hold ends
        // immediately instead.
        if (mTime < 0.0f && Sequence.IsLast)
        {
            End();
        }
    }

    public void ActivateForUpdate()
    {
        Initialized = true;
    }

    public void ActivateForMove()
    {
        mOrigin = mStartPos;
        if (mLocalMove)
        {
            mTarget += mStartPos;
        }
        Initialized = true;
    }

    public void ActivateForRotation()
    {
        mOrigin = Sequence.Object.transform.localEulerAngles;
        if (mLocalPivot)
        {
            // A local pivot is turned into a world point once, using the transform as it is at
            // activation. EvaluateRotate then swings around that fixed point.
            mPivot = Sequence.Object.transform.TransformPoint(mPivot);
        }
        Initialized = true;
    }

    public void ActivateForScale()
    {
        mOrigin = Sequence.Object.transform.localScale;
        if (!mLocalPivot)
        {
            // A world pivot becomes the vector from the pivot to the object; a local pivot is used
            // as given. EvaluateScale multiplies this per axis by the scale change.
            mPivot = Sequence.Object.transform.position - mPivot;
        }
        Initialized = true;
    }

    /// <summary>
    /// Stops the clip without running OnComplete or reporting to ClipComplete, and cancels any
    /// pending delay.
    /// </summary>
    public virtual void Kill()
    {
        mComplete = true;
        if (mDelayTimer != null)
        {
            Wait.Remove(mDelayTimer);
            mDelayTimer = null;
        }
    }

    public virtual void End()
    {
        mLoopCount = 0;
        mComplete = true;
        if (OnComplete != null)
        {
            OnComplete();
        }
        // The offset handed on is the total displacement so far. For a move or hold with origin
        // (0,0,0), target (2,0,0) and carried offset (1,0,0), it is (3,0,0). Scale passes its
        // pivot offset; other types pass the carried offset unchanged.
        if (mType == TweenClipType.MoveTo || mType == TweenClipType.Hold)
        {
            Sequence.ClipComplete(mTarget - mOrigin + InitialOffset);
        }
        else if (mType == TweenClipType.ScaleTo)
        {
            Sequence.ClipComplete(CurrentOffset + InitialOffset);
        }
        else
        {
            Sequence.ClipComplete(InitialOffset);
        }
    }

    public virtual void WrapUp()
    {
    }

    /// <summary>
    /// The guard matters for the last clip: its sequence keeps calling Update on it after it ends,
    /// and mTicker stays past mTime, so without the guard End would run every frame.
    /// </summary>
    protected void CheckComplete()
    {
        if (mComplete)
        {
            return;
        }

        // With PingPong(2), the first finish makes the count 1 and reverses, and the second makes
        // it 2 and ends. A total of 0 or 1 ends after one pass.
        mLoopCount++;

        if (mLoop == TweenLoopType.PingPong && mLoopCount < mTotalLoops)
        {
            Reverse();
        }
        else if (mLoop == TweenLoopType.Loop && mLoopCount < mTotalLoops)
        {
            Reset();
        }
        else
        {
            End();
        }
    }

    public TweenClip PingPong(int times)
    {
        mLoop = TweenLoopType.PingPong;
        mTotalLoops = times;
        return this;
    }

    public TweenClip Loop(int times)
    {
        mLoop = TweenLoopType.Loop;
        mTotalLoops = times;
        return this;
    }

    /// <summary>
    /// Makes rotations and scales pivot on point. The local flag says whether point is in the
    /// object's local space or in world space.
    /// </summary>
    public TweenClip RelativeTo(Vector3 point, bool local)
    {
        mOffCenter = true;
        mLocalPivot = local;
        mPivot = point;
        return this;
    }

    /// <summary>
    /// Swapping origin and target plays the clip backwards from where it stands. Start position is
    /// re-read, and the current offset is folded into InitialOffset so relative moves continue from
    /// the reached displacement.
    /// </summary>
    public void Reverse()
    {
        mTicker = 0.0f;
        mComplete = false;
        Vector3 o = mOrigin;
        mOrigin = mTarget;
        mTarget = o;
        mStartPos = Sequence.Object.transform.position;
        InitialOffset = CurrentOffset + InitialOffset;
    }

    /// <summary>
    /// Only the timer restarts. mOrigin and mTarget keep their captured values, so a Loop replays
    /// the same span from its start.
    /// </summary>
    public void Reset()
    {
        mTicker = 0.0f;
        mComplete = false;
    }

    /// <summary>
    /// Absolute world move to the eased point between mOrigin and mTarget. The factor mTicker /
    /// mTime stays within 0..1 in this branch.
    /// </summary>
    private void EvaluateFade()
    {
        if (mTicker > mTime)
        {
            Sequence.Object.transform.position = mTarget;
            CheckComplete();
        }
        else
        {
            float factor = mTicker / mTime;
            Vector3 value = Easing.EaseVector(mFunction, mOrigin, mTarget, factor);
            Sequence.Object.transform.position = value;
        }
    }

    private void EvaluateLocalMove()
    {
        if (mTicker > mTime)
        {
            Sequence.Object.transform.localPosition = mTarget;
            CheckComplete();
        }
        else
        {
            float factor = mTicker / mTime;
            Vector3 value = Easing.EaseVector(mFunction, mOrigin, mTarget, factor);
            Sequence.Object.transform.localPosition = value;
        }
    }

    /// <summary>
    /// Written on top of whatever position the object has this frame: the carried offset plus the
    /// eased displacement from mOrigin. The final frame adds the full mTarget - mOrigin.
    /// </summary>
    private void EvaluateRelativeMove()
    {
        if (mTicker > mTime)
        {
            Sequence.Object.transform.position = Sequence.Object.transform.position + InitialOffset + mTarget - mOrigin;
            CheckComplete();
        }
        else
        {
            float factor = mTicker / mTime;
            CurrentOffset = Easing.EaseVector(mFunction, mOrigin, mTarget, factor) - mOrigin;
            Sequence.Object.transform.position = (Sequence.Object.transform.position + InitialOffset + CurrentOffset);
        }
    }

    /// <summary>
    /// Pins the object to mTarget every frame, overriding any other write. A non-positive time
    /// never completes here.
    /// </summary>
    private void EvaluateHold()
    {
        Sequence.Object.transform.position = mTarget;

        if (mTime > 0.0f && mTicker > mTime)
        {
            CheckComplete();
        }
    }

    private void EvaluateRotate()
    {
        if (mTicker > mTime)
        {
            Sequence.Object.transform.localEulerAngles = mTarget;
            CheckComplete();
        }
        else
        {
            float factor = mTicker / mTime;
            Vector3 angles = Easing.EaseVector(mFunction, mOrigin, mTarget, factor);
            Sequence.Object.transform.localEulerAngles = angles;
            if (mOffCenter)
            {
                Vector3 dif = angles - mOrigin;
                // Only the start position is swung around the pivot by the angle change. The final
                // frame sets the angles but leaves the position where the last eased frame put it.
                Sequence.Object.transform.position = Utils.RotatePointAroundPivot(mStartPos, mPivot, dif);
            }
        }
    }

    private void EvaluateScale()
    {
        if (mTicker > mTime)
        {
            Sequence.Object.transform.localScale = mTarget;

            if (mOffCenter)
            {
                Vector3 dif = mOrigin - mTarget;
                // Per-axis product of the pivot vector and the scale lost. Pivot (0.5,0,0), origin
                // scale 1 and scale 2 give dif -1 and an offset of (-0.5,0,0) from the start
                // position.
                CurrentOffset = new Vector3(mPivot.x * dif.x, mPivot.y * dif.y, mPivot.z * dif.z);
                Sequence.Object.transform.position = mStartPos + CurrentOffset;
            }

            CheckComplete();
        }
        else
        {
            float factor = mTicker / mTime;
            Vector3 scale = Easing.EaseVector(mFunction, mOrigin, mTarget, factor);
            Sequence.Object.transform.localScale = scale;

            if (mOffCenter)
            {
                Vector3 dif = mOrigin - scale;
                CurrentOffset = new Vector3(mPivot.x * dif.x, mPivot.y * dif.y, mPivot.z * dif.z);
                Sequence.Object.transform.position = mStartPos + CurrentOffset;
            }
        }
    }

    private void EvaluateRelativeScale()
    {
        if (mTicker > mTime)
        {
            Sequence.Object.transform.localScale = mTarget;

            if (mOffCenter)
            {
                Vector3 dif = mOrigin - mTarget;
                CurrentOffset = new Vector3(mPivot.x * dif.x, mPivot.y * dif.y, mPivot.z * dif.z);
                // Unlike EvaluateScale, this adds to the current position, the same layering that
                // EvaluateRelativeMove uses for non-chief clips.
                Sequence.Object.transform.position += CurrentOffset + InitialOffset;
            }

            CheckComplete();
        }
        else
        {
            float factor = mTicker / mTime;
            Vector3 scale = Easing.EaseVector(mFunction, mOrigin, mTarget, factor);

            Sequence.Object.transform.localScale = scale;

            if (mOffCenter)
            {
                Vector3 dif = mOrigin - scale;
                CurrentOffset = new Vector3(mPivot.x * dif.x, mPivot.y * dif.y, mPivot.z * dif.z);
                Sequence.Object.transform.position += CurrentOffset + InitialOffset;
            }
        }
    }
    private void EvaluateUpdate()
    {
        if (mTicker > mTime)
        {
            // The last call passes exactly 1, so the callback ends at its final state even when a
            // frame overshoots mTime.
            updateFunc(1.0f);
            CheckComplete();
        }
        else
        {
            float factor = mTicker / mTime;
            float val = mFunction(0, 1, factor);
            updateFunc(val);
        }
    }

    /// <summary>
    /// Receives the eased progress mFunction(0, 1, t) for Update and LateUpdate clips, ending with
    /// exactly 1.
    /// </summary>
    public delegate void UpdateFunction(float value);
}
