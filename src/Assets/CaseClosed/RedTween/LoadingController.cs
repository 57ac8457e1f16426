/*
 * Base loading dialog with a fill-image progress bar: Progress shows the given fraction only while
 * entered and not exiting and resets it to 0 otherwise, and SetText is an empty hook.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class LoadingController : DialogController
{
	public Image LoadingBar;

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		LoadingBar.fillAmount = 0;
		return true;
	}

	public override void Enter ()
	{
		base.Enter();
	}

	public override void Exit(bool terminate = false)
	{
		base.Exit(terminate);
	}

	public virtual void Progress(float f)
	{
		if(IsEntered && IsExiting == false)
		{
			LoadingBar.fillAmount = f;
		}
		else
		{
			LoadingBar.fillAmount = 0;
		}
	}

	public virtual void SetText(string i_title)
	{
		
	}
}
