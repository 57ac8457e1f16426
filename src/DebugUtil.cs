// Log levels of the data manager; values are Logger levels.
public static class DebugUtil
{
	public enum DebugLevel
	{
		VERBOSE = 0,
		INFO = 1,
		WARNING = 2,
		ERROR = 3,
	}
}
