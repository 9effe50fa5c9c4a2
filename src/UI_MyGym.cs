/*
 * Runs the player's gym window. On show it clears old rows, fetches gym reward data and starts a
 * 30-second refresh loop; on close it stops that loop. Fetched data feeds two lists. Under
 * LeftContent go rows for gyms that hold the player's heroes, with an optional trading-hero row
 * first; under RightContent go rows for registered gyms. Delete, retrieve and collect actions send
 * web or chained gym requests through coroutines, then update the shared player info and rebuild
 * the affected list from local state. The hourglass is restarted before most requests.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zallevex.JsonContractor;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.Repository;

public class UI_MyGym : BaseWindowBehaviour {

    /// <summary>
    /// First child index used for generated rows in both lists; rows are inserted from this index
    /// upward.
    /// </summary>
    private const int StartingSiblingIndex = 1;

    [SerializeField]
    private Text Coin;

    [SerializeField]
    private GameObject LeftData;

    [SerializeField]
    private Transform LeftContent;

    [SerializeField]
    private GameObject RightData;

    [SerializeField]
    private Transform RightContent;

    [SerializeField]
    private GameObject CollectButton;

    [SerializeField]
    private Text CollectTimeText;

    [SerializeField]
    private GameObject FakeDialog_TaiwanMap;

    [Header("Trading")]
    [SerializeField]
    private UI_TradingManageData tradingPrefab;

    /// <summary>
    /// The trading-hero row, present only while the player has a trading hero. It is destroyed on
    /// retrieval or in Clear.
    /// </summary>
    private GameObject tradingGameObject;

    /// <summary>
    /// Latest response from gym/openreward, null until the first response arrives. The left list,
    /// the collect button and the reward request all read it.
    /// </summary>
    private MyGymInfo mMyGymInfo;

    /// <summary>
    /// Holds rows created by InitLeftData. Clear and RefreshHeroList destroy them.
    /// </summary>
    private List<GameObject> mLeftDataList = new List<GameObject>();

    private List<GameObject> mRightDataList = new List<GameObject>();

    /// <summary>
    /// Time left before rewards can be collected. UpdateCollectTimeText recomputes it, and its
    /// ticks are passed to each left row.
    /// </summary>
    private TimeSpan remainingCollectTime;

	private Zallevex.Common.GameTimer refreshIntervalTimer;

    [SerializeField]
    private Text TotalFavGymText;    

    [ContextMenu("Test")]
    void OnEnable()
    {
        // Resets the countdown text, subscribes to coin changes and shows the current coin count.
        // OnDisable removes the same listener.
        CollectTimeText.text = GUILocalizationRepo.GetLocalizedTimeString(0);
		GameInfo.gPlayerInfo.CoinChange_AddListener(UpdateCoin);
		UpdateCoin(GameInfo.gPlayerInfo.GetCoin());

        ShowMyGymTutorial();
    }

	void UpdateCoin(int coin)
	{
		Coin.text = coin.ToString();
	}


	void StartIntervalTimer()
	{
		// Stopping any pending timer first keeps at most one refresh timer alive.
		if (refreshIntervalTimer != null)
		{
			GameInfo.gCombat.mTimers.StopTimer(refreshIntervalTimer);
			refreshIntervalTimer = null;
		}

		// Fires after 30000 ms, which is 30 seconds. Unless the player is in a gym server, the
		// callback rebuilds both lists; it then re-arms itself, so the loop runs until
		// OnCloseWindow stops it.
		refreshIntervalTimer = GameInfo.gCombat.mTimers.SetTimer(30000,
			(arg) => {
				if (!GameInfo.gIsInGymServer)
				{
					Clear();
					GetData();
				}
				StartIntervalTimer();
			}, null);
	}

    void GetData()
    {
        if (!GameInfo.gIsInGymServer)
        {
            UIManager.StartHourglass(10.0f);

            // With a trading hero, InitTrading builds the trading row first and then starts the
            // same data fetch, so that row takes its index before the gym rows are inserted.
            if (GameInfo.gTradingHeroInfo.isTradingHero())
            {
                GameInfo.gLocalPlayer.ForceStartTradingUpdate(InitTrading);
            }
            else
            {
                StartCoroutine(RetriveData());
            }
        }
    }

    void InitTrading()
    {
        tradingGameObject = Instantiate(tradingPrefab.gameObject);
        ClientUtils.SetLayerRecursively(tradingGameObject.gameObject, LeftContent.gameObject.layer);
        tradingGameObject.transform.SetParent(LeftContent, false);
        // Takes index 1. InitLeftData starts one index later when a trading hero exists, which
        // keeps this row above the gym rows.
        tradingGameObject.transform.SetSiblingIndex(StartingSiblingIndex);
        tradingGameObject.GetComponent<UI_TradingManageData>().Setup(
            GameInfo.gTradingHeroInfo.hero,
            GameInfo.gTradingHeroInfo.isPw(),
            GameInfo.gTradingHeroInfo.diamond,
            OnRetrieveHeroBack
        );

        StartCoroutine(RetriveData());
    }

    void OnRetrieveHeroBack()
    {
        UIManager.OpenYesNoDialog(GUILocalizationRepo.GetLocalizedString("trading_RetrieveHeroBackConfirm"), () => {
            StartCoroutine(_OnRetrieveHeroBack());
        });
    }

    IEnumerator _OnRetrieveHeroBack()
    {
        // The requests run in order, each waiting for the one before: enter the hero's gym, log
        // in, fetch the listing, take the hero back, then leave. The hourglass is restarted before
        // each step and stopped at the end.
        int heroGymID = GameInfo.gTradingHeroInfo.gymid;
        Dictionary<string, string> parameter = new Dictionary<string, string>();
        parameter.Add("id", heroGymID.ToString());

        UIManager.StartHourglass(10.0f, true);
        yield return StartCoroutine(NetworkHandler.SendGymLoginRequest("gym/interactive-gym", heroGymID, parameter, _ => {}));
        UIManager.StartHourglass(10.0f, true);
        yield return StartCoroutine(NetworkHandler.SendGymRequest("gym/login", heroGymID));
        UIManager.StartHourglass(10.0f, true);
        yield return StartCoroutine(NetworkHandler.SendGymRequest("gym/ahgetlist", heroGymID, parameter));
        UIManager.StartHourglass(10.0f, true);
        yield return StartCoroutine(NetworkHandler.SendGymRequest("gym/ahbackhero", heroGymID, parameter, OnRetrieveHeroBackCallback));
        UIManager.StartHourglass(10.0f, true);
        yield return StartCoroutine(NetworkHandler.SendWebRequest("gym/leave-gym", GameInfo.OnGymLogoutCB));
        UIManager.StopHourglass();
    }

    void OnRetrieveHeroBackCallback(object res)
    {
        // On result 1, the player's diamonds and invokecount are overwritten from the response,
        // the trading hero goes back into the hero list, the trading state is cleared and its row
        // destroyed. Any other result only shows a failure message.
        var result = ((JObject)res).ToObject<TradingRetrieveHeroInfo>();
        if (result.result == 1)
        {
            var playerInfo = GameInfo.gPlayerInfo;
            playerInfo.SetDiamond(result.diamond);
            playerInfo.AddHero(GameInfo.gTradingHeroInfo.hero);
            playerInfo.invokecount = result.invokecount;
            GameInfo.gTradingHeroInfo.RemoveTradingHero();
            Destroy(tradingGameObject);
        }
        else
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_RequestFail"), true);
        }
    }

    void ShowMyGymTutorial()
    {
        // Shows the tutorial once. Marking the step done means later enables skip it.
        if (!TutorialController.IsStepDone(8))
        {
			TutorialController.ShowTutorial(11);
            TutorialController.SetStepDone(8);
            TutorialController.SetStep(GameInfo.gPlayerInfo.step);
        }
    }

    IEnumerator RetriveData()
    {
        if (!GameInfo.gIsInGymServer)
        {
            // Does nothing inside a gym server. Otherwise OnGetGymRewardCB handles the response.
            yield return StartCoroutine(NetworkHandler.SendWebRequest("gym/openreward", OnGetGymRewardCB));
        }
    }

    public void OnGetGymRewardCB(object res)
    {
        mMyGymInfo = ((JObject)res).ToObject<MyGymInfo>();
        // The countdown and collect button update even when the result is not 1, but the lists are
        // rebuilt only on success. The hourglass from GetData stops in both cases.
        UpdateCollectTimeText();

        if (mMyGymInfo.result == 1)
        {
            RefreshHeroList();
            RefreshGymList();
        }
        UIManager.StopHourglass();
    }

    void UpdateCollectTimeText()
    {
        // Milliseconds left until the player's gym reward time. For example, 90000 ms shows a
        // 90-second countdown and keeps the button disabled.
        remainingCollectTime = TimeSpan.FromMilliseconds(ClientUtils.GetTimeLeft(GameInfo.gPlayerInfo.gymreward));
        if (remainingCollectTime.Ticks > 0)
        {
            CollectTimeText.gameObject.SetActive(true);
            CollectTimeText.text = GUILocalizationRepo.GetLocalizedTimeString((long)remainingCollectTime.TotalSeconds);
        }
        else
        {
            CollectTimeText.gameObject.SetActive(false);
        }
        // Collect is enabled only when at least one gym is listed and the countdown has run out.
        CollectButton.GetComponent<Button>().interactable = (mMyGymInfo.gyminfo.Count > 0) && !(remainingCollectTime.Ticks > 0);
    }

    public void InitLeftData()
    {
        int siblingIndex = StartingSiblingIndex;

        // Skips the index held by the trading row.
        if (GameInfo.gTradingHeroInfo.isTradingHero())
        {
            ++siblingIndex;
        }
            
        var herolist = GameInfo.gPlayerInfo.heros;
        // The remaining collect ticks go to every row, so each row's unregister button stays
        // disabled while the countdown runs.
        var tick = remainingCollectTime.Ticks;
        // Gyms are visited from highest locallevel down. Each gets the player's heroes whose
        // gym_real matches its id, highest CP first, and a gym with no such hero gets no row.
        foreach (GymRewardInfo rewardinfo in mMyGymInfo.gyminfo.OrderByDescending(x => x.locallevel).ToList())
        {
            List<HeroStats> heros = herolist.Where(h => h.gym_real == rewardinfo.id).OrderByDescending(x => x.cp).ToList();
            if (heros.Count > 0)
            {
                GameObject gameobj = Instantiate(LeftData);
                ClientUtils.SetLayerRecursively(gameobj, LeftContent.gameObject.layer);
                gameobj.transform.SetParent(LeftContent, false);
                gameobj.transform.SetSiblingIndex(siblingIndex);
                // Copies the id so each row's delete callback targets its own gym.
                int gymid = rewardinfo.id;
                gameobj.GetComponent<UI_LeftData>().InitData(rewardinfo, tick, heros, () => OnDeleteHero(gymid));
                mLeftDataList.Add(gameobj);
                siblingIndex++;
            }
        }
    }

    void OnDeleteHero(int gymid)
    {
        UIManager.OpenYesNoDialog(GUILocalizationRepo.GetLocalizedString("mygym_deleteheroconfirmation"), () => { StartCoroutine(OnConfirmDeleteHero(gymid)); }, () => { OnCancelDeleteGym(); });
    }

    /// <summary>
    /// Enters the gym, logs in and asks it to remove the hero; OnDeleteHeroCB handles the result. A
    /// leave request follows only if the client still counts as in a gym server afterwards.
    /// </summary>
    IEnumerator OnConfirmDeleteHero(int gymid)
    {
        UIManager.StartHourglass(10.0f);
        Dictionary<string, string> parameter = new Dictionary<string, string>();
        parameter.Add("id", gymid.ToString());
        yield return StartCoroutine(NetworkHandler.SendGymLoginRequest("gym/interactive-gym", gymid, parameter, _ => {}));
        UIManager.StartHourglass(10.0f);
        yield return StartCoroutine(NetworkHandler.SendGymRequest("gym/login", gymid));
        UIManager.StartHourglass(10.0f);
        yield return StartCoroutine(NetworkHandler.SendGymRequest("gym/remove-hero", gymid, parameter, OnDeleteHeroCB));

        if (GameInfo.gIsInGymServer)
        {
            UIManager.StartHourglass(10.0f, true);
            yield return StartCoroutine(NetworkHandler.SendWebRequest("gym/leave-gym", GameInfo.OnGymLogoutCB));
            UIManager.StopHourglass();
        }
    }

    void OnCancelDeleteHero()
    {

    }

    void OnDeleteHeroCB(object res)
    {
        DeleteHeroInfo deleteheroinfo = ((JObject)res).ToObject<DeleteHeroInfo>();
        string message = string.Empty;

        if (deleteheroinfo.result == 1)
        {
            message = GUILocalizationRepo.GetLocalizedSysMsgByName("sys_UnregistHeroSuccess");

            // Every hero assigned to the removed gym has its gym cleared, and the gym is dropped
            // from mMyGymInfo. The left list and the collect button are then rebuilt from that
            // local state without a new fetch.
            List<HeroStats> heros = GameInfo.gPlayerInfo.heros.Where(hero => hero.gym_real == deleteheroinfo.gymid).ToList();

            for (int i = 0; i < heros.Count; ++i)
            {
                heros[i].ClearGym();
            }
            mMyGymInfo.gyminfo.RemoveAll(g => g.id == deleteheroinfo.gymid);
            RefreshHeroList();
            UpdateCollectTimeText();
        }
        else
        {
            message = GUILocalizationRepo.GetLocalizedSysMsgByName("sys_UnregistHeroFailed");
        }
        UIManager.ShowSystemMessage(message, true);
    }

    void RefreshHeroList()
    {
        // The null check also skips rows Unity has already destroyed, since destroyed objects
        // compare equal to null.
        foreach (GameObject gameobj in mLeftDataList)
        {
			if (gameobj != null)
		    {
				Destroy(gameobj);
			}
        }
        InitLeftData();
    }

    void InitRightData()
    {
        // Starts a new list. Rows from earlier calls are destroyed by RefreshGymList or Clear
        // before this runs.
        mRightDataList = new List<GameObject>();
        int siblingIndex = StartingSiblingIndex;

        List<FavGymInfo> gyms = GameInfo.gPlayerInfo.registedgymids;

        foreach (FavGymInfo gym in gyms)
        {            
            GameObject gameobj = Instantiate(RightData);                        
            ClientUtils.SetLayerRecursively(gameobj, RightContent.gameObject.layer);
            gameobj.transform.SetParent(RightContent, false);
            gameobj.transform.SetSiblingIndex(siblingIndex);
            int gymid = gym.id;
            gameobj.GetComponent<UI_RightData>().InitData(gym.id, gym.name, () => OnDeleteGym(gymid));
            siblingIndex++;
            mRightDataList.Add(gameobj);
        }
        // Shows the registered count against a fixed 3, for example 2/3.
        TotalFavGymText.text = GameInfo.gPlayerInfo.RegisterGymCount.ToString() + "/3";
    }

    void OnDeleteGym(int gymid)
    {
        UIManager.OpenYesNoDialog(GUILocalizationRepo.GetLocalizedString("mygym_deletegymconfirmation"), () => {OnConfirmDeleteGym(gymid);}, () => {OnCancelDeleteGym();});
    }

    void OnConfirmDeleteGym(int gymid)
    {
        Dictionary<string, string> parameter = new Dictionary<string, string>();
        parameter.Add("id", gymid.ToString());
        // OnDeleteGymCB handles the result.
        StartCoroutine(NetworkHandler.SendWebRequest("gym/unregist", parameter, OnDeleteGymCB));
    }

    void OnCancelDeleteGym()
    {

    }

    void RefreshGymList()
    {
        foreach (GameObject gameobj in mRightDataList)
        {
			if (gameobj != null)
			{
				Destroy(gameobj);
			}
		}
        InitRightData();
    }

    void OnDeleteGymCB(object res)
    {
        var deletegyminfo = ((JObject)res).ToObject<DeleteGymInfo>();
        string message = string.Empty;
        if (deletegyminfo.result == 1)
        {
            message = GUILocalizationRepo.GetLocalizedSysMsgByName("sys_UnregistGymSuccess");
            // Looks up the local entry by the id the server sends back, removes it from the player
            // info, then rebuilds the right list.
            FavGymInfo gym = GameInfo.gPlayerInfo.registedgymids.FirstOrDefault(g => g.id == deletegyminfo.id);
            GameInfo.gPlayerInfo.UnregisterGym(gym);
            RefreshGymList();
        }
        else
        {
            message = GUILocalizationRepo.GetLocalizedSysMsgByName("sys_UnregistGymFailed");
        }
        UIManager.ShowSystemMessage(message, true);
    }

    #region public call
    public void OnCollectRewardButton()
    {
        UIManager.StartHourglass(10.0f);
        List<int> ranks = new List<int>();
        // Sends the rank of every listed gym as a JSON array; ranks 3 and 5 become [3,5].
        foreach (GymRewardInfo info in mMyGymInfo.gyminfo)
        {
            ranks.Add(info.rank);
        }
        Dictionary<string, string> parameter = new Dictionary<string, string>();
        parameter.Add("ranks", JsonConvert.SerializeObject(ranks.ToArray()));
        StartCoroutine(NetworkHandler.SendWebRequest("gym/getreward", parameter, OnCollectRewardCB));
    }

    void OnCollectRewardCB(object res)
    {
        MyGymGetRewardInfo getreward_rsp = ((JObject)res).ToObject<MyGymGetRewardInfo>();
        // Success here is result 2. A reward entry carrying a hero is added as a hero, and any
        // other entry as an item count. The new timestamp restarts the countdown, and the button
        // is disabled.
        if (getreward_rsp.result == 2)
        {
            foreach (ItemInfo item in getreward_rsp.reward)
            {
                HeroStats hero = item.hero;
                if (hero == null)
                {
                    GameInfo.gPlayerInfo.AddItemCount(item.id, item.amount);
                }
                else
                {
                    GameInfo.gPlayerInfo.AddHero(hero, false, true);
                }
            }
            ClientUtils.ShowReward(getreward_rsp.reward);
            GameInfo.gPlayerInfo.UpdateGymReward(getreward_rsp.timestamp);
            UpdateCollectTimeText();
            CollectButton.GetComponent<Button>().interactable = false;
        }
        else
        {
            string message = GUILocalizationRepo.GetLocalizedSysMsgByName("sys_MyGymGetRewardFailed");
            UIManager.ShowSystemMessage(message, true);
        }
        UIManager.StopHourglass();
    }

    #endregion

    void OnDisable()
    {
		// Removes the coin listener added in OnEnable if player info still exists, then destroys
		// the generated rows and closes any open system message.
		if (GameInfo.gPlayerInfo != null)
		{
			GameInfo.gPlayerInfo.CoinChange_RemoveListener(UpdateCoin);
		}
		Clear();

		UIManager.CloseDialog(WindowTypes.Dialog_SystemMessage);
	}

	/// <summary>
	/// Destroys every generated row and the trading row but leaves the refresh timer running.
	/// </summary>
	void Clear()
	{
        foreach (GameObject gameobj in mLeftDataList)
        {
			if (gameobj != null)
			{
				Destroy(gameobj);
			}
		}

        foreach (GameObject gameobj in mRightDataList)
        {
			if (gameobj != null)
			{
				Destroy(gameobj);
			}
		}

        if (tradingGameObject != null)
        {
            Destroy(tradingGameObject);
        }
	}

    public void OnTokenButton()
    {
        UIManager.OpenWindow(WindowTypes.Shop);
    }

    public void OnOpenTradeList()
    {
        // Players below level 5 get a message instead of the trade map: level 4 is refused and
        // level 5 opens it.
        if (GameInfo.gPlayerInfo.level < 5)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_PlayerLevelNotUseRegionalExchange"), true);
            return;
        }
        FakeDialog_TaiwanMap.SetActive(true);
    }

	public override void OnCloseWindow()
	{
		// Stops the refresh loop; without this the timer would keep firing and rebuilding the
		// lists after close.
		if (refreshIntervalTimer != null)
		{
			GameInfo.gCombat.mTimers.StopTimer(refreshIntervalTimer);
			refreshIntervalTimer = null;
		}
	}

	public override void OnWindowShow()
	{
		// Clears rows from any earlier showing before fetching, then starts the refresh loop.
		Clear();
		GetData();
		StartIntervalTimer();
	}

}
