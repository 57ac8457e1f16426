using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The game's scene loading: chapter maps and level environments are loaded beside the boot scene, which keeps the
/// managers, the cameras, the UI canvas and the "Game" parent object of the board. A map load (additive == false)
/// becomes the active scene and starts the map's MapManager; an environment (additive == true) is loaded on top of it.
/// Each scene's first root object is its scene object, holding its SceneController or MapManager.
/// </summary>
public class SceneManager
{
	public const string kGameParentName = "Game";
	public const string kDefaultMap = "DefaultMap";

	private static SceneManager _instance;

	private GameObject mGameParent;
	private HashSet<string> mUnloading = new HashSet<string>();

	public static SceneManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new SceneManager();
			}
			return _instance;
		}
	}

	public bool Loading { get; set; }

	public GameObject GameParent
	{
		get
		{
			if (mGameParent == null)
			{
				mGameParent = GameObject.Find(kGameParentName);
				if (mGameParent == null)
				{
					Logger.Log("No " + kGameParentName + " object in the scene, creating one", 2, LogTag.FileLoading);
					mGameParent = new GameObject(kGameParentName);
				}
			}
			return mGameParent;
		}
	}

	public GameObject UIParent
	{
		get { return DialogManager.Instance.UIParent.gameObject; }
	}

	public GameObject GetParentObject()
	{
		return GameParent;
	}

	#region Loading

	public void LoadScene(string name, bool additive, Action onComplete, Action onFail = null)
	{
		if (string.IsNullOrEmpty(name))
		{
			Logger.Log("Error! LoadScene with no scene name", 3, LogTag.FileLoading);
			if (onFail != null)
			{
				onFail();
			}
			return;
		}

		UnityEngine.SceneManagement.Scene loaded = UnityEngine.SceneManagement.SceneManager.GetSceneByName(name);
		// a scene still unloading is loaded afresh once the unload is done (the operations run in order)
		if (loaded.IsValid() && loaded.isLoaded && !mUnloading.Contains(name))
		{
			FinishLoad(name, additive, onComplete);
			return;
		}

		Logger.Log("Loading scene " + name + (additive ? " (environment)" : " (map)"), 1, LogTag.FileLoading);
		Loading = true;
		AsyncOperation op = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(name, UnityEngine.SceneManagement.LoadSceneMode.Additive);
		if (op == null)
		{
			Loading = false;
			Logger.Log("Error! Could not load scene " + name, 3, LogTag.FileLoading);
			if (onFail != null)
			{
				onFail();
			}
			return;
		}

		op.completed += delegate(AsyncOperation done)
		{
			UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(name);
			if (!scene.IsValid() || !scene.isLoaded)
			{
				Loading = false;
				Logger.Log("Error! Scene " + name + " failed to load", 3, LogTag.FileLoading);
				if (onFail != null)
				{
					onFail();
				}
				return;
			}
			FinishLoad(name, additive, onComplete);
		};
	}

	private void FinishLoad(string name, bool additive, Action onComplete)
	{
		Loading = false;
		if (!additive)
		{
			UnityEngine.SceneManagement.SceneManager.SetActiveScene(UnityEngine.SceneManagement.SceneManager.GetSceneByName(name));
			GameObject map = GetSceneObject(name);
			MapManager mapManager = map != null ? map.GetComponentInChildren<MapManager>() : null;
			if (mapManager != null && Game.Instance.CurrentMapManager != mapManager)
			{
				mapManager.Initialize();
			}
		}
		if (onComplete != null)
		{
			onComplete();
		}
	}

	// the fallback for a level scene that could not load (its bundle missing): the game names the scene it really has,
	// so that the level's end finds it (Level.HideBackground, Layout read Game.Scene)
	public void LoadDefaultEnvironment(bool additive, Action onComplete)
	{
		Game.Instance.Scene = Globals.DefaultEnvironment;
		LoadScene(Globals.DefaultEnvironment, additive, onComplete);
	}

	public void LoadDefaultMap(bool additive, Action onComplete)
	{
		LoadScene(kDefaultMap, additive, onComplete);
	}

	public void UnloadScene(string name)
	{
		UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(name);
		if (!scene.IsValid() || !scene.isLoaded)
		{
			return;
		}
		Logger.Log("Unloading scene " + name, 1, LogTag.FileLoading);
		AsyncOperation op = UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(scene);
		mUnloading.Add(name);
		op.completed += delegate(AsyncOperation done) { mUnloading.Remove(name); };
	}

	#endregion

	#region Scene Objects

	public GameObject GetSceneObject(string name)
	{
		UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(name);
		if (!scene.IsValid() || !scene.isLoaded || scene.rootCount == 0)
		{
			return null;
		}
		return scene.GetRootGameObjects()[0];
	}

	public SceneController GetSceneController(string name)
	{
		GameObject obj = GetSceneObject(name);
		return obj != null ? obj.GetComponentInChildren<SceneController>() : null;
	}

	// "Game" is the board's parent in the boot scene, any other name a loaded scene's object.
	public void MoveToScene(GameObject obj, string scene)
	{
		if (obj == null)
		{
			return;
		}

		GameObject parent = null;
		if (scene == kGameParentName)
		{
			parent = GameParent;
		}
		else
		{
			parent = GetSceneObject(scene);
		}

		if (parent == null || parent == obj)
		{
			return;
		}
		obj.transform.SetParent(parent.transform, true);
	}

	#endregion
}
