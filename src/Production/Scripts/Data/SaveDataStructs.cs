/// <summary>
/// Value structs for level progress, refresh flags, slice quotes and chapter listings; copies are
/// independent except SliceSaveData's Quotes, a list reference both copies share.
/// </summary>
public struct LevelSaveData
{
	public int Score;
	public int StarCount;
	public bool AlreadyBeat;
	public int Attempts;
}

public struct RefreshResponse
{
	public bool EpisodesRefreshed;
	public bool LevelsRefreshed;
	public bool QuotesRefreshed;
	public bool RetentionRefreshed;
	public bool StoreRefreshed;
}

public struct SliceSaveData
{
	public System.Collections.Generic.List<long> Quotes;
	public LifeFocusType Theme;
	public bool Complete;
}

namespace GameData
{
	public struct ChapterListData
	{
		public string Name;
		public string Version;
		public int LevelCount;
	}
}
