/*
 * Resumes the current level with the arguments true and false, then ends at once.
 */
using UnityEngine;

public class StartGameAction : BaseAction
{
	public StartGameAction()
	{

	}

    public override bool CanStart()
    {
        return true;
    }
	public override bool Start()
	{
		base.Start ();

		Game.Instance.CurrentLevel.Resume(true,false);
		End ();

		return true;
	}
}
