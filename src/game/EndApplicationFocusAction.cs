/// <summary>
/// Action that can always start and whose start and interrupt hooks do nothing.
/// </summary>
public class EndApplicationFocusAction : Red.BaseAction
{
	public EndApplicationFocusAction()
	{
	}

	public override bool CanStart()
	{
		return true;
	}

	public override void StartOverride ()
	{
	}

	public override void InterruptOverride (Red.ActionFailType type)
	{
	}
}
