/*
 * Shows the game HUD and the game info HUD, waiting first for any active info HUD to finish
 * exiting. The action ends only after both dialogs have reported being shown.
 */
using UnityEngine;

public class ShowGameHudAction : BaseAction
{
	/// <summary>
	/// Set by HUD1 and HUD2. End runs on whichever callback arrives second, so the order of the two
	/// shows does not matter.
	/// </summary>
	private bool hud1 = false;
	private bool hud2 = false;

	public ShowGameHudAction()
	{
	
	}
    public override bool CanStart()
    {
        return true;
    }
	public override bool Start()
	{
		base.Start ();

		GameInfoController gameInfo = DialogManager.Instance.GetActiveDialog<GameInfoController>("GameInfoHUD");
		if(DialogManager.Instance.IsActiveUI("GameInfoHUD") )
		{
			gameInfo.ExitCompleteActions.Add(ShowHUDs);
		}
		else
		{
			ShowHUDs();
		}

		return true;
	}

	public void ShowHUDs()
	{
		DialogManager.Instance.Show("GameHUD", HUD1);

		GameInfoController gameInfo = DialogManager.Instance.Show("GameInfoHUD", HUD2) as GameInfoController;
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
	
	public void HUD1()
	{
		hud1 = true;
		Logger.Log("HUD 1 Set!", 1, LogTag.Dialogs);
		if(hud1 && hud2)
		{
			End ();
		}
	}
	
	public void HUD2()
	{
		hud2 = true;
		Logger.Log("HUD 2 Set!", 1, LogTag.Dialogs);
		if(hud1 && hud2)
		{
			End ();
		}
	}
}
