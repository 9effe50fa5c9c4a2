/// <summary>
/// How a fight ended; the server's END_BATTLE "0" is EnemyDie and "1" is IDie.
/// </summary>
public enum EndBattleType
{
    Timeout,
    EnemyDie,
    IDie,
}
