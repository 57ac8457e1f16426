/*
 * Shows a busy dialog with a spinner, optional body text and a cancel action. Initialize starts
 * the spinner and makes the panel's graphics transparent so Enter can fade them in with the
 * backdrop; Exit fades everything out. Cancelling, with the button or with the back button between
 * Enter and Exit, removes the dialog and passes the SetCancelAction callback to DialogManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GenericProcessingController : DialogController
{
	private const float WIDTH = 540f;

	public GameObject Panel;
	public GameObject Darken;
	public GameObject Spinner;
	public GameObject Button;

	public Text TitleText;
	public Text TextBody;

	public Text CancelText;

	/// <summary>
	/// These flags are hidden in the Inspector. UseText only takes effect in Initialize, where it
	/// grows the panel by the body text's preferred height.
	/// </summary>
	[HideInInspector]
	public bool UseSpinner = true;
	[HideInInspector]
	public bool UseText = false;
	[HideInInspector]
	public bool UseButton = false;

	private Graphic[] mPanelGraphics;
	private Image mGradient;

	/// <summary>
	/// Stays null until SetCancelAction is called and is passed to DialogManager.Remove on cancel.
	/// </summary>
	private Action mOnCancel;

	/// <summary>
	/// The running spinner tween. It is kept so that a restart can kill it first rather than stack
	/// a second rotation on the spinner.
	/// </summary>
	private TweenSequence mSeq;
	
	public override bool Initialize(string name)
	{
		base.Initialize(name);

		Darken.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);

		RectTransform rectT = Panel.GetComponent<RectTransform>();
		// The spinner is started here, before the graphics below are made transparent.
		StartSpinner();

		if (UseText) {
			TextBody.gameObject.SetActive (true);
			Vector2 currentSize = rectT.sizeDelta;
			rectT.sizeDelta = new Vector2(
				currentSize.x,
				currentSize.y + TextBody.preferredHeight
			);
		}

		mPanelGraphics = Panel.GetComponentsInChildren<Graphic>();
		mGradient = Panel.GetComponent<Image>();
		mGradient.material = ColorUtils.GenericMaterial();
		
		Graphic[] pGraphs = Panel.GetComponentsInChildren<Graphic>();
		for(int i = 0; i < pGraphs.Length; i++)
		{
			Color col = pGraphs[i].color;
			pGraphs[i].color = new Color(col.r, col.g, col.b, 0f);
		}

		return true;
	}
	
	public override void Enter() 
	{
		base.Enter();

		FadeContents(
			Darken, 
			0f, 
			0.8f, 
			0.5f, 
			Entered, 
			0f, 
			EaseType.EaseOutQuart
		);
		
		Tween.CreateSequence("GenericFadeIn", gameObject)
			.AddClip(Tween.OnUpdate(FadeIn, 0.5f, EaseType.EaseOutQuart))
			.Play();

		Signal.AddListener(SigType.BackButton, OnBackButton, true);
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		
		FadeContents(
			Darken, 
			0.8f, 
			0f, 
			0.5f, 
			Exited, 
			0f, 
			EaseType.EaseOutQuart
		);
		
		Tween.CreateSequence("GenericFadeOut", gameObject)
			.AddClip(Tween.OnUpdate(FadeOut, 0.5f, EaseType.EaseOutQuart))
			.Play();

		Signal.RemoveListener(SigType.BackButton, OnBackButton);
	}

	public void SetCancelAction(Action onCancel)
	{
		mOnCancel = onCancel;
	}

	public void OnCancelButton()
	{
		// The cancel callback is passed to DialogManager.Remove rather than invoked here.
		DialogManager.Instance.Remove("GenericProcessingDialog", mOnCancel);
	}

	private void OnBackButton()
	{
		OnCancelButton();
	}

	void FadeIn(float preTime)
	{
		for(int i = 0; i < mPanelGraphics.Length; i++)
		{
			Color fadeColor = mPanelGraphics[i].color;
			mPanelGraphics[i].color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, preTime);
		}

		mGradient.material.SetFloat("_Alpha", preTime);
	}
	
	void FadeOut(float preTime)
	{
		for(int i = 0; i < mPanelGraphics.Length; i++)
		{
			Color fadeColor = mPanelGraphics[i].color;
			mPanelGraphics[i].color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, 1f - preTime);
		}

		mGradient.material.SetFloat("_Alpha", 1f - preTime);
	}

	// Start Spinning the Spinner BB!!!
	private void StartSpinner()
	{
		if (mSeq != null)
			mSeq.ForceKill ();
		Spinner.SetActive (true);

		mSeq = Tween.CreateSequence ("ButtonSpinner", Spinner);
		// -36000 degrees over 120 seconds is 100 turns at 300 degrees per second, and linear
		// easing keeps the speed constant. The rotation ends after two minutes unless the spinner
		// is restarted.
		mSeq.AddClip(Tween.RotateTo(new Vector3(0f,0f,-36000f), 120f, EaseType.Linear)).Play();
	}

	// Stop Spinning the Spinner BB!!!
	private void EndSpinner()
	{
		if (mSeq != null)
			mSeq.ForceKill ();
		Spinner.SetActive (false);
	}
}
