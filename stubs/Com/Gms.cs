// Stands in for the Google Play services Java bindings (Com.Google.Android.Gms.*) that the vendor files in
// src/Com/Google/Android/Gms need to compile: Status, PendingResult<R>, GoogleApiClient and
// Stats_LoadPlayerStatsResultObject, as plain types (no game code uses them).
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status { }

    public class PendingResult<R> { }

    public class GoogleApiClient { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class Stats_LoadPlayerStatsResultObject { }
}
