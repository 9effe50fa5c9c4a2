using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Registered gym row in My Gym with a delete button.
/// </summary>
public class UI_RightData : MonoBehaviour {

    private System.Action mCallback;

    [SerializeField]
    private Text GymName;

    public void InitData(int gymid, string gymname, Action deletecb)
    {
        GymName.text = gymname;
        mCallback = deletecb;
    }

    #region public call
    public void OnClickDelete()
    {
        if (mCallback != null)
        {
            mCallback();
        }
    }
    #endregion
}
