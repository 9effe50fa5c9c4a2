/*
 * Shows one shop or honor-shop item in a detail window. InitShopDetail or InitHonorShopDetail
 * fills it with the item and the row that opened it. Each fills the icon, name, description,
 * price, cost icon and the player's three balances, and sets IsHonorShopItem. That flag tells
 * OnConfirmPurchaseItem which stored item and row to use. OnConfirmPurchaseItem checks the balance
 * for the item's currency, may ask for confirmation, and hands the purchase to the row's
 * OnPurchase.
 */
using UnityEngine;
using UnityEngine.UI;
using Obsanex.JsonContracts;
using Zallevex.JsonContractor;
using Zallevex.Repository;

public class UI_ShopDetail : BaseWindowBehaviour 
{
	[SerializeField] private Text                       Token;
	[SerializeField] private Text					    Diamon;
    [SerializeField] private Text                       HonorPoint;
	[SerializeField] private Image						Icon;
	[SerializeField] private Text						Name;
	[SerializeField] private Text						Description;
	[SerializeField] private Text						Price;
	[SerializeField] private Image						CostIcon;

    /// <summary>
    /// Index given by the caller, passed back as a string to UI_ShopItemData.OnPurchase. The honor
    /// path does not use it.
    /// </summary>
    private int                                         m_Index;
    private ShopItemInfo                                m_ItemInfo;
	private UI_ShopItemData 							m_Parent;

    /// <summary>
    /// Honor-shop counterparts of m_ItemInfo and m_Parent, used only while IsHonorShopItem is true.
    /// Each init leaves the other pair's last values in place.
    /// </summary>
    private HonorShopStoreItem                          m_ItemInfo2;
    private UI_HonorShopItemData 						m_Parent2;
    private bool IsHonorShopItem = false;

	/// <summary>
	/// 初始化：道具、增量
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="iteminfo">Iteminfo.</param>
	/// <param name="parent">Parent.</param>
	public void InitShopDetail(int index, ShopItemInfo iteminfo, UI_ShopItemData parent)
	{
        IsHonorShopItem = false;
		m_Index = index;
		m_ItemInfo = iteminfo;
		m_Parent = parent;

		// The cost icon is loaded from the item's currency id.
		CostIcon.sprite = ClientUtils.LoadItemIcon(iteminfo.coinid);

		//生成外觀
		ItemJson json       = GameRepo.ItemFactory.GetItemById(iteminfo.itemid);
		if(GameInfo.gPlayerInfo != null)
		{
			Diamon.text     = GameInfo.gPlayerInfo.GetDiamond().ToString();
			Token.text      = GameInfo.gPlayerInfo.GetCoin().ToString();
            HonorPoint.text = GameInfo.gPlayerInfo.GetHonor().ToString();
		}

        // A custom icon name is used when present. Otherwise the icon comes from the item id and
        // amount.
        var icon            = string.IsNullOrEmpty(iteminfo.icon)? ClientUtils.LoadShopItemIcon(iteminfo.itemid, iteminfo.amount) : ClientUtils.LoadItemIcon(iteminfo.itemid, iteminfo.icon);
		Icon.sprite         = icon == null ? null : icon;
		// Without item data the name falls back to a fixed placeholder and the description is left
		// empty. The amount is still shown after " x ".
		Name.text           = string.Format("{0} x {1}", json == null ? "道具名稱":json.localizedname, iteminfo.amount);
		Description.text    = json == null ? string.Empty:json.localizeddescription;
		Price.text          = iteminfo.coin.ToString();
	}

    public void InitHonorShopDetail(int index, HonorShopStoreItem iteminfo, UI_HonorShopItemData parent)
    {
        IsHonorShopItem = true;
        m_Index = index;
        m_ItemInfo2 = iteminfo;
        m_Parent2 = parent;

        CostIcon.sprite = ClientUtils.LoadItemIcon(iteminfo.coinid);

        //生成外觀
        ItemJson json = GameRepo.ItemFactory.GetItemById(iteminfo.itemid);
        if (GameInfo.gPlayerInfo != null)
        {
            Diamon.text = GameInfo.gPlayerInfo.GetDiamond().ToString();
            Token.text = GameInfo.gPlayerInfo.GetCoin().ToString();
            HonorPoint.text = GameInfo.gPlayerInfo.GetHonor().ToString();
        }

        // Honor items always take their icon from item id and amount.
        var icon = ClientUtils.LoadShopItemIcon(iteminfo.itemid, iteminfo.amount);
        Icon.sprite = icon == null ? null : icon;
        Name.text = string.Format("{0} x {1}", json == null ? "道具名稱" : json.localizedname, iteminfo.amount);
        Description.text = json == null ? string.Empty : json.localizeddescription;
        Price.text = iteminfo.coin.ToString();
    }

	/// <summary>
	/// 是否確認購買。
	/// </summary>
	public void OnConfirmPurchaseItem()
	{
        // The flag set by the last init decides which item, row and currency enum are used.
        if (!IsHonorShopItem)
        {
            ShopItemCoinId coinID = (ShopItemCoinId)m_ItemInfo.coinid;
            int coinAmount = m_ItemInfo.coin;

            switch (coinID)
            {
                case ShopItemCoinId.Coin:
                    {
                        // GetMoney is the total that must cover the price. GetCoin decides whether
                        // confirmation is needed.
                        if (GameInfo.gPlayerInfo.GetMoney() < coinAmount)
                        {
                            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_CoinNotEnough"));
                        }
                        else
                        {
                            string content = string.Empty;
                            // Example with price 50: coin 30 and money 80 pass the first check,
                            // but 50 > 30, so the dialog opens. With coin 60 the item is bought at
                            // once.
                            if (coinAmount > GameInfo.gPlayerInfo.GetCoin())
                            {
                                content = GUILocalizationRepo.GetLocalizedString("shop_DoubleCurrencyConfirmation");
                                UIManager.OpenYesNoDialog(content, () =>
                                {
                                    m_Parent.OnPurchase(m_Index.ToString(), m_ItemInfo.itemid.ToString(),
                                        m_ItemInfo.amount.ToString());
                                });
                            }
                            else
                            {
                                m_Parent.OnPurchase(m_Index.ToString(), m_ItemInfo.itemid.ToString(),
                                        m_ItemInfo.amount.ToString());
                            }
                        }
                    }
                    break;
                // Diamond purchases ask for no confirmation once the balance covers the price.
                case ShopItemCoinId.Diamond:
                    {
                        if (GameInfo.gPlayerInfo.GetDiamond() < coinAmount)
                        {
                            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_DiamondNotEnough"));
                        }
                        else
                        {
                            m_Parent.OnPurchase(m_Index.ToString(), m_ItemInfo.itemid.ToString(),
                                m_ItemInfo.amount.ToString());
                        }
                    }
                    break;
                // Any other currency id does nothing.
                default:
                    break;
            }
        }
        else
        {
            // The honor path reads the honor item and uses HonorShopItemCostId, which adds an
            // honor case.
            HonorShopItemCostId coinID = (HonorShopItemCostId)m_ItemInfo2.coinid;
            int coinAmount = m_ItemInfo2.coin;

            switch (coinID)
            {
                case HonorShopItemCostId.Coin:
                    {
                        if (GameInfo.gPlayerInfo.GetMoney() < coinAmount)
                        {
                            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_CoinNotEnough"));
                        }
                        else
                        {
                            string content = string.Empty;
                            if (coinAmount > GameInfo.gPlayerInfo.GetCoin())
                            {
                                content = GUILocalizationRepo.GetLocalizedString("shop_DoubleCurrencyConfirmation");
                                // The row's OnPurchase is called directly on yes, with no
                                // arguments.
                                UIManager.OpenYesNoDialog(content, m_Parent2.OnPurchase);
                            }
                            else
                            {
                                m_Parent2.OnPurchase();
                            }
                        }
                    }
                    break;
                case HonorShopItemCostId.Diamond:
                    {
                        if (GameInfo.gPlayerInfo.GetDiamond() < coinAmount)
                        {
                            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_DiamondNotEnough"));
                        }
                        else
                        {
                            m_Parent2.OnPurchase();
                        }
                    }
                    break;
                case HonorShopItemCostId.Honor:
                    {
                        // Honor purchases only check the honor balance and ask for no
                        // confirmation.
                        if (GameInfo.gPlayerInfo.GetHonor() < coinAmount)
                        {
                            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_HonorNotEnough"));
                        }
                        else
                        m_Parent2.OnPurchase();
                    }
                    break;
                default:
                    break;
            }
        }
            
	}
}
