/*
 * Runs a tiered challenge event: it finds the open event, fetches that event's asset bundle and
 * data JSON, and keeps the player's per-tier, per-level progress in a local save file, all behind
 * one lazily created static instance. Init starts two background loads, the saved progress and the
 * downloaded event list, and a shared counter lets whichever finishes last decide what still has
 * to be downloaded. Start then loads the bundle and event data from disk and reshapes the saved
 * progress to match the event. Afterwards EventUnlocked, EventComplete and RewardComplete move a
 * level through OPEN, COMPLETE and on to the next TIMED level or tier, saving after each step.
 */
using ChallengeEvent;

using Pathfinding.Serialization.JsonFx;

using Stores;

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

using UnityEngine;

using Debug = UnityEngine.Debug;

/// <summary>
/// Every public static member calls Instance() before touching _instance, so no caller sees a null
/// instance.
/// </summary>
public class ChallengeManager
{
    #region Singleton
    /// <summary>
    /// Null when no event is open. It is also cleared when the asset bundle is missing, when the
    /// event data can't be read, or when GetAsset finds no bundle, so IsOpen turns false after any
    /// of these.
    /// </summary>
    public static ChallengeEvent.EventInfo EventInfo
    {
        get { Instance(); return _instance._eventInfo; }
    }

    public static ChallengeEvent.EventData EventData
    {
        get { Instance(); return _instance._eventData; }
    }

    /// <summary>
    /// Player progress parsed from LocalEvent.json. LoadLocalData makes it non-null before it reads
    /// the file.
    /// </summary>
    public static ChallengeEvent.LocalEventData Local
    {
        get { Instance(); return _instance._localData; }
    }

    /// <summary>
    /// Level, PhraseID and Board are only written together by SetupLevelDetails.
    /// </summary>
    public static LevelData Level
    {
        get { Instance(); return _instance._levelData; }
    }

    public static long PhraseID
    {
        get { Instance(); return _instance._phraseID; }
    }

    public static string Board
    {
        get { Instance(); return _instance._boardData; }
    }

    /// <summary>
    /// Write-only. While it is unset, RewardComplete changes nothing, and EventComplete still
    /// updates and saves progress but sends no notifications.
    /// </summary>
    public static IChallengeEventInterface EventInterface
    {
        set { Instance(); _instance._challengeEvent = value; }
    }   

    private static ChallengeManager _instance;

    private static void Instance()
    {
        if (_instance != null)
            return;

        _instance = new ChallengeManager();
    }

    /// <summary>
    /// All three folders sit under persistentDataPath, including the one named StreamingAssets that
    /// receives the downloaded bundle.
    /// </summary>
    private ChallengeManager()
    {
        _dataDirectory = Application.persistentDataPath + @"/GameData";
        _saveDirectory = Application.persistentDataPath + @"/GameSave";
        _streamingDirectory = Application.persistentDataPath + @"/StreamingAssets";
    }
    #endregion

    #region Init
    /// <summary>
    /// Call before Start. Start reads what these background loads set and wrote, and while
    /// _eventInfo is still null its bundle and local-data steps return early.
    /// </summary>
    public static void Init()
    {
        Instance();
        _instance.CacheFiles();
    }

    public static void Start()
    {
        Instance();
        _instance.LoadFiles();
    }
    #endregion

    #region Debug
    #endregion

    #region Public Static Methods
    /// <summary>
    /// LoadEventList sets _eventList to null before parsing, so this logs an error and returns
    /// false until the list has been read.
    /// </summary>
    public static bool IsOpen()
    {
        Instance();
        if (_instance._eventList == null)
        {
            Debug.LogError("[ChallengeEvent]: Event List is null");
            return false;
        }
        else
        {
            return _instance._eventInfo != null;
        }
    }

    /// <summary>
    /// Clones the banner prefab that LoadPrefabs (run by Init) loaded.
    /// </summary>
    public static EventBannerObject CreateBanner()
    {
        Instance();
        return UnityEngine.Object.Instantiate(_instance._bannerObject);
    }

    /// <summary>
    /// Returns without doing anything if the transition dialog can't be shown or is already
    /// leaving, so a second request doesn't retarget a transition in progress.
    /// </summary>
    public static void TransitionTo(ScreenTransitionController.NextState state)
    {
        var controller = (ScreenTransitionController)DialogManager.Instance.Show("ScreenTransition", null);
        if (controller == null || controller.IsExiting)
        {
            Debug.LogWarning("[Controller]: is null or exiting already");
            return;
        }
        controller.SetNextState(state, -1, null);
    }

    /// <summary>
    /// Same guard as TransitionTo, with the target fixed to the Event state.
    /// </summary>
    public static void TransitionToEvent()
    {
        var controller = (ScreenTransitionController)DialogManager.Instance.Show("ScreenTransition", null);
        if (controller == null || controller.IsExiting)
        {
            Debug.LogWarning("[Controller]: is null or exiting already");
            return;
        }
        controller.SetNextState(ScreenTransitionController.NextState.Event, -1, null);
    }

    public static void SetUpPreGameDialog(PreGameController ctrl)
    {
        Instance();
        // The second argument is true only when a Game exists and has a current level.
        ctrl.SetUpForEvent(_instance._levelData, Game.IsNull == false && Game.Instance.CurrentLevel != null);
    }

    public static void ShowEvent()
    {
        Instance();
        _instance.ShowEvent(true);
    }

    public static void HideEvent()
    {
        Instance();
        _instance.ShowEvent(false);
    }

    public static void RemoveEvent()
    {
        Instance();
        _instance.DestroyEvent();
    }

    /// <summary>
    /// The level, board string and phrase id are stored as given, with no checks.
    /// </summary>
    public static void SetupLevelDetails(LevelData level, string map, long phrase)
    {
        Instance();
        _instance._levelData = level;
        _instance._boardData = map;
        _instance._phraseID = phrase;
    }

    /// <summary>
    /// Returns false before local data or tiers are built. Otherwise tierIndex must be within
    /// TiersData.
    /// </summary>
    public static bool IsTierPrizeAlreadyOpen(int tierIndex)
    {
        Instance();
        if (_instance._localData == null)
            return false;
        else if (_instance._localData.TiersData == null)
            return false;
        else
            return _instance._localData.TiersData[tierIndex].RewardUnlocked;
    }

    public static void RewardComplete()
    {
        Instance();
        _instance.InternalCompleteReward();
    }

    public static void EventComplete()
    {
        Instance();
        _instance.InternalCompleteEvent();
    }

    public static void EventUnlocked()
    {
        Instance();
        _instance.InternalEventUnlock();
    }

    /// <summary>
    /// With no bundle loaded this also clears _eventInfo, so the event is treated as closed from
    /// then on. A missing asset is logged and returned as null.
    /// </summary>
    public static T GetAsset<T>(string name) where T : UnityEngine.Object
    {
        Instance();

        if (_instance._assetBundle == null)
        {
            _instance._eventInfo = null;
            return null;
        }

        T test = _instance._assetBundle.LoadAsset<T>(name);

        if (test == null)
        {
            Debug.LogError("[ChallengeEvent]: Asset:" + name + " returned null");
        }

        return test;
    }

    public static UnityEngine.Sprite GetSprite(RCRID item)
    {
        Instance();
        return _instance.GetRewardSprite(item);
    }
    #endregion

    #region Path

    /// <summary>
    /// Each value's integer is its slot in _pathSprites. END_RIGHT_CURVE_END must stay last because
    /// LoadPrefabs sizes the array from it (8 slots).
    /// </summary>
    public enum PathState
    {
        START, LEFT_CURVE,
        RIGHT_CURVE_START, RIGHT_CURVE_END,
        END_START, END_LEFT_CURVE,
        END_RIGHT_CURVE_START, END_RIGHT_CURVE_END
    };

    /// <summary>
    /// Returns null before LoadPrefabs has run. A slot can also be null if its sprite failed to
    /// load.
    /// </summary>
    public static Sprite GetPathSprite(PathState path)
    {
        Instance();
        return _instance._pathSprites == null ? null : _instance._pathSprites[(int)path];
    }

    #endregion

    #region Private Methods
    /// <summary>
    /// The first call, even one that hides, builds the view from the prefab under the dialog UI
    /// parent and runs Initialize then Setup. Later calls reuse that view and only Enter or Exit.
    /// </summary>
    private void ShowEvent(bool show)
    {
        if (_eventView == null)
        {
            _eventView = UnityEngine.Object.Instantiate(_eventObject);
            _eventView.name = "ChallengeEvent";
            _eventView.transform.SetParent(DialogManager.Instance.UIParent, false);
            _eventView.transform.localPosition = Vector3.zero;
            _eventView.Initialize();
            _eventView.Setup();
        }

        if (show)
            _eventView.Enter();
        else
            _eventView.Exit();
    }

    /// <summary>
    /// Clearing the reference makes the next ShowEvent build a new view.
    /// </summary>
    private void DestroyEvent()
    {
        if (_eventView == null)
            return;

        UnityEngine.Object.Destroy(_eventView.gameObject);
        _eventView = null;
    }

    /// <summary>
    /// Marks the current tier's prize as taken and moves to the next tier. With TierSize 3: from
    /// tier 0 it goes to tier 1 and times level CurrentLevel there; from tier 2, since 2+1 &gt;= 3,
    /// it wraps to tier 0 and times no level.
    /// </summary>
    private void InternalCompleteReward()
    {
        // Returns with no change and no save when no event interface is set.
        if (_challengeEvent == null)
            return;

        // After InternalCompleteEvent finishes a tier, CurrentLevel is 0, so the level timed below
        // is the first level of the new tier.
        _localData.TiersData[_localData.CurrentTier].RewardUnlocked = true;
        _localData.PrizeReady = false;

        if (_localData.CurrentTier + 1 >= _eventData.TierSize)
        {
            _localData.CurrentTier = 0;
        }
        else
        {
            _localData.CurrentTier += 1;
            _localData.TiersData[_localData.CurrentTier].LevelStates[_localData.CurrentLevel] = EventObject.State.TIMED;
            _challengeEvent.SetEventState(_localData.CurrentTier, _localData.CurrentLevel, EventObject.State.TIMED);
        }

        SaveLocalData();
    }

    /// <summary>
    /// Marks the current level COMPLETE, then moves to the next level or, after a tier's last
    /// level, sets PrizeReady. The tier itself only advances in InternalCompleteReward.
    /// </summary>
    private void InternalCompleteEvent()
    {
        _localData.TiersData[_localData.CurrentTier].LevelStates[_localData.CurrentLevel] = EventObject.State.COMPLETE;

        if (_challengeEvent != null)
        {
            _challengeEvent.SetEventState(_localData.CurrentTier, _localData.CurrentLevel, EventObject.State.COMPLETE);
            _challengeEvent.EventComplete();
        }

        // With LevelCount 4: from level 1 it moves to level 2 and sets it TIMED; from level 3,
        // since 3+1 >= 4, the level resets to 0 and PrizeReady is set.
        if (_localData.CurrentLevel + 1 >= _eventData.Tiers[_localData.CurrentTier].LevelCount)
        {
            _localData.CurrentLevel = 0;
            _localData.PrizeReady = true;
        }
        else
        {
            _localData.CurrentLevel += 1;
            _localData.TiersData[_localData.CurrentTier].LevelStates[_localData.CurrentLevel] = EventObject.State.TIMED;

            if (_challengeEvent != null)
            {
                _challengeEvent.SetEventState(_localData.CurrentTier, _localData.CurrentLevel, EventObject.State.TIMED);
            }
        }

        // The gate time is the current local time plus the Days, Hours and Minutes of the level
        // that is now current. At 10:00, with 1 day, 2 hours and 30 minutes, the gate is 12:30 the
        // next day.
        DateTime newTime = DateTime.Now;
        newTime = newTime.AddDays(_eventData.Tiers[_localData.CurrentTier].Levels[_localData.CurrentLevel].Days);
        newTime = newTime.AddHours(_eventData.Tiers[_localData.CurrentTier].Levels[_localData.CurrentLevel].Hours);
        newTime = newTime.AddMinutes(_eventData.Tiers[_localData.CurrentTier].Levels[_localData.CurrentLevel].Minutes);

        Debug.LogWarning("New Gate Time @:" + newTime.ToString());

        _localData.GateTime = newTime;

        if (_challengeEvent != null)
        {
            _challengeEvent.UpdateGateTime(newTime);
        }        

        SaveLocalData();
    }

    /// <summary>
    /// Opens the current level and saves. It changes no other level or the gate time.
    /// </summary>
    private void InternalEventUnlock()
    {
        _localData.TiersData[_localData.CurrentTier].LevelStates[_localData.CurrentLevel] = EventObject.State.OPEN;
        SaveLocalData();
    }

    /// <summary>
    /// Maps a reward id to a sprite under Resources/Game/Sprites. None, Life, Gem and any unlisted
    /// id return null without a log. Several ids share an image, such as both hint rewards, both
    /// star rewards and both infinite-lives rewards.
    /// </summary>
    private UnityEngine.Sprite GetRewardSprite(RCRID reward)
    {
        UnityEngine.Sprite sprite = null;

        switch (reward)
        {
            case RCRID.None:
                break;
            case RCRID.Life:
                break;
            case RCRID.Gem:
                break;
            case RCRID.PowerUpBreak:
                sprite = UnityEngine.Resources.Load<UnityEngine.Sprite>("Game/Sprites/Booster_Break");
                if (sprite == null)
                    Debug.LogError("[ChallengeEvent]: Reward sprite returned null for item: " + reward);
                break;
            case RCRID.PowerUpSwap:
                sprite = UnityEngine.Resources.Load<UnityEngine.Sprite>("Game/Sprites/Booster_Swap");
                if (sprite == null)
                    Debug.LogError("[ChallengeEvent]: Reward sprite returned null for item: " + reward);
                break;
            case RCRID.PowerUpStar:
                sprite = UnityEngine.Resources.Load<UnityEngine.Sprite>("Game/Sprites/Booster_StarFall");
                if (sprite == null)
                    Debug.LogError("[ChallengeEvent]: Reward sprite returned null for item: " + reward);
                break;
            case RCRID.PowerUpDrag:
                sprite = UnityEngine.Resources.Load<UnityEngine.Sprite>("Game/Sprites/Booster_Drag");
                if (sprite == null)
                    Debug.LogError("[ChallengeEvent]: Reward sprite returned null for item: " + reward);
                break;
            case RCRID.PowerUpGuess:
                sprite = UnityEngine.Resources.Load<UnityEngine.Sprite>("Game/Sprites/Booster_Hint");
                if (sprite == null)
                    Debug.LogError("[ChallengeEvent]: Reward sprite returned null for item: " + reward);
                break;
            case RCRID.SolvePowerUpHint:
                sprite = UnityEngine.Resources.Load<UnityEngine.Sprite>("Game/Sprites/Booster_Hint");
                if (sprite == null)
                    Debug.LogError("[ChallengeEvent]: Reward sprite returned null for item: " + reward);
                break;
            case RCRID.PGPurge:
                sprite = UnityEngine.Resources.Load<UnityEngine.Sprite>("Game/Sprites/Booster_Butterfly");
                if (sprite == null)
                    Debug.LogError("[ChallengeEvent]: Reward sprite returned null for item: " + reward);
                break;
            case RCRID.PGStar:
                sprite = UnityEngine.Resources.Load<UnityEngine.Sprite>("Game/Sprites/Booster_StarFall");
                if (sprite == null)
                    Debug.LogError("[ChallengeEvent]: Reward sprite returned null for item: " + reward);
                break;
            case RCRID.PGBomb:
                sprite = UnityEngine.Resources.Load<UnityEngine.Sprite>("Game/Sprites/Booster_Sunflower");
                if (sprite == null)
                    Debug.LogError("[ChallengeEvent]: Reward sprite returned null for item: " + reward);
                break;
            case RCRID.PGLineClear:
                sprite = UnityEngine.Resources.Load<UnityEngine.Sprite>("Game/Sprites/Booster_Lilly");
                if (sprite == null)
                    Debug.LogError("[ChallengeEvent]: Reward sprite returned null for item: " + reward);
                break;
            case RCRID.InfiniteLifeHours:
                sprite = UnityEngine.Resources.Load<UnityEngine.Sprite>("Game/Sprites/ShopInfLivesImg");
                if (sprite == null)
                    Debug.LogError("[ChallengeEvent]: Reward sprite returned null for item: " + reward);
                break;
            case RCRID.NewId19: //newId19 is actually Infinite Lives in whole orientation
                sprite = UnityEngine.Resources.Load<UnityEngine.Sprite>("Game/Sprites/ShopInfLivesImg");
                if (sprite == null)
                    Debug.LogError("[ChallengeEvent]: Reward sprite returned null for item: " + reward);
                break;
            default:
                break;
        }

        return sprite;
    }
    #endregion

    #region Loading Methods
    /// <summary>
    /// The counter is set to 2 before either load starts, because either could finish at once.
    /// LoadLocalData and LoadEventList each decrement it, and the one that brings it to 0 runs
    /// CacheAssetbundleAndEventData.
    /// </summary>
    private void CacheFiles()
    {
        LoadPrefabs();

        _requests = 2;
        LoadLocalData();
        DownloadEventList();
    }

    /// <summary>
    /// Runs on the thread-pool task that finished last. It downloads only what Start will need:
    /// both files when the event changed, otherwise only whichever is missing.
    /// </summary>
    void CacheAssetbundleAndEventData()
    {
        if (_eventInfo == null || _localData == null)
        {
            Debug.LogWarning("[ChallengeEvent]: Event is null (maybe not open) or localdata is null (shouldnt be)");
            return;
        }

        // A different open event means saved progress belongs to an old event. It is cleared here
        // but not saved; the later CheckAndSetLocalData sees the null TiersData, rebuilds it and
        // saves.
        if (_eventInfo.Name != _localData.EventName)
        {
            Debug.LogWarning("[ChallengeEvent]: Info and local do not match, refresh");

            ClearLocalData();

            // The bundle file name on the server is "android_" plus the event's bundle name.
            DownloadAssetBundle(_streamingDirectory + @"/" + ASSETBUNDLE_NAME,
                                _eventInfo.Name,
                                "android_" + _eventInfo.AssetBundle);

            DownloadEventDataJson(_dataDirectory + @"/ChallengeEventData.json",
                                  _eventInfo.Name,
                                  _eventInfo.JsonFile);

            return;
        }

        if (AssetBundleManager.Instance.Contains(ASSETBUNDLE_NAME) == false)
        {
            Debug.LogWarning("[ChallengeEvent]: Downloading assetbundle, manager does not contain");
            DownloadAssetBundle(_streamingDirectory + @"/" + ASSETBUNDLE_NAME, _eventInfo.Name, "android_" + _eventInfo.AssetBundle);
        }

        if (FileExits(_dataDirectory, "ChallengeEventData.json") == false)
        {
            Debug.LogWarning("[ChallengeEvent]: Downloading eventdata, does not exist");
            DownloadEventDataJson(_dataDirectory + @"/ChallengeEventData.json", _eventInfo.Name, _eventInfo.JsonFile);
        }
    }

    /// <summary>
    /// ASSETBUNDLE_NAME is used both as the download's file name and as the key for looking the
    /// bundle up in AssetBundleManager.
    /// </summary>
    private const string ASSETBUNDLE_NAME = "ChallengeEventAssets.unity3d";
    private IChallengeEventInterface _challengeEvent;
    private AssetBundle _assetBundle;
    private ChallengeEventObject _eventView;

    private string _dataDirectory;
    private string _saveDirectory;
    private string _streamingDirectory;

    private EventList _eventList;
    private EventInfo _eventInfo;
    private EventData _eventData;
    private LevelData _levelData;
    private LocalEventData _localData;
    private long _phraseID;
    private string _boardData;

    /// <summary>
    /// Order matters. LoadAssetBundle and LoadEventData may each clear _eventInfo, and
    /// CheckAndSetLocalData then returns early, so progress is never reshaped against a missing
    /// bundle or missing event data.
    /// </summary>
    void LoadFiles()
    {
        LoadAssetBundle();
        LoadEventData();
        CheckAndSetLocalData();
    }

    bool FileExits(string directory, string file)
    {
        string path = directory + @"/" + file;
        return File.Exists(path);
    }

    /// <summary>
    /// A bundle loaded once is kept for the rest of the session. If the manager lacks the bundle,
    /// _eventInfo is cleared so the event counts as closed.
    /// </summary>
    void LoadAssetBundle()
    {
        if (_assetBundle != null)
            return;

        if (_eventInfo == null)
            return;

        if (AssetBundleManager.Instance.Contains(ASSETBUNDLE_NAME) == false)
        {
            Debug.LogError("[ChallengeEvent]: Assetbundle for event: " + _eventInfo.Name + " not downloaded");
            _eventInfo = null;
            return;
        }

        _assetBundle = AssetBundleManager.Instance.GetLocalAssetBundle(ASSETBUNDLE_NAME);
    }

    /// <summary>
    /// Fetches URL + "ChallengeEvents/&lt;event&gt;/&lt;bundle lowercased&gt;.unity3d". The file is
    /// written to _streamingDirectory/ChallengeEventAssets.unity3d; saveLocation is used for the
    /// log and for the delete after an error.
    /// </summary>
    void DownloadAssetBundle(string saveLocation, string eventName, string bundleName)
    {
        Debug.LogWarning("[DownloadAssetBundle]: Event:" + eventName + " -Bundle:" + bundleName + " -Save@:" + saveLocation);
        using (WebClient assetbundle = new WebClient())
        {
            var url = new Uri(Globals.URL + "ChallengeEvents/" + eventName + "/" + bundleName.ToLower() + ".unity3d");
            assetbundle.DownloadFileCompleted += (object sender, System.ComponentModel.AsyncCompletedEventArgs e) =>
            {
                if (e.Error != null)
                {
                    Debug.LogError("[ChallengeEvent]: Unable to download Assetbundle\n" + e.Error.ToString());
                    // Deletes whatever was written, so a failed download doesn't leave a file at
                    // that path.
                    File.Delete(saveLocation);
                    return;
                }
                if (e.Cancelled)
                {
                    Debug.LogError("[ChallengeEvent]: Unable to download AssetBundle cancelled");
                    return;
                }

                Debug.LogWarning("[ChallengeEvent]: AssetBundle downloaded");
            };

            assetbundle.DownloadFileAsync(url, _streamingDirectory + @"/" + ASSETBUNDLE_NAME);            
        }
    }

    private ChallengeEventObject _eventObject;
    private EventBannerObject _bannerObject;
    private UnityEngine.Sprite[] _pathSprites;
    /// <summary>
    /// Loads the event and banner prefabs and one path sprite per PathState. A state with no file
    /// name is logged and its slot stays null.
    /// </summary>
    void LoadPrefabs()
    {
        _eventObject = UnityEngine.Resources.Load<ChallengeEventObject>("ChallengeEvent/ChallengeEventObject");
        _bannerObject = UnityEngine.Resources.Load<EventBannerObject>("ChallengeEvent/ChallengeEventBanner");

        _pathSprites = new UnityEngine.Sprite[(int)PathState.END_RIGHT_CURVE_END + 1];

        string sPath = "ChallengeEvent/PathImages/";
        for (int i = 0; i <= (int)PathState.END_RIGHT_CURVE_END; i++)
        {
            string file = GetPathSpriteName((PathState)i);
            if (String.IsNullOrEmpty(file))
            {
                Debug.LogError("[ChallengeManager]: Sprite is null for path: " + i);
                continue;
            }
            _pathSprites[i] = UnityEngine.Resources.Load<UnityEngine.Sprite>(sPath + file);
        }
    }

    /// <summary>
    /// The END states don't map to the file numbers in enum order: END_START is 00,
    /// END_RIGHT_CURVE_END 01, END_RIGHT_CURVE_START 02 and END_LEFT_CURVE 03.
    /// </summary>
    string GetPathSpriteName(PathState state)
    {
        switch (state)
        {
            case PathState.START:
                return "pathStart";
            case PathState.LEFT_CURVE:
                return "pathLeftCurve";
            case PathState.RIGHT_CURVE_START:
                return "pathRightCurveStart";
            case PathState.RIGHT_CURVE_END:
                return "pathRightCurveEnd";
            case PathState.END_START:
                return "pathEnd_00";
            case PathState.END_LEFT_CURVE:
                return "pathEnd_03";
            case PathState.END_RIGHT_CURVE_START:
                return "pathEnd_02";
            case PathState.END_RIGHT_CURVE_END:
                return "pathEnd_01";
        }

        return null;
    }

    #endregion

    #region LocalData

    /// <summary>
    /// Reshapes saved progress to the event data's layout: TierSize tiers, each holding LevelCount
    /// level states, with new entries LOCKED. It then makes sure one level is playable, and saves
    /// only if something changed.
    /// </summary>
    void CheckAndSetLocalData()
    {
        if (_eventInfo == null)
            return;

        bool save = false;

        if (_eventInfo.Name != _localData.EventName)
        {
            save = true;
            _localData.EventName = _eventInfo.Name;
        }

        // Null tiers, as after ClearLocalData, are rebuilt in full with every level LOCKED.
        if (_localData.TiersData == null)
        {
            save = true;

            for (int ti = 0; ti < _eventData.TierSize; ti++)
            {
                LocalTierData newTier = new LocalTierData();
                for (int le = 0; le < _eventData.Tiers[ti].LevelCount; le++)
                {
                    newTier.AddState(EventObject.State.LOCKED);
                }
                _localData.AddTier(newTier);
            }
        }
        else if (_localData.TiersData.Length != _eventData.TierSize)
        {
            save = true;

            // Adds only the missing tiers. With 2 saved tiers and TierSize 4, tiers 2 and 3 are
            // added with LevelCount LOCKED states each.
            if (_eventData.TierSize > _localData.TiersData.Length)
            {
                for (int ti = 0; ti < _eventData.TierSize; ti++)
                {
                    if (ti < _localData.TiersData.Length)
                        continue;

                    LocalTierData newTier = new LocalTierData();
                    for (int le = 0; le < _eventData.Tiers[ti].LevelCount; le++)
                    {
                        newTier.AddState(EventObject.State.LOCKED);
                    }
                    _localData.AddTier(newTier);
                }
            }
            else
            {
                while (_localData.TiersData.Length > _eventData.TierSize)
                {
                    _localData.RemoveTier();
                }
            }
        }

        // This pass also covers tiers that already existed, whose level arrays may be null or
        // sized for an older layout.
        for (int ti = 0; ti < _eventData.TierSize; ti++)
        {
            if (_localData.TiersData[ti].LevelStates == null)
            {
                save = true;

                for (int le = 0; le < _eventData.Tiers[ti].LevelCount; le++)
                {
                    _localData.TiersData[ti].AddState(EventObject.State.LOCKED);
                }
            }
            else if (_localData.TiersData[ti].LevelStates.Length != _eventData.Tiers[ti].LevelCount)
            {
                save = true;

                if (_eventData.Tiers[ti].LevelCount > _localData.TiersData[ti].LevelStates.Length)
                {
                    for (int le = 0; le < _eventData.Tiers[ti].LevelCount; le++)
                    {
                        if (le < _localData.TiersData[ti].LevelStates.Length)
                            continue;

                        _localData.TiersData[ti].AddState(EventObject.State.LOCKED);
                    }
                }
                else
                {
                    while (_localData.TiersData[ti].LevelStates.Length > _eventData.Tiers[ti].LevelCount)
                    {
                        _localData.TiersData[ti].RemoveState();
                    }
                }
            }
        }

        // Uses |= so that a save already needed from reshaping is kept when no level has to be
        // unlocked.
        save |= CheckLevelPlayable();

        if (save)
        {
            SaveLocalData();
        }
        else
        {
            Debug.LogWarning("[ChallengeEvent]: Local data matches event data\nCurrent Progress: Tier" +
                _localData.CurrentTier + " Level:" + _localData.CurrentLevel);
        }
    }

    /// <summary>
    /// Returns false with no change when any level is OPEN or TIMED. Otherwise it times the last
    /// LOCKED level found right after a COMPLETE one, a state that carries across tier boundaries,
    /// and falls back to tier 0, level 0 when there is none. For tier 0 = [COMPLETE, COMPLETE,
    /// LOCKED, LOCKED], level 2 is timed. Returns true when it changes data.
    /// </summary>
    bool CheckLevelPlayable()
    {
        bool found = false;
        int tier = 0;
        int level = 0;
        EventObject.State lastState = EventObject.State.LOCKED;
        for (int ti = 0; ti < _localData.TiersData.Length; ti++)
        {
            for (int le = 0; le < _localData.TiersData[ti].LevelStates.Length; le++)
            {
                if (_localData.TiersData[ti].LevelStates[le] == EventObject.State.OPEN ||
                    _localData.TiersData[ti].LevelStates[le] == EventObject.State.TIMED)
                {
                    found = true;
                    // Breaks only the inner loop. The outer loop keeps scanning, but found is
                    // already true, so the result is false.
                    break;
                }

                if (_localData.TiersData[ti].LevelStates[le] == EventObject.State.COMPLETE)
                {
                    lastState = EventObject.State.COMPLETE;
                }
                else if (_localData.TiersData[ti].LevelStates[le] == EventObject.State.LOCKED &&
                         lastState == EventObject.State.COMPLETE)
                {
                    tier = ti;
                    level = le;
                    lastState = EventObject.State.LOCKED;
                }
            }
        }

        if (found)
            return false;

        Debug.LogWarning("[ChallengeEvent]: Unlocking Tier: " + tier + " Level: " + level);
        _localData.TiersData[tier].LevelStates[level] = EventObject.State.TIMED;
        return true;
    }

    /// <summary>
    /// Reads the save file on a background task. _localData starts as an empty object, so an absent
    /// file or a parse failure leaves default progress.
    /// </summary>
    void LoadLocalData()
    {
        Task.Run(() =>
        {
            _localData = new LocalEventData();
            try
            {
                if (Directory.Exists(_saveDirectory) == false ||
                    File.Exists(_saveDirectory + @"/LocalEvent.json") == false)
                    return;

                string json = File.ReadAllText(_saveDirectory + @"/LocalEvent.json");
                _localData = LocalEventData.ParseJson(json);
            }
            catch (Exception e)
            {
                Debug.LogError("[LocalData]: Failure parsing file\n" + e.ToString());
            }
            finally
            {
                // Runs from finally, so the early return for a missing file still counts down the
                // shared request counter.
                if (Interlocked.Decrement(ref _requests) == 0)
                {
                    CacheAssetbundleAndEventData();
                }
            }
        });
    }

    /// <summary>
    /// Writes on a background task, serializing _localData as it stands when the task runs. The
    /// folder is created on the first save.
    /// </summary>
    void SaveLocalData()
    {
        Task.Run(() =>
        {
            if (Directory.Exists(_saveDirectory) == false)
                Directory.CreateDirectory(_saveDirectory);

            File.WriteAllText(_saveDirectory + @"/LocalEvent.json", _localData.ToJson());
        });
    }

    /// <summary>
    /// Resets progress for a new event. The null TiersData makes CheckAndSetLocalData rebuild the
    /// tiers and save.
    /// </summary>
    void ClearLocalData(bool save = false)
    {
        _localData.EventName = "none";
        _localData.CurrentTier = 0;
        _localData.CurrentLevel = 0;
        _localData.PrizeReady = false;
        _localData.GateTime = DateTime.Now;
        _localData.TiersData = null;

        if (save)
            SaveLocalData();
    }
    #endregion

    #region EventList
    /// <summary>
    /// The callback calls LoadEventList whether or not the download succeeded. That keeps the
    /// two-request count balanced, and the last saved list is used when the download fails.
    /// </summary>
    void DownloadEventList()
    {
        Downloader.Instance.Download(Globals.URL + "ChallengeEvents/", "ChallengeEventList.json", (bool success, byte[] data) =>
        {
            if (success)
            {
                string directory = _dataDirectory + @"/Files/JSON";
                Directory.CreateDirectory(directory);
                File.WriteAllBytes(directory + @"/ChallengeEventList.json", data);
                Debug.LogWarning("[ChallengeEvent]: Event list successfully downloaded");
            }
            else
            {
                Debug.LogWarning("[ChallengeEvent]: Unable to download event list, local copy kept");
            }

            LoadEventList();
        });
    }

    /// <summary>
    /// The list is set to null before parsing, so IsOpen reports the event closed until this
    /// finishes. The open event is taken from the list's Open call.
    /// </summary>
    void LoadEventList()
    {
        _eventList = null;

        Task.Run(() =>
        {
            try
            {
                string directory = _dataDirectory + @"/Files/JSON";

                if (Directory.Exists(directory) == false || 
                    File.Exists(directory + @"/ChallengeEventList.json") == false)
                {
                    return;
                }

                string json = File.ReadAllText(directory + @"/ChallengeEventList.json");
                _eventList = EventList.ParseJson(json);

                if (_eventList.Open(out _eventInfo))
                {
                    Debug.LogWarning("[ChallengeEvent]: Event:" + _eventInfo.Name + " is open");
                }
            }
            catch (Exception e)
            {
                Debug.LogError("[EventList]: Failure to load\n" + e.ToString());
            }
            finally
            {
                // Decremented in finally, so a missing or bad list still lets
                // CacheAssetbundleAndEventData run, and that returns at once when _eventInfo is
                // null.
                if (Interlocked.Decrement(ref _requests) == 0)
                {
                    CacheAssetbundleAndEventData();
                }
            }            
        });
    }
    #endregion

    #region Event

    /// <summary>
    /// Reads on the calling thread. A missing file or parse error clears _eventInfo, which stops
    /// CheckAndSetLocalData from using _eventData.
    /// </summary>
    void LoadEventData()
    {
        try
        {
            if (Directory.Exists(_dataDirectory) == false ||
                File.Exists(_dataDirectory + @"/ChallengeEventData.json") == false)
            {
                Debug.LogWarning("[ChallengeEvent]: No file @:" + _dataDirectory + @"/ChallengeEventData.json");
                _eventInfo = null;
                return;
            }

            string json = File.ReadAllText(_dataDirectory + @"/ChallengeEventData.json");
            _eventData = EventData.ParseJson(json);

            Debug.LogWarning("[ChallengeEvent]: Event Data:" + _eventData.EventName + " loaded");
        }
        catch (Exception e)
        {
            Debug.LogError("[ChallengeEvent]: Unable to load event data\n" + e.ToString());
            _eventInfo = null;
        }
    }

    /// <summary>
    /// Fetches URL + "ChallengeEvents/&lt;event&gt;/&lt;jsonName&gt;" as text and writes it to
    /// saveLocation only on success. Start picks the file up on its next run.
    /// </summary>
    void DownloadEventDataJson(string saveLocation, string eventName, string jsonName)
    {
        Debug.LogWarning("[DownloadEventData]: Event:" + eventName + " -Json:" + jsonName + " -Save@:" + saveLocation);
        using (WebClient client = new WebClient())
        {
            var url = new Uri(Globals.URL + "ChallengeEvents/" + eventName + "/" + jsonName);

            client.DownloadStringCompleted += (object sender, DownloadStringCompletedEventArgs e) =>
            {
                if (e.Error != null)
                {
                    Debug.LogError("[ChallengeEvent]: Unable to download event data\n" + e.Error.ToString());
                    return;
                }
                if (e.Cancelled)
                {
                    Debug.LogError("[ChallengeEvent]: Unable to download event data cancelled");
                    return;
                }

                Debug.LogWarning("[ChallengeEvent]: Event data successfully downloaded");
                File.WriteAllText(saveLocation, e.Result);
            };

            client.DownloadStringAsync(url);
        }
    }
    #endregion

    #region Switch

    private string _json;

    /// <summary>
    /// Counts the initial loads still running; the two background tasks decrement it with
    /// Interlocked.
    /// </summary>
    private int _requests;

    #endregion
}
