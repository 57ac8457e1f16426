/*
 * Shows the challenge event screen for ChallengeManager and handles its buttons. Initialize
 * registers the component as the manager's event interface and hides it; Enter shows it, and Setup
 * reads the manager's local progress and event data to fill the title, status, prize button and
 * one row per tier. Play and ClaimPrize check that same progress before opening the pre-game
 * dialog or handing out a tier's rewards. The manager pushes level state and gate-time changes
 * back through the interface methods, so mState and mGateTime are shared by Setup, those
 * callbacks, Play and the per-frame timer.
 */
using System;
using ChallengeEvent;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The challenge event screen ("ChallengeEvent/ChallengeEventObject"): the event's title, one row per tier (its levels,
/// progress and prize), the state of the current level, the time until the next one opens, and the buttons to play the
/// current level, claim a tier's prize and go back to the map. It is the ChallengeManager's view of the event.
/// </summary>
public class ChallengeEventObject : MonoBehaviour, IChallengeEventInterface
{
    public Text Title;
    public Text Status;
    public Text Timer;
    public RectTransform TierList;
    public BaseTierObject TierPrefab;
    public GameObject PrizeButton;

    /// <summary>
    /// Moment the next level opens; until it is set it holds DateTime's minimum, so Update leaves
    /// the timer empty and Play's gate check passes.
    /// </summary>
    private DateTime mGateTime;
    private EventObject.State mState = EventObject.State.LOCKED;

    public void Initialize()
    {
        ChallengeManager.EventInterface = this;
        gameObject.SetActive(false);
    }

    public void Setup()
    {
        ChallengeEvent.EventInfo info = ChallengeManager.EventInfo;
        Title.text = info != null ? info.Name.ToUpper() : string.Empty;
        LocalEventData local = ChallengeManager.Local;
        ChallengeEvent.EventData data = ChallengeManager.EventData;
        // Any missing piece stops after the title, so the status shows the not-ready text and the
        // tier rows from an earlier Setup are left as they were.
        if (local == null || local.TiersData == null || data == null || data.Tiers == null)
        {
            Status.text = "EVENT NOT READY";
            return;
        }
        mGateTime = local.GateTime;
        // Caches the current level's state, which Play uses to pick between the complete, unlock
        // and open paths.
        mState = local.TiersData[local.CurrentTier].LevelStates[local.CurrentLevel];
        // Tier and level are stored from zero and shown from one, with the state's enum name: tier
        // 0, level 2, OPEN gives "TIER 1 - LEVEL 3: OPEN".
        Status.text = local.PrizeReady ? "TIER " + (local.CurrentTier + 1) + " PRIZE READY" : "TIER " + (local.CurrentTier + 1) + " - LEVEL " + (local.CurrentLevel + 1) + ": " + mState;
        PrizeButton.SetActive(local.PrizeReady);
        BuildTiers(local, data);
    }

    private void BuildTiers(LocalEventData local, ChallengeEvent.EventData data)
    {
        // Clears the rows from the last Setup, walking from the last child to the first.
        for (int i = TierList.childCount - 1; i >= 0; i--)
        {
            Destroy(TierList.GetChild(i).gameObject);
        }
        // Builds TierSize rows and reads data.Tiers and local.TiersData at the same index, so both
        // need at least TierSize entries.
        for (int t = 0; t < data.TierSize; t++)
        {
            EventTier tier = data.Tiers[t];
            BaseTierObject row = Instantiate(TierPrefab, TierList, false);
            row.name = "Tier" + (t + 1);
            if (tier.Layout != null)
            {
                row.Setup(tier.Layout);
            }
            string prize = string.Empty;
            // Joins every reward as item and amount, e.g. two rewards give "A x2, B x1"; with no
            // rewards the prize text stays empty.
            for (int r = 0; r < tier.RewardCount; r++)
            {
                prize += (r > 0 ? ", " : string.Empty) + tier.Rewards[r].Item + " x" + tier.Rewards[r].Amount;
            }
            LocalTierData progress = local.TiersData[t];
            // Writes into the row's first Text, inactive ones included.
            row.GetComponentInChildren<Text>(true).text = "TIER " + (t + 1) + ": " + progress.Completed() + "/" + tier.LevelCount + " LEVELS - PRIZE " + prize
                + (progress.RewardUnlocked ? " (CLAIMED)" : string.Empty);
        }
    }

    public void Enter()
    {
        gameObject.SetActive(true);
        Setup();
    }

    public void Exit()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Opens the pre-game of the current event level, once its gate time has passed.
    /// </summary>
    public void Play()
    {
        LocalEventData local = ChallengeManager.Local;
        ChallengeEvent.EventData data = ChallengeManager.EventData;
        if (local == null || local.TiersData == null || data == null)
        {
            return;
        }
        if (local.PrizeReady)
        {
            Status.text = "CLAIM THE TIER " + (local.CurrentTier + 1) + " PRIZE FIRST";
            return;
        }
        if (mState == EventObject.State.COMPLETE)
        {
            Status.text = "EVENT COMPLETE";
            return;
        }
        // Compares local time with the gate; the message reuses the countdown Update last wrote
        // into Timer.
        if (DateTime.Now < mGateTime)
        {
            Status.text = "NEXT LEVEL OPENS IN " + Timer.text;
            return;
        }
        // Any state other than OPEN, such as LOCKED, is reported to the manager as unlocked before
        // the level opens.
        if (mState != EventObject.State.OPEN)
        {
            ChallengeManager.EventUnlocked();
        }
        EventTier tier = data.Tiers[local.CurrentTier];
        EventLevel level = tier.Levels[local.CurrentLevel];
        ChallengeManager.SetupLevelDetails(Game.Instance.GetLevelDataByID(level.ID), tier.Board, level.QuoteID);
        DialogManager.Instance.Show<PreGameController>("PreGameDialog", ChallengeManager.SetUpPreGameDialog, null);
    }

    /// <summary>
    /// Gives the finished tier's prize and moves on to the next tier.
    /// </summary>
    public void ClaimPrize()
    {
        LocalEventData local = ChallengeManager.Local;
        // Gives nothing unless a prize is waiting and the manager says this tier's prize is not
        // already open.
        if (local == null || !local.PrizeReady || ChallengeManager.IsTierPrizeAlreadyOpen(local.CurrentTier))
        {
            return;
        }
        EventTier tier = ChallengeManager.EventData.Tiers[local.CurrentTier];
        for (int r = 0; r < tier.RewardCount; r++)
        {
            Inventory.GiveBonusReward(tier.Rewards[r].Item, tier.Rewards[r].Amount, ItemSource.Quest, "ChallengeEvent");
        }
        Logger.Log("[ChallengeEvent]: Tier " + (local.CurrentTier + 1) + " prize given", 1, LogTag.Default);
        // Rewards are given first, then the manager moves progress on, then Setup redraws from the
        // new progress.
        ChallengeManager.RewardComplete();
        Setup();
    }

    public void BackToMap()
    {
        ChallengeManager.TransitionTo(ScreenTransitionController.NextState.MapFromEvent);
    }

    private void Update()
    {
        TimeSpan left = mGateTime - DateTime.Now;
        // Uses total hours, so waits over a day keep counting up: 1 day 2 h 5 min 9 s shows as
        // "26:05:09". Once the gate has passed the timer is blank.
        Timer.text = left > TimeSpan.Zero ? string.Format("{0:D2}:{1:D2}:{2:D2}", (int)left.TotalHours, left.Minutes, left.Seconds) : string.Empty;
    }

    #region IChallengeEventInterface
    public ChallengeEvent.EventData EventData()
    {
        return ChallengeManager.EventData;
    }

    public ChallengeEvent.EventInfo EventInfo()
    {
        return ChallengeManager.EventInfo;
    }

    public void EventComplete()
    {
        Logger.Log("[ChallengeEvent]: Level complete", 1, LogTag.Default);
    }

    /// <summary>
    /// Overwrites the cached state read by Play and the status line, whatever Setup last wrote.
    /// </summary>
    public void SetEventState(int tier, int level, EventObject.State state)
    {
        mState = state;
        Status.text = "TIER " + (tier + 1) + " - LEVEL " + (level + 1) + ": " + state;
    }

    public void UpdateGateTime(DateTime time)
    {
        mGateTime = time;
    }
    #endregion
}
