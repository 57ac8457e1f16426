/*
 * Forwards queued share, quote-browser, level-win and gem-store telemetry events to AppsFlyer.
 * SendEvents runs four senders in a fixed order. Each sender reads its event list from
 * TelemetryManager, casts every entry to the concrete event type and fills a fresh
 * string-to-string dictionary for AppsFlyer.trackRichEvent, so every value is converted with
 * ToString first. Play and solve times are rounded up into 30-second bins before they are sent.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds no state of its own, so each SendEvents call sends whatever the TelemetryManager lists
/// contain at that moment.
/// </summary>
public class RedAppsFlyerAnalyticsHandle : TelemetrySystemInterface
{
    public RedAppsFlyerAnalyticsHandle()
    {
    }

    public override void SendEvents()
    {
        SendSocialEvents();
        SendLevelWinEvents();
        SendBrowseStoreEvents();
        SendBrowseGemItemEvents();
    }

    private void SendSocialEvents()
    {
        List<TelemetryEvent> shareEvents = TelemetryManager.ShareQuoteEvents;
        for (int i = 0; i < shareEvents.Count; i++)
        {
            // The cast assumes every entry in ShareQuoteEvents is a TelemetryShareQuoteEvent; any
            // other subtype throws InvalidCastException, which leaves SendEvents before the later
            // senders run.
            TelemetryShareQuoteEvent evt = (TelemetryShareQuoteEvent)shareEvents[i];
            Dictionary<string, string> trackEvent = new Dictionary<string, string>();
            trackEvent.Add("social_platform", evt.Platform.ToString());
            trackEvent.Add("social_activity", evt.SocialActivity);
            trackEvent.Add("level_id", evt.LevelID.ToString());
            trackEvent.Add("level_name", evt.LevelName);
            trackEvent.Add("theme", evt.ThemeName);
            trackEvent.Add("quote_id", evt.QuoteID.ToString());
            trackEvent.Add("source", evt.Source);
            AppsFlyer.trackRichEvent("share_quote", trackEvent);
        }

        List<TelemetryEvent> quoteBrowserEvents = TelemetryManager.ViewQuoteBrowserEvents;
        for (int i = 0; i < quoteBrowserEvents.Count; i++)
        {
            // The quote-browser event has no fields to report, so one plain event with a fixed
            // value string is tracked per recorded view.
            AppsFlyer.trackEvent("view_quote_browser", "value");
        }
    }

    private void SendLevelWinEvents()
    {
        List<TelemetryEvent> wins = TelemetryManager.LevelWins;
        for (int i = 0; i < wins.Count; i++)
        {
            TelemetryLevelSuccessEvent evt = (TelemetryLevelSuccessEvent)wins[i];
            Dictionary<string, string> trackEvent = new Dictionary<string, string>();

            trackEvent.Add("level_number", evt.LevelName);
            // Times are sent as bins rather than raw seconds; see BinTime.
            trackEvent.Add("play_time_bin", BinTime(evt.PlayTime));
            trackEvent.Add("solve_time_bin", BinTime(evt.SolveTime));
            // Only the number of power-ups used is sent, not which ones.
            trackEvent.Add("powerups_used", evt.PowerUpsUsed.Count.ToString());
            trackEvent.Add("already_beat", evt.AlreadyBeat.ToString());
            trackEvent.Add("previous_attempts", evt.Attempts.ToString());
            trackEvent.Add("level_continues", evt.LevelContinues.ToString());
            trackEvent.Add("solve_continues", evt.SolveContinues.ToString());

            AppsFlyer.trackRichEvent("level_win_event", trackEvent);
        }
    }

    private void SendBrowseStoreEvents()
    {
        List<TelemetryEvent> storeEvents = TelemetryManager.BrowseGemStoreEvents;
        for (int i = 0; i < storeEvents.Count; i++)
        {
            TelemetryBrowseStoreEvent evt = (TelemetryBrowseStoreEvent)storeEvents[i];

            Dictionary<string, string> trackEvent = new Dictionary<string, string>();
            trackEvent.Clear();

            trackEvent.Add("purchase_path", evt.Path.ToString());
            trackEvent.Add("browse_time", evt.TimeSpent.ToString());
            trackEvent.Add("gems_after_exiting", evt.ResultingGems.ToString());
            trackEvent.Add("purchase_success", evt.PurchaseSuccess.ToString());
            // GemItem is read only when the purchase succeeded; a browse without a purchase
            // reports "none" and never touches GemItem.
            trackEvent.Add("gem_item_name", evt.PurchaseSuccess ? evt.GemItem.UniqueName : "none");
            // A missing target item is reported as "none", so the key is present in every event.
            trackEvent.Add("target_item_name", evt.TargetItem != null ? evt.TargetItem.UniqueName : "none");

            AppsFlyer.trackRichEvent("browse_gemStore_event", trackEvent);
        }
    }

    private void SendBrowseGemItemEvents()
    {
        List<TelemetryEvent> itemEvents = TelemetryManager.BrowseGemItemEvents;
        for (int i = 0; i < itemEvents.Count; i++)
        {
            TelemetryBrowseGemItemEvent evt = (TelemetryBrowseGemItemEvent)itemEvents[i];

            Dictionary<string, string> trackEvent = new Dictionary<string, string>();

            // Item-browse events carry the same purchase fields as store-browse events, except
            // that there is no browse time.
            trackEvent.Add("purchase_path", evt.Path.ToString());
            trackEvent.Add("gems_after_exiting", evt.ResultingGems.ToString());
            trackEvent.Add("purchase_success", evt.PurchaseSuccess.ToString());
            trackEvent.Add("gem_item_name", evt.PurchaseSuccess ? evt.GemItem.UniqueName : "none");
            trackEvent.Add("target_item_name", evt.TargetItem != null ? evt.TargetItem.UniqueName : "none");

            AppsFlyer.trackRichEvent("browse_gemItem_event", trackEvent);
        }
    }

    /// <summary>
    /// Rounds up to the next multiple of 30 and returns it as text: 45.0 gives ceil(1.5) = 2, so
    /// "60"; exactly 30.0 stays "30"; 0 gives "0".
    /// </summary>
    private string BinTime(float time)
    {
        return (Mathf.CeilToInt(time / 30f) * 30).ToString();
    }
}
