/*
 * Runs a batch of lucky pick uses, with the batch size chosen on a spinner. Each OK sends one
 * request for the item, and the callback applies the rewards, shows them, decrements the remaining
 * count and calls OnClickOK again until the batch ends. _remainingCount and _startTime are set
 * only when a batch starts, and _openedCount grows with each successful open. Both counts are
 * cleared on close. Any bag-full check or failure ends the batch through InitAnimationBlocking,
 * which keeps the window open for two seconds per opened pick, measured from the batch start,
 * before closing.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UIWidgets;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zallevex.Common;
using Zallevex.Repository;
using Zallevex.JsonContractor;

public class UI_UseLuckyPickDialog : BaseWindowBehaviour
{
    #region UI Connections

    public Button okButton;
    public Button closeButton;
    public Spinner useAmtSpinner;
    public Image itemIcon;
    public Text itemName;
    public Text itemUseText;

    #endregion

    /// <summary>
    /// Item chosen in InitUseLuckyPickDialog; its ItemID is sent with every request and deducted
    /// after each success.
    /// </summary>
    private IInventoryItem _itemToUse;

    /// <summary>
    /// _openedCount counts successful opens in the current batch and sets the close delay;
    /// _remainingCount is the number of uses still to send.
    /// </summary>
    private int _openedCount;
    private int _remainingCount;
    private float _startTime;

    /// <summary>
    /// Must run before OK is used, since OnClickOK and its callback read _itemToUse. The spinner
    /// ranges from 1 to the stack size.
    /// </summary>
    public void InitUseLuckyPickDialog(IInventoryItem item)
    {
        _itemToUse = item;
        useAmtSpinner.Min = 1;
        useAmtSpinner.Max = item.StackCount;
        useAmtSpinner.Value = 1;

        itemName.text = item.LocalizedName;
        itemUseText.text = GUILocalizationRepo.GetLocalizedString("item_UseLuckyPickItem");
        itemIcon.sprite = ClientUtils.LoadItemIcon(item.ItemID);

        // Clearing listeners first keeps repeated initialisation from attaching OnClickOK more
        // than once.
        okButton.onClick.RemoveAllListeners();
        okButton.onClick.AddListener(OnClickOK);
    }

    public void OnClickOK()
    {
        PlayerInfo pInfo = GameInfo.gPlayerInfo;

        if (pInfo == null)
        {
            OnClickClose();
            return;
        }

        // These bag checks run before every request in the batch, not only the first, so a bag
        // filled by earlier picks stops the loop.
        if (pInfo.IsHeroBagFull())
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_HeroBagFull"), isPriorityMessage: true);
            InitAnimationBlocking();
            return;
        }
        else if (pInfo.IsHeroEggBagFull())
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_HeroEggBagFull"), isPriorityMessage: true);
            InitAnimationBlocking();
            return;
        }
        else if (pInfo.IsItemBagFull())
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_ItemBagFull"), isPriorityMessage: true);
            InitAnimationBlocking();
            return;
        }

        // A count of zero or less means no batch is in progress, so this call starts one from the
        // spinner value and records its start time; calls made from the callback mid-batch skip
        // this.
        if (_remainingCount <= 0)
        {
            _remainingCount = useAmtSpinner.Value;

            _startTime = Time.time;
        }

        UIManager.StartHourglass(10f, false, null, true);
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("id", _itemToUse.ItemID.ToString());
		// The response is handled in OnClickOKCallback, which may call this method again.
		StartCoroutine(NetworkHandler.SendWebRequest("item/luckypick", data, OnClickOKCallback));
    }

    private void OnClickOKCallback(object res)
    {
        UIManager.StopHourglass();

        var ovalue = (JObject)res;
        var result = ovalue.ToObject<LuckyPickItem>();
        PlayerInfo pInfo = GameInfo.gPlayerInfo;

        // Result 1 is success; every other code shows a message and ends the batch by zeroing
        // _remainingCount.
        if (result.result == 1)
        {
            Dictionary<int, int> rewardItemData = new Dictionary<int, int>();
            List<RewardItem> rewardItems = new List<RewardItem>();

            var items = result.items;
            for (var i = 0; i < items.Count; ++i)
            {
                var item = items[i];

                if (item.hero != null)
                {
                    pInfo.AddHero(item.hero, false, true);
                    AddLuckyPickCount(rewardItemData, item.id, 1);
                }
                else if (item.id <= 100 || item.id >= 1401)
                {
                    pInfo.AddItemCount(item.id, item.amount);
                    AddLuckyPickCount(rewardItemData, item.id, item.amount);
                }
            }

            // Rewards were merged by item id first, so duplicates appear as one row with a summed
            // amount.
            foreach (var rewardItemEntry in rewardItemData)
            {
                RewardItem rewardItem = new RewardItem
                {
                    itemid = rewardItemEntry.Key,
                    amount = rewardItemEntry.Value
                };
                rewardItems.Add(rewardItem);
            }

            if(rewardItems.Count > 0) {
                rewardItems = rewardItems.OrderByDescending(i => i.amount).ToList();
                //Dialog cannot handle more than 8 rows, use a special "+x number of other items" in the 8th row
                if (rewardItems.Count > 8) {
                    int totalCount = rewardItems.Count;
                    rewardItems = rewardItems.Take(7).ToList();
                    RewardItem otherItems = new RewardItem();
                    otherItems.itemid = -100;
                    otherItems.amount = totalCount - 7;
                    rewardItems.Add(otherItems);
                }
                UIManager.OpenDialog(WindowTypes.Dialog_Reward, delegate(GameObject window)
                {
                    // Next is offered only while _remainingCount, read when this delegate runs, is
                    // above one.
                    window.GetComponent<UI_RewardDialog>()
                            .Init(rewardItems, showNextButton: _remainingCount > 1);
                });
            }

            pInfo.DeductLuckyPick(_itemToUse.ItemID);

            var uiItems = UIManager.GetWindowGameObject(WindowTypes.Items).GetComponent<UI_Items_Toggle>();
            uiItems.uiItems.RefreshItems();
            uiItems.uiLuckyPick.RefreshItems();

            _openedCount++;
            _remainingCount--;
            // The spinner now shows the uses still left in the batch.
            useAmtSpinner.Value = _remainingCount;
        }
        else if (result.result == 2)   //full items
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_ItemBagFull"), isPriorityMessage: true);
            _remainingCount = 0;
        }
        else if (result.result == 3)   //full heroes
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_HeroBagFull"), isPriorityMessage: true);
            _remainingCount = 0;
        }
        else if (result.result == 4)   //full egg bag
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_HeroEggBagFull"), isPriorityMessage: true);
            _remainingCount = 0;
        }
        else
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("item_UseLuckyPickItemFailed"), isPriorityMessage: true);
            _remainingCount = 0;
        }

        // Continuing calls OnClickOK directly, so each pick waits for the previous response before
        // the next request.
        if (_remainingCount <= 0)
        {
            InitAnimationBlocking();
        }
        else
        {
            OnClickOK();
        }
    }

    /// <summary>
    /// Resetting both counters makes the next OK start a fresh batch.
    /// </summary>
    public void OnClickClose()
    {
        ResetCounts();
        this.gameObject.GetComponent<UIWindow>().ClickClose();
    }

    int GetLuckyPickIndex()
    {
        return _itemToUse.ItemID - 10001;
    }

    /// <summary>
    /// Adds amount to the running total for itemid, creating the entry the first time the id is
    /// seen.
    /// </summary>
    void AddLuckyPickCount(Dictionary<int, int> data, int itemid, int amount)
    {
        if(data.ContainsKey(itemid)) {
            data[itemid]+=amount;
            return;
        }

        data.Add(itemid, amount);
    }

    /// <summary>
    /// Keeps the window open until two seconds per opened pick have passed since the batch began.
    /// Example: three opens and 4.5 seconds elapsed leave 1.5 seconds of hourglass, after which
    /// OnClickClose runs; with nothing opened it closes at once.
    /// </summary>
    void InitAnimationBlocking()
    {
        float totalDelay = _openedCount * 2f;
        float currentTime = Time.time;
        float delta = currentTime - _startTime;
        float remainingDelay = totalDelay - delta;

        if (remainingDelay <= 0)
        {
            OnClickClose();
        }
        else
        {
            UIManager.StartHourglass(remainingDelay, false, OnClickClose, false);
        }
    }

    void ResetCounts()
    {
        _openedCount = 0;
        _remainingCount = 0;
    }
}
