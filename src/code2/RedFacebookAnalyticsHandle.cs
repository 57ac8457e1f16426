/*
 * Forwards queued telemetry events to Facebook app events. SendEvents calls a fixed sequence of
 * per-category senders. Each sender reads its list from TelemetryManager, copies every event's
 * fields into the shared mParameters dictionary and calls FB.LogAppEvent once per event; level
 * wins and fails also emit one booster event per power-up used. mParameters is reused by every
 * sender and is cleared before each event is filled, because Dictionary.Add throws on a key that
 * is already present. Purchase and currency events pass a numeric value to sum, and all other
 * events pass null.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class RedFacebookAnalyticsHandle : TelemetrySystemInterface
{
    /// <summary>
    /// Shared parameter dictionary for every event. It holds values of mixed types (strings,
    /// numbers, booleans), which is why the value type is object.
    /// </summary>
    Dictionary<string, object> mParameters = new Dictionary<string, object>();

    private Dictionary<string, int> mEventTally;

    public RedFacebookAnalyticsHandle()
    {
    }

    public override void SendEvents()
    {
        // Level 1 with the Data tag marks the start of one send pass.
        Logger.Log("[FBAnalytics]: Sending Events", 1, LogTag.Data);
        SendRMTEvents();
        SendSocialEvents();
        SendLevelFailEvents();
        SendLevelWinEvents();
        SendSpendCreditEvents();
        SendGainedCreditEvents();
        SendGainedRewardEvents();
        SendBrowseStoreEvents();
        SendBrowseGemItemEvents();
        SendFirstTimeEvents();
        SendRewardTrackEvents();
        SendDevBuildEvents();
        SendNotificationEvents();
        SendABEvents();
        SendRetBreakEvents();
        SendRateEvents();
    }

    /// <summary>
    /// Writes a four-digit year, two-digit month and two-digit day. The hyphens are quoted so that
    /// the custom format string treats them as literal separators.
    /// </summary>
    private string FormatDateString(System.DateTime datetime)
    {
        return datetime.ToString("yyyy'-'MM'-'dd");
    }

    private void SendFirstLoginDayEvents()
    {
        // Sends one account_assigned event per recorded first-login-day event, with the login day
        // as its only parameter.
        List<TelemetryEvent> firstLoginDayEvents = TelemetryManager.FirstLoginDayEvents;
        for (int i = 0; i < firstLoginDayEvents.Count; i++)
        {
            mParameters.Clear();

            TelemetryFirstLoginDayEvent evt = (TelemetryFirstLoginDayEvent)firstLoginDayEvents[i];

            mParameters.Add("days_since_jan2017", evt.LoginDay);
            FB.LogAppEvent("account_assigned", null, mParameters);
        }
    }

    private void SendRateEvents()
    {
        // Sends one app_rate_event per rating response. It carries the response as text, the
        // condition that triggered the prompt, any other conditions met at the same time, and the
        // earlier yes and no counts.
        List<TelemetryEvent> rateEvents = TelemetryManager.RateEvents;
        for (int i = 0; i < rateEvents.Count; i++)
        {
            mParameters.Clear();

            TelemetryRateEvent evt = (TelemetryRateEvent)rateEvents[i];

            mParameters.Add("response", evt.Rate.ToString());
            mParameters.Add("criteria_id", evt.ConditionID);
            mParameters.Add("simultaneous_criteria", evt.OtherConditions);
            mParameters.Add("previous_yes_count", evt.PrevYes);
            mParameters.Add("previous_no_count", evt.PrevNo);

            FB.LogAppEvent("app_rate_event", null, mParameters);
        }
    }

    private void SendRetBreakEvents()
    {
        // Sends the length of the broken retention streak and how many streaks have been broken in
        // total.
        List<TelemetryEvent> streakEvents = TelemetryManager.RetStreakEvents;
        for (int i = 0; i < streakEvents.Count; i++)
        {
            mParameters.Clear();

            TelemetryBreakRetStreakEvent evt = (TelemetryBreakRetStreakEvent)streakEvents[i];

            mParameters.Add("total_streak", evt.Streak);
            mParameters.Add("times_broken", evt.TotalBrokenStreaks);
            FB.LogAppEvent("ret_streak_broken", null, mParameters);
        }
    }

    private void SendABEvents()
    {
        // Sends one assignment event per A/B record, with its group and cohort.
        List<TelemetryEvent> abEvents = TelemetryManager.ABEvents;
        for (int i = 0; i < abEvents.Count; i++)
        {
            mParameters.Clear();
            TelemetryABEvent evt = (TelemetryABEvent)abEvents[i];

            mParameters.Add("ab_test_group", evt.Group);
            mParameters.Add("ab_test_cohort", evt.Cohort);
            FB.LogAppEvent("ab_track_assigned", null, mParameters);
        }
    }

    private void SendFirstTimeEvents()
    {
        // Covers two funnels in turn: the first-use steps, each identified by its description, and
        // then the first launch date formatted by FormatDateString.
        List<TelemetryEvent> firstTimeEvents = TelemetryManager.FirstPlayEvents;
        for (int i = 0; i < firstTimeEvents.Count; i++)
        {
            mParameters.Clear();

            TelemetryFirstPlayEvent evt = (TelemetryFirstPlayEvent)firstTimeEvents[i];
            mParameters.Add("event", evt.Description);
            FB.LogAppEvent("first_use_funnel", null, mParameters);
        }

        List<TelemetryEvent> firstLaunchEvents = TelemetryManager.FirstLaunchDateEvents;
        for (int i = 0; i < firstLaunchEvents.Count; i++)
        {
            mParameters.Clear();

            TelemetryFirstLaunchDateEvent evt = (TelemetryFirstLaunchDateEvent)firstLaunchEvents[i];
            mParameters.Add("first_launch_date", FormatDateString(evt.FirstLaunchDate));
            FB.LogAppEvent("first_launch", null, mParameters);
        }
    }

    private void SendRewardTrackEvents()
    {
        List<TelemetryEvent> rewardEvents = TelemetryManager.RewardTrackEvents;
        for (int i = 0; i < rewardEvents.Count; i++)
        {
            mParameters.Clear();

            TelemetryRewardTrackEvent evt = (TelemetryRewardTrackEvent)rewardEvents[i];

            // "D2" pads to at least two digits: track 3 is sent as "03", while 12 stays "12".
            mParameters.Add("reward_track", evt.RewardTrack.ToString("D2"));
            FB.LogAppEvent("reward_track_assigned", null, mParameters);
        }
    }

    private void SendSocialEvents()
    {
        // social login event
        List<TelemetryEvent> loginEvents = TelemetryManager.SocialLoginEvents;
        // One social_login event per login attempt, with the platform, the success flag and the
        // friend count in raw and binned form.
        for (int i = 0; i < loginEvents.Count; i++)
        {
            mParameters.Clear();

            TelemetrySocialLoginEvent evt = (TelemetrySocialLoginEvent)loginEvents[i];

            mParameters.Add("social_platform", evt.Platform.ToString());
            mParameters.Add("success", evt.Success);

            var friendcount = 0;

            // Friend count is only looked up for Facebook logins; a login on any other platform
            // reports 0 and lands in bin "0".
            if (evt.Platform == SocialPlatform.Facebook)
            {
                friendcount = FacebookManager.Instance.FriendsCount;
            }

            mParameters.Add("friend_count", friendcount);

            string friend_count_bin = string.Empty;

            // Buckets the count as 0, 1, 2-3, 4-5, 6-9 or 10+. For example, 7 friends fails the
            // <=3 and <=5 tests, passes <=9 and lands in "6-9"; 12 falls through to "10+".
            if (friendcount == 0)
            {
                friend_count_bin = "0";
            }
            else if (friendcount == 1)
            {
                friend_count_bin = "1";
            }
            else if (friendcount <= 3)
            {
                friend_count_bin = "2-3";
            }
            else if (friendcount <= 5)
            {
                friend_count_bin = "4-5";
            }
            else if (friendcount <= 9)
            {
                friend_count_bin = "6-9";
            }
            else
            {
                friend_count_bin = "10+";
            }

            mParameters.Add("friend_count_bin", friend_count_bin);

            FB.LogAppEvent("social_login", null, mParameters);
        }

        List<TelemetryEvent> shareEvents = TelemetryManager.ShareQuoteEvents;
        // Besides the fields the AppsFlyer share event sends, this one also includes the quote
        // text and the running share count, and keeps the ids as raw values instead of strings.
        for (int i = 0; i < shareEvents.Count; i++)
        {
            mParameters.Clear();
            TelemetryShareQuoteEvent evt = (TelemetryShareQuoteEvent)shareEvents[i];

            mParameters.Add("social_platform", evt.Platform.ToString());
            mParameters.Add("social_activity", evt.SocialActivity);
            mParameters.Add("level_id", evt.LevelID);
            mParameters.Add("level_name", evt.LevelName);
            mParameters.Add("theme", evt.ThemeName);
            mParameters.Add("quote_id", evt.QuoteID);
            mParameters.Add("quote_text", evt.QuoteText);
            mParameters.Add("total_share_count", evt.TotalShareCount);
            mParameters.Add("source", evt.Source);

            FB.LogAppEvent("share_quote", null, mParameters);
        }

        List<TelemetryEvent> favoriteEvents = TelemetryManager.FavoriteQuoteEvents;
        // One favorited_quote event per toggle; the favorited flag tells whether the quote was
        // added or removed.
        for (int i = 0; i < favoriteEvents.Count; i++)
        {
            mParameters.Clear();
            TelemetryFavoriteQuoteEvent evt = (TelemetryFavoriteQuoteEvent)favoriteEvents[i];
            mParameters.Add("quote_id", evt.QuoteId);
            mParameters.Add("quote_text", evt.QuoteText);
            mParameters.Add("favorited", evt.Favorited);
            FB.LogAppEvent("favorited_quote", null, mParameters);
        }

        List<TelemetryEvent> quoteBrowserEvents = TelemetryManager.ViewQuoteBrowserEvents;
        for (int i = 0; i < quoteBrowserEvents.Count; i++)
        {
            // The cleared dictionary gives an event with no parameters, logged once per recorded
            // quote-browser view.
            mParameters.Clear();
            FB.LogAppEvent("view_quote_browser", null, mParameters);
        }
    }

    private void SendMoves()
    {
        // Reports whether each move happened during a cascade and whether it was valid.
        List<TelemetryEvent> moveEvents = TelemetryManager.MoveEvents;

        for (int i = 0; i < moveEvents.Count; i++)
        {
            mParameters.Clear();
            
            TelemetryMoveEvent evt = (TelemetryMoveEvent)moveEvents[i];

            mParameters.Add("moveDuringCascade", evt.DuringCascade);                
            mParameters.Add("validMove", evt.MoveData.ValidMove);

            FB.LogAppEvent("fb_mobile_gameMove", null, mParameters);
        }
    }
    private void SendRMTEvents()
    {
        List<TelemetryEvent> rmtEvents = TelemetryManager.RMTEvents;
        for (int i = 0; i < rmtEvents.Count; i++)
        {
            mParameters.Clear();

            TelemetryRMTEvent evt = (TelemetryRMTEvent)rmtEvents[i];
            // The cost is stored in US cents: 499 becomes 4.99, which is sent both as the price
            // text and as the value to sum.
            float purchaseAmount = evt.USPenniesCost / 100f;

            // pass parameters
            mParameters.Add("price", purchaseAmount.ToString());
            mParameters.Add("identity", evt.Item.UniqueName);
            mParameters.Add("path", evt.Path.ToString());
            mParameters.Add("level_name", evt.LevelName);
            // Lifetime spend is also stored in cents and is converted the same way; the purchase
            // count and tier are sent unchanged.
            mParameters.Add("lifetime_spent", evt.LifeTimeSpent / 100f);
            mParameters.Add("lifetime_purchase_count", evt.LifeTimePurchaseCount);
            mParameters.Add("purchase_tier", evt.PurchaseTier);
            mParameters.Add("purchase_date", FormatDateString(evt.PurchaseDate));
            mParameters.Add("days_since_first_launch", evt.DaysSinceFirstLaunch);

            // The cast matches the nullable value-to-sum argument, which the non-monetary senders
            // fill with null.
            FB.LogAppEvent("rmt_event", (float?)purchaseAmount, mParameters);
        }
    }

    private void SendSpendCreditEvents()
    {
        List<TelemetryEvent> gemEvents = TelemetryManager.GemEvents;
        for (int i = 0; i < gemEvents.Count; i++)
        {
            // The cast assumes every entry in GemEvents is a gem-spend event.
            TelemetrySpendGemEvent evt = (TelemetrySpendGemEvent)gemEvents[i];

            mParameters.Clear();
            mParameters.Add("content_type", evt.Item.UniqueName);
            mParameters.Add("cost", evt.GemCost);
            mParameters.Add("how_I_got_here", evt.Path.ToString());
            mParameters.Add("level_name", evt.LevelName);

            // The gem cost is sent both as a parameter and as the value to sum, so the sum
            // reflects currency spent.
            FB.LogAppEvent("spend_currency_event", evt.GemCost, mParameters);
        }
    }
    private void SendGainedCreditEvents()
    {
        List<TelemetryEvent> gainedEvents = TelemetryManager.GainedGemEvents;
        for (int i = 0; i < gainedEvents.Count; i++)
        {
            TelemetryGainedGemEvent evt = (TelemetryGainedGemEvent)gainedEvents[i];

            mParameters.Clear();
            // The source is reduced to three labels: Purchased, Unknown, and Rewarded for any
            // other ItemSource value.
            string sourceCredit = "Unknown";
            if(evt.Source == ItemSource.Purchased)
            {
                sourceCredit = "Purchased";
            }
            else if(evt.Source != ItemSource.Unknown)
            {
                sourceCredit = "Rewarded";
            }
            mParameters.Add("source", sourceCredit);
            mParameters.Add("amount", evt.GemAmount);
            // The gained amount is the value to sum, mirroring how spending is logged.
            FB.LogAppEvent("gained_currency_event", evt.GemAmount, mParameters);
        }
    }
    private void SendGainedRewardEvents()
    {
        List<TelemetryEvent> gainedEvents = TelemetryManager.GainedRewardEvents;
        for (int i = 0; i < gainedEvents.Count; i++)
        {
            TelemetryGainedRewardEvent evt = (TelemetryGainedRewardEvent)gainedEvents[i];

            mParameters.Clear();
            // The reward id and source are sent as text; the amount and the details are sent
            // unchanged.
            mParameters.Add("reward_id", evt.RewardID.ToString());
            mParameters.Add("reward_amount", evt.RewardAmount);
            mParameters.Add("source", evt.Source.ToString());
            mParameters.Add("source_details", evt.SourceDetails);
            FB.LogAppEvent("gained_reward_event", null, mParameters);
        }
    }
    private void SendBrowseStoreEvents()
    {

        List<TelemetryEvent> storeEvents = TelemetryManager.BrowseGemStoreEvents;
        for (int i = 0; i < storeEvents.Count; i++)
        {
            TelemetryBrowseStoreEvent evt = (TelemetryBrowseStoreEvent)storeEvents[i];

            mParameters.Clear();
            mParameters.Add("purchase_path", evt.Path.ToString());
            // Browse time is sent as a string, while the other numeric fields keep their types.
            mParameters.Add("browse_time", evt.TimeSpent.ToString());
            mParameters.Add("gems_after_exiting", evt.ResultingGems);
            mParameters.Add("purchase_success", evt.PurchaseSuccess);
            // GemItem is read only on a successful purchase; otherwise "none" is sent, and a null
            // target item is also reported as "none".
            mParameters.Add("gem_item_name", evt.PurchaseSuccess ? evt.GemItem.UniqueName : "none");
            mParameters.Add("target_item_name", evt.TargetItem != null ? evt.TargetItem.UniqueName : "none");
            FB.LogAppEvent("browse_gemStore_event", null, mParameters);
        }
    }

    private void SendBrowseGemItemEvents()
    {
        List<TelemetryEvent> itemEvents = TelemetryManager.BrowseGemItemEvents;
        for (int i = 0; i < itemEvents.Count; i++)
        {
            // Same fields as the store-browse event, except the browse time.
            TelemetryBrowseGemItemEvent evt = (TelemetryBrowseGemItemEvent)itemEvents[i];

            mParameters.Clear();
            mParameters.Add("purchase_path", evt.Path.ToString());
            mParameters.Add("gems_after_exiting", evt.ResultingGems);
            mParameters.Add("purchase_success", evt.PurchaseSuccess);
            mParameters.Add("gem_item_name", evt.PurchaseSuccess ? evt.GemItem.UniqueName : "none");
            mParameters.Add("target_item_name", evt.TargetItem != null ? evt.TargetItem.UniqueName : "none");
            FB.LogAppEvent("browse_gemItem_event", null, mParameters);
        }
    }

    /// <summary>
    /// Rounds up to the next multiple of 10 and returns an int: 41.2 gives ceil(4.12) = 5, so 50;
    /// exact multiples such as 40 stay unchanged. The AppsFlyer handler uses 30-second bins
    /// instead.
    /// </summary>
    private int BinTime(float time)
    {
        return (int)(System.Math.Ceiling((time / 10f)) * 10);
    }

    private void SendLevelFailEvents()
    {
        // level fail
        List<TelemetryEvent> failEvents = TelemetryManager.LevelFails;
        for (int i = 0; i < failEvents.Count; i++)
        {
            TelemetryLevelFailEvent evt = (TelemetryLevelFailEvent)failEvents[i];

            mParameters.Clear();
            mParameters.Add("level_number", evt.LevelName);
            mParameters.Add("level_id", evt.LevelID);
            mParameters.Add("fail_type", evt.Fail.ToString());
            // Sends the number of letters left unsolved, not the letters themselves.
            mParameters.Add("letters_remaining",evt.LettersRemaining.Count);
            mParameters.Add("score", evt.Score);
            mParameters.Add("play_time", evt.PlayTime);
            // Raw times are sent alongside their 10-second bins, so either can be used.
            mParameters.Add("play_time_bin", BinTime(evt.PlayTime));
            mParameters.Add("solve_time", evt.SolveTime);
            mParameters.Add("solve_time_bin", BinTime(evt.SolveTime));
            mParameters.Add("powerups_used", evt.PowerUpsUsed.Count);
            mParameters.Add("already_beat", evt.AlreadyBeat);
            mParameters.Add("level_continues", evt.LevelContinues);
            mParameters.Add("solve_continues", evt.SolveContinues);
            FB.LogAppEvent("level_fail_event", null, mParameters);

            // After the level event, one booster_use_event is logged per power-up used, repeating
            // the level context; level_success false marks boosters that were used on a failed
            // level.
            for (int j = 0; j < evt.PowerUpsUsed.Count; j++)
            {
                // The cast assumes every PowerUpsUsed entry is a TelemetryPowerUpEvent.
                TelemetryPowerUpEvent e = (TelemetryPowerUpEvent)evt.PowerUpsUsed[j];

                mParameters.Clear();
                mParameters.Add("booster_used", e.Type);
                mParameters.Add("level_number", evt.LevelName);
                mParameters.Add("level_id", evt.LevelID);
                mParameters.Add("fail_type", evt.Fail.ToString());
                mParameters.Add("level_success", false);
                mParameters.Add("already_beat", evt.AlreadyBeat);
                FB.LogAppEvent("booster_use_event", null, mParameters);
            }
        }
    }

    private void SendLevelWinEvents()
    {
        // level win
        List<TelemetryEvent> wins = TelemetryManager.LevelWins;
        for (int i = 0; i < wins.Count; i++)
        {
            TelemetryLevelSuccessEvent evt = (TelemetryLevelSuccessEvent)wins[i];

            mParameters.Clear();
            mParameters.Add("level_number", evt.LevelName);
            mParameters.Add("level_id", evt.LevelID);
            mParameters.Add("score", evt.Score);
            mParameters.Add("star_count", evt.StarCount);
            // Remaining moves are only available on wins, and the fail type only on losses.
            mParameters.Add("moves_left", evt.RemainingMoves);
            mParameters.Add("play_time", evt.PlayTime);
            mParameters.Add("play_time_bin", BinTime(evt.PlayTime));
            mParameters.Add("solve_time", evt.SolveTime);
            mParameters.Add("solve_time_bin", BinTime(evt.SolveTime));
            mParameters.Add("powerups_used", evt.PowerUpsUsed.Count);
            mParameters.Add("already_beat", evt.AlreadyBeat);
            mParameters.Add("previous_attempts", evt.Attempts);
            mParameters.Add("level_continues", evt.LevelContinues);
            mParameters.Add("solve_continues", evt.SolveContinues);
            FB.LogAppEvent("level_win_event", null, mParameters);

            // Same per-booster breakdown as for fails, but carrying moves_left and level_success
            // true in place of fail_type.
            for (int j = 0; j < evt.PowerUpsUsed.Count; j++)
            {
                TelemetryPowerUpEvent e = (TelemetryPowerUpEvent)evt.PowerUpsUsed[j];

                mParameters.Clear();
                mParameters.Add("booster_used", e.Type);
                mParameters.Add("level_number", evt.LevelName);
                mParameters.Add("level_id", evt.LevelID);
                mParameters.Add("moves_left", evt.RemainingMoves);
                mParameters.Add("level_success", true);
                mParameters.Add("already_beat", evt.AlreadyBeat);
                FB.LogAppEvent("booster_use_event", null, mParameters);
            }
        }
    }

    private void SendDevBuildEvents()
    {
        List<TelemetryEvent> buildEvents = TelemetryManager.DevBuildEvents;
        for (int i = 0; i < buildEvents.Count; i++)
        {
            mParameters.Clear();

            TelemetryDevBuildEvent evt = (TelemetryDevBuildEvent)buildEvents[i];

            // One event per record, reporting whether the build is a development build.
            mParameters.Add("dev_build", evt.IsDevBuild);
            FB.LogAppEvent("dev_build_event", null, mParameters);
        }
    }

    private void SendNotificationEvents()
    {
        // token event
        List<TelemetryEvent> tokenEvents = TelemetryManager.AllowNotificationsEvents;
        for (int i = 0; i < tokenEvents.Count; i++)
        {
            mParameters.Clear();

            TelemetryAllowNotificationsEvent evt = (TelemetryAllowNotificationsEvent)tokenEvents[i];
            // One event per notification permission grant, carrying the token that was received.
            mParameters.Add("token", evt.Token);
            FB.LogAppEvent("allow_notifications_event", null, mParameters);
        }

        // notification opened
        List<TelemetryEvent> openedEvents = TelemetryManager.NotificationOpenedEvents;
        for (int i = 0; i < openedEvents.Count; i++)
        {
            mParameters.Clear();

            TelemetryNotificationOpenedEvent evt = (TelemetryNotificationOpenedEvent)openedEvents[i];
            // Sends the opened message and whether it came from a remote notification; Remote is
            // converted to text.
            mParameters.Add("message", evt.Message);
            mParameters.Add("remote", evt.Remote.ToString());
            FB.LogAppEvent("notification_opened_event", null, mParameters);
        }
    }

    public bool IsCrashReport()
    {
        return false;
    }

    public void SendCrashReport()
    {

    }
}
