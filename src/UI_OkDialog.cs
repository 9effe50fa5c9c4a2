using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Message dialog with one OK button, used for the system message and for OK dialogs. OK closes
/// the dialog, then runs the callback, so a callback may open the dialog again.
/// </summary>
public class UI_OkDialog : MonoBehaviour
{
    public Text Message;
    public Button OkButton;

    Action mOnOk;

    void Awake()
    {
        OkButton.onClick.AddListener(OnClickOk);
    }

    public void Init(string message, Action onOk)
    {
        Message.text = message;
        mOnOk = onOk;
    }

    public void OnClickOk()
    {
        Action onOk = mOnOk;
        mOnOk = null;
        GetComponent<UIDialog>().closeButton.onClick.Invoke();
        if (onOk != null)
        {
            onOk();
        }
    }
}
