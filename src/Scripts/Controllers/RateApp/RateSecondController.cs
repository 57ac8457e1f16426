/*
 * Second step of the rate prompt, set up from the answer in RateFirstController. SetData fills the
 * texts for either the rating path or the feedback path, and HandleConfirm opens the matching URL.
 * Each of the three handlers removes the dialog and closes the prompt in RateAppManager. Showing,
 * hiding and fading work as in the first step: the panel is parked 1000 units down and slid up on
 * Enter.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class RateSecondController : DialogController
{
	public List<Graphic> IgnoreFadeGraphics = new List<Graphic>();
	private List<Graphic> mFadeGraphics;
	
	public GameObject Panel;
	public GameObject Darken;
	Material mGradient;

	public Text Title;
	public Text SubTitle;
		public Text ConfirmText;

	/// <summary>
	/// Stays false unless SetData passes true, in which case HandleConfirm takes the support path.
	/// </summary>
	bool mLikesBoldMoves;

	public override bool Initialize(string name)
	{
		base.Initialize(name);

		Darken.GetComponent<Image>().color = new Color(0, 0, 0, 0);

		Graphic[] contents = Panel.GetComponentsInChildren<Graphic>();
		mFadeGraphics = new List<Graphic>();
		mFadeGraphics.AddRange(contents);
		for(int i = 0; i < IgnoreFadeGraphics.Count; i++)
		{
			mFadeGraphics.Remove(IgnoreFadeGraphics[i]);
		}

		mGradient = ColorUtils.GenericMaterial();
		Panel.GetComponent<Image>().material = mGradient;

		MoveBy(Panel, new Vector3(0, -1000, 0));
		FadeOut(0);
		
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
		SlideUp(Panel, 1000.0f, 0.6f, Entered);

		// Pressing the back button acts as HandleMaybeLater.
		Signal.AddListener(SigType.BackButton, HandleMaybeLater, true);
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		FadeContents(Darken, 0.8f, 0.0f, 0.4f);

		Tween.CreateSequence("FadeOutRateApp", gameObject, Exited).AddClip(Tween.OnUpdate(FadeOut, 0.5f)).Play();
		Signal.RemoveListener(SigType.BackButton, HandleMaybeLater);
	}

	public void SetData(bool likesBoldMoves)
	{
		mLikesBoldMoves = likesBoldMoves;
		// The positive answer uses a fixed title at font size 32; the negative answer uses
		// localized text.
		if(mLikesBoldMoves)
		{
			Title.text = "ENJOYING BOLD MOVES?";
			Title.fontSize = 32;
			SubTitle.text = CSVManager.Get("GameText", "spare_moment_android", CSVManager.Language);
			ConfirmText.text = CSVManager.Get("GameText", "rate_now", CSVManager.Language);
		}
		else
		{
			Title.text = CSVManager.Get("GameText", "sorry_hear_that", CSVManager.Language).ToUpper();
			SubTitle.text = CSVManager.Get("GameText", "spare_moment_why", CSVManager.Language);
			ConfirmText.text = CSVManager.Get("GameText", "give_feedback", CSVManager.Language);

			// A "no" answer is reported to RateAppManager as soon as the texts are set, before any
			// button is pressed.
			RateAppManager.Instance.ChooseNo();
		}
	}

	public void HandleConfirm()
	{
		// Only the positive path marks this version as rated and reports ChooseRateNow; the
		// negative path just opens the support URL.
		if(mLikesBoldMoves)
		{
			Application.OpenURL(Game.Instance.Tuning.URL.AndroidRateURL);

			//Save as rated
			SaveUtils.RatedThisVersion(true);

			RateAppManager.Instance.ChooseRateNow();
		}
		else
		{
			Application.OpenURL(Game.Instance.Tuning.URL.SupportURL);
		}

		// Both paths then remove the dialog and close the prompt.
		DialogManager.Instance.Remove("RateSecondDialog");
		RateAppManager.Instance.CloseRateAppPrompt();
	}

	public void HandleMaybeLater()
	{
		DialogManager.Instance.Remove("RateSecondDialog");

		RateAppManager.Instance.CloseRateAppPrompt();
	}

	public void HandleNeverAgain()
	{
		DialogManager.Instance.Remove("RateSecondDialog");

		// Unlike HandleMaybeLater, this also calls SaveUtils.NeverAskForRateAgain before closing.
		SaveUtils.NeverAskForRateAgain();

		RateAppManager.Instance.CloseRateAppPrompt();
	}

	public void FadeIn(float f)
	{
		float val = f;
		
		for (int i  = 0; i < mFadeGraphics.Count; i++) 
		{
			Color c = mFadeGraphics [i].color;
			mFadeGraphics [i].color = new Color (c.r, c.g, c.b, val);
		}
		
		mGradient.SetFloat ("_Alpha", val);
	}
	
	public void FadeOut(float f)
	{
		float val = 1 - f;
		
		for (int i  = 0; i < mFadeGraphics.Count; i++) 
		{
			Color c = mFadeGraphics [i].color;
			mFadeGraphics [i].color = new Color (c.r, c.g, c.b, val);
		}
		
		mGradient.SetFloat ("_Alpha", val);
	}
}
