// The game's log level names (not UnityEngine.LogType); values are Logger levels.
public enum LogType
{
	Verbose = 0,
	Dev = 0,
	Log = 1,
	Info = 1,
	Warning = 2,
	Error = 3,
	Assert = 3,
}
