/*
 * Runs the single-step rate-the-app prompt. Initialize parks the panel 1000 units below its place
 * with a clear backdrop, and Enter slides it up while darkening the backdrop and catching the back
 * button. Each button handler removes the dialog. Exit fades every graphic except the exit button,
 * and Exited tells RateAppManager the prompt is closed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class RateAppController : DialogController
{
	public GameObject Darken;
	public GameObject Contents;

	public Text MainTitle;
	public Text SubTitle;

	Graphic[] mGraphics;
	Image mPanel;

	public List<Graphic> ExitButton;

	public override bool Initialize(string name)
	{
		base.Initialize(name);

		//Set the dark background alpha and the contents alpha
		Darken.GetComponent<Image>().color = new Color(0, 0, 0, 0);

		//Get the panel image and change to gradient panel material
		mPanel = Contents.GetComponent<Image>();
		mPanel.material = ColorUtils.GenericMaterial();

		// Child graphics are captured once here, so graphics added later are not faded.
		mGraphics = Contents.GetComponentsInChildren<Graphic>();
		for(int i = 0; i < ExitButton.Count; i++)
		{
			// The exit button graphics start fully transparent, and FadeOut skips them, so they
			// keep that alpha.
			ExitButton[i].color = new Color(0, 0, 0, 0);
		}

		MoveBy(Contents, new Vector3(0, -1000, 0));
		// FadeOut(0) sets alpha to 1, so the panel starts opaque but off screen.
		FadeOut(0);

		//Change Text if previous version
		if(SaveUtils.RatedPreviousVersion())
		{
			MainTitle.text = CSVManager.Get("GameText", "rate_version", CSVManager.Language).ToUpper();
			SubTitle.gameObject.SetActive(false);
		 }

		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
	}

	public override void Enter()
	{
		base.Enter();

		FadeContents(Darken, 0.0f, 0.8f, 0.5f);
		SlideUp(Contents, 1000.0f, 0.6f, Entered);
		
		// The back button handler is added on Enter and removed on Exit; pressing back acts as
		// AskLater.
		Signal.AddListener(SigType.BackButton, HandleBackButton, true);
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		FadeContents(Darken, 0.8f, 0.0f, 0.4f);

		// Exited runs when this 0.5 s fade ends, and that closes the prompt in RateAppManager.
		Tween.CreateSequence("FadeOutRateApp", gameObject, Exited).AddClip(Tween.OnUpdate(FadeOut, 0.5f)).Play();
		
		Signal.RemoveListener(SigType.BackButton, HandleBackButton);
	}

	public void SetData(bool seenBefore = false)
	{
		if(!seenBefore)
		{
			return;
		}
	}

	void FadeOut(float f)
	{
		for(int i = 0; i < mGraphics.Length; i++)
		{
			if(ExitButton.Contains(mGraphics[i]))
			{
				continue;
			}
			Color c = mGraphics[i].color;
			mGraphics[i].color = new Color(c.r, c.g, c.b, 1f - f);
		}
		mPanel.material.SetFloat("_Alpha", 1f - f);
	}

	void FadeIn(float f)
	{
		for(int i = 0; i < mGraphics.Length; i++)
		{
			Color c = mGraphics[i].color;
			mGraphics[i].color = new Color(c.r, c.g, c.b, f);
		}
		mPanel.material.SetFloat("_Alpha", f);
	}

	public override void Exited()
	{
		base.Exited ();
		RateAppManager.Instance.CloseRateAppPrompt();
	}

	public void RateApp()
	{
		Application.OpenURL(Game.Instance.Tuning.URL.AndroidRateURL);

		//Save as rated
		SaveUtils.RatedThisVersion(true);

		DialogManager.Instance.Remove("RateAppDialog");
	}

	public void NoThanks()
	{
		SaveUtils.NeverAskForRateAgain();
		DialogManager.Instance.Remove("RateAppDialog");
	}

	public void AskLater()
	{
		DialogManager.Instance.Remove("RateAppDialog");
	}

	private void HandleBackButton()
	{
		AskLater();
	}
}
