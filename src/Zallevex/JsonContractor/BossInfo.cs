namespace Zallevex.JsonContractor
{
    /// <summary>
    /// The family boss summoned now; serialid is its FamilyBoss table id, bossid its model id,
    /// type and rankname its rank's id and name.
    /// </summary>
    public class BossInfo
    {
        public int bossid;
        public int serialid;
        public int type;
        public string rankname;
        public int hp;
    }
}
