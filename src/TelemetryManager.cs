using Stores;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Collects telemetry data from the game
/// </summary>
public static class TelemetryManager
{
    /// <summary>
    /// Events that are flagged for first-time players
    /// </summary>
    private static List<string> mFirstPlayEvents = new List<string>();
    /// <summary>
    /// The dictionary of event types with any telemetry events
    /// </summary>
    private static Dictionary<TelemetryType, List<TelemetryEvent>> mEvents = new Dictionary<TelemetryType, List<TelemetryEvent>>();
    /// <summary>
    /// The file path to send telemetry files to
    /// </summary>
    private static string PATH => Application.persistentDataPath + "/Telemetry/";
    /// <summary>
    /// The list of running play sessions in the game
    /// </summary>
    public static List<PlaySession> Sessions;
    /// <summary>
    /// The current play session being played in game
    /// </summary>
    public static PlaySession CurrentSession;
    /// <summary>
    /// Information about the current game session
    /// </summary>
    public static GameSession CurrentGame;
    /// <summary>
    /// Whether or not telemetry is actively collecting data
    /// </summary>
    static bool Active = false;
    /// <summary>
    /// Returns whether a session is currently running
    /// </summary>
    public static bool LevelActive => Active && CurrentSession != null;
    public static int LevelCompleteCount = 0;
    /// <summary>
    /// The backend for telemetry
    /// </summary>
    private static RedFacebookAnalyticsHandle FBHandle;
    /// <summary>
    /// AppsFlyer backend, created in InitializeAppsFlyer and flushed together with FBHandle in
    /// SendEventsInternal.
    /// </summary>
    private static RedAppsFlyerAnalyticsHandle AFHandle;

    /// <summary>
    /// Returns the list of move events
    /// </summary>
    public static List<TelemetryEvent> MoveEvents => mEvents[TelemetryType.Move];
    /// <summary>
    /// Returns the list of match events
    /// </summary>
    public static List<TelemetryEvent> MatchEvents => mEvents[TelemetryType.Match];
    /// <summary>
    /// Returns the list of guess events
    /// </summary>
    public static List<TelemetryEvent> GuessEvents => mEvents[TelemetryType.Guess];
    /// <summary>
    /// Returns the list of level fail events
    /// </summary>
    public static List<TelemetryEvent> LevelFails => mEvents[TelemetryType.LevelFail];
    /// <summary>
    /// Returns the list of level success events
    /// </summary>
    public static List<TelemetryEvent> LevelWins => mEvents[TelemetryType.LevelSuccess];
    /// <summary>
    /// Returns the list of powerup events
    /// </summary>
    public static List<TelemetryEvent> PowerupEvents => mEvents[TelemetryType.UsePowerup];
    /// <summary>
    /// Returns the list of game pauses
    /// </summary>
    public static List<TelemetryEvent> PauseEvents => mEvents[TelemetryType.GamePause];
    /// <summary>
    /// Returns the list of RMT events
    /// </summary>
    public static List<TelemetryEvent> RMTEvents => mEvents[TelemetryType.RMT];
    /// <summary>
    /// Returns the list of Gem Spending Events
    /// </summary>
    public static List<TelemetryEvent> GemEvents => mEvents[TelemetryType.SpendGems];
    /// <summary>
    /// Returns the list of Gained Gem Events
    /// </summary>
    public static List<TelemetryEvent> GainedGemEvents => mEvents[TelemetryType.GainedGems];
    /// <summary>
    /// Returns the list of Gained Reward events
    /// </summary>
    public static List<TelemetryEvent> GainedRewardEvents => mEvents[TelemetryType.GainedReward];
    /// <summary>
    ///  Returns the list of Browse Gem Store events
    /// </summary>
    public static List<TelemetryEvent> BrowseGemStoreEvents => mEvents[TelemetryType.BrowseGemStore];
    /// <summary>
    /// Returns the list of Browse Gem Item Events
    /// </summary>
    public static List<TelemetryEvent> BrowseGemItemEvents => mEvents[TelemetryType.BrowseGemItem];
    /// <summary>
    /// Returns the list of First Play events
    /// </summary>
    public static List<TelemetryEvent> FirstPlayEvents => mEvents[TelemetryType.FirstPlay];
    /// <summary>
    /// Returns the list of first launch date events
    /// </summary>
    public static List<TelemetryEvent> FirstLaunchDateEvents => mEvents[TelemetryType.FirstLaunchDate];
    /// <summary>
    /// Returns the list of social login events
    /// </summary>
    public static List<TelemetryEvent> SocialLoginEvents => mEvents[TelemetryType.SocialLogin];
    /// <summary>
    /// Returns the list of Share Quote events
    /// </summary>
    public static List<TelemetryEvent> ShareQuoteEvents => mEvents[TelemetryType.ShareQuote];
    /// <summary>
    /// Returns the list of Favorite Quote events
    /// </summary>
    public static List<TelemetryEvent> FavoriteQuoteEvents => mEvents[TelemetryType.FavoriteQuote];
    /// <summary>
    /// Returns the list of View Quote Browser events
    /// </summary>
    public static List<TelemetryEvent> ViewQuoteBrowserEvents => mEvents[TelemetryType.ViewQuoteBrowser];
    /// <summary>
    /// Returns the list of reward track
    /// </summary>
    public static List<TelemetryEvent> RewardTrackEvents => mEvents[TelemetryType.RewardTrack];
    /// <summary>
    /// Returns the list of dev builds events
    /// </summary>
    public static List<TelemetryEvent> DevBuildEvents => mEvents[TelemetryType.DevBuild];
    /// <summary>
    /// Returns the list of allowed notifications event
    /// </summary>
    public static List<TelemetryEvent> AllowNotificationsEvents => mEvents[TelemetryType.AllowNotifications];
    /// <summary>
    /// Returns the list of notification opened events
    /// </summary>
    public static List<TelemetryEvent> NotificationOpenedEvents => mEvents[TelemetryType.NotificationOpened];
    /// <summary>
    /// Returns the list of A/B test events
    /// </summary>
    public static List<TelemetryEvent> ABEvents => mEvents[TelemetryType.ABTest];
    /// <summary>
    /// Returns the list of retention streak breaks
    /// </summary>
    public static List<TelemetryEvent> RetStreakEvents => mEvents[TelemetryType.RetStreakBreak];
    /// <summary>
    /// Returns the list of first login day events
    /// </summary>
    public static List<TelemetryEvent> FirstLoginDayEvents => mEvents[TelemetryType.FirstLoginDay];
    /// <summary>
    /// Returns the list of rate app popup events
    /// </summary>
    public static List<TelemetryEvent> RateEvents => mEvents[TelemetryType.RateApp];
    /// <summary>
    /// Tries to initalize telemetry
    /// </summary>
    public static bool Initialize()
    {
        // Each call replaces the session list and game info, discarding any sessions recorded
        // earlier.
        Sessions = new List<PlaySession>();
        CurrentGame = new GameSession();

        // Active is set before the try block, so it stays true even when a later step throws and
        // this method returns false.
        Active = true;

        try
        {
            CurrentGame.Initialize();
            // Listeners are attached before the event lists are created. AddTelemetryEvent adds a
            // missing key itself, so an event that arrives in between is still stored.
            AttachListeners();

            InitializeFacebook();
            InitializeAppsFlyer();

            IEnumerable<TelemetryType> values = Utils.GetEnumValues<TelemetryType>();
            foreach (var v in values)
            {
                // Every enum value gets an empty list here so the typed getters such as MoveEvents
                // find their key. A second call to Initialize hits an existing key, Add throws,
                // and the catch makes it return false.
                mEvents.Add(v, new List<TelemetryEvent>());
            }

            Logger.Log("Telemetry initialize", 1, LogTag.Init);

            // The crash report check runs only if every step above succeeded, because any
            // exception jumps straight to the catch.
            if (FBHandle.IsCrashReport())
            {
                FBHandle.SendCrashReport();
            }
        }
        catch
        {
            Logger.Log("Telemetry was unable to initialize", 3, LogTag.Init);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Initializes the Facebook analytics SDK
    /// </summary>
    private static void InitializeFacebook()
    {
        FBHandle = new RedFacebookAnalyticsHandle();
    }

    /// <summary>
    /// Activates the Facebook analytics SDK
    /// </summary>
    private static void ActivateFacebook()
    {
        if (Facebook.Unity.FB.IsInitialized)
        {
            Facebook.Unity.FB.ActivateApp();
        }
        else
        {
            Logger.Log("Error! Facebook did not initialize properly!", 3, LogTag.Default);
        }
    }

    private static void InitializeAppsFlyer()
    {
        AFHandle = new RedAppsFlyerAnalyticsHandle();
    }
    
    /// <summary>
    /// Closes out the telemetry manager and all of its connected dependencies and listeners
    /// </summary>
    public static void Terminate()
    {
        // Only the signal listeners are removed. Active stays as it was, so direct Process calls
        // are still recorded.
        DetachListeners();
    }

    /// <summary>
    /// Create a new play session and push send off any current play session
    /// </summary>
    public static void StartLevelSession()
    {
        // This flushes anything queued since the last send, so the new session starts with empty
        // lists.
        SendEvents();
        CurrentSession = new PlaySession();
        // The session ID is the number of sessions already ended. After three calls to
        // EndLevelSession the next ID is 3. Starting twice without ending reuses the same ID.
        // Game.Instance.CurrentLevel must already be set.
        CurrentSession.Initialize(CurrentGame, Sessions.Count, Game.Instance.CurrentLevel.Data.ID);

        Logger.Log("Current Session = " + CurrentSession.LevelID, 0, LogTag.Default);

        if (Globals.FirstPlay)
        {
            // The order is zero-padded to four digits, so order 7 gives "Level0007_begin".
            // Duplicate descriptions are dropped by ProcessFirstPlayEvent.
            ProcessFirstPlayEvent("Level" + Game.Instance.GetUltimateLevelOrder(CurrentSession.LevelID).ToString("D4") + "_begin");
        }
    }

    /// <summary>
    /// Closes out the current level session and sends telemetry data for that session
    /// </summary>
    public static void EndLevelSession()
    {
        // The ended session is appended before CurrentSession is cleared, which is what advances
        // the next session's ID.
        Sessions.Add(CurrentSession);
        Logger.Log("Sesions Count " + Sessions.Count, 0, LogTag.Default);

        // Clearing the session first makes LevelActive false, so level-only events are rejected
        // from here on. The send then flushes this session's events.
        CurrentSession = null;
        SendEvents();
    }

    /// <summary>
    /// Sets up any event listeners
    /// </summary>
    public static void AttachListeners()
    {
        // Move and MatchGroup signals reach ProcessMove and ProcessMatch. Those handlers still
        // drop them outside a level session.
        Signal.AddListener<Move>(SigType.Move, ProcessMove, true);
        Signal.AddListener<MatchGroup>(SigType.MatchGroup, ProcessMatch, true);
    }

    /// <summary>
    /// Removes any event listeners
    /// </summary>
    public static void DetachListeners()
    {
        Signal.RemoveListener<Move>(SigType.Move, ProcessMove);
        Signal.RemoveListener<MatchGroup>(SigType.MatchGroup, ProcessMatch);
    }

    /// <summary>
    /// Logs the first login day
    /// </summary>
    /// <param name="daysSinceJan2017">The number of days since 1 Jan 2017</param>
    public static void ProcessNewAccountAssigned(int daysSinceJan2017)
    {
        if (!Active)
        {
            return;
        }

        AddTelemetryEvent(new TelemetryFirstLoginDayEvent(daysSinceJan2017));
    }

    /// <summary>
    /// Logs the player's response to the rate app popup
    /// </summary>
    /// <param name="response">The player's response</param>
    /// <param name="ID">A unique ID to track this event by</param>
    /// <param name="otherCount">The number of times this ID got an "other" response</param>
    /// <param name="yesCount">The number of times this ID got a "yes" response</param>
    /// <param name="noCount">The number of times this ID got a "no" response</param>
    public static void ProcessRateAppResponse(RateResponse response, int ID, int otherCount, int yesCount, int noCount)
    {
        if (!Active)
        {
            return;
        }

        AddTelemetryEvent(new TelemetryRateEvent(response, ID, otherCount, yesCount, noCount));
    }

    /// <summary>
    /// Logs a retention streak break event
    /// </summary>
    /// <param name="streak">The ended streak</param>
    /// <param name="totalbroken">The total broken</param>
    public static void ProcessRetStreakBreak(int streak, int totalbroken)
    {
        if (!Active)
        {
            return;
        }

        AddTelemetryEvent(new TelemetryBreakRetStreakEvent(streak, totalbroken));
    }

    /// <summary>
    /// Logs an A/B test event
    /// </summary>
    /// <param name="group">The test type</param>
    /// <param name="cohort">The test cohort</param>
    public static void ProcessABTest(string group, string cohort)
    {
        if (!Active)
        {
            return;
        }

        AddTelemetryEvent(new TelemetryABEvent(group, cohort));
    }

    /// <summary>
    /// Logs Social Login
    /// </summary>
    /// <param name="success">Whether the login was successful or not</param>
    public static void ProcessFBLogin(bool success)
    {
        if (!Active)
        {
            return;
        }
        AddTelemetryEvent(new TelemetrySocialLoginEvent(SocialPlatform.Facebook, success));
    }
    /// <summary>
    /// Logs Sharing Quote
    /// </summary>
    /// <param name="phraseData">The data of the quote</param>
    /// <param name="platform">Which social platform the quote is shared with</param>
    public static void ProcessShareQuote(PhraseData phraseData, SocialPlatform platform, string socialActivity = "", string source = "")
    {
        if (!Active)
        {
            return;
        }
        AddTelemetryEvent(new TelemetryShareQuoteEvent(phraseData, platform, socialActivity, source));
        // The QuoteShared subscription happens only after a share is recorded while telemetry is
        // active.
        NotificationManager.Instance.SubscribeToTopic(SubscriptionTopic.QuoteShared);
    }

    /// <summary>
    /// Logs favoriting a quote
    /// </summary>
    /// <param name="quoteId">The ID of the quote</param>
    /// <param name="favorited">Whether or not the quote was favorited</param>
    public static void ProcessFavoriteQuote(long quoteId, bool favorited)
    {
        if (!Active)
        {
            return;
        }
        AddTelemetryEvent(new TelemetryFavoriteQuoteEvent(quoteId, favorited));
    }

    /// <summary>
    /// Logs viewing the QuoteBrowser
    /// </summary>
    public static void ProcessViewQuoteBrowser()
    {
        if (!Active)
        {
            return;
        }
        AddTelemetryEvent(new TelemetryViewQuoteBrowserEvent());
    }

    /// <summary>
    /// Processes a move event
    /// </summary>
    public static void ProcessMove(Move m)
    {
        // Level events are accepted only between StartLevelSession and EndLevelSession, while
        // CurrentSession is set.
        if (!Active || !LevelActive) return;
        AddTelemetryEvent(new TelemetryMoveEvent(m, CascadeUtil.CascadeInProgress));
    }

    /// <summary>
    /// Processes a letter match event
    /// </summary>
    public static void ProcessMatch(MatchGroup m)
    {
        if (!Active || !LevelActive) return;
        AddTelemetryEvent(new TelemetryMatchEvent(m));
    }
    /// <summary>
    /// Processeus a letter guess event
    /// </summary>
    /// <param name="letter">The letter guessed</param>
    public static void ProcessLetterGuess(LetterType letter, long levelID, bool correct)
    {
        if (!Active || !LevelActive) return;
        AddTelemetryEvent(new TelemetryGuessEvent(letter, levelID, correct));
    }

    /// <summary>
    /// Processes a level success
    /// </summary>
    public static void ProcessLevelSuccess()
    {
        if (!Active || !LevelActive) return;
        AddTelemetryEvent(new TelemetryLevelSuccessEvent());
    }

    /// <summary>
    /// Processes a level fail event
    /// </summary>
    /// <param name="fail">The type of fail event</param>
    public static void ProcessLevelFail(FailType fail)
    {
        if (!Active || !LevelActive) return;
        // The attempt count is raised for Globals.Level before the fail event is queued, and only
        // while a level session is active.
        SaveUtils.IncrementAttempts(Globals.Level.Data.ID);
        AddTelemetryEvent(new TelemetryLevelFailEvent(fail));
    }

    /// <summary>
    /// Processes a powerup use
    /// </summary>
    /// <param name="type">The type of powerup</param>
    public static void ProcessUsePowerup(PowerUpType type)
    {
        if (!Active || !LevelActive) return;
        AddTelemetryEvent(new TelemetryPowerUpEvent(type));
    }

    /// <summary>
    /// Processes a browsing an item in the gem store
    /// </summary>
    /// <param name="timeSpent">How much time was spent browsing</param>
    /// <param name="path">From where this event was called</param>
    /// <param name="targetItem">The targeted item of the path</param>
    /// <param name="purchasedItem">The item purchased (if anything)</param>
    public static void ProcessBrowseStoreEvent(float timeSpent, SpendPath path, StoreItem targetItem, StoreItem purchasedItem)
    {
        if (!Active) return;
        AddTelemetryEvent(new TelemetryBrowseStoreEvent(timeSpent, path, targetItem, purchasedItem));
    }

    /// <summary>
    /// Processes a browsing an specialized item in the gem store
    /// </summary>
    /// <param name="path">From where this event was called</param>
    /// <param name="targetItem">The targeted item of the path</param>
    /// <param name="purchasedItem">The item purchased (if anything)</param>
    public static void ProcessBrowseGemItemEvent(SpendPath path, StoreItem targetItem, StoreItem purchasedItem)
    {
        if (!Active) return;
        AddTelemetryEvent(new TelemetryBrowseGemItemEvent(path, targetItem, purchasedItem));
    }

    /// <summary>
    /// Processes a purchased item RMT
    /// </summary>
    /// <param name="item">The type of the item purchased</param>
    /// <param name="type">From where this event came from (ex: Home, Level, Notification...)</param>
    /// <param name="receipt">The receipt of the transaction</param>
    public static void ProcessRMTEvent(StoreItem item, SpendPath type, string receipt)
    {
        if (!Active) return;

        // The player is subscribed to the Spender topic before the event is queued. The same
        // happens only while telemetry is active.
        NotificationManager.Instance.SubscribeToTopic(SubscriptionTopic.Spender);
        AddTelemetryEvent(new TelemetryRMTEvent(item, type, receipt));
    }

    /// <summary>
    /// Processes a spend gems event
    /// </summary>
    /// <param name="item">The type of item purchased</param>
    /// <param name="path">From where this event came from (ex: Home, Level, Notification...)</param>
    /// <param name="levelID">The ID of the level (if spend happened in level, default is -1 for outside-of-level purchases)</param>
    public static void ProcessSpendGemEvent(StoreItem item, SpendPath path, long levelID = -1)
    {
        if (!Active) return;
        AddTelemetryEvent(new TelemetrySpendGemEvent(item, path, levelID));
    }

    /// <summary>
    /// Processes a gain gems event
    /// </summary>
    /// <param name="amount">The number of gems gained</param>
    /// <param name="source">The source of the gem gain</param>
    public static void ProcessGainedGemEvent(int amount, ItemSource source)
    {
        if (!Active) return;
        AddTelemetryEvent(new TelemetryGainedGemEvent(amount, source));
    }

    /// <summary>
    /// Processes a gained reward event
    /// </summary>
    /// <param name="id">The ID of the currency gained</param>
    /// <param name="amount">The Amount of the currency gained</param>
    /// <param name="source">The source of the reward</param>
    /// <param name="sourceDetails">The specific details on where the item came from</param>
    public static void ProcessGainedRewardEvent(RCRID id, int amount, ItemSource source, string sourceDetails = "")
    {
        if (!Active) return;
        AddTelemetryEvent(new TelemetryGainedRewardEvent(id, amount, source, sourceDetails));
    }

    /// <summary>
    /// Processes an event where the player used a guess
    /// </summary>
    /// <param name="time">The amount of time needed to complete the guess</param>
    public static void ProcessUseGuess(float time)
    {
        if (!Active || !LevelActive) return;
        // The duration is rounded to two decimals in the description, so 2.345 becomes "Active for
        // 2.35 seconds". The value is always 1.
        AddTelemetryEvent(new TelemetryEvent(TelemetryType.UseGuess, "Active for " + time.ToString("F2") + " seconds", 1f));
    }

    /// <summary>
    /// Processes an event where the player collected a color letter
    /// </summary>
    /// <param name="t">The type of letter collected</param>
    /// <param name="index">The ordered index of the color letter on the game board</param>
    public static void ProcessCollectColorLetter(LetterType t, int index)
    {
        // Unlike the other level events, this one logs at level 2 which condition blocked it
        // before returning.
        if (!Active || !LevelActive)
        {
            if (!Active)
            {
                Logger.Log("[Telemetry]: Cannot send event collected color letter because not active", 2, LogTag.Data);
            }
            else if (!LevelActive)
            {
                Logger.Log("[Telemetry]: Cannot send event collected color letter because level not active", 2, LogTag.Data);
            }
            return;
        }
        AddTelemetryEvent(new TelemetryEvent(TelemetryType.CollectColorLetter, t.ToString() + " at index " + index, 1f));
    }

    /// <summary>
    /// Processes an event where the player collects an item letter
    /// </summary>
    /// <param name="t">The type of letter collected</param>
    /// <param name="index">The ordered index of the color letter on the game board</param>
    public static void ProcessCollectLetterItem(LetterType t, int index)
    {
        if (!Active || !LevelActive) return;
        AddTelemetryEvent(new TelemetryEvent(TelemetryType.CollectLetterItem, t.ToString() + " at index " + index, 1f));
    }

    /// <summary>
    /// Processes an event where the player collects a rock letter
    /// </summary>
    /// <param name="t">The type of letter collected</param>
    /// <param name="index">The ordered index of the letter on the game board</param>
    public static void ProcessCollectRockLetter(LetterType t, int index)
    {
        if (!Active || !LevelActive) return;
        AddTelemetryEvent(new TelemetryEvent(TelemetryType.CollectLetterItem, t.ToString() + " at index " + index, 1f));
    }

    /// <summary>
    /// Processes an event where the player accomplishes a "first" in their gameplay. (Most commonly used during the first hour of gameplay.)
    /// </summary>
    /// <param name="description">Describes the event in a human-readable way.</param>
    public static void ProcessFirstPlayEvent(string description)
    {
        if (!Active) return;
        // Descriptions are deduplicated only against this static list, which is never saved, so
        // the same description can be logged again after a restart if first-play tracking is still
        // on.
        if (mFirstPlayEvents.Contains(description))
        {
            Logger.Log("First-time user flagged the " + description + " event more than once!", 2, LogTag.Default);
            return;
        }

        mFirstPlayEvents.Add(description);
        AddTelemetryEvent(new TelemetryFirstPlayEvent(description));

        // Time.time counts seconds since this run of the app started, so the cutoff is one hour of
        // play in the current launch. The event that crosses the mark is still recorded above
        // before tracking is switched off.
        if (Time.time > 3600f)
        {
            Logger.Log("First-time user has exceeded the one-hour mark! Turning off first-time tracking!", 2, LogTag.Default);
            // The persisted AfterFirstPlay flag carries the end of first-time tracking into later
            // launches. Clearing Globals.FirstPlay also stops StartLevelSession from emitting
            // level-begin events in this run.
            SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Player", true).GetSaveLoadField("AfterFirstPlay", true).Boolean = true;
            Globals.FirstPlay = false;
        }
    }

    /// <summary>
    /// Processes an event where the game logs the player's first launch date
    /// </summary>
    /// <param name="firstLaunchDate">The player's first launch date</param>
    public static void ProcessFirstLaunchDate(DateTime firstLaunchDate)
    {
        if (!Active) return;
        AddTelemetryEvent(new TelemetryFirstLaunchDateEvent(firstLaunchDate));
    }

    public static void ProcessRewardTrackAssigned(int rewardTrack)
    {
        if (!Active) return;
        AddTelemetryEvent(new TelemetryRewardTrackEvent(rewardTrack));
    }

    /// <summary>
    /// Processes an event where the development team flags a development build
    /// </summary>
    public static void ProcessDevBuild()
    {
    }

    public static void ProcessAllowNotifications(string token)
    {
        if (!Active)
        {
            return;
        }

        AddTelemetryEvent(new TelemetryAllowNotificationsEvent(token));
    }

    public static void ProcessNotificationOpened(string message, bool remote)
    {
        if (!Active)
        {
            return;
        }

        AddTelemetryEvent(new TelemetryNotificationOpenedEvent(message, remote));
    }

    /// <summary>
    /// Processeus a new telemetry event
    /// </summary>
    private static void AddTelemetryEvent(TelemetryEvent t)
    {
        // A category may be absent if an event arrives before Initialize has filled the
        // dictionary, so the list is created on demand instead of letting the indexer throw.
        if (!mEvents.ContainsKey(t.TelemetryCategory))
        {
            mEvents.Add(t.TelemetryCategory, new List<TelemetryEvent>());
        }
        mEvents[t.TelemetryCategory].Add(t);
    }

    /// <summary>
    /// Sends all telemetry events
    /// </summary>
    public static void SendEvents()
    {
        SendEventsInternal();
    }

    /// <summary>
    /// Sends off all of the telemetry JSON information
    /// </summary>
    private static void SendEventsInternal()
    {
        Logger.Log("[Telemetry]: Sending events", 1, LogTag.Data);
        FBHandle.SendEvents();
        AFHandle.SendEvents();
        // The lists are cleared in place rather than replaced, so the dictionary is not modified
        // during enumeration and the typed getters keep returning the same list objects. An
        // exception from either handle skips the clear and leaves the events queued.
        foreach (var k in mEvents.Keys)
        {
            mEvents[k].Clear();
        }
    }
}

/// <summary>
/// Data that represents the state of the game itself while telemetry is running
/// </summary>
public class GameSession
{
    /// <summary>
    /// The player's current device
    /// </summary>
    public string DeviceModel;
    /// <summary>
    /// The version of the OS on the device the telemetry is running on
    /// </summary>
    public string OS;
    /// <summary>
    /// The time the game was launched
    /// </summary>
    public DateTime LaunchTime;
    
    public GameSession() { }
    /// <summary>
    /// Initializes the session
    /// </summary>
    public void Initialize()
    {
        // The launch time is stored in UTC so it does not depend on the device's time zone.
        LaunchTime = DateTime.UtcNow;
        DeviceModel = SystemInfo.deviceModel;
        OS = SystemInfo.operatingSystem;
    }
}

/// <summary>
/// Data representing the state of a single instance of gameplay
/// </summary>
public class PlaySession
{
    /// <summary>
    /// A reference to the game session this play session belongs to
    /// </summary>
    public GameSession GameRef;
    /// <summary>
    /// The ID of the session
    /// </summary>
    public int SessionID;
    /// <summary>
    /// The ID of the level during the session
    /// </summary>
    public long LevelID;
    /// <summary>
    /// The time the session began
    /// </summary>
    public float StartTime;

    private int IdCount;

    public PlaySession() { }
    /// <summary>
    /// Initializes the play session
    /// </summary>
    public void Initialize(GameSession game, int id, long level)
    {
        SessionID = id;
        LevelID = level;
        // Time.time is seconds since app start, not a wall-clock time.
        StartTime = Time.time;
        GameRef = game;
    }
    /// <summary>
    /// Gets the ID of ths event
    /// </summary>
    public int GetID()
    {
        // Per-session counter, so the first ID handed out is 1.
        IdCount++;
        return IdCount;
    }
}
