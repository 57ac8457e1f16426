using System;
using UnityEngine;

/// <summary>
/// Base of a lesson's animated pages (LSN_Dispenser, LSN_Ice...). Each frame loops its RedTween set
/// until the player moves on.
/// </summary>
public abstract class LessonModule : MonoBehaviour
{
    public int FrameCount = 1;

    protected int mCurrentFrame = -1;
    private RedTween.Set mCurrentSet;

    public int CurrentFrame
    {
        get { return mCurrentFrame; }
    }

    public virtual void Initialize()
    {
        mCurrentFrame = -1;
        mCurrentSet = null;
    }

    public void ShowFrame(int frame)
    {
        StartFrame(frame);
    }

    protected virtual void StartFrame(int frame)
    {
        StopSet();
        mCurrentFrame = frame;
    }

    public virtual void Terminate()
    {
        StopSet();
        mCurrentFrame = -1;
    }

    /// <summary>
    /// Plays the frame's set and starts the frame again each time the set finishes.
    /// </summary>
    protected void LoopSet(RedTween.Set set, Action restart)
    {
        StopSet();
        mCurrentSet = set;
        int frame = mCurrentFrame;
        set.OnComplete = () =>
        {
            if (mCurrentSet == set && mCurrentFrame == frame && restart != null)
            {
                restart();
            }
        };
        set.Play();
    }

    void StopSet()
    {
        if (mCurrentSet != null)
        {
            RedTween.Set set = mCurrentSet;
            mCurrentSet = null;
            set.Kill();
        }
    }
}
