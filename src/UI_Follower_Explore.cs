/*
 * Runs the explore setup dialog: a spinner picks hours on the grid searchmin, searchmin +
 * searchinterval, … up to searchmax. Each change updates the displayed cost, which is
 * searchcostbase times the hours rounded up, and whether Confirm is enabled. Confirming closes the
 * dialog and passes the hours and the paid-boost flag to UI_Follower_Detail.StartSearch.
 */
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.JsonContractor;
using Zallevex.Repository;

public class UI_Follower_Explore : MonoBehaviour
{
    public Spinner Spinner;
    public Toggle IncreaseReward;
    public Text CoinCost;
    public Button Confirm;

    void Awake()
    {
        Spinner.onValueChangeInt.AddListener(onValueChangeInt);
    }

    public void Init()
    {
        PlayerInfo playerInfo = GameInfo.gPlayerInfo;
        int min = playerInfo.searchmin;
        int max = playerInfo.searchmax;
        int interval = playerInfo.searchinterval;
        // Max is snapped down to the last value on the step grid. For example, with min 2, max 12
        // and interval 3, the integer division gives 10 / 3 = 3, so Max = 2 + 9 = 11.
        Spinner.Max = min + (max - min) / interval * interval;
        Spinner.Min = Spinner.Value = min;
        Spinner.Step = playerInfo.searchinterval;
        // Refreshes the cost and the Confirm state for the starting value straight away.
        onValueChangeInt(min);
        IncreaseReward.isOn = false;
    }

    private void onValueChangeInt(int value)
    {
        Debug.Log("onValueChangeInt " + value);
        PlayerInfo playerInfo = GameInfo.gPlayerInfo;
        // The cost is searchcostbase times the hours, rounded up, and turns red when GetMoney
        // can't cover it.
        int coin = Mathf.CeilToInt(playerInfo.searchcostbase * value);
        if (playerInfo.GetMoney() < coin)
        {
            CoinCost.text = string.Format("<color=red>{0}</color>", coin);
        }
        else
        {
            CoinCost.text = coin.ToString();
        }

        // A value is valid only if it is above zero and sits on the step grid from searchmin. If
        // it isn't, the message lists the allowed values, for example "2,5,8,11" for min 2,
        // interval 3 and max 11.
        bool interactable = value > 0 && (value - playerInfo.searchmin) % playerInfo.searchinterval == 0;
        Confirm.interactable = interactable;
        if (!interactable && value > 0)
        {
            int v = playerInfo.searchmin;
            string allValues = string.Empty;
            while (v <= playerInfo.searchmax)
            {
                allValues += v + ",";
                v += playerInfo.searchinterval;
            }

            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("follower_Explore_HourNotValid", new System.Collections.Generic.Dictionary<string, string> { { "value", allValues.TrimEnd(',') } })); ;
        }
    }

    public void OnClicked_Yes()
    {
        bool pay = IncreaseReward.isOn;
        int hour = Spinner.Value;
        if (pay)
        {
            PlayerInfo playerInfo = GameInfo.gPlayerInfo;
            int cost = Mathf.CeilToInt(playerInfo.searchcostbase * hour);
            // GetMoney is checked first. The confirmation text then depends on whether GetCoin
            // alone covers the cost.
            if (playerInfo.GetMoney() < cost)
            {
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_CoinNotEnough"));
                return;
            }

            string strDoubleCurrencyConfirmation = string.Empty;
            if (playerInfo.GetCoin() < cost)
            {
                strDoubleCurrencyConfirmation = GUILocalizationRepo.GetLocalizedString("shop_DoubleCurrencyConfirmation");
            }
            else
            {
                strDoubleCurrencyConfirmation = GUILocalizationRepo.GetLocalizedString("shop_BindCoinConfirmation");
            }

            UIManager.OpenYesNoDialog(
                strDoubleCurrencyConfirmation, 
                OnConfirm);
        }
        else
        {
            OnConfirm();
        }
    }

    private void OnConfirm()
    {
        // The dialog is closed first, then the spinner's and toggle's values are read and passed
        // to the detail window's StartSearch.
        GetComponent<UIDialog>().closeButton.onClick.Invoke();
        UIManager.GetWindowGameObject(WindowTypes.Follower).GetComponent<UI_Follower_Detail>().StartSearch(Spinner.Value, IncreaseReward.isOn);
    }

    public void OnClicked_Cancel()
    {
        GetComponent<UIDialog>().closeButton.onClick.Invoke();
    }
}
