// Log levels of the audio managers; values are Logger levels.
public enum LogPriority
{
	Warning = 2,
	Error = 3,
}
