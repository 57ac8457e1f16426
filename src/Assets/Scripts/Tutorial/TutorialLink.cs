/*
 * Each link owns one action group created in the tutorial action manager. The Add methods, called
 * while the chain is built, queue actions into the group's single set or set flags for a game lock
 * and an image alert. The start cue calls Begin, which starts listening for the end cue and for
 * the level ending, then plays the group. Completion needs the link to be running, the group to
 * have reported its actions done, and the end cue to have fired; the last two may come in either
 * order. ForceEnd and Cancel stop both cues and tear the link down without telling the chain it
 * completed.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// One step of a TutorialChain: when its start cue fires it plays its actions (alerts, highlights,
/// interactables, rewards) as one group, and when its end cue fires it ends them and hands on to the next link.
/// </summary>
public class TutorialLink
{
    public class Reward
    {
        public RCRID Type;
        public int Amount;
    }

    public TutorialChain MyChain;
    public TutorialCue StartCue;
    public TutorialCue EndCue;
    public ActionGroup Group;
    /// <summary>
    /// Parsed copies of each reward's arguments, kept alongside the TutorialRewardAction queued for
    /// it.
    /// </summary>
    public List<Reward> Rewards = new List<Reward>();

    private ActionSet mActions;
    /// <summary>
    /// Set by AddGameLock; Begin locks the game and Finish unlocks it.
    /// </summary>
    private bool mGameLock = false;
    /// <summary>
    /// The split image-alert arguments. When set, Begin shows the tutorial image alert dialog with
    /// them and Finish removes it.
    /// </summary>
    private string[] mImageAlert;
    /// <summary>
    /// The three flags TryComplete checks. Begin resets all three, so a link can run again.
    /// </summary>
    private bool mRunning = false;
    private bool mActionsDone = false;
    private bool mEndCueHit = false;

    public TutorialLink(TutorialChain chain)
    {
        MyChain = chain;
        Group = Game.Instance.Tutorials.Actions.CreateGroup(chain.Name);
        mActions = Group.AddActionSetToBack(chain.Name);
        // The group calls HandleActionsDone when its actions finish.
        Group.SetCallback(HandleActionsDone);
    }

    #region Cues
    public void AddStartCue(string condition)
    {
        // A start condition with no signal is read as a timer cue.
        StartCue = new TutorialCueTimer(condition);
        StartCue.CueAction = Begin;
    }

    public void AddStartCue(SigType signal, string condition)
    {
        StartCue = CreateCue(signal, condition);
        StartCue.CueAction = Begin;
    }

    public void AddEndCue(string condition)
    {
        EndCue = new TutorialCueTimer(condition);
        EndCue.CueAction = HandleEndCue;
    }

    public void AddEndCue(SigType signal, string condition)
    {
        EndCue = CreateCue(signal, condition);
        EndCue.CueAction = HandleEndCue;
    }

    TutorialCue CreateCue(SigType signal, string condition)
    {
        switch (signal)
        {
            case SigType.StartLevel: return new TutorialCueLevelStart(condition);
            case SigType.LevelReady: return new TutorialCueLevelReady(condition);
            case SigType.JustInTimeTutorial: return new TutorialCueJustInTime(condition);
            case SigType.TouchDown: return new TutorialCueTouchDown(condition);
            case SigType.MapLoaded: return new TutorialCueMapLoaded(condition);
            case SigType.BoardSettled: return new TutorialCueBoardSettled(condition);
            // An unknown signal still gets a working cue: a timer on the same condition.
            default:
                Logger.Log("Tutorial cue for signal " + signal + " is not supported, using a timer.", Logger.Level.Warning, LogTag.Tutorials);
                return new TutorialCueTimer(condition);
        }
    }
    #endregion

    #region Actions
    public void AddAlert(string args)
    {
        mActions.AddAction(new TutorialAlertAction(args));
    }

    public void AddImageAlert(string args)
    {
        // Only the last call's arguments are kept.
        mImageAlert = args.Split(';');
    }

    public void AddHighlight(string args)
    {
        mActions.AddAction(new TutorialHighlightAction(args));
    }

    public void AddBonusTileHighlight(string args)
    {
        List<BoostType> types = new List<BoostType>();
        string[] names = args.Split(';');
        for (int i = 0; i < names.Length; i++)
        {
            types.Add(Utils.ParseEnum<BoostType>(names[i], true));
        }
        mActions.AddAction(new TutorialTileHighlightAction(types));
    }

    public void AddNormalTileHighlight(string args)
    {
        List<GameTileType> types = new List<GameTileType>();
        string[] names = args.Split(';');
        for (int i = 0; i < names.Length; i++)
        {
            types.Add(Utils.ParseEnum<GameTileType>(names[i], true));
        }
        mActions.AddAction(new TutorialNormalTileHighlightAction(types));
    }

    public void AddAreaHighlight(string args)
    {
        mActions.AddAction(new TutorialAreaHighlightAction(args));
    }

    public void AddBoosterHighlight(string args)
    {
        mActions.AddAction(new TutorialUIInteractableAction(args));
    }

    public void AddSolveHighlight(string args)
    {
        mActions.AddAction(new TutorialSolveHighlightAction(args));
    }

    public void AddInteractable(string args)
    {
        mActions.AddAction(new TutorialInteractableAction(args));
    }

    public void AddUIInteractable(string args)
    {
        mActions.AddAction(new TutorialUIInteractableAction(args));
    }

    public void AddReward(string args)
    {
        string[] parts = args.Split(';');
        Reward reward = new Reward();
        reward.Type = Utils.ParseEnum<RCRID>(parts[0], true);
        // "Name;5" gives an amount of 5; a missing or unparsable amount gives 0.
        reward.Amount = (parts.Length > 1) ? Utils.StringToInt(parts[1], 0) : 0;
        Rewards.Add(reward);
        mActions.AddAction(new TutorialRewardAction(this, args));
    }

    public void AddGameLock()
    {
        mGameLock = true;
    }
    #endregion

    #region Flow
    void Begin()
    {
        // Stops the start cue so it can't call Begin again while this link runs.
        StartCue.Terminate();
        mRunning = true;
        mActionsDone = false;
        mEndCueHit = false;

        MyChain.LinkStarted();
        if (mGameLock)
        {
            Game.Instance.Tutorials.GameLocked = true;
        }
        if (mImageAlert != null)
        {
            string[] alert = mImageAlert;
            Game.Instance.Tutorials.UISwitch(true);
            DialogManager.Instance.Show<TutorialImageAlertController>("TutorialImageAlert", CanvasTarget.Tutorial, (TutorialImageAlertController ctrl) =>
            {
                ctrl.SetUp(alert);
            });
        }

        if (EndCue != null)
        {
            EndCue.Initialize();
        }
        // Finish removes this listener again, so a level end only skips the tutorial while this
        // link runs.
        Signal.AddListener(SigType.EndGame, HandleGameEnd, true);
        Group.Play();
    }

    // The level ends under this step (quit from the pause dialog): the tutorial is skipped as its SKIP button does,
    // so its screens go and the tutorial state (active chain, paused level sequencer) does not outlive the level.
    void HandleGameEnd()
    {
        SequenceManager.Instance.DropLevelStart();
        Game.Instance.Tutorials.SkipCurrentTutorial();
    }

    void HandleEndCue()
    {
        if (EndCue != null)
        {
            EndCue.Terminate();
        }
        mEndCueHit = true;
        // Ending the actions lets the group reach its done callback. If it had already reported,
        // TryComplete below completes the link now.
        Group.EndActionsInGroup();
        TryComplete();
    }

    void HandleActionsDone()
    {
        mActionsDone = true;
        TryComplete();
    }

    void TryComplete()
    {
        // Goes on only when the link is running and both the group's done callback and the end cue
        // have arrived, in either order.
        if (!mRunning || !mActionsDone || !mEndCueHit)
        {
            return;
        }
        // Finish runs before the chain is told, so this link's lock and dialog are released before
        // the chain moves on.
        Finish();
        MyChain.LinkComplete();
    }

    void Finish()
    {
        mRunning = false;
        Signal.RemoveListener(SigType.EndGame, HandleGameEnd);
        if (mGameLock)
        {
            Game.Instance.Tutorials.GameLocked = false;
        }
        if (mImageAlert != null)
        {
            // UISwitch(false) waits until the dialog is removed, matching the UISwitch(true) made
            // before it was shown.
            DialogManager.Instance.Remove("TutorialImageAlert", () => { Game.Instance.Tutorials.UISwitch(false); });
        }
    }

    /// <summary>
    /// Ends this link now, without moving the chain on (the chain is being skipped).
    /// </summary>
    public void ForceEnd()
    {
        if (StartCue != null)
        {
            StartCue.Terminate();
        }
        if (EndCue != null)
        {
            EndCue.Terminate();
        }
        if (mRunning)
        {
            // not running any more first: actions that end at once call back into TryComplete
            Finish();
            Group.EndActionsInGroup();
        }
    }

    /// <summary>
    /// Stops listening for the cues and drops whatever is running.
    /// </summary>
    public void Cancel()
    {
        if (StartCue != null)
        {
            StartCue.Terminate();
        }
        if (EndCue != null)
        {
            EndCue.Terminate();
        }
        if (mRunning)
        {
            Finish();
            // Unlike ForceEnd, this interrupts the group instead of asking its actions to end.
            Group.Interrupt();
        }
    }
    #endregion
}
