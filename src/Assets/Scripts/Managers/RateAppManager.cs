/*
 * Decides whether to show the rate dialog and records the player's answers. mData starts as
 * built-in defaults and is replaced by server data when Setup finds it; ShouldPrompt compares it
 * with the player's level, the last prompt's level and time, and past answers kept through
 * SaveUtils. CheckShowRatePrompt opens the dialog and holds the caller's callback until
 * CloseRateAppPrompt runs it, while ClosedQuoteBrowser counts visits that can bring the prompt
 * forward.
 */
using System;
using UnityEngine;

/// <summary>
/// Decides when to ask the player to rate the game (RateData thresholds against the player's progress and
/// history in the static save) and records their answers.
/// </summary>
public class RateAppManager
{
    private static RateAppManager _instance;
    private RateData mData;
    private Action mOnPromptClosed;
    /// <summary>
    /// Answers other than yes or no, counted only for telemetry; it is not saved, so it starts
    /// again at zero each run.
    /// </summary>
    private int mOtherCount;
    /// <summary>
    /// Quote-browser closes since the last prompt; enough of them lift the level checks in
    /// ShouldPrompt.
    /// </summary>
    private int mQuoteBrowserClosed;
    private bool mShowing;

    public static RateAppManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new RateAppManager();
            }
            return _instance;
        }
    }

    public bool Initialize()
    {
        mData = new RateData();
        return true;
    }

    public bool Setup()
    {
        RateData data = DataManager.Instance.GetData<RateData>(DataType.Rate, AccessLevel.StartAtServer);
        if (data != null)
        {
            mData = data;
        }
        // False when the server has no data; the defaults from Initialize stay in use.
        return data != null;
    }

    private int PlayerLevel
    {
        get
        {
            long last = Game.Instance.Progress != null ? Game.Instance.Progress.LastCompletedLevel : -1;
            // Zero before any level is completed; otherwise the level's position in the overall
            // level order.
            return last > 0 ? Game.Instance.GetUltimateLevelOrder(last) : 0;
        }
    }

    private bool ShouldPrompt()
    {
        if (mShowing || SaveUtils.RatedThisVersion() || SaveUtils.GetChoseRateNow())
        {
            return false;
        }
        int level = PlayerLevel;
        // Enough quote-browser visits bypass the first-level check and the level-gap check below,
        // but not the hours check.
        if (level < mData.FirstPromptLevel && mQuoteBrowserClosed < mData.QuoteBrowserVisits)
        {
            return false;
        }
        int lastLevel = SaveUtils.LastRatePromptLevel();
        DateTime lastTime = SaveUtils.LastRatePromptTime();
        if (lastLevel > 0 && level - lastLevel < mData.LevelsBetweenPrompts && mQuoteBrowserClosed < mData.QuoteBrowserVisits)
        {
            return false;
        }
        if (lastTime != default(DateTime) && (TimeKeeper.SafeUtcTime - lastTime).TotalHours < mData.HoursBetweenPrompts)
        {
            return false;
        }
        // After a no, the prompt comes back only while fewer than two no answers have been
        // counted.
        return !SaveUtils.GetChoseRateNo() || SaveUtils.GetNoRates() < 2;
    }

    public void CheckShowRatePrompt(Action onComplete = null)
    {
        if (!ShouldPrompt())
        {
            if (onComplete != null) onComplete();
            return;
        }
        mShowing = true;
        mOnPromptClosed = onComplete;
        mQuoteBrowserClosed = 0;
        // Stored as at least 1 so that the level-gap check, which needs a positive last level,
        // applies to the next prompt even from level 0.
        SaveUtils.LastRatePromptLevel(Mathf.Max(1, PlayerLevel));
        SaveUtils.LastRatePromptTime(TimeKeeper.SafeUtcTime);
        DialogManager.Instance.Show("RateFirstDialog");
    }

    public void ClosedQuoteBrowser()
    {
        mQuoteBrowserClosed++;
    }

    public void RateAnalytics(RateResponse response)
    {
        int yes = SaveUtils.GetYesRates();
        int no = SaveUtils.GetNoRates();
        if (response == RateResponse.Yes)
        {
            yes = SaveUtils.IncreaseYesRates();
        }
        else if (response == RateResponse.No)
        {
            no = SaveUtils.IncreaseNoRates();
        }
        else
        {
            mOtherCount++;
        }
        TelemetryManager.ProcessRateAppResponse(response, PlayerLevel, mOtherCount, yes, no);
    }

    public void ChooseNo()
    {
        SaveUtils.SetChoseRateNo();
    }

    public void ChooseRateNow()
    {
        SaveUtils.SetChoseRateNow();
    }

    public void CloseRateAppPrompt()
    {
        mShowing = false;
        // The callback is cleared before it runs, so it can start another prompt that stores its
        // own.
        Action done = mOnPromptClosed;
        mOnPromptClosed = null;
        if (done != null)
        {
            done();
        }
    }
}
