using REST;

/// <summary>
/// A LEADERBOARD request for a range of levels.
/// </summary>
public class LeadersRequest : ServerRequest
{
	public int StartLevel;
	public int EndLevel;

	public LeadersRequest(Restful.eRequestType type, ServerRequestCallback callback, int startLevel, int endLevel)
		: base(type, callback)
	{
		StartLevel = startLevel;
		EndLevel = endLevel;
	}
}
