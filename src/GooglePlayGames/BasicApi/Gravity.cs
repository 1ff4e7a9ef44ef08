namespace GooglePlayGames.BasicApi
{
    // This enum should stay in sync with the gravity enum defined in:
    // http://developer.android.com/reference/android/view/Gravity.html
    public enum Gravity
    {
        /// <summary>
        /// The numbers must equal the Android Gravity constants, since they are passed through as
        /// they are.
        /// </summary>
        TOP = 48,
        BOTTOM = 80,
        LEFT = 3,
        RIGHT = 5,
        CENTER_HORIZONTAL = 1
    }
}
