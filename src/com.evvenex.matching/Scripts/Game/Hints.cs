/*
 * HintManager decides when and which move to show the player as a hint, while GridSpot tracks how
 * dirty one grid cell is and shows that on the board. HintManager reads the shared move list that
 * GridEvaluator fills. After Initialize and Begin, each Update compares level time with the last
 * recorded move time. Once the tuning threshold is exceeded, it re-evaluates the board, picks a
 * move and hands it to the board's HandleHint. GridSpot lowers its flag level one step per clean,
 * swaps the visible child of a lazily created indicator, and signals an obstacle clear when the
 * level reaches None.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System;

public class HintManager
{
    public int PossibleMovesCount
    {
        get
        {
            return Moves.Count;
        }
    }

    public bool HintActive
    {
        get
        {
            return mActive;
        }
    }

    /// <summary>
    /// Returns the list held by GridEvaluator, so every member here reads whatever the latest
    /// EvaluateAllPossibleMoves call left in it.
    /// </summary>
    private List<PotentialMatch> Moves
    {
        get
        {
            return GridEvaluator.PossibleMoves;
        }
    }

    public PotentialMatch CurrentHint
    {
        get
        {
            // Initialize sets the index to -1 so this returns null; before Initialize runs the
            // field holds the int default 0.
            if (mCurrentHint == -1)
            {
                return null;
            }
            return Moves[mCurrentHint];
        }
    }

    public PotentialMatch RandomMove
    {
        get
        {
            if (Moves.Count == 0)
            {
                return null;
            }
            // The integer overload of Random.Range excludes the upper bound, so the index always
            // falls in 0..Count-1.
            int index = UnityEngine.Random.Range(0, Moves.Count);

            return Moves[index];
        }
    }

    public PotentialMatch BestMove
    {
        get
        {
            if (Moves.Count == 0)
            {
                return null;
            }

            // EvaluateMoves yields an index into the same list, or -1 when it picks none.
            int i = MoveEvaluator.EvaluateMoves(Moves);
            if (i == -1)
            {
                return null;
            }
            return Moves[i];
        }
    }

    private bool mActive;
    private int mCurrentHint;
    private float mLastMoveTime;
    

    /// <summary>
    /// Filled by LoadData with one priority per MatchType whose field exists in the save record;
    /// types without a field get no entry.
    /// </summary>
    private Dictionary<MatchType, int> mPriorityMoves = new Dictionary<MatchType, int>(); 


    public void Initialize()
    {
        mActive = false;
        // -1 marks "no current hint" for CurrentHint.
        mCurrentHint = -1;
        mLastMoveTime = 0.0f;
    }     

    public HintManager()
    {
        
    }

    public void Parse()
    {
        LoadData();
    }

    public void Update()
    {
        if (!mActive)
        {
            return;
        }
        // For example, with a threshold of 5 and a last move time of 10, a hint fires on the first
        // Update after LevelTime passes 15. The time is then reset, so the next hint waits until
        // 20 unless ResetMoveTime pushes it later.
        if (Game.Instance.LevelTime - mLastMoveTime > Game.Instance.Tuning.Gameplay.HintThreashold)
        {            
            GetHintToShow();
            mLastMoveTime = Game.Instance.LevelTime;
        }
    }

    public void Stop()
    {
        mActive = false;
    }

    public void Begin()
    {
        mActive = true;
    }

    private void LoadData()
    {
        SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
        SaveLoadManager.SaveLoadRecord rec = file.GetSaveLoadRecord("PriorityHints", true);
        MatchType[] enums = Utils.GetEnumArray<MatchType>();
        for (int i = 0; i < enums.Length; ++i)
        {
            string enumStr = enums[i].ToString();
            // Field names are the enum names, so renaming a MatchType value stops its stored
            // priority from loading.
            SaveLoadManager.SaveLoadField sField = rec.GetSaveLoadField(enumStr, false);
            if (sField != null)
            {
                // Dictionary.Add throws on an existing key and the dictionary is never cleared, so
                // Parse can run only once per instance.
                mPriorityMoves.Add(enums[i], sField.Integer);
            }
        }
    }

    public void EvaluateAllMoves()
    {
        MoveEvaluator.EvaluateMoves(Moves);
    }    

    public void GetHintToShow()
    {       
        // Moves must be refreshed first, because both FindPriorityHint and RandomMove read the
        // shared list.
        EvaluatePossibleMatches();        
        PotentialMatch pm = FindPriorityHint();        
        if (pm == null)
        {
            // With an empty move list, RandomMove is null and that null is passed on to the board.
            ShowHint(RandomMove, false);
            return;
        }
        ShowHint(pm, true); 
    }

    public void EvaluatePossibleMatches()
    {        
        GridEvaluator.EvaluateAllPossibleMoves(false);
    }
      

    private PotentialMatch FindPriorityHint()
    {
        return null;
    }

    private void ShowHint(PotentialMatch move, bool priorityHint)
    {        
        Game.Instance.CurrentLevel.Board.HandleHint(move);
    }

    public void CancelShowHint()
    {
    }

    public void EndShowHint()
    {
    }

    public void ResetMoveTime()
    {
        // Called when the player acts, so the hint delay restarts from the current level time.
        mLastMoveTime = Game.Instance.LevelTime;
    }

    public void PrintPossibleMoves()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("Current Possble Moves:\n");
        for (int i = 0; i < Moves.Count; ++i)
        {
            // Source is an absolute index, while Swap is converted through the grid into the
            // absolute index it moves to.
            int indx = Globals.Grid.GetIndexRelativeTo(Moves[i].Source, Moves[i].Swap);
            sb.Append("Move Index " + Moves[i].Source + " to index " + indx + " to create a " + Moves[i].Tile.ToString() + " " + Moves[i].mMatch + " Match.\n");
        }
        Logger.Log(sb.ToString());
    }
}

public class GridSpot
{
    /// <summary>
    /// Each level is a single bit, so cleaning shifts right: DirtyTwo (2) becomes DirtyOne (1),
    /// then None (0).
    /// </summary>
    [Flags]
    public enum DirtyLevel
    {
        None = 0,
        DirtyOne = 1 << 0,
        DirtyTwo = 1 << 1,
    }

    private DirtyLevel mCurrentDirtyLevel;
    private GameObject mDirtyIndicator;
    private int mIndex;

    public GridSpot(int index, DirtyLevel setLevel)
    {
        mIndex = index;
        SetDirtyLevel(setLevel);
    }

    public int Index
    {
        get
        {
            return mIndex;
        }
    }

    public void SetDirtyLevel(DirtyLevel value)
    {
        mCurrentDirtyLevel = value;
        UpdateVisual();
    }

    /// <summary>
    /// Returns true only on the clean that brings the level to None. For example, DirtyTwo yields
    /// false, and the next call yields true.
    /// </summary>
    public bool CleanOneDirtyLevel()
    {
        if (mCurrentDirtyLevel > 0)
        {
            mCurrentDirtyLevel = (DirtyLevel)((int)mCurrentDirtyLevel >> 1);
            UpdateVisual();
            if (mCurrentDirtyLevel == 0)
            {
                return true;
            }
        }
        return false;
    }

    private void UpdateVisual()
    {
        if (mCurrentDirtyLevel != DirtyLevel.None)
        {
            if (mDirtyIndicator == null)
            {
                // The indicator prefab is loaded and placed over this index's tile only once, then
                // reused for later level changes.
                UnityEngine.Object go = Resources.Load("Game/DirtyTile");                
                mDirtyIndicator = GameObject.Instantiate(go) as GameObject;
                GameTile tile = Game.Instance.CurrentLevel.Board.Grid.GetGameTileAt(mIndex);
                mDirtyIndicator.transform.position = tile.transform.position;
            }
            for (int i = 0; i < mDirtyIndicator.transform.childCount; ++i)
            {
                mDirtyIndicator.transform.GetChild(i).gameObject.SetActive(false);
            }
            // The child is looked up by the enum name; a combined value such as 3 formats as
            // "DirtyOne, DirtyTwo" and matches no child, leaving all hidden.
            Transform childTrans = mDirtyIndicator.transform.Find(mCurrentDirtyLevel.ToString());
            if (childTrans != null)
            {
                childTrans.gameObject.SetActive(true);
            }
        }
        else
        {
            // Setting None, including in the constructor, sends the ClearObstacle signal each time
            // it happens.
            CleanupDirty();
        }
    }

    private void CleanupDirty()
    {
        Signal.Send(SigType.ClearObstacle, ObstacleClearObjective.ObstacleType.Dirty);        
        GameObject.Destroy(mDirtyIndicator);
    }
}
