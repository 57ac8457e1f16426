/*
 * Runs game actions in ordered stages. An ActionGroup holds a list of ActionSets and plays them
 * one at a time. Each set starts all of its BaseActions together and ends once every action has
 * reported End. The group then moves to the next set, and after the last set it ends itself.
 * ActionManager, a MonoBehaviour, tracks the registered groups and started actions, ticks active
 * actions each frame and sends ActionsClear signals. The usual order is CreateGroup, add sets and
 * actions, set callbacks, then Play.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
/// <summary>
/// A sequence of sets that play one after another; mCurrentSet indexes the set that is playing or
/// due to play next.
/// </summary>
public class ActionGroup
{
    public string name;
    List<ActionSet> mActionSets = new List<ActionSet>();
    int mCurrentSet;
    Action EndCallback;
    bool Active = false;
    ActionManager mManager;
    /// <summary>
    /// True when a set finished while the manager was paused, so the next set waits for ResumePlay.
    /// </summary>
    public bool mSetOnDeck = false;
    /// <summary>
    /// Raised only while EndActionsInGroup kills sets, so each killed set's ActionSetEnded does not
    /// start the following set.
    /// </summary>
    bool mForceEnding = false;

    public ActionGroup(string n, ActionManager man)
	{
        name = n;
        mManager = man;
    }
    /// <summary>
    /// Inserts at index 0, so sets added here play in reverse order of adding: adding A then B
    /// plays B first. It refuses and returns null once the group is playing.
    /// </summary>
    public ActionSet AddActionSet(string tag = "")
    {
        if(Active)
        {
            Logger.Log("Cannot add an action set To front once the action group has started.");
            return null;
        }

        ActionSet a = new ActionSet(this);
        a.Tag = tag;

        if(mActionSets.Count == 0)
        {
            mActionSets.Add(a);
        }
        else
        {
            mActionSets.Insert(0, a);
        }
        return a;
    }
    /// <summary>
    /// Appends, so sets added this way play in the order they were added.
    /// </summary>
    public ActionSet AddActionSetToBack(string tag = "")
    {
        ActionSet a = new ActionSet(this);
        a.Tag = tag;

        mActionSets.Add(a);
        return a;
    }
    /// <summary>
    /// Must be called before Play; later calls are logged and ignored.
    /// </summary>
    public void SetCallback(Action end)
    {
        if (Active)
        {
            Logger.Log("Cannot add a callback once the action group has started.");
            return;
        }
        EndCallback = end;
    }

    /// <summary>
    /// Registers with the manager first, so the group counts as pending while its first set plays.
    /// mCurrentSet is not rewound, so replaying a finished group without Reset goes straight to
    /// End.
    /// </summary>
    public void Play()
    {
        mManager.AddGroup(this);
        Active = true;
        if (mActionSets.Count>mCurrentSet)
        {
            PlayActionSet(mActionSets[mCurrentSet]);
        }
        else
        {
            End();
        }
    }

    /// <summary>
    /// Rewinds to the first set and re-initializes every action so the group can be played again.
    /// </summary>
    public void Reset()
    {
        mCurrentSet = 0;
        for (int i = 0; i<mActionSets.Count; i++)
        {
            mActionSets[i].Reset();
        }
    }


    /// <summary>
    /// Forwards to every set; only actions already started and not complete are ended, and each end
    /// counts toward its set finishing.
    /// </summary>
    public void Interrupt()
    {
        for (int i = 0;i< mActionSets.Count; i++)
        {
            mActionSets[i].Interrupt();
        }
    }

    public void StartAction(BaseAction action)
    {
        
        mManager.StartAction(action);
    }
    public void EndAction(BaseAction action)
    {
        mManager.EndAction(action);
    }

    /// <summary>
    /// Unregisters before the callback runs, so an ActionsClear signal for the last group can go
    /// out before EndCallback fires.
    /// </summary>
    public void End()
    {
        mManager.RemoveGroup(this);
        if (EndCallback!=null)
        {
            EndCallback();
        }
        Active = false;
    }

    /// <summary>
    /// Kills the current set and all later ones, ending even actions that never started so their
    /// EndCallbacks fire. The last killed set still reaches End through ActionSetEnded.
    /// </summary>
    public void EndActionsInGroup()
    {
        if (mActionSets.Count <= mCurrentSet)
        {
            return;
        }

        mForceEnding = true;
            for (int i = mCurrentSet; i < mActionSets.Count; i++)
        {
            mActionSets[i].Kill();
        }
        mForceEnding = false;
    }

    public void RemoveActionSet(ActionSet set)
    {
        mActionSets.Remove(set);
    }
    /// <summary>
    /// Advances the index, then plays the next set, parks it while paused, or ends the group.
    /// Example with two sets: after set 0, mCurrentSet becomes 1 &lt; 2 and set 1 plays; after set
    /// 1, it becomes 2 and End runs.
    /// </summary>
    public void ActionSetEnded(ActionSet set)
    {
        mCurrentSet++;
        if (mActionSets.Count > mCurrentSet)
        {
            if (mForceEnding)
            {
                return;
            }
            if (mManager.Running)
            {
                PlayActionSet(mActionSets[mCurrentSet]);
            }
            else
            {
                mSetOnDeck = true;
            }
        }
        else
        {
            End();
        }
    }

    /// <summary>
    /// Called by ActionManager.ResumeSequencer to start a set that was parked during a pause.
    /// </summary>
    public void ResumePlay()
    {
        if (mSetOnDeck)
        {
            mSetOnDeck = false;
            PlayActionSet(mActionSets[mCurrentSet]);
        }
    }

    /// <summary>
    /// A Delay above 0.001 seconds is handed to Wait.For with set.Play as the callback; smaller
    /// delays play at once.
    /// </summary>
    void PlayActionSet(ActionSet set)
    {
        if (set.Delay > .001f)
        {
            Wait.For(set.Delay, set.Play);
        }
        else
        {
            set.Play();
        }
    }

    /// <summary>
    /// Both read the current set directly, so they are only valid while mCurrentSet is below the
    /// set count.
    /// </summary>
    public string FirstUnfinishedActionInSet()
    {
        return mActionSets[mCurrentSet].GetFirstUnfinishedActionName();
    }
    public int UnfinishedActionCountInSet()
    {
        return mActionSets[mCurrentSet].GetNumberOfUnfinishedActions();
    }
}
/// <summary>
/// Registry for playing groups and started actions, plus per-frame ticking.
/// </summary>
public class ActionManager : MonoBehaviour 
{
    /// <summary>
    /// Counter behind AssignNextID; the first ID returned is 1.
    /// </summary>
    int mActionsCount = 0;
    List<ActionGroup> mActiveGroups = new List<ActionGroup>();
    /// <summary>
    /// Actions started through a set and not yet ended; Update ticks only these.
    /// </summary>
    List<BaseAction> mBaseActions = new List<BaseAction>();
    
    public bool Running = true;

    public bool ActionsClear
    {
        get { return mActiveGroups.Count == 0;  }
    }
    public List<ActionGroup> ActiveGroups
    {
        get { return mActiveGroups; }
    }

    /// <summary>
    /// Replaces the lists instead of ending groups, so existing group callbacks never fire.
    /// </summary>
    public bool Initialize()
    {
        mActionsCount = 0;
        mActiveGroups = new List<ActionGroup>();
        mBaseActions = new List<BaseAction>();
        Running = true;
        return true;
    }

    /// <summary>
    /// Unlike ActionsClear, this also counts started actions that have not ended.
    /// </summary>
    public bool HasPendingActions()
    {
        return (mBaseActions.Count != 0 || mActiveGroups.Count != 0);
    }

	void Start () 
	{
	    	
	}

    /// <summary>
    /// Skips entries whose Active is false, that is, not started or already complete.
    /// </summary>
    void Update()
    {
        for (int i = 0; i < mBaseActions.Count; i++)
        {
            if (mBaseActions[i].Active)
            {
                mBaseActions[i].ActiveUpdate();
            }
        }
    }

    public int AssignNextID()
    {
        mActionsCount++;
        return mActionsCount;
    }

    public void EndTween(int tweenId)
    {
        Signal.Send<int>(SigType.EndAction, tweenId);
    }

    /// <summary>
    /// Iterates a copy because each group's End calls RemoveGroup, which shrinks mActiveGroups.
    /// Started actions stay in mBaseActions. ActionsClear can be sent twice: once by the last
    /// RemoveGroup and once here.
    /// </summary>
    public void Clear()
    {
        List<ActionGroup> groups = new List<ActionGroup>(mActiveGroups);
        for (int i = 0; i < groups.Count; i++)
        {
            groups[i].End();
        }
        mActiveGroups.Clear();
        Signal.Send(SigType.ActionsClear);
        
        
    }

    /// <summary>
    /// Logs an error if the group is absent, but still signals ActionsClear when no groups remain.
    /// </summary>
    public void RemoveGroup(ActionGroup g)
    {
		if (!mActiveGroups.Remove (g)) 
		{
            Logger.Log("Failed to Remove Group: " + g.name, Logger.LogLevelType.Error);
        }
        if (mActiveGroups.Count == 0)
        {
            Signal.Send(SigType.ActionsClear);
        }
    }

    public bool ContainsGroup(ActionGroup group)
    {
        return mActiveGroups.Contains(group);
    }
    
    public ActionGroup CreateGroup(string n)
    {
        ActionGroup g = new ActionGroup(n, this);
        return g;
    }

    /// <summary>
    /// No duplicate check; a group played twice is listed twice.
    /// </summary>
    public void AddGroup(ActionGroup g)
    {
        mActiveGroups.Add(g);
    }

    /// <summary>
    /// Returns the first group with a matching name, or null.
    /// </summary>
    public ActionGroup GetGroup(string name)
    {
        for (int i = 0; i <  mActiveGroups.Count; i++)
        {
            if (mActiveGroups[i].name == name)
            {
                return mActiveGroups[i];
            }
        }
        return null;
    }

    public void StartAction(BaseAction ta)
    {
        mBaseActions.Add(ta);
    }

    /// <summary>
    /// Started actions keep running and ticking; only the move to the next set is held back.
    /// </summary>
    public void PauseSequencer()
    {
        Running = false;
        
    }

    /// <summary>
    /// Iterates a copy because a resumed set with no actions ends at once, which can end its group
    /// and remove it from the list.
    /// </summary>
    public void ResumeSequencer()
    {
        Running = true;
        List<ActionGroup> groups = new List<ActionGroup>(mActiveGroups);
        for (int i = 0; i < groups.Count; i++)
        {
            groups[i].ResumePlay();
        }
    }

    public void RemoveAction(BaseAction action)
    {
        mBaseActions.Remove(action);
    }

    /// <summary>
    /// The Contains check ignores completions for actions already removed, so a late or repeated
    /// completion does not end an action twice.
    /// </summary>
    public void ActionOnComplete(BaseAction action)
    {
        //I'm putting this check in.  Because its looking like LeanTween is NOT
        //Resolving a tween when you call LeanTween.cancel! 9.3.16
        if (mBaseActions.Contains(action))
        {
            action.End();
        }
    }

    /// <summary>
    /// The action must be a TileAction or the cast throws. The attractor is removed before End so
    /// the set advances after cleanup.
    /// </summary>
    public void ActionOnCompleteAndRemoveAttractor(BaseAction action)
    {
        //I'm putting this check in.  Because its looking like LeanTween is NOT
        //Resolving a tween when you call LeanTween.cancel! 9.3.16
        if (mBaseActions.Contains(action))
        {
            TileAction ta = (TileAction)action;
            ta.RemoveAttractor();
            action.End();
        }
    }

    /// <summary>
    /// Takes object so it can be passed as a message parameter; it is cast to TileAction.
    /// </summary>
    public void ActionUpdateAttractor(object tileAction)
    {
        TileAction ta = (TileAction)tileAction;
        VFXEffectManager.Instance.ActivateAttractor(ta.GetAttractorId(), ta.Tile.gameObject.transform.position, 25.0f, 2.0f);
    }

    /// <summary>
    /// Reached from ActionSet.EndAction through the group whenever an action ends.
    /// </summary>
    public void EndAction(BaseAction ta)
    {
        if (mBaseActions.Contains(ta))
        {
            bool val = mBaseActions.Remove(ta);

            if (!val)
            { 
			Logger.Log("Action Removal of Action: " + ta.Tag + " Failed.", Logger.LogLevelType.Error);
            }
        }
    }

    /// <summary>
    /// Casts the object to BaseAction; Remove returns false without logging if the action is
    /// absent.
    /// </summary>
    public void EndAction(object obj)
    {
        mBaseActions.Remove((BaseAction)obj);
    }

    /// <summary>
    /// Kills the remaining sets of every group, firing action callbacks, then empties both lists
    /// whatever the groups left behind.
    /// </summary>
    public void ForceEndAllActions()
    {
        List<ActionGroup> groups = new List<ActionGroup>(mActiveGroups);
        for (int i = 0; i < groups.Count; i++)
        {
            groups[i].EndActionsInGroup();
        }
        mActiveGroups.Clear(); 
        mBaseActions.Clear();
        Signal.Send(SigType.ActionsClear);
    }

    public bool IsClear()
    {
        return (mActiveGroups.Count == 0  && mBaseActions.Count ==0);
    }

    public void PrintActions()
    {
        string val = "Current Action Groups: \n";
        for (int i = 0; i < mActiveGroups.Count; i++)
        {
            val += "   - " + mActiveGroups[i].name + "\n";
        }
        val += "\n Running Tile Actions \n";
        for (int i = 0; i<mBaseActions.Count; i++)
        {
            val += "   - Action: " + mBaseActions[i].Tag + "\n";
        }

        Logger.Log(val, Logger.LogLevelType.Info);
    }



	
}
/// <summary>
/// Actions that start together; the set ends when CompleteCount reaches Actions.Count.
/// </summary>
public class ActionSet
{
    public List<BaseAction> Actions = new List<BaseAction>();
    int CompleteCount = 0;
    Action EndCallback;
    ActionGroup mActionGroup;
    bool Active = false;
    /// <summary>
    /// Seconds the group waits before playing this set.
    /// </summary>
    public float Delay = 0;
    public string Tag;

    public ActionSet(ActionGroup group)
    {
        Active = false;
        CompleteCount = 0;
        mActionGroup = group;
    }

    public int ActionCount
    {
        get { return Actions.Count; }
    }

    /// <summary>
    /// Sets the MySet back-reference, which BaseAction.Start requires; null actions are logged and
    /// skipped.
    /// </summary>
    public void AddAction(BaseAction action)
    {
        if (Active)
        {
            Logger.Log("Cannot add an action once the action set has started.");
            return;
        }
        if (action == null)
        {
            Logger.Log("The Action you attempted to Add is Null");
            return;
        }

        action.MySet = this;
        Actions.Add(action);
        action.Complete = false;
    }

    public void AddCallback(Action end)
    {
        if (Active)
        {
            Logger.Log("Cannot add a callback once the action set has started.", Logger.LogLevelType.Verbose);
            return;
        }
        EndCallback = end;
    }

    /// <summary>
    /// Each action is registered with the manager before Start. When Start returns false or throws,
    /// Interrupt ends it only if it was marked started. An empty set ends at once, so its group
    /// advances immediately.
    /// </summary>
    public void Play()
    {
        Active = true;
        if (Actions.Count > 0)
        {
            for (int i = 0; i < Actions.Count; i++)
            {
                mActionGroup.StartAction(Actions[i]);
                bool val = false;
                try
                {
                    val = Actions[i].Start();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError("ACTION START EXCEPTION IN: " + mActionGroup.name + " - " + e.ToString() + "\n" + e.StackTrace);
                    val = false;
                }
                if (!val)
                {
                    Actions[i].Interrupt();
                }
            }
        }
        else
        {
            End();
        }
    }

    /// <summary>
    /// The set's callback runs before the group is told, so it finishes before the next set starts.
    /// </summary>
    public void End()
    {
        if (EndCallback != null)
        {
            EndCallback();
        }
        mActionGroup.ActionSetEnded(this);

        Active = false;

    }

    /// <summary>
    /// Ends every incomplete action, started or not; each End counts toward CompleteCount.
    /// </summary>
    public void Kill()
    {
        for (int i = 0; i < Actions.Count; i++)
        {
            if (!Actions[i].Complete)
            {
                Actions[i].End();
            }
        }
    }

    /// <summary>
    /// Unlike Kill, reaches only started actions through BaseAction.Interrupt.
    /// </summary>
    public void Interrupt()
    {
        for (int i = 0; i < Actions.Count; i++)
        {
            if (!Actions[i].Complete)
            {
                Actions[i].Interrupt();
            }
        }
    }

    public void RemoveAction(BaseAction action)
    {
        for (int i = 0; i < Actions.Count; i++)
        {
            if (Actions[i] == action)
            {
                Actions.RemoveAt(i);
                break;
            }
        }
    }
    public List<BaseAction> GetActions()
    {
        return Actions;
    }
    /// <summary>
    /// Called by BaseAction.End. With three actions, the third call raises CompleteCount to 3, and
    /// 3 &gt;= 3 ends the set.
    /// </summary>
    public void EndAction(BaseAction action)
    {
        CompleteCount++;
        mActionGroup.EndAction(action);
        if (CompleteCount >= Actions.Count)
        {
            End();
        }
    }

    /// <summary>
    /// Complete is cleared explicitly because an override of Initialize, such as ActorAction's, may
    /// leave it unchanged.
    /// </summary>
    public void Reset()
    {
        CompleteCount = 0;
        for (int i = 0; i < Actions.Count; i++)
        {
            Actions[i].Initialize();
            Actions[i].Complete = false;
        }
    }
    
    public void PrintActions()
    {
        string val = "Actions in Set\n";
        for (int i = 0; i < Actions.Count; i++)
        {
            val += Actions[i].Tag + "\n";
        }
        Logger.Log(val);
    }

    /// <summary>
    /// "Unfinished" means Active, that is, started and not complete; returns an empty string when
    /// none are.
    /// </summary>
    public string GetFirstUnfinishedActionName()
    {
        for (int i = 0; i < Actions.Count; i++)
        {
            if(Actions[i].Active)
            {
                return Actions[i].Tag;
            }
        }

        return string.Empty;
    }

    public int GetNumberOfUnfinishedActions()
    {
        int retVal = 0;
        for (int i = 0; i < Actions.Count; i++)
        {
            if (Actions[i].Active)
            {
                retVal++;
            }
        }

        return retVal;
    }

}
/// <summary>
/// Life cycle: Start marks the action started, End marks it complete, fires EndCallback and reports
/// to MySet.
/// </summary>
public abstract class BaseAction
{
    public Action StartCallback;
    public Action EndCallback;
    bool mStarted = false;
    bool mComplete = false;
    public ActionSet MySet;
    public string Tag;

    public bool Complete
    {
        get
        {
            return mComplete;
        }
        set
        {
            mComplete = value;
        }
    }

    /// <summary>
    /// True only between a successful Start and End.
    /// </summary>
    public bool Active
    {
        get
        {
            return mStarted && !mComplete;
        }
    }


    public virtual void Initialize()
    {
        mComplete = false;
        mStarted = false;
    }

    public virtual void ActiveUpdate()
    {

    }

    /// <summary>
    /// Fails without a set, on a second start, or when CanStart is false; StartCallback runs after
    /// the flags are set.
    /// </summary>
    public virtual bool Start()
    {
        if (MySet == null)
        {
            Logger.Log("Cannot Start an Action that does not belong to an Action Set.", Logger.LogLevelType.Error);
            return false;
        }

        if (mStarted)
        {
            Logger.Log("This Action has already started");
            return false;
        }

        if (!CanStart())
        {
            return false;
        }

        mComplete = false;
        mStarted = true;
        if (StartCallback != null)
        { StartCallback(); }
        return true;
    }

    /// <summary>
    /// mComplete makes repeat calls no-ops; mStarted is cleared last, after the set has been
    /// notified.
    /// </summary>
    public virtual void End()
    {
        if (mComplete)
        {
            return;
        }

        mComplete = true;
        if (EndCallback != null)
        {
            EndCallback();
        }
        MySet.EndAction(this);
        mStarted = false;
    }

    public virtual void Interrupt()
    {
        if (mStarted && !mComplete)
        {
            End();
        }
    }

    /// <summary>
    /// Discards Start's result.
    /// </summary>
    public virtual void InstantStart()
    {
        Start();
    }

    public virtual bool CanStart()
    {
        return true;
    }
}
/// <summary>
/// Tweens an obstacle tile to a grid index over 0.25 seconds and, on ending, places it in the grid
/// and traps the game tile.
/// </summary>
public class ActorAction : BaseAction
{
    ObstacleTile mEnemy;
    GameTile mGameTile;
    int mTarget;

    public ActorAction(ObstacleTile enemy, GameTile tile, int targetIndex)
    {
        mEnemy = enemy;
        mGameTile = tile;
        mTarget = targetIndex;
    }
    public override void Initialize()
    {
    }
    public override void ActiveUpdate()
    {
    }
    /// <summary>
    /// The tween's completion calls ActionOnComplete with this action, on the object given as
    /// oncompletetarget. True is returned whatever base.Start reported.
    /// </summary>
    public override bool Start()
    {
        base.Start();
        Vector3 pos = Game.Instance.CurrentLevel.Board.Grid.GetPositionOf(mTarget);

        iTween.MoveTo(mEnemy.gameObject, iTween.Hash("position", pos, "time", .25f, "easeType", "easeOutQuart", "oncompletetarget", Game.Instance.TileActions.gameObject, "onComplete", "ActionOnComplete", "oncompleteparams", this));

        return true;
    }

    public override void End()
    {
        // base.End runs first, so the set may advance before the tile is placed.
        base.End();
        Game.Instance.CurrentLevel.Board.Grid.PlaceTile(mEnemy, mTarget);        
        if (mGameTile != null)
        {
            mGameTile.Trapped = true;
        }
    }

    public override bool CanStart()
    {
        return true;
    }
}
/// <summary>
/// Passes End as the dialog callback, so the action finishes when the dialog manager invokes it.
/// </summary>
public class ShowLoadingScreenAction : BaseAction
{
    public override bool CanStart()
    {
        return true;
    }
    public override bool Start()
    {
        base.Start();
        DialogManager.Instance.Show("LoadScreenDialog", End);
        return true;
    }
}
public class DownloadChapterAction : BaseAction
{
    string mMapScene;
    public DownloadChapterAction(string mapScene)
    {
        mMapScene = mapScene;
    }
    public override bool CanStart()
    {
        return true;
    }
    /// <summary>
    /// Scenes that can't be streamed yet are preloaded from a bundle named scene plus ".unity".
    /// Otherwise the action ends at once.
    /// </summary>
    public override bool Start()
    {

        base.Start();
        
        if (!Application.CanStreamedLevelBeLoaded(mMapScene))
        {
            string mapBundle = mMapScene + ".unity";
            AssetBundleManager.Instance.PreloadAsset(mapBundle, End, EndAndError);
        }
        else
        {
            End();
        }
   
        return true;
    }

    /// <summary>
    /// Ends after logging, so the group continues even when the load fails.
    /// </summary>
    void EndAndError()
    {
        Logger.Log("Badness with loading a scene.", Logger.LogLevelType.Error, LogTag.AssetBundles);
        End();
    }

}
public class DownloadOfferAction : BaseAction
{
    int mChapter;

    public DownloadOfferAction(int chapter)
    {
        mChapter = chapter;
    }
    public override bool CanStart()
    {
        return true;
    }

    /// <summary>
    /// Downloads only an unlocked offer not already loaded; every other case ends at once, and
    /// errors also end it.
    /// </summary>
    public override bool Start()
    {
        base.Start();

        if (StoreManager.Instance.IsChapterOfferUnlocked(mChapter) && !AssetBundleManager.Instance.IsChapterOfferLoaded(mChapter))
        {
            AssetBundleManager.Instance.PreloadChapterOffer(mChapter, End, EndAndError);
        }
        else
        {
            End();
        }

        return true;
    }

    void EndAndError()
    {
        Logger.Log("Error! Could not download the chapter offer!", Logger.LogLevelType.Error, LogTag.AssetBundles);
        End();
    }
}
public class LoadChapterAction : BaseAction
{
    string mChapterName;
    
    public LoadChapterAction(string chapterName)
    {
        mChapterName = chapterName;
    }
    public override bool CanStart()
    {
        return true;
    }

    /// <summary>
    /// LoadDefault is the fallback path; both paths finish through FinishChapterLoad.
    /// </summary>
    public override bool Start()
    {
        base.Start();

        SceneManager.Instance.LoadScene(mChapterName, false, FinishChapterLoad, LoadDefault);

        return true;
    }

    public void LoadDefault()
    {
        SceneManager.Instance.LoadDefaultMap(false, FinishChapterLoad);
    }

    /// <summary>
    /// Swaps the transition dialog for the map HUD before ending, so the next set sees the HUD
    /// shown.
    /// </summary>
    public void FinishChapterLoad()
    {
        DialogManager.Instance.Remove("ScreenTransition");
        DialogManager.Instance.Show("MapHUD");
        End();
    }
}
public class RemoveLoadingScreenAction : BaseAction
{
    public override bool CanStart()
    {
        return true;
    }

    /// <summary>
    /// Ends only when the dialog manager reports the loading screen removed.
    /// </summary>
    public override bool Start()
    {
        base.Start();
        DialogManager.Instance.Remove("LoadScreenDialog", FinishRemovingLoadScreen);

        return true;
    }

    public void FinishRemovingLoadScreen()
    {
        End();
    }
}
