/*
 * Shows a single message over a dimmed backdrop. Initialize caches the panel's graphics and makes
 * them transparent, and Enter fades them and the backdrop in. Once the fade ends, Entered removes
 * the dialog immediately if SetData never supplied text or the gradient material is missing.
 * HandleExit runs the optional onExit callback and then removes the dialog. SetData can also move
 * the dialog onto the tutorial canvas so it appears above it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class GenericDialogController : DialogController
{
	public GameObject Panel;
	public GameObject MessageText;
	public GameObject Darken;
	
	private const float WIDTH = 540f;
	
	private Graphic[] mPanelGraphics;
	private Image mGradient;

	private Text mText;
	public Action mOnExit;

	public override bool Initialize(string name)
	{		
		// Cached once. Graphics added under the panel later are not touched by FadeIn or FadeOut.
		mPanelGraphics = Panel.GetComponentsInChildren<Graphic>();
		
		base.Initialize(name);

		Darken.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
		mGradient = Panel.GetComponent<Image>();
		mGradient.material = ColorUtils.GenericMaterial();

		for(int i = 0; i < mPanelGraphics.Length; i++)
		{
			Color col = mPanelGraphics[i].color;
			mPanelGraphics[i].color = new Color(col.r, col.g, col.b, 0f);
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
	}

	public override void Entered()
	{
		base.Entered();
		// mText is assigned only in SetData, so SetData has to run before the Enter fade
		// completes. An empty string fails this check too.
		if(mText == null || string.IsNullOrEmpty(mText.text) || mGradient == null || mGradient.material == null)
		{
			// If Data was not set correctly we close the dialog instant
			DialogManager.Instance.Remove("GenericDialog");
		}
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
	
	// Public Methods
	public void HandleExit()
	{
		// The callback runs directly, before removal, so it executes while this dialog is still
		// open.
		if (mOnExit != null) {
			mOnExit();
		}
		// User Requested that the message be removed
		DialogManager.Instance.Remove("GenericDialog");
	}
	
	public void SetData(string text, Action onExit = null, bool showOverAll = false)
	{
		mOnExit = onExit;
		mText = MessageText.GetComponent<Text>();
		mText.text = text;

		if (showOverAll)
		{
			// Change parent to tutorial canvas to appear on top of tutorial canvas
			if (Game.Instance.Tutorials != null)
			{
				Game.Instance.Tutorials.CanvasContainer.gameObject.SetActive(true);
				// With worldPositionStays false, the dialog keeps its local layout values under
				// the new parent instead of holding its world position.
				this.gameObject.transform.SetParent(Game.Instance.Tutorials.CanvasContainer, false);
			}
			// The sorting order is raised even when no tutorial canvas exists to reparent onto.
			this.SortingOrder = 10000;
		}
	}

}
