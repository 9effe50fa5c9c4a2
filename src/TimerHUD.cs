using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD countdown of a timed buff (incense, lucky egg, own stop): time left as m:ss and a bar
/// that empties over the full duration; it hides itself when the time is up.
/// </summary>
public class TimerHUD : MonoBehaviour
{
    public Text TimeText;
    public Image Bar;

    float mEndTime;
    int mTotal;

    public void Show(int secondsLeft, int total)
    {
        mEndTime = Time.time + secondsLeft;
        mTotal = total;
        gameObject.SetActive(true);
        Refresh();
    }

    void Update()
    {
        Refresh();
    }

    void Refresh()
    {
        float left = mEndTime - Time.time;
        if (left <= 0f)
        {
            gameObject.SetActive(false);
            return;
        }
        int seconds = Mathf.CeilToInt(left);
        TimeText.text = string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
        Bar.fillAmount = left / mTotal;
    }
}
