namespace Zallevex.JsonContractor
{
    /// <summary>
    /// A gym on the map, as EntitySystem.SpawnGym reads it.
    /// </summary>
    public class Gym
    {
        public int id;
        public int locallevel; // 0 = normal gym, else master gym level
        public int activity;   // 1 = active
        public float lat;
        public float lng;
        public float dis;      // interactive distance in metres
    }
}
