/*
 * Gets a level on screen. DownloadEnvironmentAction preloads an environment scene from asset
 * bundles when it cannot already be loaded. LevelLoadAction creates a fresh level, loads its scene
 * and, for most levels, preloads a quote card, ending only after both parts are done.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DownloadEnvironmentAction : BaseAction
{
    string mEnvironment;

	public DownloadEnvironmentAction(string environment )
	{
		mEnvironment = environment;
	}
	
    public override bool CanStart()
    {
        return true;
    }
	public override bool Start()
	{
		base.Start ();

        // A scene that can already be streamed needs no download. Otherwise the bundle asset named
        // after the scene plus ".unity" is preloaded, and both success and failure end the action.
        if(!Application.CanStreamedLevelBeLoaded(mEnvironment))
        {
            string environmentName = mEnvironment + ".unity";
            AssetBundleManager.Instance.PreloadAsset(environmentName
                , new Action(End)
                , new Action(EndAndError));
        }
        else
        {
            End();
        }

		return true;
	}

    private void EndAndError()
    {
        Logger.Log("Badness with loading the environment \"" + mEnvironment + "\"", 3, LogTag.AssetBundles);
        End();
    }
}

public class LevelLoadAction : BaseAction
{
    private string mScene;
    private string mCardName;
	private Action mCompleteAction = null;
	private long mLevelID = 0;
	private bool load1 = false;
	private bool load2 = false;
	private bool load3 = false;
    LevelSource mSource;


	public LevelLoadAction(string scene, long levelID, Action loadCompleteAction, LevelSource source)
	{
        mScene = scene;
        mSource = source;

		// Auto play swaps in the editor environment scene, whatever scene was requested.
		if(Game.Instance.AutoPlayEngaged)
		{
			mScene = "EditorEnvironment";
		}
		mLevelID = levelID;
		mCompleteAction = loadCompleteAction;

		long phraseID = 0;

        if (source == LevelSource.Episode)
        {
            phraseID = EpisodeManager.Instance.GetQuoteForLevelId(levelID);
        }
        else
        {
            phraseID = Game.Instance.Progress.GetLevelPhrase(levelID);
        }


		// The phrase comes from the episode manager for episode levels and from progress
		// otherwise. For example, a large image name "Hi" and phrase 42 give
		// "QuoteCard_Hi_42.jpg".
		mCardName = "QuoteCard_" + Globals.LargeImageName + "_" + phraseID + ".jpg";
	}

    public override bool CanStart()
    {
        return true;
    }
	public override bool Start()
	{
		base.Start ();

		Game.Instance.CurrentLevel = new Level();

        //Level 6 is the cut off for the quote card pre-load
        if (mSource != LevelSource.Episode && Game.Instance.GetUltimateLevelOrder(mLevelID) <= 5)
        {
            // Non-episode levels of order 5 or less count the card step as done at once; order 6,
            // or any episode level, preloads the card.
            load1 = true;
        }
        else
        {
			DialogManager.Instance.Show("LoadingLightDialog");
			AssetBundleManager.Instance.PreloadAsset(mCardName, HandlePreloadAssetSuccess, HandlePreloadAssetFailure);

			// Whichever of preload success, preload failure or this four second timeout arrives
			// first sets load1. The others then return early, so the card step completes only
			// once.
			Wait.For(4.0f,TimeOutBail);
        }
		SceneManager.Instance.LoadScene(mScene, true, HandleLoadSceneSuccess, HandleLoadSceneFailure );


		return true;
	}

	private void LoadComplete()
	{
		if(RefreshManager.Instance.NeedsSystemsRefresh)
		{
			RefreshManager.Instance.RefreshLevelsOnly();
		}

		DialogManager.Instance.Remove("LoadingLightDialog");
		
		if(mCompleteAction != null)
		{
			mCompleteAction();
		}
		
		End ();
	}

	private void CheckFinishLoading()
	{
        if (load1 && load2)
        {
            LoadComplete();
        }
    }

	//Don't stop the process if we can't load, just move on to the next step in the actions
	private void TimeOutBail()
	{
		if(load1) { return; }

		load1 = true;
		CheckFinishLoading();
	}

	private void HandlePreloadAssetSuccess()
	{
		if(load1) { return; }

		load1 = true;
		CheckFinishLoading();
	}

	private void HandlePreloadAssetFailure()
	{
		if(load1) { return; }

		Logger.Log("Unable to load preload assert - failure", 2, LogTag.FileLoading);

		load1 = true;

		CheckFinishLoading();
	}

	private void HandleLoadSceneFailure()
	{
		Logger.Log("Unable to load scene - failure", 2, LogTag.FileLoading);
		//Default to the normal environment
		SceneManager.Instance.LoadDefaultEnvironment(true, FinishLoadingScene);
        Game.Instance.CurrentLevel.LoadedSceneName = Globals.DefaultEnvironment;
    }

    private void HandleLoadSceneSuccess()
    {
        Game.Instance.CurrentLevel.LoadedSceneName = mScene;
        FinishLoadingScene();
    }

    private void FinishLoadingScene()
    {
		load2 = true;
		CheckFinishLoading();
    }
}
