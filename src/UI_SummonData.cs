/*
 * Fills one boss card in the summon window in one of two modes. The BossInfo overload shows a
 * summoned boss: its HP bar against the repository's base stamina, its repository texts and a
 * remaining-time label. The RankInfo overload shows a summonable rank: its lock state against the
 * guild's current rank, a summon button or cooldown, a rank color and an energy bar against guild
 * funds. Both store the rank id, reward ids and rank name that the card's buttons hand back to the
 * parent UI_Summon.
 */
using Obsanex.JsonContracts;
using Zallevex.JsonContractor;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.Repository;

public class UI_SummonData : MonoBehaviour
{
    [SerializeField]
    Image BaseColor;
    [SerializeField]
    Image BossIcon;
    [SerializeField]
    Text BossName;

    [SerializeField]
    GameObject BeforeSummon;

    [SerializeField]
    UI_ProgressBarC EnergyBar;
    [SerializeField]
    Text Energy;

    [SerializeField]
    GameObject SummonButton;
    [SerializeField]
    GameObject SummonCD;
    [SerializeField]
    Text CDTime;

    [SerializeField]
    GameObject AfterSummon;

    [SerializeField]
    UI_ProgressBarC HPBar;
    [SerializeField]
    Text Weakness;
    [SerializeField]
    Text RemainTime;

    [SerializeField]
    GameObject BossLock;
    [SerializeField]
    Text UnlockCondition;

    [SerializeField]
    GameObject KilledCountObject;
    [SerializeField]
    Text KilledCount;
    [SerializeField]
    GameObject KilledEffect;

    [SerializeField]
    GameObject RewardEffect;

    UI_Summon mParent;
    string mRankId;
    int mClearId;
    int mHitId;
    string mRankName;

    /// <summary>
    /// Summoned-boss mode: the summon panel is hidden and the reward effect is always shown.
    /// </summary>
    public void Init(UI_Summon parent, BossInfo bossinfo, RewardInfo rewardinfo, long cdtimestamp, long summoncd, int challengetime, int killedcount)
    {
        mParent = parent;
        // The rank id comes from the boss type so summon and reward buttons keep working on a
        // summoned boss card.
        mRankId = bossinfo.type.ToString();
        mRankName = bossinfo.rankname;
        mClearId = rewardinfo.luckypick;
        mHitId = rewardinfo.turnup;

        BeforeSummon.SetActive(false);
        AfterSummon.SetActive(true);

        BossLock.SetActive(false);
        RewardEffect.SetActive(true);

        FamilyBossJson entry = FamilyRepo.GetBossById(bossinfo.serialid);
        BossIcon.sprite = ClientUtils.LoadFamilyBossIcon(bossinfo.bossid);
        BossName.text = entry == null ? string.Empty : entry.localizedname;

        // Without a repository entry the bar's max is 0 and the name and Weakness texts stay
        // empty.
        HPBar.Max = entry == null ? 0 : entry.basestm;
        HPBar.Value = bossinfo.hp;
        HPBar.Refresh();

        Weakness.text = entry == null ? string.Empty : entry.weakness;
        // A boss with hp 0 shows the processing text instead of a time.
        if (bossinfo.hp == 0)
        {
            RemainTime.text = GUILocalizationRepo.GetLocalizedString("family_Processing");
        }
        else
        {
            // CD count down
            var tsSummon = System.TimeSpan.FromMilliseconds(ClientUtils.GetTimeLeft(cdtimestamp));

            // challengetime count down
            var tsChallengetime = System.DateTime.Now.AddMinutes(challengetime).Subtract(System.DateTime.Now);

            if (tsSummon.TotalSeconds > 0)
            {
                RemainTime.text = GUILocalizationRepo.GetLocalizedTimeString((long)tsSummon.TotalSeconds);
            }
            else
            {
                RemainTime.text = GUILocalizationRepo.GetLocalizedTimeString((long)tsChallengetime.TotalSeconds);
            }
        }
       

        // The kill count marker and effect appear from the first kill onward.
        KilledCountObject.SetActive(killedcount >= 1? true : false);
        KilledEffect.SetActive(killedcount >= 1 ? true : false);
        KilledCount.text = killedcount.ToString() ;
    }

    /// <summary>
    /// Rank mode: only the summon panel is visible.
    /// </summary>
    public void Init(UI_Summon parent, int rankid, RankInfo info, int energy, int currentrank, long cdtimestamp)
    {
        mParent = parent;
        mRankId = rankid.ToString();
        mClearId = info.luckypick;
        mHitId = info.turnup;
        mRankName = info.rankname;

        BeforeSummon.SetActive(true);
        AfterSummon.SetActive(false);

        // Ranks more than one above currentrank are locked and lose the reward effect, e.g. with
        // currentrank 2, ranks up to 3 are open and 4 and above are locked.
        BossLock.SetActive((rankid > (currentrank + 1)) ? true : false);
        RewardEffect.SetActive((rankid > (currentrank + 1)) ? false : true);
        UnlockCondition.text = GUILocalizationRepo.GetLocalizedString("family_UnlockBossRequirement");

        //check reset time
        var ts = System.TimeSpan.FromMilliseconds(ClientUtils.GetTimeLeft(cdtimestamp));
        SummonButton.SetActive(ts.TotalSeconds > 0 ? false : true);
        SummonCD.SetActive(ts.TotalSeconds > 0 ? true : false);
        CDTime.text = GUILocalizationRepo.GetLocalizedTimeString((long)ts.TotalSeconds);
        
        //summon
        Color c = new Color();
        ColorUtility.TryParseHtmlString(GetColorByRank(mRankId), out c);
        BaseColor.color = c;
        BossIcon.sprite = ClientUtils.LoadFamilyBossIcon(info.bossid);
        BossName.text = FamilyRepo.GetBossNameByBossId(info.bossid);
        
        // A cost of 0 means a free summon: the bar is hidden, set full at 1 of 1, and the label
        // shows the localized free text; otherwise funds are shown against the cost.
        EnergyBar.gameObject.SetActive(info.energycost == 0? false : true);
        EnergyBar.Max = info.energycost == 0 ? 1 : info.energycost;
        EnergyBar.Value = info.energycost == 0 ? 1 : energy;
        EnergyBar.Refresh();

        Energy.text = info.energycost == 0 ? GUILocalizationRepo.GetLocalizedString("com_Free") : info.energycost.ToString();

        KilledCountObject.SetActive(info.bosskillcount >= 1 ? true : false);
        KilledEffect.SetActive(info.bosskillcount >= 1 ? true : false);
        KilledCount.text = info.bosskillcount.ToString();
    }

    public void OnSummonButton()
    {
        // Both Init overloads set mRankId, so this only blocks a card that was never initialised.
        if (!string.IsNullOrEmpty(mRankId))
        {
            System.Collections.Generic.Dictionary<string, string> param = new System.Collections.Generic.Dictionary<string, string>();
            // The label text becomes the confirmation's amount, so a free rank shows the free text
            // there.
            param.Add("amount", Energy.text);
            UIManager.OpenYesNoDialog(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_Family_SummonBossConfirmation", param), () =>
            {
                OnConfirmSummon(mRankId);
            });
        }
    }

    void OnConfirmSummon(string rankid)
    {
        mParent.OnSummonButton(rankid);
    }

    public void OnRewardButton()
    {
        mParent.OnRewardButton(mClearId, mHitId, mRankName);
    }

    /// <summary>
    /// Ranks "1" and "2" have their own colors and every other rank shares the default one.
    /// </summary>
    string GetColorByRank(string rank)
    { 
        switch (rank)
        {
        case "1":
                {
                    return "#FF8E00D4";
                }
        case "2":
                {
                    return "#FFFFFFD4";
                }
        default:
                {
                    return "#FFFF00D4";
                }
        }
    }
}
