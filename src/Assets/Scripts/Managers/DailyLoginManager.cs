/*
 * Init loads the reward table and the saved streak. CheckStreak then runs on load, on account
 * change, on server time and when the server sends newer claim details, and resets the streak
 * after a missed day. ClaimReward hands out the reward for the current streak, advances the
 * streak, saves it and sends the claim day and streak to the profile. Rewards and present names
 * cycle through their lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The daily-login calendar: one present a day from RetentionData, a streak of consecutive days kept in the
/// static save ("Retention" record) and on the server (level scores 10303 = last claim day, 10304 = streak, sent as RETENTION).
/// Days are counted on the game's clock (TimeKeeper) from Jan 1st 2017.
/// </summary>
public class DailyLoginManager
{
    /// <summary>
    /// TotalDays is the count of consecutive claims, and LastClaimDay is a TimeKeeper.LocalDay
    /// value.
    /// </summary>
    public class RetentionDetails
    {
        public int TotalDays;
        public int LastClaimDay;

        public override string ToString()
        {
            return "Daily Login: streak " + TotalDays + " days, last claimed on day " + LastClaimDay + ", today is day " + TimeKeeper.LocalDay;
        }
    }

    private const string DefaultPresent = "Tiny";

    private static DailyLoginManager _instance;
    private RetentionData mData;
    private RetentionDetails mDetails = new RetentionDetails();

    public static DailyLoginManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DailyLoginManager();
            }
            return _instance;
        }
    }

    public RetentionDetails Details
    {
        get { return mDetails; }
    }

    public bool HasData
    {
        get { return mData != null && mData.Rewards != null && mData.Rewards.Count > 0; }
    }

    public bool CanClaimReward
    {
        // Allows at most one claim per local day: claiming sets LastClaimDay to today, which
        // blocks further claims until the day number grows.
        get { return HasData && mDetails.LastClaimDay < TimeKeeper.LocalDay; }
    }

    public bool Init()
    {
        try
        {
            mData = DataManager.Instance.GetData<RetentionData>(DataType.Retention, AccessLevel.StartAtServer);
            LoadDetails();
        }
        catch (Exception e)
        {
            Logger.Log("[DailyLogin]: Init failed: " + e.Message, 3, LogTag.Init);
            return false;
        }
        // Succeeds only when the reward table has at least one entry, even if loading raised no
        // exception.
        return HasData;
    }

    private void LoadDetails()
    {
        mDetails.TotalDays = SaveUtils.GetDayStreak();
        mDetails.LastClaimDay = SaveUtils.GetLastClaimDay();
        CheckStreak();
    }

    /// <summary>
    /// A day without a claim breaks the streak.
    /// </summary>
    private void CheckStreak()
    {
        int today = TimeKeeper.LocalDay;
        SaveUtils.SetLastCheckedDay(today);
        // More than one day without a claim breaks the streak. With the last claim on day 100, the
        // streak is kept on day 101 and reset on day 102. A zero claim day or zero streak is left
        // alone.
        if (mDetails.LastClaimDay > 0 && mDetails.TotalDays > 0 && today - mDetails.LastClaimDay > 1)
        {
            TelemetryManager.ProcessRetStreakBreak(mDetails.TotalDays, SaveUtils.IncrementRetBreakCount());
            Logger.Log("[DailyLogin]: Streak of " + mDetails.TotalDays + " broken.", 1, LogTag.Default);
            mDetails.TotalDays = 0;
            SaveUtils.SetDaySteak(0);
        }
        // Refreshed on every check so that the saved pending-gift flag follows the current day.
        SaveUtils.SetPendingGift(CanClaimReward);
    }

    public void SetTime(DateTime serverTime)
    {
        Logger.Log("[DailyLogin]: Server time " + serverTime.ToString("u"), 1, LogTag.Server);
        // The passed time is only logged; the check itself reads TimeKeeper.LocalDay.
        CheckStreak();
    }

    public void AccountChange()
    {
        LoadDetails();
    }

    public void ServerDetails(int date, int days)
    {
        // The server wins only with a later claim day, or with the same day and a longer streak.
        // For local day 100 with 5 days, server (100, 6) is taken but (99, 9) is ignored.
        if (date > mDetails.LastClaimDay || (date == mDetails.LastClaimDay && days > mDetails.TotalDays))
        {
            mDetails.LastClaimDay = date;
            mDetails.TotalDays = days;
            SaveUtils.SetLastClaimDay(date);
            SaveUtils.SetDaySteak(days);
            CheckStreak();
        }
    }

    public void ConvertRetentionStreak(int maxStreak)
    {
        // Applies once per save, and only when it raises the streak.
        if (SaveUtils.HasConvertedLoginEvents() || maxStreak <= mDetails.TotalDays)
        {
            return;
        }
        mDetails.TotalDays = maxStreak;
        // Moves the claim day to at least yesterday, so the next check does not break the raised
        // streak and today's reward stays claimable.
        mDetails.LastClaimDay = Mathf.Max(mDetails.LastClaimDay, TimeKeeper.LocalDay - 1);
        SaveUtils.SetDaySteak(maxStreak);
        SaveUtils.SetLastClaimDay(mDetails.LastClaimDay);
        SaveUtils.SetConvertedLoginEvents();
    }

    #region Rewards
    public RetentionReward GetReward(int day)
    {
        if (!HasData)
        {
            return new RetentionReward();
        }
        // Negative days count as 0 and the table repeats: with 7 rewards, day 9 gets entry 2.
        return mData.Rewards[Mathf.Clamp(day, 0, int.MaxValue) % mData.Rewards.Count];
    }

    public RetentionReward GetTodaysReward()
    {
        return GetReward(mDetails.TotalDays);
    }

    public string GetRewardName(int day)
    {
        if (mData == null || mData.PresentNames == null || mData.PresentNames.Count == 0 || day < 1)
        {
            return GetDefaultRewardName();
        }
        // Names are 1-based, so GetTodaysRewardName passes streak + 1 while GetTodaysReward passes
        // the streak itself. With 4 names, day 5 takes name 0.
        return mData.PresentNames[(day - 1) % mData.PresentNames.Count];
    }

    public string GetTodaysRewardName()
    {
        return GetRewardName(mDetails.TotalDays + 1);
    }

    public string GetDefaultRewardName()
    {
        return DefaultPresent;
    }

    public float GetRewardOffset(string giftName)
    {
        float offset;
        if (mData != null && mData.PresentOffsets != null && giftName != null && mData.PresentOffsets.TryGetValue(giftName, out offset))
        {
            return offset;
        }
        return 0f;
    }

    public void ClaimReward()
    {
        if (!CanClaimReward)
        {
            return;
        }
        int today = TimeKeeper.LocalDay;
        RetentionReward reward = GetTodaysReward();
        for (int i = 0; i < reward.Goodies.Count; i++)
        {
            // Each goody is tagged with the day it was earned for, which is the streak after this
            // claim.
            Inventory.GiveBonusReward(reward.Goodies[i].ID, reward.Goodies[i].Quantity, ItemSource.Retention, "Day" + (mDetails.TotalDays + 1));
        }
        mDetails.TotalDays++;
        mDetails.LastClaimDay = today;
        SaveUtils.SetDaySteak(mDetails.TotalDays);
        SaveUtils.SetLastClaimDay(today);
        SaveUtils.SetLoginDay(today, new LoginEvent(mDetails.TotalDays, true));
        SaveUtils.SetPendingGift(false);

        Dictionary<string, int> server = new Dictionary<string, int>();
        server.Add("10303", today);
        server.Add("10304", mDetails.TotalDays);
        AccountManager.Instance.PutProfileData(ProfileResponse.eInclude.RETENTION, server);
    }
    #endregion
}
