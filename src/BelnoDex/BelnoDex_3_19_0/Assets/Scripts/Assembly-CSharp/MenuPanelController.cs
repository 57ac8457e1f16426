/*
 * Runs the slide-out side menu over the map. A strip of tabs stays on screen, and the main panel
 * slides out by 540 units. Tabs 1 to 3 each load a different module into ModulePanel, and
 * mMenuModule holds the one currently loaded. mShowing, mAnimating and mLockInputs control
 * toggling and back-button input while a slide is in progress. mOnOutComplete holds a callback
 * that runs once, when a hide slide ends. The retention tab is forced open whenever a daily-login
 * reward can be claimed.
 */
using System;
using System.Collections.Generic;
using BelnoDex;
using UnityEngine;
using UnityEngine.UI;

public class MenuPanelController : DialogController
{
	public GameObject Content;

	public GameObject OtherTabs;

	public GameObject FadeObject;

	public List<Image> Highlights;

	public List<Image> InactiveShade;

	public List<Image> TabGradients;

	public GameObject ModulePanel;

	public GameObject Arrow;

	public Image Gradient;

	public GameObject ActionRequiredBlip;

	private bool mShowing;

	private bool mAnimating;

	/// <summary>
	/// Index of the selected tab: 1 is map, 2 is settings, 3 is retention. Index 0 and any other
	/// value only toggle the panel.
	/// </summary>
	private int mTab = 1;

	/// <summary>
	/// The module currently inside ModulePanel. It is swapped through AddModuleOld and
	/// RemoveModuleOld and is null when no module is loaded.
	/// </summary>
	private DialogController mMenuModule;

	private TweenSequence mArrowRotate;

	private bool mLockInputs;

	/// <summary>
	/// Map focus saved when the panel opens. HandleSlideButton showcases it again on close.
	/// </summary>
	private BaseMapMarker mMapFocusMarker;

	/// <summary>
	/// Runs once when a hide slide finishes, then is cleared. ForceClose, ForceOpen and
	/// SetOnCloseAction set it.
	/// </summary>
	private Action mOnOutComplete;

	/// <summary>
	/// Set by SpecialInitialize so the next Enter opens the panel fully instead of showing only the
	/// tab strip.
	/// </summary>
	private bool DisplayOnOpen;

	private bool mFullyShowing;

	public bool Locked
	{
		get
		{
			return mLockInputs;
		}
	}

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		// Content starts 75 units to the left. Enter slides it right by 75, and Exit slides it
		// back out.
		MoveBy(Content, new Vector3(-75f, 0f, 0f));
		Gradient.material = ColorUtils.MenuPanelMaterial();
		if (!DailyLoginManager.Instance.HasData)
		{
			// The third tab in the strip is hidden when daily-login data is missing.
			OtherTabs.gameObject.transform.GetChild(2).gameObject.SetActive(false);
		}
		for (int i = 0; i < TabGradients.Count; i++)
		{
			// Tab gradient materials are chosen by tab number starting at 1, so element 0 gets
			// material 1.
			TabGradients[i].material = ColorUtils.MenuTabMaterial(i + 1);
		}
		mFullyShowing = false;
		return true;
	}

	public void SpecialInitialize()
	{
		DisplayOnOpen = true;
	}

	public override void Terminate()
	{
		// Only a map module has portals to destroy. Any other module type, or none, is passed
		// over.
		MP_MapController mP_MapController = mMenuModule as MP_MapController;
		if (mP_MapController != null)
		{
			mP_MapController.DestroyPortals();
		}
		base.Terminate();
	}

	public override void Enter()
	{
		base.Enter();
		if (DailyLoginManager.Instance.CanClaimReward)
		{
			ActionRequiredBlip.SetActive(true);
		}
		else
		{
			ActionRequiredBlip.SetActive(false);
		}
		// In the normal entry the tab strip slides in 75 units with every tab shaded. The
		// DisplayOnOpen flag is cleared on first use, so only one entry opens the full panel.
		if (!DisplayOnOpen)
		{
			HighlightTab(-1);
			InactiveShade[0].enabled = false;
			FadeObject.SetActive(false);
			Content.GetComponent<RectTransform>().anchoredPosition = new Vector2(-75f, 0f);
			SlideRight(Content, 75f, 0.35f, Entered, 0.5f, EaseType.EaseOutExpo);
			return;
		}
		DisplayOnOpen = false;
		SlideToShow();
	}

	public override void Exit(bool terminate)
	{
		mFullyShowing = false;
		Content.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
		SlideLeft(Content, 75f, 0.25f, Exited, 0f, EaseType.EaseInQuart);
		base.Exit(terminate);
	}

	private void HandleSlideButton()
	{
		// A click during a slide is ignored. EndSlide clears this flag when the slide completes.
		if (mAnimating)
		{
			return;
		}
		mAnimating = true;
		if (mShowing)
		{
			Logger.Log("HandleSlideButton - Slide to Hide Menu Panel.");
			SlideToHide();
			if (Game.Instance.CurrentMapManager != null)
			{
				Game.Instance.CurrentMapManager.ModalUnlock();
				Game.Instance.CurrentMapManager.ShowcaseMarker(mMapFocusMarker);
			}
		}
		else
		{
			Logger.Log("HandleSlideButton - Slide to Show Menu Panel.");
			SlideToShow();
			// Reopening with the retention module already loaded replaces it with a new one, so
			// SetupRetention rebuilds it for the current reward state.
			MP_RetentionController mP_RetentionController = mMenuModule as MP_RetentionController;
			if (mP_RetentionController != null)
			{
				DialogManager.Instance.RemoveModuleOld(mMenuModule, this);
				mMenuModule = DialogManager.Instance.AddModuleOld("MP_RetentionModule", this, ModulePanel);
				SetupRetention();
			}
		}
	}

	private void SlideToShow()
	{
		ActionRequiredBlip.SetActive(false);
		mShowing = true;
		mLockInputs = true;
		Signal.AddListener(SigType.BackButton, HandleBackButton);
		if (DailyLoginManager.Instance.CanClaimReward)
		{
			if (mMenuModule != null)
			{
				DialogManager.Instance.RemoveModuleOld(mMenuModule, this);
			}
			mMenuModule = DialogManager.Instance.AddModuleOld("MP_RetentionModule", this, ModulePanel);
			// A claimable reward always forces the retention tab. Setting this tab also clears any
			// pending close callback.
			mTab = 3;
			HighlightTab(3);
			mOnOutComplete = null;
			SetupRetention();
		}
		else if (mMenuModule == null)
		{
			// mTab is set to 0 first, so that TouchButton(1) sees a different tab and loads the
			// map module. If mTab were already 1, TouchButton would call HandleSlideButton again
			// instead.
			mTab = 0;
			TouchButton(1);
		}
		DialogManager.Instance.Remove("MapHUD");
		HighlightTab(mTab);
		// Shade 0 is on while the panel is out and off while it is in, regardless of which tab
		// HighlightTab just left unshaded.
		InactiveShade[0].enabled = true;
		Content.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
		// Content is reset to 0 before sliding, so the panel always ends at x = 540.
		// EndSlideToShow runs after 0.2 s delay plus 0.5 s.
		SlideRight(Content, 540f, 0.5f, EndSlideToShow, 0.2f, EaseType.EaseInOutQuint);
		OtherTabs.AnimateUIPositionTo(new Vector2(0f, 0f), 0.35f, EaseMode.InOut, EaseFunctionType.Quintic, null, 0.2f);
		FadeObject.SetActive(true);
		Fade(FadeObject, 0f, 0.76f, 0.5f);
		if (Game.Instance.CurrentMapManager != null)
		{
			Game.Instance.CurrentMapManager.ModalLock();
			// The map focus is saved here so that closing the panel through HandleSlideButton can
			// showcase it again.
			mMapFocusMarker = Game.Instance.CurrentMapManager.CurrentFocus;
			Game.Instance.CurrentMapManager.HideShowcaseLevel();
		}
		if (mTab == 2)
		{
			MP_SettingsController mP_SettingsController = mMenuModule as MP_SettingsController;
			if (mP_SettingsController != null)
			{
				mP_SettingsController.CheckConnectionStatus();
			}
		}
		Arrow.AnimateRotationTo(new Vector3(0f, 0f, 0f), 0.5f, EaseMode.InOut, EaseFunctionType.Quintic, null, 0.2f);
	}

	private void SlideToHide()
	{
		mFullyShowing = false;
		mShowing = false;
		mLockInputs = true;
		// This undoes the listener added in SlideToShow, so the back button acts only while the
		// panel is out.
		Signal.RemoveListener(SigType.BackButton, HandleBackButton);
		DialogManager.Instance.Show("MapHUD");
		HighlightTab(-1);
		InactiveShade[0].enabled = false;
		Content.GetComponent<RectTransform>().anchoredPosition = new Vector2(540f, 0f);
		SlideLeft(Content, 540f, 0.35f, delegate
		{
			EndSlide();
		}, 0f, EaseType.EaseInOutQuart);
		OtherTabs.AnimateUIPositionTo(new Vector2(-60f, 0f), 0.35f, EaseMode.InOut, EaseFunctionType.Quintic, null, 0f);
		Fade(FadeObject, 0.77f, 0f, 0.5f);
		if (Game.Instance.CurrentMapManager != null)
		{
			Game.Instance.CurrentMapManager.ModalUnlock();
		}
		Arrow.AnimateRotationTo(new Vector3(0f, 180f, 0f), 0.5f, EaseMode.InOut, EaseFunctionType.Quintic, null, 0f);
	}

	private void EndSlideToShow()
	{
		mFullyShowing = true;
		// Each module type gets its own post-open step, such as drawing friends on the map. These
		// steps wait for the slide to finish.
		MP_RetentionController mP_RetentionController = mMenuModule as MP_RetentionController;
		if (mP_RetentionController != null)
		{
			mP_RetentionController.EnteredComplete();
		}
		else
		{
			MP_SettingsController mP_SettingsController = mMenuModule as MP_SettingsController;
			if (mP_SettingsController != null)
			{
				mP_SettingsController.RefreshDeviceID();
			}
			else
			{
				MP_MapController mP_MapController = mMenuModule as MP_MapController;
				if (mP_MapController != null)
				{
					mP_MapController.DrawFriends();
				}
			}
		}
		EndSlide();
		Entered();
	}

	private void EndSlide()
	{
		// FadeObject stays active only when the panel ended up shown. Input unlocks only here, at
		// the end of a slide.
		FadeObject.SetActive(mShowing);
		mAnimating = false;
		mLockInputs = false;
		if (!mShowing)
		{
			if (mOnOutComplete != null)
			{
				// The callback is cleared after running, so a later close does not run it again.
				mOnOutComplete();
			}
			mOnOutComplete = null;
			if (DailyLoginManager.Instance.CanClaimReward)
			{
				ActionRequiredBlip.SetActive(true);
			}
		}
	}

	public void TouchButton(int index)
	{
		// Touching the selected tab toggles the panel open or shut instead of reloading the
		// module.
		if (index == mTab)
		{
			HandleSlideButton();
			return;
		}
		HighlightTab(index);
		mTab = index;
		mOnOutComplete = null;
		if (mMenuModule != null)
		{
			DialogManager.Instance.RemoveModuleOld(mMenuModule, this);
		}
		switch (index)
		{
		case 0:
			// Tab 0 removes the current module and toggles the panel. If the panel opens, tab 1 is
			// highlighted, but mTab stays 0.
			HandleSlideButton();
			if (mShowing)
			{
				HighlightTab(1);
			}
			break;
		case 1:
		{
			mMenuModule = DialogManager.Instance.AddModuleOld("MP_MapModule", this, ModulePanel);
			MP_MapController mP_MapController = mMenuModule as MP_MapController;
			if (mP_MapController != null)
			{
				mP_MapController.DrawFriends();
			}
			break;
		}
		case 2:
			mMenuModule = DialogManager.Instance.AddModuleOld("MP_SettingsModule", this, ModulePanel);
			break;
		case 3:
			mMenuModule = DialogManager.Instance.AddModuleOld("MP_RetentionModule", this, ModulePanel);
			SetupRetention();
			break;
		default:
			HandleSlideButton();
			break;
		}
	}

	private void SetupRetention()
	{
		MP_RetentionController mP_RetentionController = mMenuModule as MP_RetentionController;
		// A claimable reward sets the module up for its animation. That animation starts right
		// away only if the panel is already fully out; otherwise EndSlideToShow starts it when the
		// slide ends.
		if (!(mP_RetentionController == null))
		{
			if (DailyLoginManager.Instance.CanClaimReward)
			{
				mP_RetentionController.SetupForAnim();
				if (mFullyShowing)
				{
					mP_RetentionController.EnteredComplete();
				}
			}
			else
			{
				mP_RetentionController.SetupNoAnim();
			}
		}
	}

	public void ExtendButton()
	{
		if (IsEntered)
		{
			HandleSlideButton();
		}
	}

	private void HighlightTab(int index)
	{
		// Only the shade at index is turned off. An index of -1 shades every tab.
		for (int i = 0; i < InactiveShade.Count; i++)
		{
			if (i == index)
			{
				InactiveShade[i].enabled = false;
			}
			else
			{
				InactiveShade[i].enabled = true;
			}
		}
	}

	public void ForceClose(Action onComplete)
	{
		// If the panel is not showing, nothing happens and onComplete is not stored or run.
		if (mShowing)
		{
			SlideToHide();
			// The callback is stored after SlideToHide, and EndSlide runs it once the 0.35 s slide
			// ends.
			mOnOutComplete = onComplete;
		}
	}

	public void ForceOpen(Action onClose = null)
	{
		Logger.Log("Force Open Menu Panel Dialog", 2);
		if (mMenuModule != null)
		{
			DialogManager.Instance.RemoveModuleOld(mMenuModule, this);
		}
		// Clearing the module makes SlideToShow load the map tab, unless a reward forces the
		// retention tab.
		mMenuModule = null;
		SlideToShow();
		// The callback is assigned after SlideToShow, because SlideToShow clears mOnOutComplete in
		// the reward branch.
		mOnOutComplete = onClose;
	}

	public void SetOnCloseAction(Action onClose)
	{
		mOnOutComplete = onClose;
	}

	private void HandleBackButton()
	{
		// The back button is ignored while a slide is running.
		if (!mLockInputs)
		{
			SlideToHide();
			if (Game.Instance.CurrentMapManager != null)
			{
				Game.Instance.CurrentMapManager.ModalUnlock();
			}
		}
	}
}
