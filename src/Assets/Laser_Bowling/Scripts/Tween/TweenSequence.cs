/*
 * Plays a list of TweenClips on one GameObject one after another, with an optional start delay and
 * a whole-sequence Loop or PingPong. Activate starts clip 0 with a zero offset. Each clip's End
 * calls ClipComplete, which activates the next clip with the offset the finished one handed over,
 * or runs SequenceComplete after the last. Clips activated once keep Initialized, so later passes
 * restart them through Reset or Reverse rather than recapturing their start state. The owning
 * TweenComp drives Update and LateUpdate and is told when the sequence finishes or is killed.
 */
using System.Collections.Generic;
using UnityEngine;

public class TweenSequence
{
    private bool mActive;
    private bool mComplete;
    private int mCurrent;
    private float mDelay;
    private int mId;
    private TweenLoopType mLoop;
    private int mLoopCount;
    private TweenComp mComp;
    private bool mWaiting;
    private bool mReverse;

    private System.Action mEndAction;
    private List<TweenClip> mClips = new List<TweenClip>();
    private int mTotalLoops;
    private float mTicker;
    public GameObject Object;    

    public TweenSequence(TweenComp comp, GameObject obj, System.Action end, float delay, int id)
    {
        mComp = comp;
		Object = obj;
        mEndAction = end;
        mDelay = delay;
        mActive = false;
        mWaiting = false;
        mLoopCount = 0;
        mLoop = TweenLoopType.None;
        mReverse = false;
        mComplete = false;
        mId = id;
    }

    public TweenClip CurrentClip
    {
        get
        {
            return mClips[mCurrent];
        }
    }

    public bool IsLast
    {
        get
        {
            // True when the comp holds just this one sequence. A negative-time hold uses it to end
            // at once.
            return mComp.SequenceCount == 1;
        }
    }

    public bool IsComplete
    {
        get
        {
            return mComplete;
        }
    }

    public TweenComp MyComp
    {
        get
        {
            return mComp;
        }
    }

    public void Update()
    {
        if (mWaiting)
        {
            // The start delay is counted here. The frame that reaches it only activates clip 0 and
            // does not update it.
            mTicker += Time.deltaTime;
            if (mTicker >= mDelay)
            {
                mWaiting = false;
                Activate(false);
                return;
            }
        }

        if (mActive)
        {
			// A lost object kills the sequence, which marks it complete and tells the comp.
			if (Object == null) {
				ForceKill ();
			}

            mTicker += Time.deltaTime;
            mClips[mCurrent].Update();
        }
    }

    public void LateUpdate()
    {
        if (mActive)
        {
			if (Object == null) {
				ForceKill ();
			}
            mClips[mCurrent].LateUpdate();
        }
    }

    public void Activate()
    {
        if(mDelay > 0.01f)
        {
            mWaiting = true;
        }
        else
        {
            Activate(false);
        }
    }

    /// <summary>
    /// Both the first start and Reset begin again at clip 0 with a zero offset. Clip 0 recaptures
    /// its start state each time, while later clips do not.
    /// </summary>
    public void Activate(bool loop)
    {
        if (mClips.Count <= 0)
        {
            return;
        }

        mActive = true;

        mCurrent = 0;
        mClips[0].Activate(Vector3.zero);
    }

    public TweenSequence SetOnComplete(System.Action end)
    {
        mEndAction = end;
        return this;
    }

    public void Play()
    {
        // An empty sequence is killed so its comp can still complete. Otherwise the whole comp is
        // played, not just this sequence.
        if (mClips.Count == 0)
        {
            ForceKill();
            return;
        }
        mComp.Play();
    }

    public void SequenceComplete()
    {
        // Counting matches TweenClip: Loop(3) runs three passes, and 0 or 1 means a single pass.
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
            mComplete = true;
            if (mEndAction != null)
            {
                mEndAction();
            }
            mComp.SequenceComplete(this);
        }        
    }

    public void ClipComplete(Vector3 offset)
    {
        // Walks forward, or backward after a PingPong reversal. Running off either end puts the
        // index back on the last valid clip, which keeps mClips[mCurrent] in range for the updates
        // that still run, and then finishes the pass.
        mCurrent = mReverse ? mCurrent - 1 : mCurrent + 1;

        if (!mReverse && mCurrent >= mClips.Count)
        {
            --mCurrent;
            SequenceComplete();
        }
        else if (mReverse && mCurrent < 0)
        {
            ++mCurrent;
            SequenceComplete();
        }
        else if (!mClips[mCurrent].Initialized)
        {
            // Only first-time clips are activated here. Already initialized clips were restarted
            // by Reverse or Reset and simply resume being updated.
            mClips[mCurrent].Activate(offset);
        }
    }

    public void ForceEnd()
    {
        mActive = false;
    }

    public void ForceKill()
    {
        // The end action is dropped so a killed sequence never runs it. Each clip is killed to
        // cancel any pending delay timers.
        mEndAction = null;
        mActive = false;
        mComplete = true;
        for (int i = 0; i < mClips.Count; ++i)
        {
            mClips[i].Kill();
        }
        mComp.SequenceComplete(this);
    }

    public void WrapUp()
    {
        // Only the last clip can be wrapped up; otherwise a warning is logged and nothing changes.
        if(mCurrent != mClips.Count - 1)
        {
            Logger.Log("Cannot Wrap Up Sequence", 2, LogTag.Default);
            return;
        }

        mClips[mCurrent].WrapUp();
    }

    public void EndEarly()
    {
        mActive = false;

        for (int i = 0; i < mClips.Count; ++i)
        {
            mClips[i].End();
        }

        mComplete = true;
        
        if (mEndAction != null)
        {
            mEndAction();
        }
        
        mComp.SequenceComplete(this);
    }

    public TweenSequence PingPong(int times)
    {
        mLoop = TweenLoopType.PingPong;
        mLoopCount = 0;
        mTotalLoops = times;
        return this;
    }

    public TweenSequence Loop(int times)
    {
        mLoop = TweenLoopType.Loop;
        mLoopCount = 0;
        mTotalLoops = times;
        return this;
    }

    public void Reverse()
    {
        for (int i = 0; i < mClips.Count; ++i)
        {
            mClips[i].Reverse();
        }
        // Repeat passes start without the sequence delay.
        mDelay = 0.0f;

        // The index jumps to the end the next pass starts from: the last clip after a forward
        // pass, clip 0 after a backward pass. With three clips, a reversed pass runs 2, 1, 0 and
        // ends when ClipComplete reaches -1.
        mCurrent = mReverse ? 0 : mClips.Count - 1;

        mReverse = !mReverse;
    }

    public void Reset()
    {
        for (int i = 0; i < mClips.Count; ++i)
        {
            mClips[i].Reset();
        }
        mDelay = 0.0f;

        Activate(true);
    }

    public TweenSequence AddClip(TweenClip clip)
    {
        mClips.Add(clip);

        // Sequence 0 and sequences on other objects write absolute values. A later sequence on
        // sequence 0's object gets non-chief clips that layer offsets on top.
        if(mId == 0)
        {
            clip.Chief = true;
        }
        else if (mComp.Sequences[0].Object == Object)
        {
            clip.Chief = false;
        }
        else
        {
            clip.Chief = true;
        }

        clip.Sequence = this;

		return this;
    }
}
