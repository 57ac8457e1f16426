/*
 * Loads the goals HUD for the current level, then sends the LevelReady signal with the level ID
 * and ends.
 */
using UnityEngine;

public class ShowObjectivesAction : BaseAction
{
	public ShowObjectivesAction()
	{

	}
    public override bool CanStart()
    {
        return true;
    }
	public override bool Start()
	{
		base.Start ();

		Game.Instance.CurrentLevel.Goals.LoadHUD(OnGoalsHUDLoaded);

		return true;
	}
    void OnGoalsHUDLoaded()
    {
        Signal.Send(SigType.LevelReady, Game.Instance.CurrentLevel.Data.ID);
        End();
    }

}
