using UnityEngine;
using UnityEngine.EventSystems;

namespace UIWidgets
{
	/// <summary>
	/// Event data with ListView item GameObject.
	/// </summary>
	public class ListViewItemEventData : BaseEventData
	{
		/// <summary>
		/// Get the GameObject from event data if present.
		/// </summary>
		public GameObject NewSelectedObject;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="UIWidgets.ListViewItemEventData"/> class.
		/// </summary>
		/// <param name="eventSystem">Event system.</param>
		public ListViewItemEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}
	}
}
