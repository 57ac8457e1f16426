/*
 * Drives one theme option on the theme selection dialog. It creates its envelope on Initialize,
 * then SetData fills in the title and the completion state. SlideEnter fades the title and glow in
 * and only then marks the option ready. SelectTheme ignores calls until that point, and also when
 * the theme is already chosen; an accepted call is forwarded to the active ThemeSelectionDialog.
 * ActivateSelection flies the envelope toward the UI camera and then removes its letter, while
 * SlideExit moves the option sideways and fades the title out.
 */
using System;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class ThemeSelectModuleController : DialogController
{
	public Image Background;
	public Image Envelope;
	public Image Glow;
	public GameObject CheckMark;
	public Text Title;

	public RectTransform Rect;
    public GameObject SpineContainer;

    /// <summary>
    /// Created in Initialize, so SetData and the slide methods must run after it.
    /// </summary>
    public EnvelopeControl Letter;

    /// <summary>
    /// True when the progress data says this theme is already chosen for the pie; SelectTheme then
    /// does nothing.
    /// </summary>
    private bool mComplete = false;
	public LifeFocusType mTheme;

	/// <summary>
	/// Set only when SlideEnter's fade completes, so SelectTheme ignores calls made before or
	/// during the entry animation.
	/// </summary>
	private bool mReady = false;

	/// <summary>
	/// Horizontal distance saved by SlideExit for SlideOutUpdate to interpolate toward.
	/// </summary>
	private float mSlideAmount = 0;

    public override bool Initialize(string name)
    {
		base.Initialize(name);
        // Letter comes from a fresh Envelope instance made by ResourceManager on each
        // initialization.
        GameObject envelope = ResourceManager.Create("Envelope");
		Letter = envelope.GetComponent<EnvelopeControl>();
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

    public override void Exit(bool terminate = false)
    {
		base.Exit(terminate);
		Exited();
	}

    public void SetData(LifeFocusType theme, int pie, LifeFocusType background)
	{
		mTheme = theme;

		// Pies is indexed directly, so pie must be a valid index.
		mComplete = Game.Instance.Progress.Pies[pie].IsThemeChosen(theme);

        Letter.Initialize(pie, mTheme, 5, SpineContainer.transform);
        // Scale 50 here is the start size that ActivateSelection later tweens to 40.
        Letter.SetPosAndScale(Vector3.zero, 50);

        // The title key is mood_ plus the lower-cased natural theme name, looked up in the
        // GameText table for the current language and shown in upper case.
        Title.text = CSVManager.Get("GameText", "mood_" + GameUtils.GetNaturalThemeName(theme).ToLower(), CSVManager.Language).ToUpper();
        // Alpha 0 keeps the title hidden until EnterUpdate fades it in.
        Title.color = GetTextColor(background, 0);
	}

    public void SlideEnter(float time, float delay = 0)
	{
        // The fade runs for 0.5 s once delay seconds have passed, and only its completion sets
        // mReady.
        Wait.For(delay, () =>
        {
            Letter.ShowEnvelope(false);

            TweenSequence seq = Tween.CreateSequence("seq", gameObject, () =>
            {
                mReady = true;
            });

            seq.AddClip(Tween.OnUpdate(EnterUpdate, 0.5f, EaseType.EaseInOutQuad));
            seq.Play();
        });	
	}

	public void EnterUpdate(float val)
	{
        Color c = Title.color;
        // Keeps the title's colour and raises only its alpha, together with the glow's, from val.
        Title.color = new Color(c.r, c.g, c.b, val);

        Glow.color = new Color(1, 1, 1, val);
    }

	public void SlideExit(float amount, float time, float delay = 0)
    {
		mSlideAmount = amount;

		TweenSequence seq = Tween.CreateSequence("seq", gameObject, null, delay);

		seq.AddClip(Tween.OnUpdate(SlideOutUpdate, time, EaseType.EaseInQuad));

		seq.Play();
    }

	public void SlideOutUpdate(float val)
	{
        // For amount 300 and val 0.5, x is 150; y is pinned to 0.
        float x = Mathf.Lerp(0, mSlideAmount, val);
        Rect.anchoredPosition = new Vector2((float)x, 0);

        Color c = Title.color;
        Title.color = new Color(c.r, c.g, c.b, 1-val);
    }

	public void SelectTheme()
	{
		if (mComplete)
        {
            return;
        }

		if (!mReady)
		{
			return;
		}

		// Assumes the active ThemeSelectionDialog is a ThemeSelectionController; the cast throws
		// otherwise.
		ThemeSelectionController wheel = (ThemeSelectionController)DialogManager.Instance.GetActiveDialog("ThemeSelectionDialog");
		wheel.SelectTheme(mTheme);
    }

    public void ActivateSelection()
    {
        Letter.OpenEnvelope(false);

        // Three tweens run at once on the envelope (move, scale and title fade), and only the move
        // calls ShowLetter when done.
        TweenSequence seq = Tween.CreateSequence("seq", Letter.gameObject, ShowLetter);
        Vector3 pos = Letter.gameObject.transform.position;
        Vector3 cPos = CameraManager.Instance.GetCameraObject("UI").gameObject.transform.position;
        // The target is 4 units below the UI camera, keeping the camera's x and the envelope's own
        // z.
        seq.AddClip(Tween.MoveTo(new Vector3(cPos.x, cPos.y - 4, pos.z), 1.0f, EaseType.EaseInOutQuad, 0.0f, false));
        seq.Play();

        TweenSequence seq2 = Tween.CreateSequence("seq", Letter.gameObject);

        // Targets a uniform scale of 40, below the 50 set in SetData.
        seq2.AddClip(Tween.ScaleTo(Vector3.one * 40, 1.0f, EaseType.EaseInOutQuad, 0.0f));
        seq2.Play();

        TweenSequence seq3 = Tween.CreateSequence("seq", Letter.gameObject);

        seq3.AddClip(Tween.OnUpdate(FadeOutName, 0.3f, EaseType.Linear));
        seq3.Play();

    }

    public void FadeOutName(float val)
    {
        Color c = Title.color;
        // Fades the title alpha from 1 to 0 as val goes from 0 to 1, keeping its colour.
        Title.color = new Color(c.r, c.g, c.b, 1 - val);
    }
    public void ShowLetter()
    {
        Letter.RemoveLetter(true);
    }

    public void FlipLetter()
    {
    }

	/// <summary>
	/// Maps each theme to a glow colour, with a grey default for any other value; the fill and text
	/// colour methods below follow the same pattern.
	/// </summary>
	private Color GetGlowColor(LifeFocusType t)
	{
        switch (t)
        {
            case LifeFocusType.Love:            return Utils.PSDColor(223, 57, 59, 255);
            case LifeFocusType.Knowledge:       return Utils.PSDColor(173, 98, 200, 255);
            case LifeFocusType.Wellness:        return Utils.PSDColor(245, 90, 200, 255);
            case LifeFocusType.Nature:          return Utils.PSDColor(14, 200, 165, 255);
            case LifeFocusType.Spirituality:    return Utils.PSDColor(80, 200, 240, 255);
            case LifeFocusType.Creativity:      return Utils.PSDColor(254, 200, 38, 255);
            default:                            return Utils.PSDColor(200, 200, 200, 255);
        }
    }
    
    private Color GetFillColor(LifeFocusType t)
    {
        switch (t)
        {
            case LifeFocusType.Love:            return Utils.PSDColor(195, 25, 25, 255);
            case LifeFocusType.Knowledge:       return Utils.PSDColor(127, 12, 242, 255);
            case LifeFocusType.Wellness:        return Utils.PSDColor(182, 28, 156, 255);
            case LifeFocusType.Nature:          return Utils.PSDColor(1, 166, 70, 255);
            case LifeFocusType.Spirituality:    return Utils.PSDColor(0, 135, 255, 255);
            case LifeFocusType.Creativity:      return Utils.PSDColor(240, 162, 11, 255);
            default:                            return Utils.PSDColor(100, 100, 100, 255);
        }
    }

	/// <summary>
	/// Alpha comes from the caller, so the 0 passed by SetData yields a transparent colour.
	/// </summary>
	private Color GetTextColor(LifeFocusType t, int alpha)
	{
        switch (t)
        {
			case LifeFocusType.Love:            return Utils.PSDColor(90, 30, 30, alpha);
            case LifeFocusType.Knowledge:       return Utils.PSDColor(70, 30, 89, alpha);
            case LifeFocusType.Wellness:        return Utils.PSDColor(93, 25, 79, alpha);
            case LifeFocusType.Nature:          return Utils.PSDColor(30, 80, 40, alpha);
            case LifeFocusType.Spirituality:    return Utils.PSDColor(35, 70, 130, alpha);
			case LifeFocusType.Creativity:	    return Utils.PSDColor(88, 71, 24, alpha);
            default:                            return Utils.PSDColor(50, 50, 50, alpha);
        }
    }
}
