/*
 * Moves a RectTransform's anchoredPosition by a fixed delta over time, adding only each frame's
 * change so that movement from other sources is kept.
 */
using UnityEngine;

public class TweenClipUIMoveBy : TweenClip
{
    private RectTransform mRect;
    /// <summary>
    /// mLastPercent is the eased fraction already applied, and mTotalMoved is the delta already
    /// added.
    /// </summary>
    private float mLastPercent;
    private Vector3 mTotalMoved;

    public TweenClipUIMoveBy(RectTransform rect, Vector3 end, float time, EaseType ease, float delay)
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
        if (!Initialized)
        {
            return;
        }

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
            Logger.Log("Error, The rect transform for this Tween is null: TweenClipUIMoveBy " + mTarget.ToString() + " - from Comp: " + Sequence.MyComp.Tag, 2, LogTag.Default);
            End();
            return;
        }

        mDelayTimer = null;

        mTicker = 0.0f;

        Initialized = true;
    }

    public override void WrapUp()
    {

    }

    private void EvaluateMove()
    {
        if (mTicker > mTime)
        {
            // The remainder is added so the total equals the target exactly: target (100,0) with
            // 96 already moved adds 4.
            mRect.anchoredPosition += (Vector2)(mTarget - mTotalMoved);
            CheckComplete();
        }
        else
        {
            float factor = mTicker / mTime;
            float easeFactor = mFunction(0.0f, 1.0f, factor);
            // Each frame adds the growth of the eased fraction: 0.3 then 0.5 with target (100,0)
            // adds 30, then 20.
            float percentMove = (easeFactor - mLastPercent);
            Vector3 movement = mTarget * percentMove;
            mRect.anchoredPosition += (Vector2)movement;
            mTotalMoved += movement;
            mLastPercent = easeFactor;
        }
    }
}
