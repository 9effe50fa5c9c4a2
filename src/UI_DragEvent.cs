using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Forwards each drag's frame delta to onDragging. The Image gives the object a raycast target, so
/// it receives pointer events.
/// </summary>
[RequireComponent(typeof(UnityEngine.UI.Image))]
public class UI_DragEvent : MonoBehaviour, IDragHandler
{
    public delegate void OnDragging(Vector2 delta);
    public OnDragging onDragging;
    public void OnDrag(PointerEventData eventData)
    {
        if(onDragging != null)
        {
            onDragging(eventData.delta);
        }
    }

    private void OnDestroy()
    {
        //we need to free up the memory allocated for movement callback
        onDragging = null;
    }
}
