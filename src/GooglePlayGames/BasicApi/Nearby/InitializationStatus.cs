namespace GooglePlayGames.BasicApi.Nearby
{
    // This enum should stay in sync with the INITIALIZATION_* constants defined in:
    // http://developer.android.com/reference/com/google/android/gms/nearby/connection/NearbyConnections.html#NEI_HANDLER_CANCELED
    public enum InitializationStatus
    {
        /// <summary>
        /// Zero is success; any other value means initialization did not complete.
        /// </summary>
        Success = 0,
        VersionUpdateRequired = 1,
        InternalError = 2,
    }
}
