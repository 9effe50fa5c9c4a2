/*
 * Runs the guild boss window. It asks the server for the boss list, then shows either the one
 * summoned boss with its model or a card for each summonable rank. Cards are UI_SummonData objects
 * kept in mBossList by boss id. The per-rank data and rewards from the list reply are cached so a
 * later summon reply can be drawn without another request. Summoning, the damage leaderboard and
 * joining a fight each show the hourglass, send a guild web request and map the reply's result
 * code to a localized message. On disable the cards are destroyed, and after a successful join the
 * fight window is opened with the chosen heroes.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using Obsanex.JsonContracts;
using Newtonsoft.Json.Linq;
using Zallevex.Repository;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.Common;
using Zallevex.Common.Entities;
using Zallevex.JsonContractor;

public class UI_Summon : BaseWindowBehaviour
{
    [SerializeField]
    GameObject BossData;

    [SerializeField]
    Transform BossContent;

    [SerializeField]
    GameObject TeamDialog;

    [SerializeField]
    GameObject LeaderboardDialog;

    [SerializeField]
    GameObject LeaderboardButton;

    [SerializeField]
    GameObject RewardDialog;

    [SerializeField]
    GameObject FightButton;

    [SerializeField]
    Transform BossAvatar;

    [SerializeField]
    GameObject GotoFight;

    int mGID;
    BossInfo mBossInfo;
    FamilyInfo mGuildInfo;
    /// <summary>
    /// Card objects by boss id: one per rank in list mode, the summoned boss's card after InitBoss.
    /// </summary>
    Dictionary<int, GameObject> mBossList;
    /// <summary>
    /// Reward ids per boss id, built from the rank list so a summon reply can find its boss's
    /// rewards.
    /// </summary>
    Dictionary<int, RewardInfo> mRewardList;
    /// <summary>
    /// Rank data per boss id, used by the summon callback for kill count, flag requirement and
    /// remaining time.
    /// </summary>
    Dictionary<int, RankInfo> mSummonList;
    /// <summary>
    /// Maps a rank key from the list reply to its boss id, because the summon callback only knows
    /// the rank id string.
    /// </summary>
    Dictionary<string, int> mSummonListRankToBoss;
    GameObject mBossAvatar;

    int mJoinCount, mMaxJoinCount;
    List<int> mHeroListFight;
    bool mJoinFight;
    long mSummonCDTime;
    int mKilledCount;

    /// <summary>
    /// The collections are made once here so OnEnable can clear rather than reallocate them on
    /// every show.
    /// </summary>
    void Awake()
    {
        mHeroListFight = new List<int>();
        mBossList = new Dictionary<int, GameObject>();
        mRewardList = new Dictionary<int, RewardInfo>();
        mSummonList = new Dictionary<int, RankInfo>();
        mSummonListRankToBoss = new Dictionary<string, int>();
    }

    /// <summary>
    /// Resets all per-visit state each time the window is shown; the cards themselves were
    /// destroyed by the previous OnDisable.
    /// </summary>
    void OnEnable()
    {
        mGID = -1;
        mBossInfo = null;
        mBossList.Clear();
        mRewardList.Clear();
        mSummonList.Clear();
        mSummonListRankToBoss.Clear();
        mBossAvatar = null;
        mGuildInfo = null;

        mJoinCount = 0;
        mMaxJoinCount = 0;
        mHeroListFight.Clear();
        mJoinFight = false;
        mSummonCDTime = 0;
        mKilledCount = 0;
    }

    public void Init(int gid, FamilyInfo guildinfo)
    {
        // mGuildInfo must be set before the request, because InitSummonList reads its funds when
        // the reply arrives.
        mGID = gid;
        mGuildInfo = guildinfo;
        GetBossList();
    }

    void GetBossList()
    {
        UIManager.StartHourglass(10f, false, null, true);
        StartCoroutine(NetworkHandler.SendGuildWebRequest("guild/getbosslist", OnGetBossListCB));
    }

    void OnGetBossListCB(object res)
    {
        UIManager.StopHourglass();
        // Result 1 with bossinfo means a boss is already summoned; result 1 without it means the
        // rank list is shown instead.
        GetBossListResult result = ((JObject)res).ToObject<GetBossListResult>();

        if (result.result == 1)
        {
            if (result.bossinfo != null)
            {
                mBossInfo = result.bossinfo;
                mJoinCount = result.joincount;
                mMaxJoinCount = result.maxjoincount;
                mSummonCDTime = result.cdtimestamp;
                mKilledCount = result.bosskillcount;
                // remaintitme goes into the card's countdown timestamp slot and cdtimestamp into
                // summoncd, with challengetime 0, so the card counts down to that timestamp.
                InitBoss(mBossInfo, result.reward, result.remaintitme, mSummonCDTime, 0, mKilledCount);
            }
            else
            {
                InitSummonList(result.bosslist, result.currentRank, result.cdtimestamp);
            }
        }
        else  if (result.result == 2)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("family_NoMainFlag"), true);
        }
        else
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("family_GetBossListFailed"), true);
        }
    }

    /// <summary>
    /// Callers set mBossInfo first, because ClearNonSummonBoss and the model and pose lookups read
    /// mBossInfo rather than the bossinfo argument.
    /// </summary>
    void InitBoss(BossInfo bossinfo, RewardInfo rewardinfo, long cdtimestamp, long summoncd, int challengetime, int killedcount)
    {
        FightButton.SetActive(true);
        LeaderboardButton.SetActive(true);

        ClearNonSummonBoss();
        // After a summon from the list the boss already has a card, so that card is re-initialised
        // in boss mode instead of a new one being made.
        if (mBossList.ContainsKey(bossinfo.bossid))
        {
            mBossList[bossinfo.bossid].GetComponent<UI_SummonData>().Init(this, bossinfo, rewardinfo, cdtimestamp, summoncd, challengetime, killedcount);
        }
        else
        {
            GameObject dataObj = GameObject.Instantiate(BossData);
            dataObj.GetComponent<UI_SummonData>().Init(this, bossinfo, rewardinfo, cdtimestamp, summoncd, challengetime, killedcount);
            dataObj.transform.SetParent(BossContent, false);
            mBossList.Add(bossinfo.bossid, dataObj);
        }

        // spawn boss avatar
        if (mBossAvatar != null)
        {
            Destroy(mBossAvatar);
        }
        // The HeroAsyncModel component is added once to the avatar holder and reused on later
        // calls.
        if (!BossAvatar.GetComponent<HeroAsyncModel>())
        {
            BossAvatar.gameObject.AddComponent<HeroAsyncModel>();
        }
        HeroAsyncModel avatar = BossAvatar.GetComponent<HeroAsyncModel>();
        // The model is requested by boss id with a path template, placed on the holder's layer and
        // parented under it.
        avatar.SpawnModel(mBossInfo.bossid, "Models_boss_prefabs/prefab_boss_{0}.prefab");
        avatar.SetLayer(LayerMask.LayerToName(BossAvatar.gameObject.layer));
        avatar.SetParent(BossAvatar);

        //pose
        FamilyBossJson boss = FamilyRepo.GetBossByBossId(mBossInfo.bossid);
        // Without a repository entry the position and scale are not set here.
        if (boss != null)
        {
            avatar.SetLocalPosition(boss.camerapos);
            avatar.SetLocalScale(boss.uiscale);
        }
    }

    /// <summary>
    /// Destroys every card except the one for mBossInfo's boss.
    /// </summary>
    void ClearNonSummonBoss()
    {
        if (mBossList != null)
        {
            foreach (KeyValuePair<int, GameObject> boss in mBossList)
            {
                if (boss.Key != mBossInfo.bossid)
                {
                    Destroy(boss.Value);
                }
            }
        }
    }

    void InitSummonList(Dictionary<string, RankInfo> bosslist, int currentrank, long cdtimestamp)
    {
        FightButton.SetActive(false);
        LeaderboardButton.SetActive(false);

        // ClearAllBosses destroys and forgets every old card before the rank cards are rebuilt.
        ClearAllBosses();
        if (bosslist != null)
        {
            foreach (var rank in bosslist)
            {
                GameObject dataObj = GameObject.Instantiate(BossData);
                // Rank keys arrive as strings; Convert.ToInt32 throws on a key that is not a
                // number.
                int rankid = Convert.ToInt32(rank.Key);
                // The guild's funds are passed as the energy that the card's bar measures against
                // the rank's cost.
                dataObj.GetComponent<UI_SummonData>().Init(this, rankid, rank.Value, mGuildInfo.funds, currentrank, cdtimestamp);
                dataObj.transform.SetParent(BossContent, false);
                // Dictionary.Add throws if two ranks share a boss id, so the reply must give each
                // rank a distinct boss.
                mBossList.Add(rank.Value.bossid, dataObj);
                mSummonList.Add(rank.Value.bossid, rank.Value);
                mSummonListRankToBoss[rank.Key] = rank.Value.bossid;
                
                // The rank's reward ids are copied into a RewardInfo so InitBoss can take them
                // after a summon.
                RewardInfo rewardinfo = new RewardInfo();
                rewardinfo.luckypick = rank.Value.luckypick;
                rewardinfo.turnup = rank.Value.turnup;
                rewardinfo.consolation = rank.Value.consolation;
                mRewardList.Add(rank.Value.bossid, rewardinfo);
            }
        }
    }

    void ClearAllBosses()
    {
        if (mBossList != null)
        {
            foreach (KeyValuePair<int, GameObject> boss in mBossList)
            {
                Destroy(boss.Value);
            }
            mBossList.Clear();
        }
    }

    public void OnSummonButton(string rankid)
    {
        UIManager.StartHourglass(10f, false, null, true);
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("rankid", rankid);
        // The lambda captures rankid so the callback can map the reply back to the cached rank.
        StartCoroutine(NetworkHandler.SendGuildWebRequest("guild/summonBoss", parameters, (object res) =>
        {
            OnSummonBossCB(res, rankid);
        }));
    }

    void OnSummonBossCB(object res, string rankid)
    {
        UIManager.StopHourglass();
        SummonBossResult result = ((JObject)res).ToObject<SummonBossResult>();

        if (result.result == 1)
        {
            //boss effect
            this.GetComponent<Animator>().Play("UI_SummonBossEffShow");

            mBossInfo = result.bossinfo;
            mMaxJoinCount = result.maxjoincount;
            mJoinCount = 0;
            // The kill count is looked up through the requested rank; the rewards and remaintitme
            // below are looked up by the returned boss id, which must be one of the listed bosses
            // or the lookups throw KeyNotFoundException.
            int bossid = mSummonListRankToBoss[rankid];
            mKilledCount = mSummonList[bossid].bosskillcount;
            // Passes 0 as the timestamp and the rank's remaintitme as challengetime, which the
            // card shows in minutes when the timestamp leaves no time.
            InitBoss(mBossInfo, mRewardList[mBossInfo.bossid], 0, mSummonCDTime, mSummonList[mBossInfo.bossid].remaintitme, mKilledCount);
        }
        else if (result.result == 2)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("family_NoAuthoriseSummonBoss"), true);
        }
        else if (result.result == 3)
        {
            // The required flag count comes from the cached rank and fills the "flag" parameter of
            // the message.
            int bossid = mSummonListRankToBoss[rankid];
            int requiredflag = mSummonList[bossid].flagrequire;
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("flag", requiredflag.ToString());
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("family_NoFlag", param), true);
        }
        else if (result.result == 4)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("family_NoEnoughEnergy"), true);
        }
        else if (result.result == 5)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("family_SummonInCD"), true);
        }
        else if (result.result == 6)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("family_BossAlreadySummon"), true);
        }
        else if (result.result == 7)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("family_BossRankTooHigh"), true);
        }
        else
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("family_SummonFailed"), true);
        }
    }

    public void OnRewardButton(int clearid, int hitid, string rankname)
    {
        RewardDialog.SetActive(true);
        RewardDialog.GetComponent<UI_SummonRewardDialog>().Init(clearid, hitid, rankname);
    }

    public void OnLeaderboardButton()
    {
        GetDamageList();
    }

    void GetDamageList()
    {
        UIManager.StartHourglass(10f, false, null, true);
        StartCoroutine(NetworkHandler.SendGuildWebRequest("guild/getdamagelist", OnGetDamageListCB));
    }

    void OnGetDamageListCB(object res)
    {
        UIManager.StopHourglass();
        GetDamageListResult result = ((JObject)res).ToObject<GetDamageListResult>();
        if (result.result == 1)
        {
            LeaderboardDialog.SetActive(true);
            LeaderboardDialog.GetComponent<UI_SummonLeaderboard>().Init(result.list);
        }
        else
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("family_GetDamageListFailed"), true);
        }
    }

    public void OnTeamButton()
    {
        // hp 0 means the boss is dead, so the team dialog is not opened.
        if (mBossInfo.hp == 0)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("family_BossDead"), true);
            return;
        }
        TeamDialog.SetActive(true);
        // The join counts come from the last boss list or summon reply; OnResetJoinCount can zero
        // mJoinCount.
        TeamDialog.GetComponent<UI_SummonTeamDialog>().Init(this, mJoinCount, mMaxJoinCount);
    }

    public void GotoBossFight(List<int> herolist)
    {
        mHeroListFight.Clear();
        StringBuilder strIndex = new StringBuilder();
        StringBuilder strID = new StringBuilder();
        StringBuilder strTS = new StringBuilder();

        // Negative entries are empty slots and are skipped, e.g. [3, -1, 7] sends index "3,7" with
        // the id and ts of heroes 3 and 7 in the same order.
        for (int i = 0; i < herolist.Count; ++i)
        {
            int index = herolist[i];
            if (index >= 0)
            {
                mHeroListFight.Add(index);
                strIndex.Append(index + ",");
                HeroStats hero = GameInfo.gPlayerInfo.GetHeroByIndex(index);
                strID.Append(hero.id + ",");
                strTS.Append(hero.ts + ",");
            }
        }
        // With no hero chosen, nothing is sent and the dialog stays open.
        if (mHeroListFight.Count == 0)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("family_Fight_NoHeroSelected", null), true);
            return;
        }

        TeamDialog.GetComponent<Animator>().Play("TeamSettingGoHide");

        UIManager.StartHourglass(10f, false, null, true);
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("index", strIndex.ToString().TrimEnd(','));
        parameters.Add("hid", strID.ToString().TrimEnd(','));
        parameters.Add("hts", strTS.ToString().TrimEnd(','));
        // Invariant culture keeps a dot as the decimal separator whatever the device locale.
        parameters.Add("lng", GameInfo.gLocalPlayer.Longitude.ToString(CultureInfo.InvariantCulture));
        parameters.Add("lat", GameInfo.gLocalPlayer.Latitude.ToString(CultureInfo.InvariantCulture));
        StartCoroutine(NetworkHandler.SendGuildWebRequest("guild/joinfight", parameters, OnGotoBossFightCB));
    }

    void OnGotoBossFightCB(object res)
    {
        UIManager.StopHourglass();
        GotoBossFightResult result = ((JObject)res).ToObject<GotoBossFightResult>();
        if (result.result == 1)
        {
            // mJoinFight, mBossInfo and mHeroListFight are what OnDisable checks before it opens
            // the fight window.
            mJoinFight = true;
            mBossInfo = result.bossinfo;
            GotoFight.SetActive(true);
            this.GetComponent<Animator>().Play("UI_Close_Fight_SummonBoss");
        }
        else // result fail
        {
            // Clearing the chosen heroes makes OnDisable skip the fight window after a failed
            // join.
            mHeroListFight.Clear();
            if (result.result == 2)
            {
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("family_BossNotExist"), true);
            }
            else if (result.result == 3)
            {
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("family_ReachMaxFight"), true);
            }
            else
            {
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("family_GotoFightFailed"), true);
            }
        }
    }

    /// <summary>
    /// Returns the boss's element type from the repository, or 0 when there is no boss or no entry;
    /// UI_SummonHeroData treats 0 as no element and hides its markers.
    /// </summary>
    public int GetSummonBossElement()
    {
        if (mBossInfo != null)
        {
            FamilyBossJson entry = FamilyRepo.GetBossById(mBossInfo.serialid);
            return entry == null ? 0 : (int)entry.type;
        }
        return 0;
    }

    void OnDisable()
    {
        foreach (KeyValuePair<int, GameObject> boss in mBossList)
        {
            Destroy(boss.Value);
        }

        UIWindow uiWindow = GetComponent<UIWindow>();
        // The fight window opens only after a successful join that still has a boss and at least
        // one hero; the callback hands it the kept heroes and boss.
        if (mJoinFight && mBossInfo != null && mHeroListFight.Count > 0)
        {
            UIManager.OpenWindow(WindowTypes.FamilyBossFight, (GameObject window) =>
            {
                window.GetComponent<BossFIGHTStarter>().InitFamilyBossFight(mHeroListFight, mBossInfo);
            });
            uiWindow.OnClosing();
            uiWindow.ShowCanvas(true);
        }
        else
        {
            uiWindow.OnClosing();
        }
    }

    public void LogoutGuild()
    {
        UIManager.StartHourglass(10f, false, null, true);
        // Started on the shared Coroutiner instead of this window, so the request keeps running if
        // this window is deactivated.
        MonoSingleton<Coroutiner>.Instance.StartCoroutine(NetworkHandler.SendWebRequest("guild/leave-guild", GameInfo.OnLeaveGuildCB));
    }

    public void OnHelpButton()
    {
        TutorialController.ShowTips("UI_SummonBoss");
    }

    /// <summary>
    /// Zeroes the join count that the next team dialog is opened with.
    /// </summary>
    public void OnResetJoinCount()
    {
        mJoinCount = 0;
    }
}
