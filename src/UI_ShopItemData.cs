using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Obsanex.JsonContracts;
using Zallevex.JsonContractor;
using Zallevex.Repository;

/// <summary>
/// One mall goods row; tapping it opens UI_ShopDetail, whose confirm calls OnPurchase, or for a
/// diamond pack buys it in the store. The regular-shop counterpart of UI_HonorShopItemData.
/// </summary>
public class UI_ShopItemData : MonoBehaviour
{
    [SerializeField] private Image Icon;
    [SerializeField] private Text Name;
    [SerializeField] private Text Price;
    [SerializeField] private Image CostIcon;
    [SerializeField] private Text LimitTime;
    [SerializeField] private Sprite CoinSprite;
    [SerializeField] private Sprite DiamondSprite;

    private int m_Index;
    private ShopItemInfo m_ItemInfo;

    /// <summary>
    /// limitTime is when the goods list expires; the time left is shown while it is ahead.
    /// </summary>
    public void InitItemData(int index, ShopItemInfo info, long limitTime)
    {
        m_Index = index;
        m_ItemInfo = info;

        ItemJson json = GameRepo.ItemFactory.GetItemById(info.itemid);
        var icon = string.IsNullOrEmpty(info.icon) ? ClientUtils.LoadShopItemIcon(info.itemid, info.amount) : ClientUtils.LoadItemIcon(info.itemid, info.icon);
        Icon.sprite = icon;
        if (json != null)
            Name.text = string.Format("{0} x {1}", json.localizedname, info.amount);
        Price.text = info.coin.ToString();
        CostIcon.sprite = (ShopItemCoinId)info.coinid == ShopItemCoinId.Diamond ? DiamondSprite : CoinSprite;

        long timeLeft = ClientUtils.GetTimeLeft(limitTime);
        LimitTime.text = timeLeft > 0 ? GUILocalizationRepo.GetLocalizedTimeString(timeLeft / 1000) : string.Empty;
    }

    public void OnPurchaseItem()
    {
        // A diamond pack is paid in the store (SIS), whose billing server credits the diamonds.
        if (m_ItemInfo.type == 2)
        {
            SIS.IAPManager.GetInstance().PurchaseProduct(m_ItemInfo.productid, OnStorePurchase);
            return;
        }
        UIManager.OpenDialog(WindowTypes.Dialog_ShopDetail, (GameObject window) =>
        {
            window.GetComponent<UI_ShopDetail>().InitShopDetail(m_Index, m_ItemInfo, this);
        });
    }

    /// <summary>
    /// A paid pack is reported to the trackers and the diamonds are read back from the server.
    /// </summary>
    private void OnStorePurchase(bool paid)
    {
        if (!paid)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_PurchaseFailed"));
            return;
        }
        UI_Shop shop = UIManager.GetWindowGameObject(WindowTypes.Shop).GetComponent<UI_Shop>();
        shop.PurchasedDiamondmEvent(m_ItemInfo.productid, m_ItemInfo.coin);
        shop.RefreshCoin();
    }

    public void OnPurchase(string index, string itemId, string amount)
    {
        if (GameInfo.gPlayerInfo.IsItemBagFull())
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_ItemBagFull"));
            return;
        }

        // Stopped in OnPurchaseCB on success and failure.
        UIManager.StartHourglass(10.0f);
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("index", index);
        param.Add("id", itemId);
        param.Add("amount", amount);
        StartCoroutine(NetworkHandler.SendWebRequest("mall/buy", param, OnPurchaseCB));
    }

    /// <summary>
    /// The reply holds the item's new total, how many were added, and the coin and diamond totals
    /// after paying.
    /// </summary>
    private void OnPurchaseCB(object res)
    {
        UIManager.StopHourglass();

        PurchaseItemResult result = ((JObject)res).ToObject<PurchaseItemResult>();
        if (result.result != 1)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_PurchaseFailed"));
            return;
        }

        PlayerInfo info = GameInfo.gPlayerInfo;
        info.UpdateItemCount(result.item.id, result.item.amount);
        info.SetCoin(result.coin);
        info.SetDiamond(result.diamond);

        List<RewardItem> rewarditem = new List<RewardItem>();
        rewarditem.Add(new RewardItem(result.item.id, result.addamount));
        UIManager.OpenDialog(WindowTypes.Dialog_Reward, (GameObject window) =>
        {
            window.GetComponent<UI_RewardDialog>().Init(rewarditem);
        });

        if (CatchCore.instance != null)
        {
            CatchCore.instance.BuyItem(result.item.id, info.GetItemCount(result.item.id));
        }

        UI_Shop shop = UIManager.GetWindowGameObject(WindowTypes.Shop).GetComponent<UI_Shop>();
        if ((ShopItemCoinId)m_ItemInfo.coinid == ShopItemCoinId.Diamond)
        {
            shop.PurchasedItemEvent(m_ItemInfo.itemid.ToString(), m_ItemInfo.coin);
        }
        shop.UpdateToken();
        UIManager.GetWindowGameObject(WindowTypes.Profile).GetComponent<UI_Profile>().UpdateToken();
        UIManager.GetWindowGameObject(WindowTypes.HeroStop).GetComponent<UI_Stop>().UpdateToken(true);
    }
}
