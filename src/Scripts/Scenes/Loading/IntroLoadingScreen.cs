using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class IntroLoadingScreen : MonoBehaviour
{

	public Text TextLoading;
	public Text TextPercent;

	void Start ()
	{

		// {0:P} multiplies by 100, so a progress of 0.45 shows as about 45 %, in the current
		// culture's format.
		this.TextPercent.text = string.Format("{0:P}", 0);

		StartCoroutine(this.StartLoadingScene());


	}

	/// <summary>
	/// COROUTINE: load the scene asynchronously
	/// </summary>
	/// <returns>The loading scene.</returns>
	private IEnumerator StartLoadingScene()
	{
		//load scene asychronously
		var loading = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Main");

		//don't load the scene yet
		loading.allowSceneActivation = false;

		//keep track of how much progress has been made by updating the text
		while(!loading.isDone)
		{
			
			// While allowSceneActivation is false, Unity holds progress at 0.9 and isDone stays
			// false. The loop only ends after activation is allowed below.
			Logger.Log ("Progress ---- " + loading.progress, LogType.Info);
			//update the text
			this.TextPercent.text =  string.Format("{0:P}", loading.progress);

			//Scene has finished loading, but Unity has not started it yet
			if(loading.progress >= 0.9f)
			{
				//Activate the scene when Start has ended
				loading.allowSceneActivation = true;
			}

			//wait a little before resuming
			yield return null;
		}
		Logger.Log("Loading scene Main", LogType.Info);
	}
}
