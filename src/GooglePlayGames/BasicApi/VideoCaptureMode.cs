namespace GooglePlayGames.BasicApi
{
    // This should be kept in sync with:
    // http://developer.android.com/reference/com/google/android/gms/games/video/VideoCapturemode.html
    // Also, please do not modify the values in the enumeration - they are taken straight
    // from the corresponding values in the Android API, so please don't change them!
    public enum VideoCaptureMode
    {
        /// <summary>
        /// Unknown is -1 so that File can keep 0, as in Android.
        /// </summary>
        Unknown = -1,
        File = 0,
        Stream = 1
    }
}
