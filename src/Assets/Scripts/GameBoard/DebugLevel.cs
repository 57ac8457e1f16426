// Log levels of the grid; values are Logger levels.
public enum DebugLevel
{
	Trace = 0,
	Info = 1,
	Error = 3,
}
