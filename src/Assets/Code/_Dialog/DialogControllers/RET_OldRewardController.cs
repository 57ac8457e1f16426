/// <summary>
/// Shows a past day's retention reward. SetData writes the localized day label and adds one reward
/// module per goodie, laying out one, two or three modules at fixed offsets. Enter and Exit only
/// chain to the base transitions and report them finished straight away, with no animation.
/// </summary>
public class RET_OldRewardController : DialogController
{
	public UnityEngine.UI.Text DayNumber;

	public override bool Initialize(string name)
	{
		base.Initialize(name);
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
		base.Exit(terminate);
		Exited();
	}


	public void SetData(int daynumber, RetentionReward reward)
	{
		// The label is the upper-cased localized day word, a space, then the number as passed in,
		// so day 5 reads as the translated word followed by " 5".
		DayNumber.text = CSVManager.Get("GameText", "ui_day", CSVManager.Language).ToUpper() + " " + daynumber;

		//goodies
		switch (reward.Goodies.Count)
		{
			case 1:
				RCRUIController rcru0 = (RCRUIController)DialogManager.Instance.AddModuleOld("RCRUIModule", this, gameObject);
				rcru0.SetData(reward.Goodies[0], true);
				rcru0.SetPosition(new UnityEngine.Vector2(0, -30));
				break;
			case 2:
				RCRUIController rcru1 = (RCRUIController)DialogManager.Instance.AddModuleOld("RCRUIModule", this, gameObject);
				rcru1.SetData(reward.Goodies[0], true);
				rcru1.SetPosition(new UnityEngine.Vector2(-60, -30));
				RCRUIController rcru2 = (RCRUIController)DialogManager.Instance.AddModuleOld("RCRUIModule", this, gameObject);
				rcru2.SetData(reward.Goodies[1], true);
				rcru2.SetPosition(new UnityEngine.Vector2(60, -30));
				break;
			// With three goodies, the first two sit lower at x ±120, y -50, and the third sits
			// above and between them at (0, 10).
			case 3:
				RCRUIController rcru3 = (RCRUIController)DialogManager.Instance.AddModuleOld("RCRUIModule", this, gameObject);
				rcru3.SetData(reward.Goodies[0], true);
				rcru3.SetPosition(new UnityEngine.Vector2(-120.0f, -50));
				RCRUIController rcru4 = (RCRUIController)DialogManager.Instance.AddModuleOld("RCRUIModule", this, gameObject);
				rcru4.SetData(reward.Goodies[1], true);
				rcru4.SetPosition(new UnityEngine.Vector2(120.0f, -50));
				RCRUIController rcru5 = (RCRUIController)DialogManager.Instance.AddModuleOld("RCRUIModule", this, gameObject);
				rcru5.SetData(reward.Goodies[2], true);
				rcru5.SetPosition(new UnityEngine.Vector2(0, 10));
				break;
			// Zero goodies, or more than three, only logs a warning and adds no reward modules.
			default:
				Logger.Log("Warning! Unexpected number of Goodies in RetentionReward!", Logger.Level.WARNING, LogTag.Data);
				break;
		}
	}
}
