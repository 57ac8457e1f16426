using System.Collections.Generic;

// The auto player's batch: which levels to play and how many times. In editor add mode the chapter editor adds levels to it.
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

    public bool EditorAddMode { get; set; }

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
}
