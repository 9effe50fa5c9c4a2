namespace Zallevex.Common
{
    /// <summary>
    /// The item factory for client application
    /// </summary>
    public class ClientItemFactory : BaseItemFactory
    {
        /// <summary>
        /// This adds nothing to BaseItemFactory and only runs its base constructor.
        /// </summary>
        public ClientItemFactory()
            : base()
        {
            
        }
    }
}
