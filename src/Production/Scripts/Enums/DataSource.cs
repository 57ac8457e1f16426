/// <summary>
/// Where a loaded DataFile came from.
/// </summary>
public enum DataSource
{
	None = 0,
	PDP = 1,
	Internet = 2,
	Resources = 3,
	Hottest = 4,
}
