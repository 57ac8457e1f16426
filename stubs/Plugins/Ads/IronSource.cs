// Stands in for the ironSource rewarded-video ads SDK (IronSource.Agent, IronSourceEvents) on a device with no ad to show.
using System;
using UnityEngine;

public class IronSource
{
    static IronSource sAgent;

    public static IronSource Agent
    {
        get
        {
            if (sAgent == null)
                sAgent = new IronSource();
            return sAgent;
        }
    }

    public void init(string appKey)
    {
        Debug.Log("[IronSource] init " + appKey + ": no ads available");
        // Availability is raised as false at once, inside init; the SDK reports it later, as
        // rewarded videos load.
        IronSourceEvents.RaiseAvailability(false);
    }

    public void onApplicationPause(bool isPaused)
    {
    }

    public bool isRewardedVideoAvailable()
    {
        return false;
    }

    public bool isRewardedVideoPlacementCapped(string placementName)
    {
        return false;
    }

    // No ad can be loaded here, so showing one fails at once.
    public void showRewardedVideo(string placementName)
    {
        Debug.Log("[IronSource] showRewardedVideo " + placementName + ": no ad to show");
        IronSourceEvents.RaiseShowFailed("No ads to show");
    }
}

public static class IronSourceEvents
{
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action<string> onRewardedVideoAdRewardedEvent;
    public static event Action<string> onRewardedVideoAdShowFailedEvent;
    public static event Action onRewardedVideoAdClosedEvent;

    internal static void RaiseAvailability(bool available)
    {
        if (onRewardedVideoAvailabilityChangedEvent != null)
            onRewardedVideoAvailabilityChangedEvent(available);
    }

    internal static void RaiseShowFailed(string error)
    {
        if (onRewardedVideoAdShowFailedEvent != null)
            onRewardedVideoAdShowFailedEvent(error);
    }
}
