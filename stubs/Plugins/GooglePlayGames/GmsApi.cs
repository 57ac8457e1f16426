// Stands in for the Google Play services Java bindings that src/Plugins/GooglePlayGames/Android/GmsInterfaces.cs names (declarations only: nothing in the game calls them).
namespace Com.Google.Android.Gms.Common.Api
{
	public class Status
	{
	}

	public class GoogleApiClient
	{
	}

	public class PendingResult<R>
	{
	}
}

namespace Com.Google.Android.Gms.Games.Stats
{
	public interface PlayerStats
	{
	}

	public class Stats_LoadPlayerStatsResultObject
	{
	}
}
