/*
 * Shows a two-button confirm/cancel dialog. Initialize sizes the panel for the optional body text
 * and makes every graphic in the panel transparent, so Enter can fade them in together with the
 * darkened backdrop. Exit fades them out again. SetData supplies the title, the body and both
 * callbacks, which reach DialogManager when the OK, Cancel or back button removes the dialog. The
 * back-button listener is registered only between Enter and Exit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GenericChoiceDialog : DialogController
{
	private const float WIDTH = 540f;
	
	public GameObject Panel;
	public GameObject Darken;
	
	public Text TitleText;
	public Text TextBody;

	public Text ConfirmText;
	public Text CancelText;

	public bool UseText = false;

	private Graphic[] mPanelGraphics;
	private Image mGradient;
	
	private Action mOnOk;
	private Action mOnCancel;
	
	public override bool Initialize(string name)
	{
		base.Initialize(name);
		
		Darken.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
		
		// Grows the panel by the body's preferred height. This uses whatever text the body holds
		// at Initialize, before SetData replaces it.
		if (UseText) {
			TextBody.gameObject.SetActive (true);
			RectTransform rectT = Panel.GetComponent<RectTransform>();
			Vector2 currentSize = rectT.sizeDelta;
			rectT.sizeDelta = new Vector2(
				currentSize.x,
				currentSize.y + TextBody.preferredHeight
			);
		}
		
		// Cached for FadeIn and FadeOut. The fades drive the gradient material's _Alpha alongside
		// the graphic alphas.
		mPanelGraphics = Panel.GetComponentsInChildren<Graphic>();
		mGradient = Panel.GetComponent<Image>();
		mGradient.material = ColorUtils.GenericMaterial();
		
		// Starts the panel fully transparent so it stays invisible until FadeIn raises the alpha.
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
	
	public void SetData(
		string i_header, 
		string i_body,
		Action i_OK,
		Action i_Cancel
	)
	{
		TitleText.text = i_header;
		if (string.IsNullOrEmpty(i_body)) {
			TextBody.gameObject.SetActive(false);
		} else {
			TextBody.gameObject.SetActive(true);
			TextBody.text = i_body;
		}
		// store the callbacks for the end of the transition
		mOnOk = i_OK;
		mOnCancel = i_Cancel;
	}

	public void SetConfirmAction(Action onConfirm)
	{
		mOnOk = onConfirm;
	}
	
	// Handler for accept button
	public void OnOKButton()
	{
		// The callback is not invoked here; it is passed to DialogManager.Remove together with the
		// dialog name.
		DialogManager.Instance.Remove("GenericChoiceDialog", mOnOk);
	}
	
	public void OnCancelButton()
	{
		DialogManager.Instance.Remove("GenericChoiceDialog", mOnCancel);
	}

	/// <summary>
	/// The back button takes the cancel path, so it runs mOnCancel.
	/// </summary>
	private void OnBackButton()
	{
		// Treat back button as cancel button
		OnCancelButton();
	}

	/// <summary>
	/// The tween's update value is written straight into each graphic's alpha, replacing its
	/// previous alpha while keeping its RGB tint. FadeOut writes 1 minus the same value.
	/// </summary>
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
}
