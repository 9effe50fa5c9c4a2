/*
 * Fills one leaderboard row's nickname, hero name, hero icon and CP text from the values given to
 * InitData, and passes the row's click on to the stored callback, or does nothing when no callback
 * was given.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UI_LeaderboardData : MonoBehaviour
{
    [SerializeField]
    private Text Nickname;

    [SerializeField]
    private Text Heroname;

    [SerializeField]
    private Text CPLevel;

    [SerializeField]
    private Image icon;

    private System.Action mCallBack;

    public void InitData(string nickname, string heroname, Sprite heroIcon, int cp, System.Action callback)
    {
		mCallBack = callback;
		icon.sprite = heroIcon;
        Nickname.text = nickname;
        Heroname.text = heroname;
		CPLevel.text = cp.ToString();
    }

    public void OnClick()
    {
        if (mCallBack != null)
        {
            mCallBack();
        }
	}
}
