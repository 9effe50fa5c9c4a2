using UnityEngine.Events;

namespace UIWidgets
{
    /// <summary>
    /// Item event.
    /// </summary>
    public class ListViewItemSelect : UnityEvent<ListViewItem>
    {
    }
}
