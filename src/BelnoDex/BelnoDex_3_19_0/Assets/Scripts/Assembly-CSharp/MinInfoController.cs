/*
 * Draws a debug overlay of build, account and time details. Until game initialisation finishes,
 * each frame shows the init log. After that, the init panel is hidden, the build label is set
 * once, and the time and account labels refresh about once a second. Each text is written to both
 * a label and its shadow copy. Two buttons set global flags: one requests a data refresh on the
 * next login, and the other toggles an alternate-action mode.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity.Settings;

public class MinInfoController : DialogController
{
	public Text LeftLabel;

	public Text CenterLabel;

	public Text RightLabel;

	public Text RightShadow;

	public Text LeftShadow;

	public Text TopLeftShadow;

	public Text TopLeftLabel;

	public Text TopRightShadow;

	public Text TopRightLabel;

	public Text InitLog;

	public GameObject InitPanel;

	public Image RefreshButton;

	public Image Indicator;

	private bool mInitDone;

	private bool mAltOn;

	/// <summary>
	/// Accumulates unscaled seconds between once-a-second refreshes.
	/// </summary>
	public float ticker;

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		mInitDone = false;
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

	public override void Exit(bool terminate)
	{
		// This override calls Exited without calling base.Exit.
		Exited();
	}

	public void Refresh()
	{
		SetRightBottom();
		SetLeftBottom();
	}

	private void Update()
	{
		if (!GameControl.Instance.Init.Initialized)
		{
			UpdateInit();
			return;
		}
		// Unscaled time keeps the refresh at one second even when the game's time scale changes.
		ticker += Time.unscaledDeltaTime;
		if (ticker >= 1f)
		{
			// Subtracting keeps the leftover time. A tick at 1.02 s leaves 0.02, so the next
			// refresh comes sooner instead of drifting.
			ticker -= 1f;
			UpdateTime();
			SetRightBottom();
		}
		// This runs on the first frame after initialisation, hides the init panel, and writes the
		// build label only this once.
		if (!mInitDone)
		{
			InitPanel.SetActive(false);
			mInitDone = true;
			SetLeftBottom();
		}
	}

	private void UpdateTime()
	{
		SetLeftTop();
		SetRightTop();
	}

	private void SetLeftBottom()
	{
		StringBuilder stringBuilder = new StringBuilder();
		// The integers 1 and 19 are joined as text, giving "  -  V 1.19". The level data version
		// follows on the next line.
		stringBuilder.AppendLine("  -  V " + 1 + "." + 19);
		stringBuilder.Append("LD: " + Game.Instance.FullLevelsData.Version);
		LeftLabel.text = stringBuilder.ToString();
		LeftShadow.text = stringBuilder.ToString();
	}

	private void SetRightBottom()
	{
		StringBuilder stringBuilder = new StringBuilder();
		// The Facebook app ID shown is the one at the selected index in the SDK settings.
		stringBuilder.AppendLine("FBID: " + FacebookSettings.AppIds[FacebookSettings.SelectedAppIndex]);
		stringBuilder.AppendLine("Version: " + GameUtils.VersionString());
		stringBuilder.AppendLine("ID: " + GameUtils.AccountString() + ((!Globals.BadDeviceAccountFlag) ? string.Empty : " !BAD!"));
		if (Globals.BadDeviceAccountFlag)
		{
			RightLabel.color = Color.red;
		}
		RightLabel.text = stringBuilder.ToString();
		RightShadow.text = stringBuilder.ToString();
		// The refresh button turns opaque orange while a data refresh on login is pending, and
		// translucent white otherwise.
		if (Globals.RefreshDataOnLogin)
		{
			RefreshButton.color = new Color(1f, 0.75f, 0f, 1f);
		}
		else
		{
			RefreshButton.color = new Color(1f, 1f, 1f, 0.4f);
		}
	}

	private void SetLeftTop()
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.AppendLine("UTC Time: " + TimeKeeper.SafeUtcTime.ToString("G"));
		stringBuilder.AppendLine("Local Time: " + TimeKeeper.SafeLocalTime.ToString("G"));
		if (TimeKeeper.IsTimeOffset)
		{
			// Shows the debug time offset as days, hours and minutes, and only while an offset is
			// active.
			string text = string.Format("{0:D} : {1:D} : {2:D}", TimeKeeper.DebugOffset.Days, TimeKeeper.DebugOffset.Hours, TimeKeeper.DebugOffset.Minutes);
			stringBuilder.AppendLine("Debug Offset = " + text);
		}
		stringBuilder.Append("OfflineOffset: " + TimeKeeper.OfflineOffset);
		// The top-left label is red while TimeKeeper.AreYouSure is false.
		if (!TimeKeeper.AreYouSure)
		{
			TopLeftLabel.color = Color.red;
		}
		else
		{
			TopLeftLabel.color = Color.white;
		}
		TopLeftLabel.text = stringBuilder.ToString();
		TopLeftShadow.text = stringBuilder.ToString();
	}

	private void SetRightTop()
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.AppendLine("Last Login: " + TimeKeeper.LastLogin.ToString("G") + " - Day: " + TimeKeeper.LastLoginDay);
		stringBuilder.AppendLine("Session: " + TimeKeeper.SessionSeconds.ToString("N1") + " - Game: " + TimeKeeper.GameSeconds.ToString("N1") + " - Total: " + TimeKeeper.TotalTime);
		TopRightLabel.text = stringBuilder.ToString();
		TopRightShadow.text = stringBuilder.ToString();
	}

	private void UpdateInit()
	{
		InitLog.text = GameControl.Instance.Init.GetLog();
	}

	public void SetManifestRefresh()
	{
		// The refresh button colour reflects this flag at the next SetRightBottom, which runs
		// within a second or on Refresh.
		Globals.RefreshDataOnLogin = true;
	}

	public void SetAlt()
	{
		// Each call flips both mAltOn and Globals.AltAction. The indicator is red when the mode is
		// on and transparent when it is off.
		if (mAltOn)
		{
			mAltOn = false;
			Globals.AltAction = false;
			Indicator.color = new Color(0f, 0f, 0f, 0f);
		}
		else
		{
			mAltOn = true;
			Globals.AltAction = true;
			Indicator.color = Color.red;
		}
	}
}
