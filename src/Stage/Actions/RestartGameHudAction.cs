/*
 * Shows the game HUD and the game info HUD, resetting the info HUD's score bar. The action ends
 * only when the game HUD reports being shown and does not wait on the info HUD.
 */
using UnityEngine;

public class RestartGameHudAction : BaseAction
{
	public RestartGameHudAction()
	{

	}
    public override bool CanStart()
    {
        return true;
    }
	public override bool Start()
	{
		base.Start ();

		ShowHUDs();

		return true;
	}
	
	public void ShowHUDs()
	{
		DialogManager.Instance.Show("GameHUD", EndShowHuds);

		GameInfoController gameInfo = DialogManager.Instance.Show("GameInfoHUD") as GameInfoController;
		if(gameInfo != null)
		{
			gameInfo.ResetScoreBar();
			gameInfo.PlayDeActivate();	//start off here
		}

		if(Globals.DebugTiles)
		{
			DialogManager.Instance.Show("DebugActionsDisplay");
		}
	}
	
	public void EndShowHuds()
	{
		Logger.Log("Finish Show Resart HUDs.", 2, LogTag.Dialogs);
		End();
    }
}
