using System.Collections.Generic;

// The auto player's batch: which levels to play and how many times. In editor add mode the chapter editor adds levels to it.
// Once engaged (Game.InitializeAutoPlayer) it plays the batch by itself: each level started from the map, the best move
// made whenever the board settles, the result of each play kept in the session and, at the end, in the auto-play history.
public class AutoPlayerManager
{
    private static AutoPlayerManager _instance;

    public static bool Initialized { get { return _instance != null; } }

    public static AutoPlayerManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AutoPlayerManager();
            }
            return _instance;
        }
    }

    private Dictionary<long, int> mBatch = new Dictionary<long, int>();
    private List<long> mQueue = new List<long>();
    private AutoPlaySession mSession;
    private MakeMoveAction mMove;
    private long mLevelId;
    private int mMovesMade;
    private bool mLevelOver = true;
    private bool mToMap;

    public bool EditorAddMode { get; set; }

    public bool Engaged { get; private set; }

    public AutoPlaySession Session { get { return mSession; } }

    public bool BatchContains(long levelId)
    {
        return mBatch.ContainsKey(levelId);
    }

    public int BatchPlays(long levelId)
    {
        int plays;
        return mBatch.TryGetValue(levelId, out plays) ? plays : 0;
    }

    public void AddToBatch(long levelId, int plays)
    {
        mBatch[levelId] = BatchPlays(levelId) + plays;
    }

    // Starts playing the batch from the map; an empty batch is refused.
    public bool Play()
    {
        if (mBatch.Count == 0)
        {
            Logger.Log("[AutoPlayer]: the batch is empty: add a level first", 2, LogTag.AutoPlayer);
            return false;
        }
        mQueue.Clear();
        foreach (KeyValuePair<long, int> entry in mBatch)
        {
            for (int i = 0; i < entry.Value; i++)
            {
                mQueue.Add(entry.Key);
            }
        }
        mBatch.Clear();
        mSession = new AutoPlaySession();
        Game.Instance.Tutorials.Enabled = false;
        Engaged = true;
        Signal.AddListener<long>(SigType.LevelComplete, HandleLevelComplete, true);
        Logger.Log("[AutoPlayer]: playing " + mQueue.Count + " levels", 1, LogTag.AutoPlayer);
        PlayNext();
        return true;
    }

    private void PlayNext()
    {
        if (mQueue.Count == 0)
        {
            Finish();
            return;
        }
        mLevelId = mQueue[0];
        mQueue.RemoveAt(0);
        mMovesMade = 0;
        mMove = null;
        mLevelOver = false;
        Logger.Log("[AutoPlayer]: starting level " + mLevelId, 1, LogTag.AutoPlayer);
        Game.Instance.TransitionToLevel(Game.Instance.GetLevelIndexFromUnorderedList(mLevelId), false);
    }

    // Called once a frame while engaged: makes the best move when the board is still, ends the play when the level ends,
    // starts the next one once the map is back.
    public void Update()
    {
        MapManager map = Game.Instance.CurrentMapManager;
        if (mToMap && map != null && map.CurrentFocus != null && DialogManager.Instance.GetActiveDialog("ScreenTransition") == null)
        {
            mToMap = false;
            PlayNext();
            return;
        }
        Level level = Game.Instance.CurrentLevel;
        if (mLevelOver || level == null || level.Data == null || level.Data.ID != mLevelId || (mMove != null && !mMove.Finished) || !level.BoardAllClear())
        {
            return;
        }
        if (DialogManager.Instance.GetActiveDialog("LevelContinueDialog") != null)
        {
            mLevelOver = true;
            DialogManager.Instance.Remove("LevelContinueDialog", () => EndPlay(false));
            return;
        }
        if (level.Goals.GameEnding)
        {
            return;
        }
        // objectives met lock the board: the quote counts as solved
        if (level.Goals.SolveActive)
        {
            level.Goals.PhraseComplete();
            return;
        }
        if (level.LevelState != "Playing")
        {
            return;
        }
        PotentialMatch move = Game.Instance.MovesManager.BestMove;
        if (move != null)
        {
            mMovesMade++;
            mMove = new MakeMoveAction();
            mMove.MakeMove(move);
        }
    }

    private void HandleLevelComplete(long id)
    {
        if (Engaged && !mLevelOver && id == mLevelId)
        {
            EndPlay(true);
        }
    }

    private void EndPlay(bool win)
    {
        mLevelOver = true;
        Level level = Game.Instance.CurrentLevel;
        AutoPlayResults result = new AutoPlayResults();
        result.Win = win;
        result.Score = level.CurrentScore;
        result.MovesRemaining = level.Goals.MovesRemaining;
        result.MovesToWin = win ? mMovesMade : 0;
        AutoPlayLevelResults results = null;
        for (int i = 0; i < mSession.Results.Count; i++)
        {
            if (mSession.Results[i].LevelID == mLevelId)
            {
                results = mSession.Results[i];
            }
        }
        if (results == null)
        {
            results = new AutoPlayLevelResults();
            results.LevelID = mLevelId;
            results.LevelVersion = level.Data.Version;
            results.Plays = new List<AutoPlayResults>();
            mSession.Results.Add(results);
        }
        results.Plays.Add(result);
        Logger.Log("[AutoPlayer]: level " + mLevelId + (win ? " won" : " lost") + " after " + mMovesMade + " moves, score " + result.Score + ", " + result.MovesRemaining + " moves left", 1, LogTag.AutoPlayer);
        mToMap = true;
        // as the level end does: the score HUD goes before the level is cleared
        DialogManager.Instance.Remove("GameInfoHUD");
        Game.Instance.TransitionToMap(false, Game.Instance.CurrentArea);
    }

    // Adds the session's plays to the history (per level: plays, win percent, average moves made) and saves it on the device.
    private void Finish()
    {
        Engaged = false;
        Signal.RemoveListener<long>(SigType.LevelComplete, HandleLevelComplete);
        AutoPlayerHistoryData history = Game.Instance.AutoPlayHistory;
        for (int i = 0; i < mSession.Results.Count; i++)
        {
            AutoPlayLevelResults results = mSession.Results[i];
            int wins = 0;
            float moves = 0f;
            int score = 0;
            for (int p = 0; p < results.Plays.Count; p++)
            {
                wins += results.Plays[p].Win ? 1 : 0;
                moves += results.Plays[p].Win ? results.Plays[p].MovesToWin : 0;
                score = System.Math.Max(score, results.Plays[p].Score);
            }
            int count = results.Plays.Count;
            float percent = 100f * wins / count;
            moves = wins > 0 ? moves / wins : 0f;
            string key = results.LevelID.ToString();
            AutoPlayLevelData data;
            if (history.Data.TryGetValue(key, out data) && data.Ver == results.LevelVersion)
            {
                data.UpdateHistory(count, percent, moves);
            }
            else
            {
                data = new AutoPlayLevelData(count, percent, moves);
                data.Ver = results.LevelVersion;
                history.Data[key] = data;
            }
            data.Score = System.Math.Max(data.Score, score);
            Logger.Log("[AutoPlayer]: history of level " + key + ": " + data.Plays + " plays, " + data.Percent + "% won, " + data.Moves + " moves to win", 1, LogTag.AutoPlayer);
        }
        DataManager.Instance.SerializeAndSave<AutoPlayerHistoryData>(DataType.AutoPlayHistory, history, "1", false);
        Game.Instance.TerminateAutoPlayer();
    }
}
