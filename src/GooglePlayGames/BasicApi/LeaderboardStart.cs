namespace GooglePlayGames.BasicApi
{
    // This should be kept in sync with
    // https://developers.google.com/android/reference/com/google/android/gms/games/leaderboard/LeaderboardVariant
    // and
    // https://developer.apple.com/library/ios/documentation/GameKit/Reference/GKLeaderboard_Class/#//apple_ref/c/tdef/GKLeaderboardPlayerScope
    public enum LeaderboardStart
    {
        /// <summary>
        /// Values start at 1 and must match both platform constants named above.
        /// </summary>
        TopScores = 1,
        PlayerCentered = 2
    }
}
