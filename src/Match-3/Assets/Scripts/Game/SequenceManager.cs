using System;
using UnityEngine;

/// <summary>
/// Strings the stage actions together for the flows around a level (loading it, restarting it,
/// completing it, leaving it) and for loading a chapter map. The level flows run on their own
/// ActionManager, which tutorials pause and resume.
/// </summary>
public class SequenceManager
{
    private static SequenceManager _instance;

    private ActionManager mLevelActions;
    private ActionManager mMapActions;
    private ActionGroup mLevelStart;

    public static SequenceManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SequenceManager();
            }
            return _instance;
        }
    }

    public bool Initialize(GameObject parent)
    {
        mLevelActions = CreateManager("LevelSequence", parent);
        mMapActions = CreateManager("MapSequence", parent);
        // Game's level transitions run on this same manager, so pausing the level sequencer pauses
        // them too.
        Game.Instance.LevelTransitionActions = mLevelActions;
        return true;
    }

    ActionManager CreateManager(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        go.transform.position = Vector3.zero;
        go.transform.SetParent(parent.transform, false);
        ActionManager manager = go.AddComponent<ActionManager>();
        manager.Initialize();
        return manager;
    }

    #region Level
    public void StartLevelInitSequence(LevelData data, LevelSource source, string scene, Action loadAction, Action initAction)
    {
        ActionGroup group = mLevelActions.CreateGroup("LevelInitSequence");
        Add(group, new DownloadEnvironmentAction(scene));
        Add(group, new LevelLoadAction(scene, data.ID, loadAction, source));
        Add(group, new LevelInitAction(data, source, scene));
        Add(group, new TransitionClearAction());
        AddLevelStart(group, data, new ShowGameHudAction());
        group.SetCallback(LevelStarted(initAction));
        // The start sequence is remembered so DropLevelStart can remove it if the level ends while
        // the sequencer is paused.
        mLevelStart = group;
        group.Play();
    }

    public void RestartLevelInitSequence(LevelData data, LevelSource source, string scene, Action onComplete)
    {
        ActionGroup group = mLevelActions.CreateGroup("LevelRestartSequence");
        Add(group, new LevelInitAction(data, source, scene));
        Add(group, new TransitionClearAction());
        AddLevelStart(group, data, new RestartGameHudAction());
        group.SetCallback(LevelStarted(onComplete));
        mLevelStart = group;
        group.Play();
    }

    /// <summary>
    /// The level ends while its start sequence waits for the paused sequencer (a tutorial held it, then the level was quit):
    /// the rest of the start is dropped, so resuming the sequencer does not show the HUD of a level that is gone.
    /// </summary>
    public void DropLevelStart()
    {
        // Only a start still waiting on deck is removed. One that already ran is left alone, but
        // the reference is cleared either way.
        if (mLevelStart != null && mLevelStart.mSetOnDeck)
        {
            mLevelStart.mSetOnDeck = false;
            mLevelActions.RemoveGroup(mLevelStart);
        }
        mLevelStart = null;
    }

    /// <summary>The level is playing once its start sequence ends: Game.LevelInitComplete, then the caller's callback.</summary>
    Action LevelStarted(Action onComplete)
    {
        return () =>
        {
            // The game is marked initialised before the caller's callback runs.
            Game.Instance.LevelInitComplete();
            if (onComplete != null)
            {
                onComplete();
            }
        };
    }

    void AddLevelStart(ActionGroup group, LevelData data, BaseAction showHud)
    {
        Add(group, new ShowObjectivesAction());
        Add(group, new PregameAction());
        Add(group, new ShowLessonAction());
        Add(group, showHud);
        // The countdown runs only in speed levels, between the HUD and the start.
        if (data.Mode == LevelModeType.Speed)
        {
            Add(group, new CountdownAction());
        }
        Add(group, new StartGameAction());
    }

    public void StartLevelCompleteSequence()
    {
        ActionGroup group = mLevelActions.CreateGroup("LevelCompleteSequence");
        Add(group, new HideSolveAction());
        Add(group, new ProcessBoostsAction());
        // Speed levels score remaining time; every other mode scores remaining moves.
        if (Game.Instance.CurrentLevel.Data.Mode == LevelModeType.Speed)
        {
            Add(group, new ProcessRemainingTimeAction());
        }
        else
        {
            Add(group, new ProcessRemainingMovesAction(true));
        }
        Add(group, new StartCelebrationFireworksAction());
        Add(group, new ShowQuoteCardAction());
        Add(group, new ShowEndGameDialogsAction());
        group.Play();
    }

    /// <summary>
    /// After the level complete dialog: collect the quote card (while the map loads) and go back to the map
    /// (and on to the next level when advancing). The collect keeps the map HUD that the transition shows:
    /// removing it while the transition waits for it to show would stall the sequence, and ResumeMapAction
    /// shows it anyway. Advancing, the map resumes and slides on only once the quote reveal's camera push
    /// (MapManager.AnimateCameraPush, 2.5 s) has landed, as the reveal's own end waits for it: a slide under
    /// the push ends off the rail, and taps then miss the markers.
    /// </summary>
    public void ContinueLevelComplete(bool autoAdvance)
    {
        int area = Game.Instance.CurrentArea;
        // This matches the 2.5 s camera push. With autoAdvance, the offer or resume set waits 2.5
        // s; without it, there is no wait.
        float afterPush = autoAdvance ? 2.5f : 0f;
        ActionGroup group = mLevelActions.CreateGroup("LevelCompleteContinueSequence");
        Add(group, new CollectQuoteCardAction(false));
        Add(group, new TransitionOutToMapAction(autoAdvance));
        if (!autoAdvance)
        {
            // The rate-app prompt is shown only when the player is not moving on to the next
            // level.
            Add(group, new CheckRateAppAction());
        }
        // The chapter offer is shown once per chapter, in place of the plain resume and auto-play.
        if (StoreManager.Instance.IsChapterOfferUnlocked(area) && !Game.Instance.Progress.Chapters[area].SeenSpecialOffer)
        {
            Add(group, autoAdvance ? new SpecialOfferAfterAdvanceAction() : new ShowSpecialOfferAction(), afterPush);
        }
        else
        {
            Add(group, new ResumeMapAction(), afterPush);
            if (autoAdvance)
            {
                Add(group, new AutoPlayNextLevelAction());
            }
        }
        // The signal is sent only after the whole group has finished.
        group.SetCallback(delegate { Signal.Send(SigType.LevelEndSequenceComplete); });
        group.Play();
    }

    public void StartLevelToEpisodeSequence(bool fromLevelComplete)
    {
        ActionGroup group = mLevelActions.CreateGroup("LevelToEpisodeSequence");
        if (fromLevelComplete)
        {
            Add(group, new HideSolveAction());
        }
        Add(group, new TransitionToEpisodeAction());
        group.Play();
    }

    public void PauseLevelSequencer()
    {
        mLevelActions.PauseSequencer();
    }

    public void ResumeLevelSequencer()
    {
        mLevelActions.ResumeSequencer();
    }
    #endregion

    #region Map
    public void StartChapterLoadSequence(int area, string map, Action onSuccess)
    {
        ActionGroup group = mMapActions.CreateGroup("ChapterLoadSequence");
        Add(group, new ShowLoadingScreenAction());
        // Downloads run behind the loading screen, and the chapter loads only after both its map
        // and offer bundles are fetched.
        Add(group, new DownloadChapterAction(map));
        Add(group, new DownloadOfferAction(area));
        Add(group, new LoadChapterAction(map));
        Add(group, new RemoveLoadingScreenAction());
        group.SetCallback(onSuccess);
        group.Play();
    }
    #endregion

    void Add(ActionGroup group, BaseAction action, float delay = 0f)
    {
        // Each action gets its own set at the back of the group, named after its type, with the
        // delay on that set.
        ActionSet set = group.AddActionSetToBack(action.GetType().Name);
        set.Delay = delay;
        set.AddAction(action);
    }
}
