namespace Zallevex.JsonContractor
{
    /// <summary>
    /// Lucky pick ids a family boss gives for the clear, the hit and as consolation.
    /// </summary>
    public class RewardInfo
    {
        public int luckypick;
        public int turnup;
        public int consolation;
    }
}
