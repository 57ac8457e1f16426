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

    // The dialog each LevelEditorMenu state shows.
    private static readonly Dictionary<string, string> sStateDialogs = new Dictionary<string, string>
    {
        { "Settings", "LevelSettingsDialog" },
        { "Tiles", "TileEditorUI" },
        { "Objectives", "LevelObjectivesDialog" },
        { "Board", "BoardSettingsDialog" },
        { "Phrase", "PhraseSettingsDialog" },
    };

    public void Transition(string last, string current)
    {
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
            DialogManager.Instance.Remove("LevelEditorMenu");
            Game.Instance.TransitionToEditorLevel(mThisLevel);
        }
        else if (current == "Discard")
        {
            mThisLevel = null;
            DialogManager.Instance.Remove("LevelEditorMenu");
            Game.Instance.ExitToMain(null);
        }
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
