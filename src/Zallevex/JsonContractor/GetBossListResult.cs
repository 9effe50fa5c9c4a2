using System.Collections.Generic;

namespace Zallevex.JsonContractor
{
    /// <summary>
    /// Reply of guild/getbosslist: the summoned boss when there is one, otherwise the ranks that can
    /// be summoned, keyed by rank id.
    /// </summary>
    public class GetBossListResult
    {
        //result
        // 1 - success
        // 2 - no main flag
        public int result;
        public BossInfo bossinfo;
        public RewardInfo reward;
        public int joincount;
        public int maxjoincount;
        public long cdtimestamp;
        public long remaintitme;
        public int bosskillcount;
        public Dictionary<string, RankInfo> bosslist;
        public int currentRank;
    }
}
