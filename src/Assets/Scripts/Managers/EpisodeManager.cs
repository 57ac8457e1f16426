/*
 * StartUp reads the episode calendar, and ParseCurrentAndUpcoming picks the episode running today
 * and the next one to start. Only the running episode gets its details and levels loaded. Every
 * save and server key for an episode level comes from SaveKey, not from the level's list position.
 * Results are saved locally and sent to the profile as packed level scores, and a marathon failure
 * wipes them in both places. Showing the map loads the episode's scene and then offers either the
 * next level or the end reward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Episodes: limited-time level sets scheduled in EpisodesData (days since Jan 1st 2017 on the game's clock).
/// An episode level is saved under its episode index (schedule's LevelIndexOffset + level index, never below
/// Globals.EpisodeBaseOffset) like a map level. A marathon episode starts over when a level is failed.
/// </summary>
public class EpisodeManager
{
    private static EpisodeManager _instance;
    private EpisodesData mData;
    private Episode mCurrent;
    private Episode mUpcomming;

    public static EpisodeManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EpisodeManager();
            }
            return _instance;
        }
    }

    #region Properties
    public Episode Current
    {
        get { return mCurrent; }
    }

    public Episode Upcomming
    {
        get { return mUpcomming; }
    }

    public bool HasCurrentEpisode
    {
        // An episode counts only with details, at least one level and time left. A pack that gave
        // no levels leaves Levels empty and so disables the episode.
        get { return mCurrent != null && mCurrent.Data != null && mCurrent.Levels.Count > 0 && mCurrent.TimeUntilEnd > TimeSpan.Zero; }
    }

    public bool MarathonActive
    {
        get { return HasCurrentEpisode && mCurrent.Data.Type == EpisodeType.Marathon; }
    }

    /// <summary>
    /// The episode level to play: the first one not yet beaten (the last one once all are).
    /// </summary>
    public int SelectedLevelIndex
    {
        get
        {
            if (mCurrent == null) return -1;
            int index = 0;
            // Stops at the last level even when it is beaten, so the result never runs past the
            // list. With 5 levels and the first 2 scored, the loop stops at 2 and returns
            // SaveKey(2), a save index rather than a list position.
            while (index < mCurrent.Levels.Count - 1 && SaveUtils.GetLevelSaveData(SaveKey(index)).Score > 0)
            {
                index++;
            }
            return SaveKey(index);
        }
    }

    /// <summary>
    /// Every level of the current episode beaten.
    /// </summary>
    public bool IsComplete
    {
        // Both tests are needed: a scored last level is not enough unless every earlier level is
        // scored too, which SelectedLevelIndex reaching the last level shows.
        get { return mCurrent != null && SaveUtils.GetLevelSaveData(SaveKey(mCurrent.Levels.Count - 1)).Score > 0 && SelectedLevelIndex == SaveKey(mCurrent.Levels.Count - 1); }
    }

    private SaveLoadManager.SaveLoadField RewardCollected
    {
        // Kept per episode id in the static save file, apart from the level results that a
        // marathon failure clears.
        get { return SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("EpisodeRewards", true).GetSaveLoadField(mCurrent.Id.ToString(), true); }
    }

    public LevelData SelectedLevelData
    {
        get
        {
            if (mCurrent == null) return null;
            // Subtracting SaveKey(0) turns the save index back into a position in Levels.
            return mCurrent.GetLevelDataAtIndex(SelectedLevelIndex - SaveKey(0));
        }
    }

    public string CurrentEnvironmentScene
    {
        get
        {
            if (mCurrent != null && mCurrent.Data != null && !string.IsNullOrEmpty(mCurrent.Data.Settings))
            {
                return mCurrent.Data.Settings;
            }
            return GameUtils.GetBackgroundSceneNameForChapter(0);
        }
    }
    #endregion

    private int SaveKey(int index)
    {
        // Raises the schedule's offset to at least Globals.EpisodeBaseOffset and needs a current
        // episode. For example, with a base of 1000 and an offset of 400, level 3 saves under
        // 1003.
        return Mathf.Max(Globals.EpisodeBaseOffset, mCurrent.Schedule.LevelIndexOffset) + index;
    }

    #region Start Up
    public bool StartUp()
    {
        try
        {
            mData = DataManager.Instance.GetData<EpisodesData>(DataType.Episodes, AccessLevel.StartAtServer);
            ParseCurrentAndUpcoming();
        }
        catch (Exception e)
        {
            Logger.Log("[EpisodeManager]: Start up failed: " + e.Message, 3, LogTag.Init);
            return false;
        }
        return true;
    }

    public void ParseCurrentAndUpcoming()
    {
        mCurrent = null;
        mUpcomming = null;
        if (mData == null || mData.Calendar == null) return;

        // Days here are TimeKeeper.UtcDay values. If several entries contain today, the last one
        // in the calendar wins, and the upcoming episode is the earliest start after today.
        int today = TimeKeeper.UtcDay;
        EpisodeSchedule current = null;
        EpisodeSchedule next = null;
        for (int i = 0; i < mData.Calendar.Count; i++)
        {
            EpisodeSchedule schedule = mData.Calendar[i];
            if (schedule.ContainsDay(today))
            {
                current = schedule;
            }
            else if (schedule.StartDay > today && (next == null || schedule.StartDay < next.StartDay))
            {
                next = schedule;
            }
        }
        if (next != null)
        {
            mUpcomming = new Episode(next);
        }
        if (current != null)
        {
            mCurrent = LoadEpisode(current);
        }
    }

    private Episode LoadEpisode(EpisodeSchedule schedule)
    {
        Episode episode = new Episode(schedule);
        string detailsName = mData.GetLatestEpisodeDetailsName(episode.Id);
        // Details are loaded by the named entry when there is one, and otherwise by episode id and
        // its latest version.
        if (string.IsNullOrEmpty(detailsName))
        {
            episode.Data = DataManager.Instance.GetInstanceData<EpisodeDetailsData>(DataType.EpisodeDetails, episode.Id.ToString(), mData.GetLatestEpisodeVersion(episode.Id), AccessLevel.StartAtServer);
        }
        else
        {
            episode.Data = DataManager.Instance.GetInstanceData<EpisodeDetailsData>(DataType.EpisodeDetails, detailsName, AccessLevel.StartAtServer);
        }
        if (episode.Data == null)
        {
            Logger.Log("[EpisodeManager]: No details for episode " + episode.Id, 3, LogTag.Episodes);
            // Without details there is no current episode at all.
            return null;
        }
        string pack = episode.Data.LevelsPack;
        LevelsPackData levels = DataManager.Instance.GetInstanceData<LevelsPackData>(DataType.LevelsPack, pack, Game.Instance.GetLevelPackVersion(pack), AccessLevel.StartAtServer);
        if (levels != null && levels.LevelsList != null)
        {
            // A positive LevelCount trims the pack: asking 20 of a 15-level pack gives 15, while 0
            // or less takes the whole pack.
            int count = schedule.LevelCount > 0 ? Mathf.Min(schedule.LevelCount, levels.LevelsList.Count) : levels.LevelsList.Count;
            episode.Levels = levels.LevelsList.GetRange(0, count);
        }
        Logger.Log("[EpisodeManager]: Current episode " + episode.Id + " '" + episode.DisplayName + "' with " + episode.Levels.Count + " levels", 1, LogTag.Episodes);
        return episode;
    }

    public void CatastrophicFailure()
    {
        Logger.Log("[EpisodeManager]: Episode " + (mCurrent != null ? mCurrent.Id.ToString() : "?") + " assets failed, episode disabled.", 3, LogTag.Episodes);
        // Drops only the running episode; the upcoming one and the calendar data stay.
        mCurrent = null;
    }
    #endregion

    #region Levels
    public int GetLevelIndexFromId(long id)
    {
        if (mCurrent == null) return -1;
        int index = mCurrent.GetLevelIndexById(id);
        // Returns the level's save index, or -1 when the level is not in the current episode.
        return index < 0 ? -1 : SaveKey(index);
    }

    public long GetQuoteForLevelId(long levelId)
    {
        if (mCurrent == null || mData == null || mData.Pairs == null) return 0;
        int index = mCurrent.GetLevelIndexById(levelId);
        for (int i = 0; i < mData.Pairs.Count; i++)
        {
            // Pairs are matched on the episode id and the level's list position; 0 means no quote.
            if (mData.Pairs[i].EventId == mCurrent.Id && mData.Pairs[i].LevelIndex == index)
            {
                return mData.Pairs[i].QuoteId;
            }
        }
        return 0;
    }

    public void SaveLevelProgress(int index, int score, int stars, bool sync)
    {
        SaveUtils.SaveLevelResults(index, score, stars);
        if (sync)
        {
            int packed = 0;
            // Score takes 22 bits from bit 0 and stars take 2 bits from bit 22, so one profile
            // value carries both, and stars from 0 to 3 fit.
            BitUtil.SetBits(0, 22, score, ref packed);
            BitUtil.SetBits(22, 2, stars, ref packed);
            Dictionary<string, int> dirty = new Dictionary<string, int>();
            dirty.Add(index.ToString(), packed);
            AccountManager.Instance.PutProfileData(ProfileResponse.eInclude.LEVEL, dirty);
        }
    }

    /// <summary>
    /// A failed marathon level sends the player back to the marathon's first level.
    /// </summary>
    public void ProcessLevelFail()
    {
        if (!MarathonActive) return;
        Logger.Log("[EpisodeManager]: Marathon failed, progress reset.", 1, LogTag.Episodes);
        Dictionary<string, int> cleared = new Dictionary<string, int>();
        for (int i = 0; i < mCurrent.Levels.Count; i++)
        {
            // Levels without a results record are skipped both locally and in the server update.
            SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord(SaveKey(i) + "_Results", false);
            if (record == null) continue;
            record.GetSaveLoadField("Score", true).Integer = 0;
            record.GetSaveLoadField("Stars", true).Integer = 0;
            cleared.Add(SaveKey(i).ToString(), 0);
        }
        SaveLoadManager.Instance.RequestSave();
        // Zeros are sent for the same keys so that the server copy matches the reset.
        AccountManager.Instance.PutProfileData(ProfileResponse.eInclude.LEVEL, cleared);
    }

    /// <summary>
    /// Marathon progress lives on the device: scores the server still holds for levels reset here are cleared.
    /// </summary>
    public Dictionary<string, int> UpdateMarathonFromServer()
    {
        Dictionary<string, int> dirty = new Dictionary<string, int>();
        if (!MarathonActive || !AccountManager.Instance.HasProfileData || AccountManager.Instance.Login.profile.level_scores == null) return dirty;
        Dictionary<string, int> server = AccountManager.Instance.Login.profile.level_scores;
        for (int i = 0; i < mCurrent.Levels.Count; i++)
        {
            string key = SaveKey(i).ToString();
            int value;
            // Returns only keys with a server score above 0 and a local score of 0, each set to 0,
            // and leaves sending them to the caller. A server score of 800 for a level reset here
            // gives that key with 0.
            if (server.TryGetValue(key, out value) && value > 0 && SaveUtils.GetLevelSaveData(SaveKey(i)).Score == 0)
            {
                dirty.Add(key, 0);
            }
        }
        return dirty;
    }

    public void GiveEpisodeReward()
    {
        if (mCurrent == null || mCurrent.Data == null || mCurrent.Data.Prizes == null) return;
        SaveLoadManager.SaveLoadField collected = RewardCollected;
        // The flag is set before the goodies are given, so a second call gives nothing.
        if (collected.Boolean) return;
        collected.Boolean = true;
        for (int i = 0; i < mCurrent.Data.Prizes.Goodies.Count; i++)
        {
            RCR goodie = mCurrent.Data.Prizes.Goodies[i];
            Inventory.GiveBonusReward(goodie.ID, goodie.Quantity, ItemSource.Quest, "Episode" + mCurrent.Id);
        }
        SaveLoadManager.Instance.RequestSave();
    }

    public void SetUpPreGameDialog(PreGameController controller)
    {
        controller.SetUpForEpisode(SelectedLevelData, true);
    }
    #endregion

    #region Transitions
    public void ManageEpisodeMap(bool show, Action onLoad = null, Action onFail = null)
    {
        string scene = CurrentEnvironmentScene;
        if (show)
        {
            Game.Instance.SetState(GameState.Episode);
            DialogManager.Instance.Show("MapHUD");
            // The map is shown only after the scene has loaded, and onFail goes straight to the
            // scene load.
            SceneManager.Instance.LoadScene(scene, false, delegate
            {
                ShowEpisodeMap();
                if (onLoad != null) onLoad();
            }, onFail);
        }
        else
        {
            // Hiding unloads the scene named by the current settings and removes the HUD shown
            // with it.
            SceneManager.Instance.UnloadScene(scene);
            DialogManager.Instance.Remove("MapHUD");
        }
    }

    /// <summary>
    /// The episode map offers its levels in order: the next one to beat, or the episode's reward once all are beaten.
    /// </summary>
    private void ShowEpisodeMap()
    {
        if (!HasCurrentEpisode) return;
        if (!IsComplete)
        {
            DialogManager.Instance.Show<PreGameController>("PreGameDialog", delegate(PreGameController ctrl) { ctrl.SetUpForEpisode(SelectedLevelData, false); }, null);
        }
        else if (!RewardCollected.Boolean)
        {
            // Shown only while the reward is uncollected; after that the map opens with no dialog.
            DialogManager.Instance.Show("EpisodeRewardDialog");
        }
    }

    public void TransitionToEpisode()
    {
        ScreenTransitionController ctrl = (ScreenTransitionController)DialogManager.Instance.Show("ScreenTransition");
        // A transition already on its way out is left alone; otherwise it is pointed at the
        // episode id, or at -1 without a current episode.
        if (ctrl != null && !ctrl.IsExiting)
        {
            ctrl.SetNextState(ScreenTransitionController.NextState.Episode, mCurrent != null ? mCurrent.Id : -1);
        }
    }

    public void TransitionOut()
    {
        ScreenTransitionController ctrl = (ScreenTransitionController)DialogManager.Instance.Show("ScreenTransition");
        if (ctrl != null && !ctrl.IsExiting)
        {
            ProgressPoint marker = Game.Instance.Progress.CurrentPlayerMarker;
            // Returns to the map at the chapter of the player's marker, or at the current area
            // when there is no marker.
            ctrl.SetNextState(ScreenTransitionController.NextState.MapFromEpisode, marker != null ? marker.Chapter : Game.Instance.CurrentArea);
        }
    }
    #endregion
}
