/*
 * On Enter, counts down whole seconds from Count, changing the text only when the whole-second
 * value changes. When it reaches zero it shows GO!, runs the action given to SetOnGoAction once,
 * and removes its own dialog half a second later.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "3, 2, 1, GO!" shown before a timed level starts ("Countdown_UI").
/// </summary>
public class CountdownController : DialogController
{
    public Text CountText;
    public int Count = 3;

    private Action mOnGo;
    private float mTicker;
    private int mShown;
    private bool mCounting = false;

    public override void Enter()
    {
        base.Enter();
        mTicker = 0f;
        mShown = Count;
        mCounting = true;
        ShowCount();
        Entered();
    }

    public override void Exit(bool terminate = false)
    {
        base.Exit(terminate);
        Exited();
    }

    public void SetOnGoAction(Action onGo)
    {
        mOnGo = onGo;
    }

    void Update()
    {
        if (!mCounting)
        {
            return;
        }

        mTicker += Time.deltaTime;
        // With Count 3, left is 2 after 1.2 s and 0 at 3.0 s.
        int left = Count - Mathf.FloorToInt(mTicker);
        // A long frame can skip a number, and left may drop below 0, which still triggers GO.
        if (left == mShown)
        {
            return;
        }

        mShown = left;
        ShowCount();
        if (left <= 0)
        {
            mCounting = false;
            Action go = mOnGo;
            // Cleared before the call, so the action runs only once.
            mOnGo = null;
            if (go != null)
            {
                go();
            }
            Wait.For(0.5f, () => { DialogManager.Instance.Remove(Name); });
        }
    }

    void ShowCount()
    {
        if (CountText != null)
        {
            CountText.text = (mShown > 0) ? mShown.ToString() : "GO!";
        }
    }
}
