/*
 * Drives the trading window for one gym. Setup requests the gym's trade list, fills listContent
 * from the reply, shows the player's own listed hero from GameInfo.gTradingHeroInfo, and ties the
 * coin label to diamond changes. Listing a hero runs from OnUploadPress through the
 * UI_TradingDetail picker to OnConfirmUpload, which moves the hero from the player's list into
 * gTradingHeroInfo. Taking it back runs a coroutine that hops to the hero's gym, requests the
 * return, and hops back. Both paths end in Refresh, which destroys the own-hero row and repeats
 * Setup with the stored values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Newtonsoft.Json.Linq;
using Zallevex.Repository;
using Zallevex.JsonContractor;
using Zallevex.Common;

public class UI_Trading : BaseWindowBehaviour
{
    [SerializeField]
    [Header("Top")]
    private Text coinTxt;

    [SerializeField]
    [Header("Tradings")]
    private UI_TradeListContent listContent;

    [Header("My trade")]
    [SerializeField]
    private Transform myTradeDataParentContent;

    [SerializeField]
    private UI_TradingManageData myTradeDataPrefab;

    [SerializeField]
    private Button addHeroBtn;

    [SerializeField]
    private UI_SearchDialog fakeDialogSearch;

    private int gymid;

    private GameObject tradingHeroGameObjectToClear;

    private bool mNearPlayer;

    private bool mCanAddHero;

    /// <summary>
    /// Binds the window to a gym and rebuilds it; Refresh calls it again with the stored gymid and
    /// flags. The list request is asynchronous, so the own-hero row and coin text are set before
    /// the reply reaches OnRetreiveTrading.
    /// </summary>
    public void Setup(int mGymid, bool nearPlayer, bool canAddHero = false)
    {
        listContent.gymId = mGymid;
        listContent.neerPlayer = nearPlayer;

        gymid = mGymid;
        mNearPlayer = nearPlayer;

        UIManager.StartHourglass(10);
        var parameter = new Dictionary<string, string>();
        parameter.Add("id", gymid.ToString());
        StartCoroutine(NetworkHandler.SendGymRequest("gym/ahgetlist", gymid, parameter, OnRetreiveTrading));

        SetupMyTradingHero();
        coinTxt.text = GameInfo.gPlayerInfo.GetDiamond().ToString();
        // Setup runs again on every Refresh, so the handler is removed before it is added;
        // OnCloseWindow removes it when the window closes.
        GameInfo.gPlayerInfo.DiamondChange_RemoveListener(ChangeCoinText);
        GameInfo.gPlayerInfo.DiamondChange_AddListener(ChangeCoinText);

        mCanAddHero = canAddHero;
        if (mCanAddHero)
        {
            addHeroBtn.gameObject.SetActive(true);

            // The tutorial shows only on the first Setup that allows adding; marking step 11 done
            // keeps it from showing again.
            if (!TutorialController.IsStepDone(11))
            {
                TutorialController.ShowTutorial(13);
                TutorialController.SetStepDone(11);
                TutorialController.IsStepUpdated = true;
            }
        }
        else
        {
            addHeroBtn.gameObject.SetActive(false);
        }
    }

    private void ChangeCoinText(int coin)
    {
        coinTxt.text = coin.ToString();
    }


    /// <summary>
    /// Reads GameInfo.gTradingHeroInfo, which OnConfirmUpload and OnRetrieveHeroBackCallback also
    /// change. While a hero is listed it builds one row, whose button leads to the retrieve
    /// confirmation, and disables addHeroBtn, so this window lets only one hero be listed at a
    /// time.
    /// </summary>
    private void SetupMyTradingHero()
    {
        if(GameInfo.gTradingHeroInfo.isTradingHero())
        {
            UI_TradingManageData tradingHeroData = GameObject.Instantiate<UI_TradingManageData>(myTradeDataPrefab);
            tradingHeroData.transform.SetParent(myTradeDataParentContent.transform);
            // Reset after SetParent so the row shows at scale one inside its parent.
            tradingHeroData.transform.localScale = Vector3.one;
            tradingHeroData.Setup(GameInfo.gTradingHeroInfo.hero,
                                    GameInfo.gTradingHeroInfo.isPw(),
                                    GameInfo.gTradingHeroInfo.diamond,
                                    OnRetrieveHeroBackConfirmYesNo);
            // Kept so that Cleanup and OnRetrieveHeroBackCallback can destroy this row before
            // another one is built.
            tradingHeroGameObjectToClear = tradingHeroData.gameObject;

            addHeroBtn.interactable = false;
        }
        else
        {
            addHeroBtn.interactable = true;
        }
    }

    private void OnRetrieveHeroBackConfirmYesNo()
    {
        // Confirm YesNo dialog
        UIManager.OpenYesNoDialog(GUILocalizationRepo.GetLocalizedString("trading_RetrieveHeroBackConfirm"),
            () =>
            {
                OnRetrieveHeroBack();
            },
            null);
    }

    /// <summary>
    /// Handles the gym/ahgetlist reply sent from Setup: a result of 1 fills the list, and any other
    /// value shows a request-failed message.
    /// </summary>
    private void OnRetreiveTrading(object res)
    {
        if (res != null)
        {
            JObject json = (JObject)res;
            TradingInfo info = json.ToObject<TradingInfo>();
            if (info.result == 1)
            {
                PopulateList(info.list);
            }
            else
            {
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_RequestFail"),true);
            }
            UIManager.StopHourglass();
        }
        else
        {
            Debug.LogWarning("res is null OnRetreiveTrading");
        }
    }

    private void PopulateList(List<AuctionHero> list)
    {
        listContent.Init(list);
    }

    /// <summary>
    /// Opens the hero picker only when the window was set up with nearPlayer true. Init runs before
    /// Setup, so the picker's scroll view is ready and its upload callback is stored before heroes
    /// are added. The picker later calls OnConfirmUpload with the entered string, the price and the
    /// hero index.
    /// </summary>
    public void OnUploadPress()
    {
        if (mNearPlayer)
        {
            UIManager.OpenWindow(WindowTypes.TradingDetail, (GameObject uiWindow) =>
               {
                   UI_TradingDetail tradingDetaiWindow = uiWindow.GetComponent<UI_TradingDetail>();
                   tradingDetaiWindow.Init(OnConfirmUpload);

                   tradingDetaiWindow.Setup(GameInfo.gPlayerInfo.SortHeroBy(GameSettings.HeroSortSetting));
               }
            );
        }
        else
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_TooFarAway"),true);
        }
    }

    public override void OnCloseWindow()
    {
        Cleanup();
        GameInfo.gPlayerInfo.DiamondChange_RemoveListener(ChangeCoinText);
    }

    /// <summary>
    /// Destroys only the own-hero row; the trade list itself is rebuilt through listContent.Init.
    /// </summary>
    private void Cleanup()
    {
        if (tradingHeroGameObjectToClear != null)
        {
            Destroy(tradingHeroGameObjectToClear);
        }
    }

    public void Refresh()
    {
        Cleanup();
        Setup(gymid, mNearPlayer, mCanAddHero);
    }

    /// <summary>
    /// Searching fetches the whole gym list again and filters it on the client by each hero's
    /// localized name. string.Contains is case-sensitive, so a search for "ra" matches a name
    /// containing "ra" but not one that has only "RA".
    /// </summary>
    public void OnSearchPress()
    {
        fakeDialogSearch.gameObject.SetActive(true);
        fakeDialogSearch.Setup((searchStr) =>
        {
            UIManager.StartHourglass(10);
            var parameter = new Dictionary<string, string>();
            parameter.Add("id", gymid.ToString());
            StartCoroutine(NetworkHandler.SendGymRequest("gym/ahgetlist", gymid, parameter, (res) =>
            {
                JObject json = (JObject)res;
                TradingInfo info = json.ToObject<TradingInfo>();
                if (info.result == 1)
                {
                    // The own-hero row is destroyed here and rebuilt by SetupMyTradingHero below,
                    // because the filtered list replaces the one shown.
                    this.Cleanup();
                    var list = info.list;
                    list = list.FindAll(x => HeroRepo.GetHeroById(x.id).localizedname.Contains(searchStr));

                    if (list != null)
                        PopulateList(list);

                    SetupMyTradingHero();
                }
                else
                {
                    UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_RequestFail"),true);
                }
                fakeDialogSearch.gameObject.SetActive(false);
                UIManager.StopHourglass();
            }));
        });
    }


    /// <summary>
    /// Sends the upload to gym/ahuphero. hidx is the index into the player's hero list, and hid and
    /// hts are read from the hero at that same index.
    /// </summary>
    private void OnConfirmUpload(String password, int diamond,int heroindex)
    {
        UIManager.StartHourglass(10);
        var parameter = new Dictionary<string, string>();
        parameter.Add("id", gymid.ToString());
        parameter.Add("hidx", heroindex.ToString());
        parameter.Add("diamond", diamond.ToString());

        parameter.Add("pw", password);
        parameter.Add("hid", GameInfo.gPlayerInfo.GetHeroByIndex(heroindex).id.ToString());
        parameter.Add("hts", GameInfo.gPlayerInfo.GetHeroByIndex(heroindex).ts.ToString());

        StartCoroutine(NetworkHandler.SendGymRequest("gym/ahuphero", gymid, parameter, (res) =>
        {
            JObject json = (JObject)res;
            UploadHeroInfo info = json.ToObject<UploadHeroInfo>();
            if (info.result == 1)
            {
                // On success the hero is stored in GameInfo.gTradingHeroInfo before RemoveHero
                // runs, since after removal the same index would point at another hero or past the
                // end. Diamonds and invokecount come from the reply. Refresh then rebuilds the
                // window, so the new row appears and adding is disabled.
                var playerInfo = GameInfo.gPlayerInfo;
                UIManager.OpenOkDialog(GUILocalizationRepo.GetLocalizedString("Trading_YesDialog_24Hr"));
                GameInfo.gTradingHeroInfo.AddTradingHero(playerInfo.GetHeroByIndex(heroindex), diamond, password, gymid);
                playerInfo.SetDiamond(info.diamond);
                playerInfo.RemoveHero(heroindex);
                playerInfo.invokecount = info.invokecount;
                Refresh();
            }
            else if (info.result == 0)
            {
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sysTrading_UploadHeroError"),true);
            }
            else if (info.result == 2)
            {
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sysTrading_UploadHeroDiamondFail"),true);
            }
            else if (info.result == 3)
            {
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sysTrading_UploadHeroInvalidHero"), true);
            }
            else if (info.result == 4)
            {
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sysTrading_UploadHeroMarketFull"), true);
            }
            else if (info.result == 5)
            {
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sysTrading_UploadHeroisUp"), true);
            }
            else if (info.result == 6)
            {
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sysTrading_UploadHero24HR"), true);
            }
            else if (info.result == 7)
            {
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sysTrading_UploadHeroDeath"), true);
            }
            else if (info.result == 8)
            {
                GameInfo.Logout();
            }
            UIManager.StopHourglass();
        }));
    }

    public void OnRetrieveHeroBack()
    {
        StartCoroutine(_OnRetrieveHeroBack());
    }

    /// <summary>
    /// Retrieving runs in the gym where the hero was listed, which may not be the gym this window
    /// shows. The coroutine leaves the current gym, logs into the hero's gym, fetches its list,
    /// asks for the hero back, then leaves again and logs back into the original gym. Each step
    /// yields on the one before, so the requests run strictly in order, and each step starts its
    /// own hourglass.
    /// </summary>
    IEnumerator _OnRetrieveHeroBack()
    {
        //save current gym's info
        int oldGymID = gymid;

        // The gym stored by AddTradingHero when the hero was listed.
        int heroGymID = GameInfo.gTradingHeroInfo.gymid;

        //leave gym 
        UIManager.StartHourglass(10, true);
        yield return StartCoroutine(NetworkHandler.SendWebRequest("gym/leave-gym", GameInfo.OnGymLogoutCB));

        //go back to hero's gym to perform retrieve
        var parameter = new Dictionary<string, string>();
        parameter.Add("id", heroGymID.ToString());
        UIManager.StartHourglass(10, true);
        yield return StartCoroutine(NetworkHandler.SendGymLoginRequest("gym/interactive-gym", heroGymID, parameter, (useless) =>
        {
            return;
        }));

        UIManager.StartHourglass(10, true);
        yield return StartCoroutine(NetworkHandler.SendGymRequest("gym/login", heroGymID));

        UIManager.StartHourglass(10, true);
        yield return StartCoroutine(NetworkHandler.SendGymRequest("gym/ahgetlist", heroGymID, parameter));


        UIManager.StartHourglass(10, true);
        // The player's state is updated here while still in the hero's gym. The result isn't
        // checked before the trip back, so the return to the old gym happens whatever the reply
        // was.
        yield return StartCoroutine(NetworkHandler.SendGymRequest("gym/ahbackhero", heroGymID, parameter, (res) => OnRetrieveHeroBackCallback(res)));

        // logging back to the gym you are at.
        UIManager.StartHourglass(10, true);
        yield return StartCoroutine(NetworkHandler.SendWebRequest("gym/leave-gym", GameInfo.OnGymLogoutCB));

        UIManager.StartHourglass(10, true);
        // The same dictionary is reused, so id is switched back to the original gym before logging
        // in again.
        parameter["id"] = oldGymID.ToString();
        yield return StartCoroutine(NetworkHandler.SendGymLoginRequest("gym/interactive-gym", oldGymID, parameter, (useless) =>
        {
            return;
        }));

        UIManager.StartHourglass(10, true);
        yield return StartCoroutine(NetworkHandler.SendGymRequest("gym/login", oldGymID));

        UIManager.StopHourglass();
        // Refresh uses gymid, which this coroutine never changes, so the window shows the gym it
        // showed before.
        Refresh();
    }

    /// <summary>
    /// On success it gives the diamonds and the listed hero back to the player, clears the listing,
    /// and rebuilds the own-hero area. With no listing left, SetupMyTradingHero turns addHeroBtn
    /// back on.
    /// </summary>
    private void OnRetrieveHeroBackCallback(object res)
    {
        JObject json = (JObject)res;
        TradingRetrieveHeroInfo info = json.ToObject<TradingRetrieveHeroInfo>();
        if (info.result == 1)
        {
            var playerInfo = GameInfo.gPlayerInfo;
            playerInfo.SetDiamond(info.diamond);
            playerInfo.AddHero(GameInfo.gTradingHeroInfo.hero);
            playerInfo.invokecount = info.invokecount;
            GameInfo.gTradingHeroInfo.RemoveTradingHero();
            Destroy(tradingHeroGameObjectToClear);
            SetupMyTradingHero();
        }
        else
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_RequestFail"),true);
        }
    }

    public void OnHelpButtonPress()
    {
        TutorialController.ShowTips("exchange");
    }
}
