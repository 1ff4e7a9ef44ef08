namespace GooglePlayGames.BasicApi.Events
{
    // This enum should stay in sync with the VISIBILITY constants defined in:
    // https://developers.google.com/android/reference/com/google/android/gms/games/event/Event
    public enum EventVisibility
    {
        /// <summary>
        /// Values start at 1, matching the service's visibility constants.
        /// </summary>
        Hidden = 1,
        Revealed = 2
    }
}
