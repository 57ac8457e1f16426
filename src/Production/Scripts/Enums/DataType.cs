/// <summary>
/// One value per DataManager data file; the name is the manifest key and the start of the file name ("LevelsData").
/// </summary>
public enum DataType
{
	None = 0,
	Levels = 1,
	Assets = 2,
	Phrases = 3,
	Content = 4,
	Episodes = 5,
	Tuning = 6,
	Store = 7,
	Rewards = 8,
	Tutorials = 9,
	Shop = 10,
	Notifications = 11,
	Retention = 12,
	Rate = 13,
	Likes = 14,
	Language = 15,
	LevelsPack = 16,
	NewLevels = 17,
	EpisodeDetails = 18,
	StarMap = 19,
	Facebook = 20,
	AutoPlayHistory = 21,
	Manifest = 22,
	Manifests = 23,
	Redirect = 24,
	Redirects = 25,
	AmazonUpload = 26,
	AmazonLogin = 27,
}
