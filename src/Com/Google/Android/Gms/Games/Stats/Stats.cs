/*
 * Declares loadPlayerStats, which takes an API client and a forceReload flag and returns a pending
 * result that wraps the loaded statistics.
 */
using Com.Google.Android.Gms.Common.Api;

namespace Com.Google.Android.Gms.Games.Stats
{
	public interface Stats
	{
		PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(GoogleApiClient googleApiClient,
			bool forceReload);
	}
}
