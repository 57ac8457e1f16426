/*
 * Shows the countdown dialog on the main canvas and hands it End, so the action finishes when the
 * countdown reaches its go moment.
 */
using UnityEngine;

public class CountdownAction : BaseAction
{
    
	public CountdownAction()
	{

	}

    public override bool CanStart()
    {
        return true;
    }
	public override bool Start()
	{
		base.Start ();
        CountdownController countdown = DialogManager.Instance.Show<CountdownController>("Countdown_UI", CanvasTarget.Main);
        countdown.SetOnGoAction(this.End);
        

		return true;
	}
}
