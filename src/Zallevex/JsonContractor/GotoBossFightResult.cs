namespace Zallevex.JsonContractor
{
    public class GotoBossFightResult
    {
        //result
        // 1 - success
        // 2 - boss not exist
        // 3 - reach max fight
        public int result;
        public BossInfo bossinfo;
    }
}
