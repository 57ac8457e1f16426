/*
 * Removes any active screen transition dialog and ends once its removal finishes. Level music
 * starts with a value of 2.0 without waiting on the dialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class TransitionClearAction : BaseAction
{
	public TransitionClearAction()
	{

	}

    public override bool CanStart()
    {
        return true;
    }
	public override bool Start()
	{
		base.Start ();
		
		DialogController activeDialog = DialogManager.Instance.GetActiveDialog("ScreenTransition");
		if(activeDialog)
		{
			DialogManager.Instance.Remove("ScreenTransition", () => End());
		}
		else
		{
			End();
		}

		float transitionTime = 2.0f;

		MusicManager.Instance.StartLevelMusic(transitionTime);
		return true;
	}
	
}
