/*
 * Skip banner shown during tutorials. Entering puts the game HUD into tutorial mode, slides the
 * content in and routes the back button to HandleSkip. Exiting hides the content at once, drops
 * the listener and calls Exited directly, which ends the HUD's tutorial mode.
 */
using UnityEngine;

public class TutorialSkipController : DialogController 
{
	public GameObject Content;
	
	public TutorialSkipController()
	{
		
	}

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		
		// Sets the start position each time, so the 100-unit SlideDown in Enter begins from the
		// same spot.
		Content.GetComponent<RectTransform>().anchoredPosition = new Vector2(-20f, 88f);
		
		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
	}

	public override void Enter()
	{
		GameHudController ctrl = (GameHudController)DialogManager.Instance.GetActiveDialog("GameHUD");
		if(ctrl != null)
		{
			ctrl.StartTutorialMode();
		}
		
		SlideDown(Content, 100f, 0.5f, Entered, 0.5f, EaseType.EaseOutQuint);

		Signal.AddListener(SigType.BackButton, HandleBackButton, true);
		
		base.Enter();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		
		// No exit animation: the content is hidden and Exited runs immediately below.
		Content.SetActive(false);
		
		Signal.RemoveListener(SigType.BackButton, HandleBackButton);
		
		Exited();
	}

	public override void Exited()
	{
		// ForceGetDialog is used here, unlike the active-only lookup in Enter.
		GameHudController ctrl = (GameHudController)DialogManager.Instance.ForceGetDialog("GameHUD");
		if(ctrl != null)
		{
			ctrl.EndTutorialMode();
		}
		else
		{
			Logger.Log("Could not turn off tutorial mode!!", LogType.Error, LogTag.Tutorials);
		}
		
		base.Exited();
	}
	
	#region Button Handlers
	
	public void HandleSkip()
	{
		Game.Instance.Tutorials.SkipCurrentTutorial();
		// The removal goes by this dialog's registered name, so the name must match.
		DialogManager.Instance.Remove("TutorialSkipDialog");
	}
	
	#endregion
	
	#region Signal Handlers
	
	private void HandleBackButton()
	{
		HandleSkip();
	}
	
	#endregion
}
