/*
 * Locks a ScrollRect to one axis for each drag, chosen from the first drag delta. A start that is
 * mostly horizontal allows only horizontal scrolling, and anything else, a tie included, allows
 * only vertical scrolling. Both axes are enabled again at Start and when the drag ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(ScrollRect))]
public class OneDirectionScroll : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    ScrollRect scrollRect;

    void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
    }

    void Start()
    {
        scrollRect.horizontal = true;
        scrollRect.vertical = true;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (Mathf.Abs(eventData.delta.x) > Mathf.Abs(eventData.delta.y))
        {
            scrollRect.horizontal = true;
            scrollRect.vertical = false;
        }
        else
        {
            scrollRect.horizontal = false;
            scrollRect.vertical = true;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        scrollRect.horizontal = true;
        scrollRect.vertical = true;
    }

}
