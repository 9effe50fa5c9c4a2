using UnityEngine;
using UnityEngine.UI;

namespace UIWidgets
{
    /// <summary>
    /// Keep selection on drag.
    /// </summary>
    public class OnDragKeepSelected : MonoBehaviour, UnityEngine.EventSystems.IEndDragHandler
    {
        /// <summary>
        /// When something ends drag, re-select what was selected beforehand.
        /// </summary>
        /// <param name="eventData">Event data.</param>
        public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // lastSelectedGameObject holds the selection from before the current one, so ending a
            // drag puts back what was selected before the drag changed it.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(UnityEngine.EventSystems.EventSystem.current.lastSelectedGameObject);
        }
    }
}
