/*
 * In-game log viewer. It builds one control row per LogTag and 25 display rows, refreshes the
 * display rows from Logger history every frame, and lets the content panel be dragged. Logger
 * holds each tag's level: a tag at level L shows info when L ≤ 1, warnings when L ≤ 2 and errors
 * when L ≤ 3. Master toggles sum up all tags per severity as 1 (all shown), -1 (none) or 0
 * (mixed), and their setters recolour the matching images. Master and row toggles both go through
 * the modules, after which the masters are recounted and Logger refilters its history.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LogDialogController : DialogController
{
    public RectTransform Content;
    public GameObject Settings;
    public GameObject SettingsControls;
	public GameObject LogsContainer;
	public GameObject LogDetail;
	public Text DetailString;

    private List<LogModuleController> mModules = new List<LogModuleController>();
    private List<LogDisplayController> mLogs = new List<LogDisplayController>();
    private bool SettingsActive = true;

	private bool mHolding = false;
	private Vector2 mStartTouchPos;
	private Vector2 mStartDialogPos;

    /// <summary>
    /// Expose the first ten history entries, and below them a white or yellow colour for each.
    /// </summary>
    public string Log1 { get { return Logger.GetLogAtIndex(0); } }
    public string Log2 { get { return Logger.GetLogAtIndex(1); } }
    public string Log3 { get { return Logger.GetLogAtIndex(2); } }
    public string Log4 { get { return Logger.GetLogAtIndex(3); } }
    public string Log5 { get { return Logger.GetLogAtIndex(4); } }
    public string Log6 { get { return Logger.GetLogAtIndex(5); } }
    public string Log7 { get { return Logger.GetLogAtIndex(6); } }
    public string Log8 { get { return Logger.GetLogAtIndex(7); } }
    public string Log9 { get { return Logger.GetLogAtIndex(8); } }
    public string Log10 { get { return Logger.GetLogAtIndex(9); } }

    public Color LogColor1 { get { return GetColorOfLevel(Logger.GetLevelAtIndex(0)); } }
    public Color LogColor2 { get { return GetColorOfLevel(Logger.GetLevelAtIndex(1)); } }
    public Color LogColor3 { get { return GetColorOfLevel(Logger.GetLevelAtIndex(2)); } }
    public Color LogColor4 { get { return GetColorOfLevel(Logger.GetLevelAtIndex(3)); } }
    public Color LogColor5 { get { return GetColorOfLevel(Logger.GetLevelAtIndex(4)); } }
    public Color LogColor6 { get { return GetColorOfLevel(Logger.GetLevelAtIndex(5)); } }
    public Color LogColor7 { get { return GetColorOfLevel(Logger.GetLevelAtIndex(6)); } }
    public Color LogColor8 { get { return GetColorOfLevel(Logger.GetLevelAtIndex(7)); } }
    public Color LogColor9 { get { return GetColorOfLevel(Logger.GetLevelAtIndex(8)); } }
    public Color LogColor10 { get { return GetColorOfLevel(Logger.GetLevelAtIndex(9)); } }

	public Image ImageInfo;
	public Image ImageWarn;
	public Image ImageError;

	/// <summary>
	/// Master states: 1 means every tag shows this severity, -1 means none does, and 0 means a mix.
	/// </summary>
	private int mMasterInfo = 0;
	private int mMasterWarn = 0;
	private int mMasterError = 0;

	public int MasterInfo 
	{
		get
		{
			return mMasterInfo;
		} 
		set
		{
			mMasterInfo = value;
			ImageInfo.color = GetInfoColors(value);
		}
	}
	public int MasterWarn 
	{
		get
		{
			return mMasterWarn;
		} 
		set
		{
			mMasterWarn = value;
			ImageWarn.color = GetWarnColors(value);
		}
	}
	public int MasterError 
	{
		get
		{
			return mMasterError;
		} 
		set
		{
			mMasterError = value;
			ImageError.color = GetErrorColors(value);
		}
	}

	/// <summary>
	/// Colour for a state: 1 is bright, -1 is dark, and anything else, including 0, is neutral grey
	/// 100,100,100.
	/// </summary>
	public Color GetErrorColors(int i)
	{
		if(i == 1)
		{
			return Utils.PSDColor(208,0,0,255);
		}
		else if(i == -1)
		{
			return Utils.PSDColor(75,0,0,255);
		}
		else
		{
			return Utils.PSDColor(100,100,100,255);
		}
	}

	public Color GetWarnColors(int i)
	{
		if(i == 1)
		{
			return Utils.PSDColor(255,195,0,255);
		}
		else if(i == -1)
		{
			return Utils.PSDColor(80,50,0,255);
		}
		else
		{
			return Utils.PSDColor(100,100,100,255);
		}
	}

	public Color GetInfoColors(int i)
	{
		if(i == 1)
		{
			return Utils.PSDColor(255,255,255,255);
		}
		else if(i == -1)
		{
			return Utils.PSDColor(50,50,50,255);
		}
		else
		{
			return Utils.PSDColor(100,100,100,255);
		}
	}

	/// <summary>
	/// Levels 2 and above give yellow and lower levels white; unlike the display rows, level 3 has
	/// no red here.
	/// </summary>
	private Color GetColorOfLevel(int i)
	{
		if(i >= 2)
		{
			return Color.yellow;
		}
		return Color.white;
	}

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		LogDetail.SetActive(false);
		BuildControlls();
		BuildLogs();
		UpdateMasterToggles();
		return true;
	}

	private void UpdateMasterToggles()
	{
		LogTag[] tags = Utils.GetEnumArray<LogTag>();
		int countI = 0;
		int countW = 0;
		int countE = 0;
		for(int i = 0; i < tags.Length; i++)
		{
			// A tag counts toward a severity when its level is at or below that threshold; tags at
			// levels 1, 2 and 4 give countI=1, countW=2 and countE=2, so all three masters end up
			// 0 (mixed).
			int l = Logger.GetLevelOfTag(tags[i]);
			countI += l <= 1 ? 1 : 0;
			countW += l <= 2 ? 1 : 0;
			countE += l <= 3 ? 1 : 0;
		}
		// "All" is checked before "none", so with zero tags both are true and the state becomes 1.
		UpdateErrorMaster(countE == tags.Length,countE == 0);
		UpdateWarnMaster(countW == tags.Length,countW == 0);
		UpdateInfoMaster(countI == tags.Length,countI == 0);
	}

	private void UpdateErrorMaster(bool active, bool inactive)
	{
		if(active == true)
			MasterError = 1;
		else if(inactive == true)
			MasterError = -1;
		else
			MasterError = 0;
	}

	private void UpdateWarnMaster(bool active, bool inactive)
	{
		if(active == true)
			MasterWarn = 1;
		else if(inactive == true)
			MasterWarn = -1;
		else
			MasterWarn = 0;
	}

	private void UpdateInfoMaster(bool active, bool inactive)
	{
		if(active == true)
			MasterInfo = 1;
		else if(inactive == true)
			MasterInfo = -1;
		else
			MasterInfo = 0;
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

    private void Update()
    {
        for(int i = 0; i < mLogs.Count; i++)
        {
            mLogs[i].Text = Logger.GetLogAtIndex(i);
            mLogs[i].Level = Logger.GetLevelAtIndex(i);
        }

		if(mHolding == true)
		{
			// The panel follows the pointer by its offset since StartDrag: new position = current
			// input - touch start + panel start.
			Vector2 diff = (Vector2)InputManager.Instance.InputPosition - mStartTouchPos + mStartDialogPos;
			Content.anchoredPosition = diff;
		}
    }

	public void StartDrag()
	{
		// Reads touch 0, so this needs at least one active touch.
		mStartTouchPos = Input.GetTouch(0).position;
		mStartDialogPos = Content.anchoredPosition;
		mHolding = true;
	}

	public void HandleRelease()
	{
		mHolding = false;
	}

	public void ToggleInfo()
	{
		// If every tag shows info, level 2 hides info for all tags; otherwise level 1 shows it.
		// Warn uses 3 and 2 the same way, and error uses 4 and 3.
		if(MasterInfo == 1)
        {
			UpdateModules(2);
		}
		else
        {
			UpdateModules(1);
		}
	}

	public void ToggleWarn()
	{
		if(MasterWarn == 1)
        {
			UpdateModules(3);
		}
		else
        {
			UpdateModules(2);
		}
	}

	public void ToggleError()
	{
		if(MasterError == 1)
        {
			UpdateModules(4);
		}
		else
        {
			UpdateModules(3);
		}
	}

	public void UpdateModules(int level)
	{
		for(int i = 0 ; i < mModules.Count; i++)
		{
			// Each module is set to this level outright, and each one writes its level to Logger
			// for its own tag.
			mModules[i].SetLevelIfLower(level);
		}
		// Recounts after the modules have written their new levels.
		UpdateMasterToggles();

		Logger.FilterHistory();
	}

	public void BuildControlls()
	{
		LogTag[] tags = Utils.GetEnumArray<LogTag>();
		for(int i = 0 ; i < tags.Length; i++)
		{
			LogModuleController module = (LogModuleController)DialogManager.Instance.AddModuleOld("LogControlModule",this,SettingsControls);
			module.SetControl(tags[i],i);
			mModules.Add(module);
		}
	}

	private void BuildLogs()
	{
		mLogs.Clear();
		// 25 display rows, matched by index to history entries 0 to 24 in Update.
		for(int i = 0; i < 25; i++)
		{
			LogDisplayController module = (LogDisplayController)DialogManager.Instance.AddModuleOld("LogDisplayModule",this,LogsContainer);
			module.SetPosition(i);
			mLogs.Add(module);
		}
	}

    public void ShowHideSettings()
    {
        if(SettingsActive)
        {
            Settings.SetActive(false);
			SettingsActive = false;
        }
        else
        {
            Settings.SetActive(true);
			// Recounts on reopening, since tag levels may have changed while the settings were
			// hidden.
			UpdateMasterToggles();
            SettingsActive = true;
        }
    }

	public void SetLevelOfTag(LogTag tag, int level)
	{
		// Each LogModuleController's Level setter calls this, so the masters are recounted and
		// history refiltered on every per-tag change, including each step of a bulk UpdateModules.
		Logger.SetLevelofTag(tag,level);
		UpdateMasterToggles();
		Logger.FilterHistory();
	}

	public void DoNothing()
	{
		Logger.Log("You Hit Me");
	}

	public void OpenDetail(int i)
	{
		string log = Logger.GetLogAtIndex(i,true);
		DetailString.text = log;
		LogDetail.SetActive(true);
	}

	public void CloseDetail()
	{
		LogDetail.SetActive(false);
	}

	public void CloseLogDialog()
	{
		DialogManager.Instance.Remove("LogDialog");
	}
}
