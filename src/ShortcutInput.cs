/*
 * Turns drags on the shortcut area into arc rotation: between pointer down and up, Update sends
 * each frame's pointer movement to RadialShortcut.ComputeRotate.
 */
using UnityEngine;

public class ShortcutInput : MonoBehaviour
{
    [SerializeField] RadialShortcut shortcut;
    bool isTouch;
    Vector3 lastPoint;

    public void OnPointerDown(UnityEngine.EventSystems.BaseEventData data)
    {
        isTouch = true;
        lastPoint = Input.mousePosition;
    }

    public void OnPointerUp(UnityEngine.EventSystems.BaseEventData data)
    {
        isTouch = false;
    }

    void Disable()
    {
        isTouch = false;
    }

    void Update()
    {
        if (!isTouch)
        {
            return;
        }

        Vector2 lp = new Vector2(lastPoint.x, lastPoint.y);
        Vector2 np = new Vector2(Input.mousePosition.x , Input.mousePosition.y);
        // The distance is the full 2D movement, made negative when the pointer moved left; e.g.
        // (100,0) to (90,5) gives about -11.2.
        var length = Vector2.Distance(lp, np);
        if (lp.x > np.x)
        {
            length *= -1;
        }

        shortcut.ComputeRotate(length);
        // Updating the last point makes each call a per-frame delta, not a total since the press.
        lastPoint = Input.mousePosition;
    }
}
