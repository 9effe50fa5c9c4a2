using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Local notifications the device shows while the game is away: Init schedules the end of the
/// player's incense when one is burning. The schedule is kept here for the device to read.
/// </summary>
public class IncenseNotification : MonoSingleton<IncenseNotification>
{
    // JavaScript timestamp (ms) at which each notification shows, and its text.
    public readonly List<KeyValuePair<long, string>> mScheduled = new List<KeyValuePair<long, string>>();

    bool mInitialized;

    public void Init()
    {
        if (mInitialized)
        {
            return;
        }
        mInitialized = true;

        long incenseEnd = GameInfo.gPlayerInfo.incense;
        if (ClientUtils.GetTimeLeft(incenseEnd) > 0)
        {
            mScheduled.Add(new KeyValuePair<long, string>(incenseEnd, "薰香效果已結束"));
            Debug.LogFormat("[IncenseNotification] incense ends at {0}", ClientUtils.ConvertTimeJSToCSharp(incenseEnd));
        }
    }

    public void CancelAllNotification()
    {
        mScheduled.Clear();
    }

    /// <summary>
    /// The next Init schedules afresh, for the next player.
    /// </summary>
    public void Reset()
    {
        mInitialized = false;
    }
}
