namespace Zallevex.JsonContractor
{
    /// <summary>
    /// A guild's main flag (its field); lat/lng of -1/-1 or 0/0 mean it was removed.
    /// </summary>
    public class GuildMainFlag
    {
        public int gid;
        public int lv;
        public float lat;
        public float lng;
    }
}
