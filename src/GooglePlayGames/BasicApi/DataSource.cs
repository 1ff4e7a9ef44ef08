namespace GooglePlayGames.BasicApi
{
    // This enum should stay in sync with the DataSource enum defined in:
    // http://developer.android.com/reference/com/google/android/gms/games/Games.GamesOptions.html
    public enum DataSource
    {
        /// <summary>
        /// ReadCacheOrNetwork may answer from cache; ReadNetworkOnly skips it.
        /// </summary>
        ReadCacheOrNetwork,
        ReadNetworkOnly,
    }
}
