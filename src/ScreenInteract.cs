using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Base of the model views that spin when dragged and react to a tap. The view's event trigger
/// calls OnPointerDown and OnPointerUp; a release without a drag counts as a tap and calls
/// OnClicked.
/// </summary>
public class ScreenInteract : MonoBehaviour
{
    public GameObject Model { get; set; }

    private bool mInteractable = true;
    private bool pointerDown;
    private bool touchMoved;
    private Vector3 previousTouchPosition = Vector3.zero;

    void Update()
    {
        if (!pointerDown || Model == null || Input.touchCount == 0)
        {
            return;
        }

        var position = Input.GetTouch(0).position;
        Vector3 touchPos = new Vector3(position.x, position.y, 0);
        // The first sampled frame only records the position, as in HeroInteract.
        if (previousTouchPosition == Vector3.zero)
        {
            previousTouchPosition = touchPos;
        }
        else if (Input.GetTouch(0).phase == TouchPhase.Moved && Input.GetTouch(0).deltaPosition.magnitude > 0.25f)
        {
            touchMoved = true;
            // A full screen width of drag turns the model once around.
            float deltaDegree = 360 * (previousTouchPosition.x - touchPos.x) / Screen.width;
            Model.transform.Rotate(Vector3.up, deltaDegree);
            previousTouchPosition = touchPos;
        }
    }

    /// <summary>
    /// While disabled, presses are ignored, so the model neither spins nor takes taps.
    /// </summary>
    public void EnableInterace(bool enable)
    {
        mInteractable = enable;
        pointerDown = false;
    }

    public void OnPointerDown(BaseEventData rawEventData)
    {
        if (!mInteractable)
        {
            return;
        }
        pointerDown = true;
        touchMoved = false;
        previousTouchPosition = Vector3.zero;
    }

    public void OnPointerUp(BaseEventData rawEventData)
    {
        if (!pointerDown)
        {
            return;
        }
        pointerDown = false;
        if (!touchMoved)
        {
            OnClicked();
        }
    }

    /// <summary>
    /// Tap on the model; subclasses add their reaction.
    /// </summary>
    public virtual void OnClicked()
    {
        Debug.Log("on model clicked");
    }
}
