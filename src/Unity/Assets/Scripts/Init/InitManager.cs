/*
 * Drives the game's startup as a chain of Unity coroutines: it shows an intro screen, brings up
 * engine and service subsystems, downloads or locally loads each data type, then starts game
 * systems and signals completion. StartInit must be called first. It shows the intro dialog, and
 * that dialog's callback launches FullInitialization, which runs the initialize, download and
 * start-up phases in order. Each phase reports completion by setting a bool that the waiting
 * coroutine polls once per frame. A step that fails calls FailInitialize, which sets mFailed and
 * shows a dialog with the last recorded error code. Every step feeds small increments into the
 * intro screen's progress and appends to InitLog, which is printed when initialization finishes or
 * fails.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using Analytics;

public class InitManager : MonoBehaviour
{
    /// <summary>
    /// Step messages in the order Log added them. PrintLog and GetLog join them one per line.
    /// </summary>
    public List<string> InitLog = new List<string>();

    private IntroScreenController mLoadScreen;

    /// <summary>
    /// Set only by FailInitialize. FullInitialization and StartUpPhase check it at fixed points and
    /// stop the chain there.
    /// </summary>
    private bool mFailed = false;
    /// <summary>
    /// Set by LogInComplete whether the login succeeded or not, so a failed login is only logged
    /// and does not stop initialization.
    /// </summary>
    private bool mLogInComplete = false;
    /// <summary>
    /// True from StartInit until Update has run the completion step once.
    /// </summary>
    private bool mInitializing = false;

    /// <summary>
    /// Polled by FullInitialization. FailInitialize also sets it, so a failure inside the
    /// initialize phase releases that wait, and the mFailed check right after it ends the chain.
    /// </summary>
    private bool mInitializePhaseComplete = false;

    private bool mDownloadDataPhaseComplete = false;

    private bool mStartUpPhaseComplete = false;

    /// <summary>
    /// Data types whose download was queued and has not yet reported back; DownloadOtherData waits
    /// until this is empty. StartDownloadData adds to it on the main thread, and
    /// FinishDownloadData's main-thread job removes from it under mLock.
    /// </summary>
    private HashSet<DataType> DataDownloads = new HashSet<DataType>();

    private HashSet<string> mStartUpJobs = new HashSet<string>();
    /// <summary>
    /// Read by FinishDownloadData to log a type as already current on disk rather than freshly
    /// downloaded. DownloadOtherData clears it before and after each download batch.
    /// </summary>
    public HashSet<DataType> mUpToDateTypes = new HashSet<DataType>();

    private bool mCoreDataDownloaded = false;
    private bool mBranchesChosen = false;
    private bool mManifestDataDownloaded = false;

    private bool mAssetsDataDownloaded = false;
    private bool mOtherDataDownloaded = false;

    private bool mDownloadAssetsComplete = false;
    private bool mInitComplete = false;

    /// <summary>
    /// True once FullInitialization has passed all three phases; Update reacts to it on the
    /// following frame.
    /// </summary>
    public bool Initialized { get { return mInitComplete; } }

    /// <summary>
    /// Branch types still waiting for a choice. ChooseBranches polls each entry until the dialog
    /// callback removes it.
    /// </summary>
    private HashSet<DataType> mBranchResolves = new HashSet<DataType>();

    /// <summary>
    /// Every data type that must be present after the download phase, filled by LoadInitDataTypes.
    /// LoadAllMissingData walks it in this order.
    /// </summary>
    public List<DataType> mInitDataTypes = new List<DataType>();
    /// <summary>
    /// Guards the removals from DataDownloads made inside main-thread jobs.
    /// </summary>
    private object mLock = new object();
    /// <summary>
    /// Gates the wait after the download loop. A forced proceed clears it while missing data is
    /// loaded from local storage.
    /// </summary>
    private bool mInitDataAllClear = false;
    /// <summary>
    /// Set when the PostAppsFlyerData callback returns, or right away when no post is needed.
    /// </summary>
    private bool mAppsFlyerFinished = false;
    /// <summary>
    /// Four-digit code of the last failing step, shown in the failure dialog as "0x" followed by
    /// the code. A later failure overwrites it.
    /// </summary>
    private string mErrorCode;

    #region Init Start
    /// <summary>
    /// Entry point. Resets the login and failure flags and marks initialization as in progress so
    /// Update starts watching for completion. It then clears the default cache and brings up
    /// tracking, ads and Firebase before the core setup.
    /// </summary>
    public void StartInit()
    {
        mLogInComplete = false;
        mFailed = false;
        mInitializing = true;
        Utils.ClearDefaultCache();
        Tracking.Initilize();
        AdIntegration.Initilize();
        FirebaseManager.Initilize();

        StartCore();
    }

    /// <summary>
    /// Fills the data type list, starts the logger at the configured level, initializes the camera
    /// and shows the intro dialog. If the camera manager fails, it logs an error and returns before
    /// the dialog is shown. StartInitialization is then never reached and no failure dialog
    /// appears.
    /// </summary>
    private void StartCore()
    {
        LoadInitDataTypes();

        Logger.Initialize(GameControl.Instance.LogLevel, LogTag.Default);
        Log("BOLD MOVES Initialization Log:", true);

        if (!CameraManager.Instance.Initialize())
        {
            Debug.LogError("Camera Manager Failed.");
            return;
        }
        float aspect = (float)Screen.width / (float)Screen.height;
        if (aspect < 0.5f)
        {

        }

        // The returned intro screen receives phase text and progress from every later step.
        // StartInitialization is handed to the dialog as its callback.
        mLoadScreen = DialogManager.Instance.Show<IntroScreenController>("IntroScreenDialog", CanvasTarget.Main, StartInitialization);
    }

    /// <summary>
    /// The whole chain runs as coroutines on this MonoBehaviour. Destroying it or deactivating its
    /// GameObject stops every phase at once.
    /// </summary>
    private void StartInitialization()
    {
        StartCoroutine(FullInitialization());
    }
    #endregion

    #region Init Loops
    /// <summary>
    /// When mInitComplete is set while initializing, this finishes game initialization, makes the
    /// intro screen interactive, prints the log and clears mInitializing, so that block runs a
    /// single time. The asset bundle manager is ticked every frame, whatever the phase.
    /// </summary>
    private void Update()
    {
        if (mInitializing == true)
        {
            if (mInitComplete == true)
            {
                Game.Instance.FinishInitialization();
                mLoadScreen.AllowInteractible();
                PrintLog();
                mInitializing = false;
            }
        }

        AssetBundleManager.Instance.Update();
    }

    /// <summary>
    /// Passes the raw focus flag on to InternalApplicationFocus.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        InternalApplicationFocus(hasFocus);
    }

    /// <summary>
    /// Passes the raw pause flag to the same handler as focus changes.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        InternalApplicationFocus(pauseStatus);
    }

    private float mWaitTime = 0.0f;
    /// <summary>
    /// Logs the flag as an indented entry without a timestamp and stores the current Time.time in
    /// mWaitTime.
    /// </summary>
    private void InternalApplicationFocus(bool value)
    {
        Log("Application focus: " + value.ToString(), false);
        mWaitTime = Time.time;
    }

#endregion

    /// <summary>
    /// With timeStamp, the entry gets " - " and Time.time appended, e.g. "Begin Initialization -
    /// 3.2". Without it, the entry is indented by three spaces so it reads as a detail under the
    /// previous stamped entry.
    /// </summary>
    public void Log(string log, bool timeStamp = true)
    {
        if (timeStamp == true)
        {
            InitLog.Add(log + " - " + Time.time.ToString());
        }
        else
        {
            InitLog.Add("   " + log);
        }
    }
    #region Full Init

    /// <summary>
    /// Runs the three phases strictly one after another, polling each completion flag once per
    /// frame and checking mFailed after each. IntroText is loaded first because the phase labels
    /// shown here are looked up from it in the current language.
    /// </summary>
    private IEnumerator FullInitialization()
    {
        LoadIntroCSVFile();

        mLoadScreen.SetPhase(CSVManager.Get("IntroText","intro_initSys",CSVManager.Language));
        
        StartCoroutine(InitializePhase());

        while (mInitializePhaseComplete == false)
        {
            yield return null;
        }

        // A failure stops the chain here, before the next phase label is shown.
        if (mFailed == true) { yield break; }

        mLoadScreen.SetPhase(CSVManager.Get("IntroText","intro_download",CSVManager.Language));
        
        StartCoroutine(DownloadDataPhase());

        while (mDownloadDataPhaseComplete == false)
        {
            yield return null;
        }

        if (mFailed == true) { yield break; }

        mLoadScreen.SetPhase(CSVManager.Get("IntroText","intro_starting",CSVManager.Language));

        StartCoroutine(StartUpPhase());

        while (mStartUpPhaseComplete == false)
        {
            yield return null;
        }
        if (mFailed == true) { yield break; }

        InitializeNotifications();

        Log("FULL GAME INITIALIZATION COMPLETE", true);

        // Set before the remaining calls so that Update can react on the next frame. The calls
        // below still run in this same frame.
        mInitComplete = true;

        ChallengeManager.Start();
        // Game text, tutorial text and the envelope and quote tables are loaded only after every
        // phase has passed.
        LoadCSVFiles();
        HandleTelemetry();
        Signal.Send(SigType.InitailizationComplete);
    }

    /// <summary>
    /// The intro screen's phase labels and the failure dialog text are read from IntroText. A
    /// missing file only logs a warning.
    /// </summary>
    private void LoadIntroCSVFile()
    {
        if (!CSVManager.ResourceAdd("IntroText", "IntroText"))
            Debug.LogWarning("[CSVLoad]: Unable to load csvfile: IntroText from PDP or Resources");
    }

    /// <summary>
    /// Only logs the current version; DownloadOtherData calls it before queuing the downloads.
    /// </summary>
    private void DownloadCSVFiles()
    {
        Debug.LogWarning("[InitManager]: VersionControl: " + VersionControl.Version);
   

    }

    /// <summary>
    /// GameText and Tutorials go through ResourceAdd and only warn on failure. Envelopes and Quotes
    /// are read by LoadCSV from the CSV folder under Data.PDP_PATH, and no result is checked.
    /// </summary>
    private void LoadCSVFiles()
    {
        string path = (Data.PDP_PATH + "GameData/Files/CSV/");
        if (!CSVManager.ResourceAdd("GameText", "GameText"))
            Debug.LogWarning("[CSVLoad]: Unable to load csvfile: GameText from PDP or Resources");
        if (!CSVManager.ResourceAdd("Tutorials", "Tutorials"))
            Debug.LogWarning("[CSVLoad]: Unable to load csvfile: Tutorial from PDP or Resources");
        
        CSVManager.LoadCSV(path, "Envelopes"); 
        CSVManager.LoadCSV(path, "Quotes");
    }

    /// <summary>
    /// first_launch_date is reported once: the saved first launch date if the save has one,
    /// otherwise the current time. made_purchase and lifetime_purchases are reported together only
    /// the first time a positive lifetime count is seen, so this method does not refresh the count
    /// later. The stored values are then read back from Tracking and logged as a summary.
    /// </summary>
    private void HandleTelemetry()
    {
        if (!Tracking.Contains("first_launch_date") && SaveUtils.HasFirstLaunchDate())
        {
            Tracking.Report("first_launch_date", "date", SaveUtils.GetFirstLaunchDate().ToString());
        }
        else if (!Tracking.Contains("first_launch_date"))
        {
            Tracking.Report("first_launch_date", "date", System.DateTime.Now.ToString());
        }
        if (!Tracking.Contains("made_purchase") && SaveUtils.LifeTimePurchaseCount() > 0)
        {
            Tracking.Report("made_purchase", "value", bool.TrueString);
            Tracking.Report("lifetime_purchases", "count", SaveUtils.LifeTimePurchaseCount().ToString());
        }
        StringBuilder sb = new StringBuilder();
        sb.Append("[Telementry]: Current local data ---------- \n");
        System.DateTime fLD = Tracking.DataTime("first_launch_date", "date");
        sb.Append("---- First Launch Data: " + fLD.ToShortDateString() + " Time: " + fLD.ToShortTimeString() + "\n");
        bool made_purchase = Tracking.Bool("made_purchase", "value");
        sb.Append("---- Has Made Purchase: " + made_purchase.ToString() + "\n");
        if (made_purchase)
        {
            sb.Append("---- LifeTime Purchases: " + Tracking.Int("lifetime_purchases", "count") + "\n");
        }
        Debug.LogWarning(sb.ToString());
    }

    /// <summary>
    /// Callback for AccountManager.LogIn. It logs the outcome and marks the login finished either
    /// way.
    /// </summary>
    void LogInComplete(bool success)
    {
        if (success == true)
        {
            Log("Log In to RED Server was Successful", true);
        }
        else
        {
            Log("Log In to RED Server Failed", true);
        }
        mLogInComplete = true;
    }
    #endregion

    #region Full ShutDown
    public void FullShutDown()
    {
        
    }
    #endregion

    #region Initialize Phase
    /// <summary>
    /// Signature of the subsystem Initialize methods passed to InitSystem; true means the subsystem
    /// came up.
    /// </summary>
    private delegate bool InitDelegate();

    /// <summary>
    /// Runs four groups in fixed order: accounts and login, data and resources, communications,
    /// then audio and visuals. Each group runs as its own coroutine, polled through its flag,
    /// before Game is initialized. A group that fails returns without setting its flag.
    /// FullInitialization's wait is ended instead by FailInitialize setting
    /// mInitializePhaseComplete.
    /// </summary>
    private IEnumerator InitializePhase()
    {
        Log("Begin Initialization", true);
        yield return null;
        // Progress takes an increment, not a total. This call, and each passing InitSystem, adds
        // one point.
        mLoadScreen.Progress(1);

        StartCoroutine(InitializeAccounts());
        while (mLogInComplete == false)
        {
            yield return null;
        }

        StartCoroutine(InitializeDataAndResouces());
        while (mDataAndResourcesInitialized == false)
        {
            yield return null;
        }

        StartCoroutine(InitializeCommunicationSystems());
        while (mCommunicationSystemsInitialized == false)
        {
            yield return null;
        }

        StartCoroutine(InitializeAVSystems());
        while (mAVSystemsInitialized == false)
        {
            yield return null;
        }

        if (!InitSystem(Game.Instance.Initialize, "Game", "0001"))
        {
            yield break;
        }

        yield return null;

        //need to have a chance in case account manager ends
        while (mLogInComplete == false)
        {
            if (mCurrentLoginPoints < mTotalLoginPoints)
            {
                mCurrentLoginPoints += 0.05f;
                mLoadScreen.Progress(0.05f);
            }
            yield return null;
        }

        // Tops up whatever remains so the login wait always contributes exactly mTotalLoginPoints.
        // For example, after 70 frames 3.5 points were added, so 6.5 are added here.
        if (mCurrentLoginPoints < mTotalLoginPoints)
        {
            mLoadScreen.Progress(mTotalLoginPoints - mCurrentLoginPoints);
        }
        mLoadScreen.Progress(1);
        Log("--- INITIALIZE PHASE COMPLETE ---", true);
        mInitializePhaseComplete = true;

    }

    /// <summary>
    /// Progress budget for the login wait. mCurrentLoginPoints counts how much of it has been
    /// added.
    /// </summary>
    private float mTotalLoginPoints = 10.0f;
    private float mCurrentLoginPoints = 0.0f;

    /// <summary>
    /// Checks that SaveLoadManager exists, initializes AccountManager with code 0003, then starts
    /// the login with LogInComplete as its callback. If SaveLoadManager is null, it logs an error
    /// and ends without starting the login or calling FailInitialize, so mLogInComplete stays
    /// false.
    /// </summary>
    private IEnumerator InitializeAccounts()
    {
        if (SaveLoadManager.Instance == null)
        {
            Debug.LogError("[InitManager]: SaveLoadManager is null");
            yield break;
        }
        yield return null;

        if (!InitSystem(AccountManager.Instance.Initialize, "Account Manager", "0003"))
        {
            yield break;
        }

        yield return null;

        AccountManager.Instance.LogIn(false, LogInComplete);

        yield return null;
    }

    private bool mDataAndResourcesInitialized = false;

    /// <summary>
    /// Initializes the data, resource, refresh, time keeper and manifest managers in that order,
    /// with codes 0004 to 0007 and 0009, yielding a frame between each. The flag is reset at the
    /// start and set only after all five pass. ManifestManager is initialized here, ahead of
    /// ParseManifestData's call to its DownloadManifest.
    /// </summary>
    private IEnumerator InitializeDataAndResouces()
    {
        Logger.Log("Initializing Data and Resources.");

        mDataAndResourcesInitialized = false;

        if (!InitSystem(DataManager.Instance.Initialize, "Data Manager", "0004"))
        {
            yield break;
        }
        yield return null;

        if (!InitSystem(ResourceManager.Instance.Initialize, "Resource Manager", "0005"))
        {
            yield break;
        }

        yield return null;

        if (!InitSystem(RefreshManager.Instance.Init, "Refresh Manager", "0006"))
        {
            yield break;
        }

        yield return null;

        if (!InitSystem(TimeKeeper.Initialize, "Time Keeper", "0007"))
        {
            yield break;
        }

        yield return null;

        if (!InitSystem(ManifestManager.Instance.Initialize, "ManifestManager", "0009"))
        {
            yield break;
        }

        yield return null;

        mDataAndResourcesInitialized = true;
    }

    private bool mCommunicationSystemsInitialized = false;

    /// <summary>
    /// Brings up signals, input, the job queue, rate-app, Facebook, leaderboard, telemetry and
    /// lives, in that order. JobQueue is initialized here, before StartDownloadData and
    /// FinishDownloadData queue jobs on it.
    /// </summary>
    private IEnumerator InitializeCommunicationSystems()
    {
        Logger.Log("Initializing Communications systems.");

        mCommunicationSystemsInitialized = false;

        if (!InitSystem(Signal.Initialize, "Signal System", "0010"))
        {
            yield break;
        }

        yield return null;

        if (!InitSystem(InputManager.Instance.Initialize, "Input Manager", "0011"))
        {
            yield break;
        }

        if (!InitSystem(JobQueue.Instance.Initialize, "Job Queue", "0012"))
        {
            yield break;
        }

        if (!InitSystem(RateAppManager.Instance.Initialize, "Rate App Manager", "0013"))
        {
            yield break;
        }

        yield return null;

        if (!InitSystem(FacebookManager.Instance.Initialize, "Facebook Manager", "0014"))
        {
            yield break;
        }

        yield return null;



        // The leaderboard is initialized directly rather than through InitSystem. Its failure path
        // is repeated inline with code 0022, and its success adds no progress point.
        if (!Leaderboard.LeaderboardManager.Initialize())
        {
            Log("Failed - Leaderboard Manager Initialize", true);
            mErrorCode = "0022";
            FailInitialize();
            yield break;
        }
        yield return null;

        if (!InitSystem(TelemetryManager.Initialize, "Telemetry Manager", "0015"))
        {
            yield break;
        }

        yield return null;

        if (!InitSystem(LifeManager.Instance.Initialize, "Life Manager", "0017"))
        {
            yield break;
        }

        yield return null;

        mCommunicationSystemsInitialized = true;

    }
    private bool mAVSystemsInitialized = false;

    /// <summary>
    /// Audio, music, VFX and Spine animation managers, codes 0018 to 0021. The flag is set only
    /// after all four pass.
    /// </summary>
    private IEnumerator InitializeAVSystems()
    {
        mAVSystemsInitialized = false;

        if (!InitSystem(AudioManager.Instance.Initialize, "Audio Manager", "0018"))
        {
            yield break;
        }

        if (!InitSystem(MusicManager.Instance.Initialize, "Music Manager", "0019"))
        {
            yield break;
        }

        yield return null;

        if (!InitSystem(VFXEffectManager.Instance.Initialize, "VFX Manager", "0020"))
        {
            yield break;
        }

        yield return null;

        if (!InitSystem(SpineAnimManager.Instance.Initialize, "SpineAnim Manager", "0021"))
        {
            yield break;
        }

        yield return null;

        mAVSystemsInitialized = true;
    }

    /// <summary>
    /// Calls init once. On success, it logs "Passed" and adds one progress point. On failure, it
    /// stores the code, logs, calls FailInitialize and returns false so the caller can yield break.
    /// "0000" is used only when a caller passes no code.
    /// </summary>
    private bool InitSystem(InitDelegate init, string name, string code = "0000")
    {
        
        if (init() == true)
        {
            Log("Passed - " + name + " Initialize", true);
        }
        else
        {
            mErrorCode = code;
            Log("Failed - " + name + " Initialize", true);
            FailInitialize();
            return false;
        }

        mLoadScreen.Progress(1);
        return true;
    }

#endregion

    #region Download Phase

    /// <summary>
    /// Runs the manifest download, then the branch choice, then the per-type downloads. mFailed is
    /// checked only after the last of these.
    /// </summary>
    private IEnumerator DownloadDataPhase()
    {
        // Core Data MUST be downloaded before others
        mCoreDataDownloaded = false;
        StartCoroutine(ParseManifestData());

        while (mCoreDataDownloaded == false)
        {
            yield return null;
        }
        mBranchesChosen = false;
        StartCoroutine(ChooseBranches());

        while (mBranchesChosen == false)
        {
            yield return null;
        }

        StartCoroutine(DownloadOtherData());

        while (mOtherDataDownloaded == false)
        {
            yield return null;
        }
        if (mFailed == true) { yield break; }

        mDownloadDataPhaseComplete = true;

        Log("--- DOWNLOAD PHASE COMPLETE ---", true);
        yield return null;
    }

    #region Download Core
    /// <summary>
    /// Starts the manifest download with FinishManifest as its callback and polls the flag that
    /// callback sets. The callback sets it whether the download succeeded or failed, so a failed
    /// manifest does not stop initialization.
    /// </summary>
    private IEnumerator ParseManifestData()
    {
        Logger.Log("Start Manifest Download: " + Time.time.ToString(), 1);
        mManifestDataDownloaded = false;

        ManifestManager.Instance.DownloadManifest(FinishManifest);

        while (mManifestDataDownloaded == false)
        {
            yield return null;
        }

        mLoadScreen.Progress(1);
        yield return null;

        mCoreDataDownloaded = true;
    }

    /// <summary>
    /// For each data type in DataManager.Branches, shows a ChooseBranchDialog and waits until that
    /// dialog's callback removes the type from mBranchResolves before moving on. Only one dialog is
    /// open at a time, in the fixed order Assets through Notifications. toCheck is a snapshot, so
    /// removals made by the callbacks do not change which types are prompted. Listed types with no
    /// block here, such as Language, are never prompted. An empty Branches list finishes
    /// immediately.
    /// </summary>
    private IEnumerator ChooseBranches()
    {
        mBranchResolves = new HashSet<DataType>(DataManager.Instance.Branches);

        HashSet<DataType> toCheck = new HashSet<DataType>(mBranchResolves);
        if (toCheck.Contains(DataType.Assets))
        {

            // The callback given to SetData is the only thing that ends the wait below; there is
            // no timeout.
            DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog", (ChooseBranchController cbd) =>
            {
                cbd.SetData(DataType.Assets, () => { mBranchResolves.Remove(DataType.Assets); });
            });

            while (mBranchResolves.Contains(DataType.Assets))
            {
                yield return null;
            }
        }

        if (toCheck.Contains(DataType.Levels))
        {

            DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog", (ChooseBranchController cbd) =>
            {
                cbd.SetData(DataType.Levels, () => { mBranchResolves.Remove(DataType.Levels); });
            });

            while (mBranchResolves.Contains(DataType.Levels))
            {
                yield return null;
            }

        }

        if (toCheck.Contains(DataType.Content))
        {

            DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog", (ChooseBranchController cbd) =>
            {
                cbd.SetData(DataType.Content, () => { mBranchResolves.Remove(DataType.Content); });
            });

            while (mBranchResolves.Contains(DataType.Content))
            {
                yield return null;
            }
        }

        if (toCheck.Contains(DataType.Phrases))
        {

            DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog", (ChooseBranchController cbd) =>
            {
                cbd.SetData(DataType.Phrases, () => { mBranchResolves.Remove(DataType.Phrases); });
            });

            while (mBranchResolves.Contains(DataType.Phrases))
            {
                yield return null;
            }
        }

        if (toCheck.Contains(DataType.Store))
        {

            DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog", (ChooseBranchController cbd) =>
            {
                cbd.SetData(DataType.Store, () => { mBranchResolves.Remove(DataType.Store); });
            });

            while (mBranchResolves.Contains(DataType.Store))
            {
                yield return null;
            }
        }

        if (toCheck.Contains(DataType.Shop))
        {

            DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog", (ChooseBranchController cbd) =>
            {
                cbd.SetData(DataType.Shop, () => { mBranchResolves.Remove(DataType.Shop); });
            });

            while (mBranchResolves.Contains(DataType.Shop))
            {
                yield return null;
            }
        }

                if (toCheck.Contains(DataType.Rate))
                {

                    DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog", (ChooseBranchController cbd) =>
                    {
                        cbd.SetData(DataType.Rate, () => { mBranchResolves.Remove(DataType.Rate); });
                    });

                    while (mBranchResolves.Contains(DataType.Rate))
                    {
                        yield return null;
                    }
                }

        if (toCheck.Contains(DataType.Tutorials))
        {

            DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog", (ChooseBranchController cbd) =>
            {
                cbd.SetData(DataType.Tutorials, () => { mBranchResolves.Remove(DataType.Tutorials); });
            });

            while (mBranchResolves.Contains(DataType.Tutorials))
            {
                yield return null;
            }
        }

        if (toCheck.Contains(DataType.Episodes))
        {

            DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog", (ChooseBranchController cbd) =>
            {
                cbd.SetData(DataType.Episodes, () => { mBranchResolves.Remove(DataType.Episodes); });
            });

            while (mBranchResolves.Contains(DataType.Episodes))
            {
                yield return null;
            }
        }
                
                if (toCheck.Contains(DataType.Retention))
                {
                    
                    DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog", (ChooseBranchController cbd) =>
                    {
                        cbd.SetData(DataType.Retention, () => { mBranchResolves.Remove(DataType.Retention); });
                    });
                    
                    while (mBranchResolves.Contains(DataType.Retention))
                    {
                        yield return null;
                    }
                }
                        if (toCheck.Contains(DataType.Tuning))
                        {
                            
                            DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog", (ChooseBranchController cbd) =>
                                                                               {
                                                                                cbd.SetData(DataType.Tuning, () => { mBranchResolves.Remove(DataType.Tuning); });
                                                                               });
                            
                            while (mBranchResolves.Contains(DataType.Tuning))
                            {
                                yield return null;
                            }
                        }
                                if (toCheck.Contains(DataType.Likes))
                                {
                                    
                                    DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog", (ChooseBranchController cbd) =>
                                                                                       {
                                                                                        cbd.SetData(DataType.Likes, () => { mBranchResolves.Remove(DataType.Likes); });
                                                                                       });
                                    
                                    while (mBranchResolves.Contains(DataType.Likes))
                                    {
                                        yield return null;
                                    }
                                }
                                        if (toCheck.Contains(DataType.Rewards))
                                        {
                                            
                                            DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog", (ChooseBranchController cbd) =>
                                                                                               {
                                                                                                cbd.SetData(DataType.Rewards, () => { mBranchResolves.Remove(DataType.Rewards); });
                                                                                               });
                                            
                                            while (mBranchResolves.Contains(DataType.Rewards))
                                            {
                                                yield return null;
                                            }
                                        }
                                                if (toCheck.Contains(DataType.Notifications))
                                                {
                                                    
                                                    DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog", (ChooseBranchController cbd) =>
                                                                                                       {
                                                                                                        cbd.SetData(DataType.Notifications, () => { mBranchResolves.Remove(DataType.Notifications); });
                                                                                                       });
                                                    
                                                    while (mBranchResolves.Contains(DataType.Notifications))
                                                    {
                                                        yield return null;
                                                    }
                                                }
        // Reached only after every prompted type has been resolved.
        mBranchesChosen = true;
    }
#endregion

    #region Download Other
    /// <summary>
    /// Queues a download for all fifteen types, then waits in 0.1 s steps until each one reports
    /// back, with a timeout path and a local-storage fallback. Types skipped for lack of network
    /// are loaded immediately inside StartDownloadData.
    /// </summary>
    private IEnumerator DownloadOtherData()
    {
        DownloadCSVFiles();

        mOtherDataDownloaded = false;

        mUpToDateTypes.Clear();

        StartDownloadData<AssetsData>(DataType.Assets);
        StartDownloadData<LevelsData>(DataType.Levels);
        StartDownloadData<ContentData>(DataType.Content);
        StartDownloadData<PhrasesData>(DataType.Phrases);
        StartDownloadData<StoreData>(DataType.Store);
        StartDownloadData<ShopData>(DataType.Shop);
                StartDownloadData<RateData>(DataType.Rate);
        StartDownloadData<TutorialsData>(DataType.Tutorials);
        StartDownloadData<EpisodesData>(DataType.Episodes);
                StartDownloadData<RetentionData>(DataType.Retention);
                StartDownloadData<TuningData>(DataType.Tuning);
                StartDownloadData<LikesData>(DataType.Likes);
        StartDownloadData<RewardsData>(DataType.Rewards);        
        StartDownloadData<NotificationsData>(DataType.Notifications);
        StartDownloadData<LanguageDataFile>(DataType.Language);

        // Progress budget spent at 0.1 per 0.1 s step, so the bar keeps moving for up to about 12
        // seconds of waiting. For example, if downloads finish after 30 steps, 3 points have been
        // given and the remaining 9 are added near the end.
        float downloadingPoints = 12f;
        bool timedOut = false;
        bool forceProceed = false;
        float startDownloadTime = TimeKeeper.GameSeconds;
        float timeOutTime = TimeKeeper.GameSeconds;
        // Wait for all downloads to finish
        while (DataDownloads.Count > 0)
        {
            // One of these gets to move the progress bar
            if (downloadingPoints > 0)
            {
                mLoadScreen.Progress(.1f);
                downloadingPoints -= .1f;
            }

            // Time out first.
            if (!timedOut && (TimeKeeper.GameSeconds - startDownloadTime > 15.0f))
            {
                Log("All Downloads Timed Out! Canceling Remaining Downloads.", true);
                // After 15 game seconds, asks DataManager to kill all downloads and starts a
                // second clock for them to wind down.
                DataManager.Instance.KillDataDownloads();
                timeOutTime = TimeKeeper.GameSeconds;
                timedOut = true;
            }

            // Forcefully push through
            if (timedOut && (TimeKeeper.GameSeconds - timeOutTime > 5))
            {
                Logger.Log("Canceled Downloads Could not Wrap Up!", 3, LogTag.Init);
                Log(DataDownloads.Count + " Canceled Downloads Could not Wrap Up!. Force Continue...", true);
                // Five seconds after the timeout, abandons whatever is still pending by clearing
                // the set, which ends the loop. forceProceed makes the missing types load from
                // local storage below.
                DataDownloads.Clear();
                forceProceed = true;
            }

            // WaitForSeconds uses scaled time, while the timeouts above measure
            // TimeKeeper.GameSeconds.
            yield return new WaitForSeconds(0.1f);
        }

        mLoadScreen.Progress(1f);

        // All the data SHOULD be loaded from disk.
        mInitDataAllClear = true;

        // Start up timeout
        float loadFromResourcesStartTime = TimeKeeper.GameSeconds;

        // If we reached here by force, load the data from Resources forcefully
        if (forceProceed)
        {
            mInitDataAllClear = false;
            // On failure, FailInitialize is called with 0023, but this coroutine still runs to its
            // end and sets mOtherDataDownloaded. DownloadDataPhase then sees mFailed.
            bool result = LoadAllMissingData();
            if (!result)
            {
                Log("Unable to Load all Initialization data from Resources.", true);
                mErrorCode = "0023";
                FailInitialize();
            }

            mInitDataAllClear = true;
        }

        // try and find it in Resources based on current source just in case
        while (!mInitDataAllClear)
        {
            // Fails with code 0024 if the flag is still clear after 5 game seconds, and sets it so
            // the loop ends.
            if (TimeKeeper.GameSeconds - loadFromResourcesStartTime > 5)
            {
                Log("Loading all Initialization data from Resources Timed Out", true);
                mErrorCode = "0024";
                FailInitialize();
                mInitDataAllClear = true;
            }

            yield return null;
        }

        // Resets CancelAllValue on DataManager's download utility once this batch is over.
        DataManager.Instance.DownloadUtil.CancelAllValue = false;
        
        // Adds whatever part of the 12-point download budget was not spent in the wait loop.
        mLoadScreen.Progress(downloadingPoints);

        mUpToDateTypes.Clear();

        mOtherDataDownloaded = true;
    }
    #endregion

    #region Download Helpers
    /// <summary>
    /// Manifest callback. It logs either outcome, prints the manifest data and sets the flag
    /// regardless of success.
    /// </summary>
    private void FinishManifest(bool success)
    {
        if (success == true)
        {
            Logger.Log("[InitManager]: Mainfest Download Complete!", 1, LogTag.Data);
            Log("Mainfest Download Complete!", true);
        }
        else
        {
            Logger.Log("[InitManager]: Mainfest Download Failed!", 2, LogTag.Data);
            Log("Mainfest Download Failed!", true);
        }
        ManifestManager.Instance.PrintManifestData();

        mManifestDataDownloaded = true;
    }

    /// <summary>
    /// If the network failed recently or is unreachable, the type is loaded from local storage at
    /// once, logged with its version and source, and given half a point; it never enters
    /// DataDownloads. Otherwise the type is added to DataDownloads on this thread before the
    /// background job is queued, so the wait loop already counts it as pending before it can
    /// finish. The job then calls DownloadData&lt;T&gt; with FinishDownloadData as its callback.
    /// </summary>
    private void StartDownloadData<T>(DataType type, bool chooseBranch = false) where T : DataFile
    {
        // Just get what's in PDP or Local and skip the rest
        if (NetworkTest.NormalFailedRecently || Application.internetReachability == NetworkReachability.NotReachable)
        {
            Log("Failed - Network Failed Already. Skipped Download of " + type.ToString(), true);
            LoadDataFromLocal(type);
            Log("Loaded " + type.ToString() + " Data - Version: " + DataManager.Instance.GetDataVersion(type) + " - Source: " + DataManager.Instance.GetDataSource(type), true);
            mLoadScreen.Progress(.5f);
        }
        else
        {
            DataDownloads.Add(type);
            JobQueue.Instance.AddBackgroundJob(new DelegateJob(() =>
            {
                DataManager.Instance.DownloadData<T>(type, FinishDownloadData);
            }));
        }
    }

    /// <summary>
    /// Runs when DataManager reports a finished download. The work is moved into a main-thread job
    /// because the intro screen and other Unity objects are used only on the main thread. A failed
    /// download falls back to local storage. Either way, the type gives half a point and is removed
    /// from DataDownloads, so each of the fifteen types adds 0.5 whether it was downloaded, failed
    /// or skipped.
    /// </summary>
    private void FinishDownloadData(bool success, DataType type)
    {

        JobQueue.Instance.AddMainThreadJob(new DelegateJob(() =>
        {
            if (success == true)
            {
                int version = DataManager.Instance.GetDataVersion(type);
                DataSource source = DataManager.Instance.GetDataSource(type);

                if (mUpToDateTypes.Contains(type))
                {
                    Log("Current File Exists in PDP - " + type.ToString() + " Data - Version: " + version + " - Source: " + source, true);
                }
                else
                {
                    Log("Download Complete - " + type.ToString() + " Data - Version: " + version + " - Source: " + source, true);
                }
            }
            else
            {
                Log("Download Failed - " + type.ToString() + " Data", true);
                LoadDataFromLocal(type);
                Log("Loaded " + type.ToString() + " Data - Version: " + DataManager.Instance.GetDataVersion(type) + " - Source: " + DataManager.Instance.GetDataSource(type), true);
            }

            mLoadScreen.Progress(.5F);

            lock (mLock)
            {
                DataDownloads.Remove(type);
            }
        }), true);
    }
    #endregion

    #region File Loading
    private void LoadLocalData(DataType type)
    {
    }

    /// <summary>
    /// Used after a forced proceed. For each listed type that DataManager has no data for, it loads
    /// from local storage, skipping Language, for which LoadDataFromLocal has no loader. It returns
    /// false at the first type that cannot be loaded. It returns true when every type is present or
    /// was loaded, including when the list is empty.
    /// </summary>
    public bool LoadAllMissingData()
    {
        for (int i = 0; i < mInitDataTypes.Count; i++)
        {
            DataType type = mInitDataTypes[i];

            if (!DataManager.Instance.HasData(type))
            {
                if(type == DataType.Language)
                {
                    continue;
                }

                Log("Force Loading " + type.ToString() + " Data from Local", true);
                if (!LoadDataFromLocal(type))
                {
                    Logger.Log("Unable to get " + type + " Data from Local", 3, LogTag.Init);
                    Log("Unable to get " + type + " Data from Local", true);
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Maps each enum value to its concrete DataFile type for LoadLocalData&lt;T&gt;. Types with no
    /// case, including Language, return true without loading anything.
    /// </summary>
    private bool LoadDataFromLocal(DataType type)
    {
        switch (type)
        {
            case DataType.Assets:
                return DataManager.Instance.LoadLocalData<AssetsData>(DataType.Assets);
            case DataType.Content:
                return DataManager.Instance.LoadLocalData<ContentData>(DataType.Content);
            case DataType.Levels:
                return DataManager.Instance.LoadLocalData<LevelsData>(DataType.Levels);
            case DataType.Phrases:
                return DataManager.Instance.LoadLocalData<PhrasesData>(DataType.Phrases);
            case DataType.Store:
                return DataManager.Instance.LoadLocalData<StoreData>(DataType.Store);
            case DataType.Shop:
                return DataManager.Instance.LoadLocalData<ShopData>(DataType.Shop);
                            case DataType.Rate:
                                return DataManager.Instance.LoadLocalData<RateData>(DataType.Rate);
            case DataType.Tutorials:
                return DataManager.Instance.LoadLocalData<TutorialsData>(DataType.Tutorials);
            case DataType.Episodes:
                return DataManager.Instance.LoadLocalData<EpisodesData>(DataType.Episodes);
                            case DataType.Retention:
                                return DataManager.Instance.LoadLocalData<RetentionData>(DataType.Retention);
                            case DataType.Tuning:
                                return DataManager.Instance.LoadLocalData<TuningData>(DataType.Tuning);
                            case DataType.Likes:
                                return DataManager.Instance.LoadLocalData<LikesData>(DataType.Likes);
            case DataType.Rewards:
                return DataManager.Instance.LoadLocalData<RewardsData>(DataType.Rewards);
            case DataType.Notifications:
                return DataManager.Instance.LoadLocalData<NotificationsData>(DataType.Notifications);                                
            default:
                return true;
        }
    }
    #endregion
    #endregion

    #region Start Up Phase
    public delegate bool StartUpDelegate();

    /// <summary>
    /// Runs the start-up jobs on the main thread in a fixed order, mostly one frame apart. Critical
    /// failures call FailInitialize, and non-critical ones are only logged. mFailed is checked
    /// after the episode manager and again after tutorials. A critical failure therefore still lets
    /// the jobs before the next check run.
    /// </summary>
    private IEnumerator StartUpPhase()
    {
        Logger.Log("Begin Start Up Phase.", 1, LogTag.Init);

        mStartUpPhaseComplete = false;

        // Load Core Data
        StartUpJob(Game.Instance.LoadCoreData, "LoadCoreData", true);
        
        yield return null;
        // Posts install data only when no earlier post was saved as successful and the account is
        // logged in; otherwise it is marked finished at once. Nothing in this phase waits for the
        // callback.
        if (!SaveUtils.GetSuccessfulAFPost() && AccountManager.Instance.IsLoggedIn)
        {
            AccountManager.Instance.PostAppsFlyerData(AppsFlyerCallback);
        }
        else
        {
            mAppsFlyerFinished = true;
        }

        // Setup Asset Bundle System
        if (AssetBundleManager.Instance.StartUp())
        {
            Log("Passed - Assets Startup", true);
        }
        else
        {
            Log("Failed - Assets Startup", true);
        }

        ChallengeManager.Init();

        // Start Up Level Manager
        StartUpJob(Game.Instance.Progress.StartUp, "Progress Manager", true);

        yield return null;
        StartUpJob(QuoteManager.Instance.StartUp, "Quote Manager", true);
        yield return null;

        StartUpJob(EpisodeManager.Instance.StartUp, "Episode Manager", false);
        yield return null;

        if (mFailed == true) { yield break; }

        // Sync Progress and Client Data

        bool success = Game.Instance.Progress.SyncServerProgress();
        if (success == false)
        {
            Log("Syncing Server Progress Failed StartUp but is not a critical. Continue Initialization.", true);
        }
        else
        {
            Log("Passed - Synching Server Progress StartUp", true);
        }

        mLoadScreen.Progress(1);
        yield return null;

        // No need to retry this here if it fails
        StartUpJob(Game.Instance.Progress.RefreshAllContent, "Refresh All Content", true);

        yield return null;

        // Start Up Inventory System
        StartUpJob(Inventory.Instance.StartUp, "Inventory", true);

        yield return null;

        StartUpJob(LifeManager.Instance.StartUp, "Life Manager", true);

        yield return null;

        // Start Up Store Manager
        StartUpJob(StoreManager.Instance.StartUp, "Store Manager", false);

        yield return null;

        StartUpJob(DailyLoginManager.Instance.Init, "DailyLogin", false);

        yield return null;


        StartUpJob(Game.Instance.Tutorials.StartUp, "Load Tutorials", false);

        yield return null;

        if (mFailed == true) { yield break; }

        // Yields the value returned by Game.Instance.StartUp. Unity's coroutine runner waits on
        // it, running it to completion if it is an IEnumerator, before this coroutine continues.
        yield return Game.Instance.StartUp(mLoadScreen);

        // Start Up Game here
        Log("Passed - Game StartUp", true);


            // This server-sync step is non-critical; its result is only logged.
            if (Game.Instance.ResolveWilliamWorkaround())
            {
                Log("Passed - Resolved other server syncs", true);
            }
            else
            {
                Log("Failed - Resolved other server syncs (non-critical)", true);
            }


        // The install-tracking controller and the rate-app setup are both non-critical; their
        // results are only logged.
        if (AppsFlyerContol.AppsFlyerController.StartUp())
        {
            Log("Passed - Apps Flyer Controller Instantiate", true);
        }
        else
        {
            Log("Failed - Apps Flyer Controller Failed to StartUp, but is not Critical.", true);

        }

        if (RateAppManager.Instance.Setup())
        {
            Log("Passed - RateApp Manager Instantiate", true);
        }
        else
        {
            Log("Failed - Rate App Manager Failed to StartUp, but is not Critical.", true);

        }

        // Set only when this coroutine reaches its end.
        mStartUpPhaseComplete = true;
    }

    /// <summary>
    /// Runs the action once. Success adds one progress point and failure adds none. All critical
    /// failures share code 0025, so the dialog cannot tell which job failed; the Unity error log
    /// names the job. Non-critical failures only log an error.
    /// </summary>
    private void StartUpJob(StartUpDelegate action, string jobName, bool critical = false)
    {
        bool result = action();
        if (result == false)
        {
            if (critical == true)
            {
                Debug.LogError(jobName + " Failed StartUp - Initialization Cannot continue.");
                mErrorCode = "0025";
                FailInitialize();
            }
            else
            {
                Debug.LogError(jobName + "Failed StartUp, but is not a critical. Continue Initialization");
            }
        }
        else
        {
            mLoadScreen.Progress(1);
        }
    }

    /// <summary>
    /// Saving success makes later launches skip the post, given the check in StartUpPhase. The
    /// finished flag is set whatever the outcome.
    /// </summary>
    private void AppsFlyerCallback(bool success)
    {
        if(success)
        {
            SaveUtils.SetSuccessfulAFPost(true);
        }
        mAppsFlyerFinished = true;
    }

    /// <summary>
    /// Runs after the start-up phase. Any exception is caught and logged with its details, and
    /// initialization still completes.
    /// </summary>
    private void InitializeNotifications()
    {
        try
        {
            NotificationManager.Instance.Initialize();
            Log("Notifications Manager StartUp - Passed", true);
        }
        catch (System.Exception e)
        {
            Logger.Log("Notificaitons Initialization Failed.\n" + e.ToString(), 3, LogTag.Default);
            Log("Notifications Manager StartUp - Failed\n" + e.ToString(), true);
        }
        
    }
    #endregion

    #region FailInitialization

    /// <summary>
    /// Builds the dialog text from the localized init_fail string, the account string, ":" and the
    /// current progress. When a code is set, "\n0x" and the code are added; for example, code
    /// "0025" ends the text with a new line and "0x0025".
    /// </summary>
    private void FailDialogSetup(GenericDialogController ctrl)
    {
        string alertText = CSVManager.Get("IntroText", "init_fail", CSVManager.Language) + GameUtils.AccountString() + ":" + mLoadScreen.GetProgress();
        if (!string.IsNullOrEmpty(mErrorCode))
        {
            alertText = alertText + "\n0x" + mErrorCode;
        }
        ctrl.SetData(alertText, null, true);
    }

    /// <summary>
    /// Marks the failure, releases the initialize-phase wait, shows the failure dialog and prints
    /// the log. It does not stop any coroutine itself; callers yield break after calling it.
    /// </summary>
    private void FailInitialize()
    {
        Logger.Log("FAILED INITIALIZATION", 3, LogTag.Default);
        mFailed = true;
        mInitializePhaseComplete = true;

        DialogManager.Instance.Show<GenericDialogController>("GenericDialog", FailDialogSetup);
        PrintLog();
    }
    #endregion

    #region Helper Functions

    /// <summary>
    /// Lists the same fifteen types, in the same order, that DownloadOtherData queues. The list is
    /// cleared first so a repeated StartInit does not add duplicates.
    /// </summary>
    private void LoadInitDataTypes()
    {
        mInitDataTypes.Clear();

        mInitDataTypes.Add(DataType.Assets);
        mInitDataTypes.Add(DataType.Levels);
        mInitDataTypes.Add(DataType.Content);
        mInitDataTypes.Add(DataType.Phrases);
        mInitDataTypes.Add(DataType.Store);
        mInitDataTypes.Add(DataType.Shop);
                mInitDataTypes.Add(DataType.Rate);
        mInitDataTypes.Add(DataType.Tutorials);
        mInitDataTypes.Add(DataType.Episodes);
                mInitDataTypes.Add(DataType.Retention);
                mInitDataTypes.Add(DataType.Tuning);
                mInitDataTypes.Add(DataType.Likes);
        mInitDataTypes.Add(DataType.Rewards);        
        mInitDataTypes.Add(DataType.Notifications);
        mInitDataTypes.Add(DataType.Language);
        
    }

    /// <summary>
    /// Writes InitLog one entry per line at level 1 under the Init tag. Both Update on completion
    /// and FailInitialize call it.
    /// </summary>
    private void PrintLog()
    {
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < InitLog.Count; i++)
        {
            builder.AppendLine(InitLog[i]);
        }
        Logger.Log("INIT LOG:\n" + builder.ToString(), 1, LogTag.Init);
    }

    /// <summary>
    /// Returns the same joined text that PrintLog writes, without logging it.
    /// </summary>
    public string GetLog()
    {
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < InitLog.Count; i++)
        {
            builder.AppendLine(InitLog[i]);
        }
        return builder.ToString();
    }
    #endregion
}
