namespace Zallevex.JsonContractor
{
    /// <summary>
    /// A stop on the map, as EntitySystem.SpawnStop reads it. (Stop.cs holds the stop window's
    /// replies, not this class.)
    /// </summary>
    public class Stop
    {
        public string id;
        public float lat;
        public float lng;
        public string prefab; // "" or "0" = default model
        public float dis;     // interactive distance in metres
    }
}
