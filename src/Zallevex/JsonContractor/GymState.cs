namespace Zallevex.JsonContractor
{
    /// <summary>
    /// The hero now guarding a gym.
    /// </summary>
    public class GymState
    {
        public int id;
        public int heroid;
    }
}
