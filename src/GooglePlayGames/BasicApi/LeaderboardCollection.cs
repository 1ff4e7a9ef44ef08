/*
 * Leaderboard collection choices, Public and Social, with explicit values starting at one.
 */
namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardCollection
    {
        Public = 1,
        Social = 2
    }
}
