/*
 * Fills one honor shop slot from a store entry and runs the purchase of that slot. Init sets the
 * cost icon, item icon, name and price, and marks the slot sold out when the entry's coin value is
 * negative. A click opens the shop detail dialog, which gets this component along with the slot
 * index and entry. OnPurchase sends the buy request, and OnPurchaseCB writes the server's totals
 * into the player info, refreshes the token displays and the open inventory, and marks this slot
 * sold out when the server reports its index.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.Repository;
using Obsanex.JsonContracts;
using Zallevex.JsonContractor;

public class UI_HonorShopItemData : MonoBehaviour
{
    [SerializeField]
    private Image Icon;

    [SerializeField]
    private Text Name;

    [SerializeField]
    private Text Price;

    [SerializeField]
    private Image CostIcon;

    [SerializeField]
    private Button ItemButton;

    [SerializeField]
    private GameObject Soldout;

    [SerializeField]
    private Sprite CoinSprite;

    [SerializeField]
    private Sprite DiamondSprite;

    [SerializeField]
    private Sprite HonorSprite;

    /// <summary>
    /// Slot position in the shop list; it is sent as "index" in the buy request and compared with
    /// the index the server returns.
    /// </summary>
    private int m_Index;
    private HonorShopStoreItem m_ItemInfo;

    public void Init(int i, HonorShopStoreItem iteminfo)
    {
        m_ItemInfo = iteminfo;
        m_Index = i;
        // There is no default case, so an unknown coinid leaves CostIcon showing whatever sprite
        // it already had.
        switch (iteminfo.coinid)
        {
            case (int)HonorShopItemCostId.Coin:
                CostIcon.sprite = CoinSprite;
                break;
            case (int)HonorShopItemCostId.Diamond:
                CostIcon.sprite = DiamondSprite;
                break;
            case (int)HonorShopItemCostId.Honor:
                CostIcon.sprite = HonorSprite;
                break;
        }
        var item = GameRepo.ItemFactory.GetItemById(iteminfo.itemid);
        var itemIcon = ClientUtils.LoadShopItemIcon(iteminfo.itemid, iteminfo.amount);
        Icon.sprite = itemIcon == null ? null : itemIcon;
        // When the item id is not found, Name keeps its previous text.
        if (item != null)
            Name.text = string.Format("{0} x {1}", item.localizedname, iteminfo.amount);
        // The sign of coin encodes availability: 120 shows "120" and can be bought, while -120
        // shows "120" with the button disabled and the sold-out marker on; 0 counts as available.
        if (iteminfo.coin >= 0)
        {
            Price.text = iteminfo.coin.ToString();
            ItemButton.interactable = true;
            Soldout.SetActive(false);
        }
        else
        {
            Price.text = (-iteminfo.coin).ToString();
            ItemButton.interactable = false;
            Soldout.SetActive(true);
        }
    }

    public void OnPurchaseItem()
    {
        UIManager.OpenDialog(WindowTypes.Dialog_ShopDetail, OnShopDetailOpened);
    }

    private void OnShopDetailOpened(GameObject window)
    {
        // Hands the detail dialog this slot's index, its entry and this component itself.
        window.GetComponent<UI_ShopDetail>().InitHonorShopDetail(m_Index, m_ItemInfo, this);
    }

    public void OnPurchase()
    {
        //Check Bag
        if (m_ItemInfo.itemid != 2102 && GameInfo.gPlayerInfo.IsItemBagFull())
        {
            // Item 2102 skips this bag-full check, so it can still be bought with a full bag.
            UIManager.ShowSystemMessage( GUILocalizationRepo.GetLocalizedSysMsgByName("sys_ItemBagFull"));
            return;
        }

        // Blocks input for up to 10 seconds; OnPurchaseCB stops it first thing whatever the
        // result.
        UIManager.StartHourglass(10.0f);

        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("index", m_Index.ToString());
        param.Add("id", m_ItemInfo.itemid.ToString());
        param.Add("amount", m_ItemInfo.amount.ToString());
        StartCoroutine(NetworkHandler.SendWebRequest("store/buyhonor", param, OnPurchaseCB));
    }

    private void OnPurchaseCB(object res)
    {
        UIManager.StopHourglass();

        JObject json = (JObject)res;
        PurchaseHonorItemResult purchaseResult = json.ToObject<PurchaseHonorItemResult>();
        // Only a result of 1 is treated as success; any other value just shows the failure message
        // and changes nothing.
        if (purchaseResult.result == 1)
        {
            // For items 2101 and 2102 the returned amount replaces heromax or itemmax directly,
            // and no reward dialog is shown.
            if (purchaseResult.item.id >= 2101 && purchaseResult.item.id <= 2102)
            {
                if (purchaseResult.item.id == 2101)
                {
                    GameInfo.gPlayerInfo.heromax = purchaseResult.item.amount;
                }
                else if (purchaseResult.item.id == 2102)
                {
                    GameInfo.gPlayerInfo.itemmax = purchaseResult.item.amount;
                }
            }
            else
            {
                //item delta
                int itemDelta = purchaseResult.item.amount - GameInfo.gPlayerInfo.GetItemCount(purchaseResult.item.id);

                //update item
                GameInfo.gPlayerInfo.UpdateItemCount(purchaseResult.item.id, purchaseResult.item.amount);

                //reward dialog
                List<RewardItem> rewarditem = new List<RewardItem>();
                rewarditem.Add(new RewardItem(purchaseResult.item.id, itemDelta));
                UIManager.OpenDialog(WindowTypes.Dialog_Reward, (GameObject window) =>
                {
                    window.GetComponent<UI_RewardDialog>().Init(rewarditem);
                });

                if (CatchCore.instance != null)
                {
                    // Receives the count after the update, i.e. the new total.
                    CatchCore.instance.BuyItem(purchaseResult.item.id, GameInfo.gPlayerInfo.GetItemCount(purchaseResult.item.id));
                }
            }

            //update diamond
            GameInfo.gPlayerInfo.SetDiamond(purchaseResult.diamond);

            // Update honor
            if (purchaseResult.cost.id == 4)
            {
                GameInfo.gPlayerInfo.SetHonor(purchaseResult.cost.amount);
            }
            else if (purchaseResult.cost.id == 0)
            {
                GameInfo.gPlayerInfo.SetCoin(purchaseResult.cost.amount);
            }

            // Refreshes the currency shown in three other windows so they match the values just
            // set.
            UpdateShopToken();

            // Update inventory last
            UpdateInventory();

            // update honor limit
            if (purchaseResult.index == m_Index)
            {
                ItemButton.interactable = false;
                Soldout.SetActive(true);
            }
        }
        else
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_PurchaseFailed"));
        }
    }

    private void UpdateShopToken()
    {
        // Refreshes the shop, profile and hero stop windows whether or not they are visible.
        UIManager.GetWindowGameObject(WindowTypes.Shop).GetComponent<UI_Shop>().UpdateToken();
        UIManager.GetWindowGameObject(WindowTypes.Profile).GetComponent<UI_Profile>().UpdateToken();
        UIManager.GetWindowGameObject(WindowTypes.HeroStop).GetComponent<UI_Stop>().UpdateToken(true);
    }

    private void UpdateInventory()
    {
        GameObject itemWindow = UIManager.GetWindowGameObject(WindowTypes.Items);
        // The item list is refreshed only while it is active in the hierarchy.
        if (itemWindow.activeInHierarchy)
        {
            itemWindow.GetComponent<UI_Items_Toggle>().Refresh();
        }
    }
}
