/*
 * Plays one level from wherever the game is, by building a sequence in this action's group and
 * ending when that sequence completes. StartOverride queues the steps known up front: unlock if
 * needed, switch chapter, move to and tap the marker, press play, then the gameplay loop.
 * Evaluation methods wrapped as Setups are called by the sequencer and append later steps from the
 * live level state, such as solving, buying tries or leaving for the map.
 */
using UnityEngine;
using Red;

public class PlayLevelLoopAction : Red.BaseAction {
    long _levelId;
    bool _purchaseBoosts;
    bool _usePreGameBoosts;
    /// <summary>
    /// Id of the sequence created in StartOverride; every evaluation method adds to it, so it must
    /// exist before any of them runs.
    /// </summary>
    int _seqId;

    public PlayLevelLoopAction(long id) {
        _levelId = id;
    }

	public override bool CanStart() {
        return true;
	}

	public override void StartOverride() {
        /*Create and fill SEQUENCER*/
        SmokeTestController.Instance.LogAction(SmokeActionType.Action, "Start Play Level Loop: " + _levelId);
        _seqId = Sequencer.CreateSeq("PlayLevel", Group);
        SetInventories();
        InitialSetup();

        /*On On Complete - End Play Level Loop*/
        Sequencer.Seq(_seqId).AddOnCompleteAction(EndPlayLevel);

        /*Start the Sequence*/
        Sequencer.Seq(_seqId).Play();
	}

	public override void InterruptOverride(ActionFailType type) {
        
    }

    void InitialSetup()
    {
        /*Add the initial Evaluation*/
        Sequencer.Seq(_seqId).AddSetup(new Setup(new SequencerSetup(PostGamePlayEvaluation)));

        /*Add the Initial Setup Actions*/
        bool locked = Game.Instance.Progress.GetMarkerForLevel(_levelId).Locked;
        // A locked level first gets SetLevelProgressAction, which chooses a theme for the player's
        // goal marker; both branches then go on to the location check.
        if(locked)
        {
            SmokeTestController.Instance.LogAction(SmokeActionType.Evaluation, "Target Level is not Unlocked.");
            Sequencer.Seq(_seqId).AddAction(new SetLevelProgressAction());
            EvaluateCorrectLocation();
        } 
        else
        {
            SmokeTestController.Instance.LogAction(SmokeActionType.Evaluation, "Target Level is Already Unlocked.");
            EvaluateCorrectLocation();
        }
    }

    void EvaluateCorrectLocation()
    {
        int chapterId = Game.Instance.Progress.GetChapterOfLevel(_levelId);
        int currentChapterId = Game.Instance.CurrentArea;

        // When the chapters differ, both the chapter load and the move are queued; when they are
        // equal, a move is queued only if the focused marker is another level.
        bool correctLocation = chapterId == currentChapterId;
        if (!correctLocation)
        {
            SmokeTestController.Instance.LogAction(SmokeActionType.Evaluation, "Map Location is Incorrect. Changing Map.");
            Sequencer.Seq(_seqId).AddAction(new LoadChapterMapAction(chapterId));
            Sequencer.Seq(_seqId).AddAction(new MoveToMarkerAction(_levelId));
        }
        else
        {
            BaseMapMarker currentMarker = Game.Instance.CurrentMapManager.CurrentFocus;
            if (currentMarker.Id != _levelId) {
                 Sequencer.Seq(_seqId).AddAction(new MoveToMarkerAction(_levelId));
            }
        }
       
        // The marker tap is queued on every path, after any load or move.
        Sequencer.Seq(_seqId).AddAction(new SelectFocusMarkerAction(_levelId));

        EvaluatePreGameBoosts();
    }

    void EvaluatePreGameBoosts()
    {
        /*Evaluate Pre-Game Boosts to Purchase*/
        _purchaseBoosts = false;
        // Both boost flags are set false just above, so only the play and gameplay steps get
        // queued here.
        if (_purchaseBoosts) Sequencer.Seq(_seqId).AddAction(new PreGameBoostAction());

        /*Evaluate Pre-Game Boosts to Use*/
        _usePreGameBoosts = false;
        if (_usePreGameBoosts) Sequencer.Seq(_seqId).AddAction(new UsePreGameBoostAction());

        /*LAUNCH THE LEVEL*/
        Sequencer.Seq(_seqId).AddAction(new PreGamePlayAction());
        Sequencer.Seq(_seqId).AddAction(new GamePlayLoopAction());
    }

    public void EndPlayLevel()
    {
         End();
    }

    public void PostGamePlayEvaluation()
    {
        bool unlockedSolver = false;
        // An Error log goes through SmokeTestController.LogAction, which soft-kills the SMOKE
        // group, and nothing more is queued.
        if (Game.Instance.CurrentLevel == null || Game.Instance.CurrentLevel.Data.ID != _levelId)
        {
            SmokeTestController.Instance.LogAction(SmokeActionType.Error, "Level " + _levelId + " was not played.");
            return;
        }

        /*If already solved - Level is complete*/
        bool solved = Game.Instance.CurrentLevel.Quote.Solved;
        if(solved)
        {
             PostSolveEvaluation();
       }
       /*Otherwise, Solve Quote*/
        else if(!unlockedSolver)
        {
             // An unsolved quote gets a solve loop, with a post-solve evaluation queued after it.
             Sequencer.Seq(_seqId).AddAction(new SolveQuoteLoopAction());
             Sequencer.Seq(_seqId).AddSetup(new Setup(new SequencerSetup(PostSolveEvaluation)));
        }
        /*Handle FAIL CONDITIONS*/
        else
        {
            GameLostChoice();
        }
    }

    void GameLostChoice()
    {
        bool useMoveBooster = false;
        bool tryAgain = false;

        if(useMoveBooster)
        {
            Sequencer.Seq(_seqId).AddAction(new BuyMoreMovesAction());
            Sequencer.Seq(_seqId).AddAction(new GamePlayLoopAction());
            Sequencer.Seq(_seqId).AddSetup(new Setup(new SequencerSetup(PostGamePlayEvaluation)));
        }else if (tryAgain)
        {
            Sequencer.Seq(_seqId).AddAction(new RestartLevelAction());
            EvaluatePreGameBoosts();
        }else
        {
            Sequencer.Seq(_seqId).AddAction(new ExitToMapAction());
        }
    }

    public void PostSolveEvaluation()
    {
        // A solve counts as failed only when the goals report the game ending with FailedSolve.
        // Then tries are bought, and the solve loop and this evaluation are queued again,
        // repeating until the solve no longer fails.
        bool failedSolve = Game.Instance.CurrentLevel.Goals.GameEnding && Game.Instance.CurrentLevel.Goals.FailCondition == FailType.FailedSolve;
        if(failedSolve)
        {
            bool useSolveBooster = false;
            if (useSolveBooster) { return; }
            else
            {
                Sequencer.Seq(_seqId).AddAction(new BuySolveTriesAction());
                Sequencer.Seq(_seqId).AddAction(new SolveQuoteLoopAction());
                Sequencer.Seq(_seqId).AddSetup(new Setup(new SequencerSetup(PostSolveEvaluation)));
            }
        }
        else
        {
            // Otherwise the level is treated as won: the action waits for the level-complete
            // dialog, and LevelCompleteEvaluation picks what follows.
            Sequencer.Seq(_seqId).AddAction(new LevelCompleteAction());
            Sequencer.Seq(_seqId).AddSetup(new Setup(new SequencerSetup(LevelCompleteEvaluation)));
        }
    }

    void LevelCompleteEvaluation()
    {
         bool playNext = false;
         bool tryAgain = false;
         // With playNext and tryAgain both false, the path taken is ExitToMapAction, which returns
         // to the map before the next level loop.
         if (playNext)
         {
             Sequencer.Seq(_seqId).AddAction(new PlayNextOnLevelComplete());
         }
         else if (tryAgain)
         {
             Sequencer.Seq(_seqId).AddAction(new RestartOnLevelCompleteAction());
             EvaluatePreGameBoosts();
         }
         else
         {
                 Sequencer.Seq(_seqId).AddAction(new ExitToMapAction());
         }
    }

    void SelectPreGameBoosts()
    {

    }

    void SetInventories()
    {

    }

}
