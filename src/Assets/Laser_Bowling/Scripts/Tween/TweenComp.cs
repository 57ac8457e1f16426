/*
 * Groups the TweenSequences that play together under a tag and reports to Tween.CompComplete once
 * all of them are complete. Update and LateUpdate run the sequences in the order they were added,
 * so sequence 0 writes absolute values before later sequences on the same object add relative
 * ones. Each sequence calls SequenceComplete back when it finishes or is killed. The call that
 * finds every sequence complete stops them, clears the list, runs OnComplete and reports the comp.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TweenComp
{
    private bool mActive;

    public string Tag;
    public System.Action OnComplete;
    private List<TweenSequence> mSequences = new List<TweenSequence>();

    public TweenComp(string tag, bool createdFromTweenManager)
	{
		Tag = tag;
		mActive = false;

		if (!createdFromTweenManager) {
			Logger.Log ("HEY DUMMY! Use TweenManager.CreateComp!!", 3, LogTag.Default);
		}
	}

    public int SequenceCount { get { return mSequences.Count; } }
    public List<TweenSequence> Sequences { get  { return mSequences; } }

    public void Update()
    {
        if (!mActive)
        {
            return;
        }

        for (int i = 0; i < mSequences.Count; ++i)
        {
            mSequences[i].Update();
        }
    }

    public void LateUpdate()
    {
        if (!mActive)
        {
            return;
        }

        for (int i = 0; i < mSequences.Count; ++i)
        {
            mSequences[i].LateUpdate();
        }
    }

    public void Activate()
    {
        mActive = true;
    }

    public void Play()
    {
        Activate();
        for (int i = 0; i < mSequences.Count; ++i)
        {
            mSequences[i].Activate();
        }
    }

    public void Stop()
    {
        // ForceKill calls back into SequenceComplete, so killing the last running sequence already
        // clears the list and fires completion. The check after the loop fires it only for a comp
        // that was empty from the start or whose sequences were all complete beforehand.
        bool hadSequences = mSequences.Count > 0;
        for(int i = 0; i < mSequences.Count; ++i)
        {
            if(!mSequences[i].IsComplete)
            {
                mSequences[i].ForceKill();
            }
        }
        if (!hadSequences || mSequences.Count > 0)
        {
            SequenceComplete();
        }
    }

    public void Kill()
    {
        // OnComplete is dropped first, so the completion that the ForceKill callbacks may trigger
        // does not run it.
        OnComplete = null;
        for (int i = 0; i < mSequences.Count; ++i)
        {
            if(!mSequences[i].IsComplete)
            {
                mSequences[i].ForceKill();
            }
        }
        mSequences.Clear();
        Tween.CompComplete(this);
    }

    public TweenSequence AddSequence(GameObject obj, System.Action onComplete = null, float delay = 0.0f)
    {
        // The id is the position in the list, so the first sequence gets 0, which AddClip treats
        // as the chief.
        TweenSequence seq = new TweenSequence(this, obj, onComplete, delay, mSequences.Count);
        mSequences.Add(seq);
        return seq;
    }

    public void SequenceComplete(TweenSequence seq)
    {
        SequenceComplete();
    }

    public void SequenceComplete()
    {
        // An empty list counts as done, so this also completes a comp with no sequences.
        if (SequencesDone())
        {
            for (int i = 0; i < mSequences.Count; ++i)
            {
                mSequences[i].ForceEnd();
            }

            mSequences.Clear();
            if(OnComplete != null)
            {
                OnComplete();
            }
            Tween.CompComplete(this);
        }
    }

    private bool SequencesDone()
    {
        int completecount = 0;

        for (int i = 0; i < mSequences.Count; ++i)
        {
            if (mSequences[i].IsComplete)
            {
                ++completecount;
            }
        }

        if (completecount == mSequences.Count)
        {
            return true;
        }

        return false;
    }
}
