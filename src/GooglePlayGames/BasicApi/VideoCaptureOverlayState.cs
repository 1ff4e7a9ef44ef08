namespace GooglePlayGames.BasicApi {
    // This should be kept in sync with:
    // http://developer.android.com/reference/com/google/android/gms/games/video/VideoCaptureOverlayState.html
    // Also, please do not modify the values in the enumeration - they are taken straight
    // from the corresponding values in the Android API, so please don't change them!
    public enum VideoCaptureOverlayState {
        /// <summary>
        /// There is no 0 here; Unknown is -1 and the real states run from 1 to 4.
        /// </summary>
        Unknown = -1,
        Shown = 1,
        Started = 2,
        Stopped = 3,
        Dismissed = 4,
    }
}
