/// <summary>
/// Result of a guild flag (crystal) attack, shown by WinLoseInit.
/// </summary>
public class CrystalFightScoreBoard
{
    public int time_elapsed;
    public float damage_dealt;      // damage per second
    public int damage_taken;
    public int familyEnergy;
    public int familyPoint;
    public int honorPoint;
    public bool win;
}
