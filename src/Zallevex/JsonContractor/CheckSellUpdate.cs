namespace Zallevex.JsonContractor
{
    public class CheckSellUpdate
    {
        //0 - success, -1 - failed
        //1 - can't find account
        //2 - item type error.
        //3 - itemid is invalid.
        //4 - sell item need fail.
        public int result;
        // new account coin after sell success.
        public int coin;
        //new account diamond after sell success.
        public int diamond;
        /// <summary>
        /// Server call counter returned with the result; only coin and diamond change on success.
        /// </summary>
        public int invokecount;
    }
}
