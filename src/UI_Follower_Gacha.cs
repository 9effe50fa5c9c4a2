/*
 * Drives the follower gacha panel. Init clears the cost labels, requests the gacha info from the
 * server and loads the cover sprite. A good info reply is stored in mGachaInfo, and RefreshCost
 * turns it into cost and cooldown text. Each draw button checks bag space and money, asks for
 * confirmation unless a free single draw is available, then posts the draw request. Draw replies
 * write the new balances and item counts into the shared player info and open the PetPick window
 * with the results and this same mGachaInfo object.
 */
using Obsanex.JsonContracts;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.JsonContractor;
using Zallevex.Repository;

public class UI_Follower_Gacha : MonoBehaviour
{
    public Image Cover;

    public Text Description;
    public Text CostOneTime;
    public Text CostTenTime;

    /// <summary>
    /// Null until a successful info reply arrives. Both draw handlers return early while it is
    /// null, so clicks made before the reply do nothing.
    /// </summary>
    private FollowerGetGachaInfoResult mGachaInfo;

    public void Init()
    {
        // Reset first so that draw clicks made while the new request is pending are ignored
        // instead of using old costs.
        mGachaInfo = null;
        CostOneTime.text = string.Empty;
        CostTenTime.text = string.Empty;

        // The hourglass started here is stopped at the top of OnGetGachaInfoCB, whatever the
        // result.
        UIManager.StartHourglass();
        StartCoroutine(NetworkHandler.SendWebRequest("follower/getgachainfo", OnGetGachaInfoCB));

        //Load Cover
        string path = "UI_Icons_FollowerBG/follower_PickCover.tif";
        MonoSingleton<AssetLoader>.Instance.LoadAsync<Sprite>(path, (sprite) =>
        {
            Cover.sprite = sprite;
        });
    }

    private void OnGetGachaInfoCB(object res)
    {
        UIManager.StopHourglass();
        // A result of 1 is success. Any other value only shows the fetch-failure message and
        // leaves mGachaInfo null.
        FollowerGetGachaInfoResult jsonResult = ((JObject)res).ToObject<FollowerGetGachaInfoResult>();
        switch (jsonResult.result)
        {
            case 1:
                mGachaInfo = jsonResult;
                RefreshCost();
                break;
            default:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_GetDataFail"));
                break;
        }
    }

    /// <summary>
    /// Expects mGachaInfo to have been set by a successful info reply. A cost above the player's
    /// money is wrapped in red rich-text color tags: a ten-draw cost of 900 with 500 money shows
    /// "&lt;color=red&gt;900&lt;/color&gt;".
    /// </summary>
    public void RefreshCost()
    {
        PlayerInfo pi = GameInfo.gPlayerInfo;

        // A time left of 0 means the free single draw is available, so the single cost shows the
        // localized free text instead of a price.
        long t = ClientUtils.GetTimeLeft(mGachaInfo.freeStamp);
        if (t == 0)
        {
            CostOneTime.text = GUILocalizationRepo.GetLocalizedString("com_Free");
            Description.text = GUILocalizationRepo.GetLocalizedString("followers_LuckyPickText");
        }
        else
        {
            int cost = mGachaInfo.costInfo.onetimes;
            if(cost <= pi.GetMoney())
            {
                CostOneTime.text = cost.ToString();
            }
            else
            {
                CostOneTime.text = string.Format("<color=red>{0}</color>", cost);
            }
            Dictionary<string, string> sf = new Dictionary<string, string>();
            // The remaining time is divided by 1000 before formatting and fills the "cd"
            // placeholder of the cooldown description.
            sf.Add("cd", GUILocalizationRepo.GetLocalizedTimeString(t / 1000));
            Description.text = GUILocalizationRepo.GetLocalizedString("followers_LuckyPickText_CD", sf);
        }

        int cost1 = mGachaInfo.costInfo.tentimes;
        if (cost1 <= pi.GetMoney())
        {
            CostTenTime.text = cost1.ToString();
        }
        else
        {
            CostTenTime.text = string.Format("<color=red>{0}</color>", cost1);
        }
    }

    /// <summary>
    /// Bag space is checked first, then the free stamp. A free draw skips the confirmation dialog
    /// and is requested at once.
    /// </summary>
    public void OnClicked_DrawSingle()
    {
        if (mGachaInfo == null)
        {
            return;
        }

        PlayerInfo pi = GameInfo.gPlayerInfo;
        if (pi.IsItemBagFull())
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_ItemBagFull"));
            return;
        }

        long t = ClientUtils.GetTimeLeft(mGachaInfo.freeStamp);
        if (t == 0)
        {
            OnConfirm_Single();
        }
        else
        {
            int cost = mGachaInfo.costInfo.onetimes;
            if (cost <= pi.GetMoney())
            {
                string msg = string.Empty;
                Dictionary<string, string> sf = new Dictionary<string, string>();
                sf.Add("price", cost.ToString());
                // The prompt depends on two balances. With cost 300, money 500 and coin 200, the
                // cost passes the money check but exceeds coin, so the double-currency prompt is
                // shown. With coin 400, the bind-coin prompt is shown.
                if (cost > pi.GetCoin())
                {
                    msg = GUILocalizationRepo.GetLocalizedString("shop_DoubleCurrencyConfirmation_ShowValue", sf);
                }
                else
                {
                    msg = GUILocalizationRepo.GetLocalizedString("shop_BindCoinConfirmation_ShowValue", sf);
                }
                UIManager.OpenYesNoDialog(msg, OnConfirm_Single);
            }
            else
            {
                //Not enough money
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_CoinNotEnough"));
                return;
            }
        }
    }

    private void OnConfirm_Single()
    {
        UIManager.StartHourglass();
        StartCoroutine(NetworkHandler.SendWebRequest("follower/singlegacha", OnSingleGachaCB));
    }

    /// <summary>
    /// Result 1 is success, 2 is not enough money, and any other value shows a generic request
    /// failure.
    /// </summary>
    private void OnSingleGachaCB(object res)
    {
        UIManager.StopHourglass();
        FollowerSingleGachaResult jsonResult = ((JObject)res).ToObject<FollowerSingleGachaResult>();
        switch (jsonResult.result)
        {
            case 1:
                PlayerInfo pi = GameInfo.gPlayerInfo;
                // The server sends back the new balances, which replace the local ones rather than
                // being subtracted from them.
                pi.SetCoin(jsonResult.aftermoney);
                pi.SetDiamond(jsonResult.aftercoin);
                // The inventory gets realId and realAmount, which may differ from the id the
                // result window displays.
                pi.AddItemCount(jsonResult.gacha.realId, jsonResult.gacha.realAmount);
                // A stamp of -1 leaves the stored free stamp unchanged. In this file only the
                // single draw reply touches it.
                if (jsonResult.freeStamp != -1)
                {
                    mGachaInfo.freeStamp = jsonResult.freeStamp;
                }

                // mGachaInfo is passed along by reference, so the PetPick window can offer another
                // draw, and any freeStamp change it makes is seen here too.
                UIManager.OpenWindow(WindowTypes.PetPick, (go) =>
                {
                    go.GetComponent<UI_Follower_PetPick>().Init(jsonResult.gacha, mGachaInfo);
                });
                break;
            case 2:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_CoinNotEnough"));
                break;
            default:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_RequestFail"));
                break;
        }
    }

    /// <summary>
    /// Unlike the single draw there is no free case, so the ten-draw always needs the money check
    /// and a confirmation.
    /// </summary>
    public void OnClicked_DrawTen()
    {
        if (mGachaInfo == null)
        {
            return;
        }

        PlayerInfo pi = GameInfo.gPlayerInfo;
        if (pi.IsItemBagFull())
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_ItemBagFull"));
            return;
        }

        int cost = mGachaInfo.costInfo.tentimes;
        if (cost <= pi.GetMoney())
        {
            string msg = string.Empty;
            Dictionary<string, string> sf = new Dictionary<string, string>();
            sf.Add("price", cost.ToString());
            if (cost > pi.GetCoin())
            {
                msg = GUILocalizationRepo.GetLocalizedString("shop_DoubleCurrencyConfirmation_ShowValue", sf);
            }
            else
            {
                msg = GUILocalizationRepo.GetLocalizedString("shop_BindCoinConfirmation_ShowValue", sf);
            }
            UIManager.OpenYesNoDialog(msg, OnConfirm_Ten);
        }
        else
        {
            //Not enough money
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_CoinNotEnough"));
            return;
        }
    }

    private void OnConfirm_Ten()
    {
        UIManager.StartHourglass();
        StartCoroutine(NetworkHandler.SendWebRequest("follower/tentimesgacha", OnTenGachaCB));
    }

    private void OnTenGachaCB(object res)
    {
        UIManager.StopHourglass();
        FollowerTenTimesGachaResult jsonResult = ((JObject)res).ToObject<FollowerTenTimesGachaResult>();
        switch (jsonResult.result)
        {
            case 1:
                PlayerInfo pi = GameInfo.gPlayerInfo;
                pi.SetCoin(jsonResult.aftermoney);
                pi.SetDiamond(jsonResult.aftercoin);
                // Every returned result is added to the inventory before the PetPick window opens.
                for (int i = 0; i < jsonResult.gacha.Count; i++)
                {
                    pi.AddItemCount(jsonResult.gacha[i].realId, jsonResult.gacha[i].realAmount);
                }

                UIManager.OpenWindow(WindowTypes.PetPick, (go) =>
                {
                    go.GetComponent<UI_Follower_PetPick>().Init(jsonResult.gacha, mGachaInfo);
                });
                break;
            case 2:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_CoinNotEnough"));
                break;
            default:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_RequestFail"));
                break;
        }
    }
}
