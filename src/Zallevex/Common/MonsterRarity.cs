namespace Zallevex.Common
{
    /// <summary>
    /// Monster rarity, lowest first. The value indexes the rarity sprite list.
    /// </summary>
    public enum MonsterRarity
    {
        N = 0,
        S = 1,
        SS = 2,
        EX = 3
    }
}
