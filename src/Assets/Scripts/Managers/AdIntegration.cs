/*
 * Wraps the rewarded-video ads SDK behind static calls. Initilize hooks the SDK's reward,
 * show-failure and close events and then starts the SDK. PlayRewardVideo records the placement and
 * callback and starts the video, and the events settle the result. The callback gets true only
 * when a reward event came before the close.
 */
using System;
using UnityEngine;

/// <summary>
/// The game's wrapper of the rewarded-video ads SDK: one video at a time, its result handed to the placement's callback.
/// </summary>
public static class AdIntegration
{
    private const string AppKey = "boldmoves";

    private static Action<bool> mOnResult;
    private static string mPlacement;
    private static bool mRewarded;

    public static void Initilize()
    {
        IronSourceEvents.onRewardedVideoAdRewardedEvent += OnRewarded;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += OnShowFailed;
        IronSourceEvents.onRewardedVideoAdClosedEvent += OnClosed;
        IronSource.Agent.init(AppKey);
    }

    public static void OnApplicationPause(bool paused)
    {
        IronSource.Agent.onApplicationPause(paused);
    }

    public static bool RewardVideoAvailable()
    {
        return IronSource.Agent.isRewardedVideoAvailable();
    }

    public static bool IsRewardVideoCapped(string placement)
    {
        return IronSource.Agent.isRewardedVideoPlacementCapped(placement);
    }

    public static void PlayRewardVideo(string placement, Action<bool> onResult)
    {
        // A stored callback marks a video in progress, so a second request is answered false at
        // once and the first video keeps running.
        if (mOnResult != null)
        {
            Logger.Log("[Ads]: A video is already playing for " + mPlacement, 2, LogTag.Default);
            if (onResult != null) onResult(false);
            return;
        }
        mPlacement = placement;
        mOnResult = onResult;
        // Cleared for each video so that a reward from an earlier video cannot carry over.
        mRewarded = false;
        Analytics.Report.LogEvent("ad_video_start", "placement", placement);
        IronSource.Agent.showRewardedVideo(placement);
    }

    private static void OnRewarded(string placement)
    {
        mRewarded = true;
    }

    private static void OnShowFailed(string error)
    {
        Logger.Log("[Ads]: Video failed for " + mPlacement + ": " + error, 2, LogTag.Default);
        Finish(false);
    }

    private static void OnClosed()
    {
        // A close with no reward event before it reports false.
        Finish(mRewarded);
    }

    private static void Finish(bool rewarded)
    {
        // The callback is taken and cleared before it runs, so it may start the next video itself.
        Action<bool> done = mOnResult;
        mOnResult = null;
        Analytics.Report.LogEvent(rewarded ? "ad_video_rewarded" : "ad_video_not_rewarded", "placement", mPlacement);
        if (done != null) done(rewarded);
    }
}
