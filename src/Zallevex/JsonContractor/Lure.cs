namespace Zallevex.JsonContractor
{
    /// <summary>
    /// A lure on a stop; remove is the server time (ms) at which it ends.
    /// </summary>
    public class Lure
    {
        public string stopid;
        public long remove;

        public Lure() {}

        public Lure(string stopid, long timestamp)
        {
            this.stopid = stopid;
            this.remove = timestamp;
        }
    }
}
