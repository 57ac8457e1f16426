/*
 * Moves a RectTransform's anchoredPosition from where it is at activation to an absolute target,
 * eased over the clip time. It sets the target exactly on the frame that passes mTime.
 */
using UnityEngine;

public class TweenClipUIMoveTo : TweenClip
{
    private RectTransform mRect;

    public TweenClipUIMoveTo(RectTransform rect, Vector3 end, float time, EaseType ease, float delay)
    {
        mRect = rect;
        mFunction = Easing.EaseFunction(ease);
        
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

    public override void Update()
    {
        if(!Initialized)
        {
            return;
        }

        // Unity's overloaded null comparison also treats a destroyed rect or object as null, so
        // the clip ends instead of touching it.
        if (mRect == null || mRect.gameObject == null)
        {
            End();
        }
        else
        {
            mTicker += Time.deltaTime;
            EvaluateMove();
        }
    }

    protected override void ActivateInternal(Vector3 offset)
    {
        if (mRect == null)
        {
            Logger.Log("Error, The rect transform for this Tween is null: TweenClipUIMoveTo " + mTarget.ToString() + " - from Comp: " +  Sequence.MyComp.Tag, 3, LogTag.Default);
            End();
            return;
        }

        mDelayTimer = null;

        mTicker = 0.0f;

        InitialOffset = offset;

        // The start is recaptured on each activation, so the move always begins at the rect's
        // current anchored position.
        mOrigin = mRect.anchoredPosition;
        
        Initialized = true;
    }

    public override void WrapUp()
    {
        
    }

    private void EvaluateMove()
    {
        if (mTicker > mTime)
        {
            mRect.anchoredPosition = mTarget;
            CheckComplete();
        }
        else
        {
            float factor = mTicker / mTime;
            Vector3 value = Easing.EaseVector(mFunction, mOrigin, mTarget, factor);
            mRect.anchoredPosition = value;
        }
    }
}
