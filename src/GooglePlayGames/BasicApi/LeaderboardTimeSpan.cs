namespace GooglePlayGames.BasicApi
{
    // This should be kept in sync with:
    // http://developer.android.com/reference/com/google/android/gms/games/leaderboard/LeaderboardVariant.html
    // and
    // https://developer.apple.com/library/ios/documentation/GameKit/Reference/GKLeaderboard_Class/index.html#//apple_ref/c/tdef/GKLeaderboardTimeScope
    public enum LeaderboardTimeSpan
    {
        /// <summary>
        /// Numbered from 1; the Android and iOS values both depend on these numbers.
        /// </summary>
        Daily = 1,
        Weekly = 2,
        AllTime = 3
    }
}
