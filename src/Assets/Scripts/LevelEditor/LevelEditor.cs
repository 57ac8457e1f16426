using System.Collections.Generic;

// The level editor session: the level being edited, the level packs edited in memory, and which editor panel is shown.
public class LevelEditor
{
    private static LevelEditor _instance;

    public static LevelEditor Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LevelEditor();
            }
            return _instance;
        }
    }

    public LevelData mThisLevel;

    public Dictionary<string, LevelsPackData> PacksInMemory = new Dictionary<string, LevelsPackData>();

    // The editor menu (LevelEditorMenuController) that the level HUD's editor button toggles.
    public const string kMenuDialog = "InGameTileEditorDialog";

    // The dialog each editor menu state shows (the Phrase state has no settings dialog in the code).
    private static readonly Dictionary<string, string> sStateDialogs = new Dictionary<string, string>
    {
        { "Settings", "LevelSettingsDialog" },
        { "Tiles", "TileEditorUI" },
        { "Objectives", "LevelObjectivesDialog" },
        { "Board", "BoardSettingsDialog" },
    };

    public void Transition(string last, string current)
    {
        // The menu edits the level on the board: a new one, one picked in the chapter editor, or the one being played.
        if (string.IsNullOrEmpty(last) && Game.Instance.CurrentLevel != null)
        {
            mThisLevel = Game.Instance.CurrentLevel.Data;
        }

        string dialog;
        if (!string.IsNullOrEmpty(last) && sStateDialogs.TryGetValue(last, out dialog) && DialogManager.Instance.IsActiveUI(dialog))
        {
            DialogManager.Instance.Remove(dialog);
        }

        if (sStateDialogs.TryGetValue(current, out dialog))
        {
            DialogManager.Instance.Show(dialog);
        }
        else if (current == "Play" && mThisLevel != null)
        {
            DialogManager.Instance.Remove(kMenuDialog);
            Game.Instance.TransitionToEditorLevel(mThisLevel);
        }
        else if (current == "Save" && mThisLevel != null)
        {
            SaveLevel(mThisLevel);
            ExitToMap();
        }
        else if (current == "Discard")
        {
            // Drop every unsaved change: the levels go back to what the device holds.
            LevelsData saved = DataManager.Instance.GetFromLocal<LevelsData>(DataType.Levels);
            if (saved != null)
            {
                Game.Instance.OverwriteLevelsData(saved);
            }
            mThisLevel = null;
            ExitToMap();
        }
    }

    private void ExitToMap()
    {
        DialogManager.Instance.Remove(kMenuDialog);
        DialogManager.Instance.Remove("GameHUD");
        DialogManager.Instance.Remove("GameInfoHUD", delegate() { Wait.For(0.1f, delegate() { Game.Instance.ExitToMain(null); }, true); });
    }

    // Puts the level in the levels data (a new one at the end), writes the Levels data on the device and posts it to the dev bucket.
    public void SaveLevel(LevelData level)
    {
        LevelsData levels = Game.Instance.FullLevelsData;
        int index = levels.LevelsList.Count;
        for (int i = 0; i < levels.LevelsList.Count; ++i)
        {
            if (levels.LevelsList[i].ID == level.ID)
            {
                index = i;
            }
        }
        if (index == levels.LevelsList.Count)
        {
            levels.LevelsList.Add(level);
        }
        levels.LevelsList[index] = level;
        level.Version++;
        Game.Instance.WriteLevelsData();
        // The device's copy (same version as the manifest's file) is now the current one: the boot keeps it over a download.
        if (ManifestManager.Instance.Manifest.DataPaths.ContainsKey(DataType.Levels.ToString()))
        {
            SaveUtils.SetLocalVersionName(DataType.Levels, ManifestManager.Instance.Manifest.DataPaths[DataType.Levels.ToString()]);
            SaveUtils.SetDownloadedDataVersion(DataType.Levels);
        }

        AmazonManager.Instance.EditorActivated = true;
        string file = DataManager.Instance.GetVersionedFileName(DataType.Levels, "1", levels.Version + 1);
        AmazonManager.Instance.PostToDevFromPDP(file, Globals.ServerDataFolder + DataType.Levels.ToString() + "/1/");
        Logger.Log("Level " + level.ID + " saved: " + file, 1, LogTag.Default);
    }

    public int GetMoves()
    {
        return mThisLevel != null ? mThisLevel.GamePlay.Moves : 0;
    }

    public int GetSeconds()
    {
        return mThisLevel != null ? mThisLevel.GamePlay.Seconds : 0;
    }

    public int GetStarGoal(int star)
    {
        if (mThisLevel == null || mThisLevel.StarGoals == null || star >= mThisLevel.StarGoals.Count)
        {
            return 0;
        }
        return mThisLevel.StarGoals[star];
    }
}
