using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Obsanex.JsonContracts;
using Zallevex.JsonContractor;
using Zallevex.Repository;

/// <summary>
/// Detail window of one hero: name, CP, HP, level, IV, dust and candy, the model, and the limit
/// skills. The player's own heroes can be powered up, evolved and renamed; a trading hero shows
/// only the buy or sell button, which runs the callback given to Init.
/// </summary>
public class UI_Hero_Detail : MonoBehaviour
{
    public enum HeroDetailSetting
    {
        Default,
        RewardWindow,
        TradingBuy,
        TradingSee,
        TradingSell,
    }

    private const int specialCandyID = 1535;

    [SerializeField] private Text NameText;
    [SerializeField] private Text CPText;
    [SerializeField] private Text HPText;
    [SerializeField] private Text LevelText;
    [SerializeField] private Text IVText;
    [SerializeField] private Text DustText;
    [SerializeField] private Text CandyText;
    [SerializeField] private Text EvolveCostText;
    [SerializeField] private UI_ProgressBarC HPBar;
    [SerializeField] private HeroRarityIcon RarityIcon;
    [SerializeField] private UI_Hero_SFX_EX_SS_S RaritySFX;
    [SerializeField] private HeroAsyncModel HeroModel;
    [SerializeField] private HeroInteract HeroInteract;
    [SerializeField] private GameObject EditButtons;
    [SerializeField] private Button EvolveButton;
    [SerializeField] private GameObject BuyButton;
    [SerializeField] private GameObject SellButton;
    [SerializeField] private UI_Hero_EditNick EditNick;
    [SerializeField] private UI_Hero_Dialog_PowerUp PowerUpDialog;
    [SerializeField] private UI_Hero_Evolve Evolve;
    [SerializeField] private UI_Hero_LimitSkill LimitSkill;

    private int mBagIndex;
    private HeroStats mHero;
    private Action mOnAction;

    /// <summary>
    /// The editor and the cutscene call back into this window, as the prefab links them.
    /// </summary>
    void Awake()
    {
        EditNick.parent = this;
        Evolve.HeroDetail = this;
    }

    /// <summary>
    /// bagIndex is the hero's index in the player's hero list, or the listing index for a trading
    /// hero; listIndex (its place in the list it was opened from, -1 for none) is not needed here.
    /// </summary>
    public void Init(int listIndex, int bagIndex, HeroStats hero, HeroDetailSetting mode, Action onAction = null)
    {
        mBagIndex = bagIndex;
        mHero = hero;
        mOnAction = onAction;

        bool own = mode == HeroDetailSetting.Default || mode == HeroDetailSetting.RewardWindow;
        EditButtons.SetActive(own);
        BuyButton.SetActive(mode == HeroDetailSetting.TradingBuy);
        SellButton.SetActive(mode == HeroDetailSetting.TradingSell);
        EditNick.gameObject.SetActive(false);
        PowerUpDialog.gameObject.SetActive(false);

        MonsterJson json = HeroRepo.GetHeroById(hero.id);
        HeroModel.SpawnModel(hero.id);
        HeroModel.SetLocalPosition(json.camerapos);
        HeroModel.SetLocalScale(json.camerascale);
        HeroModel.SetDefaultRotation(json.cameraangle);
        HeroInteract.Reset(hero.id);
        LimitSkill.Init(hero, own);
        Refresh();
    }

    void Refresh()
    {
        MonsterJson json = HeroRepo.GetHeroById(mHero.id);
        PlayerInfo info = GameInfo.gPlayerInfo;

        NameText.text = string.IsNullOrEmpty(mHero.name) ? json.localizedname : mHero.name;
        CPText.text = mHero.cp.ToString();
        HPText.text = string.Format("{0}/{1}", mHero.hp, mHero.hpMax);
        HPBar.Max = mHero.hpMax;
        HPBar.Value = mHero.hp;
        LevelText.text = mHero.lv.ToString();
        IVText.text = string.Format("{0}%", mHero.info.iv);
        RarityIcon.Setup(json.rarity);
        RaritySFX.Setup(json.rarity);
        DustText.text = info.GetDust().ToString();
        CandyText.text = info.GetCandyCount(json.evolveitemid).ToString();

        bool canEvolve = !string.IsNullOrEmpty(json.evolvedheroid);
        EvolveButton.gameObject.SetActive(canEvolve);
        EvolveCostText.text = canEvolve ? json.evolveitemcount.ToString() : string.Empty;

        // The hero list behind this window, when shown, shows the same hero.
        UI_Heroes heroes = UIManager.GetWindowGameObject(WindowTypes.Heroes).GetComponentInChildren<UI_Heroes>();
        if (heroes != null)
            heroes.Refresh();
    }

    public void OnClicked_Action()
    {
        if (mOnAction != null)
            mOnAction();
    }

    public void OnClicked_EditNick()
    {
        EditNick.Init(NameText.text);
    }

    public void OnClicked_PowerUp()
    {
        PowerUpDialog.gameObject.SetActive(true);
        PowerUpDialog.Init(mHero);
    }

    /// <summary>
    /// Checks the evolution cost here, as the power-up dialog checks its own; the server picks
    /// the evolved hero.
    /// </summary>
    public void OnClicked_Evolve()
    {
        MonsterJson json = HeroRepo.GetHeroById(mHero.id);
        PlayerInfo info = GameInfo.gPlayerInfo;
        if (info.GetCandyCount(json.evolveitemid) < json.evolveitemcount)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_CandyNotEnough"));
            return;
        }
        if (info.GetDust() < json.evolvedustcount)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_DustNotEnough"));
            return;
        }

        UIManager.StartHourglass(10f);
        Dictionary<string, string> param = HeroParam();
        StartCoroutine(NetworkHandler.SendWebRequest("hero/evolve", param, OnEvolveCB));
    }

    /// <summary>
    /// count is the number of levels to add; specialCandy the special candy the player agreed to
    /// spend (0 for none).
    /// </summary>
    public void OnConfirmPowerUp(int count, int specialCandy)
    {
        UIManager.StartHourglass(10f);
        Dictionary<string, string> param = HeroParam();
        param.Add("count", count.ToString());
        param.Add("unvs", specialCandy.ToString());
        StartCoroutine(NetworkHandler.SendWebRequest("hero/upgrade", param, OnPowerUpCB));
    }

    /// <summary>
    /// An empty name or one holding a vulgar word is refused before sending, as the avatar
    /// nickname is.
    /// </summary>
    public void SubmitNickname(string nick)
    {
        if (string.IsNullOrEmpty(nick))
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_NickNameHasInvalidChar"));
            return;
        }
        var vulgar = VulgaritiesRepo.GetVulgarities(nick, false);
        if (!string.IsNullOrEmpty(vulgar))
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_Has_Vulgarities") + " [" + vulgar + "]");
            return;
        }

        UIManager.StartHourglass(10f);
        Dictionary<string, string> param = HeroParam();
        param.Add("name", nick);
        StartCoroutine(NetworkHandler.SendWebRequest("hero/nickname", param, (object res) =>
        {
            UIManager.StopHourglass();
            if ((int)((JObject)res)["result"] == 1)
            {
                mHero.name = nick;
                Refresh();
            }
            else
            {
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_RequestFail"), true);
            }
        }));
    }

    public void OnCutSenceCompleted()
    {
        MonsterJson json = HeroRepo.GetHeroById(mHero.id);
        HeroModel.SpawnModel(mHero.id);
        HeroModel.SetLocalPosition(json.camerapos);
        HeroModel.SetLocalScale(json.camerascale);
        HeroModel.SetDefaultRotation(json.cameraangle);
        HeroInteract.Reset(mHero.id);
        Refresh();
    }

    /// <summary>
    /// The hero's id and catch time go with its index, so the server can check that the index
    /// still points to this hero, as gym/ahuphero does.
    /// </summary>
    Dictionary<string, string> HeroParam()
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("index", mBagIndex.ToString());
        param.Add("hid", mHero.id.ToString());
        param.Add("hts", mHero.ts.ToString());
        return param;
    }

    void OnPowerUpCB(object res)
    {
        UIManager.StopHourglass();
        HeroUpgrade result = ((JObject)res).ToObject<HeroUpgrade>();
        if (result.result != 1)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_RequestFail"), true);
            return;
        }

        PlayerInfo info = GameInfo.gPlayerInfo;
        info.UpdateCandy(result.candyid, result.remains);
        info.UpdateCandy(specialCandyID, result.remainunvs);
        info.UpdateDust(result.stardust);
        mHero.lv = result.level;
        mHero.Update();
        mHero.RestoreHP();
        PowerUpDialog.gameObject.SetActive(false);
        Refresh();
    }

    void OnEvolveCB(object res)
    {
        UIManager.StopHourglass();
        HeroEvolve result = ((JObject)res).ToObject<HeroEvolve>();
        if (result.result != 1)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_RequestFail"), true);
            return;
        }

        PlayerInfo info = GameInfo.gPlayerInfo;
        info.UpdateCandy(result.candyid, result.remains);
        info.UpdateCandy(specialCandyID, result.remainunvs);
        info.AddXPGain(result.getxp);
        // The reply carries no dust total, so the cost checked in OnClicked_Evolve is taken here.
        info.UpdateDust(info.GetDust() - HeroRepo.GetHeroById(mHero.id).evolvedustcount);

        int oldId = mHero.id;
        mHero.id = result.heroid;
        mHero.sk = result.sk;
        mHero.Update();
        mHero.RestoreHP();
        // The cutscene ends in OnCutSenceCompleted, which shows the evolved hero.
        Evolve.Init(oldId, result.heroid);
    }
}
