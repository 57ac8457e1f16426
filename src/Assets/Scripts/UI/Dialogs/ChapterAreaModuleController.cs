/*
 * Lays out level thumbnails for one chapter or one level pack as a grid inside the chapter editor.
 * BuildSection and BuildNonSequenceSection clear the thumbnail list and create one thumbnail per
 * marker or level through AddMarker and AddLevelData. They then size the panel by its row count.
 * Each thumbnail's grid cell comes from its list index divided by, and modulo, mWidth. Initialize
 * must run before any build, because layout reads LevelsPerRow, LevelHeight and RowPadding from
 * the active chapter editor dialog. Later edits change MarkerThumbnails and, for insert and
 * remove, the pack stored under PackTag in LevelEditor.PacksInMemory; RefreshArea then re-places
 * every thumbnail.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ChapterAreaModuleController : DialogController
{
    public Text AreaTitle;
    public string PackTag;
    public GameObject LevelsContainer;
    public int ChapterIndex;
    public Chapter ChapterData;
    public GameObject ChapterArea;
    /// <summary>
    /// List order is grid order: the entry at index i sits at row i / mWidth and column i % mWidth.
    /// </summary>
    public List<LevelThumbnailController> MarkerThumbnails = new List<LevelThumbnailController>();

    #region Private Variables

    /// <summary>
    /// Set in Initialize and read by all height and row-offset calculations.
    /// </summary>
    private ChapterEditorController mChapterEditor;
    /// <summary>
    /// Column count used for grid placement. It must be positive, since it is an integer divisor
    /// throughout.
    /// </summary>
    private int mWidth;
    /// <summary>
    /// Non-null only while a build loop runs. AddLevelData uses it to decide whether a thumbnail is
    /// deletable.
    /// </summary>
    private LevelsPackData mBackup;

    #endregion
    #region Module Interface

    public override bool Initialize(string name)
    {
        base.Initialize(name);
        // The cast throws if the active dialog under that name is not a ChapterEditorController.
        mChapterEditor = (ChapterEditorController)DialogManager.Instance.GetActiveDialog("ChapterEditorDialog");

        return true;
    }

    /// <summary>
    /// Terminate this instance.
    /// </summary>
    public override void Terminate()
    {
        base.Terminate();
    }

    /// <summary>
    /// Enter this instance.
    /// </summary>
    public override void Enter()
    {
        base.Enter();
        Entered();
    }

    /// <summary>
    /// Exit this instance.
    /// </summary>
    /// <param name='terminate'>
    /// If set to <c>true</c> we will terminate after exiting transition out has completed.
    /// </param>
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    #endregion
    #region Public Methods 
    /// <summary>
    /// Width is fixed at 590, and the panel gets 80 units beyond the grid height. The return value
    /// excludes those 80, so a grid of 300 gives a panel 380 tall but returns 300.
    /// </summary>
    public float SetSizeAndPosition(int count, float vertPos)
    {
        RectTransform rect = gameObject.GetComponent<RectTransform>();
        float height = CalculateHeight(count);
        rect.sizeDelta = new Vector3(590, height + 80);
        rect.anchoredPosition = new Vector3(0, -vertPos);

        return height;
    }

    private float CalculateHeight(int count)
    {
        // Ceiling division of count by LevelsPerRow. With 5 per row, 7 items give (6 / 5) + 1 = 2
        // rows and 0 items give 0 rows. This uses the editor's LevelsPerRow, not mWidth.
        int row = count == 0 ? 0 : (count - 1) / mChapterEditor.LevelsPerRow + 1;
        float height = row * (mChapterEditor.LevelHeight + mChapterEditor.RowPadding);

        return height;
    }
    #endregion
    #region Public Methods: Build

    /// <summary>
    /// Builds the section.
    /// </summary>
    /// <returns>returns the amount of vertical space this section takes</returns>
    /// <param name="containerPos">contains the vertical position of the container for this area</param>
    /// <param name="index">Index.</param>
    /// <param name="chapter">Chapter.</param>
    /// <param name="width">Width.</param>
    public float BuildSection(int index, Chapter chapter, int width, float containerPos)
    {
        ChapterIndex = index;
        mWidth = width;
        PackTag = index.ToString();
        // The title takes the chapter name from Game.Instance.ChapterList at this index, not from
        // the chapter argument.
        AreaTitle.text = "Chapter " + ChapterIndex + ": " + Game.Instance.ChapterList[ChapterIndex].Data.Name;
        MarkerThumbnails.Clear();
        // Loaded only for the duration of the loop so AddLevelData can flag levels found in the
        // backup pack as deletable.
        mBackup = DataManager.Instance.GetInstanceData<LevelsPackData>(DataType.LevelsPack, "BACKUP", 0, AccessLevel.PDPOnly);

        for (int i = 0; i < chapter.Markers.Count; ++i)
        {
            AddMarker(chapter.Markers[i]);
        }

        mBackup = null;

        BuildLevelSeqNumbers(); //must be done last to ensure everything is setup correctly before numbering

        UpdateAutoPlayerLabels();


        // Height counts every marker, including non-level markers.
        return (SetSizeAndPosition(chapter.Markers.Count, containerPos));
    }

    public float BuildNonSequenceSection(string tag, LevelsPackData pack, int width, float containerPos)
    {
        mWidth = width;
        PackTag = tag;
        AreaTitle.text = "LevelsPack: " + tag;
        if (tag == "u")
        {
            AreaTitle.text = "Unassigned Levels";
        }
        MarkerThumbnails.Clear();
        // -1 marks this area as a plain pack rather than a chapter.
        ChapterIndex = -1;
        mBackup = DataManager.Instance.GetInstanceData<LevelsPackData>(DataType.LevelsPack, "BACKUP", 0, AccessLevel.PDPOnly);

        for (int i = 0; i < pack.LevelsList.Count; ++i)
        {
            AddLevelData(pack.LevelsList[i]);
        }

        mBackup = null;

        UpdateAutoPlayerLabels();


        return (SetSizeAndPosition(pack.LevelsList.Count, containerPos));
    }

    /// <summary>
    /// Adds one sequence label per full row only. With 12 thumbnails and width 5, rowCount is 2,
    /// and the two leftover thumbnails get no label.
    /// </summary>
    private void BuildLevelSeqNumbers()
    {
        int rowCount = MarkerThumbnails.Count / (mWidth);
        int last = MarkerThumbnails.Count % mWidth;

        Font font = Resources.Load<Font>("Fonts/GOTHMBOL");

        for (int i = 0; i < rowCount; ++i)
        {
            GameObject line = new GameObject("Line", new System.Type[] { typeof(RectTransform) });
            line.transform.SetParent(LevelsContainer.transform, false);

            Text text = line.AddComponent<Text>();
            RectTransform rect = line.GetComponent<RectTransform>();

            rect.sizeDelta = new Vector2(60, 50);
            rect.anchorMin = new Vector2(1, 1);
            rect.anchorMax = new Vector2(1, 1);
            rect.pivot = new Vector2(1, 1);
            // Each label sits at the right edge, one row-height step down per row. For row 1 with
            // LevelHeight 200 and RowPadding 20, y is -(220) - 50 = -270.
            rect.anchoredPosition = new Vector2(0, -(i * (mChapterEditor.LevelHeight + mChapterEditor.RowPadding)) - 50);

            text.fontSize = 30;
            text.color = Color.white;
            text.font = font;
            text.alignment = TextAnchor.MiddleRight;

            // The label shows the ultimate level order of the first Level marker in the row. If
            // the row has none, the text stays empty.
            for (int j = i * mWidth; j < (i + 1) * mWidth; ++j)
            {
                if (MarkerThumbnails[j].MarkerType == MapMarkerType.Level)
                {
                    text.text = Game.Instance.GetUltimateLevelOrder(MarkerThumbnails[j].Id).ToString();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Adds the marker.
    /// </summary>
    /// <param name="marker">Marker.</param>
    public void AddMarker(ProgressPoint marker)
    {
        // Level markers go through AddLevel so their data is looked up. Every other marker type is
        // built from the marker itself.
        if (marker.Type == MapMarkerType.Level)
        {
            AddLevel(marker);
        }
        else
        {
            // The cell comes from the count before adding. With 7 existing thumbnails and width 5,
            // the new one lands at row 1, column 2.
            int row = MarkerThumbnails.Count / (mWidth);
            int col = MarkerThumbnails.Count % mWidth;

            LevelThumbnailController thumbnail = (LevelThumbnailController)DialogManager.Instance.AddModuleOld("LevelThumbnailModule", this, LevelsContainer);
            thumbnail.BuildOtherMarker(col, row, MarkerThumbnails.Count, marker);
            MarkerThumbnails.Add(thumbnail);
        }
    }

    public void AddLevelData(LevelData level)
    {
        bool bIsDeletable = false;

        // Outside a build, mBackup is null, so levels added later are never flagged deletable
        // here.
        if (mBackup != null && mBackup.GetIndexByID(level.ID) >= 0)
        {
            bIsDeletable = true;
        }

        int levelNumber = Game.Instance.GetUltimateLevelOrder(level.ID);
        int rowIndex = MarkerThumbnails.Count / (mWidth);
        int columnIndex = MarkerThumbnails.Count % mWidth;

        LevelThumbnailController thumbnail = (LevelThumbnailController)DialogManager.Instance.AddModuleOld("LevelThumbnailModule", this, LevelsContainer);
        // The last argument is true when this level's ultimate order equals
        // Game.Instance.LastLevelIndex.
        thumbnail.BuildLevel(level, columnIndex, rowIndex, MarkerThumbnails.Count, PackTag, bIsDeletable, levelNumber == Game.Instance.LastLevelIndex);
        MarkerThumbnails.Add(thumbnail);
    }

    /// <summary>
    /// Adds the level.
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void AddLevel(long id)
    {
        ProgressPoint marker = new ProgressPoint(id, MapMarkerType.Level);
        AddLevel(marker);
    }

    private void AddLevel(ProgressPoint marker)
    {
        // When no data exists for the ID, a placeholder LevelData with ID -1 stands in so the grid
        // cell still shows.
        LevelData level = Game.Instance.GetLevelDataByID(marker.Id);

        // If there's no level data in this marker (empty level), add a placeholder
        if (level == null)
        {
            //create a temp LevelData to pass in
            level = new LevelData(-1, "Place Holder", 0, 9, 9, new List<GameTileData>(), new List<ObjectiveData>(), new List<int>());

        }

        AddLevelData(level);
    }

    /// <summary>
    /// Drops the thumbnail from the list without removing its module, and leaves other positions
    /// stale until RefreshArea. A positive levelID also removes the level from the pack and returns
    /// the pack's result. A missing pack returns thumbnailIndex; otherwise the result is 0.
    /// </summary>
    public int RemoveLevelAt(int thumbnailIndex, long levelID = 0)
    {
        MarkerThumbnails.RemoveAt(thumbnailIndex);
        if (levelID > 0)
        {
            LevelsPackData pack;
            if(!LevelEditor.Instance.PacksInMemory.TryGetValue(PackTag, out pack))
            {
                Debug.LogWarning("[RemoveLevelAt}: Unable to find level pack @ " + PackTag + " cannot remove levelID " + levelID);
                return thumbnailIndex; // Stop exception from thrown the outside with unusable index.
            }

            return pack.RemoveLevelByID(levelID);
        }
        return 0;
    }

    public void CopyDataToLevel(long id, LevelData level)
    {
        int i = LevelEditor.Instance.PacksInMemory[PackTag].GetIndexByID(id);
    }

    /// <summary>
    /// Appends and reparents only; the thumbnail's cell is not recomputed.
    /// </summary>
    public void AddLevel(LevelThumbnailController level)
    {
        MarkerThumbnails.Add(level);
        level.gameObject.transform.SetParent(LevelsContainer.transform, false);
    }

    public void InsertLevelAt(LevelThumbnailController level, int thumbIndex, int destLevelIndex)
    {
        // An index past the end falls back to appending. The pack insert uses destLevelIndex
        // independently and happens only if the pack is loaded.
        if(MarkerThumbnails.Count > thumbIndex)
        {
            MarkerThumbnails.Insert(thumbIndex, level);
            level.gameObject.transform.SetParent(LevelsContainer.transform, false);
        }
        else
        {
            AddLevel(level);
        }
        if(LevelEditor.Instance.PacksInMemory.ContainsKey(PackTag))
        {
            LevelEditor.Instance.PacksInMemory[PackTag].LevelsList.Insert(destLevelIndex, level.Data);
        }
    }

    public void UpdateAutoPlayerLabels()
    {
        for(int i = 0; i <MarkerThumbnails.Count; ++i)
        {
            MarkerThumbnails[i].UpdateShowLabel();
        }
    }

    public void UpdateAutoPlayCounts()
    {
        for (int i = 0; i < MarkerThumbnails.Count; ++i)
        {
            // Only thumbnails whose ID is in the current auto-player batch refresh their play
            // count.
            if(AutoPlayerManager.Instance.BatchContains(MarkerThumbnails[i].Id))
            {
                MarkerThumbnails[i].UpdatePlayCount();
            }
        }
    }

    public void SetLevel(LevelThumbnailController level, int index)
    {
        if (MarkerThumbnails.Count <= index)
        {
            Logger.Log("There was an error setting the placeholder to a level.");
            return;
        }

        // The old thumbnail module is removed before its slot is overwritten, so no orphan stays
        // in the dialog.
        DialogManager.Instance.RemoveModuleOld(MarkerThumbnails[index], this); //destory the old one
        MarkerThumbnails[index] = level;
        level.gameObject.transform.SetParent(LevelsContainer.transform, false);
    }

    /// <summary>
    /// Creates the place holder at.
    /// </summary>
    /// <param name="index">Index.</param>
    public void CreatePlaceHolderAt(int index)
    {
        if (MarkerThumbnails.Count <= index)
        {
            Logger.Log("There was an error setting this index to a placeholder.");
            return;
        }

        //save the row and column from the level we destroy
        int columnIndex = MarkerThumbnails[index].Col;
        int rowIndex = MarkerThumbnails[index].Row;

        // The saved cell is reused, so the placeholder appears exactly where the removed thumbnail
        // was.
        MarkerThumbnails.RemoveAt(index);


        LevelThumbnailController thumbnail = (LevelThumbnailController)DialogManager.Instance.AddModuleOld("LevelThumbnailModule", this, LevelsContainer);

        MarkerThumbnails.Insert(index, thumbnail);
        LevelData level = new LevelData(-1, "Place Holder", 0, 9, 9, new List<GameTileData>(), new List<ObjectiveData>(), new List<int>());
        //show it
        thumbnail.BuildLevel(level, columnIndex, rowIndex, index, PackTag, false, false);
    }

    /// <summary>
    /// Refreshs the area.
    /// </summary>
    public void RefreshArea()
    {
        for (int i = 0; i < MarkerThumbnails.Count; ++i)
        {
            // Recomputes every cell from the current index, realigning the grid after inserts,
            // removals or replacements.
            int rowIndex = (i) / (mWidth);
            int columnIndex = (i) % mWidth;

            MarkerThumbnails[i].MoveLevel(columnIndex, rowIndex);
        }
    }

    #endregion
}
