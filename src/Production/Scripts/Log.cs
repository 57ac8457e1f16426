// Holder of the map dialogs' log level names; values are Logger levels.
public static class Log
{
	public enum Severity
	{
		Info = 1,
		Assert = 3,
	}
}
