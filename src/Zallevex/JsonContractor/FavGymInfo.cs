namespace Zallevex.JsonContractor
{
    /// <summary>
    /// A gym the player registered, as listed in PlayerInfo.registedgymids.
    /// </summary>
    public class FavGymInfo
    {
        public int id; // gym id
        public string name;
    }
}
