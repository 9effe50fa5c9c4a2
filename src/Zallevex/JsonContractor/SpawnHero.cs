namespace Zallevex.JsonContractor
{
    /// <summary>
    /// A wild hero on the map.
    /// </summary>
    public class SpawnHero
    {
        public string unitId;
        public int id; // hero id
        public float lat;
        public float lng;
    }
}
