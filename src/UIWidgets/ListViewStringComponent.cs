using UnityEngine;
using UnityEngine.UI;

namespace UIWidgets
{
    /// <summary>
    /// String item component with possibility to get selection/pointer state events.
    /// </summary>
    public class ListViewStringComponent : ListViewItem
    {
        /// <summary>
        /// The text.
        /// </summary>
        public Text Text;
    }
}
