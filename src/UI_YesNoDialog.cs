using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Question dialog with Yes and No buttons. Each button closes the dialog, then runs its
/// callback. With a toggle callback the "ask again" toggle is shown, ticked, and reports each
/// change.
/// </summary>
public class UI_YesNoDialog : MonoBehaviour
{
    public Text Message;
    public Button YesButton;
    public Button NoButton;
    public Toggle TipsToggle;

    Action mOnYes;
    Action mOnNo;
    Action<bool> mOnToggle;

    void Awake()
    {
        YesButton.onClick.AddListener(OnClickYes);
        NoButton.onClick.AddListener(OnClickNo);
        TipsToggle.onValueChanged.AddListener(OnTipsToggle);
    }

    public void Init(string message, Action onYes, Action onNo, Action<bool> onToggle)
    {
        Message.text = message;
        mOnYes = onYes;
        mOnNo = onNo;
        // The toggle is reset before its callback is set, so the reset reports nothing.
        mOnToggle = null;
        TipsToggle.isOn = true;
        TipsToggle.gameObject.SetActive(onToggle != null);
        mOnToggle = onToggle;
    }

    public void OnClickYes()
    {
        Close(mOnYes);
    }

    public void OnClickNo()
    {
        Close(mOnNo);
    }

    void OnTipsToggle(bool isOn)
    {
        if (mOnToggle != null)
        {
            mOnToggle(isOn);
        }
    }

    void Close(Action callback)
    {
        mOnYes = null;
        mOnNo = null;
        mOnToggle = null;
        GetComponent<UIDialog>().closeButton.onClick.Invoke();
        if (callback != null)
        {
            callback();
        }
    }
}
