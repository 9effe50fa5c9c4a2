/*
 * Hides or shows a group of canvases by toggling their enabled flag. The list is gathered in the
 * editor by the FindAllCanvas context menu from parentCanvas, including a canvas on parentCanvas
 * itself.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HideShowAllCanvas : MonoBehaviour
{
    [SerializeField, Header("Choose a parent"),]
    Transform parentCanvas;

    [Header("Right Click Component >> FindAllCanvas")]
    [SerializeField]
    List<Canvas> list_canvas;

    [ContextMenu("FindAllCanvas")]
    public void FindAllCanvas()
    {
        list_canvas = parentCanvas.GetComponentsInChildren<Canvas>().ToList();
        return;
    }

    public void Hide()
    {
        foreach (var each in list_canvas)
            each.enabled = false;
    }

    public void Show()
    {
        foreach (var each in list_canvas)
            each.enabled = true;
    }



}
