/*
 * Shows gacha results. Each Init fills the icon and text slots, plays the pick animation and
 * restarts the audio object; OnAnimEnd then reports any converted duplicates and shows the bottom
 * buttons. The spin-again buttons run the same confirm-and-request flow as UI_Follower_Gacha, but
 * a successful reply re-inits this window instead of opening a new one. mGachaInfo is the object
 * handed over by the caller, so freeStamp updates made here are shared with it. Disabling the
 * window asks the follower detail window to refresh.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.JsonContractor;
using Zallevex.Repository;

public class UI_Follower_PetPick : MonoBehaviour
{
    public GameObject Audio;
    public Button TestButtonSingle;
    public Button TestButtonEleven;

    public Image[] ItemIcons;
    public Text[] ItemTexts;
    public GameObject BottomButtons;

    public Animator Animator;

    private FollowerGetGachaInfoResult mGachaInfo;
    /// <summary>
    /// The sum of realAmount over results whose realId differs from the displayed id, shown in the
    /// duplicate dialog after the animation.
    /// </summary>
    private int mExpItemAmount;
    /// <summary>
    /// Chooses which kind of draw the spin-again button repeats.
    /// </summary>
    private bool mIsSingle;

    public void Init(FollowerGacha info, FollowerGetGachaInfoResult gachaInfo)
    {
        mGachaInfo = gachaInfo;

        mExpItemAmount = 0;
        mIsSingle = true;
        // The bottom buttons stay hidden until OnAnimEnd, so another draw cannot start during the
        // animation.
        BottomButtons.SetActive(false);
        // A realId that differs from the drawn id means the item was converted, and its realAmount
        // counts toward the duplicate total.
        if (info.id != info.realId)
        {
            mExpItemAmount = info.realAmount;
        }
        // The slot shows the drawn id and amount, not the converted item.
        ItemIcons[0].sprite = ClientUtils.LoadItemIcon(info.id);
        ItemTexts[0].text = string.Format("{0} x{1}", GameRepo.ItemFactory.GetItemById(info.id).localizedname, info.amount);
        Animator.Play("PetPick");

        // Invoking the button runs whatever listeners it has in the scene, as if it had been
        // clicked.
        TestButtonSingle.onClick.Invoke();
        // Turned off and then on so that the audio object is re-enabled on every Init, including
        // repeat draws.
        Audio.SetActive(false);
        Audio.SetActive(true);
    }

    public void Init(List<FollowerGacha> infos, FollowerGetGachaInfoResult gachaInfo)
    {
        mGachaInfo = gachaInfo;

        mExpItemAmount = 0;
        mIsSingle = false;
        BottomButtons.SetActive(false);
        // ItemIcons and ItemTexts need at least as many entries as there are results. Slots past
        // the count keep their earlier content.
        for (int i = 0; i < infos.Count; i++)
        {
            FollowerGacha info = infos[i];
            if (info.id != info.realId)
            {
                // Accumulated across all results, so three converted results of 2 each give 6.
                mExpItemAmount += info.realAmount;
            }
            ItemIcons[i].sprite = ClientUtils.LoadItemIcon(info.id);
            ItemTexts[i].text = string.Format("{0} x{1}", GameRepo.ItemFactory.GetItemById(info.id).localizedname, info.amount);
        }
        Animator.Play("PetPick");

        TestButtonEleven.onClick.Invoke();
        Audio.SetActive(false);
        Audio.SetActive(true);
    }

    public void OnAnimEnd()
    {
        // No dialog is shown when nothing was converted, but the buttons are shown either way.
        if (mExpItemAmount > 0)
        {
            Dictionary<string, string> sf = new Dictionary<string, string>();
            sf.Add("amount", mExpItemAmount.ToString());
            UIManager.OpenOkDialog(GUILocalizationRepo.GetLocalizedString("follower_DuplicateItem", sf), null);
        }
        BottomButtons.SetActive(true);
    }

    /// <summary>
    /// Repeats the same kind of draw whose results are currently shown.
    /// </summary>
    public void OnClick_SpinAgain()
    {
        if (mIsSingle)
        {
            OnClicked_DrawSingle();
        }
        else
        {
            OnClicked_DrawTen();
        }
    }

    #region Red Hot Copy from UI_Follower_Gacha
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

        // A time left of 0 means a free single draw, which is requested without a confirmation
        // dialog.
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
                // With cost 300, money 500 and coin 200, the double-currency prompt is chosen.
                // With coin 400, the bind-coin prompt is chosen.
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

    private void OnSingleGachaCB(object res)
    {
        UIManager.StopHourglass();
        FollowerSingleGachaResult jsonResult = ((JObject)res).ToObject<FollowerSingleGachaResult>();
        switch (jsonResult.result)
        {
            case 1:
                PlayerInfo pi = GameInfo.gPlayerInfo;
                // The server's balances replace the local ones, and the inventory receives realId
                // and realAmount.
                pi.SetCoin(jsonResult.aftermoney);
                pi.SetDiamond(jsonResult.aftercoin);
                pi.AddItemCount(jsonResult.gacha.realId, jsonResult.gacha.realAmount);
                if (jsonResult.freeStamp != -1)
                {
                    // A stamp of -1 keeps the stored one. Because mGachaInfo is the object passed
                    // in by the caller, the gacha panel sees the new stamp too.
                    mGachaInfo.freeStamp = jsonResult.freeStamp;
                }

                // Re-inits this window with the new result, which hides the buttons and replays
                // the animation.
                Init(jsonResult.gacha, mGachaInfo);
                break;
            case 2:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_CoinNotEnough"));
                break;
            default:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_RequestFail"));
                break;
        }
    }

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

        // The ten-draw has no free case and always asks for confirmation.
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
                for (int i = 0; i < jsonResult.gacha.Count; i++)
                {
                    pi.AddItemCount(jsonResult.gacha[i].realId, jsonResult.gacha[i].realAmount);
                }

                // Re-inits this window with the batch, which sets mIsSingle back to false.
                Init(jsonResult.gacha, mGachaInfo);
                break;
            case 2:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_CoinNotEnough"));
                break;
            default:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_RequestFail"));
                break;
        }
    }
    #endregion

    private void OnDisable()
    {
        // The refresh is skipped when either the follower window or the player info is missing.
        GameObject followerWindow = UIManager.GetWindowGameObject(WindowTypes.Follower);
        if (followerWindow != null && GameInfo.gPlayerInfo != null)
        {
            followerWindow.GetComponent<UI_Follower_Detail>().RefreshOnPetPick();
        }
    }
}
