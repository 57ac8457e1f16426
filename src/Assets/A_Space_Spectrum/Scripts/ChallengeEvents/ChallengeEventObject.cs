using System;
using ChallengeEvent;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The challenge event screen ("ChallengeEvent/ChallengeEventObject"): the event's title, the state of the
/// current level and the time until the next one opens. It is the ChallengeManager's view of the event.
/// </summary>
public class ChallengeEventObject : MonoBehaviour, IChallengeEventInterface
{
    public Text Title;
    public Text Status;
    public Text Timer;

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
        if (local != null)
        {
            mGateTime = local.GateTime;
            if (local.TiersData != null && local.CurrentTier < local.TiersData.Length && local.TiersData[local.CurrentTier].LevelStates != null
                && local.CurrentLevel < local.TiersData[local.CurrentTier].LevelStates.Length)
            {
                mState = local.TiersData[local.CurrentTier].LevelStates[local.CurrentLevel];
            }
            Status.text = "TIER " + (local.CurrentTier + 1) + " - LEVEL " + (local.CurrentLevel + 1) + ": " + mState;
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

    private void Update()
    {
        TimeSpan left = mGateTime - DateTime.Now;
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
        Setup();
    }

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
