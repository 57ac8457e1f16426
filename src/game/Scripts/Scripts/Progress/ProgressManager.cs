/*
 * Builds the player's route from the level sequence, the area list and the content packs, and
 * keeps it in step with the save. ReloadLevels first cuts the sequence into pies of six slices. It
 * then lays out one flat Markers list chapter by chapter: a start portal (not for the first
 * chapter), a progress marker before each slice's first level, the levels, and an end portal.
 * UpdateThemeChanges copies slice state from the save, then UpdateLevelChanges walks Markers in
 * order to set locks, completion, the goal marker and the player's marker. The save methods write
 * through SaveUtils and can push changed entries to the account profile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's way through the chapters: levels grouped into pies of six slices (one content pack each),
/// a progress marker opening each slice (where its theme is chosen), portals between chapters.
/// Built from the Levels and Content data files and the save file.
/// </summary>
public class ProgressManager
{
    /// <summary>
    /// The slice count per pie; it also sets where the next-slice step in UpdateLevelChanges and
    /// GetLastPieSlice wraps into the next pie.
    /// </summary>
    public const int SlicesPerPie = 6;
    /// <summary>
    /// Offset for progress marker ids, built as 1000 + pie * 6 + slice, so pie 2 slice 3 gets 1015;
    /// GetAreaOfSlice rebuilds the same id to find the marker.
    /// </summary>
    private const long ProgressMarkerBaseId = 1000;

    public ContentData Data;
    public List<Chapter> Chapters;
    public List<ProgressPie> Pies;
    public List<ProgressPoint> Markers;
    /// <summary>
    /// Level id to its 1-based place in the level sequence, filled by ReloadLevels; if an id
    /// appears twice in the sequence, its later place wins.
    /// </summary>
    public Dictionary<long, int> mLevelIdToUltOrder;

    /// <summary>
    /// Every marker by id; AddMarker assigns by key, so a later marker with an id already present
    /// replaces the entry here while Markers keeps both.
    /// </summary>
    private Dictionary<long, ProgressPoint> mMarkersById;
    /// <summary>
    /// Set only by UpdateLevelChanges: the first incomplete level or open goal marker, or the last
    /// level won when neither exists.
    /// </summary>
    private ProgressPoint mCurrentPlayerMarker;
    /// <summary>
    /// The marker that was current before the latest change, so the map can animate from it.
    /// </summary>
    private ProgressPoint mLastPlayerMarker;

    #region Properties
    public ProgressPoint CurrentPlayerMarker
    {
        get { return mCurrentPlayerMarker; }
    }

    public ProgressPoint LastPlayerMarker
    {
        // Until a change has been recorded, this falls back to the current marker.
        get { return mLastPlayerMarker != null ? mLastPlayerMarker : mCurrentPlayerMarker; }
    }

    public ProgressPie CurrentPie
    {
        get
        {
            if (Pies.Count == 0)
            {
                // With nothing built, a fresh empty pie is returned, so callers never get null.
                return new ProgressPie();
            }
            ProgressPoint point = mCurrentPlayerMarker != null ? mCurrentPlayerMarker : mLastPlayerMarker;
            // The pie index is clamped into range; with no player marker at all, the last pie is
            // used.
            int pie = point != null ? Mathf.Clamp(point.Pie, 0, Pies.Count - 1) : Pies.Count - 1;
            return Pies[pie];
        }
    }

    /// <summary>
    /// Returns the first incomplete level in marker order, or the last level if every level is
    /// complete, or -1 when there are no level markers.
    /// </summary>
    public long CurrentActiveLevel
    {
        get
        {
            long last = -1;
            for (int i = 0; i < Markers.Count; i++)
            {
                if (Markers[i].Type != MapMarkerType.Level) continue;
                last = Markers[i].Id;
                if (!Markers[i].Complete) return last;
            }
            return last;
        }
    }

    public long LastCompletedLevel
    {
        get
        {
            long saved = SaveUtils.LastCompletedLevelID();
            // A saved id of 0 counts as unset, and an id not in the current sequence is ignored;
            // the fallback is the last complete level in marker order, which need not be the one
            // won most recently.
            if (saved != 0 && mLevelIdToUltOrder.ContainsKey(saved)) return saved;
            long last = -1;
            for (int i = 0; i < Markers.Count; i++)
            {
                if (Markers[i].Type == MapMarkerType.Level && Markers[i].Complete) last = Markers[i].Id;
            }
            return last;
        }
    }
    #endregion

    #region Life Cycle
    /// <summary>
    /// Replaces every collection, so each ReloadLevels starts empty instead of appending; the
    /// player markers are left as they are.
    /// </summary>
    public void Initialize()
    {
        Chapters = new List<Chapter>();
        Pies = new List<ProgressPie>();
        Markers = new List<ProgressPoint>();
        mLevelIdToUltOrder = new Dictionary<long, int>();
        mMarkersById = new Dictionary<long, ProgressPoint>();
    }

    /// <summary>
    /// Any exception while building is logged and reported as false, so a caller can go on without
    /// progress data.
    /// </summary>
    public bool StartUp()
    {
        try
        {
            ReloadLevels();
        }
        catch (Exception e)
        {
            Logger.Log("Progress Manager failed to start: " + e, 3, LogTag.Progress);
            return false;
        }
        return true;
    }

    public bool RefreshAllContent()
    {
        try
        {
            UpdateAllProgress();
        }
        catch (Exception e)
        {
            Logger.Log("Progress Manager failed to refresh content: " + e, 3, LogTag.Progress);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Rebuilds chapters, pies and markers from the current level sequence and content packs.
    /// </summary>
    public void ReloadLevels()
    {
        // A missing Content file is replaced by a fresh, initialized ContentData, so the build
        // below can read PackGroups.
        Data = DataManager.Instance.GetData<ContentData>(DataType.Content, AccessLevel.StartAtServer);
        if (Data == null)
        {
            Data = new ContentData();
            Data.Initialize();
        }
        List<long> sequence = Game.Instance.LevelSequence;
        List<AreaData> areas = Game.Instance.Areas;

        // Run after the sequence and areas are read and before anything is added, wiping the
        // previous build.
        Initialize();
        for (int i = 0; i < sequence.Count; i++)
        {
            // Orders are 1-based; GetLevelOrder returns -1 for unknown ids, and callers treat any
            // order below 1 as outside the sequence.
            mLevelIdToUltOrder[sequence[i]] = i + 1;
        }

        // Pies and slices: each pack group is a pie of six slices of PackLength levels.
        int levelIndex = 0;
        // Pies are added until the sequence is used up. Example: 40 levels with pack lengths 3 and
        // 4 give pie 0 18 levels, and pie 1 slices of 4, 4, 4, 4, 4 and 2.
        for (int p = 0; levelIndex < sequence.Count; p++)
        {
            // Pies past the last pack group reuse its length; Max(1, ...) keeps a zero length from
            // adding no levels and leaving the outer loop running forever.
            int packLength = Mathf.Max(1, p < Data.PackGroups.Count ? Data.PackGroups[p].PackLength : LastPackLength());
            ProgressPie pie = new ProgressPie();
            pie.PieLevel = p;
            pie.SliceSize = packLength;
            for (int s = 0; s < SlicesPerPie; s++)
            {
                ProgressSlice slice = new ProgressSlice();
                // Once the sequence runs out, the last slices stay short or empty, but they are
                // still added, so every pie has six slices.
                for (int l = 0; l < packLength && levelIndex < sequence.Count; l++, levelIndex++)
                {
                    slice.Levels.Add(sequence[levelIndex]);
                }
                pie.Slices.Add(slice);
            }
            Pies.Add(pie);
        }

        // Chapters and their markers: start portal, then per slice a progress marker followed by its levels, then end portal.
        int start = 0;
        for (int c = 0; c < areas.Count; c++)
        {
            int lastLevel;
            // The Chapter constructor reports its end level index (exclusive) through lastLevel,
            // which is then clamped to the sequence length.
            Chapter chapter = new Chapter(c, areas[c], start, out lastLevel);
            lastLevel = Mathf.Min(lastLevel, sequence.Count);
            chapter.LevelCount = lastLevel - start;
            // Where this chapter's markers begin in the flat list; MarkerCount and MarkersDict
            // below are measured from it.
            chapter.StartMarkerIndex = Markers.Count;
            if (c > 0)
            {
                // Start portals have id 2c and end portals 2c + 1, so chapter 1 uses 2 and 3;
                // chapter 0 has only an end portal, with id 1.
                AddMarker(new ProgressPoint(2L * c, MapMarkerType.Portal, 0, 0, c, -1));
            }
            for (int i = start; i < lastLevel; i++)
            {
                PiePosition pos = GetProgressPositionFromIndex(i);
                // A level at index 0 of its slice opens the slice, so its progress marker goes in
                // front of it.
                if (pos.Index == 0)
                {
                    AddMarker(new ProgressPoint(ProgressMarkerBaseId + pos.Pie * SlicesPerPie + pos.Slice, MapMarkerType.Progress, pos.Pie, pos.Slice, c, -1));
                }
                // Level markers use the level id as their id and keep their index in the sequence.
                ProgressPoint level = new ProgressPoint(sequence[i], MapMarkerType.Level, pos.Pie, pos.Slice, c, i);
                LevelData data = Game.Instance.GetLevelDataByID(sequence[i]);
                if (data != null) level.Mode = data.Mode;
                AddMarker(level);
            }
            ProgressPoint end = new ProgressPoint(2L * c + 1, MapMarkerType.Portal, 0, 0, c, -1);
            // Only the last chapter's end portal is flagged as the goal.
            end.Goal = c == areas.Count - 1;
            AddMarker(end);
            chapter.MarkerCount = Markers.Count - chapter.StartMarkerIndex;
            for (int m = chapter.StartMarkerIndex; m < Markers.Count; m++)
            {
                // Marker id to its index within the chapter, counted from StartMarkerIndex.
                chapter.MarkersDict[Markers[m].Id] = m - chapter.StartMarkerIndex;
            }
            chapter.SeenSpecialOffer = SaveUtils.GetSeenSpecialOffer(c);
            Chapters.Add(chapter);
            // The next chapter starts where this one ended; levels past the last area's end have
            // pie positions but no markers.
            start = lastLevel;
        }

        // Runs before UpdateAllProgress, so the first slice already has a saved theme when themes
        // are read.
        VerifyInitialSliceData();
        UpdateAllProgress();
        Logger.Log("Progress built: " + Chapters.Count + " chapters, " + Pies.Count + " pies, " + Markers.Count + " markers", 1, LogTag.Progress);
    }

    private int LastPackLength()
    {
        // Returns 1 when there are no pack groups.
        return Data.PackGroups.Count > 0 ? Data.PackGroups[Data.PackGroups.Count - 1].PackLength : 1;
    }

    private void AddMarker(ProgressPoint point)
    {
        Markers.Add(point);
        mMarkersById[point.Id] = point;
    }

    public void ClearProgress(bool sync)
    {
        if (sync)
        {
            // The server merge runs before anything is reset, while the in-memory progress still
            // exists.
            SyncServerProgress();
        }
        for (int i = 0; i < Pies.Count; i++)
        {
            Pies[i].ResetProgress();
        }
        for (int i = 0; i < Markers.Count; i++)
        {
            Markers[i].ResetProgress();
            Markers[i].Theme = LifeFocusType.None;
        }
        // Both player markers are dropped, so UpdateLevelChanges picks them again from scratch.
        mLastPlayerMarker = null;
        mCurrentPlayerMarker = null;
        VerifyInitialSliceData();
        UpdateAllProgress();
    }

    /// <summary>
    /// Merges the server's copy of the progress with the local one and sends back what the server lacks.
    /// </summary>
    public bool SyncServerProgress()
    {
        try
        {
            // These collect what is sent back to the server at the end.
            Dictionary<string, int> levels = new Dictionary<string, int>();
            Dictionary<string, int> packs = new Dictionary<string, int>();
            // offline the login details still hold a blank profile: only a profile the server sent may overrule the device's save
            if (AccountManager.Instance.IsLoggedIn && AccountManager.Instance.HasProfileData)
            {
                ProfileResponse profile = AccountManager.Instance.Login.profile;
                Dictionary<string, int> local = new Dictionary<string, int>();
                Game.GetLocalLevelData(ref local);
                // an empty profile clears the device's progress; a device with none has nothing to clear (the clear would only
                // drop the save's data versions and branches: every boot would download all data again over the editor's levels)
                if (local.Count > 0 || (profile.level_scores != null && profile.level_scores.Count > 0))
                {
                    // Null maps in the profile are replaced by empty ones, so the merge can always
                    // read both sides.
                    Game.SyncLocalAndServer(profile.level_scores ?? new Dictionary<string, int>(), profile.packs ?? new Dictionary<string, int>(), ref levels, ref packs);
                }
                // A new account's sync clears the save: the first slice keeps its starting theme.
                VerifyInitialSliceData();
            }
            else
            {
                // Without a logged-in profile, all of the device's level and pie data is sent as
                // it is.
                Game.GetLocalLevelData(ref levels);
                Game.GetLocalPieData(ref packs);
            }
            // Both maps are sent, even when they are empty.
            AccountManager.Instance.PutProfileData(ProfileResponse.eInclude.LEVEL, levels);
            AccountManager.Instance.PutProfileData(ProfileResponse.eInclude.PACKS, packs);
        }
        catch (Exception e)
        {
            Logger.Log("Sync of server progress failed: " + e.Message, 3, LogTag.Progress);
            return false;
        }
        return true;
    }

    /// <summary>
    /// The first slice is themed from the start (its theme is never chosen by the player).
    /// </summary>
    public void VerifyInitialSliceData()
    {
        if (Pies.Count == 0) return;
        SliceSaveData first = SaveUtils.GetSliceSaveData(0, 0);
        if (first.Theme == LifeFocusType.None)
        {
            // Wellness is the fallback when there is no pack group or no packs; otherwise the
            // theme is that of the first pack the dictionary enumerates.
            LifeFocusType theme = LifeFocusType.Wellness;
            if (Data.PackGroups.Count > 0 && Data.PackGroups[0].Packs != null)
            {
                foreach (PackData pack in Data.PackGroups[0].Packs.Values)
                {
                    theme = pack.Theme;
                    break;
                }
            }
            // Saved without sync; SaveThemeProgress would not push pie 0 slice 0 anyway.
            SaveThemeProgress(0, 0, theme, false);
        }
    }
    #endregion

    #region Updates
    /// <summary>
    /// The order matters: themes are loaded first, then level state is derived from them.
    /// </summary>
    public void UpdateAllProgress()
    {
        UpdateThemeChanges();
    }

    public void UpdateThemeChanges()
    {
        for (int p = 0; p < Pies.Count; p++)
        {
            for (int s = 0; s < Pies[p].Slices.Count; s++)
            {
                SliceSaveData save = SaveUtils.GetSliceSaveData(p, s);
                ProgressSlice slice = Pies[p].Slices[s];
                slice.Theme = save.Theme;
                slice.Complete = save.Complete;
                // Quotes are rebuilt from the save, and zero entries are skipped.
                slice.Quotes.Clear();
                for (int q = 0; q < save.Quotes.Count; q++)
                {
                    if (save.Quotes[q] != 0) slice.Quotes.Add(save.Quotes[q]);
                }
            }
        }
        UpdateLevelChanges();
    }

    public void UpdateLevelChanges()
    {
        ProgressPoint previous = mCurrentPlayerMarker;
        // Stays true up to the first incomplete level or open goal marker; every marker after that
        // one is locked.
        bool unlocked = true;
        ProgressPoint current = null;
        ProgressPoint lastComplete = null;
        for (int i = 0; i < Markers.Count; i++)
        {
            ProgressPoint point = Markers[i];
            if (point.Type == MapMarkerType.Level)
            {
                LevelSaveData save = SaveUtils.GetLevelSaveData(point.Id);
                // A level counts as won when its saved score is above zero.
                point.Complete = save.Score > 0;
                point.Stars = save.StarCount;
                point.Theme = GetSliceTheme(point.Pie, point.Slice);
                point.Locked = !unlocked;
                if (point.Complete)
                {
                    lastComplete = point;
                }
                else
                {
                    // The current marker is the first incomplete level, but only if nothing before
                    // it blocks the way.
                    if (current == null && unlocked) current = point;
                    unlocked = false;
                }
            }
            else if (point.Type == MapMarkerType.Progress)
            {
                point.Theme = GetSliceTheme(point.Pie, point.Slice);
                // A progress marker is complete once its slice has a theme.
                point.Complete = point.Theme != LifeFocusType.None;
                point.Locked = !unlocked;
                // The first unthemed progress marker that is reached while unlocked becomes the
                // goal: the player has to choose a theme there before going on.
                point.Goal = unlocked && !point.Complete;
                if (point.Goal)
                {
                    // the goal marker shows the prize of the slice just completed: it carries that slice's theme
                    int lastPie, lastSlice;
                    // The slice before: pie 1 slice 0 gives pie 0 slice 5.
                    GetLastPieSlice(point.Pie, point.Slice, out lastPie, out lastSlice);
                    point.Theme = GetSliceTheme(lastPie, lastSlice);
                    if (current == null) current = point;
                    unlocked = false;
                }
            }
            else if (point.Type == MapMarkerType.Portal)
            {
                point.Locked = !unlocked;
                // A portal opens and counts as passed together, once everything before it is done.
                point.Complete = unlocked;
            }
        }

        // A slice is complete once all its levels are beaten and the next slice has been themed.
        for (int p = 0; p < Pies.Count; p++)
        {
            for (int s = 0; s < Pies[p].Slices.Count; s++)
            {
                ProgressSlice slice = Pies[p].Slices[s];
                // Slices already complete, unthemed or without levels are skipped.
                if (slice.Complete || slice.Theme == LifeFocusType.None || slice.Levels.Count == 0) continue;
                bool done = true;
                for (int l = 0; l < slice.Levels.Count && done; l++)
                {
                    done = SaveUtils.GetLevelSaveData(slice.Levels[l]).Score > 0;
                }
                // The next slice wraps into the next pie: pie 0 slice 5 gives pie 1 slice 0. The
                // last slice of the last pie has no next slice and completes as soon as its levels
                // are won.
                int nextPie = s + 1 < SlicesPerPie ? p : p + 1;
                int nextSlice = s + 1 < SlicesPerPie ? s + 1 : 0;
                if (done && (nextPie >= Pies.Count || SliceHasTheme(nextPie, nextSlice)))
                {
                    slice.Complete = true;
                    SaveUtils.SaveSliceComplete(p, s);
                    // The pie's completion is saved when, after this slice, the pie reports itself
                    // complete.
                    if (Pies[p].Complete) SaveUtils.SavePieComplete(p);
                }
            }
        }

        // every level is won and no goal marker follows: the player stays on the last level won
        if (current == null)
        {
            // Used when no incomplete level or goal marker was found.
            current = lastComplete;
        }
        mCurrentPlayerMarker = current;
        // The last marker is updated only when the current one changes; on the first run it is
        // seeded from the last level won, or else the current marker.
        if (previous != null && previous != current)
        {
            mLastPlayerMarker = previous;
        }
        else if (mLastPlayerMarker == null)
        {
            mLastPlayerMarker = lastComplete != null ? lastComplete : current;
        }
    }
    #endregion

    #region Saving
    public void SaveLevelProgress(long id, int score, int stars, bool sync)
    {
        // The old result is read before saving, so the improvement check below compares against
        // it.
        LevelSaveData old = SaveUtils.GetLevelSaveData(id);
        SaveUtils.SaveLevelResults(id, score, stars);
        if (score > 0)
        {
            // Only a winning score (above zero) moves the last completed level.
            SaveUtils.LastCompletedLevelID(id);
        }
        if (sync)
        {
            int order = GetLevelOrder(id);
            // A level is sent only if it is in the sequence and its score or stars beat the stored
            // ones.
            if (order > 0 && (score > old.Score || stars > old.StarCount))
            {
                int packed = 0;
                // Each field takes the better of the old and new values, so the server never gets
                // less than the device had; the key is the order as text, for example "12".
                BitUtil.SetBits(0, 22, Mathf.Max(score, old.Score), ref packed);
                BitUtil.SetBits(22, 2, Mathf.Max(stars, old.StarCount), ref packed);
                Dictionary<string, int> dirty = new Dictionary<string, int>();
                dirty.Add(order.ToString(), packed);
                AccountManager.Instance.PutProfileData(ProfileResponse.eInclude.LEVEL, dirty);
            }
            UpdateLevelChanges();
        }
    }

    public void SaveThemeProgress(int pie, int slice, LifeFocusType theme, bool sync)
    {
        SaveUtils.SaveSliceTheme(pie, slice, theme);
        // The pack is found by theme within pack group pie; the slice index plays no part in the
        // lookup.
        PackData pack = GetDataOfSlice(pie, theme);
        if (pack != null && pack.PhraseIDs != null)
        {
            SaveUtils.SaveSliceQuotes(pie, slice, pack.PhraseIDs);
        }
        // The in-memory slice is updated only when it exists; the save above happens either way.
        if (pie < Pies.Count && slice < Pies[pie].Slices.Count)
        {
            Pies[pie].Slices[slice].Theme = theme;
        }
        // The first slice is never pushed, because each device sets it itself. The key is
        // "pie:slice", for example "1:3".
        if (sync && (pie != 0 || slice != 0))
        {
            Dictionary<string, int> dirty = new Dictionary<string, int>();
            dirty.Add(pie + ":" + slice, (int)theme);
            AccountManager.Instance.PutProfileData(ProfileResponse.eInclude.PACKS, dirty);
        }
    }

    public void SelectATheme(int pie, int slice, LifeFocusType theme, bool sync)
    {
        Logger.Log("Theme " + theme + " chosen for pie " + pie + " slice " + slice, 1, LogTag.Progress);
        SaveThemeProgress(pie, slice, theme, sync);
        // Reloads every slice from the save and reruns UpdateLevelChanges, so the goal marker
        // moves past the newly themed slice.
        UpdateThemeChanges();
    }
    #endregion

    #region Queries
    public int GetLevelOrder(long id)
    {
        int order;
        if (mLevelIdToUltOrder.TryGetValue(id, out order))
        {
            return order;
        }
        return -1;
    }

    public int GetAreaOfMarkerId(long id)
    {
        ProgressPoint point;
        if (mMarkersById.TryGetValue(id, out point))
        {
            return point.Chapter;
        }
        // An unknown id gives chapter 0.
        return 0;
    }

    public int GetChapterOfLevel(long id)
    {
        return GetAreaOfMarkerId(id);
    }

    public int GetAreaOfSlice(int pie, int slice)
    {
        return GetAreaOfMarkerId(ProgressMarkerBaseId + pie * SlicesPerPie + slice);
    }

    public ProgressPoint GetMarkerForLevel(long id)
    {
        ProgressPoint point;
        mMarkersById.TryGetValue(id, out point);
        return point;
    }

    public ProgressPoint GetStartPortalMarker(int area)
    {
        ProgressPoint point = GetMarkerForLevel(2L * area);
        // Chapter 0 has no start portal, so its first marker is used in its place.
        if ((point == null || point.Type != MapMarkerType.Portal) && area >= 0 && area < Chapters.Count && Chapters[area].MarkerCount > 0)
        {
            point = Markers[Chapters[area].StartMarkerIndex];
        }
        return point;
    }

    public ProgressPoint GetEndPortalMarker(int area)
    {
        return GetMarkerForLevel(2L * area + 1);
    }

    /// <summary>
    /// Walks the pies, adding up their level spans. Example: slice size 3 makes pie 0 cover indices
    /// 0 to 17; index 20 with a pie 1 slice size of 4 gives pie 1, slice 0, index 2. Indices past
    /// every pie give 0, 0, 0.
    /// </summary>
    private PiePosition GetProgressPositionFromIndex(int levelIndex)
    {
        int start = 0;
        for (int p = 0; p < Pies.Count; p++)
        {
            int size = Pies[p].SliceSize * SlicesPerPie;
            if (levelIndex < start + size)
            {
                int inPie = levelIndex - start;
                return new PiePosition(p, inPie / Pies[p].SliceSize, inPie % Pies[p].SliceSize);
            }
            start += size;
        }
        return new PiePosition(0, 0, 0);
    }

    public PiePosition GetProgressPositionFromId(long id)
    {
        int order = GetLevelOrder(id);
        // Ids outside the sequence map to pie 0, slice 0, index 0.
        if (order < 1)
        {
            return new PiePosition(0, 0, 0);
        }
        return GetProgressPositionFromIndex(order - 1);
    }

    public int GetSliceSize(int pie, int slice)
    {
        if (pie < 0 || pie >= Pies.Count || slice < 0 || slice >= Pies[pie].Slices.Count) return 0;
        return Pies[pie].Slices[slice].Levels.Count;
    }

    public List<long> GetLevelsInProgressPack(int pie, int slice)
    {
        if (GetSliceSize(pie, slice) == 0) return new List<long>();
        return new List<long>(Pies[pie].Slices[slice].Levels);
    }

    public LifeFocusType GetSliceTheme(int pie, int slice)
    {
        if (pie < 0 || pie >= Pies.Count || slice < 0 || slice >= Pies[pie].Slices.Count) return LifeFocusType.None;
        return Pies[pie].Slices[slice].Theme;
    }

    public bool SliceHasTheme(int pie, int slice)
    {
        return GetSliceTheme(pie, slice) != LifeFocusType.None;
    }

    public LifeFocusType GetThemeOfLevel(long id)
    {
        // Levels outside the sequence count as Event levels.
        if (GetLevelOrder(id) < 1) return LifeFocusType.Event;
        PiePosition pos = GetProgressPositionFromId(id);
        return GetSliceTheme(pos.Pie, pos.Slice);
    }

    public PackData GetDataOfSlice(int pie, LifeFocusType theme)
    {
        if (Data == null || Data.PackGroups == null || pie < 0 || pie >= Data.PackGroups.Count || Data.PackGroups[pie].Packs == null) return null;
        foreach (PackData pack in Data.PackGroups[pie].Packs.Values)
        {
            if (pack.Theme == theme) return pack;
        }
        return null;
    }

    /// <summary>
    /// The quote a level reveals: the phrase at the level's place in the pack of its slice's theme.
    /// </summary>
    public long GetLevelPhrase(long id)
    {
        PiePosition pos = GetProgressPositionFromId(id);
        if (pos.Pie < Pies.Count && pos.Slice < Pies[pos.Pie].Slices.Count)
        {
            ProgressSlice slice = Pies[pos.Pie].Slices[pos.Slice];
            // The saved quote at the level's index in its slice comes first. Otherwise the pack's
            // phrases are used, wrapped by their count: index 5 with 4 phrases gives phrase 1.
            // With neither, 0 is returned.
            if (pos.Index < slice.Quotes.Count) return slice.Quotes[pos.Index];
        }
        PackData pack = GetDataOfSlice(pos.Pie, GetSliceTheme(pos.Pie, pos.Slice));
        if (pack != null && pack.PhraseIDs != null && pack.PhraseIDs.Count > 0)
        {
            return pack.PhraseIDs[pos.Index % pack.PhraseIDs.Count];
        }
        return 0;
    }

    public void GetLastPieSlice(int pie, int slice, out int lastPie, out int lastSlice)
    {
        // Pie 0 slice 0 maps to itself.
        lastPie = pie;
        lastSlice = slice - 1;
        if (lastSlice < 0)
        {
            lastPie = Mathf.Max(0, pie - 1);
            lastSlice = pie > 0 ? SlicesPerPie - 1 : 0;
        }
    }
    #endregion
}
