namespace GooglePlayGames.BasicApi
{
    // This should be kept in sync with:
    // http://developer.android.com/reference/com/google/android/gms/games/video/VideoQualityLevel.html
    // Also, please do not modify the values in the enumeration - they are taken straight
    // from the corresponding values in the Android API, so please don't change them!
    public enum VideoQualityLevel
    {
        /// <summary>
        /// Unknown is -1, and the real levels run from 0 to 3.
        /// </summary>
        Unknown = -1,
        SD = 0,
        HD = 1,
        XHD = 2,
        FullHD = 3
    }
}
