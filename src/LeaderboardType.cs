/// <summary>
/// Leaderboard kind, the type column of the Leaderboard table.
/// </summary>
public enum LeaderboardType
{
    LV = 1
}
