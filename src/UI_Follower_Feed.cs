/*
 * Runs the feed dialog: a spinner picks how many exp items to use on one follower and previews the
 * level and the progress within that level. Init caches the follower's level, exp and the exp per
 * item, and works out the spinner's range from the exp left to the cap and the number of items
 * owned. onValueChangeInt reuses those cached values for the preview. Feeding closes the dialog
 * and calls UI_Follower_Detail.UseExpItem with the chosen count.
 */
using Obsanex.JsonContracts;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.JsonContractor;
using Zallevex.Repository;

public class UI_Follower_Feed : MonoBehaviour
{
    public Text ExpItemCount;
    public Text TargetLv;
    public Text TargetExp;
    public Spinner Spinner;
    public Button Confirm;

    private int mFollowerId;
    private int mCurrentLevel;
    private int mCurrentExp;
    /// <summary>
    /// Set only when there is exp left below the cap; onValueChangeInt uses it for the preview.
    /// </summary>
    private int mExpPerItem;

    void Awake()
    {
        Spinner.onValueChangeInt.AddListener(onValueChangeInt);
    }

    public void Init(int followerid)
    {
        mFollowerId = followerid;
        int itemcount = GameInfo.gPlayerInfo.followerInventory.expitem;
        ExpItemCount.text = itemcount.ToString();

        FollowerInfo followerInfo = GameInfo.gPlayerInfo.followerInventory.GetFollowerInfo(followerid);
        int lv = followerInfo.lv;
        mCurrentLevel = lv;
        mCurrentExp = followerInfo.exp;

        int nextlvreqexp = FollowerRepo.GetExpByLv(lv);
        if (nextlvreqexp <= 0)
        {// Max level
            TargetLv.text = "MAX";
            TargetExp.text = string.Empty;

            Spinner.Max = 0;
            Spinner.Min = 0;
            Confirm.interactable = false;
        }
        else
        {
            // Progress within the current level. For example, with thresholds 300 for lv-1 and 500
            // for lv and exp 420, total is 200 and current is 200 - 80 = 120, shown as "120/200".
            // A negative value is clamped to 0.
            int total = nextlvreqexp - FollowerRepo.GetExpByLv(lv - 1);
            int current = total - (nextlvreqexp - followerInfo.exp);
            if (current < 0)
            {
                current = 0;
            }

            TargetLv.text = lv.ToString();
            TargetExp.text = string.Format("{0}/{1}", current, total);

            // The spinner's ceiling is the number of items needed to reach the exp cap, rounded
            // up. For example, 1000 exp left at 150 per item gives ceil(6.67) = 7, which is then
            // capped by the items owned.
            int maxlvexp = FollowerRepo.GetMaxExp() - followerInfo.exp;
            if (maxlvexp > 0)
            {
                ItemJson expItemData = GameRepo.ItemFactory.GetItemById(int.Parse(CommonRepo.GetConstant("follower_expitemid")));
                mExpPerItem = expItemData.status1;
                int maxexpitemcount = Mathf.CeilToInt(maxlvexp * 1.0f / expItemData.status1);
                maxexpitemcount = Mathf.Min(itemcount, maxexpitemcount);

                // With no items owned, or no exp left to gain, the spinner is held at 0 and
                // Confirm stays off.
                if (maxexpitemcount == 0)
                {
                    Spinner.Max = 0;
                    Spinner.Min = 0;
                    Confirm.interactable = false;
                }
                else
                {
                    Spinner.Max = maxexpitemcount;
                    Spinner.Min = Spinner.Value = 1;
                    onValueChangeInt(1);
                }
            }
            else
            {
                Spinner.Max = 0;
                Spinner.Min = 0;
                Confirm.interactable = false;
            }
        }
    }

    private void onValueChangeInt(int value)
    {
        Debug.Log("onValueChangeInt " + value);
        // Projects the exp after using the chosen number of items, then looks up the level that
        // exp would reach and shows the progress within it, using the same formula as Init.
        int exp = mCurrentExp + mExpPerItem * value;
        int nextlv = FollowerRepo.GetLevelByExp(exp);
        int nextlvreqexp = FollowerRepo.GetExpByLv(nextlv);

        if (nextlvreqexp <= 0)
        {// Max level
            TargetLv.text = "MAX";
            TargetExp.text = string.Empty;
        }
        else
        {
            int total = nextlvreqexp - FollowerRepo.GetExpByLv(nextlv - 1);
            int current = total - (nextlvreqexp - exp);
            if (current < 0)
            {
                current = 0;
            }

            TargetLv.text = nextlv.ToString();
            TargetExp.text = string.Format("{0}/{1}", current, total);
        }

        Confirm.interactable = value > 0;
    }

    public void OnClicked_Feed()
    {
        GetComponent<UIDialog>().closeButton.onClick.Invoke();
        UIManager.GetWindowGameObject(WindowTypes.Follower).GetComponent<UI_Follower_Detail>().UseExpItem(Spinner.Value);
    }

    public void OnClicked_Cancel()
    {
        GetComponent<UIDialog>().closeButton.onClick.Invoke();
    }
}
