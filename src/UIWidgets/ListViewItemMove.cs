using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UIWidgets
{
	/// <summary>
	/// Item event.
	/// </summary>
	public class ListViewItemMove : UnityEvent<AxisEventData, ListViewItem>
	{
	}
}
