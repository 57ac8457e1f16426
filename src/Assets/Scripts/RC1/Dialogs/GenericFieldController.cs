/*
 * Shows a title and one numbered field module per string passed to SetData, stacked down the
 * panel. HandleExit passes the completion callback to DialogManager when it removes the dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GenericFieldController : DialogController
{
	public RectTransform Panel;
	
	public Text Title;
	
	private Action mOnComplete;
	
	public override bool Initialize(string name)
	{
		base.Initialize(name);
		return true;
	}
	
	public override void Terminate()
	{
		base.Terminate();
	}
	
	public override void Enter() 
	{
		base.Enter();
		Entered();
	}
	
	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		Exited();
	}
	
	public void SetData(string title, Action onComplete, params string[] strings)
	{
		Title.text = title;
		mOnComplete = onComplete;
		
		for (int i = 0; i < strings.Length; i++)
		{
			// Rows sit 80 apart below a 125 offset, and the panel grows to match. For example,
			// three strings place rows at -125, -205 and -285 and make the panel 540 by 365.
			GFD_FieldModule module = AddModule<GFD_FieldModule>("GFD_FieldModule", Panel.gameObject, new Vector2(0f, -125f - 80f * i));
			module.Title.text = "Field " + (i + 1);
			module.Field.text = strings[i];
		}
		
		Panel.sizeDelta = new Vector2(540f, 125f + 80f * strings.Length);
	}

	// Handles all exit functionality
	public void HandleExit()
	{
		DialogManager.Instance.Remove("GenericFieldDialog", mOnComplete);
	}
}
