namespace Red
{
	// Log levels of the Red actions; values are Logger levels.
	public enum LogLevel
	{
		Severe = 3,
	}
}
