// Stand-in for the Android Play services bindings that the plugin's Java declarations name. Nothing
// in the game calls into them, so they are declared only.
namespace Com.Google.Android.Gms.Common.Api {
    public class Status { }

    public class PendingResult<R> { }

    public class GoogleApiClient { }
}

namespace Com.Google.Android.Gms.Games.Stats {
    public class PlayerStats { }

    public class Stats_LoadPlayerStatsResultObject { }
}
