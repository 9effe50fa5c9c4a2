using UnityEngine;

/// <summary>
/// Base of a window's own script. UIManager calls OnOpenWindow and OnWindowShow each time the
/// window is shown (OnWindowShow alone when it is opened again while shown); the frame calls
/// OnCloseWindow when the window closes.
/// </summary>
public class BaseWindowBehaviour : MonoBehaviour
{
    public virtual void OnOpenWindow()
    {
    }

    public virtual void OnWindowShow()
    {
    }

    public virtual void OnCloseWindow()
    {
    }
}
