// Stand-in for the Google Play services Android binding types (Com.Google.Android.Gms.Common.Api)
// that the wrapper interfaces in src/Com build on. There is no Android runtime here: nothing creates
// these objects.
namespace Com.Google.Android.Gms.Common.Api
{
    public interface Result { }

    public class GoogleApiClient { }

    public class PendingResult<R> where R : Result { }

    public class Stats_LoadPlayerStatsResultObject : Result { }
}
