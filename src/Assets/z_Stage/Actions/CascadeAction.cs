/*
 * Starts a tile cascade through CascadeUtil and ends the action only when the cascade calls back
 * into FinishCascade.
 */
using System;
using UnityEngine;

public class CascadeAction : BaseAction
{
	private Action mEndAction = null;

	public CascadeAction()
	{

	}

    public override bool CanStart()
    {
        return true;
    }
	public override bool Start()
	{
		base.Start ();

		CascadeUtil.CascadeTiles(FinishCascade);

		return true;
	}

	public void FinishCascade()
	{
		End();
    }
}
