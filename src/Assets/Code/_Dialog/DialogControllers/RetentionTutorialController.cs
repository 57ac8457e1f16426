/*
 * Runs a tutorial overlay whose contents, panel material and dark backdrop fade in and out
 * together. It closes only once the player has clicked and at least one second has passed since
 * the fade-in finished. HandleExit and HandleTimeMet each set their own flag and check the
 * other's, so whichever comes second removes both this dialog and "RetentionLostDialog". An action
 * registered with OnExit runs once, after the fade-out ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class RetentionTutorialController : DialogController 
{	
	public Image Darken;
	public GameObject Contents;
	public List<Image> Presents;

	private Graphic[] mContentGraphics;
	private Image mPanelImage;

	private bool mMinTimeMet;
	private bool mClicked;

	private System.Action mExitAction;

	public override bool Initialize(string name) 
	{
		base.Initialize (name);

		// Graphics are captured once here, so children added later are not faded.
		mContentGraphics = Contents.GetComponentsInChildren<Graphic>();
		mPanelImage = Contents.GetComponent<Image> ();

		mPanelImage.material = ColorUtils.LargeTutorialMaterial ();

		// Contents start fully transparent so that Enter can fade them in.
		FadeContents (0.0f);

		Presents [0].sprite = ResourceManager.GetSprite ("Present_Tiny1");

		// When more than one present slot exists, indexes 1 to 7 are filled, so the list then
		// needs eight entries.
		if (Presents.Count > 1) {
			Presents [1].sprite = ResourceManager.GetSprite ("Present_Small1");
			Presents [2].sprite = ResourceManager.GetSprite ("Present_Medium1");
			
			Presents [3].sprite = ResourceManager.GetSprite ("Present_Large1");
			Presents [4].sprite = ResourceManager.GetSprite ("Present_Huge1");
			
			Presents [5].sprite = ResourceManager.GetSprite ("Present_Gigantic1");
			Presents [6].sprite = ResourceManager.GetSprite ("Present_Gigantic2");
			Presents [7].sprite = ResourceManager.GetSprite ("Present_Gigantic3");
		}

		return true;
	}

	public void OnExit(Action action)
	{
		mExitAction = action;
	}

	public override void Terminate()
	{
		base.Terminate ();
	}
		
	public override void Enter()
	{
		base.Enter ();

		Tween.CreateSequence ("FadeInRetTut", gameObject, Entered).AddClip(Tween.OnUpdate(FadeIn, 0.5f, EaseType.Linear)).Play();
	}

	public override void Entered()
	{
		// The one-second minimum starts only after the fade-in completes, because Entered is the
		// fade-in's completion callback.
		Wait.For (1.0f, HandleTimeMet);
		base.Entered ();
	}

	public override void Exit(bool terminate)
	{
		base.Exit (terminate);

		Tween.CreateSequence ("FadeOutRetTut", gameObject, Exited).AddClip(Tween.OnUpdate(FadeOut, 0.3f, EaseType.Linear)).Play();
	}

	public override void Exited()
	{
		base.Exited ();

		if (mExitAction != null) {
			mExitAction ();
			// Cleared after running so that a later exit does not call it again.
			mExitAction = null;
		}
	}

	public void HandleExit()
	{
		mClicked = true;
		if (mMinTimeMet == true) 
		{
			DialogManager.Instance.Remove ("RetentionTutorialDialog");
			DialogManager.Instance.Remove ("RetentionLostDialog");
		}
	}

	private void HandleTimeMet()
	{
		mMinTimeMet = true;
		if (mClicked == true) 
		{
			DialogManager.Instance.Remove ("RetentionTutorialDialog");
			DialogManager.Instance.Remove ("RetentionLostDialog");
		}
	}


	private void FadeIn(float f)
	{
		FadeContents(f);
	}

	private void FadeOut(float f)
	{
		FadeContents (1-f);
	}
		
	private void FadeContents(float a)
	{		
		for (int i = 0; i < mContentGraphics.Length; ++i) {
			Color c = mContentGraphics [i].color;
			mContentGraphics [i].color = new Color (c.r, c.g, c.b, a);
		}

		mPanelImage.material.SetFloat ("_Alpha", a);

		// The backdrop peaks at 0.8 alpha, so at a = 0.5 it is 0.4 black.
		Darken.color = new Color (0, 0, 0, 0.8f * a);
	}
}
