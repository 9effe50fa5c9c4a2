/*
 * Turns a horizontal ScrollRect into a looping carousel of three pages. A drag counts as
 * horizontal when its first delta is mostly along x. On release, if the scrollbar has moved more
 * than horizontalScrollbarValueamt away from its centre of 0.5, the pages rotate in sibling order
 * and in pageContent, and the content returns to its position from the start of the drag. The
 * scrollbar uses the page count as its step count only while snapping back and is cleared again
 * when the next drag begins.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;

[RequireComponent(typeof(ScrollRect))]
public class WrapScrollContent : MonoBehaviour , IBeginDragHandler,IEndDragHandler{
    ScrollRect scrollRect;
    [SerializeField]
    [Header("pageContent 3 object")]
    List<GameObject> pageContent;
    /// <summary>
    /// Page count read in Start and used as the step count when snapping.
    /// </summary>
    int ScrollbarHortPage = 0;
    Vector3 before;
    MoveDirection md = MoveDirection.None;
    [SerializeField]
    float horizontalScrollbarValueamt = 0.15f;
    bool rearrange;
    bool hortMovement;
    // Use this for initialization
    void Awake () {
        scrollRect = GetComponent<ScrollRect>();
    }
    void Start() {
        scrollRect.horizontalScrollbar.value = 0.5f;
        scrollRect.horizontalScrollbar.numberOfSteps = pageContent.Count;
        // The page count is saved and steps are reset to 0, so drags move the scrollbar freely.
        ScrollbarHortPage = scrollRect.horizontalScrollbar.numberOfSteps;
        scrollRect.horizontalScrollbar.numberOfSteps = 0;
    }
    public void OnBeginDrag (PointerEventData eventData)
    {
        md = MoveDirection.None;
        scrollRect.horizontalScrollbar.numberOfSteps = 0;
        // Only the first drag delta decides the direction; a vertical drag leaves pages and
        // position untouched on release.
        if (Mathf.Abs(eventData.delta.x) > Mathf.Abs(eventData.delta.y))
        {
            hortMovement = true;
            before = scrollRect.content.anchoredPosition;
        }
        else
            hortMovement = false;
    }
    
    void HortMovement(bool moveright)
    {
        scrollRect.horizontalScrollbar.numberOfSteps = ScrollbarHortPage;
        scrollRect.horizontalScrollbar.Rebuild(CanvasUpdate.PostLayout);

        //出界
        if (rearrange)
        {
            // Indices 0-2 assume exactly three pages. With pages A,B,C, a rightward drag reorders
            // both siblings and list to B,C,A; a leftward drag gives C,A,B.
            if (moveright)
            {
                pageContent[0].transform.SetSiblingIndex(2);
                pageContent[1].transform.SetSiblingIndex(0);
                pageContent[2].transform.SetSiblingIndex(1);
                var temp = pageContent[0];
                var temp2 = pageContent[1];
                var temp3 = pageContent[2];
                pageContent[0] = temp2;
                pageContent[1] = temp3;
                pageContent[2] = temp;
            }
            else
            {
                pageContent[0].transform.SetSiblingIndex(1);
                pageContent[1].transform.SetSiblingIndex(2);
                pageContent[2].transform.SetSiblingIndex(0);
                var temp = pageContent[0];
                var temp2 = pageContent[1];
                var temp3 = pageContent[2];
                pageContent[0] = temp3;
                pageContent[1] = temp;
                pageContent[2] = temp2;
            }
        }
        // Runs whether or not the pages rotated, so the content always returns to where the drag
        // began.
        scrollRect.content.anchoredPosition = before;
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        //Once finger leave Screen
        rearrange= Mathf.Abs(scrollRect.horizontalScrollbar.value - 0.5f) > horizontalScrollbarValueamt;
        // rearrange is worked out again at each release: a value of 0.7 is 0.2 from centre, above
        // the default 0.15, so the pages rotate; a value of 0.6 does not.
        if (hortMovement)
        {
            // The whole drag's move gives the direction, not the last frame's delta.
            HortMovement(eventData.position.x > eventData.pressPosition.x ? true : false);
        }
    }

}
