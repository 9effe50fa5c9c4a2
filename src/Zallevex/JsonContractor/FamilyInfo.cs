using System.Collections.Generic;

namespace Zallevex.JsonContractor
{
    /// <summary>
    /// Reply of guild/getguildinfo: the family, its members and its pending join requests, both
    /// keyed by uid.
    /// </summary>
    public class FamilyInfo
    {
        public int result;
        public int gid;
        public string name;
        public int level;
        public int funds;
        public int jointype; // 0 - manual accept, 1 - auto accept
        public string mastername;
        public int iconid;
        public int iconcolorid;
        public int bordercolorid;
        public int country;
        public string area;
        public int township;
        public Dictionary<int, MemberInfo> memberList;
        public Dictionary<int, MemberInfo> registList;
    }
}
