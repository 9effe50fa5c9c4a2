namespace Zallevex.Common.Entities
{
    /// <summary>
    /// One nearby hero on the sightings list; the list is sorted by distance.
    /// </summary>
    public class Sightness
    {
        public string unitId;
        public int id;          // hero id
        public float lng;
        public float lat;
        public double distance; // metres from the player

        public void Update(string unitId, int heroId, float lng, float lat, double distance)
        {
            this.unitId = unitId;
            this.id = heroId;
            this.lng = lng;
            this.lat = lat;
            this.distance = distance;
        }
    }
}
