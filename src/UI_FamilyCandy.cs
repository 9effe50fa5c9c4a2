/*
 * Runs the family candy trading window. When opened, it fetches the trade list from the guild
 * server and builds one row for the player's own request and one row for each other member's
 * request. It then re-fetches that list on a repeating timer until the window closes. Each server
 * action (collecting received candy, sending a candy to a member, posting a new request) runs as a
 * coroutine inside the hourglass, and the collect and send paths then refresh the list and restart
 * the timer. The request dialog fills a toggle group with candy icons, and the selected icon's
 * candy id becomes the request.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Zallevex.Repository;
using Zallevex.Common;
using Zallevex.Common.Entities;
using Zallevex.Repository;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using Zallevex.JsonContractor;

[RequireComponent(typeof(UIDialog))]
public class UI_FamilyCandy : BaseWindowBehaviour {

	/// <summary>
	/// Rows for other members' requests. ClearAll destroys them and empties this list before every
	/// rebuild, so repeated refreshes do not stack duplicate rows.
	/// </summary>
	List<GameObject> list_entry = new List<GameObject>();
	/// <summary>
	/// Icons in the request dialog, one per unlocked hero. ClearCandyBag destroys them and empties
	/// this list.
	/// </summary>
	List<GameObject> CandyBagGameObjects = new List<GameObject>();
    [SerializeField]
    Transform contentParent;
    /// <summary>
    /// The single own-trade row. Null means SetupTradeList must instantiate it again.
    /// </summary>
    GameObject myEntry;
    [SerializeField]
    UI_FamilyCandyData_Self UI_FamilyTradingEntryPrefab_My;
    [SerializeField]
    UI_FamilyCandyData_Other UI_FamilyTradingEntryPrefab_Other;

    [Header("FakeDialog")]
    [SerializeField]
    GameObject FakeDialog_CandyBag;
    [SerializeField]
    Transform CandyBag_contentParent;
    [SerializeField]
    UI_GameIcon_FamilyCandy CandyBag_GameIcon_FamilyCandy;
    [SerializeField]
    ToggleGroup toggleGrp;
    /// <summary>
    /// Hmm, not us OKbtn, but we use it for request btn
    /// </summary>
    [SerializeField]
    Button requestBtn;
    [SerializeField]
    Button closeBtn;

    /// <summary>
    /// Latest own-trade record from the server, reset to null on close. The cooldown message uses
    /// its ts, and falls back to the player info value when this is null.
    /// </summary>
    Family_Candy selfData;
    /// <summary>
    /// Handle of the pending refresh timer, kept so it can be stopped before re-arming and when the
    /// window closes.
    /// </summary>
    GameTimer refreshIntervalTimer;

    public override void OnOpenWindow () {

        StartCoroutine(RefreshTradeList());

        StartIntervalTimer();

        ShowCandyTutorial();
    }

    IEnumerator RefreshTradeList()
    {
        UIManager.StartHourglass();

        // ClearAll runs inside the callback, so the old rows stay on screen until a response
        // arrives.
        yield return StartCoroutine(NetworkHandler.SendGuildWebRequest("guild/gettranslist",
            (result) => 
            {
                ClearAll();
                
                SetupTradeList(result);
            }));
        UIManager.StopHourglass();
    }

    private void ShowCandyTutorial()
    {
        // The tutorial is shown only once, because the step is marked done right after it is
        // shown.
        if (!TutorialController.IsStepDone(TutorialSteps.StepID.Guild_Candy_Toggle))
        {
            TutorialController.ShowTutorial(TutorialID.TUT_CANDYMAKER);
            TutorialController.SetStepDone(TutorialSteps.StepID.Guild_Candy_Toggle);
            TutorialController.IsStepUpdated = true;
        }
    }

    void OnClickRetrieve()
    {
        StartCoroutine(RetrieveTrading());
    }

    IEnumerator RetrieveTrading()
    {
        UIManager.StartHourglass();

        yield return StartCoroutine(NetworkHandler.SendGuildWebRequest("guild/getcandy",
            (res) =>
            {
                var ret = ((JObject)res).ToObject<Family_RetrieveCandy>();

                System.Collections.Generic.List<ItemInfo> list = new List<ItemInfo>()
                {
                    new ItemInfo() { id = ret.candyid, amount = ret.candyamount}
                };

                // Only a result of 1 with a positive amount credits the candy locally and shows
                // the reward popup. Any other response changes nothing here, but the list is still
                // refreshed below.
                if (ret.result == 1 && ret.candyamount > 0)
                {
                    GameInfo.gPlayerInfo.AddCandy(ret.candyid, ret.candyamount);
                    ClientUtils.ShowReward(list);
                    
                }
            }));

        // The refresh shows the emptied own row. Restarting the timer pushes the next automatic
        // refresh back by a full delay.
        yield return StartCoroutine(RefreshTradeList());
        StartIntervalTimer();
        UIManager.StopHourglass();
    }

    void SetupTradeList(object res)
    {
        var _data = ((JObject)res).ToObject<Family_TradeList>();


        // A result of 0 leaves the window empty, because ClearAll has already run in
        // RefreshTradeList's callback.
        if (_data.result != 0)
        {
            selfData = _data.selfdata;

            var myData =  _data.selfdata;

            // if expired and need to change state, trigger retrieve
            if (myData.Expired() && myData.IsTrading())
            {
                // An own trade whose time has run out is collected automatically, and
                // RetrieveTrading refreshes the list again afterwards. StopTrading sets the local
                // copy's uid to -1, so this pass hides the own row, enables the request button and
                // fills the candy bag.
                OnClickRetrieve();

                myData.StopTrading();
            }


            //// show my staus
            if (myEntry == null)
            {
                // Placed as the first sibling so the own row sits above the other members' rows.
                myEntry = Instantiate(UI_FamilyTradingEntryPrefab_My.gameObject);
                myEntry.transform.SetParent(contentParent, false);
                myEntry.transform.SetAsFirstSibling();
            }

            myEntry.GetComponent<UI_FamilyCandyData_Self>().Setup(myData, OnClickRetrieve);

            // if has trade, cannot request
            if (myData.IsTrading())
            {
                // Only one own request may exist at a time, so the button stays disabled while a
                // trade is active.
                requestBtn.interactable = false;
            }
            else
            {
                requestBtn.interactable = true;

                // The candy bag is filled only when a request is possible. ClearAll has already
                // emptied it.
                PopulateCandyBag_ALL();
            }


            // Drops requests whose amount already equals guildcandymax, and requests from uids
            // that the Family window does not list as members. The Family window is looked up for
            // every request, so it must be available.
            var tradeList = _data.requestList.Where(x=> x.candyamount !=GameInfo.gPlayerInfo.guildcandymax).Where(x=> UIManager.GetWindowBehaviour(WindowTypes.Family).GetComponent<UI_Family>().IsMember(x.uid.ToString()));

            foreach (var data in tradeList)
            {
                var entry = Instantiate(UI_FamilyTradingEntryPrefab_Other.gameObject);
                entry.transform.SetParent(contentParent, false);
                entry.transform.SetAsLastSibling();

                // Copied into locals so that each row's lambda sends its own candy id and uid.
                var candyID = data.candyid;
                var uid = data.uid;
                entry.GetComponent<UI_FamilyCandyData_Other>().Setup(data,() => OnClickAgreeSendCandy(candyID, uid));

                list_entry.Add(entry);
            }
        }
    }

    /// <summary>
    /// Asks for confirmation first, showing the candy's name and how many the player holds. Only
    /// Yes starts the transfer; No passes null and does nothing.
    /// </summary>
    void OnClickAgreeSendCandy(int candyID, int tuid)
    {
        var param = new Dictionary<string, string>();
        param.Add("CandyName", GameRepo.ItemFactory.GetItemById(candyID).localizedname);
        param.Add("CandyAmt", GameInfo.gPlayerInfo.GetCandyCount(candyID).ToString());

        UIManager.OpenYesNoDialog(
            GUILocalizationRepo.GetLocalizedString("FamilyCandy_ConfirmSend", param),
            () => StartCoroutine(OnConfirmYesSendCandy(candyID, tuid)),
            null
            );

        // comfirm dig for yes

    }

    IEnumerator OnConfirmYesSendCandy(int candyID, int tuid)
    {
        UIManager.StartHourglass();

        Dictionary<string, string> parameter = new Dictionary<string, string>();
        parameter.Add("tuid", tuid.ToString());
        parameter.Add("cid", candyID.ToString());

        // The server receives the target member as tuid and the candy as cid.
        yield return StartCoroutine(NetworkHandler.SendGuildWebRequest("guild/transcandy", parameter,
               (res) =>
               {
                   OnTransCandy(candyID,res);
               }));

        yield return StartCoroutine(RefreshTradeList());

        StartIntervalTimer();

        UIManager.StopHourglass();
    }

    void OnTransCandy(int candyID, object result)
    {
        var _data = ((JObject)result).ToObject<Family_CandyTransfer>();

        List<ItemInfo> rewardList;
        // Result 1 is success. Codes 2, 3 and 4 each have their own failure message, and any other
        // code gets the generic one.
        switch (_data.result)
        {
            case 1:
                // emit self changed event
                UIManager.GetWindowBehaviour(WindowTypes.Family).GetComponent<UI_Family>().IncreaseMyGuildCandyReward(_data.funds);

                GameInfo.gPlayerInfo.AddHonor(1);
                // A transfer moves exactly one candy, so the local count drops by one without a
                // re-fetch.
                GameInfo.gPlayerInfo.AddCandy(candyID, -1 );

                // The popup lists the returned exp under item id 1 and a single unit under item id
                // 4, alongside the local honor gain of 1.
                rewardList = new List<ItemInfo>()
                {
                    new ItemInfo(){ id = 1, amount = _data.exp},
                    new ItemInfo(){ id = 4, amount = 1},
                };

                ClientUtils.ShowReward(rewardList);

                GameInfo.gPlayerInfo.AddXPGain(_data.exp);

                break;
            case 2:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_FamilyCandy_TransferFail_candyNotEnough"));
                break;
            case 3:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_FamilyCandy_TransferFail_repeat"));
                break;
            case 4:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_FamilyCandy_TransferFail_max"));
                break;

            default:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_FamilyCandy_TransferFail"));
                break;
        }
    }

    public override void OnCloseWindow()
    {
        // Stopping the timer is needed here because its callback re-arms itself; otherwise it
        // would keep refreshing a closed window.
        ClearAll();
        selfData = null;
        if (refreshIntervalTimer != null)
        {
            GameInfo.gCombat.mTimers.StopTimer(refreshIntervalTimer);
            refreshIntervalTimer = null;
        }
    }

    void ClearAll()
    {
        if (list_entry != null)
        {
            foreach (var entry in list_entry)
            {
                Destroy(entry);
            }

            list_entry.Clear();
        }

        if (myEntry !=  null )
        {
            Destroy(myEntry);
            myEntry = null;
        }


        ClearCandyBag();
    }


    #region CandyBag

    /// <summary>
    /// Stopping any existing timer first means repeated calls leave only one pending refresh. The
    /// callback refreshes the list and calls this method again, so refreshes repeat with the 30000
    /// delay until OnCloseWindow stops the timer.
    /// </summary>
    void StartIntervalTimer()
    {
        if (refreshIntervalTimer != null)
        {
            GameInfo.gCombat.mTimers.StopTimer(refreshIntervalTimer);
            refreshIntervalTimer = null;
        }

        refreshIntervalTimer = 
            GameInfo.gCombat.mTimers.SetTimer(30000,
            (arg) =>
            {
                StartCoroutine(RefreshTradeList());
                StartIntervalTimer();
            }, null);

    }
    #endregion

    void ClearCandyBag()
    {
        foreach( var entry in CandyBagGameObjects)
        {
            Destroy(entry);
        }

        CandyBagGameObjects.Clear();
    }

    public void OnOpenFakeDialogCandyBag()
    {
        FakeDialog_CandyBag.gameObject.SetActive(true);
    }

    /// <summary>
    /// Builds one icon per distinct candy id among unlocked heroes. Heroes that share an evolve
    /// item collapse into one icon, which shows the hero that mCandyIdMap maps to that candy.
    /// </summary>
    void PopulateCandyBag()
    {

        // Goal 1: all unlocked ones, without candy
        var all = new List<int>();
        var indexedHeroes = HeroRepo.mHeroDisplayIndex.ToList();
        foreach (var pair in indexedHeroes)
        {
            var gameHeroId = pair.Value;
            // A hero counts as unlocked once its dex entry's caught value is above 0.
            var hasUnlock = GameInfo.gHeroDex.dic_entry[gameHeroId].caught > 0;

            if (!hasUnlock)
                continue;

            var candyid = HeroRepo.mIdMap[gameHeroId].evolveitemid;

            if (all.Contains(candyid))
                continue;
            all.Add(candyid);
        }

        // create toggle accordingly

        foreach( var candy in all)
        {
            var entry = Instantiate(CandyBag_GameIcon_FamilyCandy.gameObject);
            entry.transform.SetParent(CandyBag_contentParent, false);

            entry.GetComponent<UI_GameIcon_FamilyCandy>().Setup(candy,HeroRepo.mCandyIdMap[candy], GameInfo.gPlayerInfo.GetCandyCount(candy), toggleGrp);
            CandyBagGameObjects.Add(entry);
        }
    }

    /// <summary>
    /// Unlike PopulateCandyBag, this adds one icon per unlocked hero with no de-duplication. Two
    /// heroes with the same evolve item therefore give two icons for the same candy id, each
    /// showing its own hero.
    /// </summary>
    void PopulateCandyBag_ALL()
    {
        var indexedHeroes = HeroRepo.mHeroDisplayIndex.ToList();

        foreach (var pair in indexedHeroes)
        {
            var gameHeroId = pair.Value;
            var isUnlocked = GameInfo.gHeroDex.dic_entry[gameHeroId].caught > 0;

            if (!isUnlocked)
                continue;
            
            var entry = Instantiate(CandyBag_GameIcon_FamilyCandy.gameObject);
            entry.transform.SetParent(CandyBag_contentParent, false);

            var candyId = HeroRepo.mIdMap[gameHeroId].evolveitemid;


            entry.GetComponent<UI_GameIcon_FamilyCandy>()
                .Setup(
                    candyId,
                    gameHeroId,
                    GameInfo.gPlayerInfo.GetCandyCount(candyId),
                    toggleGrp);

            CandyBagGameObjects.Add(entry);
        }
    }

    /// <summary>
    /// If no toggle is on, the nothing-selected message is shown. Otherwise the first toggle that
    /// is on supplies the candy id, and only that one request is sent.
    /// </summary>
    public void OnOkPressed()
    {
        if (toggleGrp.AnyTogglesOn())
        {

            foreach (var toggle in toggleGrp.ActiveToggles())
            {
                if (toggle.isOn)
                {
                    // GetComponentInParent also finds the icon component when it sits on the
                    // toggle's own object.
                    StartCoroutine(RequestCandy(toggle.GetComponentInParent<UI_GameIcon_FamilyCandy>().mCandyId));
                    break;
                }
            }
        }
        else
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_FamilyCandy_NthSelected"));
        }
    }

    /// <summary>
    /// Closing goes through the hidden close button's listeners, so the dialog closes however that
    /// button is wired.
    /// </summary>
    public void OnCloseFakeDialogCandyBag()
    {
        // click hidden button

        closeBtn.onClick.Invoke();
    }

    /// <summary>
    /// Sends the candy id as cid and its mapped hero id as mid. The response is handled by
    /// OnRequestCandy.
    /// </summary>
    IEnumerator RequestCandy(int candyID)
    {
        UIManager.StartHourglass();

        Dictionary<string, string> parameter = new Dictionary<string, string>();
        parameter.Add("cid", candyID.ToString());
        parameter.Add("mid", HeroRepo.mCandyIdMap[candyID].ToString());

        yield return StartCoroutine(NetworkHandler.SendGuildWebRequest("guild/addtrans", parameter, OnRequestCandy));

        UIManager.StopHourglass();
    }


    void OnRequestCandy(object result)
    {
        var res = (JObject)result;

        // The result token is cast straight to int, and no other field of the response is read.
        int resultCode = (int)res.SelectToken("result");

        switch (resultCode)
        {
            // On success the dialog closes, and the refresh shows the new own request and disables
            // the request button.
            case 1:
                OnCloseFakeDialogCandyBag();
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_FamilyCandy_RequestSuccess"));
                StartCoroutine(RefreshTradeList());
                StartIntervalTimer();
                break;
            case 2:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_FamilyCandy_RequestFail_TradeExist"));
                break;
            case 3:
                TimeSpan timeLeft;
                if(selfData == null)
                {
                    // GetTimeLeft's value is treated as milliseconds. For example, 90500 gives
                    // TotalSeconds of 90.5, which is truncated to 90 for the localized time text.
                    timeLeft = TimeSpan.FromMilliseconds(ClientUtils.GetTimeLeft(GameInfo.gPlayerInfo.guildcandycd));
                }
                else
                {
                    timeLeft = TimeSpan.FromMilliseconds(ClientUtils.GetTimeLeft(selfData.ts));
                }
                var param = new Dictionary<string, string>();
                param.Add("time",
                    GUILocalizationRepo.GetLocalizedTimeString((long)timeLeft.TotalSeconds));

                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_FamilyCandy_RequestFail_CD", param));
                break;
            default:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_FamilyCandy_RequestFail"));
                break;
        }
    }
}

public class Family_RetrieveCandy
{
    public int result = 0;
    public int candyid = 0;
    public int candyamount = 0;
    public Family_RetrieveCandy() { }
}

public class Family_TradeList
{
    public int result;
    public List<Family_Candy> requestList;
    public Family_Candy selfdata;
    public Family_TradeList() { }
}

/// <summary>
/// One trade request as sent by the server. A uid of -1 marks no active trade, and the trade counts
/// as expired once GetTimeLeft(ts) is 0 or less.
/// </summary>
public class Family_Candy
{
    public int uid;
    public string nickname;
    public int candyid;
    public int candyamount;
    public long ts;


    #region LocalFuncs
    public bool IsTrading()
    {
        return this.uid != -1;
    }

    public bool Expired()
    {
        return ClientUtils.GetTimeLeft(this.ts) <= 0;
    }

    /// <summary>
    /// A trade can be collected as soon as any candy has been received; the retrieve button follows
    /// this value.
    /// </summary>
    public bool CanCollect()
    {
        return this.candyamount > 0;
    }

    public void StopTrading()
    {
        uid = -1;
    }
    #endregion


    public Family_Candy() { }
}

public class Family_CandyTransfer
{
    public int result = 0;
    public int exp = 0;
    public int funds = 0;
    public Family_CandyTransfer() { }
}
