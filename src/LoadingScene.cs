using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Loading scene's screen: a progress bar and status line that GameLoader drives, and the
/// dialog that asks to retry a failed patch download. It registers itself with GameLoader when
/// it wakes.
/// </summary>
public class LoadingScene : MonoBehaviour
{
    public Image bar;
    public Text statusText;

    public string loadingText = "載入中";
    public string downloadText = "下載中";

    public GameObject resumePatchDialog;
    public Text resumePatchText;
    public Button resumeButton;

    Action mOnResume;

    void Awake()
    {
        resumeButton.onClick.AddListener(OnClickResume);
        resumePatchDialog.SetActive(false);
        MonoSingleton<GameLoader>.Instance.LoadingScene = this;
    }

    /// <summary>
    /// percent runs from 0 to 100.
    /// </summary>
    public void SetBar(float percent)
    {
        bar.fillAmount = percent / 100f;
    }

    public void SetProgressStatusText(string text)
    {
        statusText.text = text;
    }

    public void ShowResumePatchDialog(bool show, int errorCode, Action onResume)
    {
        resumePatchDialog.SetActive(show);
        resumePatchText.text = string.Format("下載失敗 ({0}),請重新嘗試", errorCode);
        mOnResume = onResume;
    }

    public void OnClickResume()
    {
        resumePatchDialog.SetActive(false);
        if (mOnResume != null)
        {
            mOnResume();
        }
    }
}
