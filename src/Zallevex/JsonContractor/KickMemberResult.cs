namespace Zallevex.JsonContractor
{
    public class KickMemberResult
    {
        //result
        // 1 - success
        // 2 - no permission
        // 3 - member not found
        public int result;
        public int uid;
    }
}
