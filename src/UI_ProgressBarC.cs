using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bar filled by Value out of Max. Setting either redraws it, so callers that step Value in a
/// coroutine see each step; Refresh redraws after BarImage was swapped.
/// </summary>
public class UI_ProgressBarC : MonoBehaviour
{
    public Image BarImage;
    [SerializeField] private Text ValueText;

    private float mMax = 100f;
    private float mValue;

    public float Max
    {
        get { return mMax; }
        set { mMax = value; Refresh(); }
    }

    public float Value
    {
        get { return mValue; }
        set { mValue = value; Refresh(); }
    }

    /// <summary>
    /// A Max of 0 or below shows an empty bar; values past Max show a full one.
    /// </summary>
    public void Refresh()
    {
        BarImage.fillAmount = mMax > 0 ? Mathf.Clamp(mValue / mMax, 0f, 1f) : 0f;
        if (ValueText != null)
        {
            ValueText.text = string.Format("{0}/{1}", Mathf.FloorToInt(mValue), Mathf.FloorToInt(mMax));
        }
    }
}
