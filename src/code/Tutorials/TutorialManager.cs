/*
 * Loads tutorial chains from data, copies saved run counts onto them and activates them. StartUp
 * runs these steps in a fixed order and then wires the just-in-time listeners. Those listeners
 * queue a priority for each trigger type they see. On each board settle the highest-priority unrun
 * trigger is picked, its listener removed and a JustInTimeTutorial signal sent. Only one chain is
 * held as the active tutorial at a time, and while it runs the level sequencer and goals stay
 * paused. Actions register themselves by type so other code can find them, and IsHighlighted and
 * IsInteractable answer board checks from the current highlight and interactables.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class TutorialManager
{
    /// <summary>
    /// Action kinds named by each link action's Type string in tutorial data; LoadTutorialLink maps
    /// each one to a TutorialLink builder call.
    /// </summary>
    public enum TutorialActionType
    {
        Alert,
        Highlight,
        BoostTileHighlight,
        TileTypeHighlight,
        Interactable,
        UIHighlight,
        GameLock,
        ImageAlert,
        AreaHighlight,
        BoosterHighlight,
        Reward,
        SolveHighlight
    }

    public ActionManager Actions;
    /// <summary>
    /// Triggers queued since the last evaluation, keyed by type with a fixed priority: LowMoves 10,
    /// Bomb 30, Cross 40, Purge 50, CherryBoostDamage 54, IceDamage 55, UnlockSolve 60. A key is
    /// added at most once per evaluation.
    /// </summary>
    private Dictionary<JustInTime, int> mJustInTimePriority = new Dictionary<JustInTime, int>();
    private List<TutorialChain> mTutorials = new List<TutorialChain>();
    /// <summary>
    /// The one chain currently running; SetActiveTutorial refuses a different chain while this is
    /// set, and FinishActiveTutorial clears it.
    /// </summary>
    private TutorialChain mActiveTutorial;
    private bool mActive = false;
    public Dictionary<string, string> ToolTips;
    public bool Enabled;

    private TutorialsContainer mTutorialsContainer;

    public TutorialHighlightAction CurrentHighlight;
    public TutorialInteractableAction CurrentInteractables;

    /// <summary>
    /// Holds at most one action per type; a later RegisterAction for the same type replaces the
    /// earlier one.
    /// </summary>
    public Dictionary<TutorialActionType, BaseAction> CurrentActions = new Dictionary<TutorialActionType, BaseAction>();

    public TutorialManager(ActionManager actions)
    {
        Actions = actions;
    }

    /// <summary>
    /// Setting false while an action has hidden the game HUD shows the HUD again and clears that
    /// flag. The game is told of every set, including a repeat of the same value.
    /// </summary>
    public bool IsActive
    {
        get
        {
            return mActive;
        }
        set
        {
            mActive = value;
            if (GameHUDHidden && !mActive)
            {
                GameHUDHidden = false;
                DialogManager.Instance.Show("GameHUD", null);
            }
            Globals.Game.HandleTutorialTransition(mActive);
        }
    }

    /// <summary>
    /// Looked up lazily from the parent of the dialog manager's tutorial parent, and cached once
    /// found.
    /// </summary>
    public TutorialsContainer TutorialsContainer
    {
        get
        {
            if (mTutorialsContainer == null)
            {
                mTutorialsContainer = DialogManager.Instance.TutorialParent.parent.gameObject.GetComponent<TutorialsContainer>();
            }
            return mTutorialsContainer;
        }
    }

    public bool HighlightActive { get; set; }

    public bool InteractablesActive { get; set; }

    public bool GameLocked { get; set; }

    public bool GameHUDHidden { get; set; }

    public bool ShowSkip { get; set; }

    public Transform CanvasContainer
    {
        get
        {
            return TutorialsContainer.UICanvas.transform;
        }
    }

    public GameObject CameraContainer
    {
        get
        {
            return TutorialsContainer.Camera;
        }
    }

    public void Initialize()
    {
        Enabled = true;
    }

    /// <summary>
    /// Returns false when tutorials are disabled or any step throws; the exception is logged and
    /// not rethrown.
    /// </summary>
    public bool StartUp()
    {
        try
        {
            if (Enabled)
            {
                // Order matters. Progress is written onto chains matched by GUID, so the chains
                // must exist first. Just-in-time setup skips chains whose loaded RunCount is above
                // zero, so it must come after progress.
                LoadTutorials();
                LoadProgress();
                ActivateTutorials();
                SetupJustInTimes();
            }
            else
            {
                return false;
            }
        }
        catch (System.Exception e)
        {
            Logger.Log("Tutorial startup had an error: " + e.ToString(), 3, LogTag.Init);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Removes every just-in-time listener, whichever ones were actually added.
    /// </summary>
    public void Terminate()
    {
        RemoveAllJustInTimeListeners();
    }

    /// <summary>
    /// Adds a listener for each just-in-time chain that has never run. For example, unrun Bomb and
    /// LowMoves chains give count 2. The board-settled evaluator is added only when count is above
    /// zero. Several MatchGroup listeners can coexist, each checking its own award shapes.
    /// </summary>
    private void SetupJustInTimes()
    {
        int count = 0;
        for(int i = 0; i < mTutorials.Count; i++)
        {
            if(!mTutorials[i].IsJustInTime)
            {
                continue;
            }
            if(mTutorials[i].RunCount > 0)
            {
                //If this has run at least once, we should skip this step
                continue;
            }
            switch(mTutorials[i].JustInTimeType)
            {
                case JustInTime.Bomb:
                    Signal.AddListener<MatchGroup>(SigType.MatchGroup, ListenForBomb, true);
                    count++;
                    break;
                case JustInTime.Cross:
                    Signal.AddListener<MatchGroup>(SigType.MatchGroup, ListenForCross, true);
                    count++;
                    break;
                case JustInTime.Purge:
                    Signal.AddListener<MatchGroup>(SigType.MatchGroup, ListenForPurge, true);
                    count++;
                    break;
                case JustInTime.UnlockSolve:
                    Signal.AddListener(SigType.Match3ObjectivesMet, ListenForUnlock, true);
                    count++;
                    break;
                case JustInTime.LowMoves:
                    Signal.AddListener<Move>(SigType.Move, ListenForLowMoves, true);
                    count++;
                    break;
                case JustInTime.IceDamage:
                    Signal.AddListener(SigType.IceDamage, ListenForIceDamage, true);
                    count++;
                    break;
                case JustInTime.CherryBoostDamage:
                    Signal.AddListener(SigType.CherryBoosted, ListenForCherryDamage, true);
                    count++;
                    break;
                default:
                    // Unknown types are logged and not counted.
                    Logger.Log("Error! No setup for the " + mTutorials[i].JustInTimeType.ToString() + " Just-in-time tutorial!", 2, LogTag.Default);
                    break;
            }
        }
        if(count > 0)
        {
            Signal.AddListener(SigType.BoardSettled, DetermineJustInTimePriority, true);
        }
    }

    private void RemoveAllJustInTimeListeners()
    {
        Signal.RemoveListener<Move>(SigType.Move, ListenForLowMoves);
        Signal.RemoveListener(SigType.Match3ObjectivesMet, ListenForUnlock);
        Signal.RemoveListener<MatchGroup>(SigType.MatchGroup, ListenForPurge);
        Signal.RemoveListener<MatchGroup>(SigType.MatchGroup, ListenForCross);
        Signal.RemoveListener<MatchGroup>(SigType.MatchGroup, ListenForBomb);
        Signal.RemoveListener(SigType.IceDamage, ListenForIceDamage);
        Signal.RemoveListener(SigType.CherryBoosted, ListenForCherryDamage);
    }

    /// <summary>
    /// Picks the queued trigger with the largest priority whose chain has RunCount 0. For example,
    /// a move that makes both an L shape and a five in a row queues Bomb 30 and Purge 50. Purge
    /// wins unless its chain has already run, in which case Bomb wins.
    /// </summary>
    private void DetermineJustInTimePriority()
    {
        // In any other level state the queue is left untouched, to be judged at a later settle.
        if(Game.Instance.CurrentLevel.LevelState != "Playing")
        {
            return;
        }

        JustInTime priortiy = JustInTime.Bomb;
        int priortyNum = 0;

        // Zero is rejected because the selection below needs a value strictly above the starting
        // 0. This returns before the clear, so the queue is kept.
        if(mJustInTimePriority.ContainsValue(0))
        {
            Logger.Log("Error! Do not set justintime priority value to zero!", 3, LogTag.Default);
            return;
        }

        foreach(JustInTime key in mJustInTimePriority.Keys)
        {
            if(mJustInTimePriority[key] > priortyNum)
            {
                if(GetJustInTime(key).RunCount == 0)
                {
                    priortiy = key;
                    priortyNum = mJustInTimePriority[key];
                }
            }
        }

        // The queue is cleared before the boost checks below. Triggers that lose, or are held
        // back, are dropped and must be queued again by a later match.
        mJustInTimePriority.Clear();

        // priortyNum stays 0 when the queue was empty or every queued chain had already run.
        if(priortyNum > 0)
        {
            switch(priortiy)
            {
                case JustInTime.IceDamage:
                    Signal.RemoveListener(SigType.IceDamage, ListenForIceDamage);
                    break;
                case JustInTime.Bomb:
                    // A boost trigger fires only when a tile of that boost type is on the grid.
                    // Otherwise this returns with the listener still attached, so the trigger can
                    // be queued again.
                    if(Globals.Grid.GetIndicesOfBoostType(BoostType.Bomb).Count <= 0)
                    {
                        return;
                    }
                    Signal.RemoveListener<MatchGroup>(SigType.MatchGroup, ListenForBomb);
                    break;
                case JustInTime.Cross:
                    if(Globals.Grid.GetIndicesOfBoostType(BoostType.Cross).Count <= 0)
                    {
                        return;
                    }
                    Signal.RemoveListener<MatchGroup>(SigType.MatchGroup, ListenForCross);
                    break;
                case JustInTime.Purge:
                    if(Globals.Grid.GetIndicesOfBoostType(BoostType.ColorPurge).Count <= 0)
                    {
                        return;
                    }
                    Signal.RemoveListener<MatchGroup>(SigType.MatchGroup, ListenForPurge);
                    break;
                case JustInTime.UnlockSolve:
                    Signal.RemoveListener(SigType.Match3ObjectivesMet, ListenForUnlock);
                    break;
                case JustInTime.LowMoves:
                    Signal.RemoveListener<Move>(SigType.Move, ListenForLowMoves);
                    break;
                case JustInTime.CherryBoostDamage:
                    Signal.RemoveListener(SigType.CherryBoosted, ListenForCherryDamage);
                    break;
                default:
                    Logger.Log("Error! No destructor for " + priortiy.ToString() + " just-in-time tutorial!", 3, LogTag.Default);
                    break;
            }
            // The chosen type's listener is removed before this signal, so the same trigger cannot
            // queue again.
            Signal.Send<JustInTime>(SigType.JustInTimeTutorial, priortiy);
        }
    }

    public void ClearJustInTimesOnLevelComplete()
    {
        mJustInTimePriority.Clear();
    }

    /// <summary>
    /// Returns the first chain with that just-in-time type, or a newly constructed chain instead of
    /// null when none matches.
    /// </summary>
    public TutorialChain GetJustInTime(JustInTime type)
    {
        for(int i = 0; i < mTutorials.Count; i++)
        {
            if(mTutorials[i].JustInTimeType == type)
            {
                return mTutorials[i];   
            }
        }
        return new TutorialChain();
    }

    /// <summary>
    /// Queues Bomb when any award in the match group is an L shape.
    /// </summary>
    private void ListenForBomb(MatchGroup m)
    {
        for(int i = 0; i < m.Awards.Count; i++)
        {
            if(m.Awards[i].MatchType == MatchType.ShapeL)
            {
                if(!mJustInTimePriority.ContainsKey(JustInTime.Bomb))
                {
                    mJustInTimePriority.Add(JustInTime.Bomb, 30);
                }
            }
        }
    }

    /// <summary>
    /// Queues Cross when any award is a horizontal or vertical T shape.
    /// </summary>
    private void ListenForCross(MatchGroup m)
    {
        for(int i = 0; i < m.Awards.Count; i++)
        {
            if(m.Awards[i].MatchType == MatchType.HorzT || m.Awards[i].MatchType == MatchType.VertT)
            {
                if(!mJustInTimePriority.ContainsKey(JustInTime.Cross))
                {
                    mJustInTimePriority.Add(JustInTime.Cross, 40);
                }
            }
        }
    }

    /// <summary>
    /// Queues Purge when any award is a horizontal or vertical five.
    /// </summary>
    private void ListenForPurge(MatchGroup m)
    {
        for(int i = 0; i < m.Awards.Count; i++)
        {
            if(m.Awards[i].MatchType == MatchType.HFive || m.Awards[i].MatchType == MatchType.VFive)
            {
                if(!mJustInTimePriority.ContainsKey(JustInTime.Purge))
                {
                    mJustInTimePriority.Add(JustInTime.Purge, 50);
                }
            }
        }
    }

    private void ListenForUnlock()
    {
        if(!mJustInTimePriority.ContainsKey(JustInTime.UnlockSolve))
        {
            mJustInTimePriority.Add(JustInTime.UnlockSolve, 60);
        }
    }

    /// <summary>
    /// Checked after every move. Queues LowMoves once five or fewer moves remain, except on the
    /// first level in the overall order and in Speed mode.
    /// </summary>
    private void ListenForLowMoves(Move toSatisfy)
    {
        if(Game.Instance.CurrentLevel.Goals.MovesRemaining <= 5 && Game.Instance.GetUltimateLevelOrder(Game.Instance.CurrentLevel.Data.ID) > 1)
        {
            if(!mJustInTimePriority.ContainsKey(JustInTime.LowMoves) && Game.Instance.CurrentLevel.Data.Mode != LevelModeType.Speed)
            {
                mJustInTimePriority.Add(JustInTime.LowMoves, 10);
            }
        }
    }

    private void ListenForIceDamage()
    {
        if(!mJustInTimePriority.ContainsKey(JustInTime.IceDamage))
        {
            mJustInTimePriority.Add(JustInTime.IceDamage, 55);
        }
    }

    private void ListenForCherryDamage()
    {
        if(!mJustInTimePriority.ContainsKey(JustInTime.CherryBoostDamage))
        {
            mJustInTimePriority.Add(JustInTime.CherryBoostDamage, 54);
        }
    }

    /// <summary>
    /// Calling again with the same chain is allowed, and it repeats the pausing and the dialog.
    /// </summary>
    public void SetActiveTutorial(TutorialChain chain)
    {
        if(mActiveTutorial != null && mActiveTutorial != chain)
        {
            Logger.Log("Error! Another TutorialChain is already in progress!!", 3, LogTag.Default);
            return;
        }
        mActiveTutorial = chain;
        SequenceManager.Instance.PauseLevelSequencer();
        Game.Instance.CurrentLevel.Goals.Pause();
        DialogManager.Instance.Show("TutorialSkipDialog", CanvasTarget.Tutorial, null);
    }

    /// <summary>
    /// Reverses SetActiveTutorial: resumes the sequencer and goals, releases the chain, resumes the
    /// level and removes the skip dialog.
    /// </summary>
    public void FinishActiveTutorial()
    {
        SequenceManager.Instance.ResumeLevelSequencer();
        Game.Instance.CurrentLevel.Goals.UnPause();
        mActiveTutorial = null;
        Game.Instance.CurrentLevel.Resume(true, false);
        DialogManager.Instance.Remove("TutorialSkipDialog", null);
    }

    public void Toggle()
    {
        Enabled = !Enabled;
        if(Enabled)
        {
            Logger.Log("Tutorials are now Enabled.", 2, LogTag.Default);
        }
        else
        {
            Logger.Log("Tutorials are now Disabled.", 2, LogTag.Default);
        }
    }

    /// <summary>
    /// Reads RunCount for each loaded chain from the static save file's TutorialViews record, under
    /// the key Tutorial_ plus the GUID. SaveUsedTutorials writes the same key. If the file or
    /// record is absent, counts stay as they are.
    /// </summary>
    public void LoadProgress()
    {
        //We should only call this once during a game session
        //Tutorial repeat count must persist even if you do things like restart the game
        if(!SaveUtils.GetHasConvertedTutorialSave())
        {
            if(ConvertProgressToStatic())
            {
                //We've already loaded the progress so we can stop
                return;
            }
        }

        SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetStaticSaveLoadFile();

        if(file == null)
        {
            return;
        }

        SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("TutorialViews", false);
        if(record == null)
        {
            return;
        }

        for(int i = 0; i < mTutorials.Count; i++)
        {
            string guid = "Tutorial_" + mTutorials[i].GUID.ToString();
            SaveLoadManager.SaveLoadField field = record.GetSaveLoadField(guid, true);
            if(field.Integer > 0)
            {
                Logger.Log("", 0, LogTag.Default);
            }

            mTutorials[i].RunCount = field.Integer;
        }
    }

    /// <summary>
    /// Moves progress from the regular save file into the static one. The converted flag is set
    /// first, so later LoadProgress calls skip this even when it returns false and falls through to
    /// the static file. The GUIDs field holds a count, then that many pairs of chain GUID and run
    /// count. For example, count 2 followed by 7,1,9,3 sets chain 7 to 1 and chain 9 to 3.
    /// </summary>
    private bool ConvertProgressToStatic()
    {
        SaveUtils.SetHasConvertedTutorialSave();
        SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();

        if(file == null)
        {
            return false;
        } 

        SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("UsedTutorials", false);

        if(record == null)
        {
            return false;
        }

        SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("GUIDs", false);

        if(field == null)
        {
            return false;
        }

        BinaryReader reader = field.BeginStreamRead();

        int count = StringUtils.ReadIntFromBinary(reader);

        for(int i = 0; i < count; i++)
        {
            int guid = StringUtils.ReadIntFromBinary(reader);
            int guidCt = StringUtils.ReadIntFromBinary(reader);

            for(int j = 0; j < mTutorials.Count; j++)
            {
                if(mTutorials[j].GUID == guid)
                {
                    mTutorials[j].RunCount = guidCt;
                }
            }
        }

        // Just-in-time chains instead take their count from the per-type TutorialSeen booleans,
        // overwriting any GUID count: true becomes 1 and false becomes 0.
        SaveLoadManager.SaveLoadRecord tutSeenRecord = file.GetSaveLoadRecord("TutorialSeen", true);

        for(int i = 0; i < mTutorials.Count; i++)
        {
            if(!mTutorials[i].IsJustInTime)
            {
                continue;
            }
            JustInTime type = mTutorials[i].JustInTimeType;

            SaveLoadManager.SaveLoadField ff = tutSeenRecord.GetSaveLoadField(type.ToString(), true);

            mTutorials[i].RunCount = ff.Boolean ? 1 : 0;
        }

        // Writes the converted counts to the static file so that later sessions read them there.
        SaveUsedTutorials();

        return true;
    }

    /// <summary>
    /// Writes every chain's RunCount to the static file under Tutorial_ plus its GUID, then
    /// requests a save.
    /// </summary>
    public void SaveUsedTutorials(bool reset = false) 
    {
        SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetStaticSaveLoadFile();

        if(file == null)
        {
            return;
        }

        SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("TutorialViews", true);

        for(int i = 0; i < mTutorials.Count; i++)
        {
            string guid = "Tutorial_" + mTutorials[i].GUID.ToString();
            SaveLoadManager.SaveLoadField field = record.GetSaveLoadField(guid, true);

            field.Integer = mTutorials[i].RunCount;
        }
        SaveLoadManager.Instance.RequestSave();
    }

    /// <summary>
    /// Clears the manager's highlight, interactable and lock flags before the active chain jumps to
    /// its end.
    /// </summary>
    public void SkipCurrentTutorial()
    {
        HighlightActive = false;
        InteractablesActive = false;
        GameLocked = false;
        mActiveTutorial.SkipToEnd();
    }

    public void CameraSwitch(bool on)
    {
        TutorialsContainer.CameraSwitch(on);
    }

    /// <summary>
    /// Does nothing when no TutorialsContainer is found.
    /// </summary>
    public void UISwitch(bool on)
    {
        if(TutorialsContainer == null)
        {
            return;
        }
        TutorialsContainer.UISwitch(on);
    }

    /// <summary>
    /// Cancels and drops the existing chains before reloading, so the list holds no duplicates.
    /// Progress is then reapplied and the new chains activated.
    /// </summary>
    public void RefreshTutorials()
    {
        for(int i = 0; i < mTutorials.Count; i++)
        {
            mTutorials[i].Cancel();
        }
        mTutorials.Clear();
        LoadTutorials();
        LoadProgress();
        ActivateTutorials();
    }

    /// <summary>
    /// Sets every run count to zero, saves that and reactivates all chains.
    /// </summary>
    public void ResetTutorialProgress()
    {
        for(int i = 0; i < mTutorials.Count; i++)
        {
            mTutorials[i].RunCount = 0;
        }
        SaveUsedTutorials();
        ActivateTutorials();
    }

    public void RegisterAction(TutorialActionType t, BaseAction a)
    {
        if(CurrentActions.ContainsKey(t))
        {
            CurrentActions[t] = a;
        }
        else
        {
            CurrentActions.Add(t, a);
        }
    }

    public void UnregisterAction(TutorialActionType t)
    {
        if(CurrentActions.ContainsKey(t))
        {
            CurrentActions.Remove(t);
        }
    }

    /// <summary>
    /// Returns null when no action is registered for the type, or when the registered action is not
    /// a T.
    /// </summary>
    public T GetCurrentAction<T>(TutorialActionType t) where T : class
    {
        if(CurrentActions.ContainsKey(t))
        {
            T action = CurrentActions[t] as T;
            return action;
        }
        return null;
    }

    /// <summary>
    /// Finds a chain by GUID; returns null when none matches.
    /// </summary>
    public TutorialChain GetTutorial(int id)
    {
        for(int i = 0; i < mTutorials.Count; i++)
        {
            if(mTutorials[i].GUID == id)
            {
                return mTutorials[i];
            }
        }
        return null;
    }

    /// <summary>
    /// With no highlight in force, every index counts as highlighted; otherwise only indices the
    /// current highlight contains count.
    /// </summary>
    public bool IsHighlighted(int index)
    {
        if(!HighlightActive || CurrentHighlight == null)
        {
            return true;
        }
        if(CurrentHighlight.Contains(index))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// With no interactable restriction in force, every index is interactable; otherwise only
    /// indices the current interactables contain are.
    /// </summary>
    public bool IsInteractable(int index)
    {
        if(!InteractablesActive || CurrentInteractables == null)
        {
            return true;
        }
        if(CurrentInteractables.Contains(index))
        {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Builds a chain for each entry in the tutorials data and takes its tool-tip table. When the
    /// data is missing it returns false and adds nothing.
    /// </summary>
    private bool LoadTutorials()
    {
        TutorialsData data = DataManager.Instance.GetData<TutorialsData>(DataType.Tutorials, AccessLevel.StartAtServer);
        if(data == null)
        {
            return false;
        }
        for(int i = 0; i < data.Tutorials.Count; i++)
        {
            mTutorials.Add(LoadTutorialChain(data.Tutorials[i]));
        }
        ToolTips = data.ToolTips;
        return true;
    }

    private TutorialChain LoadTutorialChain(TutorialChainData chainData)
    {
        // Max is parsed with 1 as the fallback value.
        TutorialChain chain = new TutorialChain(chainData.ID, chainData.Name, Utils.StringToInt(chainData.Max, 1));
        for(int i = 0; i < chainData.Links.Count; i++)
        {
            chain.AddLink(LoadTutorialLink(chainData.Links[i], chain));
        }
        return chain;
    }

    /// <summary>
    /// Builds one link. Each cue is a timed cue when the signal name is Time; otherwise it uses a
    /// signal parsed from that name, with the condition attached. Each action string is then mapped
    /// to its builder.
    /// </summary>
    private TutorialLink LoadTutorialLink(TutorialLinkData linkData, TutorialChain chain)
    {
        TutorialLink tut = new TutorialLink(chain);
        if(linkData.StartSignal == "Time")
        {
            tut.AddStartCue(linkData.StartCondition);
        }
        else
        {
            SigType start = Utils.ParseEnum<SigType>(linkData.StartSignal, true);
            tut.AddStartCue(start, linkData.StartCondition);
        }

        if(linkData.EndSignal == "Time")
        {
            tut.AddEndCue(linkData.EndCondition);
        }
        else
        {
            SigType end = Utils.ParseEnum<SigType>(linkData.EndSignal, true);
            tut.AddEndCue(end, linkData.EndCondition);
        }

        for(int i = 0; i < linkData.Actions.Count; i++)
        {
            switch(Utils.ParseEnum<TutorialActionType>(linkData.Actions[i].Type, true))
            {
                case TutorialActionType.Alert:
                    tut.AddAlert(linkData.Actions[i].Args);
                    break;
                case TutorialActionType.Highlight:
                    tut.AddHighlight(linkData.Actions[i].Args);
                    break;
                case TutorialActionType.BoostTileHighlight:
                    tut.AddBonusTileHighlight(linkData.Actions[i].Args);
                    break;
                case TutorialActionType.TileTypeHighlight:
                    tut.AddNormalTileHighlight(linkData.Actions[i].Args);
                    break;
                case TutorialActionType.GameLock:
                    tut.AddGameLock();
                    break;
                case TutorialActionType.Interactable:
                    tut.AddInteractable(linkData.Actions[i].Args);
                    break;
                case TutorialActionType.ImageAlert:
                    tut.AddImageAlert(linkData.Actions[i].Args);
                    break;
                case TutorialActionType.UIHighlight:
                    // UIHighlight entries become UI interactables.
                    tut.AddUIInteractable(linkData.Actions[i].Args);
                    break;
                case TutorialActionType.AreaHighlight:
                    tut.AddAreaHighlight(linkData.Actions[i].Args);
                    break;
                case TutorialActionType.BoosterHighlight:
                    tut.AddBoosterHighlight(linkData.Actions[i].Args);
                    break;
                case TutorialActionType.Reward:
                    tut.AddReward(linkData.Actions[i].Args);
                    break;
                case TutorialActionType.SolveHighlight:
                    tut.AddSolveHighlight(linkData.Actions[i].Args);
                    break;
                default:
                    Logger.Log("Error! Tutorial Links not set up to cover this tutorial Action type!", 3, LogTag.Default);
                    break;
            }
        }
        return tut;
    }

    /// <summary>
    /// Activates every loaded chain; also used after reloading or resetting progress.
    /// </summary>
    public void ActivateTutorials()
    {
        for(int i = 0; i < mTutorials.Count; i++)
        {
            mTutorials[i].Activate();
        }
    }
}
