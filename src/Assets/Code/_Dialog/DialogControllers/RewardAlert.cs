/*
 * Shows a reward popup whose content slides up from 1000 units below while a dark backdrop fades
 * to 0.8 alpha, and both reverse on exit. SetUp fills the texts, the multiplier and the sprite
 * from a positional string array. CloseDialog removes the popup by its dialog name.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardAlertController : DialogController 
{
	public GameObject Darken;
	public GameObject Content;

	public Image RewardImage;
	public Text MultiplierColor;
	public Text MultiplierShadow;

	public GameObject ButtonContianer;
	public Text RewardText;
	public Text RewardExplaination;
	public Text ButtonText;

	private string mSpriteName;
	private int mCount;

	public override bool Initialize(string name) 
	{
		base.Initialize (name);

		// Content is pushed 1000 down at start, so the 1000-unit SlideUp in Enter returns it to
		// its laid-out place.
		MoveBy (Content, new Vector3(0, -1000, 0));

		return true;
	}

	public override void Terminate()
	{
		base.Terminate ();
	}

	public override void Enter()
	{
		base.Enter ();
		FadeContents (Darken, 0f, 0.8f, 1.0f ,null, 0, EaseType.EaseOutQuart);
		SlideUp (Content, 1000, 0.5f, Entered, 0.0f, EaseType.EaseOutQuart);
	}

	public override void Entered()
	{
		base.Entered ();
	}

	public override void Exit(bool terminate)
	{
		base.Exit (terminate);
		FadeContents (Darken, 0.8f,0f, 1.0f , null, 0, EaseType.EaseOutQuart);
		SlideDown (Content, 1000, 0.5f, Exited, 0.0f, EaseType.EaseOutQuad);
	}

	//0BonusX, 1Count, 2Sprite, 3Text, 4Explanation, 5Button
	public void SetUp(string[] args, bool isTutorial = false)
	{
			// args needs at least six entries, and index 0 is not read here. Indexes 3 to 5 are
			// GameText keys, not display text.
			mCount = Utils.StringToInt(args[1], 1);

			mSpriteName = args [2];

			RewardText.text = CSVManager.Get ("GameText", args [3], CSVManager.Language);
			RewardExplaination.text = CSVManager.Get ("GameText", args [4], CSVManager.Language);
			ButtonText.text = CSVManager.Get ("GameText", args [5], CSVManager.Language);		

			// Both texts read "x3" for a count of 3, and the shadow copy is kept identical to the
			// coloured one.
			MultiplierColor.text = "x" + mCount;
			MultiplierShadow.text = "x" + mCount;

			RewardImage.sprite = ResourceManager.GetSprite (mSpriteName);	
	
		SetDialogSize ();
	}

	public void SetDialogSize()
	{
	}

	public void CloseDialog()
	{		
		DialogManager.Instance.Remove ("RewardAlertDialog");
	}
}
