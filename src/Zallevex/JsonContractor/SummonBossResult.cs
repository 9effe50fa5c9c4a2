namespace Zallevex.JsonContractor
{
    public class SummonBossResult
    {
        //result
        // 1 - success
        // 2 - no permission
        // 3 - not enough flags
        // 4 - not enough energy
        // 5 - summon in cd
        // 6 - boss already summoned
        // 7 - rank too high
        public int result;
        public BossInfo bossinfo;
        public int maxjoincount;
    }
}
