using Obsanex.JsonContracts;

namespace Zallevex.Common
{
    /// <summary>
    /// undefined item class, probably just for display
    /// </summary>
    public class HItem : ItemBase
    {
        /// <summary>
        /// This adds nothing to ItemBase; all of its data comes from the base defaults and base
        /// LoadJson.
        /// </summary>
        public HItem()
            : base()
        {
        }

        /// <summary>
        /// Load the item data from json
        /// </summary>
        /// <param name="jsonobject"></param>
        public override void LoadJson(ItemJson jsonobject)
        {
            base.LoadJson(jsonobject);
        }
    }
}
