/*
 * Edits the settings of LevelEditor.Instance.mThisLevel: name, mode, board size, color letter
 * numbers, drop letters and excluded boosters. Initialize copies the numbers and booster toggles
 * from the level and parks the dialog off screen. Enter slides it in and locks the map, and
 * Entered fills the name, mode, size and drop fields the first time only. Exit writes every value
 * back through SaveChanges, unlocks the map and slides out, while a board size change rewrites the
 * grid at once. The level must exist before Initialize, since every step reads it.
 */
using System;
using Strings;
using UnityEngine;
using UnityEngine.UI;

public class LevelSettingsController : DialogController
{
    public string LevelName { get; set; }
    public string LevelMode { get; set; }
    /// <summary>
    /// Makes PopulateFields run once per controller, so reopening the dialog keeps the edited
    /// values instead of reloading them from the level.
    /// </summary>
    bool Populated = false;

    /// <summary>
    /// Maps the stored dimension to a label and back. Only a switch between 8 and 9 does anything,
    /// and that resizes the board; a string with neither "Odd" nor "Even", or the current size
    /// again, changes nothing.
    /// </summary>
    public string BoardSize 
    {
        get
        {
            return mBoardDimensions == 9 ? "Odd - 9x9" : "Even - 8x8";
        }
        set
        {
            if (value.Contains("Odd") && mBoardDimensions == 8)
            {
                mBoardDimensions = 9;
                ResizeBoard();
            }
            else if (value.Contains("Even") && mBoardDimensions == 9)
            {
                mBoardDimensions = 8;
                ResizeBoard();
            }
        }
    }

    public int ColorLetterMaxAtOnce
    {
        get;
        set;
    }

    public int ColorLetterUseableChance
    {
        get;
        set;
    }

    public int ColorLetterNetTileInterval
    {
        get;
        set;
    }

    public int ColorLetterGrossTileInterval
    {
        get;
        set;
    }

    public int ColorLetterNetMovesInterval
    {
        get;
        set;
    }

    public int ColorLetterGrossMovesInterval
    {
        get;
        set;
    }

    public int ColorLetterSolveDistribution
    {
        get;
        set;
    }

    /// <summary>
    /// Flipped by UseTravelingToggle; the setter refreshes the "UseSpawnLetters" binding.
    /// </summary>
    private bool mUseSpawnLetters;
    public bool UseSpawnLetters 
    { 
        get
        {
            return mUseSpawnLetters;
        }
        set
        {
            mUseSpawnLetters = value;
            UIBindings.Instance.Refresh("UseSpawnLetters");
        }
    }

    private bool mUseItems;

    private bool mUseStrongItems;

    private bool mTravelUsableOnly;

    private bool mUseDropLetters;

    public bool UseDropLetters 
    { 
        get
        {
            return mUseDropLetters;
        }
        set
        {
            mUseDropLetters = value;
            UIBindings.Instance.Refresh("UseDropLetters");
        }
    }

    private bool mColorLetterusableOnly;
    public bool ColorLetterUsableOnly
    { 
        get
        {
            return mColorLetterusableOnly;
        }
        set
        {
            mColorLetterusableOnly = value;
            UIBindings.Instance.Refresh("ColorLetterUsableOnly");
        }
    }

    /// <summary>
    /// Bit i of the level's ExcludeBoosters mask matches toggle i. ExludeBoosterValue reads indices
    /// 0 to 3, so at least four toggles must be assigned.
    /// </summary>
    public Toggle[] ToggleExcludeBoosters;
    public DropDownListController LevelModeDropDown;

    /// <summary>
    /// Starts at 0, so its first real value, the level width, comes from PopulateFields.
    /// </summary>
    private int mBoardDimensions;
    public GameObject ActiveDropDown;


    public override bool Initialize(string name)
    {
        base.Initialize(name);
        PopulateNumberSliders();
        SetExcludeBoosters();

        // Parks the dialog 960 units down; Enter's slide in and Exit's slide out use the same
        // distance.
        MoveBy(gameObject, new Vector3(0, -960f, 0f));
        return true;
    }
    
    public override void Terminate()
    {
        base.Terminate();
    }
        
    public override void Enter()
    {
        base.Enter();
        SlideUp(gameObject, 960f, 0.25f, Entered, 0.0f, EaseType.EaseOutQuart);

        // Input is put in select mode and the map locked while the dialog is open; Exit undoes
        // both with InputDeselect and Resume.
        InputManager.Instance.InputSelect();
        if (Game.Instance.CurrentMapManager != null)
        {
            Game.Instance.CurrentMapManager.Lock();
        }

    }

    public override void Entered()
    {
        base.Entered();

        PopulateFields();
    }

    public void PopulateNumberSliders()
    {
        ColorLetterMaxAtOnce = LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterMaxAtOnce;
        ColorLetterUseableChance = LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterUseableChance;
        // ColorLetterSolveDistribution holds the level's ColorLetterLifeSpan, and SaveChanges
        // writes it back to that same field.
        ColorLetterSolveDistribution = LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterLifeSpan;
        ColorLetterNetTileInterval = LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterNetTileInterval;
        ColorLetterGrossTileInterval = LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterGrossTileInterval;
        ColorLetterNetMovesInterval = LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterNetMovesInterval;
        ColorLetterGrossMovesInterval = LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterGrossMovesInterval;
    }

    public void PopulateFields()
    {
        if (Populated)
        {
            return;
        }
        LevelName = LevelEditor.Instance.mThisLevel.Name;
        Signal.Send<string, string>(SigType.SetInputField, "LevelName", LevelEditor.Instance.mThisLevel.Name);
        LevelMode = LevelEditor.Instance.mThisLevel.Mode.ToString();
        // On the first run mBoardDimensions is still 0 when BoardSize is set, so neither setter
        // branch fires and the grid is not wiped. The next line then copies the real width.
        BoardSize = LevelEditor.Instance.mThisLevel.Width == 9 ? "Odd - 9x9" : "Even - 8x8";
        mBoardDimensions = LevelEditor.Instance.mThisLevel.Width;
        LevelModeDropDown.SetSelection(LevelMode, ActiveDropDown);
        UseDropLetters = LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterDrop;
        Populated = true;
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        // Values are written to the level before the slide-out starts, and Exited is the slide's
        // completion callback.
        SaveChanges();

        InputManager.Instance.InputDeselect();

        if (Game.Instance.CurrentMapManager != null)
        {
            Game.Instance.CurrentMapManager.Resume();
        }
        
        SlideDown(gameObject, 960f, 0.25f, Exited, 0.0f, EaseType.EaseOutQuad);
    }

    public void UseTravelingToggle() {
        if (UseSpawnLetters) {
            UseSpawnLetters = false;
        }
        else {
            UseSpawnLetters = true;
        }
    }

    public void ColorLetterUsableOnlyToggle() {
        ColorLetterUsableOnly = !ColorLetterUsableOnly;
    }

    /// <summary>
    /// Flips the drop letter flag; SaveChanges stores it as the level's ColorLetterDrop.
    /// </summary>
    public void UseDropLettersToggle() {
        if (mUseDropLetters) {
            UseDropLetters = false;
        }
        else {
            UseDropLetters = true;
        }
    }

    /// <summary>
    /// Saves the current fields first, then refills the grid with width squared default tiles (81
    /// for 9x9, 64 for 8x8) and redraws the board for the editor.
    /// </summary>
    private void ResizeBoard()
    {
        SaveChanges();

        LevelEditor.Instance.mThisLevel.Grid.Clear();
        for (int i = 0; i < mBoardDimensions * mBoardDimensions; ++i)
        {
            LevelEditor.Instance.mThisLevel.Grid.Add(new GameTileData(BoardTileType.Normal, GameTileType.None, BoardTileType.Normal, BoostType.Normal, true, string.Empty, false));
        }

        Game.Instance.ShowBoardForEditor(LevelEditor.Instance.mThisLevel);
    }

    public void SaveChanges()
    {
        LevelEditor.Instance.mThisLevel.Name = LevelName;
        LevelEditor.Instance.mThisLevel.Mode = Utils.ParseEnum<LevelModeType>(LevelMode, true);
        LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterMaxAtOnce = ColorLetterMaxAtOnce;
        LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterUseableChance = ColorLetterUseableChance;
        LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterLifeSpan = ColorLetterSolveDistribution;
        LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterNetTileInterval = ColorLetterNetTileInterval;
        LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterGrossTileInterval = ColorLetterGrossTileInterval;
        LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterNetMovesInterval = ColorLetterNetMovesInterval;
        LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterGrossMovesInterval = ColorLetterGrossMovesInterval;
        LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterDrop = mUseDropLetters;
        // Width and Height both take mBoardDimensions, so the board is always square.
        LevelEditor.Instance.mThisLevel.Width = mBoardDimensions;
        LevelEditor.Instance.mThisLevel.Height = mBoardDimensions;
        LevelEditor.Instance.mThisLevel.ExcludeBoosters = ExludeBoosterValue();
    }

    private void SetExcludeBoosters()
    {
        int value = LevelEditor.Instance.mThisLevel.ExcludeBoosters;
        for (int i = 0; i < ToggleExcludeBoosters.Length; ++i)
        {
            // A mask of 5 turns on toggles 0 and 2 and turns every other toggle off.
            if ((value & (1 << i)) != 0)
            {
                ToggleExcludeBoosters[i].isOn = true;
            }
            else
            {
                ToggleExcludeBoosters[i].isOn = false;
            }
        }
    }

    private int ExludeBoosterValue()
    {
        // Builds the mask from the first four toggles; with toggles 0 and 3 on, the result is 1 |
        // 8 = 9.
        int value = 0;
        if (ToggleExcludeBoosters[0].isOn)
        {
            value = 1;
        }
        if (ToggleExcludeBoosters[1].isOn)
        {
            value |= 2;
        }
        if (ToggleExcludeBoosters[2].isOn)
        {
            value |= 4;
        }
        if (ToggleExcludeBoosters[3].isOn)
        {
            value |= 8;
        }
        return value;
    }

}
