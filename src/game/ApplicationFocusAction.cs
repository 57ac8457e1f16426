/// <summary>
/// This action slows time to 0 and makes the application lose focus
/// </summary>
public class ApplicationFocusAction : Red.BaseAction
{
	public ApplicationFocusAction()
	{
	}

	/// <summary>
	/// Always startable; the real work is TimeKeeper.LoseFocus when started.
	/// </summary>
	public override bool CanStart()
	{
		return true;
	}

	public override void StartOverride()
	{
		// Interrupting does nothing, so any focus loss triggered here stays in place.
		TimeKeeper.LoseFocus();
	}

	public override void InterruptOverride (Red.ActionFailType type)
	{
	}
}
