namespace Zallevex.Common
{
    /// <summary>
    /// Achievement category, stored as an int in the Achievement table.
    /// </summary>
    public enum AchievementType
    {
        Catch = 1,
        TotalCatch = 2,
        Collect = 3,
        Stop = 4,
        Evolve = 5
    }
}
