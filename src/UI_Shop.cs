/*
 * Runs the shop window. On enable it builds item rows from the cached GameInfo.gShopItemList, or
 * asks mall/open for the list when nothing is cached, and sorts the goods by type into three
 * content panels. The right tab loads the honor shop from store/gethonor. It builds those rows,
 * shows the refresh price and starts a coroutine that makes the next refresh free after a delay.
 * Every request goes through SendWebRequest. Balances returned by coin fetches and honor refreshes
 * are written to GameInfo.gPlayerInfo and then shown in this window and in the profile and stop
 * windows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Obsanex.JsonContracts;
using Newtonsoft.Json.Linq;
using Zallevex.JsonContractor;
using Zallevex.Repository;

public class UI_Shop : BaseWindowBehaviour
{
	[SerializeField] private Text                   Token;
	[SerializeField] private Text					Daimond;
    [SerializeField] private Text                   HonorPoint;
	[SerializeField] private Transform              ContentType1;
	[SerializeField] private Transform              ContentType2;
	[SerializeField] private Transform              ContentType3;
	[SerializeField] private GameObject             ItemData;
	[SerializeField] private GameObject             TopupRewardDialog;
	[SerializeField] private GameObject             Button_Sorting;

    [SerializeField] private Transform HonorShopItemList;
    [SerializeField] private GameObject HonorShopItemData;
    [SerializeField] private Text RefreshCost;
    [SerializeField] private Transform Button_Refresh;
    [SerializeField] private Toggle DefaultTab;

    [SerializeField] private Image RefreshCostIcon;
    [SerializeField] private Sprite CoinSprite;
    [SerializeField] private Sprite DiamondSprite;
    [SerializeField] private Sprite HonorSprite;

    private ShopItemList                        m_ItemList;
    /// <summary>
    /// Rows made from ItemData for all three panels, kept so OnEnable and OnDisable can destroy
    /// them. Honor rows are not kept here; InitHonorShopItems clears them from HonorShopItemList's
    /// children instead.
    /// </summary>
    private List<GameObject>                    m_ItemDataList;
    /// <summary>
    /// Maps product id to the type 2 goods and is rebuilt by InitContentType3.
    /// PurchasedDiamondmEvent looks up m_PendingMyCardID in it.
    /// </summary>
    private Dictionary<string, ShopItemInfo>    m_ItemInfoByProductId;
    /// <summary>
    /// Product id stored by SetPendingMyCardId and read later by PurchasedDiamondmEvent for MyCard
    /// and MadGame.
    /// </summary>
    private string                              m_PendingMyCardID = string.Empty;
    /// <summary>
    /// Store data from the last honor-shop open. InitHonorShopItems reads the refresh timer from
    /// this field, not from its argument.
    /// </summary>
    private HonorShopStoreData                  m_HonorShopData;
    /// <summary>
    /// Refresh price shown on the honor tab. The large start value stays until store data with a
    /// refresh entry arrives. A value of 0 means the next refresh is free and skips every balance
    /// check.
    /// </summary>
    private int                                 m_HonorShop_refresh_cost = 99999999;
    /// <summary>
    /// Currency of the refresh price as a HonorShopItemCostId value. The start value -1 matches no
    /// case, so pressing refresh does nothing until store data sets it.
    /// </summary>
    private int                                 m_CoinId = -1;

    /// <summary>
    /// True while the honor tab is on. Both toggle handlers check it, so a repeated event neither
    /// resends the request nor stops the timer again.
    /// </summary>
    private bool SwitchRightOn;
    /// <summary>
    /// The running RefreshHonorShop instance, kept so it can be stopped before a restart, on
    /// switching to the left tab and on disable.
    /// </summary>
    private IEnumerator coroutine;
    /// <summary>
    /// Seconds until the free refresh. It is -1 when the server sends no update time.
    /// </summary>
    private float m_refreshTimer = 0;

    /// <summary>
    /// Uses the world-boss endpoint while CatchCore reports a boss fight, else the normal one. The
    /// coroutine runs on this component, so deactivating the window stops a pending request.
    /// </summary>
    private void SendWebRequest(string router, NetworkHandler.NetworkRequestDelegate callback)
    {
        if (CatchCore.instance != null && CatchCore.instance.fightboss)
        {
            StartCoroutine(NetworkHandler.SendWorldBossWebRequest(router, callback));
        }
        else
        {
            StartCoroutine(NetworkHandler.SendWebRequest(router, callback));
        }
    }

    private void OnEnable()
    {
        // Rows from the previous opening are destroyed first, because the panels are rebuilt on
        // every enable.
        if (m_ItemDataList != null)
		{
			foreach(var data in m_ItemDataList)
			{
				if( data != null)
					Destroy(data);
			}
		}

        // The sorting button is hidden during a boss fight and shown otherwise.
        if (CatchCore.instance != null && CatchCore.instance.fightboss)
        {
            Button_Sorting.SetActive(false);
        }
        else
        {
            Button_Sorting.SetActive(true);
        }


		m_ItemList                  = GameInfo.gShopItemList;
		m_ItemDataList              = new List<GameObject>();
		// With nothing cached, the panels are filled later by OnGetItemsCB and the hourglass stays
		// up until then.
		if(m_ItemList == null)
		{
			UIManager.StartHourglass(10.0f);
			SendWebRequest("mall/open", OnGetItemsCB );
			
		}
		else
		{
			UpdateToken();
			InitContentType1();
			InitContentType2();
			InitContentType3();
		}

        // Resets to the left tab. Invoking the default toggle's event runs its listeners as if the
        // toggle were switched on, without changing its isOn state.
        SwitchRightOn = false;
        DefaultTab.onValueChanged.Invoke(true);
	}

    //honor Shop open
    private void OnHonorMallOpen(object response)
    {
        UIManager.StopHourglass();
        JObject jobject = response as JObject;
        Debug.Log(jobject.ToString());

        var obj = jobject.ToObject<HonorShopStoreDataResult>();
        if (obj.result == 1)
        {
            // The store is saved before InitHonorShopItems because that method reads updatetime
            // from m_HonorShopData. Any running timer is stopped so that only one RefreshHonorShop
            // runs.
            m_HonorShopData = obj.store;
            InitHonorShopItems(obj.store);
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
                Debug.Log("Stop Coroutine.. ");
            }
            coroutine = RefreshHonorShop();
            StartCoroutine(coroutine);
            Debug.Log("Start Coroutine .. . ");
        }
        else
        {
            // On failure the tab flag stays true, so toggling right again sends no new request
            // until the left toggle resets it.
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_GetDataFail"));
        }
    }

	/// <summary>
	/// 取道具列表回來之後填入資料
	/// </summary>
	/// <param name="res">Res.</param>
	private void OnGetItemsCB(object res)
	{
		UIManager.StopHourglass();

		var jobject                 = (JObject)res;
        UpdateToken();
        // Only a list with result 1 is cached globally, so after a failed reply the next opening
        // asks the server again.
        m_ItemList                  = jobject.ToObject<ShopItemList>();

		// When the result is not 1, no rows are built and no message is shown.
		if(m_ItemList.result == 1)
		{
			GameInfo.gShopItemList  = m_ItemList; //self save from local
			InitContentType1();
			InitContentType2();
			InitContentType3();
		}
	}

	/// <summary>
	/// Public so other windows can refresh these three balance labels. It does nothing while no
	/// player info is loaded.
	/// </summary>
	public void UpdateToken()
	{
		if(GameInfo.gPlayerInfo != null)
		{
			Token.text = GameInfo.gPlayerInfo.GetCoin().ToString();
			Daimond.text = GameInfo.gPlayerInfo.GetDiamond().ToString();
            HonorPoint.text = GameInfo.gPlayerInfo.GetHonor().ToString();
		}
	}

	/// <summary>
	/// 初始化道具列表類型1 (道具)
	/// </summary>
	private void InitContentType1()
	{
		if(m_ItemList == null)
			return;

		int count                   = m_ItemList.goods.Count;
		for(int i = 0; i < count; i ++)
		{
			ShopItemInfo info       = m_ItemList.goods[i];
			// Only goods of type 0 go into the first panel.
			if(info.type == 0) //作類別判斷
			{
				GameObject dataGo   = Instantiate<GameObject>(ItemData);
				dataGo.transform.SetParent(ContentType1, false);
				// i is the item's index in the whole goods list, not its position within this
				// panel. The list's limittime is passed to every row.
				dataGo.GetComponent<UI_ShopItemData>().InitItemData(i, info, m_ItemList.limittime);
				m_ItemDataList.Add(dataGo);
			}
		}
	}

	/// <summary>
	/// 初始化道具列表類型2 (增量)
	/// </summary>
	private void InitContentType2()
	{
		if(m_ItemList == null)
			return;
		
		int count                   = m_ItemList.goods.Count;
		for(int i = 0; i < count; i ++)
		{
			ShopItemInfo info       = m_ItemList.goods[i];
			// Only goods of type 1 go into the second panel.
			if(info.type == 1)
			{
				GameObject dataGo   = Instantiate<GameObject>(ItemData);
				dataGo.transform.SetParent(ContentType2, false);
				dataGo.GetComponent<UI_ShopItemData>().InitItemData(i, info, m_ItemList.limittime);
				m_ItemDataList.Add(dataGo);
			}
		}
	}

	/// <summary>
	/// 初始化道具列表類型3 (現金)
	/// </summary>
	private void InitContentType3()
	{
		if(m_ItemList == null)
			return;
		
		int count                   = m_ItemList.goods.Count;

		// Rebuilt on every call so it holds only the current list's type 2 goods. A repeated
		// productid among them makes Add throw.
		m_ItemInfoByProductId       = new Dictionary<string, ShopItemInfo>();
		
		for(int i = 0; i < count; i ++)
		{
			ShopItemInfo info       = m_ItemList.goods[i];
			if(info.type == 2)
			{
				m_ItemInfoByProductId.Add(info.productid, info);
				GameObject dataGo   = Instantiate<GameObject>(ItemData);
				dataGo.transform.SetParent(ContentType3, false);
				dataGo.GetComponent<UI_ShopItemData>().InitItemData(i, info, m_ItemList.limittime);
				m_ItemDataList.Add(dataGo);
			}
		}
	}

	private void OnDisable()
	{
        // Closes any open system message, destroys the rows and stops the honor timer so nothing
        // outlives the hidden window.
        UIManager.CloseDialog(WindowTypes.Dialog_SystemMessage);

		foreach(var data in m_ItemDataList)
		{
			if( data != null)
				Destroy(data);
		}

        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            Debug.Log("Stop Coroutine.. ");
        }
    }

	/// <summary>
	/// 取礦
	/// </summary>
    public void RefreshCoin()
    {
        // The request runs on Coroutiner.Instance instead of this component, so deactivating the
        // shop does not cancel it.
        UIManager.StartHourglass(10.0f);
        if (CatchCore.instance != null && CatchCore.instance.fightboss)
        {
			Coroutiner.Instance.StartCoroutine( NetworkHandler.SendWorldBossWebRequest("mall/getcoin", OnGetCointCB ) );
        }
        else
        {
			Coroutiner.Instance.StartCoroutine( NetworkHandler.SendWebRequest("mall/getcoin", OnGetCointCB ) );
        }
    }

	private void OnGetCointCB(object res)
    {
		UIManager.StopHourglass();
		
		var jobject                 = (JObject)res;


        GetCoinResult data = jobject.ToObject<GetCoinResult>();
        // On result 1 the server's coin and diamond values are cast to int and stored, along with
        // the payment total. Any other result is ignored apart from closing the hourglass.
        if (data.result == 1)
        {
			PlayerInfo info         = GameInfo.gPlayerInfo;
			info.SetCoin((int)data.coin);
            info.SetDiamond((int)data.diamond);

            info.SetPaymentTotal(data.paymenttotal);
             
            UpdateToken();

            UIManager.GetWindowGameObject(WindowTypes.Profile).GetComponent<UI_Profile>().UpdateToken();
            UIManager.GetWindowGameObject(WindowTypes.HeroStop).GetComponent<UI_Stop>().UpdateToken(true);
		}
    }

    /// <summary>
    /// AppsFlyer & Facebook SDK Purchased Diamond Event
    /// </summary>
	public void PurchasedDiamondmEvent(string id = "", decimal amount = 0)
	{
		// Reports a purchase to Facebook, and to AppsFlyer for MyCard and MadGame. Those two
		// platforms take the product from m_PendingMyCardID and ignore the arguments. Other
		// platforms use id and amount.
		var platformType = GameInfo.GameVersion.GetClientPlatform();

        if(platformType == ClientPlatform.MyCard ||
            platformType == ClientPlatform.MadGame )
        {
            // If the pending id is not a known type 2 product, nothing is logged at all. This also
            // happens when the product list has not been built.
            if (m_ItemInfoByProductId == null || !m_ItemInfoByProductId.ContainsKey(m_PendingMyCardID))
                return;
        }
		
		bool isMyCardOrMadGame = (platformType == ClientPlatform.MyCard || platformType == ClientPlatform.MadGame);

		var parameters = new Dictionary<string, object>();
		parameters.Add("ProductID", isMyCardOrMadGame ? m_ItemInfoByProductId[m_PendingMyCardID].productid: id);
		parameters.Add("Platform", platformType.ToString());
		Debug.LogFormat("id = {0}, amount = {1}", parameters["ProductID"], isMyCardOrMadGame ? m_ItemInfoByProductId[m_PendingMyCardID].coin : (float)amount);
		// For MyCard and MadGame the revenue is the item's coin field, otherwise amount converted
		// to float. The currency sent is always TWD.
		Facebook.Unity.FB.LogPurchase(isMyCardOrMadGame ? m_ItemInfoByProductId[m_PendingMyCardID].coin : (float)amount, "TWD", parameters);

		if(isMyCardOrMadGame)
		{
			Dictionary<string, string> parameters2 = new Dictionary<string, string>();
			parameters2.Add("af_content_id", m_ItemInfoByProductId[m_PendingMyCardID].productid);
			parameters2.Add("af_currency", "TWD");
			parameters2.Add("af_revenue", m_ItemInfoByProductId[m_PendingMyCardID].coin.ToString());
			AppsFlyer.trackRichEvent("af_purchase", parameters2);
		}
	}

    /// <summary>
    /// AppsFlyer & Facebook SDK Purchased Item Event
    /// </summary>
    public void PurchasedItemEvent(string id, float amount)
    {
        var platformType = GameInfo.GameVersion.GetClientPlatform();

        var parameters = new Dictionary<string, object>();
        parameters.Add("ItemID", id);
        parameters.Add("Platform", platformType.ToString());
        // The spent amount is sent as the event value, with the item id and platform as
        // parameters.
        Facebook.Unity.FB.LogAppEvent("fb_mobile_spent_credits", amount, parameters);
    }

    /// <summary>
    /// MyCard Payment NO Callback
    /// </summary>
    public void SetPendingMyCardId(string productid)
    {
        m_PendingMyCardID = productid;
    }

	public void OnClicked_OpenTopUpReward()
	{
		TopupRewardDialog.SetActive(true);
	}

    public void OnToggleSwitchLeft()
    {
        // Leaving the honor tab stops the free-refresh timer but keeps the loaded store data.
        if (SwitchRightOn)
        {
            SwitchRightOn = false;
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
                Debug.Log("Stop Coroutine.. ");
            }
            Debug.Log("SwitchRight is " + SwitchRightOn.ToString());
        }
    }

    public void OnToggleSwitchRight()
    {
        if (!SwitchRightOn)
        {
            // Setting the flag before the request arrives means a second right toggle while
            // waiting sends nothing.
            SwitchRightOn = true;
            
            UIManager.StartHourglass(10.0f);
            SendWebRequest("store/gethonor", OnHonorMallOpen);
            Debug.Log("SwitchRight is " + SwitchRightOn.ToString());
        }
    }

    /// <summary>
    /// Waits m_refreshTimer seconds, then sets the price to 0 and the label to the free text. For
    /// example, a timer of 3600 makes the next refresh free after an hour. With a timer of 0 or -1
    /// the coroutine ends at once and changes nothing.
    /// </summary>
    private IEnumerator RefreshHonorShop()
    {
        if (m_refreshTimer > 0)
        {
            yield return new WaitForSeconds(m_refreshTimer);
            Debug.Log("doing auto refresh for free. once every day ");
            m_HonorShop_refresh_cost = 0;
            RefreshCost.text = GUILocalizationRepo.GetLocalizedString("free");
        }
    }

    public void InitHonorShopItems(HonorShopStoreData storeData)
    {
        // Children are taken from the last index down. With three children it destroys indexes 2,
        // 1 and 0.
        if (HonorShopItemList != null && HonorShopItemList.childCount > 0)
        {
            for (int i = HonorShopItemList.childCount; i > 0; --i)
            {
                Destroy(HonorShopItemList.GetChild(i - 1).gameObject);
            }
        }

        for (int i = 0; i < storeData.goods.Count; ++i)
        {
            var honorItemData = storeData.goods[i];
            GameObject dataGo = Instantiate<GameObject>(HonorShopItemData);
            dataGo.transform.SetParent(HonorShopItemList, false);
            // Each honor row gets its index in storeData.goods.
            dataGo.GetComponent<UI_HonorShopItemData>().Init(i, honorItemData);

        }

        // With no refresh entry the refresh button is hidden, and the price and currency keep
        // their previous values.
        if (storeData.refresh != null)
        {
            m_HonorShop_refresh_cost = storeData.refresh.coin;

            m_CoinId = storeData.refresh.coinid;

            // An unknown currency id leaves the previous icon sprite in place.
            switch (m_CoinId)
            {
                case (int)HonorShopItemCostId.Coin: RefreshCostIcon.sprite = CoinSprite; break;
                case (int)HonorShopItemCostId.Diamond: RefreshCostIcon.sprite = DiamondSprite; break;
                case (int)HonorShopItemCostId.Honor: RefreshCostIcon.sprite = HonorSprite; break;
            }

            RefreshCost.text = m_HonorShop_refresh_cost.ToString();
            Button_Refresh.gameObject.SetActive(true);
        }
        else
        {
            Button_Refresh.gameObject.SetActive(false);
        }

        // updatetime is a millisecond count in a string. For example, "7200000" gives 7200.0
        // seconds and logs 2 hours 0 mins. A non-numeric string makes int.Parse throw.
        if (m_HonorShopData.updatetime != null)
        {
            m_refreshTimer = int.Parse(m_HonorShopData.updatetime) / 1000.0f;
            int time = (int)m_refreshTimer;
            Debug.Log(string.Format("Number to time to refresh: {0} hours {1} mins", (time / 3600), (time % 3600 / 60) ));
        }
        else
        {
            m_refreshTimer = -1;
        }

    }

    public void OnHonorShopRefreshButton()
    {
        // A free refresh goes straight to the request, with no balance check or dialog.
        if(m_HonorShop_refresh_cost == 0)
        {
            OnConfirmRefresh();
            return;
        }

        switch(m_CoinId)
        {
            case (int)HonorShopItemCostId.Coin:

                // GetMoney is the total checked first, and GetCoin decides which dialog to show.
                // With coin 50, money 120 and price 100, the check passes and the double-currency
                // text is shown.
                if (GameInfo.gPlayerInfo.GetMoney() < m_HonorShop_refresh_cost)
                {
                    UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_CoinNotEnough"));
                }
                else
                {
                    string content = string.Empty;
                    if (m_HonorShop_refresh_cost > GameInfo.gPlayerInfo.GetCoin())
                    {
                        content = GUILocalizationRepo.GetLocalizedString("shop_DoubleCurrencyConfirmation");
                    }
                    else
                    {
                        content = GUILocalizationRepo.GetLocalizedString("shop_BindCoinConfirmation");
                    }
                    UIManager.OpenYesNoDialog(content, OnConfirmRefresh);
                }
                break;
            case (int)HonorShopItemCostId.Diamond:

                if (GameInfo.gPlayerInfo.GetDiamond() < m_HonorShop_refresh_cost)
                {
                    UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_DiamondNotEnough"));
                }
                else
                {
                    string content = GUILocalizationRepo.GetLocalizedString("shop_Confirmation");
                    UIManager.OpenYesNoDialog(content, OnConfirmRefresh);
                }

                break;

            case (int)HonorShopItemCostId.Honor:

                if (GameInfo.gPlayerInfo.GetHonor() < m_HonorShop_refresh_cost)
                {
                    UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_HonorNotEnough"));
                }
                else
                {
                    string content = GUILocalizationRepo.GetLocalizedString("shop_Confirmation");
                    UIManager.OpenYesNoDialog(content, OnConfirmRefresh);
                }

                break;

            // Any other currency id does nothing.
            default:
                break;
        }

    }

    private void OnConfirmRefresh()
    {
        UIManager.StartHourglass(10.0f);
        SendWebRequest("store/refreshhonor", OnRefreshHonorShopResult);
    }

    private void OnRefreshHonorShopResult(object response)
    {
        UIManager.StopHourglass();
        JObject jobject = response as JObject;
        Debug.Log(jobject.ToString());

        var obj = jobject.ToObject<RefreshHonorShopResult>();
        // On failure only the hourglass closes, and the store stays as it was.
        if (obj.result == 1)
        {
            this.InitHonorShopItems(obj.store);
            PlayerInfo playerInfo = GameInfo.gPlayerInfo;
            // Diamond is always overwritten from the reply. For honor or coin, cost.amount is
            // written as the player's new balance of that currency.
            playerInfo.SetDiamond(obj.diamond);
            if (obj.cost.id == (int)HonorShopItemCostId.Honor)
            {
                playerInfo.SetHonor(obj.cost.amount);
            }
            else if (obj.cost.id == (int)HonorShopItemCostId.Coin)
            {
                playerInfo.SetCoin(obj.cost.amount);
            }
            UpdateToken();
            UIManager.GetWindowGameObject(WindowTypes.Profile).GetComponent<UI_Profile>().UpdateToken();
            UIManager.GetWindowGameObject(WindowTypes.HeroStop).GetComponent<UI_Stop>().UpdateToken(true);
        }
    }
}
