/*
 * First step of the two-step rate prompt: it asks whether the player enjoys the game and routes
 * the answer. Initialize collects the panel's graphics except IgnoreFadeGraphics, hides the
 * backdrop and parks the panel below the screen, and Enter slides it in. HandleChoose logs the
 * answer and opens RateSecondDialog with it. The later and never handlers log the answer, may save
 * a setting, and close the prompt.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class RateFirstController : DialogController
{
	public List<Graphic> IgnoreFadeGraphics = new List<Graphic>();
	
	private List<Graphic> mFadeGraphics;

	public GameObject Panel;
	public GameObject Darken;
	Material mGradient;

	public Text Title;

	public override bool Initialize(string name)
	{
		base.Initialize(name);


		Graphic[] contents = Panel.GetComponentsInChildren<Graphic>();
		Darken.GetComponent<Image>().color = new Color(0, 0, 0, 0);

		mFadeGraphics = new List<Graphic>();
		mFadeGraphics.AddRange(contents);
		for(int i = 0; i < IgnoreFadeGraphics.Count; i++)
		{
			// List.Remove drops only the first match and ignores graphics that are not in the
			// panel.
			mFadeGraphics.Remove(IgnoreFadeGraphics[i]);
		}

		//Change Text if previous version
		if(SaveUtils.RatedPreviousVersion())
		{
			// Players who rated an older version see a different title.
			Title.text = CSVManager.Get("GameText", "enjoying_update", CSVManager.Language);
		}

		mGradient = ColorUtils.GenericMaterial();
		Panel.GetComponent<Image>().material = mGradient;

		MoveBy(Panel, new Vector3(0, -1000, 0));
		// FadeOut(0) gives alpha 1, so the panel is opaque but off screen until Enter.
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

		// Pressing the back button counts as "maybe later" while this dialog is shown.
		Signal.AddListener(SigType.BackButton, HandleMaybeLater, true);
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		FadeContents(Darken, 0.8f, 0.0f, 0.4f);

		Tween.CreateSequence("FadeOutRateApp", gameObject, Exited).AddClip(Tween.OnUpdate(FadeOut, 0.5f)).Play();
		Signal.RemoveListener(SigType.BackButton, HandleMaybeLater);
	}

	public void HandleChoose(bool likesBoldMoves)
	{
		// The prompt is left open here; RateSecondController closes it from its own handlers.
		DialogManager.Instance.Remove("RateFirstDialog");

		//Do Analytics Event
		RateResponse response = likesBoldMoves ? RateResponse.Yes : RateResponse.No;
		RateAppManager.Instance.RateAnalytics(response);

		DialogManager.Instance.Show<RateSecondController>("RateSecondDialog", (ctrl) => 
		{
			ctrl.SetData(likesBoldMoves);
		});
	}

	public void HandleMaybeLater()
	{
		DialogManager.Instance.Remove("RateFirstDialog");

		//Do Analytics Event
		RateAppManager.Instance.RateAnalytics(RateResponse.Later);

		RateAppManager.Instance.CloseRateAppPrompt();
	}

	public void HandleNeverAgain()
	{
		DialogManager.Instance.Remove("RateFirstDialog");

		//Do Analytics Event
		RateAppManager.Instance.RateAnalytics(RateResponse.Never);

		SaveUtils.NeverAskForRateAgain();

		RateAppManager.Instance.CloseRateAppPrompt();
	}

	/// <summary>
	/// FadeIn sets alpha to f and FadeOut sets it to 1 - f, for both the collected graphics and the
	/// panel material's _Alpha.
	/// </summary>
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
