/*
 * Shows a countdown to the player's wbcatchtimestamp as a progress bar and localized time text,
 * and hides itself when the time runs out. StartTimer records a baseline of remaining seconds, and
 * RefreshTimer divides by that baseline. OnInterval counts down one second per tick. On resume
 * from pause the real remaining time is read again, since the local count does not advance while
 * the app is paused.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Zallevex.Common;
using Zallevex.Repository;

public class HUD_WBCatchTimer : MonoBehaviour
{
    [SerializeField]
    UI_ProgressBarC ProgressBarFillWBCatchTimer;

    [SerializeField]
    Text Text_TimerWBCatchTimer;

	private long startRemainSec;
    private long remainSec;
    private float lastUpdateTime;

    void Start()
    {
        // Max is set before StartTimer so that Value 100 means a full bar.
        ProgressBarFillWBCatchTimer.Max = 100;
        StartTimer();
    }

    /// <summary>
    /// Converts the milliseconds left into whole seconds, truncating: 90500 ms gives 90.
    /// </summary>
    private void UpdateRemainSec()
    {
        TimeSpan ts = TimeSpan.FromMilliseconds(ClientUtils.GetTimeLeft(GameInfo.gPlayerInfo.wbcatchtimestamp));
        remainSec = (long)ts.TotalSeconds;
    }

    public void StartTimer()
    {
        UpdateRemainSec();
		startRemainSec = remainSec;

        // With nothing left there is no countdown to show, and returning here keeps a zero
        // baseline away from RefreshTimer.
        if (startRemainSec == 0)
        {
            this.gameObject.SetActive(false);
            return;
        }

		ProgressBarFillWBCatchTimer.Value = 100;
        RefreshTimer();
    }

    void OnEnable()
    {
        // Updated every seconds
        TimeSpan ts = TimeSpan.FromMilliseconds(ClientUtils.GetTimeLeft(GameInfo.gPlayerInfo.wbcatchtimestamp));
        remainSec = (long)ts.TotalSeconds;

        RefreshTimer();
        InvokeRepeating("OnInterval", 1.0f, 1.0f);
    }

    void OnDisable()
    {
        CancelInvoke("OnInterval");
    }

    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            UpdateRemainSec();
            RefreshTimer();
        }
    }

    void RefreshTimer()
    {
        // The fill is the share of the baseline still left, scaled to Max: 45 of 90 seconds with
        // Max 100 gives 50.
        ProgressBarFillWBCatchTimer.Value = ((float)remainSec / (float)startRemainSec) * ProgressBarFillWBCatchTimer.Max;
        Text_TimerWBCatchTimer.text = GUILocalizationRepo.GetLocalizedTimeString(remainSec);
    }

    void OnInterval()
    {
        // This count is local only; UpdateRemainSec resets it from the timestamp after a pause.
        remainSec -= 1;
        RefreshTimer();

        if (remainSec <= 0)
        {
            this.gameObject.SetActive(false);
        }
    }

    public void OnClickCatch()
    {
        UIManager.OpenWindow(WindowTypes.HeroCatch);
		CatchCore.instance.StartCatch(GameInfo.gPlayerInfo.wbunitid);
    }
}
