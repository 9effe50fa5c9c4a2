namespace Zallevex.JsonContractor
{
    /// <summary>
    /// A guild flag on the map; type is FlagGhost.FlagType (0 main, 1 sub).
    /// </summary>
    public class GuildFlag
    {
        public int id;
        public int gid;
        public string guildname;
        public string nickname;
        public float lat;
        public float lng;
        public int canbattle; // 1 = can be attacked
        public int type;
        public int bossid;    // hero guarding the flag
        public float dis;     // interactive distance in metres
    }
}
