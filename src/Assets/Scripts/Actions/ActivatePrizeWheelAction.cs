/*
 * Tracks touch input on a prize wheel and defines Prize, which maps an angular range to a reward
 * item. Start subscribes HandleTouchDown to TouchDown. Each touch-down subscribes HandleRelease to
 * Release, and HandleRelease unsubscribes itself, so each press is paired with one release. A
 * touch-down also kills any leftover spin sequence while no spin is running. EndWeakSpin clears
 * both the sequence and the spinning flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivatePrizeWheelAction : BaseAction
{

    public List<Prize> Prizes = new List<Prize>();

    private ProgressWheelControl mWheel;
    private bool mTouching;
    private float dragSpeed;
    private Vector2 mLastPos;
    private float mDragSampleTicker;
    private float mDragSampleRate = 0.05f;
    private Vector2 mStartTouch;
    private TweenSequence mSpinSequence;
    private bool mSpinning;
    private float mFullSpinDist;
    private float mLastRotVal;
    private int mLastHighlightedIndex;
    private Vector3 mWheelCenter;
    private Vector2 mWheelUp;
    private float mLastAngle;
    private float mSpinSpeed;

    public ActivatePrizeWheelAction(ProgressWheelControl wheel)
    {
        mWheel = wheel;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        base.Start();

        Signal.AddListener<Vector2>(SigType.TouchDown, HandleTouchDown, true);

        return true;
    }

    public void HandleTouchDown(Vector2 pos)
    {
        // A leftover sequence is killed only while mSpinning is false, so a sequence flagged as
        // spinning keeps running.
        if (mSpinSequence != null && mSpinning == false)
        {
            mSpinSequence.ForceKill();
        }

        Signal.AddListener<Vector2>(SigType.Release, HandleRelease, true);

        mStartTouch = InputManager.Instance.InputPosition;
        mLastPos = InputManager.Instance.InputPosition;
        mTouching = true;
    }

    public void HandleRelease(Vector2 pos)
    {
        mTouching = false;

        Logger.Log("Spin Force: " + dragSpeed, 2, LogTag.Default);

        mLastRotVal = 0;

        Signal.RemoveListener<Vector2>(SigType.Release, HandleRelease);

    }

    /// <summary>
    /// Returns the index of the first prize whose range (MinAngle, MaxAngle] contains f. Indices
    /// above 4 are shifted down by one, so a match at index 5 returns 4. No match returns 0.
    /// </summary>
    int GetPrizeIndexAt(float f)
    {
        for (int i = 0; i < Prizes.Count; i++)
        {
            if(f > Prizes[i].MinAngle && f <= Prizes[i].MaxAngle)
            {
                return i > 4 ? i - 1 : i;
            }
        }
        return 0;
    }

    public void EndWeakSpin()
    {
        mSpinSequence = null;
        mSpinning = false;
    }


    public override void ActiveUpdate()
    {
    }


}

/// <summary>
/// Pairs a reward with the half-open angle range that GetPrizeIndexAt tests.
/// </summary>
public class Prize
{
    public RCR Item;
    public float MinAngle;
    public float MaxAngle;

    public Prize(float min, float max, RCR item)
    {
        Item = item;
        MinAngle = min;
        MaxAngle = max;
    }
}
