/*
 * Defines the telemetry records the game builds to describe player actions, store and gem
 * activity, level results, social actions and crash reports. Every record derives from
 * TelemetryEvent, and each subclass constructor sets TelemetryCategory to tag its kind before
 * adding its own public fields. Most constructors are snapshots: they read live state such as
 * Game.Instance.LevelTime, Globals.Level, Inventory.Instance and TelemetryManager.CurrentSession
 * while running. They must therefore be built while that state still describes the moment being
 * recorded. The crash report record instead parses a raw text report into its fields inside its
 * constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// Base record. Group and Amount are filled only by the three-argument constructor, and Group also
/// by TelemetryABEvent; every other subclass leaves them at null and 0 unless a caller sets them
/// afterwards.
/// </summary>
public class TelemetryEvent
{
    public TelemetryType TelemetryCategory;
    public string Group;
    public float Amount;
    
    #region ctor

    /// <summary>
    /// Every subclass constructor here chains to this one implicitly, so TelemetryCategory keeps
    /// the enum's default value until the subclass assigns it.
    /// </summary>
    public TelemetryEvent()
    {
        
    }

    /// <summary>
    /// Builds a generic event whose meaning rests entirely on the category, a free tag stored in
    /// Group, and a numeric amount.
    /// </summary>
    public TelemetryEvent(TelemetryType type, string tag, float amount)
    {
        TelemetryCategory = type;
        Group = tag;
        Amount = amount;
    }
    #endregion
}


public class TelemetryMoveEvent : TelemetryEvent
{
    public float GameTime;
    public Move MoveData;
    public bool DuringCascade;
	
    #region ctor
    public TelemetryMoveEvent(Move m, bool cascading)
    {
        TelemetryCategory = TelemetryType.Move;
        // Read from Game.Instance.LevelTime at construction, so the time stamp is when the event
        // is built, not when the move started.
        GameTime = Game.Instance.LevelTime;
        MoveData = m;
        DuringCascade = cascading;
    }
    #endregion
}


public class TelemetryMatchEvent : TelemetryEvent
{
	public float GameTime;
    public MatchGroup MatchData;

    #region ctor
    public TelemetryMatchEvent(MatchGroup mg)
    {
        TelemetryCategory = TelemetryType.Match;
        // Snapshot of level time at construction, as with move events.
        GameTime = Game.Instance.LevelTime;
        MatchData = mg;
    }
    #endregion
}


public class TelemetryGuessEvent : TelemetryEvent
{
    public float GameTime;  //Time guess was made
    public float GuessTime; //Time between this guess and the last
    public LetterType Letter;
    public long LevelID;
    public bool Correct;

    #region ctor
    public TelemetryGuessEvent(LetterType letter, long levelID, bool correct)
    {
        TelemetryCategory = TelemetryType.Guess;
        Letter = letter;
        LevelID = levelID;
        Correct = correct;
        // GameTime is taken at construction; GuessTime is not assigned by this constructor.
        GameTime = Game.Instance.LevelTime;
    }
    #endregion
}

public class TelemetryFirstPlayEvent : TelemetryEvent
{
    public string Description;

    public TelemetryFirstPlayEvent(string desc) {
        TelemetryCategory = TelemetryType.FirstPlay;
        Description = desc;
    }
}

public class TelemetryFirstLaunchDateEvent : TelemetryEvent
{
    public DateTime FirstLaunchDate;

    public TelemetryFirstLaunchDateEvent(DateTime firstLaunchDate) {
        TelemetryCategory = TelemetryType.FirstLaunchDate;
        FirstLaunchDate = firstLaunchDate;
    }
}

public class TelemetryFirstLoginDayEvent : TelemetryEvent
{
    public int LoginDay;

    public TelemetryFirstLoginDayEvent(int daysSinceJan2017) {
        LoginDay = daysSinceJan2017;
        TelemetryCategory = TelemetryType.FirstLoginDay;
    }
}

public class TelemetryBreakRetStreakEvent : TelemetryEvent
{
    public int Streak;
    public int TotalBrokenStreaks;

    public TelemetryBreakRetStreakEvent(int streak, int totalbroken) {
        Streak = streak;
        TotalBrokenStreaks = totalbroken;
        TelemetryCategory = TelemetryType.RetStreakBreak;
    }
}

public class TelemetryBrowseStoreEvent : TelemetryEvent
{
    public SpendPath Path;
    public TimeSpentBin TimeSpent;
    public StoreItem GemItem;
    public int ResultingGems;
    public bool PurchaseSuccess;
    public StoreItem TargetItem;

    #region ctor

    /// <summary>
    /// Sorts the browsing duration into a coarse bin and records whether a gem item was bought,
    /// together with the gem balance at the moment of construction.
    /// </summary>
    public TelemetryBrowseStoreEvent(float timeSpent, SpendPath path, StoreItem targetItem, StoreItem itemBought = null)
    {
        TelemetryCategory = TelemetryType.BrowseGemStore;

        // Thresholds are exclusive upper bounds: 2.9 gives Short, 3.0 gives Medium, 9.99 gives
        // Medium, 10.0 gives Long, and 30.0 or more gives VeryLong. A negative time falls into
        // Short.
        if (timeSpent < 3.0f) {
            TimeSpent = TimeSpentBin.Short;
        }
        else if (timeSpent < 10.0f) {
            TimeSpent = TimeSpentBin.Medium;
        }
        else if (timeSpent < 30.0f) {
            TimeSpent = TimeSpentBin.Long;
        }
        else {
            TimeSpent = TimeSpentBin.VeryLong;
        }

        Path = path;
        GemItem = itemBought;

        // True only when the optional itemBought argument was supplied; leaving it at its default
        // null records a browse without a purchase.
        PurchaseSuccess = (GemItem != null) ? true : false;

        // The balance is read when the event is built, so an event built after a purchase is
        // applied includes the bought gems.
        ResultingGems = Inventory.Instance.CountOf(RCRID.Gem);
        TargetItem = targetItem;
    }

    #endregion
}

public class TelemetryBrowseGemItemEvent : TelemetryEvent
{
    public SpendPath Path;
    public StoreItem GemItem;
    public int ResultingGems;
    public bool PurchaseSuccess;
    public StoreItem TargetItem;

    #region ctor
    /// <summary>
    /// Same purchase and balance logic as the store browse event, without the time bin.
    /// </summary>
    public TelemetryBrowseGemItemEvent(SpendPath path, StoreItem targetItem, StoreItem itemBought = null)
    {
        TelemetryCategory = TelemetryType.BrowseGemItem;

        Path = path;
        GemItem = itemBought;

        PurchaseSuccess = (GemItem != null) ? true : false;

        ResultingGems = Inventory.Instance.CountOf(RCRID.Gem);
        TargetItem = targetItem;
    }
    #endregion
}

public class TelemetryLevelSuccessEvent : TelemetryEvent
{
    public long LevelID;
    public float PlayTime;	//seconds
    public float SolveTime;
    public int Score;
    public int StarCount;
    public int RemainingMoves;
    public string LevelName;
    public List<TelemetryEvent> PowerUpsUsed;
    public int Attempts;
    public bool AlreadyBeat;
    public int LevelContinues;
    public int SolveContinues;

    #region ctor

    /// <summary>
    /// Captures the finished level's result from global level state, so it has to be built before
    /// that state is cleared for the next level.
    /// </summary>
    public TelemetryLevelSuccessEvent()
    {
        TelemetryCategory = TelemetryType.LevelSuccess;
        // Falls back to -1 when no telemetry session is active.
        LevelID = (TelemetryManager.CurrentSession != null) ? TelemetryManager.CurrentSession.LevelID : -1L;
        
        // Episode levels are named by their index within the current episode; all other levels by
        // their overall order.
        if (Globals.Level.Source == LevelSource.Episode)
        {
            LevelName = "Episode_" + EpisodeManager.Instance.Current.GetLevelIndexById(Globals.Level.Data.ID);
        }
        else
        {
            // The order is zero-padded to four digits, so order 7 gives "Level0007"; values of
            // five or more digits are printed in full.
            LevelName = "Level" + Game.Instance.GetUltimateLevelOrder(LevelID).ToString("D4");
        }

        PlayTime = Game.Instance.LevelTime;
        SolveTime = Game.Instance.SolveTime;
        RemainingMoves = Globals.Level.MovesRemainingBeforeWinResolve;
        this.Score = Globals.Level.CurrentScore;
        // Checks the highest star first: with Star2Reached and Star1Reached true but Star3Reached
        // false, the result is 2; with none reached it is 0.
        StarCount = Globals.Level.Goals.Star3Reached ? 3 : Globals.Level.Goals.Star2Reached ? 2 : Globals.Level.Goals.Star1Reached ? 1 : 0;
        PowerUpsUsed = TelemetryManager.PowerupEvents;
        // The attempt count is read before ResetAttempts on the next line; swapping the two would
        // always record the count after the reset.
        Attempts = SaveUtils.GetAttempts(Globals.Level.Data.ID);
        SaveUtils.ResetAttempts(Globals.Level.Data.ID);
        AlreadyBeat = SaveUtils.GetAlreadyBeat(Globals.Level.Data.ID);
        LevelContinues = Globals.Level.ContinueCount;
        SolveContinues = Globals.Level.SolveContinueCount;
    }

    #endregion

}

public class TelemetryLevelFailEvent : TelemetryEvent
{
    public long LevelID;
    public float PlayTime;	//seconds
    public float SolveTime;
    public int Score;
    public int StarCount;
    public List<LetterType> LettersRemaining;
    public FailType Fail;
    public string LevelName;
    public List<TelemetryEvent> PowerUpsUsed;
    public bool AlreadyBeat;
    public int LevelContinues;
    public int SolveContinues;

    #region ctor

    public TelemetryLevelFailEvent(FailType fail)
    {
        // Unlike the success event, LevelName here always uses the "Level" plus four-digit order
        // form, including for episode levels.
        TelemetryCategory = TelemetryType.LevelFail;
        LevelID = (TelemetryManager.CurrentSession != null) ? TelemetryManager.CurrentSession.LevelID : -1L;
        PlayTime = Game.Instance.LevelTime;
        SolveTime = Game.Instance.SolveTime;
        // The remaining letters come from the global quote's list of correct guessable letters at
        // the moment of failure.
        LettersRemaining = Globals.Quote.CorrectGuessableLettersList;
        Fail = fail;
        StarCount = Globals.Level.Goals.Star3Reached ? 3 : Globals.Level.Goals.Star2Reached ? 2 : Globals.Level.Goals.Star1Reached ? 1 : 0;
        this.Score = Globals.Level.CurrentScore;
        LevelName = "Level" + Game.Instance.GetUltimateLevelOrder(LevelID).ToString("D4");
        PowerUpsUsed = TelemetryManager.PowerupEvents;
        AlreadyBeat = SaveUtils.GetAlreadyBeat(Globals.Level.Data.ID);
        LevelContinues = Globals.Level.ContinueCount;
        SolveContinues = Globals.Level.SolveContinueCount;
    }

    #endregion
}

public class TelemetryPowerUpEvent : TelemetryEvent
{
    public long LevelID;
    public int MovesRemaining;
    public List<LetterType> LettersRemaining;
    public PowerUpType Type;
	public float TimeInLevel; // Seconds
    public int RemainingPowerupsOfSameType;

    #region ctor

    /// <summary>
    /// Records a power-up use with the level time and remaining letters at the moment of use.
    /// </summary>
    public TelemetryPowerUpEvent(PowerUpType type)
    {
        TelemetryCategory = TelemetryType.UsePowerup;
        LevelID = (TelemetryManager.CurrentSession != null) ? TelemetryManager.CurrentSession.LevelID : -1L;
		TimeInLevel = Game.Instance.LevelTime;
        LettersRemaining = Globals.Level.Quote.CorrectGuessableLettersList;
        Type = type;
        // Maps the power-up type to its inventory item ID and counts the player's remaining stock
        // of it at construction.
        RemainingPowerupsOfSameType = Inventory.Instance.CountOf(Game.Instance.PowerUps.GetRCRIDFromType(Type));
    }
    #endregion
}

public class TelemetrySpendGemEvent : TelemetryEvent
{
    public int GemCost;
    public StoreItem Item;
    public SpendPath Path;
    public string LevelName;

    #region ctor

    /// <summary>
    /// Records a gem spend; pass a negative levelID to have the level taken from the current
    /// telemetry session.
    /// </summary>
    public TelemetrySpendGemEvent(StoreItem item, SpendPath path, long levelID)
    {
        // Scans all costs; if more than one entry is a gem cost, the last one wins. GemCost stays
        // 0 when no entry is a gem cost.
        for (int i = 0; i < item.Costs.Count; i++)
        {
            if (item.Costs[i].ID == RCRID.Gem)
            {
                GemCost = item.Costs[i].Quantity;
            }
        }

        // A zero here means either no gem cost entry was found or the entry's quantity was zero;
        // both are only logged, and the event is still built.
        if (GemCost == 0)
        {
            Logger.Log("Warning! Gem Cost is zero for a gem purchase!", 2, LogTag.Default);
        }

        TelemetryCategory = TelemetryType.SpendGems;
        Item = item;
        Path = path;

        LevelName = "NotInLevel";

        // levelID -1 means fetch from telemetry session.
        if (levelID < 0 && TelemetryManager.CurrentSession != null)
        {
            levelID = TelemetryManager.CurrentSession.LevelID;
        }

        // Example: levelID -1 with an active session whose level is 12 gives "Level" plus the
        // four-digit order of level 12. With no session it stays negative and the name remains
        // "NotInLevel".
        if (levelID >= 0)
        {
            LevelName = "Level" + Game.Instance.GetUltimateLevelOrder(levelID).ToString("D4");
        }
    }
    #endregion
}

public class TelemetryGainedGemEvent : TelemetryEvent
{
    public int GemAmount;
    public ItemSource Source;

    #region ctor
    public TelemetryGainedGemEvent(int amount, ItemSource source)
    {
        TelemetryCategory = TelemetryType.GainedGems;
        GemAmount = amount;
        Source = source;
    }
    #endregion
}

public class TelemetryGainedRewardEvent : TelemetryEvent
{
    public RCRID RewardID;
    public int RewardAmount;
    public ItemSource Source;
    public string SourceDetails;

    #region ctor
    public TelemetryGainedRewardEvent(RCRID rewardID, int amount, ItemSource source, string sourceDetails = "")
    {
        TelemetryCategory = TelemetryType.GainedReward;
        RewardID = rewardID;
        RewardAmount = amount;
        Source = source;
        SourceDetails = sourceDetails;
    }
    #endregion
}

public class TelemetryRMTEvent : TelemetryEvent
{
    public int USPenniesCost;
    public StoreItem Item;
    public SpendPath Path;
    public string LevelName;
    public int LifeTimeSpent;
    public int LifeTimePurchaseCount;
    public int PurchaseTier;
    public DateTime PurchaseDate;
    public int DaysSinceFirstLaunch;
    public string Receipt;
    private bool mFoundMoney;

    #region ctor

    /// <summary>
    /// Records a real-money purchase together with lifetime spending stats, the first-launch age
    /// and the store receipt.
    /// </summary>
    public TelemetryRMTEvent(StoreItem item, SpendPath type, string receipt)
    {
        mFoundMoney = false;
        // mFoundMoney separates a missing currency cost (logged as an error) from a currency cost
        // of zero (logged as a warning). If several currency entries exist, the last quantity is
        // kept.
        for (int i = 0; i < item.Costs.Count; i++)
        {
            if (item.Costs[i].ID == RCRID.Currency)
            {
                USPenniesCost = item.Costs[i].Quantity;
                mFoundMoney = true;
            }
        }

        if (!mFoundMoney)
        {
            Logger.Log("Error! RMT Telemetry called on a non-RMT purchase!", 3, LogTag.Default);
        }

        if (mFoundMoney && USPenniesCost == 0)
        {
            Logger.Log("Warning! An RMT item has zero cost!", 2, LogTag.Default);
        }

        TelemetryCategory = TelemetryType.RMT;
        Item = item;
        Path = type;

        LevelName = "NotInLevel";
        // The level name is set only when a telemetry session is active.
        if (TelemetryManager.CurrentSession != null)
        {
            LevelName = "Level" + Game.Instance.GetUltimateLevelOrder(TelemetryManager.CurrentSession.LevelID).ToString("D4");
        }

        // Lifetime totals and tier are read from saved data at construction.
        LifeTimeSpent = SaveUtils.LifeTimeSpent(0, false);
        LifeTimePurchaseCount = SaveUtils.LifeTimePurchaseCount(0);
        PurchaseTier = SaveUtils.SavedPurchaseTier(0);
        PurchaseDate = DateTime.UtcNow;
        DaysSinceFirstLaunch = -1;

        if (SaveUtils.HasFirstLaunchDate())
        {
            DateTime firstLaunchDate = SaveUtils.GetFirstLaunchDate();
            // TimeSpan.Days truncates, so 2 days and 23 hours since first launch gives 2. The
            // value stays -1 when no first launch date is saved.
            TimeSpan elapsed = PurchaseDate - firstLaunchDate;
            DaysSinceFirstLaunch = elapsed.Days;
        }

        Receipt = receipt;
    }
    #endregion
}

public class TelemetryABEvent : TelemetryEvent
{
	public string Cohort;
	
	#region ctor
	public TelemetryABEvent(string group, string cohort)
	{
		// Reuses the base Group field for the test group name, alongside its own Cohort.
		TelemetryCategory = TelemetryType.ABTest;
		Group = group;
		Cohort = cohort;
	}
    #endregion
}

public class TelemetryRateEvent : TelemetryEvent
{
    public RateResponse Rate;
    public int ConditionID;
    public int OtherConditions;
    public int PrevYes;
    public int PrevNo;

    #region ctor
    public TelemetryRateEvent(RateResponse response, int ID, int otherCount, int prevYes, int prevNo)
    {
        TelemetryCategory = TelemetryType.RateApp;
        Rate = response;
        ConditionID = ID;
        OtherConditions = otherCount;
        PrevYes = prevYes;
        PrevNo = prevNo;
    }
    #endregion
}

public class TelemetrySocialLoginEvent : TelemetryEvent
{
    public SocialPlatform Platform;
    public bool Success;

    #region ctor
    public TelemetrySocialLoginEvent(SocialPlatform platform, bool success)
    {
        TelemetryCategory = TelemetryType.SocialLogin;
        Platform = platform;
        Success = success;
    }
    #endregion
}

public class TelemetryShareQuoteEvent : TelemetryEvent
{
    public SocialPlatform Platform;
    public string SocialActivity;
    public long LevelID;
    public string LevelName;
    public string ThemeName;
    public long QuoteID;
    public string QuoteText;
    public int TotalShareCount;
    public string Source;

    #region ctor
    public TelemetryShareQuoteEvent(PhraseData phraseData, SocialPlatform platform, string socialActivity, string source)
    {
        TelemetryCategory = TelemetryType.ShareQuote;
        Platform = platform;
        SocialActivity = socialActivity;
        LevelID = (TelemetryManager.CurrentSession != null) ? TelemetryManager.CurrentSession.LevelID : -1L;
        LevelName = "Level" + Game.Instance.GetUltimateLevelOrder(LevelID).ToString("D4");
        // The theme name is looked up from the pie and slice position of the session's level ID in
        // the progress data.
        PiePosition piePos = Game.Instance.Progress.GetProgressPositionFromId(LevelID);
        ThemeName = GameUtils.GetNaturalThemeName(Game.Instance.Progress.GetSliceTheme(piePos.Pie, piePos.Slice));
        QuoteID = phraseData.UniqueID;
        QuoteText = phraseData.Phrase;
        TotalShareCount = SaveUtils.GetTotalShareCount();
        Source = source;
    }
    #endregion
}

public class TelemetryFavoriteQuoteEvent : TelemetryEvent
{
	public long QuoteId;
    public string QuoteText;
	public bool Favorited;

	#region ctor
	public TelemetryFavoriteQuoteEvent(long quoteId, bool favorited)
	{
		TelemetryCategory = TelemetryType.FavoriteQuote;
		QuoteId = quoteId;
        QuoteText = string.Empty;
        // QuoteText stays empty when the looked-up quote's Data is null.
        var quote = QuoteManager.Instance.GetQuoteById(quoteId).Data;
        if (quote != null) {
            QuoteText = quote.Phrase;
        }
		Favorited = favorited;
	}
	#endregion
}

public class TelemetryViewQuoteBrowserEvent : TelemetryEvent
{
    #region ctor
    public TelemetryViewQuoteBrowserEvent()
    {
        TelemetryCategory = TelemetryType.ViewQuoteBrowser;
    }
    #endregion
}

public class TelemetryRewardTrackEvent : TelemetryEvent
{
    public int RewardTrack;

    #region ctor
    public TelemetryRewardTrackEvent(int rewardTrack)
    {
        TelemetryCategory = TelemetryType.RewardTrack;
        RewardTrack = rewardTrack;
    }
    #endregion
}

public class TelemetryDevBuildEvent : TelemetryEvent
{
    public bool IsDevBuild;

    #region ctor
    public TelemetryDevBuildEvent(bool isDevBuild)
    {
        TelemetryCategory = TelemetryType.DevBuild;
        IsDevBuild = isDevBuild;
    }
    #endregion
}

public class TelemetryAllowNotificationsEvent : TelemetryEvent
{
    public string Token;

    // Did the user allow app notification?
    #region ctor
    public TelemetryAllowNotificationsEvent(string token)
    {
        TelemetryCategory = TelemetryType.AllowNotifications;
        Token = token;
    }
    #endregion
}

public class TelemetryNotificationOpenedEvent : TelemetryEvent
{
    public string Message;
    public bool Remote;   // did this come from a remote source?  

    #region ctor
    public TelemetryNotificationOpenedEvent(string message, bool remote)
    {
        TelemetryCategory = TelemetryType.NotificationOpened;
        Message = message;
        Remote = remote;
    }
    #endregion
}

public class TelemetryCrashReportEvent : TelemetryEvent
{
    public DateTime Time;
    public string IncidentID;
    public string ReportKey;
    public string HardwareModel;
    public string OSVersion;
    public string ExceptionType;
    public string ExceptionCodes;
    public string[] StackTrace;

    #region ctor
    /// <summary>
    /// Parsing runs inside the constructor; fields with no matching line in the report stay null.
    /// </summary>
    public TelemetryCrashReportEvent(DateTime time, string report)
    {
        TelemetryCategory = TelemetryType.CrashReport;
        Time = time;

        ParseReport(report);
    }
    #endregion

    /// <summary>
    /// Formats the parsed fields as a multi-line text block, with a numbered line for each stack
    /// trace entry.
    /// </summary>
    public override string ToString() {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        builder.Append("---------- Crash Report ----------\n");
        builder.Append("Incident ID: " + IncidentID + "\n");
        builder.Append("Report Key: " + ReportKey + "\n");
        builder.Append("Hardware Model: " + HardwareModel + "\n");
        builder.Append("OS Version: " + OSVersion + "\n");
        builder.Append("Exception Type: " + ExceptionType + "\n");
        builder.Append("Exception Code: " + ExceptionCodes + "\n");
        // StackTrace is not filled by the parsing methods below, so this section appears only if
        // the array is set elsewhere.
        if (StackTrace != null) {
            builder.Append("Stack Trace:\n");
            for (int i = 0; i < StackTrace.Length; i++) {
                builder.Append(i.ToString() + ": " + StackTrace[i] + "\n");
            }
        }
        builder.Append("---------- ------------ ----------\n");
        return builder.ToString();
    }

    /// <summary>
    /// Splits the report into lines and then scans them for known labels. A report that yields one
    /// line or fewer is logged, a GenericDialog is shown with a message, and all fields stay null.
    /// </summary>
    private void ParseReport(string report) {
        List<string> lines = ParseIntoLines(report);
        // ParseIntoLines always returns at least one entry: an empty report or a report without
        // any line break yields exactly one line and ends up here.
        if (lines.Count <= 1) {
            Logger.Log("[CrashReport]: Could not parse report based on lines", 2, LogTag.Data);
            GenericDialogController dialog = (GenericDialogController)DialogManager.Instance.Show ("GenericDialog");
            dialog.SetData("Could not parse report into lines");
            return;
        }
        ParseLines(lines);
    }

    /// <summary>
    /// Each line is tested against the labels in a fixed order, and only the first label it
    /// contains is parsed. A later line with the same label overwrites the earlier value.
    /// </summary>
    private void ParseLines(List<string> toParse) {
        for (int i = 0; i < toParse.Count; i++) {
            string line = toParse[i];
            bool found = false;
            
            // Incident ID
            found = LineContainsThenParse(line, "Incident Identifier:", ref IncidentID);
            if (found)continue;

            // Report Key
            found = LineContainsThenParse(line, "CrashReporter Key:", ref ReportKey);
            if (found)continue;

            // Hardware Model
            found = LineContainsThenParse(line, "Hardware Model:", ref HardwareModel);
            if (found)continue;

            // OS Version
            found = LineContainsThenParse(line, "OS Version:", ref OSVersion);
            if (found)continue;

            // Exception type
            found = LineContainsThenParse(line, "Exception Type:", ref ExceptionType);
            if (found)continue;

            // Exception Codes
            found = LineContainsThenParse(line, "Exception Codes:", ref ExceptionCodes);
            if (found)continue;

        }
    }

    /// <summary>
    /// Returns false and leaves value untouched when the label is absent. Otherwise it stores the
    /// text following the label's first occurrence.
    /// </summary>
    private bool LineContainsThenParse(string line, string contains, ref string value) {
        if (!line.Contains(contains)) {
            return false;
        }

        // Splitting on the label keeps leading spaces: "OS Version:   X" gives "   X". If the
        // label occurs twice, bits[1] is only the text between the two occurrences.
        string[] bits = line.Split(new string[]{contains}, StringSplitOptions.None);
        value = bits[1];

        return true;
    }

    /// <summary>
    /// Repeatedly cuts off the text up to the next line break. The trailing piece with no break is
    /// added as the last line, so text ending in a line break adds an empty final line.
    /// </summary>
    private List<string> ParseIntoLines(string toParse) {
        List<string> lines = new List<string>();
        string remaining = toParse;
        // Trace: "a\nb" gives "a", then "b" with no break, so the loop ends with ["a", "b"].
        while (remaining != null) {
            string before;
            string after;

            bool found = ReadTillEndLine(remaining, out before, out after);
            if (found) {
                lines.Add(before);
                remaining = after;
            }
            else {
                lines.Add(remaining);
                remaining = null;
            }
        }
        return lines;
    }

    /// <summary>
    /// Copies characters before the first '\n' or '\r' into the before part and all characters
    /// after it into the after part. The break character itself is dropped.
    /// </summary>
    private bool ReadTillEndLine(string toParse, out string beforeEndLine, out string afterEndLine) {
        bool foundEnd = false;
        beforeEndLine = null;
        afterEndLine = null;

        System.Text.StringBuilder pre = new System.Text.StringBuilder();
        System.Text.StringBuilder post = new System.Text.StringBuilder();

        for (int i = 0; i < toParse.Length; i++) {
            if (!foundEnd) {
                // Only the first break character ends the line, so "a\r\nb" leaves "\nb" as the
                // rest and the caller then produces an empty line between "a" and "b".
                if (toParse[i] == '\n' || toParse[i] == '\r') {
                    foundEnd = true;
                    continue;
                }
            }

            if (!foundEnd) {
                pre.Append(toParse[i]);
            }
            else {
                post.Append(toParse[i]);
            }
        }

        // With no break found, both out values stay null, and the caller adds the whole remaining
        // text as the final line. This also happens for the last segment of every report, so the
        // log message appears on each parse.
        if (!foundEnd) {
            Logger.Log("[CrashReportEvent]: No end lines in rest of report: " + pre.ToString(), 0, LogTag.Default);
            return false;
        }

        beforeEndLine = pre.ToString();
        afterEndLine = post.ToString();

        return true;
    }
}
