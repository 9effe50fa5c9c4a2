/*
 * One family member's entry in FamilyInfo's member and join-request lists, both of which key it by
 * uid.
 */
namespace Zallevex.JsonContractor
{
    public class MemberInfo
    {
        public int uid;
        public string nickname;
        public int guildposition; // 1 - leader, 2 - officer, 3 - member
        public int playerlevel;
        public int caught;
        public int honor;
        public int contribution;
        public int canhelps;
    }
}
