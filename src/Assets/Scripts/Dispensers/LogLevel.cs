namespace WELLEZA
{
	// Log levels named by the dispensers and the data change log; values are Logger levels.
	public enum LogLevel
	{
		Warning = 2,
		Error = 3,
	}
}
