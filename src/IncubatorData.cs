/*
 * Backs one incubator entry in the egg incubation dialog: it shows the incubator's icon, name and
 * remaining count, and on click sends an incubation or egg-breaking request to the server.
 * Remaining counts come from the UI_HeroEggs component under the Heroes window, which
 * InitIncubatorData caches for later calls, so it must run first. Server replies update the
 * player's eggs, items and heroes, repopulate the egg list and then open the incubation dialog or
 * the hatch cutscene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Zallevex.JsonContractor;
using Zallevex.Repository;
using Newtonsoft.Json.Linq;
using Zallevex.Common;
using System.Collections.Generic;

public class IncubatorData : MonoBehaviour {
	

    UI_HeroEggs _uiHeroEggs;
    public Button clickButton;
    public Image incubatorImage;
    public Text incubatorText;
    public Text incubatorStackcount;
    private Egg _egg;
    private int _eggIdx;
    private int _incubatorId;
    private int _stackcount;

    private UnityAction _OnClickIconCallBack;

    void Start () {

    }

    public void InitIncubatorData(Egg egg, int eggIdx, int incubatorid, int stackcount, UnityAction callback = null)
    {
        GameObject uiHeroes = UIManager.GetWindowGameObject(WindowTypes.Heroes);
        _uiHeroEggs = uiHeroes.GetComponentInChildren<UI_HeroEggs>();

        _egg = egg;
        _eggIdx = eggIdx;
        _incubatorId = incubatorid;
        _stackcount = stackcount;
        SetIncubatorIcon(incubatorid);
        SetIncubatorName(incubatorid);
        // Shows held minus in use; e.g. 5 held with 2 in use shows 3, while _stackcount keeps the
        // raw 5.
        SetStackcount(stackcount - _uiHeroEggs.GetUsedIncubatorCount(incubatorid));
        SetOnClickCallback(callback);
        // The button is disabled once every held incubator of this id is in use.
        if (IsAllIncubatorUsed())
        {
            clickButton.interactable = false;
        }
        else
        {
            clickButton.interactable = true;
        }
    }

    void SetIncubatorIcon(int incubatorid)
    {
        incubatorImage.sprite = ClientUtils.LoadItemIcon(incubatorid);
    }

    void SetIncubatorName(int incubatorid)
    {
        IInventoryItem incubatorItem = GameRepo.ItemFactory.GetInventoryItem(incubatorid);
        incubatorText.text = incubatorItem.LocalizedName;
    }

    void SetStackcount(int stackcount)
    {
        incubatorStackcount.text = stackcount.ToString();
    }

    public int GetIncubatorID()
    {
        return _incubatorId;
    }

    public int GetIncubatorStackcount()
    {
        return _stackcount;
    }

    /// <summary>
    /// The bag check runs first, so a full hero bag reports that message even when no incubator is
    /// free.
    /// </summary>
    public void OnClickIncubate()
    {
        if(GameInfo.gPlayerInfo.IsHeroBagFull())
        {
            UIManager.ShowSystemMessage(Zallevex.Repository.GUILocalizationRepo.GetLocalizedSysMsgByName("sys_HeroBagFull"));
            return;
        }

        if (IsAllIncubatorUsed())
        {
            UIManager.ShowSystemMessage(Zallevex.Repository.GUILocalizationRepo.GetLocalizedSysMsgByName("incubate_NotEnoughIncubator"));
            return;
        }

        Dictionary<string, string> odic = new Dictionary<string, string>();
        odic.Add("index", _eggIdx.ToString());
        odic.Add("id", _incubatorId.ToString());
        // The hourglass stays until OnIncubateCallback stops it.
        StartCoroutine(NetworkHandler.SendWebRequest("incubation/start", odic, OnIncubateCallback));
        UIManager.StartHourglass();
    }

    /// <summary>
    /// Passes an empty argument map to the localizer; BreakEgg runs only if the player confirms.
    /// </summary>
    public void OpenBreakEggDialog()
    {
        Dictionary<string, string> odic = new Dictionary<string, string>();
        UIManager.OpenYesNoDialog(Zallevex.Repository.GUILocalizationRepo.GetLocalizedString("incubate_BreakEgg", odic), BreakEgg);
    }

    public void BreakEgg()
    {
        Dictionary<string, string> odic = new Dictionary<string, string>();
        odic.Add("index", _eggIdx.ToString());
        odic.Add("id", _incubatorId.ToString());
        StartCoroutine(NetworkHandler.SendWebRequest("incubation/knockegg", odic, OnBreakEggCB));
        UIManager.StartHourglass();
    }

    /// <summary>
    /// Drops the click action as well, so InitIncubatorData must run again before the button does
    /// anything.
    /// </summary>
    public void ClearIncubatorData()
    {
        incubatorImage.sprite = null;
        incubatorText.text = string.Empty;
        incubatorStackcount.text = "0";
        clickButton.onClick.RemoveAllListeners();
        _OnClickIconCallBack = null;
    }

    #region Network
    /// <summary>
    /// The hourglass is stopped for every reply, but results other than 1 change nothing else.
    /// </summary>
    void OnIncubateCallback(object res)
    {
        UIManager.StopHourglass();

        JObject jo = (JObject)res;
        HeroEggIncubate retdata = jo.ToObject<HeroEggIncubate>();
        if (retdata.result == 1)
        {
            GameInfo.gPlayerInfo.UpdateEgg(retdata.index, retdata.egg);
            _uiHeroEggs.StartPopulateHeroEgg();

            GameObject go = UIManager.GetWindowGameObject(WindowTypes.Dialog_HeroEggIncubate);
            Egg egg = GameInfo.gPlayerInfo.eggs[retdata.index];
            // status1 is multiplied by 60 and the elapsed value divided by 1000 so both are
            // compared in one unit; e.g. status1 30 gives 1800, an elapsed 600000 gives 600,
            // leaving 1200, and Max keeps an overdue egg at 0.
            int incubationTime = GameRepo.ItemFactory.GetItemById(egg.id).status1 * 60;
            int timepast = (int)(ClientUtils.GetTimePast(retdata.egg.timestamp) / 1000);
            int lefttime = Mathf.Max(0, incubationTime - timepast);
            go.GetComponent<UI_HeroEggIncubate_Dialog>().InitEggData(egg, retdata.index, lefttime);
        }
    }

    /// <summary>
    /// Result 1 hatches the egg: the egg is removed, the hero added and the hatch cutscene played;
    /// 2 and other results only show a message. In every case the egg list is repopulated and the
    /// incubation dialog closed.
    /// </summary>
    void OnBreakEggCB(object res)
    {
        UIManager.StopHourglass();

        JObject jo = (JObject)res;
        HeroEggBreak retdata = jo.ToObject<HeroEggBreak>();
        PlayerInfo player = GameInfo.gPlayerInfo;
        if (retdata.result == 1)
        {
            IInventoryItem item = GameRepo.ItemFactory.GetInventoryItem(retdata.itemid);
            // Only a returned KillEgg item changes the item count.
            if (item != null && item.ItemType == ItemType.KillEgg)
            {
                player.UpdateItemCount(retdata.itemid, retdata.amount);
            }
            player.RemoveEgg(retdata.index);
            player.AddHero(retdata.hero);
            UIManager.GetWindowGameObject(WindowTypes.Heroes).GetComponent<Play_HeroHatch>().PlayHeroHatchCutscene(retdata.hero.id, _incubatorId);
        }
        else if (retdata.result == 2)
        {
            UIManager.ShowSystemMessage(Zallevex.Repository.GUILocalizationRepo.GetLocalizedSysMsgByName("incubate_AlreadyHatched"));
        }
        else
        {
            UIManager.ShowSystemMessage(Zallevex.Repository.GUILocalizationRepo.GetLocalizedSysMsgByName("incubate_BreakFailed"));
        }
        GameObject uiHeroes = UIManager.GetWindowGameObject(WindowTypes.Heroes);
        uiHeroes.GetComponentInChildren<UI_HeroEggs>().StartPopulateHeroEgg();
        CloseIncubatorDialog();
    }
    #endregion

    void CloseIncubatorDialog()
    {
        GameObject go = UIManager.GetWindowGameObject(WindowTypes.Dialog_HeroEggIncubate);
        go.GetComponent<UIDialog>().ClickClose();
    }

    bool IsAllIncubatorUsed()
    {
        int usedstack = _uiHeroEggs.GetUsedIncubatorCount(_incubatorId);
        int totalstack = GameInfo.gPlayerInfo.GetItemCount(_incubatorId);
        // More in use than held (after incubators were used up) counts as full too.
        return usedstack >= totalstack;
    }
    /// <summary>
    /// Removing earlier listeners first keeps one click action per button when the entry is
    /// initialized again.
    /// </summary>
    void SetOnClickCallback(UnityAction action)
    {
        _OnClickIconCallBack = action;
        clickButton.onClick.RemoveAllListeners();
        clickButton.onClick.AddListener(_OnClickIconCallBack);
    }
}
