/*
 * Carry a hero sync response: a result code, heroes paired with an index, a guild id and name, an
 * alchemy hero list and an invocation count.
 */
using System.Collections.Generic;

namespace Zallevex.JsonContractor
{
    public class SyncHeroList
    {
        public int idx;
        public HeroStats hero;
    }

    public class SyncGuildInfo
    {
        public int guildid;
        public string guildname;
    }

    public class HeroUpdate
    {
        public int result;
        public List<SyncHeroList> heroinfo;
        public SyncGuildInfo guildInfo;
        public List<HeroStats> alchemyinfo;
        public int invokecount;
    }
}
