/*
 * Drives one intro-card envelope for a pie slice and theme. Initialize must run first: it spawns a
 * Spine envelope animation under this object, tints the UI by theme and loads the localized
 * message. The other public methods then play named Spine animations, each name ending in the
 * lowercased color name. Each step is chained to the next through the animation or tween
 * completion callbacks. While shown, the Letter object sits on the map's perspective canvas, and
 * HideLetter reparents it back to this object.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class EnvelopeControl : MonoBehaviour
{
	private LifeFocusType mTheme;
	private int mPie;
	private SpineAnim mAnim;
	/// <summary>
	/// Read from progress during setup: true when this theme is already chosen for the pie, which
	/// makes ShowEnvelope appear open unless forced closed.
	/// </summary>
	private bool mComplete;

	public GameObject Letter;
	public GameObject Envelope;
	public Image Background;
	public Image Foreground;
	public Image ThemeIcon;
	public Image SelroraSignature;
	public Text Message;

	void Start() { }

	void Update() { }

	public void Initialize(int pie, LifeFocusType theme, int layer, Transform parent)
	{
		// mPie and mTheme are stored first because SetUpEnvelopeSpine, SetThemeColors and
		// LoadCardData all read them.
		this.mTheme = theme;
		this.mPie = pie;

		this.SetUpEnvelopeSpine(parent, layer);

		this.SetThemeColors();

		this.LoadCardData();
	}

	private void SetThemeColors()
	{
		this.Background.material = ColorUtils.IntroCardBackgroundGradient(this.mTheme);

		this.ThemeIcon.sprite = ResourceManager.GetSprite("ThemeIcon_" + GameUtils.GetThemeColorName(this.mTheme));
		this.ThemeIcon.color = ColorUtils.GetThemeIconColor(this.mTheme);
		this.SelroraSignature.color = ColorUtils.GetThemeShadowColor(this.mTheme);
		this.Message.color = ColorUtils.GetThemeShadowColor(this.mTheme);

	}

	private void LoadCardData()
	{
		PackData packData = Game.Instance.Progress.GetDataOfSlice(this.mPie, this.mTheme);

		// With no pack data for the slice, the default localized message is shown and an error is
		// logged instead of failing.
		if (packData == null)
		{
			this.Message.text = CSVManager.Get("Envelopes", "message_default", CSVManager.Language);
			Logger.Log("Error! The message for this theme is missing", 1, LogTag.Default);
		}
		else
		{
			this.Message.text = CSVManager.Get("Envelopes", packData.Message, CSVManager.Language);
		}

	}

	private void SetUpEnvelopeSpine(Transform parent, int layer)
	{
		if (parent == null)
		{
			this.mAnim = SpineAnimManager.Instance.GetSpineAnim("EnvelopePrefab", null, false);
		}
		else
		{
			this.mAnim = SpineAnimManager.Instance.GetSpineAnim("EnvelopePrefab", parent, false);
		}

		// The animation object is re-homed under this envelope with local coordinates kept; the
		// envelope itself is then moved under parent.
		this.mAnim.GameObj.transform.SetParent(this.transform, false);

		this.mAnim.Reset();
		this.mAnim.SetLayer(layer);
		// Both the envelope animation and the letter stay hidden until ShowEnvelope or ShowLetter
		// activates them.
		this.mAnim.GameObj.SetActive(false);
		this.Letter.SetActive(false);

		this.mComplete = Game.Instance.Progress.Pies[mPie].IsThemeChosen(this.mTheme);

		this.transform.SetParent(parent);
		this.transform.localPosition = Vector3.zero;
	}

	public void SetPosAndScale(Vector3 pos, float scale)
	{
		this.transform.localPosition = pos;
		this.transform.localScale = Vector3.one * scale;
	}

	public void ShowEnvelope(bool forceClose)
	{
		this.mAnim.GameObj.SetActive(true);
		string anim = string.Empty;

		// For example, a chosen theme with forceClose false plays "appearOpend_" plus the color
		// name; every other case plays the closed variant.
		if (mComplete && !forceClose)
		{
			anim = "appearOpend_" + GameUtils.GetThemeColorName(mTheme).ToLower();
		}
		else
		{
			anim = "appearClosed_" + GameUtils.GetThemeColorName(mTheme).ToLower();
		}

		this.mAnim.PlayAnimation(anim, false, null, 1f);
	}

	/**
	 * Opens the Envelope displaying the message inside.
	 */
	public void OpenEnvelope(bool showLetter, bool hideEnvelope = false, Action end = null)
	{
		string anim = "open_" + GameUtils.GetThemeColorName(mTheme).ToLower();

		if (showLetter)
		{
			// The end callback runs as soon as the open animation finishes and RemoveLetter has
			// only started its animation, so it does not wait for the letter to come out.
			this.mAnim.PlayAnimation(anim, false,
				() =>
				{
					this.RemoveLetter(hideEnvelope);
					if (end != null) end();
				}, 1f);
		}
		else
		{
			this.mAnim.PlayAnimation(anim, false, end, 1f);
		}
	}

	public void RemoveLetter(bool hideEnvelope, Action endAction = null)
	{
		string anim = "letterOut_" + GameUtils.GetThemeColorName(mTheme).ToLower();

		// With hideEnvelope, the whole envelope is deactivated after the letter comes out and the
		// map manager is told the reveal finished; otherwise the letter is shown.
		if (hideEnvelope)
		{
			this.mAnim.PlayAnimation(anim, false,
				() =>
				{
					gameObject.SetActive(false);

					Game.Instance.CurrentMapManager.FinishRevealIntroCard(mPie, mTheme);

					if (endAction != null) endAction();
				}, 1f);
		}
		else
		{
			this.mAnim.PlayAnimation(anim, false, () => ShowLetter(hideEnvelope, endAction), 1f);
		}
	}

	public void ShowLetter(bool hideEnvelope, Action endAction = null)
	{
		this.Letter.transform.SetParent(Game.Instance.CurrentMapManager.PerspectiveCanvas, false);
		this.Letter.transform.localScale = Vector3.one;
		// The letter starts edge-on at height 150. It turns face-on over 0.5s and drops to 70 over
		// 0.75s, so endAction fires on the longer move.
		this.Letter.transform.localEulerAngles = new Vector3(0, 90, 0);
		this.Letter.transform.localPosition = new Vector3(0, 150, 0);

		this.Letter.SetActive(true);

		TweenSequence seq = Tween.CreateSequence("seq", Letter.gameObject, null, 0);
		seq.AddClip(Tween.RotateTo(new Vector3(0, 0, 0), .5f, EaseType.EaseOutQuad, 0)).Play();

		TweenSequence seq2 = Tween.CreateSequence("seq2", Letter.gameObject, () =>
		{
			if (endAction != null)
			{
				endAction();
			}
		}, 0);
		seq2.AddClip(Tween.LocalMoveTo(new Vector3(0, 70, 0), .75f, EaseType.EaseInOutQuad, 0)).Play();

		// Layer 0 and depth 800 change how the envelope animation is drawn while the letter is
		// displayed.
		this.mAnim.SetLayer(0);
		this.mAnim.SetDepth(800);
	}

	public void HideLetter(bool closeEnvelope, Action endHide)
	{
		TweenSequence seq = Tween.CreateSequence("seq", Letter.gameObject, () =>
		{
			this.InsertLetter(closeEnvelope);

			this.Letter.transform.SetParent(gameObject.transform, false);

			if (endHide != null) endHide();
		}, 0);
		// Reverses ShowLetter: it turns edge-on over 0.3s after a 0.1s delay while rising to 150.
		// Reinsertion and reparenting run when the rotation ends.
		seq.AddClip(Tween.RotateTo(new Vector3(0, 90, 0), .3f, EaseType.EaseInQuad, 0.1f)).Play();

		TweenSequence seq2 = Tween.CreateSequence("seq2", Letter.gameObject, null, 0);
		seq2.AddClip(Tween.LocalMoveTo(new Vector3(0, 150, 0), .4f, EaseType.EaseOutQuad, 0f)).Play();
	}

	public void InsertLetter(bool closeEnvelope)
	{
		Letter.SetActive(false);

		string anim = "letterIn_" + GameUtils.GetSliceColorName(mTheme).ToLower();

		this.mAnim.PlayAnimation(anim, false, () =>
		{
			if (closeEnvelope)
			{
				CloseEnvelope();
			}
		}, 1f);
	}

	public void CloseEnvelope(Action end = null)
	{
		string anim = "close_" + GameUtils.GetSliceColorName(mTheme).ToLower();

		this.mAnim.PlayAnimation(anim, false, end, 1f);
	}

	public void SetLetterShowing()
	{
		string anim = "letterOut_" + GameUtils.GetThemeColorName(mTheme).ToLower();

		this.mAnim.PlayAnimation(anim, false, null, 1f);
		// Sets the letterOut animation time to 0.5 so it starts part-way through instead of from
		// the beginning.
		this.mAnim.SetAnimationTime(0.5f);
	}
}
