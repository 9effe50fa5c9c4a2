/// <summary>
/// A world boss as this player knows it.
/// </summary>
public enum WorldBossStatus
{
    Alive,
    Dead,
    JoinFightInOtherArea,
}
