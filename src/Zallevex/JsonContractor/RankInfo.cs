namespace Zallevex.JsonContractor
{
    /// <summary>
    /// One summonable family boss rank of guild/getbosslist.
    /// </summary>
    public class RankInfo
    {
        public int bossid;
        public string rankname;
        public int energycost;
        public int flagrequire;
        public int bosskillcount;
        public int remaintitme; // challenge time in minutes
        public int luckypick;
        public int turnup;
        public int consolation;
    }
}
