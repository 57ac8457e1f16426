/*
 * Runs one level session from setup to teardown and routes player input into the board. Initialize
 * sets the source and data, hooks the touch, release, swipe and boost signals, creates or
 * re-initializes the helper managers, builds the board and ends in the Locked state; Resume then
 * forces Playing. TouchDown, Release and Swipe check the current state string before acting on the
 * active tile. HandleMove and HandleBoardSettled do the per-move and after-settle work, and
 * EndLevel, LevelGiveUp and Terminate shut the session down. SelectableManager wiggles the tiles
 * that can be picked in the Selecting state, and LevelDificultyUtil caches one DifficultyData per
 * level ID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Managers are built only when their field is null and are re-initialized on each Initialize, so
/// one instance can be set up again for another level.
/// </summary>
public class Level
{
    /// <summary>
    /// Built in the constructor with seven named states; Pause, Resolve, Resume and ForcePlay use
    /// ForceSetState, while Lock and the LevelState setter use SetState.
    /// </summary>
    private StateMachine mStates;
    /// <summary>
    /// Set on a touch in Playing and cleared by Release, QuickReleaseActiveTile or a swipe;
    /// ActiveTileIndex reports -1 while it is null.
    /// </summary>
    private GameTile mActiveTile = null;
    private string mName;
    /// <summary>
    /// Zeroed by Initialize, and by UseGuess when it is asked to reset the meter.
    /// </summary>
    private int guessColorCount;
    /// <summary>
    /// True from MakeGuess until UseGuess; while it is set a second MakeGuess returns at once and
    /// GuessAllClear reports false.
    /// </summary>
    private bool guessActive;
    private int mCurrentItemCount;
    /// <summary>
    /// Zeroed by Initialize and raised by one on each LevelContinue.
    /// </summary>
    private int mContinueCount;
    /// <summary>
    /// Changed only by SolveContinue in this class.
    /// </summary>
    private int mSolveContinueCount = 0;
    /// <summary>
    /// These field-initialized helpers exist from construction and are re-initialized by Initialize
    /// for each level.
    /// </summary>
    private ObjectiveManager mObjectives = new ObjectiveManager();
    private LetterTileManager mLetterItemManager;
    private SelectableManager mSelectables;
    private Phrase mPhrase = new Phrase();
    private ScoreKeeper mScore = new ScoreKeeper();
    private Layout mLayout = new Layout();
    /// <summary>
    /// Replaced with an empty dictionary in both initialize methods, so the group methods expect
    /// one of them to have run first.
    /// </summary>
    private Dictionary<int, BaseTileGroup> mGroups;
    private VirusManager mVirusManager;
    private ConsumerManager mConsumerManager;
    private FireFlyManager mFireFlyManager;
    private DispenserManager mDispenserManager;
    private ControlledDropItemManager mDropItemManager;
    private GameObject mMoveResolveEffect;
    /// <summary>
    /// Both IDs start at -1 and are passed to StopCue in Terminate.
    /// </summary>
    private int mBackgroundAudioID = -1;
    private int mBackgroundAmbienceID = -1;
    private int mSecondsRemaining;
    /// <summary>
    /// Recorded on every TouchDown and read on the next Release, so a release goes to the solve
    /// button only when the matching press began on it.
    /// </summary>
    private bool mTouchingSolveButton = false;
    /// <summary>
    /// Set only by EndInitialization and never cleared here.
    /// </summary>
    private bool mInitComplete = false;

    private bool mRanAd = false;
    #region Public Available Vars
    public int MovesRemainingBeforeWinResolve;
    /// <summary>
    /// Raised when the guess HUD opens and lowered after a letter is picked.
    /// </summary>
    public bool GuessHudActive;
    /// <summary>
    /// Vertical space left over by BuildGameBoard, kept at zero or more.
    /// </summary>
    public float BoardGaps;
    #endregion

    #region Static Methods
    private static Action acs;
    #endregion

    #region Public Properties
    /// <summary>
    /// Only the state machine is built here; listeners, managers and the board wait for Initialize.
    /// </summary>
    public Level()
    {
        mActiveTile = null;
        SetStateData();
        GameUnready();
    }

    public StateMachine States { get { return mStates; } }

    public string LoadedSceneName { get; set; }

    public LevelData Data { get; set; }

    public NewSpawnerData Spawners { get; set; }
    
    public LevelSource Source { get; set; }
    
    public Vector3 GuessTarget { get; set; }

    public int ActiveTileIndex { get { return mActiveTile != null ? mActiveTile.Index : -1; } }

    public ObjectiveManager Goals { get { return mObjectives; } }

    public Layout Board { get { return mLayout; } }

    public Phrase Quote { get { return mPhrase; } }

    /// <summary>
    /// Writes go through SetState rather than ForceSetState, so this setter follows whatever rules
    /// the state machine applies to normal transitions.
    /// </summary>
    public string LevelState
    {
        get { return (mStates.CurrentState); }
        set { mStates.SetState(value); }
    }

    public int CurrentScore { get { return mScore.TotalScore; } }

    public ScoreKeeper LevelScore { get { return mScore; } }
    
    public string Name { get { return mName; } }

    /// <summary>
    /// When Data is null a new GamePlayData is made on each read, so the getter never returns null,
    /// but changes to that fallback are not kept.
    /// </summary>
    public GamePlayData GamePlay { get { return Data != null ? Data.GamePlay : new GamePlayData(); } }

    public bool GuessActive { get { return guessActive; } }

    public int ItemCount { get { return mCurrentItemCount; } set { mCurrentItemCount = value; } }

    public int ContinueCount { get { return mContinueCount; } }
    
    public int SolveContinueCount { get { return mSolveContinueCount; } }

    public ControlledDropItemManager DropItemManager { get { return mDropItemManager; } }

    public ConsumerManager FlowerManager { get { return mConsumerManager; } }

    public FireFlyManager FlyManager { get { return mFireFlyManager; } }

    public LetterTileManager LetterManager { get { return mLetterItemManager; } }

    public DispenserManager Dispensers { get { return mDispenserManager; } }

    public bool Solving { get; set; }

    public bool InitComplete { get { return mInitComplete; } }

    public bool BoosterPauseTimer { get; set; }

    public SceneController Environment { get; set; }

    public bool RanAd
    {
        get
        {
            return mRanAd;
        }
        set
        {
            mRanAd = value;
        }
    }
    #endregion

    #region State Machine
    /// <summary>
    /// Only Paused and Playing get callbacks, and entering Paused at once asks for Stopped through
    /// EnterPaused.
    /// </summary>
    private void SetStateData()
    {
        mStates = new StateMachine("Level");
        mStates.CreateState("Paused");
        mStates.CreateState("Playing");
        mStates.CreateState("Locked");
        mStates.CreateState("Selecting");
        mStates.CreateState("Stopped");
        mStates.CreateState("Loading");
        mStates.CreateState("MoveResolve");
        mStates.GetState("Paused").OnEnter = EnterPaused;
        mStates.GetState("Playing").OnEnter = EnterPlaying;
        mStates.GetState("Playing").OnExit = ExitPlaying;
    }
    #endregion

    #region Initialize/Terminate

    /// <summary>
    /// The order matters: Source comes first, the phrase is initialized before the letter manager
    /// reads Quote.Data, and Board.Initialize and the new group dictionary come before
    /// BuildGameBoard. The level ends Locked with the game state set to Level, so input does
    /// nothing until Resume or ForcePlay moves it to Playing.
    /// </summary>
    public void Initialize(LevelData level, LevelSource source)
    {
        //Friendlier alternative to a reset
        mRanAd = false;
        Logger.Log("Initializing Level " + level.Name, 1, LogTag.Default);
        // set source first, some of the following code depends on it
        Source = source;
        // set level data
        Data = level;
        // Spawn data is taken from the level data just assigned.
        Spawners = Data.GetSpawnData();
        mName = level.Name;

        guessActive = false;
        Solving = false;
        // These four listeners are the ones Terminate removes.
        Signal.AddListener<Vector2>(SigType.TouchDown, TouchDown);
        Signal.AddListener<Vector2>(SigType.Release, Release);
        Signal.AddListener<Vector2, Vector2>(SigType.Swipe, Swipe);
        Signal.AddListener<Boost>(SigType.Boost, HandleBoost);

        // The phrase must be set up here because LetterTileManager.Initialize below takes
        // Quote.Data.
        mPhrase.Initialize(level.ID);
        
        if(mDropItemManager == null)
        {
            mDropItemManager = new ControlledDropItemManager();
        }
        mDropItemManager.Initialize(level);

        if(mLetterItemManager == null)
        {
            mLetterItemManager = new LetterTileManager();
        }
        mLetterItemManager.Initialize(level, Quote.Data);

        if(mFireFlyManager == null)
        {
            mFireFlyManager = new FireFlyManager();
        }
        mFireFlyManager.Initialize(level);

        // Only created here; it is fed later by ConsumeTile and RegisterConsumer and shut down in
        // EndLevel.
        if(mConsumerManager == null)
        {
            mConsumerManager = new ConsumerManager();
        }

        CascadeUtil.ResetCascade();

        // Terminate clears this same pool.
        ResourceManager.Instance.PoolResource("GameTile", 81);

        Board.Initialize();
        mGroups = new Dictionary<int, BaseTileGroup>();

        BuildGameBoard(level, false);
        
        // The phrase starts only after the board is built, and BuildGameBoard has already measured
        // the phrase height.
        mPhrase.StartPhrase();

        if(mDispenserManager == null)
        {
            mDispenserManager = new DispenserManager();
        }
        mDispenserManager.Initialize(level);

        mObjectives.Initialize(level);
        mScore.Initialize();

        guessColorCount = 0;
        mContinueCount = 0;

        // Created but not activated; Update only calls it while the state is Selecting.
        if (mSelectables == null)
        {
            mSelectables = new SelectableManager();
        }

        if (mVirusManager == null)
        {
            mVirusManager = new VirusManager();
        }

        TelemetryManager.StartLevelSession();

        if (source == LevelSource.Episode)
        {
            NotificationManager.Instance.SubscribeToTopic(SubscriptionTopic.EventPlayer);
        }

        // Doom is set only for episode levels; LevelGiveUp removes it.
        LifeManager.Instance.SetDoom(Source == LevelSource.Episode ? true : false);
        // Starting Locked means TouchDown's switch and Swipe's Playing check ignore input until
        // the level is resumed.
        Lock();

        BoosterPauseTimer = false;

        // setup gameobjects parent for anything that will be removed later
        if(Game.Instance.ParentRemoveableObjects == null)
        {
            Game.Instance.CreateParentRemoveableObjects();
        };

        Debug.LogWarning("[Level]: Setting game state");
        Game.Instance.SetState(GameState.Level);
    }

    /// <summary>
    /// A reduced setup for editing: it loads the editor scene, falling back to the default
    /// environment on failure, builds the board in editor mode and hooks only TouchDown and
    /// Release. Swipe, boost, the letter, drop and firefly managers and the Lock step are all left
    /// out.
    /// </summary>
    public void InitializeForEditor(LevelData level)
    {
        Logger.Log("Initializing Level For Editor" + level.Name, 1, LogTag.Default);

        Data = level;

        mGroups = new Dictionary<int, BaseTileGroup>();
        // If the load fails, HandleLoadSceneFailure overwrites the scene name set on the next
        // line.
        SceneManager.Instance.LoadScene("EditorEnvironment", true, null, HandleLoadSceneFailure);
        LoadedSceneName = "EditorEnvironment";
        mPhrase.Initialize(level.ID);
        
        ResourceManager.Instance.PoolResource("GameTile", 81);

        Board.Initialize();
        BuildGameBoard(level, true);

        if (mDispenserManager == null)
        {
            mDispenserManager = new DispenserManager();
        }
        mDispenserManager.Initialize(level);

        Signal.AddListener<Vector2>(SigType.TouchDown, TouchDown);
        Signal.AddListener<Vector2>(SigType.Release, Release);
    }

    public void EndInitialization()
    {
        mInitComplete = true;
    }

    /// <summary>
    /// Loads the default environment and records its name so that Terminate unloads that scene.
    /// </summary>
    private void HandleLoadSceneFailure()
    {
        //Failed to load the level scene, so load an empty level scene. 
        SceneManager.Instance.LoadDefaultEnvironment(true, null);
        LoadedSceneName = Globals.DefaultEnvironment;
    }

    /// <summary>
    /// An empty Grid list means a fresh grid of Width by Height; otherwise the stored grid is
    /// rebuilt. The gap is the screen height left after the phrase, board and scaled UI. For
    /// example, an orthographic size of 8 gives a screen of 16; a phrase of 2, a board of 9 and a
    /// UI total of 3 leave a gap of 2. A negative result is logged and set to 0.
    /// </summary>
    public void BuildGameBoard(LevelData level, bool editor)
    {
        if (0 == level.Grid.Count)
        {
            Logger.Log("Initializing New Level", 0, LogTag.Default);
            Board.BuildNewGrid(level.ID, level.Width, level.Height);
        }
        else
        {
            Board.BuildGrid(level, editor);
        }

        float phraseHeight = mPhrase.CalculateQuoteHeight();
        float layoutHeight = Board.GetBoardHeight();
        float uiHeight = Game.Instance.Tuning.Board.Footer * DialogManager.Instance.UIScale
            + Game.Instance.Tuning.Board.Header * DialogManager.Instance.UIScale
            + Game.Instance.Tuning.Board.SolveButtonHeight * DialogManager.Instance.UIScale;
        // Unity's orthographic size is half the view height, hence the doubling.
        float screenHeight = CameraManager.Instance.OrthographicViewSize * 2.0f;
        float boardGaps = screenHeight - (phraseHeight + layoutHeight + uiHeight);
        BoardGaps = boardGaps;
        if (BoardGaps < 0.0f)
        {
            Logger.Log("Error! Not enough space to make gaps between game elements!", 3, LogTag.Default);
            BoardGaps = 0.0f;
        }

        Board.CenterCamera();
        // With an Environment set, it is recentred and the scene lookup below is skipped.
        if (Environment != null)
        {
            Environment.ReCenterNonMapScene();
            return;
        }

        // Episode levels use the episode's current scene, events use the challenge board, and any
        // other source uses the chapter of the level's map marker.
        String sceneName = string.Empty;
        if(this.Source == LevelSource.Episode)
        {
            sceneName = EpisodeManager.Instance.CurrentEnvironmentScene;
        }
        else if(this.Source == LevelSource.Event)
        {
            sceneName = ChallengeManager.Board;
        }
        else
        {
            sceneName = GameUtils.GetBackgroundSceneNameForChapter(Game.Instance.Progress.GetAreaOfMarkerId(level.ID));
        }

        // No recentering happens when no controller is found for the name.
        SceneController scene = SceneManager.Instance.GetSceneController(sceneName);
        if (scene != null)
        {
            scene.ReCenterNonMapScene();
        }
    }

    /// <summary>
    /// killHUD removes the main HUDs where false only hides them; the objectives HUD is always
    /// removed. Tile actions are forced to end before the board is terminated, the same four
    /// listeners added by Initialize are removed, and the inventory is saved before the tile pool
    /// and removable objects are cleared.
    /// </summary>
    public void Terminate(bool killHUD, bool unloadBackground)
    {
        Logger.Log("Terminating Level : State = " + LevelState, 2, LogTag.Default);

        if (killHUD)
        {
            DialogManager.Instance.Remove("GameHUD");
            DialogManager.Instance.Remove("GameInfoHUD");
        }
        else
        {
            DialogManager.Instance.Hide("GameHUD");
            DialogManager.Instance.Hide("GameInfoHUD");
        }
        DialogManager.Instance.Remove("ObjectivesHUD");

        // A failure is sent to telemetry only when the level was not won, before the session is
        // closed.
        if (!Goals.LevelWon)
        {
            TelemetryManager.ProcessLevelFail(Goals.FailCondition);
        }
        TelemetryManager.EndLevelSession();

        Game.Instance.TileActions.ForceEndAllActions();
        mObjectives.Terminate();
        mScore.Terminate();
        Board.Terminate();
        mPhrase.Terminate();

        Signal.RemoveListener<Vector2>(SigType.TouchDown, TouchDown);
        Signal.RemoveListener<Vector2>(SigType.Release, Release);
        Signal.RemoveListener<Vector2, Vector2>(SigType.Swipe, Swipe);
        Signal.RemoveListener<Boost>(SigType.Boost, HandleBoost);
        DialogManager.Instance.Remove("DebugActionsDisplay");

        if(unloadBackground)
        {
            SceneManager.Instance.UnloadScene(this.LoadedSceneName);
        }

        Inventory.Instance.Save();

        AudioManager.Instance.StopCue(mBackgroundAudioID);
        AudioManager.Instance.StopCue(mBackgroundAmbienceID);
        Game.Instance.Tutorials.ClearJustInTimesOnLevelComplete();

        ResourceManager.Instance.ClearPooledResource("GameTile");

        // clear all parented removable gameobjects
        Game.Instance.RemoveAllGameobjects();
    }
    #endregion

    #region OnUpdate
    /// <summary>
    /// Selectables update only in Selecting, while objectives update on every call.
    /// </summary>
    public void Update()
    {
        if (LevelState == "Selecting")
        {
            mSelectables.Update();
        }

        mObjectives.Update();
    }
    #endregion

    #region Game State
    /// <summary>
    /// Because EnterPaused runs on entry, pausing goes on to ask for the Stopped state.
    /// </summary>
    public void Pause()
    {
        mStates.ForceSetState("Paused");
    }

    public void Lock()
    {
        mStates.SetState("Locked");
    }

    public void Resolve()
    {
        mStates.ForceSetState("MoveResolve");
    }

    /// <summary>
    /// The state is forced to Playing at once, while the HUD appears after 0.25 s when delayHUD is
    /// set, or 0 s otherwise. It is skipped if the goals report the game ending by then.
    /// </summary>
    public void Resume(bool ShowHud = true, bool delayHUD = false)
    {
        if(ShowHud) {
            // delay may be necessary when switching levels in a level chain.
            Action tmp = delegate() {
                // don't bother bringing back hud if the game is ending
                if(Goals.GameEnding) { return; }

                DialogManager.Instance.Show("GameHUD", (Action)null);
                DialogManager.Instance.Show("GameInfoHUD", (Action)null);
            };
            Wait.For(delayHUD ? 0.25f : 0.0f, tmp, true);
        }

        mStates.ForceSetState("Playing");
        BoosterPauseTimer = false;
        Logger.Log("Game Playing...", 0, LogTag.Default);
    }

    /// <summary>
    /// Unlike Resume, this shows no HUD and leaves BoosterPauseTimer as it is.
    /// </summary>
    public void ForcePlay()
    {
        Logger.Log("Game Playing...", 0, LogTag.Default);
        mStates.ForceSetState("Playing");
    }

    public bool BoardAllClear()
    {
        return Game.Instance.BoardSettled;
    }

    public bool ActionsAllClear()
    {
        return Game.Instance.TileActions.ActionsClear;
    }

    /// <summary>
    /// A guess counts as clear only when no guess is open and the guess HUD is not showing.
    /// </summary>
    public bool GuessAllClear()
    {
        return (!guessActive && !DialogManager.Instance.IsActiveUI("GuessHUD"));
    }

    /// <summary>
    /// EndGame is sent before the state is forced to Stopped. Removing GuessHUD here also makes any
    /// pending guess pick return early, since that pick checks that the HUD is still active.
    /// </summary>
    public void EndLevel(bool killHUD)
    {
        if (killHUD)
        {
            DialogManager.Instance.Remove("GameHUD");
            DialogManager.Instance.Remove("GuessHUD");
            DialogManager.Instance.Remove("SolveHUD");
        }

        Logger.Log("Game Stopped!", 0, LogTag.Default);
        Signal.Send(SigType.EndGame);
        mStates.ForceSetState("Stopped");
        if (mConsumerManager != null)
        {
            mConsumerManager.Terminate();
        }
        if(mLetterItemManager != null)
        {
            mLetterItemManager.Terminate();
        }
    }

    public void ClearLetters()
    {
        if (mLetterItemManager != null)
        {
            mLetterItemManager.ClearAllLetterTiles();
            mLetterItemManager.Deactivate();
        }
    }
    #endregion

    #region State Setting
    public void GameUnready()
    {
    }
    #endregion

    #region Callbacks

    /// <summary>
    /// Changes state through the LevelState setter, so entering Paused leads on to Stopped.
    /// </summary>
    public void EnterPaused()
    {
        Logger.Log("Game Unready", 0, LogTag.Default);
        LevelState = "Stopped";
    }

    public void EnterPlaying()
    {
        Logger.Log("Game Entered Playing.", 0, LogTag.Default);
    }

    public void ExitPlaying()
    {
    }
    #endregion

    #region Events

    /// <summary>
    /// Invalid moves are dropped before anything counts them. Valid ones go through objectives, the
    /// moves-remaining binding, drop items, colour letters and then the score log, in that order.
    /// </summary>
    public void HandleMove(Move m)
    {
        if (!m.ValidMove)
            return;

        mObjectives.ProcessMove(true);
        UIBindings.Instance.Refresh("MovesRemaining");

        mDropItemManager.HandleMove();

        UpdateColorLetters();

        mScore.LogMove(m);
    }

    public void AngerTheVirus()
    {
        if (mVirusManager == null)
            return;

        mVirusManager.GetAngry();
    }

    public int FindThornsIndexFromList(List<int> indices)
    {
        if (mVirusManager == null)
            return -1;

        return mVirusManager.FindThornsIndexFromList(indices);
    }

    public void FlyManagerEvaluate()
    {
        if (FlyManager == null)
            return;

        FlyManager.Evaluate();
    }

    /// <summary>
    /// While consumers are still processing, this returns with no virus spread, no chain reset and
    /// no BoardClear signal for this call. Otherwise the virus spreads, a board with no possible
    /// moves gets no-match handling, and letters and layout settle. BoardClear is sent at once,
    /// while the match-run counters reset 0.35 s later.
    /// </summary>
    public void HandleBoardSettled()
    {
        if(FlowerManager.Processing || FlowerManager.ConsumerProcessing)
        {
            return;
        }

        if (mVirusManager != null)
        {
           mVirusManager.Spread();
        }

        mLayout.ActiveChains = 0;
        if (Game.Instance.MovesManager.PossibleMovesCount == 0 && !FlowerManager.Processing && !FlowerManager.ConsumerProcessing)
        {
            Game.Instance.CurrentLevel.Board.HandleNoMatchPossibilities();
        }
        RefreshColorLetters();
        mLayout.HandleSettle();

        Action tmp =  (() =>
            {
                Board.MatchRunCount = 0;
                Board.LastMatchRunCountUsed = 0;
            });
        Wait.For(0.35f, tmp, true);

        Signal.Send(SigType.BoardClear);
    }

    /// <summary>
    /// Uses the virus manager without a null check, so it expects Initialize to have run.
    /// </summary>
    public void VirusDamaged()
    {
        mVirusManager.CalmDown();
    }

    /// <summary>
    /// Rage spread happens only while the virus is enraged.
    /// </summary>
    public void VirusRage()
    {
        if(mVirusManager.Enraged)
        {
            mVirusManager.RageSpread();
        }
    }
    #endregion

    #region Board Events

    public void HandleBoost(Boost b)
    {
        for (int i = 0; i < b.Indices.Count; i++)
        {
            GameTile gt = mLayout.Grid.GetGameTileAt(b.Indices[i]);
            if (gt == null ) continue;
        }
    }
    #endregion

    #region Input
    /// <summary>
    /// The screen point is turned into a world point with the Game camera. A press on the solve
    /// button goes only to the goals. Otherwise TileSelect is sent with the grid index in every
    /// state, even when no tile lies there, and only then does the state decide what the touch
    /// does.
    /// </summary>
    public void TouchDown(Vector2 pos)
    {
        Vector3 vec3Pos = CameraManager.Instance.ScreenToWorldPos(pos, "Game");
        mTouchingSolveButton = TouchSolveButtonCheck(vec3Pos);
        if (mTouchingSolveButton)
        {
            Goals.HandleSolvePress();
        }
        else
        {
            int index = mLayout.Grid.GetIndexAt((Vector2)vec3Pos);
            Logger.Log("Clicked on Index: " + index + " at position: " + pos, 0, LogTag.Default);

            Signal.Send(SigType.TileSelect, index);


            GameTile gt = mLayout.Grid.GetGameTileAt((Vector2)vec3Pos);
            if (gt == null ) return;


            switch (LevelState)
            {
                case "Playing":

                    // In Playing, the touch is dropped when tutorials block this index, a power-up
                    // takes it, or the tile is locked or trapped. Otherwise any hint is cancelled
                    // and the tile becomes active, with the previous active tile passed along to
                    // the board.
                    if(!Game.Instance.Tutorials.IsInteractable(index))
                    {
                        break;
                    }

                    if(Game.Instance.PowerUps.TouchIntercept(gt))
                    {
                        break;
                    }

                    if (gt.Locked || gt.Trapped) break;

                    Board.HandleCancelHint();

                    GameTile prevActive = mActiveTile;
                    mActiveTile = gt;
                    gt.mStates.ForceSetState("Active");
                    gt.SetDepth(false);
                    Board.ActivateTileAction(prevActive, gt);

                    break;
                // In Selecting, an unlocked tile goes to the selectable manager; other states
                // ignore the touch.
                case "Selecting":
                    if (gt.Locked || gt.Trapped) break;
                    mSelectables.SelectTile(gt);
                    break;
            } 
        }
    }

    public bool TouchSolveButtonCheck(Vector3 pos)
    {
        return Goals.InsideButtonBounds(pos);
    }

    /// <summary>
    /// A power-up that takes the release returns before the solve-button and active-tile handling,
    /// so the active tile stays set in that case.
    /// </summary>
    public void Release(Vector2 pos)
    {
        if(Game.Instance.PowerUps.ReleaseIntercept(pos))
        {
            return;
        }

        Vector3 vec3Pos = CameraManager.Instance.ScreenToWorldPos(pos, "Game");
        if (mTouchingSolveButton)
        {
            Goals.HandleSolveRelease(vec3Pos);
        }
        if (mActiveTile != null)
        {
            Board.ReleaseActiveTile(mActiveTile);
            mActiveTile = null;
        }
    }

    /// <summary>
    /// Unlike Release, this does not go through Board.ReleaseActiveTile; it unlocks the tile, sets
    /// it to Rest and resets the move timer directly.
    /// </summary>
    public void QuickReleaseActiveTile()
    {
        if(mActiveTile != null)
        {
            mActiveTile.Unlock();
            mActiveTile.SetState(TileState.Rest);
            mActiveTile = null;

            // we reset timers so that it will trigger again soon if the player 
            // is still taking a long time.
            Game.Instance.ResetMoveTime();
        }
    }

    /// <summary>
    /// The y component is negated before the direction is normalized. It works only in Playing with
    /// an active tile and lets power-ups intercept first. After the swap starts, the
    /// touch-activation group is ended and the active tile cleared, so the later Release finds no
    /// tile to hand back to the board.
    /// </summary>
    public void Swipe(Vector2 start, Vector2 dir)
    {
        Direction swipeDir = Layout.GetNormalizedDirectionFromVector(new Vector2(dir.x, -dir.y));

        if (LevelState != "Playing" || mActiveTile == null) return;

        Logger.Log("Player swiped from: " + start + " a distnace of: " + dir, 0, LogTag.Default);

        if(Game.Instance.PowerUps.SwipeIntercept(start, dir))
        {
            return;
        }

        mLayout.StartSwap(mActiveTile, swipeDir);

        if(mActiveTile != null)
        {
            // this is done to release the active tile early since the player will be involved
            // in a solution using the tile that was previously player selected.
            ActionGroup dAction = Game.Instance.TileActions.GetGroup("Activate Touched Tile");
            if(dAction != null)
            {
                Logger.Log("Releaseing Active Early", 0, LogTag.Default);
                dAction.EndActionsInGroup();
            }
            mActiveTile = null;

            // we reset timers so that it will trigger again soon if the player 
            // is still taking a long time.
            Game.Instance.ResetMoveTime();
        }
    }
    #endregion

    #region Color Goal

    public void CollectColor(GameTileType type, int count = 1)
    {
        if (GamePlay == null || (LevelState != "Playing" && LevelState != "Locked")) return;
    }

    /// <summary>
    /// Returns early when a guess is open or no correct guessable letters remain. Otherwise it
    /// locks the level, opens the guess HUD with one button per playable letter and waits for a
    /// single LetterGuess signal.
    /// </summary>
    public void MakeGuess(bool resetMeter)
    {
        if (guessActive || Quote.CorrectGuessableLettersCount == 0)
        {
            return;
        }

        guessActive = true;
        GuessHudActive = true;
        Lock();

        // the guess HUD offers the letters still to try, laid out as the solve HUD lays them
        LetterHudController hud = (LetterHudController)DialogManager.Instance.Show("GuessHUD", (Action)null);
        hud.CanGuess = true;
        hud.HighlightQuote();
        List<LetterType> letters = Quote.GetPlayableLetters();
        for (int i = 0; i < letters.Count; i++)
        {
            LetterButtonController module = (LetterButtonController)DialogManager.Instance.AddModuleOld("LetterButtonModule", hud, null);
            module.gameObject.name = "Letter" + letters[i].ToString().ToUpper() + "ButtonModule";
            // Buttons fill rows of six from the top. From the 25th letter the column index jumps
            // by two: i = 24 gives index 26, column 2, x = 0.422, row 4, y = 0.055, which places
            // the 25th and 26th buttons in the middle columns of the fifth row. For i = 7 the
            // button sits at x = 0.266, y = 0.685.
            int index = i < 24 ? i : i + 2;
            float x = (index % 6) * 0.156f + 0.11f;
            float y = 1 - ((i / 6) * 0.21f + 0.105f);
            module.SetAnchoredPosition(new Vector2(x, y), new Vector2(x, y));
            module.SetLetter(letters[i], 32);
            module.SetParent(hud);
        }

        // the letter picked is placed in the quote as a solve pick places it; then play goes on
        Action<LetterType> pick = null;
        pick = delegate(LetterType letter)
        {
            Signal.RemoveListener<LetterType>(SigType.LetterGuess, pick);
            if (Game.Instance.CurrentLevel != this || !guessActive || !DialogManager.Instance.IsActiveUI("GuessHUD"))
            {
                return;
            }
            hud.CanGuess = false;
            // IncomingGuess is set only when the letter filled at least one place in the quote;
            // telemetry records the outcome either way.
            bool result = Quote.FillAllAvailableLetters(letter, GuessTarget, false);
            if (result)
            {
                Quote.IncomingGuess = letter;
            }
            TelemetryManager.ProcessLetterGuess(letter, Data.ID, result);
            // the HUD goes once the picked button has refreshed itself
            Wait.For(0f, delegate
            {
                hud.ResumeQuote();
                DialogManager.Instance.Remove("GuessHUD");
                GuessHudActive = false;
                UseGuess(resetMeter);
                // The level is resumed only if it has not been stopped while the guess was open.
                if (LevelState != "Stopped") { Resume(); }
            });
        };
        Signal.AddListener<LetterType>(SigType.LetterGuess, pick);
    }

    /// <summary>
    /// Closes the guess; the colour meter is zeroed only when resetMeter is true.
    /// </summary>
    public void UseGuess(bool resetMeter)
    {
        if(resetMeter)
        {
            guessColorCount = 0;
        }
        guessActive = false;
    }

    #endregion

    #region Groups

    /// <summary>
    /// Returns null for an index with no group.
    /// </summary>
    public BaseTileGroup GetGroup(int index)
    {
        if (!mGroups.ContainsKey(index)) return null;
        return mGroups[index];
    }

    /// <summary>
    /// Only KoiPond and Volcano data produce a group; any other type is ignored.
    /// </summary>
    public void AddGroup(TileGroupData data)
    {
        if (data.Type == TileGroupType.KoiPond)
        {
            KoiPondGroup koi = new KoiPondGroup();
            koi.Initialize(data);
            AddGroup(koi);
        }
        if (data.Type == TileGroupType.Volcano)
        {
            VolcanoGroup vol = new VolcanoGroup();
            vol.Initialize(data);
            AddGroup(vol);
        }
    }


    /// <summary>
    /// A second group at the same index is logged and dropped, and the first one stays.
    /// </summary>
    public void AddGroup(BaseTileGroup group)
    {
        if (mGroups.ContainsKey(group.Index))
        {
            Logger.Log("This Group Already Exists", 2, LogTag.Default);
            return;
        }
        mGroups.Add(group.Index, group);
    }

    public void RemoveGroup(int index)
    {
        if (mGroups.ContainsKey(index))
        {
            mGroups.Remove(index);
        }
    }

    /// <summary>
    /// Returns a fresh list with one data entry per stored group.
    /// </summary>
    public List<TileGroupData> GetGroupsData()
    {
        List<TileGroupData> dat = new List<TileGroupData>();
        foreach (BaseTileGroup b in mGroups.Values)
        {
            dat.Add(b.GetData());
        }
        return dat;
    }
    #endregion

    #region End Results
    /// <summary>
    /// Event levels save nothing, not even locally. Others save locally first and go on to the
    /// server only when a non-negative level index is found. The packed int holds the total score
    /// in a 22-bit field at bit 0, up to 4194303, and the stars in a 2-bit field at bit 22, from 0
    /// to 3. It is keyed by the index as a string.
    /// </summary>
    public void ProcessLevelResults()
    {
        if(LevelSource.Event == Source)
        {
            // don't save or submit any results for events
            return;
        }

        SaveLevelResultsLocally();

        int levelIndex = -1;

        if (LevelSource.Episode == Source)
        {
            levelIndex = EpisodeManager.Instance.GetLevelIndexFromId(Data.ID);
        }
        else
        {
            levelIndex = Game.Instance.GetUltimateLevelOrder(Game.Instance.CurrentLevel.Data.ID);
        }

        if (levelIndex < 0)
        {
            return; // all done here...
        }

        int levelData = 0;
        BitUtil.SetBits( 0, 22, LevelScore.TotalScore, ref levelData);
        BitUtil.SetBits(22,  2, LevelScore.StarScore, ref levelData);

        Dictionary<string, int> serverProfileMetaDataFragment = new Dictionary<string, int>();
        serverProfileMetaDataFragment.Add(levelIndex.ToString(), levelData);

        AccountManager.Instance.PutProfileData(ProfileResponse.eInclude.LEVEL, serverProfileMetaDataFragment);
    }

    /// <summary>
    /// Without a parallax controller it returns without clearing the level. A delay of 0.01 s or
    /// more waits before the 1 s fade; a shorter one fades at once. ClearLevel runs when the fade
    /// ends.
    /// </summary>
    public void HideBackground(float delay = 0.0f)
    {
        GameObject go = SceneManager.Instance.GetSceneObject(Game.Instance.Scene);
        ParallaxSceneController parallaxScene = go.GetComponentInChildren<ParallaxSceneController>();
        if(parallaxScene == null)
        {
            return;
        }

        if(delay >= 0.01)
        {
            Action tmp = delegate() {
                parallaxScene.FadeOut(1.0f, delegate() {
                    Game.Instance.ClearLevel();
                });
            };
            Wait.For(delay, tmp, true);
        }
        else
        {
            parallaxScene.FadeOut(1.0f, delegate() {
                Game.Instance.ClearLevel();
            });
        }
    }

    /// <summary>
    /// Doom is removed before anything else. A life is spent only for sources other than Editor and
    /// Event, and only episodes report a failure. After EndLevel, a quick exit skips the failure
    /// dialog and sets the transition target by source; the editor also reopens its chapter dialog.
    /// </summary>
    public void LevelGiveUp(bool quick = false)
    {
        Lock();

        LifeManager.Instance.RemoveDoom();
        
        if(Source != LevelSource.Editor &&  Source != LevelSource.Event)
        {
            Debug.LogWarning("Use life");
            LifeManager.Instance.UseLife();

            if(LevelSource.Episode == Source)
            {
                EpisodeManager.Instance.ProcessLevelFail();
            }
        }

        EndLevel(true);

        if(quick)
        { 
            DialogManager.Instance.Remove("GameInfoHUD");
            DialogManager.Instance.Remove("GameHUD");
            ScreenTransitionController sdm = DialogManager.Instance.Show("ScreenTransition", (Action)null) as ScreenTransitionController;
            if(sdm != null)
            {
                if(Source == LevelSource.Episode)
                {
                    sdm.SetNextState(ScreenTransitionController.NextState.EpisodeFromLevel);
                }
                else if (Source == LevelSource.Editor)
                {
                    sdm.SetNextState(ScreenTransitionController.NextState.MapFromLevel);
                    DialogManager.Instance.Show("ChapterEditorDialog", (Action)null);
                }
                else if(Source == LevelSource.Event)
                {
                    sdm.SetNextState(ScreenTransitionController.NextState.EventFromLevel);
                }
                else
                {
                    sdm.SetNextState(ScreenTransitionController.NextState.MapFromLevel);
                }
            }
        }
        else
        {
            DialogManager.Instance.Show("YouSuckDialog", (Action)null);
        }
    }

    /// <summary>
    /// Resume comes first, so play is forced back to Playing before the no-moves check. A timed
    /// level gets moves + 2 added to its time, so 10 gives 12; otherwise the move count changes by
    /// moves. The virus then spreads and the end state is reset.
    /// </summary>
    public void LevelContinue(int moves, bool timed = false)
    {
        Resume();

        if(Game.Instance.MovesManager.PossibleMovesCount == 0) { Board.HandleNoMatchPossibilities(); }

        if(timed) { Goals.AdjustTimeLeft(moves + 2); }
        else { Goals.ChangeMovesBy(moves); }

        mVirusManager.Spread();
        Goals.ResetEndState();
        mContinueCount++;
    }

    public void SolveContinue()
    {
        mSolveContinueCount++;
    }

    /// <summary>
    /// Each reached star flag adds one, giving 0 to 3. Episode progress is saved by level index
    /// only when that index is above 0; other sources save by level ID.
    /// </summary>
    public void SaveLevelResultsLocally()
    {
        mScore.LogFinalResults();
        int starCount = 0;

        if (Goals.Star1Reached) starCount++;
        if (Goals.Star2Reached) starCount++;
        if (Goals.Star3Reached) starCount++;

        if(Source == LevelSource.Episode)
        {
            int levelIndex = EpisodeManager.Instance.GetLevelIndexFromId(Data.ID);
            if (levelIndex > 0)
            {
                EpisodeManager.Instance.SaveLevelProgress(levelIndex, CurrentScore, starCount, true);
            }
        }
        else
        {
            Game.Instance.Progress.SaveLevelProgress(Data.ID, CurrentScore, starCount, true);
        }
    }
    #endregion

    #region Util

    public void PrintGroups()
    {
        foreach (BaseTileGroup b in mGroups.Values)
        {
            Logger.Log("Group: " + b.Type + " at index " + b.Index, 1,LogTag.Default);
        }
    }
    #endregion

    #region New Methods
    public void CollectLetter(GameTile gt)
    {
        if (mLetterItemManager == null)
            return;
        mLetterItemManager.CollectLetterTile(gt);
    }

    public void UpdateColorLetters()
    {
        if (mLetterItemManager == null)
            return; 
        mLetterItemManager.UpdateColorLetters();
    }

    public void RefreshColorLetters()
    {
        if (mLetterItemManager == null)
            return;
        mLetterItemManager.RefreshColorLetters();
    }

    /// <summary>
    /// Picks with replacement from the spawn tiles marked Active, so a type can appear more than
    /// once; an amount of 0 or less returns an empty list.
    /// </summary>
    public List<GameTileType> GetRandomActiveTiles(int amount)
    {
        List<GameTileType> retVal = new List<GameTileType>();
        List<int> activeIndices = new List<int>();
        for(int i=0;i<this.Data.SpawnTiles.Count;i++)
        {
            if(this.Data.SpawnTiles[i].Active)
            {
                activeIndices.Add(i);
            }
        }
        for(int i=0;i<amount;i++)
        {
            // The integer form of Random.Range leaves out its upper bound, so every active index
            // can be chosen.
            int randIndex = UnityEngine.Random.Range(0, activeIndices.Count);
            retVal.Add(this.Data.SpawnTiles[activeIndices[randIndex]].Type);
        }
        return retVal;

    }

    public void ConsumeTile(GameTile tile)
    {
        if(mConsumerManager == null)
        {
            return;
        }
        mConsumerManager.ConsumeTile(tile);
    }

    public void RegisterConsumer(ConsumerObstacle con)
    {
        if (mConsumerManager == null)
        {
            return;
        }
        mConsumerManager.RegisterConsumer(con);
    }

    #endregion
}

/// <summary>
/// Keeps the tiles that may be picked in Selecting, each with a looping wiggle tween keyed by tile
/// index. Activate builds the set, picking a listed tile calls Deactivate, and Deactivate turns
/// every tile back to its rest rotation.
/// </summary>
public class SelectableManager
{
    public float Frequencey = 0.0f;
    public float Amplitude = 0.0f;
    private bool mActive = false;
    /// <summary>
    /// Selectables and Sequences share tile indices; Resume acts only on tiles that still have an
    /// entry in Sequences.
    /// </summary>
    private List<GameTile> Selectables = new List<GameTile>();
    private Dictionary<int, TweenSequence> Sequences = new Dictionary<int, TweenSequence>();

    public SelectableManager() { }

    public void Update()
    {

    }

    /// <summary>
    /// A second Activate while active does nothing; the flag is set only after the tiles are
    /// resolved.
    /// </summary>
    public void Activate()
    {
        if (mActive) { return; }
        Selectables.Clear();
        ResolveSelectables();
        mActive = true;          
    }

    /// <summary>
    /// Every tile is resumed before Sequences is cleared, because Resume looks up the tween in that
    /// dictionary.
    /// </summary>
    public void Deactivate()
    {
        mActive = false;
        for (int i = 0; i < Selectables.Count; i++)
        {
            Resume(Selectables[i]);
        }
        Sequences.Clear();
        Selectables.Clear();
    }

    /// <summary>
    /// Runs on touch down, looks at the index of the tile, makes sure it's in our selectbales list and deactivates selectables
    /// </summary>
    /// <param name="tile"></param>
    public void SelectTile(GameTile tile)
    {
        // A match calls Deactivate, which empties Selectables, so the loop's Count drops to 0 and
        // it ends after that match.
        for (int i = 0; i < Selectables.Count; i++)
        {
            if (Selectables[i].Index == tile.Index)
            {
                Logger.Log("TILE SELECTED", 1, LogTag.Default);
                Deactivate();
            }
        }
    }

    /// <summary>
    /// Goes through all the tiles and picks out selectables. This also runs the "Wiggle" function on the Selectables
    /// </summary>
    public void ResolveSelectables()
    {
        // Listed tiles that became locked have their wiggle stopped before both collections are
        // emptied and rebuilt.
        for(int i = 0; i < Selectables.Count; i++)
        {
            if(Selectables[i] == null || Selectables[i].Locked)
            {
                Resume(Selectables[i]);
            }
        }
        Selectables.Clear();
        Sequences.Clear();
        // Candidates are the grid's valid coloured tiles with null and locked ones filtered out.
        List<int> colored = Game.Instance.CurrentLevel.Board.Grid.GetValidColoredTiles();
        colored = Game.Instance.CurrentLevel.Board.NullOrLockedFilter(colored);
        for (int i = 0; i < colored.Count; i++)
        {
            Selectables.Add(Globals.Grid.GetGameTileAt(colored[i]));
            Wiggle(Globals.Grid.GetGameTileAt(colored[i]));
        }
    }

    /// <summary>
    /// This is just a styling function for a single tile
    /// </summary>
    /// <param name="tile"></param>

    private void Wiggle(GameTile tile)
    {
        // Each tile gets its own random tilt of 5 to 10 degrees and step time of 0.15 to 0.25 s,
        // so tiles do not move in step.
        float rotation = UnityEngine.Random.Range(5f, 10f);
        float duration = UnityEngine.Random.Range(0.15f, 0.25f);
        TweenSequence wiggle = Tween.CreateComp("wiggleTile" + tile.Index).AddSequence(tile.gameObject);
        wiggle.AddClip(Tween.RotateTo(new Vector3(0, 0, rotation), duration, EaseType.EaseInOutQuad));
        wiggle.AddClip(Tween.RotateTo(new Vector3(0, 0, 0), duration, EaseType.EaseInOutQuad));
        wiggle.PingPong(1000);
        // Dictionary.Add throws on a repeated key, so each tile index can be added only once
        // between clears of Sequences.
        Sequences.Add(tile.Index, wiggle);
        wiggle.Play();
    }

    /// <summary>
    /// Kills the wiggle effect
    /// </summary>
    /// <param name="tile"></param>
    private void Resume(GameTile tile)
    {
        // Stops the loop and eases the rotation back to zero over 0.2 s; the Sequences entry stays
        // until the caller clears the dictionary.
        if(Sequences.ContainsKey(tile.Index))
        {
            Sequences[tile.Index].ForceKill();
            TweenSequence resume = Tween.CreateComp("test").AddSequence(tile.gameObject);
            resume.AddClip(Tween.RotateTo(Vector3.zero, 0.2f, EaseType.EaseOutQuad));
            resume.Play();
        }
    }
}

/// <summary>
/// Caches one DifficultyData per level ID. EvaluateAllDifficulties clears the cache and rebuilds it
/// from Game.Instance.LevelsList.
/// </summary>
public static class LevelDificultyUtil
{
    private static Dictionary<long, DifficultyData> Difficulties = new Dictionary<long, DifficultyData>();
    public static void EvaluateAllDifficulties()
    {
        Difficulties.Clear();
        for(int i = 0; i < Game.Instance.LevelsList.Count; i++)
        {
            Difficulties[Game.Instance.LevelsList[i].ID] = EvaluateDifficulty(Game.Instance.LevelsList[i]);
        }
    }

    /// <summary>
    /// An ID with no level data returns null and leaves the cache as it was.
    /// </summary>
    public static DifficultyData EvaluateDifficulty(long level)
    {
        LevelData data = Game.Instance.GetLevelDataByID(level);

        if(data == null) { return null; }

        return EvaluateDifficulty(data);
    }

    /// <summary>
    /// Always builds a new entry and overwrites any cached one for the level's ID.
    /// </summary>
    public static DifficultyData EvaluateDifficulty(LevelData level)
    {
        if(!Difficulties.ContainsKey(level.ID)) { Difficulties.Add(level.ID, null); }
        DifficultyData data = new DifficultyData(level);
        Difficulties[level.ID] = data;
        return data;
    }

    /// <summary>
    /// Returns null for an ID that was never evaluated.
    /// </summary>
    public static DifficultyData GetDifficulty(long id)
    {
        if(!Difficulties.ContainsKey(id)) { return null; }
        return Difficulties[id];
    }
}

public class DifficultyData
{
    public DifficultyData(LevelData level)
    {

    }
}
