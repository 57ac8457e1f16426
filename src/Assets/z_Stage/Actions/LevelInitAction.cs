/*
 * Creates the current level if none exists, then initializes it with the given data and source,
 * and ends at once.
 */
using UnityEngine;

public class LevelInitAction : BaseAction
{
	LevelData mData = null;
    string mLoadedSceneName;
    LevelSource mSource;

	public LevelInitAction(LevelData data, LevelSource source, string loadedScene = "")
	{
		mData = data;
        mLoadedSceneName = loadedScene;
        mSource = source;
	}
	
    public override bool CanStart()
    {
        return true;
    }
	public override bool Start()
	{
		base.Start ();

		if(Game.Instance.CurrentLevel == null)
		{
			// The loaded scene name is set only on a newly made level; an existing level keeps its
			// own name.
			Game.Instance.CurrentLevel = new Level();
			Game.Instance.CurrentLevel.LoadedSceneName = mLoadedSceneName;
		}

        Game.Instance.CurrentLevel.Initialize(mData, mSource);

		End();

		return true;
	}
}
