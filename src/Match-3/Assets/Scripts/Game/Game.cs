/*
 * Central singleton that runs a match-3 session. It loads core data, builds the managers and
 * action-object hierarchy, and starts, restarts and clears levels. It moves between map, level and
 * editor screens, handles app pause and refocus, and merges local level and slice progress with
 * server dictionaries. StartUp calls PowerUps and mPowerUps, so Initialize must run before it, and
 * FinishInitialization then registers the move and four-finger listeners. During play, HandleMove
 * clears the settled flag and PriorityHandleBoardSettled sets it again, which gates hint updates
 * in Update. Level starts hand off to SequenceManager, and map loads end in HandleSuccessMapLoad,
 * which consumes mDestination.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Game
{
	/// <summary>
	/// Index into LevelsList of the level being played, -1 until a level starts. StartLevel sets
	/// it, and RestartLevel and LastLevel read it. LastLevel treats a value above
	/// Globals.EpisodeBaseOffset as an episode level.
	/// </summary>
	private int mLevelIndex = -1;

	public float FPS;

	public ActionManager TileActions;

	public ActionManager LevelTransitionActions;

	public TutorialManager Tutorials;

	public GameObject SolveQuoteEffect;

	public TuningData Tuning;

	public int MenuMusicID;

	public int MenuAmbienceID;

	private LevelsData mLevels;

	private ContentData mContent;

	private TilesReference mTiles;

	private NotificationsData mNotifs;

	private PowerUpManager mPowerUps;

	private HintManager mHint;

	private ProgressManager mProgress;

	private RateAppManager mRateApp;

	private RewardsData mRewards;

	private PhrasesData mPhrases;

	private LikesData mLikes;

	/// <summary>
	/// Objects registered through AddRemoveableObject, each reparented under
	/// mParentRemoveableObjects so that one destroy of the parent clears them together.
	/// </summary>
	private List<GameObject> mRemoveableGameObjects = new List<GameObject>();

	private Level mLevel;

	private static Game _instance;

	private LevelData mEditorLevel;

	private string mScene;

	/// <summary>
	/// Accumulates frame time while a level is playing and wraps back below one second in Update.
	/// </summary>
	private float secondTicker;

	private float mLevelTime;

	private float mSolveTime;

	private float mLastMoveTime;

	private bool mVirusTileDestroyed;

	private GameObject mParentRemoveableObjects;

	/// <summary>
	/// Running count of collected tiles per tile type, increased by CollectTile.
	/// </summary>
	private Dictionary<GameTileType, int> CollectedTiles = new Dictionary<GameTileType, int>();

	/// <summary>
	/// True while the board is at rest. HandleMove sets it false and PriorityHandleBoardSettled
	/// sets it true again; Update ticks the hint manager only while it is true.
	/// </summary>
	private bool mTilesSettled = true;

	/// <summary>
	/// Spline points keyed by path name, filled by InitializeAnimationPaths and handed out only as
	/// copies by GetAnimationPath.
	/// </summary>
	private Dictionary<string, Vector3[]> mAnimationPaths = new Dictionary<string, Vector3[]>();

	private BaseTitleController mTitleScreen;

	/// <summary>
	/// Level list index stored by TransitionToLevel for the screen transition to pick up.
	/// </summary>
	private int mLevelToLoad;

	private int mLevelToView;

	private int mArea;

	/// <summary>
	/// Area that was current when the map was last shown; HandleFailedMapLoad reloads its map and
	/// StartChallengeLevel returns to it on error.
	/// </summary>
	private int mLastChapterIndex;

	/// <summary>
	/// -1 means the theme has not been read from the save file yet; the MusicTheme getter loads it
	/// on first access.
	/// </summary>
	private int mMusicTheme = -1;

	private Stack<string> mLevelMusicStack = new Stack<string>();

	private StateMachine mState;

	private bool mInitialized;

	/// <summary>
	/// One-shot callback passed to ExitToMain. It runs after MenuPanelDialog is shown on a
	/// successful map load and is then cleared so it cannot fire twice.
	/// </summary>
	private System.Action mMapLoadCompleteAction;

	public Dictionary<MatchType, float> BaseMatchValues = new Dictionary<MatchType, float>();

	private Dictionary<long, int> mLevelOrderNumbers = new Dictionary<long, int>();

	private string mABTag;

	private bool mHasABTag;

	/// <summary>
	/// Where the map should scroll after the next chapter load. It is set by the
	/// TransitionTo...OnMap methods and is read and reset to null in HandleSuccessMapLoad.
	/// </summary>
	public MapTransitionDestination mDestination;

	/// <summary>
	/// Fraction of the screen ratio used for the grid's size; StartUp lowers it on screens narrower
	/// than a 0.56 aspect ratio.
	/// </summary>
	public float BoardSizeScalar = 0.72f;

	private StarMap mStarMap;

	/// <summary>
	/// Set by HandleApplicationFocus so the focus work runs on the next Update instead of inside
	/// the platform callback.
	/// </summary>
	private bool mNeedsFocus;

	public int RewardTrackCount
	{
		get
		{
			return mRewards.Tracks.Count;
		}
	}

	public GameObject ParentRemoveableObjects
	{
		get
		{
			return mParentRemoveableObjects;
		}
	}

	public NotificationsData Notifications
	{
		get
		{
			return mNotifs;
		}
	}

	public PowerUpManager PowerUps
	{
		get
		{
			return mPowerUps;
		}
	}

	public HintManager MovesManager
	{
		get
		{
			return mHint;
		}
	}

	public ProgressManager Progress
	{
		get
		{
			return mProgress;
		}
	}

	public Level CurrentLevel
	{
		get
		{
			return (mLevel != null) ? mLevel : null;
		}
		set
		{
			mLevel = value;
		}
	}

	public LevelsData FullLevelsData
	{
		get
		{
			return mLevels;
		}
	}

	public List<LevelData> LevelsList
	{
		get
		{
			// When no levels data is loaded, a new empty list is returned each call, so items
			// added to it are not kept anywhere.
			return (mLevels != null) ? mLevels.LevelsList : new List<LevelData>();
		}
	}

	public List<long> LevelSequence
	{
		get
		{
			return (mLevels != null) ? mLevels.LevelSequence : new List<long>();
		}
		set
		{
			// The setter has no null guard, so LoadCoreData or OverwriteLevelsData must have set
			// mLevels first.
			mLevels.LevelSequence = value;
		}
	}

	public List<Chapter> ChapterList
	{
		get
		{
			return Progress.Chapters;
		}
	}

	public List<AreaData> Areas
	{
		get
		{
			return (mLevels != null) ? mLevels.AreasList : new List<AreaData>();
		}
		set
		{
			mLevels.AreasList = value;
		}
	}

	public int LevelCount
	{
		get
		{
			return LevelsList.Count;
		}
	}

	public string LevelState
	{
		get
		{
			return (mLevel != null) ? mLevel.LevelState : "Stopped";
		}
	}

	public string Scene
	{
		get
		{
			return mScene;
		}
		set
		{
			mScene = value;
		}
	}

	public Vector2 GridDimensions
	{
		get;
		private set;
	}

	public Vector2 InnerGridDimensions
	{
		get
		{
			// Grid size shrunk by InnerGridScale, e.g. a 1.152 by 1.152 grid at the default scale
			// of 0.9 gives about 1.037 by 1.037.
			return GridDimensions * InnerGridScale;
		}
	}

	public float InnerGridScale
	{
		get;
		private set;
	}

	public float LevelTime
	{
		get
		{
			return mLevelTime;
		}
	}

	public float SolveTime
	{
		get
		{
			return mSolveTime;
		}
	}

	public float LastMoveTime
	{
		get
		{
			return mLastMoveTime;
		}
	}

	public StarMap TheStarMap
	{
		get
		{
			// Loaded from resources on first access and cached; if the load returns null, later
			// calls try again.
			if (mStarMap == null)
			{
				mStarMap = (DataManager.Instance.GetData<StarMap>(DataType.StarMap, AccessLevel.StartAtResources));
			}
			return mStarMap;
		}
	}

	public TilesReference Tiles
	{
		get
		{
			return mTiles;
		}
	}

	public AutoPlayerManager AutoPlay
	{
		get;
		set;
	}

	public bool AutoPlayEngaged
	{
		get
		{
			return AutoPlay != null && AutoPlay.Engaged;
		}
	}

	public int LevelToLoad
	{
		get
		{
			return mLevelToLoad;
		}
	}

	public int LevelToView
	{
		get
		{
			return mLevelToView;
		}
	}

	public int LastChapter
	{
		get
		{
			return mLevels.LastAreaIndex;
		}
		set
		{
			mLevels.LastAreaIndex = value;
		}
	}

	public int LastLevelIndex
	{
		get
		{
			return mLevels.LastLevelIndex;
		}
		set
		{
			mLevels.LastLevelIndex = value;
		}
	}

	public int CurrentArea
	{
		get
		{
			return mArea;
		}
		set
		{
			// Out-of-range values are ignored without an error: with 5 chapters, setting -1 or 5
			// leaves mArea as it was. ManageWorldMap relies on this when it passes -1 under a map
			// override.
			if (value >= 0 && value < ChapterList.Count)
			{
				mArea = value;
			}
		}
	}

	public bool BoardSettled
	{
		get
		{
			return mTilesSettled;
		}
		set
		{
			mTilesSettled = value;
		}
	}

	public bool DeepPlayData
	{
		get;
		set;
	}

	public bool Initialized
	{
		get
		{
			return mInitialized;
		}
	}

	public bool VirusTileDestroyed
	{
		get
		{
			return mVirusTileDestroyed;
		}
	}

	public int LevelsDataListIndex
	{
		get
		{
			return mLevelIndex;
		}
		set
		{
			mLevelIndex = value;
		}
	}

	public AutoPlayerHistoryData AutoPlayHistory
	{
		get;
		set;
	}

	public long LastLevel
	{
		get
		{
			// When a level index is set, the ID comes from the episode manager above
			// EpisodeBaseOffset or from LevelsList otherwise. With no index (-1), the last
			// completed level from progress is used.
			if (mLevelIndex >= 0)
			{
				if (mLevelIndex > Globals.EpisodeBaseOffset)
				{
					return EpisodeManager.Instance.SelectedLevelData.ID;
				}
				return GetLevelDataFromUnorderedList(mLevelIndex).ID;
			}
			return Progress.LastCompletedLevel;
		}
	}

	public GameState CurrentState
	{
		get
		{
			if (mState == null)
			{
				return GameState.Intro;
			}
			// Before InitializeStates runs there is no state machine and Intro is reported; after
			// that, the state machine's current state name is parsed into GameState, so state
			// names and enum members must match.
			return Utils.ParseEnum<GameState>(mState.CurrentState, true);
		}
	}

	public MapManager CurrentMapManager
	{
		get;
		set;
	}

	public int MusicTheme
	{
		get
		{
			// Reads the Sound/MusicTheme save field once and caches it; any negative cached value
			// triggers the read again.
			if (mMusicTheme < 0)
			{
				SaveLoadManager.SaveLoadFile saveLoadFile = SaveLoadManager.Instance.GetSaveLoadFile();
				SaveLoadManager.SaveLoadRecord saveLoadRecord = saveLoadFile.GetSaveLoadRecord("Sound");
				SaveLoadManager.SaveLoadField saveLoadField = saveLoadRecord.GetSaveLoadField("MusicTheme");
				mMusicTheme = saveLoadField.Integer;
			}
			return mMusicTheme;
		}
		set
		{
			// Stores the value in the cache and the save field, then asks for a save so the choice
			// survives a restart.
			mMusicTheme = value;
			SaveLoadManager.SaveLoadFile saveLoadFile = SaveLoadManager.Instance.GetSaveLoadFile();
			SaveLoadManager.SaveLoadRecord saveLoadRecord = saveLoadFile.GetSaveLoadRecord("Sound");
			SaveLoadManager.SaveLoadField saveLoadField = saveLoadRecord.GetSaveLoadField("MusicTheme");
			saveLoadField.Integer = mMusicTheme;
			SaveLoadManager.Instance.RequestSave();
		}
	}

	public bool HasABTag
	{
		get
		{
			// A locally saved test name counts as a tag even if the flag was never set.
			if (SaveUtils.HasLocalTestName())
			{
				return true;
			}
			return mHasABTag;
		}
		set
		{
			mHasABTag = value;
		}
	}

	public string ABTag
	{
		get
		{
			// Falls back to the locally saved full test name when no tag has been assigned in this
			// session.
			if (string.IsNullOrEmpty(mABTag))
			{
				mABTag = SaveUtils.GetFullLocalTestName();
			}
			return mABTag;
		}
		set
		{
			// A non-empty tag is persisted as the local test name and sets HasABTag. A null or
			// empty tag clears the saved name and the flag.
			Debug.Log("ABTag: " + mABTag + "     incoming value: " + value);
			mABTag = value;
			if (!string.IsNullOrEmpty(mABTag))
			{
				HasABTag = true;
				SaveUtils.SetLocalTestName(mABTag);
				return;
			}
			HasABTag = false;
			SaveUtils.ClearLocalTestName();
		}
	}

	public string ABCohort
	{
		get
		{
			// The tag is split on '-', and the cohort is the second part: "alpha-3" gives cohort
			// "3", and a tag with no dash gives an empty string.
			string[] array = ABTag.Split('-');
			if (array.Length >= 2)
			{
				return array[1];
			}
			return string.Empty;
		}
	}

	public string ABGroup
	{
		get
		{
			string[] array = ABTag.Split('-');
			// Split always yields at least one element, so a tag without a dash is returned whole
			// as the group, e.g. "alpha".
			if (array.Length >= 1)
			{
				return array[0];
			}
			return string.Empty;
		}
	}

	public static Game Instance
	{
		get
		{
			// Lazily created on first access. The constructor does nothing; all setup happens in
			// LoadCoreData, Initialize, StartUp and FinishInitialization.
			if (_instance == null)
			{
				_instance = new Game();
			}
			return _instance;
		}
	}

	public static bool IsNull
	{
		get
		{
			return _instance == null;
		}
	}

	public Game()
	{
	}

	public void Update()
	{
		// Runs the deferred focus handling first, even when no level exists, then clears the flag
		// so it runs once per focus event.
		if (mNeedsFocus)
		{
			StartApplicationFocus();
			mNeedsFocus = false;
		}
		if (mLevel == null)
		{
			return;
		}
		if (mLevel.Solving)
		{
			// Solve time grows whenever the level reports Solving, independent of the level state
			// checked below.
			mSolveTime += Time.deltaTime;
		}
		// The level itself, level time and the second ticker only advance in the Playing and
		// Selecting states, so they stop during resolves, loading and pause.
		if (mLevel.LevelState == "Playing" || mLevel.LevelState == "Selecting")
		{
			mLevel.Update();
			mLevelTime += Time.deltaTime;
			secondTicker += Time.deltaTime;
			if (secondTicker >= 1f)
			{
				secondTicker -= 1f;
			}
			// Hints only tick while the board is settled, no tutorial is active, no tile is
			// selected (ActiveTileIndex -1) and no power-up is in use.
			if (mTilesSettled && !Tutorials.IsActive && CurrentLevel.ActiveTileIndex == -1 && PowerUps.State == "None")
			{
				mHint.Update();
			}
		}
	}

	public bool LoadCoreData()
	{
		// Each data set is requested starting at the server access level; the method returns true
		// whatever the requests yield.
		mLevels = (DataManager.Instance.GetData<LevelsData>(DataType.Levels, AccessLevel.StartAtServer));
		mRewards = (DataManager.Instance.GetData<RewardsData>(DataType.Rewards, AccessLevel.StartAtServer));
		mNotifs = (DataManager.Instance.GetData<NotificationsData>(DataType.Notifications, AccessLevel.StartAtServer));
		Tuning = (DataManager.Instance.GetData<TuningData>(DataType.Tuning, AccessLevel.StartAtServer));
		return true;
	}

	private void SetImageSizesForThisDevice()
	{
		// Screens wider than 749 pixels use the LG/MD image pair, and narrower ones step down to
		// MD/SM.
		if (Screen.width > 749)
		{
			Globals.LargeImageName = "LG";
			Globals.SmallImageName = "MD";
		}
		else
		{
			Globals.LargeImageName = "MD";
			Globals.SmallImageName = "SM";
		}
	}

	public void OnApplicationQuit()
	{
		// Shuts down the job queue, then saves last login time and total play time before logging
		// out of Game Center.
		JobQueue.Instance.Shutdown();
		SaveUtils.SaveLastLoginTime(TimeKeeper.SafeUtcTime);
		SaveUtils.SavePlayTime(TimeKeeper.TotalTime);
		GameCenterManager.Instance.LogoutGameCenter();
	}

	public void OnApplicationPause(bool pauseStatus)
	{
		AdIntegration.OnApplicationPause(pauseStatus);
		if (pauseStatus)
		{
			DialogManager.Instance.Remove("LoadingLightDialog");
			NotificationManager.Instance.ScheduleNotifications();
			SaveUtils.SaveLastLoginTime(TimeKeeper.SafeUtcTime);
			SaveUtils.SavePlayTime(TimeKeeper.TotalTime);
			// On a first play that has run more than 5 seconds, the background time is stored so
			// that ProcessFirstPlay can later tell how long the app was away.
			if (Globals.FirstPlay && Time.time > 5f)
			{
				DateTime now = DateTime.UtcNow;
				SaveLoadManager.SaveLoadFile saveLoadFile = SaveLoadManager.Instance.GetSaveLoadFile();
				SaveLoadManager.SaveLoadField saveLoadField = saveLoadFile.GetSaveLoadRecord("Player").GetSaveLoadField("FirstPlayBackgroundedTimestamp");
				saveLoadField.Int64 = now.ToBinary();
			}
			// Game time stops here and resumes only when StartApplicationFocus or
			// EndApplicationFocus sets timeScale back to 1.
			Time.timeScale = 0f;
			if (Instance.CurrentLevel == null)
			{
				return;
			}
			string levelState = Instance.CurrentLevel.LevelState;
			// The pause dialog replaces the HUDs only during active play, not while loading,
			// stopped, resolving a move or ending the game.
			if (levelState != "Loading" && levelState != "Stopped" && levelState != "MoveResolve" && !Instance.CurrentLevel.Goals.GameEnding)
			{
				DialogManager.Instance.Show("PauseDialog");
				DialogManager.Instance.Hide("GameHUD");
				DialogManager.Instance.Hide("GameInfoHUD");
			}
		}
	}

	public void SetUpFocusDialog(LoadingLightController ctrl)
	{
		ctrl.SetUp(true, true, CSVManager.Get("GameText", "logging_in", CSVManager.Language).ToUpper());
	}

	public void HandleApplicationFocus()
	{
		// Only raises the flag; the login and refresh chain runs from the next Update.
		mNeedsFocus = true;
	}

	private void StartApplicationFocus()
	{
		Logger.Log("Application Recieved Focus: " + Time.unscaledTime, 2, LogTag.Default);
		NotificationManager.Instance.CancelAllNotifications();
		// While a purchase, Facebook login or account login request is in progress, time is
		// resumed directly and no new login is started.
		if (SupressLogin)
		{
			Time.timeScale = 1f;
			FacebookManager.Instance.OnApplicationPause(false);
		}
		else
		{
			ApplicationFocusLogin();
		}
	}

	private void ApplicationFocusLogin()
	{
		// Without a network connection the focus ends at once as a failure. Otherwise a loading
		// dialog is shown and the login result continues in CheckDataRefresh. Any exception also
		// ends the focus as a failure, so time is always resumed.
		TimeKeeper.LoseFocus();
		try
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				EndApplicationFocus(false);
			}
			else
			{
				Debug.LogWarning("[Game]: Show loading light dialog");
				DialogManager.Instance.Show<LoadingLightController>("LoadingLightDialog", delegate(LoadingLightController dialogController)
				{
					SetUpFocusDialog(dialogController);
				});
				AccountManager.Instance.LogIn(false, CheckDataRefresh);
			}
		}
		catch (Exception ex)
		{
			Logger.Log("OnApplicationFocus Failed: " + ex, 3, LogTag.Default);
			EndApplicationFocus(false);
		}
	}

	private void CheckDataRefresh(bool success)
	{
		if (!success)
		{
			Logger.Log("Log to Red Server Failed.", 1, LogTag.Server);
			EndApplicationFocus(false);
			return;
		}
		Logger.Log("Log In Success! Checking Data refresh...", 1, LogTag.Server);
		RefreshManager.Instance.PrintRefreshTimes();
		// A full data refresh continues in FinishDataRefresh. Otherwise only episodes are
		// refreshed if the systems need it, and focus ends as a success.
		if (RefreshManager.Instance.NeedsDataRefresh)
		{
			RefreshManager.Instance.DataRefresh(FinishDataRefresh);
		}
		else
		{
			if (RefreshManager.Instance.NeedsSystemsRefresh)
			{
				RefreshManager.Instance.RefreshEpisodesOnly();
			}
			EndApplicationFocus(true);
		}
	}

	private void FinishDataRefresh(bool success)
	{
		// The focus still ends as a success when the data refresh fails; only the episode refresh
		// is skipped.
		if (success)
		{
			RefreshManager.Instance.RefreshEpisodesOnly();
		}
		EndApplicationFocus(true);
	}

	private void EndApplicationFocus(bool success)
	{
		Logger.Log("Finish Application Focus", 1, LogTag.Default);
		// Every failure and success path of the focus chain ends here, so this is where game time
		// resumes. The steps are wrapped so that one failing system does not stop the loading
		// dialog from being removed in the finally block.
		Time.timeScale = 1f;
		try
		{
			TimeKeeper.ResetBaseSystemTime();
			LifeManager.Instance.StartUp();
			NotificationManager.Instance.SetUnpausedTime();
			FacebookManager.Instance.OnApplicationPause(false);
			ProcessFirstPlay();
			if (success)
			{
				EpisodeManager.Instance.ParseCurrentAndUpcoming();
			}
		}
		catch (Exception ex)
		{
			Logger.Log("Exception Caught durring Focus: " + ex.Message + "\n" + ex.StackTrace, 0, LogTag.Default);
		}
		finally
		{
			Debug.LogWarning("[Game]: Removing loading light dialog");
			DialogManager.Instance.Remove("LoadingLightDialog", HandleFocusLoginRemove);
		}
	}

	private void HandleFocusLoginRemove()
	{
		// Once the loading dialog is gone, the intro screen only drops the quote browser. Other
		// states may show the chapter's special offer.
		if (CurrentState == GameState.Intro)
		{
			DialogManager.Instance.Remove("QuoteBrowserDialog");
			return;
		}
		// The offer appears once per chapter: only when the shop prompts on foreground, a map is
		// loaded, the offer is unseen, the player marker is in the current area, and that area is
		// not the first. It is then marked seen both in saves and in progress.
		if (StoreManager.Instance.Shop.PromptTime == SpecialOfferPromptTime.OnForeground && Instance.CurrentMapManager != null && !Instance.Progress.Chapters[Instance.CurrentArea].SeenSpecialOffer && Instance.Progress.CurrentPlayerMarker.Chapter == Instance.CurrentArea && Instance.CurrentArea != 0)
		{
			DialogManager.Instance.Show<SpecialOfferController>("SpecialOfferDialog", delegate(SpecialOfferController dc)
			{
				dc.SetupForChapterOffer(Instance.CurrentArea);
			});
			SaveUtils.SetSeenSpecialOffer(Instance.CurrentArea, true);
			Instance.Progress.Chapters[Instance.CurrentArea].SeenSpecialOffer = true;
		}
	}

	private bool SupressLogin
	{
		get
		{
			// True while any purchase, Facebook login or account LOGIN request is still being
			// processed.
			return PurchaseManager.Instance.ProcessingPurchase || FacebookManager.Instance.ProcessingLogIn || AccountManager.Instance.IsProccessingType(REST.Restful.eRequestType.LOGIN);
		}
	}

	private void ProcessFirstPlay()
	{
		// First play ends after more than 120 seconds in background: e.g., backgrounded at
		// 10:00:00 and refocused at 10:03:00 is 180 seconds, so AfterFirstPlay is saved as true
		// and FirstPlay is cleared.
		if (Globals.FirstPlay && Time.time > 5f)
		{
			SaveLoadManager.SaveLoadField saveLoadField = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Player").GetSaveLoadField("FirstPlayBackgroundedTimestamp", false);
			if (saveLoadField != null)
			{
				DateTime dateTime = DateTime.FromBinary(saveLoadField.Int64);
				if ((DateTime.UtcNow - dateTime).TotalSeconds > 120.0)
				{
					SaveLoadManager.SaveLoadRecord saveLoadRecord = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Player");
					SaveLoadManager.SaveLoadField saveLoadField2 = saveLoadRecord.GetSaveLoadField("AfterFirstPlay");
					saveLoadField2.Boolean = true;
					Globals.FirstPlay = false;
				}
			}
		}
	}

	public bool Initialize()
	{
		try
		{
			// Order matters: states must exist before CurrentState can be read, and
			// InitActionManagers creates TileActions and Tutorials, which StartLevel and Update
			// use. Any exception is logged and turns the whole call into false.
			InitializeStates();
			InitializeAnimationPaths();
			Match.InitializeMatchValues();
			mPowerUps = new PowerUpManager();
			mPowerUps.Initialize();
			mHint = new HintManager();
			mHint.Initialize();
			mProgress = new ProgressManager();
			mProgress.Initialize();
			InitActionManagers();
		}
		catch
		{
			Logger.Log("Game Initialization Failed", 3, LogTag.Init);
			return false;
		}
		return true;
	}

	public void FinishInitialization()
	{
		PurchaseManager.Instance.StartUp();
		// Move signals drive HandleMove, and a four-finger touch toggles the log dialog; Terminate
		// removes both listeners.
		Signal.AddListener<Move>(SigType.Move, HandleMove, true);
		Signal.AddListener(SigType.FourFingerTouch, HandleFourFingerTouch, true);
		mInitialized = true;
	}

	public IEnumerator StartUp(IntroScreenController i_loadingScreen)
	{
		// Coroutine that does one startup step per frame, yielding null between steps and
		// reporting progress to the loading screen before each.
		i_loadingScreen.Progress(1f);
		SetImageSizesForThisDevice();
		yield return null;
		i_loadingScreen.Progress(1f);
		SetMapOverrides();
		yield return null;
		i_loadingScreen.Progress(1f);
		SaveUtils.GetSoundMuted();
		SaveUtils.GetMusicMuted();
		SaveUtils.GetRewardTrack();
		yield return null;
		i_loadingScreen.Progress(1f);
		PowerUps.StartUp();
		yield return null;
		i_loadingScreen.Progress(1f);
		NotificationManager.Instance.SetUnpausedTime();
		yield return null;
		i_loadingScreen.Progress(1f);
		// A fresh save gets its defaults written before FirstPlay is read from the same save file.
		if (SaveUtils.FreshSaveData())
		{
			FreshDataLoad();
		}
		yield return null;
		i_loadingScreen.Progress(1f);
		// First play lasts until the Player/AfterFirstPlay flag is set by ProcessFirstPlay.
		Globals.FirstPlay = !SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Player").GetSaveLoadField("AfterFirstPlay").Boolean;
		yield return null;
		i_loadingScreen.Progress(1f);
		if (!SaveUtils.HasFirstLaunchDate())
		{
			DateTime firstLaunch = SaveUtils.SetFirstLaunchDate(DateTime.UtcNow);
			TelemetryManager.ProcessFirstLaunchDate(firstLaunch);
		}
		TelemetryManager.ProcessDevBuild();
		yield return null;
		i_loadingScreen.Progress(1f);
		GridEvaluator.TotalEvaluates = 0;
		// Narrow screens shrink the board: 1080 by 2340 gives a ratio of about 0.4615, so the
		// scalar drops by (0.56 - 0.4615) * 1.2 ≈ 0.118, from 0.72 to about 0.602.
		float aspectRatio = (float)Screen.width / (float)Screen.height;
		if (aspectRatio < 0.56f)
		{
			BoardSizeScalar -= (0.56f - aspectRatio) * 1.2f;
			Logger.Log("Aspect Ratio is too narrow: New Board Scalar is: " + BoardSizeScalar, 2, LogTag.Default);
		}
		// The grid is square. With an orthographic size of 8 and a desired world width of 10, the
		// screen ratio is 1.6 and the grid is 1.6 * 0.72 = 1.152 on each side.
		float screenRatio = CameraManager.Instance.OrthographicViewSize * 2f / CameraManager.Instance.DesiredWorldWidth;
		GridDimensions = new Vector2(screenRatio * BoardSizeScalar, screenRatio * BoardSizeScalar);
		SetInnerGridScale(debugTiles: false);
		yield return null;
		i_loadingScreen.Progress(1f);
		// Starts on the first chapter; the CurrentArea setter ignores this if the chapter list is
		// empty.
		CurrentArea = 0;
		mScene = GameUtils.GetBackgroundSceneNameForChapter(0);
		yield return null;
		i_loadingScreen.Progress(1f);
		mTiles = new TilesReference();
		mPowerUps.Setup();
		yield return null;
	}

	private void InitializeStates()
	{
		// The Level state has enter and exit hooks attached, and the machine starts in Transition,
		// so CurrentState reports Transition until SetState changes it.
		mState = new StateMachine("Game");
		mState.CreateState("Map");
		mState.CreateState("Intro");
		mState.CreateState("Level");
		mState.CreateState("ChapterNavigator");
		mState.CreateState("Transition");
		mState.CreateState("Episode");
		mState.CreateState("Event");
		mState.GetState("Level").OnEnter = OnEnterLevel;
		mState.GetState("Level").OnExit = OnExitLevel;
		mState.Begin("Transition");
	}

	public void OverwriteLevelsData(LevelsData levels)
	{
		mLevels = levels;
	}

	public void Terminate()
	{
		// Removes the two listeners added in FinishInitialization.
		Signal.RemoveListener<Move>(SigType.Move, HandleMove);
		Signal.RemoveListener(SigType.FourFingerTouch, HandleFourFingerTouch);
	}

	public void HandleFourFingerTouch()
	{
		bool active = DialogManager.Instance.IsActiveUI("LogDialog");
		if (active)
		{
			DialogManager.Instance.Remove("LogDialog");
		}
		else
		{
			DialogManager.Instance.Show("LogDialog");
		}
	}

	public void OnEnterLevel()
	{
	}

	public void OnExitLevel()
	{
	}

	public void SetInnerGridScale(bool debugTiles)
	{
		if (debugTiles)
		{
			InnerGridScale = 0.7f;
		}
		else
		{
			InnerGridScale = 0.9f;
		}
	}

	public void InitializeAutoPlayer()
	{
		// Loads the play history first, falling back to an empty one, then engages the shared auto
		// player, which makes AutoPlayEngaged true once it reports Engaged.
		LoadAutoPlayHistory();
		AutoPlay = AutoPlayerManager.Instance;
		AutoPlay.Play();
	}

	public void TerminateAutoPlayer()
	{
		AutoPlay = null;
	}

	private void FreshDataLoad()
	{
		// A fresh save starts with the avatar index set to 1.
		SaveLoadManager.SaveLoadField saveLoadField = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Avatar").GetSaveLoadField("Index");
		saveLoadField.Integer = 1;
	}

	public bool ResolveWilliamWorkaround()
	{
		// Requires a logged-in account. It merges inventory adds and marathon updates into one
		// dictionary, where the first list wins on duplicate keys: if both report key "x", the
		// inventory value is kept. The merged dictionary is sent as LEVEL profile data, and any
		// exception yields false.
		try
		{
			if (!AccountManager.Instance.IsLoggedIn)
			{
				return false;
			}
			List<Dictionary<string, int>> list = new List<Dictionary<string, int>>();
			list.Add(Inventory.Instance.ResolveInventoryAdds());
			list.Add(EpisodeManager.Instance.UpdateMarathonFromServer());
			Dictionary<string, int> dictionary = new Dictionary<string, int>();
			for (int i = 0; i < list.Count; i++)
			{
				foreach (KeyValuePair<string, int> item in list[i])
				{
					if (!dictionary.ContainsKey(item.Key))
					{
						dictionary.Add(item.Key, item.Value);
					}
				}
			}
			AccountManager.Instance.PutProfileData(ProfileResponse.eInclude.LEVEL, dictionary);
		}
		catch (Exception)
		{
			return false;
		}
		return true;
	}

	public int GetUltimateLevelOrder(long l)
	{
		return Progress.GetLevelOrder(l);
	}

	public int GetLevelPackVersion(string tag)
	{
		// Tags without pack info report version 0.
		if (FullLevelsData.PackInfo.ContainsKey(tag))
		{
			return FullLevelsData.PackInfo[tag].Version;
		}
		return 0;
	}

	public RewardData GetRewardForSlice(int pie, int slice)
	{
		// The flat index is pie * SlicesPerPie + slice. Past the end of the track, only the slice
		// position is kept and counted from a fixed offset before the end. With SlicesPerPie 6,
		// pie 4 slice 1 gives 25; on a 20-reward track, 25 % 6 = 1, so the index becomes 20 - 7 +
		// 1 = 14.
		int rewardTrack = SaveUtils.GetRewardTrack();
		int index = pie * ProgressManager.SlicesPerPie + slice;
		if (mRewards.Tracks[rewardTrack].Rewards.Count <= index)
		{
			int sliceOfPie = index % ProgressManager.SlicesPerPie;
			index = mRewards.Tracks[rewardTrack].Rewards.Count - 7 + sliceOfPie;
		}
		Debug.LogWarning("[RewardData]: Tack: " + rewardTrack + " Index: " + index);
		return mRewards.Tracks[rewardTrack].Rewards[index];
	}

	public void SetState(GameState state)
	{
		// Forces the state by its enum name. Entering Intro also shows a pending notification.
		if (mState != null)
		{
			mState.ForceSetState(state.ToString());
		}
		Logger.Log("Game State Set from: " + mState.LastState + " to: " + mState.CurrentState, 1, LogTag.Default);
		if (state == GameState.Intro && NotificationManager.Instance.HasNotification)
		{
			NotificationManager.Instance.ShowNotification();
		}
	}

	public void InitializeAnimationPaths()
	{
		// Reads every iTweenPath under the spline prefab. When two paths share a name, only the
		// first one is stored.
		GameObject splines = Resources.Load("Animations/AnimationSplines") as GameObject;
		iTweenPath[] componentsInChildren = splines.GetComponentsInChildren<iTweenPath>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			if (!mAnimationPaths.ContainsKey(componentsInChildren[i].pathName))
			{
				mAnimationPaths.Add(componentsInChildren[i].pathName, componentsInChildren[i].GetPath());
			}
		}
	}

	public Vector3[] GetAnimationPath(string name)
	{
		if (!mAnimationPaths.ContainsKey(name))
		{
			return null;
		}
		// A copy is returned so callers can alter the points without changing the cached path;
		// unknown names yield null.
		Vector3[] array = new Vector3[mAnimationPaths[name].Length];
		Array.Copy(mAnimationPaths[name], array, mAnimationPaths[name].Length);
		return array;
	}

	public void RemoveStartScreen()
	{
		if (!(mTitleScreen == null))
		{
			mTitleScreen.Exit();
			mTitleScreen = null;
		}
	}

	public void TransitionToEditorLevel(LevelData level)
	{
		// Stores the level for StartEditorLevel and hides the inventory pill before the screen
		// transition takes over.
		mEditorLevel = level;
		if (DialogManager.Instance.IsActiveUI("InventoryPillDialog"))
		{
			DialogManager.Instance.Hide("InventoryPillDialog");
		}
		ScreenTransitionController screenTransitionController = (ScreenTransitionController)DialogManager.Instance.Show("ScreenTransition");
		if (screenTransitionController != null)
		{
			screenTransitionController.SetNextState(ScreenTransitionController.NextState.EditorLevel);
		}
	}

	public void TransitionToLevel(int i, bool episode = false)
	{
		// Records the list index, then picks the episode or normal next state for the screen
		// transition.
		mLevelToLoad = i;
		ScreenTransitionController.NextState nextState = (!episode) ? ScreenTransitionController.NextState.Level : ScreenTransitionController.NextState.EpisodeLevel;
		if (DialogManager.Instance.IsActiveUI("InventoryPillDialog"))
		{
			DialogManager.Instance.Hide("InventoryPillDialog");
		}
		ScreenTransitionController screenTransitionController = (ScreenTransitionController)DialogManager.Instance.Show("ScreenTransition");
		if (screenTransitionController != null)
		{
			screenTransitionController.SetNextState(nextState);
		}
	}

	public void TransitionToEventLevel()
	{
		ScreenTransitionController screenTransitionController = (ScreenTransitionController)DialogManager.Instance.Show("ScreenTransition");
		if (!(screenTransitionController == null))
		{
			screenTransitionController.SetNextState(ScreenTransitionController.NextState.EventLevel);
		}
	}

	public void TransitionToMap(bool fromMap, int chapterIndex)
	{
		ScreenTransitionController screenTransitionController = (ScreenTransitionController)DialogManager.Instance.Show("ScreenTransition");
		// Ignored while a transition is already exiting. fromMap picks the map-to-map transition;
		// otherwise the level-to-map one is used.
		if (screenTransitionController != null && !screenTransitionController.IsExiting)
		{
			if (fromMap)
			{
				screenTransitionController.SetNextState(ScreenTransitionController.NextState.MapFromMap, chapterIndex);
			}
			else
			{
				screenTransitionController.SetNextState(ScreenTransitionController.NextState.MapFromLevel, chapterIndex);
			}
		}
	}

	public void PreviewLevel(int i)
	{
		mLevelToView = i;
	}

	public LevelData StartNewLevel(int width, int height, string name)
	{
		Logger.Log("Setting up new Level Data", 1, LogTag.Default);
		// Builds an empty level with lists and default spawners and an ID from the current UTC
		// time, then starts it as a normal level at index 0.
		LevelData levelData = new LevelData();
		levelData.InitializeLists();
		levelData.Width = width;
		levelData.Height = height;
		levelData.Name = name;
		levelData.ID = Instance.AssignNewLevelID();
		levelData.SetDefaultSpawners();
		StartLevel(levelData, 0, LevelSource.Normal, null, null);
		return levelData;
	}

	public void StartNormalLevel(int i, System.Action loadAction, System.Action initAction)
	{
		// Indexes at or beyond LevelCount are logged and ignored. Otherwise the area is switched
		// to the one holding the level's marker before it starts.
		if (LevelCount <= i)
		{
			Logger.Log("Error: There is no level data to Load", 2);
			return;
		}
		LevelData dataFromUnorderedList = GetLevelDataFromUnorderedList(i);
		int areaOfMarkerId = mProgress.GetAreaOfMarkerId(dataFromUnorderedList.ID);
		CurrentArea = areaOfMarkerId;
		StartLevel(dataFromUnorderedList, i, LevelSource.Normal, loadAction, initAction);
	}

	public void StartEpisodeLevel(int levelIndex, System.Action loadAction, System.Action initAction)
	{
		StartLevel(EpisodeManager.Instance.SelectedLevelData, EpisodeManager.Instance.SelectedLevelIndex, LevelSource.Episode, loadAction, initAction);
	}

	public void StartChallengeLevel()
	{
		LevelData level = ChallengeManager.Level;
		string board = ChallengeManager.Board;
		// A missing challenge level shows an error dialog whose button returns to the last map
		// chapter instead of starting anything.
		if (level == null)
		{
			Debug.LogError("[Start]: Challenge level is null");
			GenericDialogController genericDialogController = DialogManager.Instance.Show<GenericDialogController>("GenericDialog", CanvasTarget.Main);
			genericDialogController.SetData("Error loading level, returning to map", delegate
			{
				TransitionToMap(false, mLastChapterIndex);
			}, true);
		}
		else
		{
			StartEventLevel(level, board);
		}
	}

	public void StartEditorLevel()
	{
		StartLevel(mEditorLevel, 0, LevelSource.Editor, null, null);
	}

	private void StartLevel(LevelData data, int levelIndex, LevelSource source, System.Action loadAction, System.Action initAction)
	{
		// Any running level is torn down first and pending tile actions are cleared, so nothing
		// from the old board acts on the new one.
		if (mLevel != null)
		{
			mLevel.Terminate(false, true);
			mLevel = null;
		}
		TileActions.Clear();
		mLevelTime = 0f;
		mLevelIndex = levelIndex;
		// Episode levels use the episode's environment scene; other levels use the background of
		// the chapter that holds their marker.
		if (source == LevelSource.Episode)
		{
			mScene = EpisodeManager.Instance.CurrentEnvironmentScene;
		}
		else
		{
			mScene = GameUtils.GetBackgroundSceneNameForChapter(Progress.GetAreaOfMarkerId(data.ID));
		}
		SequenceManager.Instance.StartLevelInitSequence(data, source, mScene, loadAction, initAction);
	}

	private void StartEventLevel(LevelData level, string map)
	{
		// Same teardown as StartLevel, but the scene is the given map name and mLevelIndex is not
		// changed.
		if (mLevel != null)
		{
			mLevel.Terminate(false, true);
			mLevel = null;
		}
		TileActions.Clear();
		mLevelTime = 0f;
		mScene = map;
		SequenceManager.Instance.StartLevelInitSequence(level, LevelSource.Event, mScene, null, null);
	}

	public void LevelInitComplete()
	{
		// Called when the init sequence finishes. The idle timer is based on level time, possible
		// matches are found before play is forced, and StartLevel is signalled with the level ID
		// last.
		mLastMoveTime = LevelTime;
		StartHintManager();
		mHint.EvaluatePossibleMatches();
		mLevel.ForcePlay();
		mLevel.EndInitialization();
		Signal.Send(SigType.StartLevel, Instance.CurrentLevel.Data.ID);
		Logger.Log("Level Started", 0, LogTag.Default);
	}

	public void LevelCompleteEnd()
	{
		Logger.Log("Level Complete Sequence Finished.", 0, LogTag.Default);
		// Marks the level in Globals.Level as beaten in the save data.
		SaveUtils.SetAlreadyBeat(Globals.Level.Data.ID, true);
	}

	public void RestartLevel(System.Action onComplete = null)
	{
		if (mLevel == null)
		{
			return;
		}
		// Stops the level, all tweens, tile actions and waits before termination, so no callback
		// touches the board while it is torn down.
		CurrentLevel.States.ForceSetState("Stopped");
		Tween.KillAll();
		TileActions.ForceEndAllActions();
		Wait.Reset();
		// Scene name and source are read before Terminate, because mLevel is cleared right after.
		string loadedSceneName = mLevel.LoadedSceneName;
		LevelSource source = mLevel.Source;
		mLevel.Terminate(false, false);
		mLevel = null;
		mLevelTime = 0f;
		LevelData levelData = null;
		// Episode and event restarts reload from their managers; all others reload by the stored
		// list index.
		if (source == LevelSource.Episode)
		{
			levelData = EpisodeManager.Instance.SelectedLevelData;
		}
		else if (source == LevelSource.Event)
		{
			levelData = ChallengeManager.Level;
		}
		else
		{
			levelData = GetLevelDataFromUnorderedList(mLevelIndex);
		}
		SequenceManager.Instance.RestartLevelInitSequence(levelData, source, loadedSceneName, onComplete);
	}

	public void RemoveAllGameobjects()
	{
		if (mParentRemoveableObjects != null)
		{
			// Destroying the parent also destroys every object reparented under it.
			UnityEngine.Object.DestroyImmediate(mParentRemoveableObjects);
		}
	}

	public void CreateParentRemoveableObjects()
	{
		// The container is moved into the Game scene so that it goes away with that scene.
		mParentRemoveableObjects = new GameObject();
		mParentRemoveableObjects.name = "RemoveableObjects";
		SceneManager.Instance.MoveToScene(mParentRemoveableObjects, "Game");
	}

	public void AddRemoveableObject(GameObject i_object)
	{
		// Creates the list and parent on demand. An object already tracked is not added or
		// reparented again.
		if (mRemoveableGameObjects == null)
		{
			mRemoveableGameObjects = new List<GameObject>();
		}
		if (mParentRemoveableObjects == null)
		{
			CreateParentRemoveableObjects();
		}
		if (!mRemoveableGameObjects.Contains(i_object))
		{
			mRemoveableGameObjects.Add(i_object);
			i_object.transform.SetParent(mParentRemoveableObjects.transform);
		}
	}

	public void RemoveRemoveableObject(GameObject i_object)
	{
		// Only stops tracking the object; it stays under the parent and is destroyed with it.
		if (mRemoveableGameObjects.Contains(i_object))
		{
			mRemoveableGameObjects.Remove(i_object);
		}
	}

	public void HandleTutorialTransition(bool active)
	{
		// While a goal solve is active, tutorials stop the objective sheen and their end starts it
		// looping again.
		if (!(CurrentLevel == null) && CurrentLevel.Goals.SolveActive)
		{
			if (active)
			{
				CurrentLevel.Goals.ObjectiveControl.StopSheen();
			}
			else
			{
				CurrentLevel.Goals.ObjectiveControl.LoopSheen();
			}
		}
	}

	public void ResetGameTime()
	{
		mLevelTime = 0f;
	}

	public void ShowBoardForEditor(LevelData level)
	{
		// Hides the world map, tears down any level with HUD and background, and builds a fresh
		// Level for editing. With no data, it uses a square board sized by the rounded
		// MaxBoardSize tuning value.
		ManageWorldMap(false, -1);
		if (mLevel != null)
		{
			mLevel.Terminate(true, true);
			mLevel = null;
		}
		mLevel = new Level();
		if (level == null)
		{
			level = new LevelData();
			level.InitializeLists();
			level.Width = Mathf.RoundToInt(Instance.Tuning.Board.MaxBoardSize);
			level.Height = Mathf.RoundToInt(Instance.Tuning.Board.MaxBoardSize);
			level.Name = "New Level";
			level.ID = Instance.AssignNewLevelID();
		}
		mLevel.InitializeForEditor(level);
	}

	public void CollectTile(GameTile tile, int count = 1)
	{
		// The TileCollected signal goes out before the count changes; a tile type not seen yet
		// starts at 0.
		Signal.Send(SigType.TileCollected, tile.Type, count);
		if (!CollectedTiles.ContainsKey(tile.Type))
		{
			CollectedTiles.Add(tile.Type, 0);
		}
		CollectedTiles[tile.Type] += count;
	}

	private void SetMapOverrides()
	{
		// An empty override string in GameControl means no override. Otherwise the value is copied
		// to Globals and its Use flag is set.
		if (GameControl.Instance.EnvironmentOverride.Length == 0)
		{
			Globals.EnvironmentOverride = string.Empty;
			Globals.UseEnvironmentOverride = false;
		}
		else
		{
			Globals.EnvironmentOverride = GameControl.Instance.EnvironmentOverride;
			Globals.UseEnvironmentOverride = true;
		}
		if (GameControl.Instance.MapOverride.Length == 0)
		{
			Globals.MapOverride = string.Empty;
			Globals.UseMapOverride = false;
		}
		else
		{
			Globals.MapOverride = GameControl.Instance.MapOverride;
			Globals.UseMapOverride = true;
		}
	}

	public long GetLastCompletedLevelID()
	{
		// Walks the current chapter's markers in order and stops at the first level with a score
		// of 0. It returns the ID of the last scored level before that, or -1 if the first level
		// has none. Markers with no matching level data are skipped.
		Chapter chapter = ChapterList[CurrentArea];
		SaveLoadManager.SaveLoadFile fileData = SaveLoadManager.Instance.GetSaveLoadFile();
		long result = -1L;
		for (int i = 0; i < chapter.Markers.Count; i++)
		{
			LevelData levelDataByID = Instance.GetLevelDataByID(chapter.Markers[i].Id);
			if (levelDataByID == null)
			{
				continue;
			}
			if (SaveUtils.GetLevelSaveData(levelDataByID.ID).Score == 0)
			{
				return result;
			}
			result = levelDataByID.ID;
		}
		return result;
	}

	private void InitActionManagers()
	{
		// Builds GameActions under the scene parent, with TileActions and TutorialActions as
		// children. The tutorial manager gets its own ActionManager, and SequenceManager is given
		// the GameActions object.
		GameObject parentObject = SceneManager.Instance.GetParentObject();
		GameObject gameActionsObject = new GameObject("GameActions");
		gameActionsObject.transform.position = Vector3.zero;
		gameActionsObject.transform.SetParent(parentObject.transform, worldPositionStays: false);
		GameObject tileActionsObject = new GameObject("TileActions");
		tileActionsObject.transform.position = Vector3.zero;
		tileActionsObject.transform.SetParent(gameActionsObject.transform, worldPositionStays: false);
		TileActions = tileActionsObject.AddComponent<ActionManager>();
		TileActions.Initialize();
		SequenceManager.Instance.Initialize(gameActionsObject);
		GameObject tutorialActionsObject = new GameObject("TutorialActions");
		tutorialActionsObject.transform.position = Vector3.zero;
		tutorialActionsObject.transform.SetParent(gameActionsObject.transform, worldPositionStays: false);
		ActionManager actionManager = tutorialActionsObject.AddComponent<ActionManager>();
		actionManager.Initialize();
		Tutorials = new TutorialManager(actionManager);
		Tutorials.Initialize();
	}

	public LevelData GetLevelDataFromUnorderedList(int index)
	{
		// Out-of-range indexes, including -1, or missing levels data give null instead of
		// throwing.
		if (mLevels == null || mLevels.LevelsList.Count <= index || index < 0)
		{
			return null;
		}
		return mLevels.LevelsList[index];
	}

	public LevelData GetLevelDataByID(long id)
	{
		// Linear search by ID; it returns null when no level matches.
		for (int i = 0; i < mLevels.LevelsList.Count; i++)
		{
			if (mLevels.LevelsList[i].ID == id)
			{
				return mLevels.LevelsList[i];
			}
		}
		return null;
	}

	public int GetLevelIndexFromUnorderedList(long id)
	{
		// Returns -1 and logs an error when the ID is not in the list.
		for (int i = 0; i < mLevels.LevelsList.Count; i++)
		{
			if (id == mLevels.LevelsList[i].ID)
			{
				return i;
			}
		}
		Debug.LogError("[Game]: Error - Could not find Level ID: " + id + " in Game/GetLevelIndexFromUnordered List");
		return -1;
	}

	public int GetLevelIndexFromCurrentArea(long id)
	{
		// Position of the ID among the current chapter's markers, or -1.
		for (int i = 0; i < ChapterList[CurrentArea].Markers.Count; i++)
		{
			if (id == ChapterList[CurrentArea].Markers[i].Id)
			{
				return i;
			}
		}
		return -1;
	}

	public int GetNextLevelIndexFromCurrentArea(long id)
	{
		// Finds the ID's marker, then returns the next marker of type Level. A marker that is
		// last, or has no later Level marker, returns its own index. An ID not in the chapter
		// scans from the start and returns the first Level marker or -1.
		int markerIndex = -1;
		for (int i = 0; i < ChapterList[CurrentArea].Markers.Count; i++)
		{
			if (id == ChapterList[CurrentArea].Markers[i].Id)
			{
				markerIndex = i;
				if (markerIndex + 1 >= ChapterList[CurrentArea].Markers.Count)
				{
					return markerIndex;
				}
				break;
			}
		}
		for (int j = markerIndex + 1; j < ChapterList[CurrentArea].Markers.Count; j++)
		{
			if (ChapterList[CurrentArea].Markers[j].Type == MapMarkerType.Level)
			{
				return j;
			}
		}
		return markerIndex;
	}

	public IntroData GetIntroDataById(long id)
	{
		return null;
	}

	private void HandleMove(Move m)
	{
		// Marks the board unsettled before passing the move to the level; this pauses hint updates
		// until PriorityHandleBoardSettled runs.
		mTilesSettled = false;
		CurrentLevel.HandleMove(m);
	}

	public void ResetMoveTime()
	{
		mHint.ResetMoveTime();
	}

	public void PlayNextLevel()
	{
		// If the last level is not in this chapter, the first Level marker is played. If a later
		// Level marker exists, that one is played. Otherwise the chapter is done and the map moves
		// to the next area.
		int levelIndexFromCurrentArea = GetLevelIndexFromCurrentArea(LastLevel);
		if (levelIndexFromCurrentArea < 0)
		{
			long id = 0L;
			for (int i = 0; i < ChapterList[CurrentArea].Markers.Count; i++)
			{
				if (ChapterList[CurrentArea].Markers[i].Type == MapMarkerType.Level)
				{
					id = ChapterList[CurrentArea].Markers[i].Id;
					break;
				}
			}
			int levelIndexFromUnorderedList = GetLevelIndexFromUnorderedList(id);
			TransitionToLevel(levelIndexFromUnorderedList, false);
		}
		else if (GetNextLevelIndexFromCurrentArea(LastLevel) > levelIndexFromCurrentArea)
		{
			long id2 = ChapterList[CurrentArea].Markers[GetNextLevelIndexFromCurrentArea(LastLevel)].Id;
			int levelIndexFromUnorderedList2 = GetLevelIndexFromUnorderedList(id2);
			TransitionToLevel(levelIndexFromUnorderedList2, false);
		}
		else
		{
			Logger.Log("You have completed the Chapter.", 2);
			TransitionToMap(false, CurrentArea + 1);
		}
	}

	public void PriorityHandleBoardSettled()
	{
		Logger.Log("-- PRIORITY BOARD SETTLED --", 1, LogTag.Default);
		// Settles the board and restarts the idle timer at the current level time. It re-evaluates
		// matches before the level and BoardSettled listeners react, so they see fresh hint data.
		mTilesSettled = true;
		mLastMoveTime = LevelTime;
		mHint.ResetMoveTime();
		mHint.EvaluatePossibleMatches();
		CurrentLevel.HandleBoardSettled();
		Signal.Send(SigType.BoardSettled);
	}

	public void StartHintManager()
	{
		mHint.Begin();
	}

	public void HandleWin()
	{
		Logger.Log("Game Won!!!", 1, LogTag.Default);
		if (mLevel == null)
		{
			return;
		}
		DialogManager.Instance.Hide("GameHUD");
		mHint.Stop();
		// Level order is padded to four digits, e.g. order 7 gives "Level0007_complete".
		if (Globals.FirstPlay)
		{
			TelemetryManager.ProcessFirstPlayEvent("Level" + GetUltimateLevelOrder(CurrentLevel.Data.ID).ToString("D4") + "_complete");
		}
		// Under auto play, results are saved locally and LevelComplete is sent only once the board
		// settles after a light cascade; normal play runs the full completion sequence.
		if (AutoPlayEngaged)
		{
			CurrentLevel.SaveLevelResultsLocally();
			Signal.AddListener(SigType.BoardSettled, HandleAutoplayWinOnSettle, true);
			CascadeUtil.CascadeLite(null);
		}
		else
		{
			SequenceManager.Instance.StartLevelCompleteSequence();
		}
		MusicManager.Instance.LevelCompleteBegin();
	}

	private void HandleAutoplayWinOnSettle()
	{
		// Removes itself first so that only the first BoardSettled after a win sends
		// LevelComplete.
		Signal.RemoveListener(SigType.BoardSettled, HandleAutoplayWinOnSettle);
		Signal.Send(SigType.LevelComplete, CurrentLevel.Data.ID);
	}

	public void HandleTouch(Vector2 pos)
	{
	}

	public void HandleTilt(Vector3 tilt)
	{
	}

	public void UnlockAllLevels()
	{
	}

	public void UnlockCurrentLevel()
	{
	}

	public void ClearLevel(bool killHUD = true, bool unloadBackground = true)
	{
		Logger.Log("Clear Level -- Kill HUD: " + killHUD + " -- UnloadBG: " + unloadBackground, 1, LogTag.Default);
		// Ends pending tile actions before terminating; the flags choose whether the HUD and
		// background are torn down.
		if (mLevel != null)
		{
			Instance.TileActions.ForceEndAllActions();
			mLevel.Terminate(killHUD, unloadBackground);
			mLevel = null;
		}
	}

	public void ExitToMain(System.Action onLoadComplete = null)
	{
		// Tears down the level fully, stores the callback for HandleSuccessMapLoad, then loads the
		// current chapter's map.
		if (mLevel != null)
		{
			mLevel.Terminate(true, true);
			mLevel = null;
		}
		mMapLoadCompleteAction = onLoadComplete;
		ManageWorldMap(true);
	}

	public long AssignNewLevelID()
	{
		// The ID is the binary form of the current UTC time, so two calls within the same tick
		// return the same value.
		DateTime now = DateTime.UtcNow;
		long id = now.ToBinary();
		Logger.Log("Time = " + id, 0);
		return id;
	}

	public void WriteLevelsData()
	{
		DataManager.Instance.SerializeAndSave(DataType.Levels, mLevels, "1");
	}

	public void ManageWorldMap(bool show, int i_nextMap = -1)
	{
		// When showing, this records the current area as the fallback and clears the title
		// screens. It then loads the override map, the current chapter (-1), the requested
		// chapter, or the current one if the index is out of range. Success ends in
		// HandleSuccessMapLoad.
		if (mDestination == null)
		{
			mDestination = new MapTransitionDestination();
		}
		if (show)
		{
			mLastChapterIndex = mArea;
			RemoveStartScreen();
			GameObject tempTitle = GameObject.Find("TempTitle");
			if (tempTitle != null)
			{
				tempTitle.SetActive(false);
			}
			string map = string.Empty;
			if (Globals.UseMapOverride)
			{
				CurrentArea = i_nextMap;
				map = Globals.MapOverride;
			}
			else if (i_nextMap == -1)
			{
				map = ChapterList[CurrentArea].Data.Map;
			}
			else if (i_nextMap >= 0 && i_nextMap < ChapterList.Count)
			{
				CurrentArea = i_nextMap;
				map = ChapterList[i_nextMap].Data.Map;
			}
			else
			{
				Logger.Log("Error - Chapterlist map index out of range - reverting to last chapter", 3, LogTag.Map);
				map = ChapterList[CurrentArea].Data.Map;
			}
			SequenceManager.Instance.StartChapterLoadSequence(CurrentArea, map, HandleSuccessMapLoad);
			return;
		}
		// Hiding unloads the map scene chosen by the same rules, but without a range check, and
		// removes the map dialogs.
		string text = string.Empty;
		if (Globals.UseMapOverride)
		{
			text = Globals.MapOverride;
		}
		else if (i_nextMap != -1)
		{
			text = ChapterList[i_nextMap].Data.Map;
		}
		else
		{
			text = ChapterList[CurrentArea].Data.Map;
		}
		SceneManager.Instance.UnloadScene(text);
		DialogManager.Instance.Remove("MapHUD");
		DialogManager.Instance.Remove("MapQuoteDialog");
		DialogManager.Instance.Remove("MenuPanelDialog");
	}

	public void LoadMapInBackground(System.Action onComplete)
	{
		// Loads the override map or the current chapter's map without the chapter load sequence or
		// its success handler.
		string text = string.Empty;
		if (Globals.UseMapOverride)
		{
			text = Globals.MapOverride;
		}
		else
		{
			text = Instance.ChapterList[Instance.CurrentArea].Data.Map;
		}
		SceneManager.Instance.LoadScene(text, false, onComplete);
	}

	public void TransitionFromLevelCompleteToMap()
	{
		Logger.Log("Transitioning to Map", 0, LogTag.Default);
		// Fades the level background and reveals the map quote over one second, then shows the map
		// dialogs.
		CurrentLevel.HideBackground(1f);
		if (CurrentMapManager != null)
		{
			CurrentMapManager.AnimateQuoteReveal(0f, 1f, 1f, false);
		}
		DialogManager.Instance.Show("MapHUD");
		DialogManager.Instance.Show("MenuPanelDialog");
	}

	public void TransitionToSliceOnMap(int pie, int slice)
	{
		// A slice in the shown chapter just slides there. Otherwise the slice is stored as the
		// destination and the map for its area is loaded.
		int areaOfSlice = Progress.GetAreaOfSlice(pie, slice);
		bool inThisChapter = areaOfSlice == CurrentArea;
		if (inThisChapter && CurrentMapManager != null)
		{
			CurrentMapManager.SlideToSlice(pie, slice);
		}
		else
		{
			mDestination = new MapTransitionDestination(pie, slice);
			Logger.Log("The destinantion is not in this chapter.", 2, LogTag.Map);
			TransitionToMap(true, areaOfSlice);
		}
	}

	public void TransitionToPercentOnMap(int chapter, float percent)
	{
		bool inThisChapter = chapter == CurrentArea;
		if (inThisChapter && CurrentMapManager != null)
		{
			CurrentMapManager.SlideToPercent(percent);
		}
		else
		{
			mDestination = new MapTransitionDestination(percent);
			Logger.Log("The destinantion is not in this chapter.", 2, LogTag.Map);
			TransitionToMap(true, chapter);
		}
	}

	public void TransitionToLevelOnMap(long id)
	{
		int areaOfMarkerId = Progress.GetAreaOfMarkerId(id);
		bool inThisChapter = areaOfMarkerId == CurrentArea;
		if (inThisChapter && CurrentMapManager != null)
		{
			CurrentMapManager.SlideToMarkerId(id);
		}
		else
		{
			mDestination = new MapTransitionDestination(id);
			Logger.Log("The destinantion is not in this chapter.", 2, LogTag.Map);
			TransitionToMap(true, areaOfMarkerId);
		}
	}

	private void LoadAutoPlayHistory()
	{
		AutoPlayHistory = (DataManager.Instance.GetData<AutoPlayerHistoryData>(DataType.AutoPlayHistory, AccessLevel.ResourcesOnly));
		if (AutoPlayHistory == null)
		{
			AutoPlayHistory = new AutoPlayerHistoryData();
		}
	}

	public string GetToolTipText(string name)
	{
		if (Tutorials == null)
		{
			return "No Tooltip found: Tutorials are not enabled!";
		}
		if (Tutorials.ToolTips.ContainsKey(name))
		{
			return Tutorials.ToolTips[name];
		}
		return "No Tooltip found: Tooltip name not in list!";
	}

	public void PrintLevelSaveProgress()
	{
		StringBuilder stringBuilder = new StringBuilder("LEVEL SAVE PROGRESS\n");
		for (int i = 0; i < LevelSequence.Count; i++)
		{
			LevelSaveData levelSaveData = SaveUtils.GetLevelSaveData(LevelSequence[i]);
			stringBuilder.Append("     Level " + LevelSequence[i] + " - Score: " + levelSaveData.Score + "\n");
		}
		Logger.Log(stringBuilder.ToString(), 2, LogTag.Default);
	}

	private void HandleFailedMapLoad()
	{
		// Shows an error, hides the map, clears the loading flag and reloads the chapter that was
		// current before. A second failure goes on to HandleCompleteMapLoadFailure.
		GenericDialogController genericDialogController = (GenericDialogController)DialogManager.Instance.Show("GenericDialog");
		genericDialogController.SetData(CSVManager.Get("GameText", "generic_msg_2", CSVManager.Language));
		Instance.ManageWorldMap(false);
		SceneManager.Instance.Loading = false;
		string map = ChapterList[mLastChapterIndex].Data.Map;
		CurrentArea = mLastChapterIndex;
		SceneManager.Instance.LoadScene(map, false, HandleSuccessMapLoad, HandleCompleteMapLoadFailure);
	}

	private void HandleCompleteMapLoadFailure()
	{
		// Last fallback: loads the default map, which still ends in HandleSuccessMapLoad.
		SceneManager.Instance.Loading = false;
		Instance.ManageWorldMap(false);
		Logger.Log("Map Failed to Load, Reverting to default map for now", 3, LogTag.FileLoading);
		SceneManager.Instance.LoadDefaultMap(false, HandleSuccessMapLoad);
	}

	private void HandleSuccessMapLoad()
	{
		Logger.Log("Finished Map Load, Removing Screen Transition", 1, LogTag.FileLoading);
		// Clears the loading flag and shows the map dialogs; the stored ExitToMain callback runs
		// once the menu panel is up.
		SceneManager.Instance.Loading = false;
		DialogManager.Instance.Show("MapHUD");
		DialogManager.Instance.Show("MenuPanelDialog", delegate
		{
			if (mMapLoadCompleteAction != null)
			{
				mMapLoadCompleteAction();
				mMapLoadCompleteAction = null;
			}
		});
		if (CurrentMapManager == null)
		{
			Logger.Log("Error In Handle Successful Map Load. Current Map Manager is NULL.", 3, LogTag.Map);
			mDestination = null;
		}
		else
		{
			// Destination precedence: none or Current animates to the player marker, then a
			// non-zero level ID, then a pie and slice that are both non-zero; anything else
			// animates to the stored percent. The destination is cleared afterwards.
			if (mDestination == null || mDestination.Current)
			{
				CurrentMapManager.AnimateToCurrentMarker();
			}
			else if (mDestination.LevelId != 0L)
			{
				CurrentMapManager.AnimateToLevel(mDestination.LevelId);
			}
			else if (mDestination.Pie != 0 && mDestination.Slice != 0)
			{
				CurrentMapManager.AnimateToSlice(mDestination.Pie, mDestination.Slice);
			}
			else
			{
				CurrentMapManager.AnimateToPercent(mDestination.Percent);
			}
			mDestination = null;
		}
	}

	public static void GetLocalLevelData(ref Dictionary<string, int> o_levelData)
	{
		// Keys are 1-based positions in LevelSequence as strings, e.g. the third level is "3".
		// Values are raw local scores, and only scored levels are included.
		for (int i = 0; i < Instance.LevelSequence.Count; i++)
		{
			LevelSaveData levelSaveData = SaveUtils.GetLevelSaveData(Instance.LevelSequence[i]);
			if (levelSaveData.Score > 0)
			{
				string key = (i + 1).ToString();
				if (o_levelData.ContainsKey(key))
				{
					o_levelData[key] = levelSaveData.Score;
				}
				else
				{
					o_levelData.Add(key, levelSaveData.Score);
				}
			}
		}
	}

	public static void GetLocalPieData(ref Dictionary<string, int> o_PieData)
	{
		// Keys are "pie:slice", e.g. "2:5". Slice 0:0 and slices with theme 0 are left out.
		for (int i = 0; i < Instance.Progress.Pies.Count; i++)
		{
			for (int j = 0; j < Instance.Progress.Pies[i].Slices.Count; j++)
			{
				if (i != 0 || j != 0)
				{
					if (Instance.Progress.Pies[i].Slices[j].Theme != 0)
					{
						string key = i + ":" + j;
						if (o_PieData.ContainsKey(key))
						{
							o_PieData[key] = (int)Instance.Progress.Pies[i].Slices[j].Theme;
						}
						else
						{
							o_PieData.Add(key, (int)Instance.Progress.Pies[i].Slices[j].Theme);
						}
					}
				}
			}
		}
	}

	public static bool LocalHasData()
	{
		// True when any level has a score or any slice other than 0:0 has a theme. The inner break
		// only leaves the slice loop, which does not change the result.
		bool result = false;
		for (int i = 0; i < Instance.LevelSequence.Count; i++)
		{
			if (SaveUtils.GetLevelSaveData(Instance.LevelSequence[i]).Score > 0)
			{
				result = true;
				break;
			}
		}
		for (int j = 0; j < Instance.Progress.Pies.Count; j++)
		{
			for (int k = 0; k < Instance.Progress.Pies[j].Slices.Count; k++)
			{
				if (j != 0 || k != 0)
				{
					if (Instance.Progress.Pies[j].Slices[k].Theme != 0)
					{
						result = true;
						break;
					}
				}
			}
		}
		return result;
	}

	private static bool SyncLevelScores(Dictionary<string, int> i_server, ref Dictionary<string, int> o_dirty, ref bool updateMap)
	{
		// Returns whether o_dirty gained or raised entries to send back to the server. updateMap
		// is set when server data changed local progress.
		bool result = false;
		bool progressChanged = false;
		foreach (KeyValuePair<string, int> item in i_server)
		{
			// Keys below EpisodeBaseOffset are 1-based positions in LevelSequence; larger keys are
			// level IDs themselves.
			int levelNumber = int.Parse(item.Key);
			long levelId = 0L;
			if (levelNumber < Globals.EpisodeBaseOffset)
			{
				levelId = Instance.LevelSequence[levelNumber - 1];
			}
			else
			{
				levelId = levelNumber;
			}
			if (levelId < 0 || item.Value == 0)
			{
				continue;
			}
			LevelSaveData levelSaveData = SaveUtils.GetLevelSaveData(levelId);
			int score = levelSaveData.Score;
			int starCount = levelSaveData.StarCount;
			// Each server value packs the score at bit offset 0 (22 bits) and the star count at
			// offset 22 (2 bits); the local value sent back is packed the same way.
			int serverScore = BitUtil.ReadBitsAsInt(0, 22, item.Value);
			int serverStars = BitUtil.ReadBitsAsInt(22, 2, item.Value);
			int stars = serverStars;
			bool starsRecalculated = false;
			// Server entries with a score but 0 stars on normal levels get their stars
			// recalculated from the score. A higher result marks them as recalculated so the
			// corrected value is sent back.
			if (serverScore > 0 && stars == 0 && levelNumber < Globals.EpisodeBaseOffset)
			{
				GameUtils.CalculateStarsTheOldWay(levelId, serverScore, ref stars);
				if (stars > serverStars)
				{
					starsRecalculated = true;
				}
			}
			// The server result is kept locally when it has more stars, or equal stars and a
			// higher score.
			if (serverScore > 0 && (stars > starCount || (stars == starCount && serverScore > score)))
			{
				Instance.Progress.SaveLevelProgress(levelId, serverScore, stars, false);
				progressChanged = true;
			}
			// The local result is sent back when it has a score and either the stars were
			// recalculated, it has more stars, or equal stars and a higher score. Example: server
			// 5000 with 1 star, local 6000 with 1 star: nothing is adopted and 6000 is packed with
			// 1 star.
			if (score <= 0 || (!starsRecalculated && starCount <= serverStars && (serverStars != starCount || score <= serverScore)))
			{
				continue;
			}
			int localValue = 0;
			BitUtil.SetBits(0, 22, score, ref localValue);
			BitUtil.SetBits(22, 2, (!starsRecalculated) ? starCount : stars, ref localValue);
			if (o_dirty.ContainsKey(item.Key))
			{
				if (o_dirty[item.Key] < localValue)
				{
					o_dirty[item.Key] = localValue;
					result = true;
				}
			}
			else
			{
				o_dirty.Add(item.Key, localValue);
				result = true;
			}
		}
		// Local levels the server has no entry for are added to o_dirty as their raw score,
		// keeping the larger value if an entry already exists.
		Dictionary<string, int> o_levelData = new Dictionary<string, int>();
		GetLocalLevelData(ref o_levelData);
		foreach (KeyValuePair<string, int> local in o_levelData)
		{
			if (i_server.ContainsKey(local.Key))
			{
				continue;
			}
			if (o_dirty.ContainsKey(local.Key))
			{
				if (o_dirty[local.Key] < local.Value)
				{
					o_dirty[local.Key] = local.Value;
					result = true;
				}
			}
			else
			{
				o_dirty.Add(local.Key, local.Value);
				result = true;
			}
		}
		if (progressChanged)
		{
			Instance.Progress.UpdateLevelChanges();
		}
		updateMap = progressChanged;
		return result;
	}

	private static bool SyncPacks(Dictionary<string, int> i_server, ref Dictionary<string, int> o_dirty, ref bool updateMap)
	{
		// Server themes overwrite differing local slice themes. Local-only slices, except 0:0, are
		// queued in o_dirty, replacing any existing value. updateMap is OR-ed so a level change is
		// not lost.
		bool result = false;
		bool progressChanged = false;
		foreach (KeyValuePair<string, int> item in i_server)
		{
			string[] array = item.Key.Split(':');
			int i_pie = int.Parse(array[0]);
			int i_slice = int.Parse(array[1]);
			if (SaveUtils.GetSliceSaveData(i_pie, i_slice).Theme != (LifeFocusType)item.Value)
			{
				Instance.Progress.SaveThemeProgress(i_pie, i_slice, (LifeFocusType)item.Value, false);
				progressChanged = true;
			}
		}
		Dictionary<string, int> o_PieData = new Dictionary<string, int>();
		GetLocalPieData(ref o_PieData);
		foreach (KeyValuePair<string, int> local in o_PieData)
		{
			if (!i_server.ContainsKey(local.Key))
			{
				if (local.Key == "0:0")
				{
					continue;
				}
				if (o_dirty.ContainsKey(local.Key))
				{
					o_dirty[local.Key] = local.Value;
				}
				else
				{
					o_dirty.Add(local.Key, local.Value);
				}
				result = true;
			}
		}
		if (progressChanged)
		{
			Instance.Progress.UpdateThemeChanges();
		}
		updateMap |= progressChanged;
		return result;
	}

	public static bool SyncLocalAndServer(Dictionary<string, int> server_levels, Dictionary<string, int> server_packs, ref Dictionary<string, int> o_levels, ref Dictionary<string, int> o_packs)
	{
		bool updateMap = false;
		bool dirty = false;
		// An empty server level list clears the local save and forces a map update instead of
		// merging. The map is only rebuilt while in the Intro state.
		if (server_levels.Count == 0)
		{
			updateMap = true;
			SaveLoadManager.Instance.ClearSave();
		}
		else
		{
			dirty = SyncLevelScores(server_levels, ref o_levels, ref updateMap);
			dirty |= SyncPacks(server_packs, ref o_packs, ref updateMap);
		}
		if (updateMap && Instance.CurrentState == GameState.Intro)
		{
			Instance.ResetMap();
		}
		return dirty;
	}

	public void ResetMap()
	{
		// Rechecks the initial slice data and refreshes content, then reloads the map at the
		// chapter of the player's current marker.
		Instance.Progress.VerifyInitialSliceData();
		Instance.Progress.RefreshAllContent();
		Instance.TransitionToMap(true, Instance.Progress.CurrentPlayerMarker.Chapter);
	}

	public static void UpdateLocalDataFromServer(Dictionary<string, int> server_levels, Dictionary<string, int> server_packs)
	{
		Logger.Log("Updating local files from server", 1);
		bool levelsChanged = false;
		Dictionary<string, int> newScores = new Dictionary<string, int>();
		foreach (KeyValuePair<string, int> server_level in server_levels)
		{
			// Keys are 1-based, so "1" maps to LevelSequence[0]; indexes outside 0 to 10000 are
			// skipped.
			int levelIndex = int.Parse(server_level.Key) - 1;
			if (levelIndex >= 0 && levelIndex <= 10000)
			{
				long levelId = Instance.LevelSequence[levelIndex];
				LevelSaveData levelSaveData = SaveUtils.GetLevelSaveData(levelId);
				if (levelSaveData.Score < server_level.Value && server_level.Value > 0)
				{
					levelSaveData.Score = server_level.Value;
					levelsChanged = true;
					LevelData levelDataByID = Instance.GetLevelDataByID(levelId);
					int starCount = levelSaveData.StarCount;
					int starsReached = 0;
					// Stars come from how many StarGoals the server score exceeds, minus one, and
					// only ever rise. With goals 1000, 2000, 3000 and a score of 2500, two goals
					// are passed, giving a star count of 1.
					for (int i = 0; i < levelDataByID.StarGoals.Count; i++)
					{
						if (server_level.Value > levelDataByID.StarGoals[i])
						{
							starsReached++;
						}
					}
					if (starsReached - 1 > starCount)
					{
						levelSaveData.StarCount = starsReached - 1;
					}
					Instance.Progress.SaveLevelProgress(levelId, server_level.Value, levelSaveData.StarCount, false);
				}
				else if (server_level.Value < levelSaveData.Score && levelSaveData.Score > 0)
				{
					newScores.Add(server_level.Key, levelSaveData.Score);
				}
			}
		}
		bool slicesChanged = false;
		foreach (KeyValuePair<string, int> server_pack in server_packs)
		{
			string[] array = server_pack.Key.Split(':');
			int i_pie = int.Parse(array[0]);
			int i_slice = int.Parse(array[1]);
			if (SaveUtils.GetSliceSaveData(i_pie, i_slice).Theme != (LifeFocusType)server_pack.Value)
			{
				Logger.Log("UPDATE LOCAL SLICE FROM SERVER", 1, LogTag.Default);
				slicesChanged = true;
				Instance.Progress.SaveThemeProgress(i_pie, i_slice, (LifeFocusType)server_pack.Value, false);
			}
		}
		// A slice change triggers a full progress update; otherwise only level changes are
		// applied.
		if (slicesChanged)
		{
			Instance.Progress.UpdateAllProgress();
		}
		else if (levelsChanged)
		{
			Instance.Progress.UpdateLevelChanges();
		}
		Logger.Log("Merge of server and local complete", 1);
		if (newScores.Count > 0)
		{
			Logger.Log("Updating Server with new level scores", 1);
			AccountManager.Instance.PutProfileData(ProfileResponse.eInclude.LEVEL, newScores);
		}
	}

	public void CreateBalls(int i)
	{
		// Creates a sphere on the UI layer at z 5: red at y 5 for 1, yellow at y 2 for 2, and
		// green at y -1 for any other value.
		GameObject ball = GameObject.CreatePrimitive(PrimitiveType.Sphere);
		MeshRenderer component = ball.GetComponent<MeshRenderer>();
		Material material = component.material;
		ball.layer = LayerID.UI;
		if (i == 1)
		{
			material.color = Color.red;
			ball.transform.position = new Vector3(0f, 5f, 5f);
		}
		else if (i == 2)
		{
			material.color = Color.yellow;
			ball.transform.position = new Vector3(0f, 2f, 5f);
		}
		else
		{
			material.color = Color.green;
			ball.transform.position = new Vector3(0f, -1f, 5f);
		}
	}
}
