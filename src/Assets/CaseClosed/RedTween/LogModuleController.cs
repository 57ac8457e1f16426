/*
 * One per-tag row in the log settings. It holds the tag's level and three severity toggles, whose
 * images are coloured by the dialog found as the active "LogDialog" during Initialize. Every Level
 * assignment writes through to Logger via that dialog and recomputes the three flags, so the first
 * read in SetControl also writes the same level back.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogModuleController : DialogController
{
    public Text Title;
	public Image ErrorImage;
	public Image WarnImage;
	public Image InfoImage;
	public RectTransform Rect;
	
	private LogDialogController Control;

	private bool mInfo = false;
	private bool mWarn = false;
	private bool mError = false;

	private int mLevel;
	private LogTag mTag;

	public bool InfoActive {
		get { return mInfo; }
	   	set 
		{ 
			mInfo = value;
			InfoImage.color = Control.GetInfoColors(InfoActive == true ? 1 : -1);
		}
	}

	public bool WarnActive {
		get { return mWarn; }
	   	set 
		{ 
			mWarn = value; 
			WarnImage.color = Control.GetWarnColors(WarnActive == true ? 1 : -1);
		}
	}

	public bool ErrorActive {
		get { return mError; }
	   	set 
		{ 
			mError = value;
			ErrorImage.color = Control.GetErrorColors(ErrorActive == true ? 1 : -1);
		}
	}

	public int Level {
		get { return mLevel; }
	   	set 
		{ 
			mLevel = value; 
			Control.SetLevelOfTag(mTag,mLevel);
			// Level 1 shows all three severities, 2 hides info, 3 hides info and warnings, and 4
			// hides everything.
			InfoActive = mLevel < 2 ? true : false;
			WarnActive = mLevel < 3 ? true : false;
			ErrorActive = mLevel < 4 ? true : false;
		}
	}

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		Control = (LogDialogController)DialogManager.Instance.GetActiveDialog("LogDialog");
		return true;
	}

	public void SetControl(LogTag tag,int i)
	{
		mTag = tag;
		Title.text = tag.ToString();
		Level = Logger.GetLevelOfTag(tag);
		// Rows stack downward, 30 units apart.
		Rect.anchoredPosition = new Vector2(0,-30 * i);
	}

	public void SetLevelIfLower(int level)
	{
		Level = level;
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

	public override void Exit(bool terminate)
	{			
		base.Exit(terminate);
		Exited();
	}

	public void ToggleInfo()
	{
		// Turning info off raises the level to 2; turning it on sets level 1, which also turns
		// warnings and errors back on.
		if(InfoActive == true)
        {
			Level = 2;
		}
		else
        {
			Level = 1;
		}
	}

	public void ToggleWarn()
	{
		if(WarnActive == true)
        {
			Level = 3;
		}
		else
        {
			Level = 2;
		}
	}

	public void ToggleError()
	{
		if(ErrorActive == true)
        {
			Level = 4;
		}
		else
        {
			Level = 3;
		}
	}

}
