using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a label on this object for a few seconds, then hides it again.
/// </summary>
public class TempDisplay : MonoBehaviour
{
    float timeLeft;

    public void Display(float seconds, string text)
    {
        Text label = GetComponentInChildren<Text>(true);
        if (label != null)
        {
            label.text = text;
        }
        timeLeft = seconds;
        gameObject.SetActive(true);
    }

    void Update()
    {
        if (timeLeft <= 0)
            return;

        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0)
        {
            gameObject.SetActive(false);
        }
    }
}
