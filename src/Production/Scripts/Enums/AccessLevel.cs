/// <summary>
/// How DataManager looks for a file. From StartAtLocal up, a miss falls back to the local (PDP) copy.
/// </summary>
public enum AccessLevel
{
	PDPOnly = 0,
	ServerOnly = 1,
	ResourcesOnly = 2,
	StartAtResources = 3,
	StartAtLocal = 4,
	StartAtServer = 5,
}
