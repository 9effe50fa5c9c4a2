namespace Zallevex.JsonContractor
{
    /// <summary>
    /// A world boss on the map.
    /// </summary>
    public class SpawnWorldBoss
    {
        public string unitid;
        public int bossid;
        public float lat;
        public float lng;
    }
}
