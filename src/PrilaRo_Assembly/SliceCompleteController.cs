/*
 * Shows a themed banner box that slides in from above. Initialize parks TopContent 250 units up,
 * Show slides it down, and Hide or Exit slide it back up and call Exited. SetData picks the banner
 * sprite and title text for a theme. SetTint then replaces the banner with the theme icon, tinted
 * with the theme's shadow color.
 */
using UnityEngine;
using UnityEngine.UI;

#region

using System;

#endregion

public class SliceCompleteController : DialogController
{
	public Image Banner;
	public Text Title;
	public GameObject TopContent;
	private LifeFocusType mTheme;

	// ------------------------------------------------------------------
	// Initialization
	// ------------------------------------------------------------------

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		MoveBy(TopContent, new Vector3(0, 250, 0));
		return true;
	}

	public void SetData(LifeFocusType theme)
	{
		mTheme = theme;
		Banner.sprite = ResourceManager.GetSprite("ThemeBanner_" + theme.ToString());
		// The title is looked up in the GameText table under "mood_" plus the lower-case natural
		// theme name, then shown in upper case.
		Title.text = CSVManager.Get("GameText", "mood_" + GameUtils.GetNaturalThemeName(theme).ToLower(), CSVManager.Language).
			ToUpper();
		SetTint();
	}

	public override void Terminate()
	{
		base.Terminate();
	}

	// ------------------------------------------------------------------
	// Entering and Exiting
	// ------------------------------------------------------------------

	public override void Enter()
	{
		base.Enter();
		// Entered is reported at once; the box stays raised until Show is called.
		Entered();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		SlideUp(TopContent, 250, 0.75f, Exited, 0f, EaseType.EaseOutQuart);
	}

	/// <summary>
	/// Is used by the Slice LevelManager to slide in the box
	/// </summary>
	public void Show()
	{
		SlideDown(TopContent, 250f, 0.5f, null, 0f, EaseType.EaseOutQuad);
	}

	/// <summary>
	/// Is used by the Slice LevelManager to slide out the box
	/// </summary>
	public void Hide()
	{
		SlideUp(TopContent, 250, 0.75f, Exited, 0f, EaseType.EaseOutQuart);
	}

	// ------------------------------------------------------------------
	// ExternalInterface
	// ------------------------------------------------------------------

	public void SpinTheWheel()
	{
	}

	// ------------------------------------------------------------------
	// Utility
	// ------------------------------------------------------------------

	public void SetTint()
	{
		// This overwrites the ThemeBanner sprite set in SetData, so the banner ends up showing the
		// theme icon.
		Banner.sprite = ResourceManager.GetSprite("ThemeIcon_" + GameUtils.GetThemeColorName(mTheme));
		Color themeShadow = ColorUtils.GetThemeShadowColor(mTheme);
		// Keeps the shadow's hue at half opacity.
		themeShadow = new Color(themeShadow.r, themeShadow.g, themeShadow.b, 0.5f);
		Banner.color = themeShadow;
	}
}
