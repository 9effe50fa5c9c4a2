/*
 * Shows one log row: a timestamp converted by ClientUtils into a DateTime and printed as
 * year/month/day and 24-hour time, beside the message.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UI_CreateCandyLogData : MonoBehaviour
{
    [SerializeField]
    Text tsText;
    [SerializeField]
    Text msgText;

    public void Setup(long timestamp, string msg)
    {
        DateTime localdt = ClientUtils.ConvertTimeJSToCSharp(timestamp);
        tsText.text = localdt.ToString("yyyy/MM/dd HH:mm");
        msgText.text = msg;
    }
}
