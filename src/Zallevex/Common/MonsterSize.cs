namespace Zallevex.Common
{
    /// <summary>
    /// Monster size class for the catch scene. SP takes its placement from the monster's
    /// catchplacement text, whose first value is the size index 0 to 2 of S, M and L.
    /// </summary>
    public enum MonsterSize
    {
        S = 0,
        M = 1,
        L = 2,
        SP = 3
    }
}
