/*
 * Runs tweens from the game clock. A Set holds tracks looked up by integer id, and each Track is a
 * queue of steps with begin, progress and done callbacks. Play puts a set in a shared static list;
 * the static Update advances every playing set, which advances each of its tracks by the frame's
 * delta time. When all of a set's tracks are done it leaves the list and its OnComplete runs,
 * while Kill removes it without that call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Tween sets on the game clock: a Set plays its tracks side by side, each track runs its steps one after another,
// and the set completes when every track is done.
public static class RedTween
{
    #region Steps

    /// <summary>
    /// OnBegin runs once as the step starts, OnProgress gets the eased progress each frame and
    /// exactly 1 at the end, and OnDone runs after that.
    /// </summary>
    private class Step
    {
        public float Duration;
        public EaseType Ease = EaseType.Linear;
        public Action OnBegin;
        public Action<float> OnProgress;
        public Action OnDone;
    }

    #endregion

    public class Track
    {
        private List<Step> mSteps = new List<Step>();
        /// <summary>
        /// Index of the running step; reaching the step count means the track is done.
        /// </summary>
        private int mIndex = 0;
        private float mElapsed = 0f;
        private bool mBegun = false;

        public bool Done { get { return mIndex >= mSteps.Count; } }

        public Track AddWait(float time, Action onDone = null)
        {
            Step step = new Step();
            step.Duration = time;
            step.OnDone = onDone;
            mSteps.Add(step);
            return this;
        }

        public Track AddUIMoveBy(RectTransform target, Vector3 delta, float time, EaseType ease, Action onDone = null)
        {
            // The start point is captured when the step begins, not when it is added, so the move
            // is relative to wherever earlier steps left the target; the z of delta is ignored.
            Vector2 from = Vector2.zero;
            Step step = new Step();
            step.Duration = time;
            step.Ease = ease;
            step.OnDone = onDone;
            step.OnBegin = delegate() { if (target != null) from = target.anchoredPosition; };
            step.OnProgress = delegate(float p)
            {
                if (target != null)
                {
                    target.anchoredPosition = new Vector2(from.x + delta.x * p, from.y + delta.y * p);
                }
            };
            mSteps.Add(step);
            return this;
        }

        public Track AddScaleTo(GameObject target, Vector3 scale, float time, EaseType ease)
        {
            Vector3 from = Vector3.one;
            Step step = new Step();
            step.Duration = time;
            step.Ease = ease;
            step.OnBegin = delegate() { if (target != null) from = target.transform.localScale; };
            step.OnProgress = delegate(float p)
            {
                if (target != null)
                {
                    target.transform.localScale = from + (scale - from) * p;
                }
            };
            mSteps.Add(step);
            return this;
        }

        // Calls the function with the eased progress, 0 to 1, every frame for the given time.
        public Track AddStepFunction(Action<float> function, float time, EaseType ease = EaseType.Linear)
        {
            Step step = new Step();
            step.Duration = time;
            step.Ease = ease;
            step.OnProgress = function;
            mSteps.Add(step);
            return this;
        }

        public void Update(float dt)
        {
            // Time left over when a step ends carries into the next one, so several short steps
            // can finish in one call. With steps of 0.1 and 0.2 and dt 0.25, the first ends, 0.15
            // carries over and the second reports progress 0.75 before easing. A zero-length step
            // finishes on the call that starts it.
            while (mIndex < mSteps.Count)
            {
                Step step = mSteps[mIndex];
                if (!mBegun)
                {
                    mBegun = true;
                    mElapsed = 0f;
                    if (step.OnBegin != null)
                    {
                        step.OnBegin();
                    }
                }
                mElapsed += dt;
                if (mElapsed < step.Duration)
                {
                    if (step.OnProgress != null)
                    {
                        step.OnProgress(Easing.EaseFunction(step.Ease)(0f, 1f, mElapsed / step.Duration));
                    }
                    return;
                }
                dt = mElapsed - step.Duration;
                mIndex++;
                mBegun = false;
                if (step.OnProgress != null)
                {
                    step.OnProgress(1f);
                }
                if (step.OnDone != null)
                {
                    step.OnDone();
                }
            }
        }
    }

    public class Set
    {
        public string Name;
        public Action OnComplete;
        public bool UseUnscaledTime = false;

        /// <summary>
        /// The dictionary finds tracks by id, and the list keeps creation order for updates.
        /// </summary>
        private Dictionary<int, Track> mTrackById = new Dictionary<int, Track>();
        private List<Track> mTracks = new List<Track>();
        private bool mKilled = false;

        public Set(string name, Action onComplete)
        {
            Name = name;
            OnComplete = onComplete;
        }

        public bool Killed { get { return mKilled; } }

        // The track with this id; made when missing if create is set.
        public Track Track(int id, bool create)
        {
            Track track;
            // With create false a missing id returns null.
            if (!mTrackById.TryGetValue(id, out track) && create)
            {
                track = new Track();
                mTrackById[id] = track;
                mTracks.Add(track);
            }
            return track;
        }

        public void Play()
        {
            // Clears the kill flag so a killed set can be played again, and never lists the same
            // set twice.
            mKilled = false;
            GameClock.Ensure();
            if (!sPlaying.Contains(this))
            {
                sPlaying.Add(this);
            }
        }

        // Stops the set where it is; OnComplete is not called.
        public void Kill()
        {
            mKilled = true;
            sPlaying.Remove(this);
        }

        // Returns true once every track is done.
        public bool Update()
        {
            // Unscaled time keeps running when Time.timeScale is 0.
            float dt = UseUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            bool done = true;
            // Stops early if a step callback killed the set; a set with no tracks counts as done
            // on its first update.
            for (int i = 0; i < mTracks.Count && !mKilled; i++)
            {
                mTracks[i].Update(dt);
                done &= mTracks[i].Done;
            }
            return done && !mKilled;
        }
    }

    private static List<Set> sPlaying = new List<Set>();

    public static Set CreateSet(string name, Action onComplete = null)
    {
        return new Set(name, onComplete);
    }

    // Plays one step function after a delay, then calls onDone.
    public static Set StepFunction(Action<float> function, float time, EaseType ease, Action onDone, float delay)
    {
        Set set = CreateSet("StepFunction", onDone);
        // The delay is a wait step on the same track, so the function only starts after it, and
        // onDone runs as the set's OnComplete.
        if (delay > 0f)
        {
            set.Track(0, true).AddWait(delay);
        }
        set.Track(0, true).AddStepFunction(function, time, ease);
        set.Play();
        return set;
    }

    // Called once a frame by GameClock.
    public static void Update()
    {
        if (sPlaying.Count == 0)
        {
            return;
        }
        // Works on a copy so callbacks can play, kill or finish sets mid-loop; sets killed or
        // removed meanwhile are skipped.
        Set[] sets = sPlaying.ToArray();
        for (int i = 0; i < sets.Length; i++)
        {
            Set set = sets[i];
            if (set.Killed || !sPlaying.Contains(set))
            {
                continue;
            }
            if (set.Update())
            {
                // The set leaves the list before OnComplete, so the callback can play it again.
                sPlaying.Remove(set);
                if (set.OnComplete != null)
                {
                    set.OnComplete();
                }
            }
        }
    }
}
