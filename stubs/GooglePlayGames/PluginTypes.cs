// Stand-in for the Play Games plugin's types that the plugin's API declarations name. Nothing in the
// game reads them, so they are declared only.
namespace GooglePlayGames {
    public interface TokenClient { }
}

namespace GooglePlayGames.Native.PInvoke {
    public class PlatformConfiguration { }
}

namespace GooglePlayGames.BasicApi {
    public enum CommonStatusCodes { }

    public enum ResponseStatus { }

    public class PlayerStats { }
}

namespace GooglePlayGames.BasicApi.Events {
    public interface IEvent { }
}

namespace GooglePlayGames.BasicApi.Multiplayer {
    public class Invitation { }

    public class TurnBasedMatch { }
}

namespace GooglePlayGames.BasicApi.Nearby {
    public struct EndpointDetails { }
}
