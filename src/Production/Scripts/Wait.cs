/*
 * For makes sure GameClock exists and queues a Timer. GameClock calls Update each frame, which
 * counts each timer down by the scaled or unscaled frame time and fires it once at zero or below.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Delayed calls on the game clock (unscaled: on real time, running while the game is paused).
public static class Wait
{
    private static List<Timer> mTimers = new List<Timer>();

    public static Timer For(float delay, Action onComplete, bool unscaled = false)
    {
        GameClock.Ensure();
        Timer timer = new Timer(delay, onComplete, unscaled);
        mTimers.Add(timer);
        return timer;
    }

    public static void Remove(Timer timer)
    {
        if (timer != null)
        {
            timer.Active = false;
            mTimers.Remove(timer);
        }
    }

    public static void Reset()
    {
        for (int i = 0; i < mTimers.Count; i++)
        {
            mTimers[i].Active = false;
        }
        mTimers.Clear();
    }

    // Called once a frame by GameClock.
    public static void Update()
    {
        if (mTimers.Count == 0)
        {
            return;
        }
        // Works on a copy: timers added by a callback start ticking next frame, and ones cancelled
        // earlier this frame are skipped and dropped.
        Timer[] timers = mTimers.ToArray();
        for (int i = 0; i < timers.Length; i++)
        {
            Timer timer = timers[i];
            if (!timer.Active)
            {
                mTimers.Remove(timer);
                continue;
            }
            timer.Remaining -= timer.Unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            if (timer.Remaining > 0f)
            {
                continue;
            }
            // The timer leaves the list before OnComplete runs; a delay of 0 still waits for the
            // next Update.
            timer.Active = false;
            mTimers.Remove(timer);
            if (timer.OnComplete != null)
            {
                timer.OnComplete();
            }
        }
    }
}
