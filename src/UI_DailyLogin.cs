/*
 * Drives a login-reward window whose event runs from a start date to six days later. Init hides
 * every slot, shows the date range, fills one slot per reward item with its date and signed state,
 * and shows an accumulated-days slot when a threshold reward is given. On a first open it also
 * fills in the current day's loot and plays its animation. Init stores the threshold, the sign
 * data and the threshold reward, so PlayAccumulatedLoginRewardAnim must run after Init; it shows
 * the accumulated reward once enough days are signed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zallevex.Repository;
using UnityEngine.UI;
using Zallevex.JsonContractor;
using Zallevex.Common;

public class UI_DailyLogin : BaseWindowBehaviour
{
    public List<GameObject> rewardIcons;
    public GameObject accumulatedDayRewardIcon;
    public Text eventDurationText;
    public Animator tutorialTeacherAnimator;

    public GameObject dailyLoginRewardAnimObj;
    public Animator dailyLoginRewardAnimator;
    public GameObject accumulatedLoginRewardAnimator;
    public Image currentDayLootImg;
    public Text currentDayLootCountText;
    public Image accumulatedDaysLootImg;
    public Text accumulatedDayLootCountText;

    int _nextDays;
    List<int> _signData;
    ItemIDAmount _nextDaysRewardItem;
    
    public override void OnOpenWindow()
    {
        tutorialTeacherAnimator.Play("TutorialTeacher_Happy");
    }

    public void Init(List<ItemIDAmount> rewardItems, int nextDays, ItemIDAmount nextDaysRewardItem, string startDate, List<int> signData, int first)
    {
        // Hiding every slot first keeps slots beyond rewardItems.Count hidden when Init runs again
        // with fewer items.
        ClearRewardList();

        DateTime dtStart = ConvertStringToDateTime(startDate);
        DateTime dtEnd = dtStart.AddDays(6);
        Dictionary<string, string> durationParams = new Dictionary<string, string>();
        // Month and day are not zero-padded here, unlike the fixed-width input string.
        durationParams.Add("start", String.Format("{0}/{1}/{2}", dtStart.Year, dtStart.Month, dtStart.Day));
        durationParams.Add("end", String.Format("{0}/{1}/{2}", dtEnd.Year, dtEnd.Month, dtEnd.Day));
        eventDurationText.text = GUILocalizationRepo.GetLocalizedString("dailyLogin_EventDuration", durationParams);

        _nextDays = nextDays;
        _signData = signData;

        int signedCount = GetSignedCount(signData);
        // rewardIcons and signData must each hold at least rewardItems.Count entries, because
        // index i is used in all three lists; slot i shows the start date plus i days.
        for (int i = 0; i < rewardItems.Count; i++)
        {
            DateTime itemDate = dtStart;
            if (i > 0)
            {
                itemDate = itemDate.AddDays(i);
            }

            // Only the value 1 counts as signed; any other value leaves the slot unsigned.
            bool signed = signData[i] == 1 ? true : false;
            rewardIcons[i].SetActive(true);
            DailyLoginRewardData data = rewardIcons[i].GetComponent<DailyLoginRewardData>();
            data.Init(rewardItems[i].id, itemDate.Day, itemDate.Month, -1, rewardItems[i].amount, signed);
        }

        // The accumulated slot appears only with a positive threshold and a reward item; otherwise
        // _nextDaysRewardItem keeps whatever value it already had.
        if (nextDays > 0 && nextDaysRewardItem != null)
        {
            _nextDaysRewardItem = nextDaysRewardItem;
            accumulatedDayRewardIcon.SetActive(true);
            DailyLoginRewardData data = accumulatedDayRewardIcon.GetComponent<DailyLoginRewardData>();
            // Marked signed once the signed count reaches the threshold; for example, 3 signed
            // days with nextDays 3 shows the mark.
            data.Init(nextDaysRewardItem.id, -1, -1, nextDays, nextDaysRewardItem.amount, signedCount >= nextDays);
        }

        if (first == 1)
        {
            // The current day is the position of the last 1 in signData, counted from 1; for
            // [1,1,0,0] it is day 2, giving index 1.
            int loginRewardIndex = GetCurrentLoginDay(signData) - 1;

            IInventoryItem rewardItem = GameRepo.ItemFactory.GetInventoryItem(rewardItems[loginRewardIndex].id);
            currentDayLootImg.sprite = ClientUtils.LoadItemIcon(rewardItems[loginRewardIndex].id);
            System.Text.StringBuilder currentDayCountStr = new System.Text.StringBuilder(rewardItem.LocalizedName);
            currentDayCountStr.Append("\n");
            currentDayCountStr.Append("x");
            currentDayCountStr.Append(rewardItems[loginRewardIndex].amount);
            currentDayLootCountText.text = currentDayCountStr.ToString();

            dailyLoginRewardAnimObj.SetActive(true);
            // The animation state name is the prefix plus the day number, such as
            // "DailyLoot_ShowDay2".
            System.Text.StringBuilder triggerStr = new System.Text.StringBuilder("DailyLoot_ShowDay");
            triggerStr.Append(GetCurrentLoginDay(signData).ToString());
            dailyLoginRewardAnimator.Play(triggerStr.ToString());
        }

        // The accumulated reward popup starts hidden; PlayAccumulatedLoginRewardAnim is what shows
        // it.
        accumulatedLoginRewardAnimator.SetActive(false);
    }

    public void PlayAccumulatedLoginRewardAnim()
    {
        int signedCount = GetSignedCount(_signData);
        // Uses the same threshold test as the accumulated slot's sign mark in Init, on the values
        // Init stored.
        if (signedCount >= _nextDays)
        {
            IInventoryItem rewardItem = GameRepo.ItemFactory.GetInventoryItem(_nextDaysRewardItem.id);
            accumulatedDaysLootImg.sprite = ClientUtils.LoadItemIcon(_nextDaysRewardItem.id);
            System.Text.StringBuilder accumulatedDayCountStr = new System.Text.StringBuilder(rewardItem.LocalizedName);
            accumulatedDayCountStr.Append(" x");
            accumulatedDayCountStr.Append(_nextDaysRewardItem.amount);
            accumulatedDayLootCountText.text = accumulatedDayCountStr.ToString();

            accumulatedLoginRewardAnimator.SetActive(true);
        }
    }

    void ClearRewardList()
    {
        for (int i = 0; i < rewardIcons.Count; i++)
        {
            rewardIcons[i].SetActive(false);
        }

        accumulatedDayRewardIcon.SetActive(false);
    }

    DateTime ConvertStringToDateTime(string datetimeStr)
    {
        int year = 0;
        // Reads a fixed layout: year at characters 0-3, month at 5-6 and day at 8-9, with the
        // separators not checked. Any part that fails to parse stays 0.
        int.TryParse(datetimeStr.Substring(0, 4), out year);

        int month = 0;
        int.TryParse(datetimeStr.Substring(5, 2), out month);

        int date = 0;
        int.TryParse(datetimeStr.Substring(8, 2), out date);

        return new DateTime(year, month, date);
    }

    int GetSignedCount(List<int> signData)
    {
        int count = 0;

        for (int i = 0; i < signData.Count; i++)
        {
            if (signData[i] == 1)
                count += 1;
        }

        return count;
    }

    int GetCurrentLoginDay(List<int> signData)
    {
        // LastIndexOf gives -1 when no entry is 1, so the result is then 0.
        return signData.LastIndexOf(1) + 1;
    }
}
