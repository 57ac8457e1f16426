/// <summary>
/// Server environment of a manifest, in promotion order (DEV -> TEST -> STAGING -> PRODUCTION -> CONSUMER).
/// Below PRODUCTION the manifest file carries the name as a prefix ("TEST_ManifestData.txt").
/// </summary>
public enum BuildType
{
	NONE = 0,
	DEV = 1,
	TEST = 2,
	STAGING = 3,
	PRODUCTION = 4,
	CONSUMER = 5,
	NA = 6,
	DEVELOPMENT = 7,
}
