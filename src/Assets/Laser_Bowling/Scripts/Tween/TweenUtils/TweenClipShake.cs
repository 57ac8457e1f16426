/*
 * Shakes the sequence object's local position in x and y and its local z rotation. Every
 * 1/Frequency seconds a new random target is chosen, and the object eases toward it from the
 * previous one with EaseInOutQuad. Offsets are relative to the local position and angles captured
 * at activation, plus the carried InitialOffset. With a positive time, the final step eases back
 * to rest and then CheckComplete runs; a time of zero or less keeps shaking until the clip is
 * ended another way. WrapUp shortens the time so the shake settles within one more step.
 */
using System;
using UnityEngine;

public class TweenClipShake : TweenClip
{
    public float Frequency;

    public Vector2 Magnitude;
    public float RotationMagnitude;

    private float mStepTime;
    private Vector2 mLastStepPos;
    private float mLastStepRot;
    private float mStepTicker;
    private Vector2 mThisStepPos;
    private float mThisStepRot;
    
    public TweenClipShake(TweenClipType type, float freq, Vector2 mag, float rotMag, float time, float delay)
    {        
        mType = type;
        Frequency = freq;
        Magnitude = mag;
        RotationMagnitude = rotMag;
        mTime = time;
        mTicker = 0.0f;
        mOffCenter = false;
        mLoop = TweenLoopType.None;
        mLoopCount = 0;
        Initialized = false;
        mComplete = false;
        mDelay = delay;
        // Step length in seconds: a frequency of 20 gives 0.05 s per random target.
        mStepTime = (1.0f / Frequency);
        mStepTicker = 0.0f;
        mFunction = Easing.EaseFunction(EaseType.EaseInOutQuad);
    }

    protected override void ActivateInternal(Vector3 offset)
    {
        mTicker = 0.0f;

        InitialOffset = offset;

        ActivateForShake();
              

        if (OnStart != null)
        {
            OnStart();
        }
    }

    private void ActivateForShake()
    {
        Initialized = true;
        mStartPos = Sequence.Object.transform.localPosition;
        mOrigin = Sequence.Object.transform.localEulerAngles;
        mThisStepPos = Vector3.zero;
        // The first step eases from rest, meaning zero offset and the original z angle, toward the
        // first random target.
        mThisStepRot = mOrigin.z;
        EvaluateNewStep();
    }

    public override void WrapUp()
    {
        // Ends one step from now. With mTicker at 1.2 and a 0.1 s step, mTime becomes 1.3, so from
        // the next frame the final-step branch eases back to rest.
        mTime = mTicker + mStepTime;
    }

    public override void Update()
    {
        if (!Initialized)
        {
            return;
        }

        mTicker += Time.deltaTime;
        mStepTicker += Time.deltaTime;

        if (mStepTicker >= mStepTime)
        {
            // The remainder is kept so steps stay on a fixed grid: with a 0.05 s step, 0.06
            // becomes 0.01.
            mStepTicker = mStepTicker - mStepTime;
            EvaluateNewStep();
        }

        EvaluateForShake();
    }

    private void EvaluateNewStep()
    {
        mLastStepPos = mThisStepPos;
        mLastStepRot = mThisStepRot;

        float x = UnityEngine.Random.Range(-Magnitude.x, Magnitude.x);
        float y = UnityEngine.Random.Range(-Magnitude.y, Magnitude.y);

        mThisStepPos = new Vector2(x, y);

        // A target within a quarter of Magnitude's length of the previous one is pushed away. If
        // it is also near the centre, each axis is redrawn between 25% and 100% of its magnitude
        // with a random sign; otherwise it is mirrored through the centre.
        if(Vector2.Distance(mThisStepPos, mLastStepPos) < Magnitude.magnitude * 0.25f)
        {

            if(mThisStepPos.magnitude < Magnitude.magnitude * 0.25f)
            {
                x = UnityEngine.Random.Range(Magnitude.x * 0.25f, Magnitude.x);
                y = UnityEngine.Random.Range(Magnitude.y * 0.25f, Magnitude.y);

                // Integer Range(0, 10) yields 0 to 9, so values above 4 flip the sign half the
                // time.
                x = UnityEngine.Random.Range(0, 10) > 4 ? -x : x;
                y = UnityEngine.Random.Range(0, 10) > 4 ? -y : y;

                mThisStepPos = new Vector2(x,y);

            }
            else
            {
                x = -x;
                y = -y;

                mThisStepPos = new Vector2(x, y);
            }

            
        }

        mThisStepRot = mOrigin.z + UnityEngine.Random.Range(-RotationMagnitude, RotationMagnitude);

        // Likewise, a rotation change under a quarter of RotationMagnitude is pushed a further 30%
        // of it in a random direction.
        if(Math.Abs(mThisStepRot - mLastStepRot) < RotationMagnitude * 0.25f)
        {
            mThisStepRot += UnityEngine.Random.Range(0, 10) > 4 ? -RotationMagnitude * 0.3f : RotationMagnitude * 0.3f;
        }

    }

    private void EvaluateForShake()
    {
        // Past the end, the exact start pose plus the carried offset is restored before
        // CheckComplete.
        if (mTime > 0.0f && mTicker > mTime)
        {
            Sequence.Object.transform.localPosition = mStartPos + InitialOffset;
            Sequence.Object.transform.localEulerAngles = mOrigin;
            CheckComplete();
        }
        else if (mTime > 0.0f && mTicker > mTime - mStepTime)
        {
            float factor = mStepTicker / mStepTime;
            CurrentOffset = Easing.EaseVector(mFunction, mLastStepPos, Vector3.zero, factor);
            Sequence.Object.transform.localPosition = mStartPos + InitialOffset + CurrentOffset;
            float z2 = mFunction(mLastStepRot, mOrigin.z, factor);
            Sequence.Object.transform.localEulerAngles = new Vector3(mOrigin.x, mOrigin.y, z2);
        }
        else
        {
            float factor = mStepTicker / mStepTime;
            CurrentOffset = Easing.EaseVector(mFunction, mLastStepPos, mThisStepPos, factor);
            Sequence.Object.transform.localPosition = mStartPos + InitialOffset + CurrentOffset;
            float z = mFunction(mLastStepRot, mThisStepRot, factor);
            Sequence.Object.transform.localEulerAngles = new Vector3(mOrigin.x, mOrigin.y, z);
        }
    }
}
