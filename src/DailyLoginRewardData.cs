/*
 * Fills one reward slot by setting the item icon, then writing either a month/day label or a
 * days-remaining count depending on the slot's rewardType. It also writes the stack count as "x"
 * plus the amount and shows or hides the sign marker.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyLoginRewardData : MonoBehaviour
{
    public DailyLoginRewardType rewardType;
    public Image rewardIcon;
    public Text rewardDayText;
    public Text accumulatedDayCount;
    public Text rewardStackcount;
    public GameObject signObj;

    public void Init(int itemid, int rewardDay, int rewardMonth, int nextDays, int stackount, bool signed = false)
    {
        rewardIcon.sprite = ClientUtils.LoadItemIcon(itemid);

        // Only one of the two labels is written, so an EveryDay slot ignores nextDays and any
        // other slot ignores rewardDay and rewardMonth; UI_DailyLogin passes -1 for the unused
        // values.
        if (rewardType == DailyLoginRewardType.EveryDay)
        {
            // Month comes first with no zero padding, so month 3 and day 7 give "3/7".
            System.Text.StringBuilder dayStr = new System.Text.StringBuilder(rewardMonth.ToString());
            dayStr.Append("/");
            dayStr.Append(rewardDay.ToString());
            rewardDayText.text = dayStr.ToString();
        }
        else
        {
            accumulatedDayCount.text = nextDays.ToString();
        }

        System.Text.StringBuilder stackStr = new System.Text.StringBuilder("x");
        stackStr.Append(stackount);
        rewardStackcount.text = stackStr.ToString();

        if (signed)
        {
            signObj.SetActive(true);
        }
        else
        {
            signObj.SetActive(false);
        }
    }
}
