namespace Red
{
	// Why a Red action was interrupted.
	public enum ActionFailType
	{
		Error = 0,
	}
}
