/*
 * Shows a tutorial message panel at the bottom, middle or top of the screen, sized to its text and
 * an optional button. SetPosition fills in the text, works out the panel height and anchors the
 * panel. Initialize then reads the stored position and offset to move the panel off its spot or
 * make it transparent, and Enter slides or fades it in. FadeIn and FadeOut set the alpha of every
 * Graphic under Panel and the panel material's _Alpha value together.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialAlertController : DialogController
{
	public GameObject MessageText;
	public GameObject ButtonText;

	public GameObject Content;

	public GameObject Panel;

	Image mPanel;

	/// <summary>
	/// Holds Panel's own Image as well as its children's graphics, since GetComponentsInChildren
	/// includes the object itself.
	/// </summary>
	Graphic[] mAlertGraphics;

	string mMessage;

	float mOffset;
	
	string mPosition = "middle";
	
	public bool ButtonTrue { get; set; }

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		
		mPanel = Panel.GetComponent<Image>();
		mPanel.material = ColorUtils.TutorialMaterial();
		mAlertGraphics = Panel.GetComponentsInChildren<Graphic>();
		
		mPanel.material = ColorUtils.TutorialMaterial();
		
		// mPosition and mOffset come from SetPosition; if it has not run, the defaults "middle"
		// and 0 apply.
		switch (mPosition)
		{
		case "bottom":
			FadeIn(1.0f);
			MoveBy(Panel, new Vector3(0.0f, -mOffset));
			break;
		case "top":
			FadeIn(1.0f);
			MoveBy (Panel, new Vector3(0.0f, mOffset)); 
			break;
		case "middle":
		default:
			FadeIn(0.0f);
			break;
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
		
		switch (mPosition)
		{
		case "bottom":
			// The slide distance is the panel height plus 60; with mOffset 285 the panel moves
			// 345.
			SlideUp(Panel, mOffset + 60.0f, WindowAnimTime, Entered, 0.2f, EaseType.EaseOutQuint);
			break;
		case "top":
			SlideDown(Panel, mOffset + 60.0f, WindowAnimTime, Entered, 0.2f, EaseType.EaseOutQuint);
			break;
		case "middle":
		default:
			Tween.CreateSequence("TutFade", gameObject, Entered, 0.2f).AddClip(Tween.OnUpdate(FadeIn, 0.25f)).Play();
			break;
		}
	}
	
	void FadeIn(float f)
	{
		for (int i = 0; i < mAlertGraphics.Length; i++)
		{
			Color c = mAlertGraphics[i].color;
			mAlertGraphics[i].color = new Color(c.r, c.g, c.b, f);
		}

		mPanel.material.SetFloat("_Alpha", f);
	}

	void FadeOut(float f)
	{
		for (int i = 0; i < mAlertGraphics.Length; i++)
		{
			Color c = mAlertGraphics[i].color;
			mAlertGraphics[i].color = new Color(c.r, c.g, c.b, 1.0f - f);
		}

		mPanel.material.SetFloat("_Alpha", 1.0f - f);
	}
	
	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		// Exit always fades, whatever the position, and passes Exited as the sequence's callback.
		Tween.CreateSequence("TutFade", gameObject, Exited, 0.0f).AddClip(Tween.OnUpdate(FadeOut, 0.25f)).Play();
	}
	
	public void SetPosition(string[] indexStrings)
	{
		mPosition = indexStrings[0];
	
		// indexStrings holds the position, a message key in the Tutorials table and, only when
		// there are exactly three entries, a button key.
		MessageText.GetComponent<Text>().text = CSVManager.Get("Tutorials", indexStrings[1]);
		
		if (indexStrings.Length == 3)
		{
			ButtonTrue = true;
			ButtonText.GetComponent<Text>().text = CSVManager.Get("Tutorials", indexStrings[2]);
		}
		else
		{
			ButtonTrue = false;
		}
		
		RectTransform trans = Panel.GetComponent<RectTransform>();
		
		float panelHeight = 100.0f + MessageText.GetComponent<Text>().preferredHeight;
		
		float heightOffset = 105.0f;
		if (!ButtonTrue)
		{
			heightOffset = 0.0f;
			panelHeight += 7.0f;
		}
		
		// With a text height of 80, a button gives 105 + 180 = 285; without one, 0 + 187 = 187.
		float yOffset = heightOffset + panelHeight;
		
		mOffset = yOffset;
				
		// All three layouts are 540 wide. Bottom grows up from the bottom edge, middle spans half
		// the height on each side of the centre, and top hangs down from the top edge. Any other
		// position leaves the transform unchanged.
		switch (mPosition.ToLower())
		{
		case "bottom":
			trans.pivot = new Vector2(0.5f, 0.0f);
			trans.anchorMin = new Vector2(trans.anchorMin.x, 0.0f);
			trans.anchorMax = new Vector2(trans.anchorMax.x, 0.0f);
			trans.offsetMin = new Vector2(-270.0f, 0.0f);
			trans.offsetMax = new Vector2(270.0f, yOffset);
			break;
		case "middle":
			trans.anchorMin = new Vector2(trans.anchorMin.x, 0.5f);
			trans.anchorMax = new Vector2(trans.anchorMax.x, 0.5f);
			trans.pivot = new Vector2(0.5f, 0.5f);
			trans.offsetMin = new Vector2(-270.0f, -yOffset / 2.0f);
			trans.offsetMax = new Vector2(270.0f, yOffset / 2.0f);
			break;
		case "top":
			trans.anchorMin = new Vector2(trans.anchorMin.x, 1.0f);
			trans.anchorMax = new Vector2(trans.anchorMax.x, 1.0f);
			trans.pivot = new Vector2(0.5f, 1.0f);
			trans.offsetMin = new Vector2(-270.0f, -yOffset);
			trans.offsetMax = new Vector2(270.0f, 0.0f);
			break;
		}
	}
}
