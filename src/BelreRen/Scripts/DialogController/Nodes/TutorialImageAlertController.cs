/*
 * Presents a tutorial card holding an image module, a message and a button, sliding it in from
 * below or, with the "top" option, from above. SetUp loads the module and sizes the card. Entered
 * starts the module's animation once the slide-in ends, and Exit stops it as the card slides out.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialImageAlertController : DialogController
{
	public GameObject Darken;
	
	public GameObject Content;
	public GameObject ImageContianer;
	public GameObject MessageContianer;
	
	public GameObject ButtonContianer;
	public Text Message;
	public Text ButtonText;

	string mModule;
	bool mTop = false;
	
	TutorialImageModuleController mModuleControl;
	
	public override bool Initialize(string name)
	{
		base.Initialize (name);

		Content.GetComponent<Image>().material = ColorUtils.TutorialImageMaterial();
		
		// mTop is read here, so the card starts above the screen only if SetUp ran first.
		MoveBy (Content, new Vector3(0.0f, mTop ? 1000.0f : -1100.0f, 0.0f));

		return true;
	}
	
	public override void Terminate()
	{
		base.Terminate ();
	}
	
	public override void Enter()
	{
		float t = 0.75f;

		if (mTop)
		{
			SlideDown (Content, 1000.0f, t, Entered, 0.0f, EaseType.EaseOutQuint);
		}
		else
		{
			SlideUp (Content, 1100.0f, t, Entered, 0.0f, EaseType.EaseOutQuint);
		}
		
		base.Enter ();
	}
	
	public override void Entered()
	{
		base.Entered ();
		
		if (mModuleControl != null)
		{
			mModuleControl.Play();
		}
	}
	
	public override void Exit(bool terminate)
	{
		base.Exit (terminate);

		if (mModuleControl != null)
		{
			mModuleControl.Stop();
		}
		
		if (mTop)
		{
			SlideUp (Content, 1000.0f, 0.5f, Exited, 0.0f, EaseType.EaseInQuart);
		}
		else
		{
			SlideDown (Content, 1100.0f, 0.5f, Exited, 0.0f, EaseType.EaseInQuart);
		}
	}
	
	public void SetUp(string[] args)
	{
		mModule = args[0];
		
		Message.text = CSVManager.Get("Tutorials", args[1]);
		ButtonText.text = CSVManager.Get("Tutorials", args[2]);
		
		// Only a fourth argument equal to "top" selects the top layout; other lengths or values
		// keep the bottom one.
		if (args.Length == 4 && args[3] == "top")
		{
			mTop = true;
		} 

		// The cast throws if the loaded module is not a TutorialImageModuleController.
		mModuleControl = (TutorialImageModuleController)DialogManager.Instance.AddModuleOld(mModule, this, ImageContianer);

		SetDialogSize();
	}

	public void SetDialogSize()
	{
		float moduleHeight = mModuleControl.Height;
		float messageHeight = Message.preferredHeight;

		// With a 300-tall module, 60 of text and the bottom layout, the card is 630 tall.
		float panelHeight = moduleHeight + messageHeight + (mTop ? 130.0f : 270.0f);

		RectTransform msgRect = MessageContianer.GetComponent<RectTransform>();
		msgRect.sizeDelta = new Vector2(500.0f, messageHeight + 10.0f);
		
		if (mTop)
		{
			ButtonContianer.SetActive(false);
			msgRect.anchoredPosition = new Vector2(0.0f, 50.0f);
		}
		else
		{
			RectTransform buttonRect = ButtonContianer.GetComponent<RectTransform>();
			buttonRect.sizeDelta = new Vector2(260.0f, 100.0f);
		}

		RectTransform panelRect = Content.GetComponent<RectTransform>();
		panelRect.sizeDelta = new Vector2(600.0f, panelHeight);
		
		if (mTop)
		{
			// For a 490-tall top card this is (1136 - 490) / 2 * 0.7 = 226.1.
			float yPos = (1136.0f - panelHeight) / 2.0f;
			yPos *= 0.7f;
			panelRect.anchoredPosition = new Vector2(0.0f, yPos);
		}
	}
}
