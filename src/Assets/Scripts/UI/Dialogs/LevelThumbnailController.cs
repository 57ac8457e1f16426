/*
 * Holds one thumbnail cell's state: the level or marker it stands for, its grid cell, and the
 * bound display values. Each bound property's setter asks UIBindings to refresh the binding of
 * that name, so assigning a value updates the view. BuildLevel and BuildOtherMarker fill the cell
 * and place it through MoveLevel, which reads the spacing from the open chapter editor dialog. The
 * auto-play helpers show how often the auto player's batch will play the level, and HandleSelect
 * either adds the level to that batch or opens it.
 */
using UnityEngine;

// A cell of the chapter editor: a level (or another map marker) at a column and row of its chapter area.
public class LevelThumbnailController : DialogController
{
    private long mId;
    private int mCol;
    private int mRow;
    private MapMarkerType mMarkerType;
    private LevelData mData;

    public long Id { get { return mId; } }
    public int Col { get { return mCol; } }
    public int Row { get { return mRow; } }
    public MapMarkerType MarkerType { get { return mMarkerType; } }
    public LevelData Data { get { return mData; } }

    private string mLabel;
    /// <summary>
    /// The refresh uses the property's name as a string, so renaming the property means changing
    /// the binding string too.
    /// </summary>
    public string Label
    {
        get { return mLabel; }
        set { mLabel = value; UIBindings.Instance.Refresh("Label"); }
    }

    private string mPlayCount;
    public string PlayCount
    {
        get { return mPlayCount; }
        set { mPlayCount = value; UIBindings.Instance.Refresh("PlayCount"); }
    }

    private bool mShowAutoPlay;
    public bool ShowAutoPlay
    {
        get { return mShowAutoPlay; }
        set { mShowAutoPlay = value; UIBindings.Instance.Refresh("ShowAutoPlay"); }
    }

    private bool mDeletable;
    public bool Deletable
    {
        get { return mDeletable; }
        set { mDeletable = value; UIBindings.Instance.Refresh("Deletable"); }
    }

    private bool mIsLast;
    public bool IsLast
    {
        get { return mIsLast; }
        set { mIsLast = value; UIBindings.Instance.Refresh("IsLast"); }
    }

    public void BuildLevel(LevelData level, int col, int row, int index, string packTag, bool deletable, bool last)
    {
        mData = level;
        mId = level.ID;
        gameObject.name = "Thumb" + index;
        mMarkerType = MapMarkerType.Level;
        // A negative ID shows only the name; otherwise the ID goes above the name, so ID 12 named
        // Garden gives "12\nGarden".
        Label = level.ID < 0 ? level.Name : level.ID + "\n" + level.Name;
        Deletable = deletable;
        IsLast = last;
        MoveLevel(col, row);
        UpdateShowLabel();
    }

    public void BuildOtherMarker(int col, int row, int index, ProgressPoint marker)
    {
        mData = null;
        mId = marker.Id;
        gameObject.name = "Thumb" + index;
        mMarkerType = marker.Type;
        Label = marker.Type.ToString();
        // Markers never show delete; IsLast and the auto-play label keep whatever values they had
        // before.
        Deletable = false;
        MoveLevel(col, row);
    }

    public void MoveLevel(int col, int row)
    {
        mCol = col;
        mRow = row;

        // The chapter editor dialog must be active, since its settings give the spacing.
        ChapterEditorController editor = (ChapterEditorController)DialogManager.Instance.GetActiveDialog("ChapterEditorDialog");
        // 590 units are split across the row. With 5 per row each column is 118 wide, so col 2
        // sits at x = 236. Row 1, with height 100 and padding 20, sits at y = -120 - 50 = -170.
        float width = 590f / editor.LevelsPerRow;
        RectTransform rect = GetComponent<RectTransform>();
        rect.anchoredPosition = new Vector2(col * width, -row * (editor.LevelHeight + editor.RowPadding) - 50f);
    }

    public void UpdatePlayCount()
    {
        PlayCount = AutoPlayerManager.Instance.BatchPlays(mId).ToString();
    }

    public void UpdateShowLabel()
    {
        // True only when the auto player exists and its batch holds this ID; in that case the play
        // count is refreshed too.
        ShowAutoPlay = AutoPlayerManager.Initialized && AutoPlayerManager.Instance.BatchContains(mId);
        if (ShowAutoPlay)
        {
            UpdatePlayCount();
        }
    }

    // Pressing the thumbnail adds the level to the auto player's batch in add mode, else opens it in the level editor.
    public void HandleSelect()
    {
        // Markers (which have no data) and levels with negative IDs can't be selected.
        if (mData == null || mData.ID < 0)
        {
            return;
        }

        if (AutoPlayerManager.Initialized && AutoPlayerManager.Instance.EditorAddMode)
        {
            AutoPlayerManager.Instance.AddToBatch(mId, 1);
            UpdateShowLabel();
            return;
        }

        // The editor's level is set before the dialog goes and the transition starts.
        LevelEditor.Instance.mThisLevel = mData;
        DialogManager.Instance.Remove("ChapterEditorDialog");
        Game.Instance.TransitionToEditorLevel(mData);
    }
}
