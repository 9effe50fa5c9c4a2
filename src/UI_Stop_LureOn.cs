/*
 * Shows a stop's lure name with a countdown of the seconds left, and hides itself when the time
 * runs out. Init reads the time left once and notes a real-time start point. Update then works out
 * the remaining seconds from elapsed real time and redraws only when the whole-second value
 * changes. At zero the object is deactivated, and OnDisable then hides the linked chat object and
 * blanks both topic texts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UI_Stop_LureOn : MonoBehaviour
{
    public Text Name;
    public Text CountDown;

    /// <summary>
    /// -1 never equals a real elapsed value, so the first Update after Init always redraws the
    /// text.
    /// </summary>
    private int mElapsed = -1;
    private int mCountDown;
    private float countdown_start;
    private int mCurrentSecondLeft = 0;
    private GameObject chatmsgObj;
    private Text topic, topicbig;
    public void Init(string name, string stopid , GameObject _chatmsgobj , Text _topic, Text _topicbig)
    {
        Name.text = name;
        // Kept before "enabled = false" below, whose OnDisable clears them for an expired lure.
        chatmsgObj = _chatmsgobj;
        topic = _topic;
        topicbig = _topicbig;
        // Time left is floored to whole seconds, so 89.7 becomes 89, and anything below 1 takes
        // the disabled branch.
        mCountDown = Mathf.FloorToInt((float)GameInfo.gCombat.mEntitySystem.GetStopLureTimeLeft(stopid));
        if (mCountDown > 0)
        {
            countdown_start = TimeHelper.realtimeSinceStartup;
            mElapsed = -1;
            this.enabled = true;
        }
        else
        {
            this.enabled = false;
        }
        gameObject.SetActive(true);
    }

    private void Update()
    {
        if (mCountDown == 0)
        {
            return;
        }
        // Whole seconds since Init; comparing this with mElapsed limits redraws to once per
        // second, e.g. mCountDown 90 and 30 seconds elapsed show 60.
        int Elapsed = (int)(TimeHelper.realtimeSinceStartup - countdown_start);
        if (mElapsed != Elapsed)
        {
            mElapsed = Elapsed;
            int val = mCountDown - mElapsed;
            if (val > 0)
            { // show time left
                TimeSpan t = TimeSpan.FromSeconds(val);
                mCurrentSecondLeft = (int)t.TotalSeconds;
                CountDown.text = Zallevex.Repository.GUILocalizationRepo.GetLocalizedTimeString(mCurrentSecondLeft);
            }
            else // count down zero
            {
                mCountDown = 0;
                // Deactivating runs OnDisable, which now sees mCountDown at 0 and clears the chat
                // object and topics.
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns the last seconds shown, or 0 after expiry or Reset.
    /// </summary>
    public int GetCurrentLureCountDown()
    {
        return mCurrentSecondLeft;
    }

    void OnDisable()
    {
        if( mCountDown <= 0 )
        {
            mCurrentSecondLeft = 0;
            chatmsgObj.SetActive(false);
            topic.text = string.Empty;
            topicbig.text = string.Empty;
        }
    }

    /// <summary>
    /// Leaves mCountDown as it is, so OnDisable clears the chat object and topics only if the lure
    /// had already run out.
    /// </summary>
    public void Reset()
    {
        mCurrentSecondLeft = 0;
        gameObject.SetActive(false);
    }
}
