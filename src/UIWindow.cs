using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Frame on the root of every window: its close button and canvas. A click on closeButton runs
/// OnCloseClicked, which would play the close clip; the clip ends in OnClosing, which tells the
/// window's scripts and hides the window until it is opened again.
/// </summary>
public class UIWindow : MonoBehaviour
{
    public Button closeButton;

    public Canvas windowCanvas;

    void Awake()
    {
        closeButton.onClick.AddListener(OnCloseClicked);
    }

    /// <summary>
    /// The close button's handler. No clips play here, so the close ends at once.
    /// </summary>
    public void OnCloseClicked()
    {
        OnClosing();
    }

    /// <summary>
    /// Presses the close button.
    /// </summary>
    public void ClickClose()
    {
        closeButton.onClick.Invoke();
    }

    /// <summary>
    /// A window that is already hidden is left alone, so a second close does nothing.
    /// </summary>
    public void OnClosing()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        foreach (BaseWindowBehaviour behaviour in GetComponents<BaseWindowBehaviour>())
        {
            behaviour.OnCloseWindow();
        }
        gameObject.SetActive(false);
    }

    public void ShowCanvas(bool show)
    {
        windowCanvas.enabled = show;
    }
}
