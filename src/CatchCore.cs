using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using Obsanex.JsonContracts;
using Zallevex.Common;
using Zallevex.JsonContractor;
using Zallevex.Repository;

/// <summary>
/// The AR catch scene: meets a wild hero (or the world boss's hero) and throws balls at it until it
/// is caught or gone; and the world boss fight, where the buddy hero and the player's missiles
/// fight the boss. The scene root (coreGameObject) is active only while one of them runs.
/// </summary>
public class CatchCore : MonoBehaviour
{
    public enum Score
    {
        Miss,
        Nice,
        Great,
        Excellent,
    }

    public static CatchCore instance;

    public const int BOSS_CHI_MAX = 100;
    public const int HERO_CHI_MAX = 5;
    public static readonly int[] BallIds = { 11, 12, 13, 14 };
    public static readonly int[] ResurrectionIds = { 19, 20 };

    [Header("Scene")]
    public GameObject coreGameObject;
    public Transform hunterTransform;
    public Camera webCamera;
    public WebCamera ARController;
    public Director director;
    public Launcher launcher;
    public MonsterController monsterController;
    public GameObject eff_HeroCatch;
    public float fireBallPower = 10f;
    public float fireBallElevation = 30f;

    [Header("UI")]
    public Text Text_HeroNameandCP;
    public GameObject HeroPoint_L;
    public GameObject HeroPoint_R;
    public GameObject Toggle_AR;
    public GameObject Button_Leave;
    public GameObject gameControl;
    public GameObject catchMessage;
    public GameObject firstRemindTips;
    public HitText hitText;
    public RadialShortcut radialShortcut;
    public HeroRewardWindow heroRewardWindow;
    public WorldBossFightWindow worldbossFightWindow;

    [NonSerialized] public bool active;
    [NonSerialized] public bool ar_enabled;
    [NonSerialized] public bool fightboss;
    [NonSerialized] public bool fighttimeout;
    [NonSerialized] public bool herodead;
    [NonSerialized] public bool herosupport;
    [NonSerialized] public bool worldbossdead;
    [NonSerialized] public bool photoShoot;
    [NonSerialized] public bool firstremind;
    [NonSerialized] public int bulletItemID;
    [NonSerialized] public int worldbossenergy;
    [NonSerialized] public WorldBossStatsJson bossStats;
    [NonSerialized] public HeroStats buddyherostats;

    string unitId;
    Score lastScore;
    HeroStats catchHeroStats;
    long buffTimestamp;

    // world boss fight
    WorldBossJson schedule;
    int enterId;
    int heroIndex;
    int bossHp;
    int updateInterval;
    int localDamage;
    int unsentDamage;
    int combo;
    int maxCombo;
    int excellentCount;
    int niceCount;
    int goodCount;
    int heroChi;
    int rank;
    bool healing;

    void Awake()
    {
        instance = this;
        Toggle_AR.GetComponent<Toggle>().onValueChanged.AddListener((bool enabled) => { ar_enabled = enabled; });
        coreGameObject.SetActive(false);
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    /// <summary>
    /// Shows the scene with the catch UI hidden; the UI comes once the monster is found.
    /// </summary>
    void Begin(bool boss)
    {
        active = true;
        fightboss = boss;
        fighttimeout = herodead = herosupport = worldbossdead = photoShoot = false;
        firstremind = false;
        worldbossenergy = 0;
        ar_enabled = GameSettings.CatchAREnabled;
        Toggle_AR.GetComponent<Toggle>().isOn = ar_enabled;

        ShowHeroNameAndCP(false);
        HeroPoint_L.SetActive(false);
        HeroPoint_R.SetActive(false);
        Toggle_AR.SetActive(false);
        Button_Leave.transform.parent.gameObject.SetActive(false);
        gameControl.SetActive(false);
        catchMessage.SetActive(false);
        firstRemindTips.SetActive(false);
        heroRewardWindow.gameObject.SetActive(false);
        worldbossFightWindow.gameObject.SetActive(false);

        coreGameObject.SetActive(true);
        ARController.StartAR();
    }

    /// <summary>
    /// Meets the hero of this spawn (a map spawn or the world boss's hero) and spawns it.
    /// </summary>
    public void StartCatch(string unitId)
    {
        Begin(false);
        this.unitId = unitId;
        bulletItemID = FirstBall();

        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("unitid", unitId);
        UIManager.StartHourglass(10f);
        StartCoroutine(NetworkHandler.SendWebRequest("hero/meet", param, OnMeetHeroCB));
    }

    void OnMeetHeroCB(object res)
    {
        UIManager.StopHourglass();

        MeetHeroResult result = ((JObject)res).ToObject<MeetHeroResult>();
        if (result.result != 1)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("catch_HeroGone"));
            StopCatch();
            return;
        }

        monsterController.Init(unitId, result.id, result.lv, result.cp, GameInfo.gPlayerInfo.level);
    }

    /// <summary>
    /// The first ball the player holds; the first kind when none is left.
    /// </summary>
    int FirstBall()
    {
        foreach (int id in BallIds)
        {
            if (GameInfo.gPlayerInfo.GetItemCount(id) > 0)
                return id;
        }
        return BallIds[0];
    }

    /// <summary>
    /// The monster is in view: the catch UI appears and the launcher is loaded.
    /// </summary>
    public void OnDirectFindMonster()
    {
        ShowHeroNameAndCP(!fightboss);
        monsterController.HeroLock.gameObject.SetActive(monsterController.CanShowFlak());
        HeroPoint_L.SetActive(true);
        HeroPoint_R.SetActive(true);
        Toggle_AR.SetActive(true);
        Button_Leave.transform.parent.gameObject.SetActive(true);
        gameControl.SetActive(true);
        ShowCatchMessage(!fightboss);
        if (fightboss)
            monsterController.monster.GetComponent<WorldBossData>().ShowCurrentStep(true);
        radialShortcut.CheckOpen();

        InitLauncher();
    }

    /// <summary>
    /// The tips before a world boss fight; the boss waits until they are gone.
    /// </summary>
    public IEnumerator FirstRemind()
    {
        firstremind = true;
        firstRemindTips.SetActive(true);
        yield return new WaitForSeconds(3f);
        firstRemindTips.SetActive(false);
        firstremind = false;
    }

    public void InitLauncher()
    {
        launcher.Load(bulletItemID);
    }

    public void SetCameraHeight(float height)
    {
        Vector3 pos = hunterTransform.localPosition;
        hunterTransform.localPosition = new Vector3(pos.x, height, pos.z);
    }

    /// <summary>
    /// The player's throw (the swipe of gameControl); accuracy is how well it aimed, 0 to 1.
    /// </summary>
    public void Throw(float accuracy)
    {
        if (!active || !gameControl.activeSelf || launcher.bullet.IsFlying() || monsterController.shottarget == null)
            return;

        if (!fightboss && GameInfo.gPlayerInfo.GetItemCount(bulletItemID) <= 0)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("catch_NoBall"));
            return;
        }

        ShowCatchMessage(false);
        launcher.Shoot(monsterController.shottarget, accuracy);
    }

    public void OnBulletHit()
    {
        Score score = monsterController.flak.GetScore();
        hitText.Show(score);
        monsterController.OnHit();

        if (fightboss)
            BossHit(score);
        else
            CatchHit(score);
    }

    public void OnBulletMissed()
    {
        hitText.Show(Score.Miss);
        monsterController.OnHitFailed();
        if (fightboss)
        {
            combo = 0;
            worldbossFightWindow.SetComboCount(combo);
        }
        StartCoroutine(Reload(1f));
    }

    IEnumerator Reload(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (active)
        {
            InitLauncher();
            monsterController.HeroLock.gameObject.SetActive(monsterController.CanShowFlak());
        }
    }

    void CatchHit(Score score)
    {
        lastScore = score;
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("unitid", unitId);
        param.Add("itemid", bulletItemID.ToString());
        param.Add("score", ((int)score).ToString());
        UIManager.StartHourglass(10f);
        StartCoroutine(NetworkHandler.SendWebRequest("hero/hit", param, OnHitHeroCB));
    }

    void OnHitHeroCB(object res)
    {
        UIManager.StopHourglass();

        HitHeroResult result = ((JObject)res).ToObject<HitHeroResult>();
        result.CorrectParse();
        GameInfo.gPlayerInfo.UpdateItemCount(result.itemid, result.remnants);
        StartCoroutine(CatchResult(result, lastScore));
    }

    /// <summary>
    /// The monster is drawn into the ball; caught, it shows the reward, else it breaks free and
    /// may run away (by its flee rate).
    /// </summary>
    IEnumerator CatchResult(HitHeroResult result, Score score)
    {
        monsterController.OnRein();
        yield return new WaitForSeconds(2f);

        if (result.IsGotcha())
        {
            monsterController.Release(false);
            yield return new WaitForSeconds(2f);

            catchHeroStats = result.hero;
            GameInfo.gPlayerInfo.AddHero(result.hero, true);
            GameInfo.gPlayerInfo.UpdateDust(GameInfo.gPlayerInfo.GetDust() + result.startdust_real);
            GameInfo.gPlayerInfo.AddCandy(HeroRepo.GetHeroById(result.hero.id).evolveitemid, result.candy_real);
            RemoveSpawnHero();
            if (unitId == GameInfo.gPlayerInfo.wbunitid)
            {
                // The boss's hero is caught: its catch chance is spent and the HUD's timer hides.
                GameInfo.gPlayerInfo.wbunitid = null;
                GameInfo.gPlayerInfo.wbcatchtimestamp = 0;
                UIManager.UIHud.WBCatchTimer.StartTimer();
            }
            int bonus = (int)score * 10;
            GameInfo.gPlayerInfo.AddXPGain(result.getxp_real + bonus);

            gameControl.SetActive(false);
            heroRewardWindow.gameObject.SetActive(true);
            heroRewardWindow.transform.localScale = Vector3.one;
            heroRewardWindow.SetReward((int)HeroRepo.GetHeroById(result.hero.id).rarity,
                                       result.startdust_real,
                                       result.candy_real,
                                       result.getxp_real,
                                       bonus,
                                       result.getxp_real + bonus,
                                       GUILocalizationRepo.GetLocalizedString("catch_" + score.ToString()),
                                       0);
        }
        else
        {
            monsterController.Release(true);
            yield return new WaitForSeconds(1f);
            monsterController.Reset();

            if (UnityEngine.Random.value < monsterController.data.fleerate)
                monsterController.FleeThenLeave();
            else
            {
                ShowHeroNameAndCP(true);
                StartCoroutine(Reload(0f));
            }
        }
    }

    public HeroStats GetCatchHeroStats()
    {
        return catchHeroStats;
    }

    public void ShowHeroNameAndCP(bool show)
    {
        Text_HeroNameandCP.gameObject.SetActive(show);
    }

    public void ShowCatchMessage(bool show)
    {
        catchMessage.SetActive(show);
    }

    /// <summary>
    /// The hero caught or run away is gone from the map too.
    /// </summary>
    public void RemoveSpawnHero()
    {
        if (unitId == GameInfo.gPlayerInfo.wbunitid)
            GameInfo.gCombat.mEntitySystem.RemoveWorldBossDirectly(unitId);
        else
        {
            GameInfo.gCombat.mEntitySystem.RemoveSightness(unitId);
            GameInfo.gCombat.mEntitySystem.RemoveHeroDirectly(unitId);
            GameInfo.gCombat.mEntitySystem.ReorderSightness();
        }
    }

    public void OnClickLeave()
    {
        if (fightboss)
            LeaveFight();
        else
            StopCatch();
    }

    /// <summary>
    /// Ends the catch or the fight and closes the catch window.
    /// </summary>
    public void StopCatch()
    {
        StopAllCoroutines();
        active = false;
        fightboss = false;
        monsterController.CleanUp();
        ARController.StopAR();
        coreGameObject.SetActive(false);

        GameObject window = UIManager.GetWindowGameObject(WindowTypes.HeroCatch);
        if (window != null)
            window.GetComponent<UIWindow>().closeButton.onClick.Invoke();
    }

    public void StopScreenShot()
    {
        photoShoot = false;
        gameControl.SetActive(true);
        monsterController.HeroLock.gameObject.SetActive(monsterController.CanShowFlak());
    }

    public void SetLauncherBullet(int itemId, int count)
    {
        bulletItemID = itemId;
        InitLauncher();
        monsterController.OnChangeBullet();
        radialShortcut.CheckOpen();
    }

    /// <summary>
    /// An item bought from the shop during the catch may be thrown at once.
    /// </summary>
    public void BuyItem(int itemId, int count)
    {
        if (!active)
            return;

        if (itemId == bulletItemID)
            InitLauncher();
        radialShortcut.CheckOpen();
    }

    public bool HasBuff()
    {
        return ClientUtils.GetTimeLeft(buffTimestamp) > 0;
    }

    /// <summary>
    /// Uses a catch item (the mating net) on the monster; its buff lasts until the server's time.
    /// </summary>
    public void UseCatchItem(int itemId)
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("itemid", itemId.ToString());
        UIManager.StartHourglass(10f);
        StartCoroutine(NetworkHandler.SendWebRequest("item/use", param, (res) =>
        {
            UIManager.StopHourglass();
            UseItem result = ((JObject)res).ToObject<UseItem>();
            if (result.result != 1)
            {
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("use_item_failed"));
                return;
            }
            buffTimestamp = result.timestamp;
            GameInfo.gPlayerInfo.UpdateItemCount(itemId, GameInfo.gPlayerInfo.GetItemCount(itemId) - 1);
            monsterController.OnMakeLove();
            radialShortcut.CheckOpen();
        }));
    }

    // ---- world boss fight ----

    /// <summary>
    /// Joins the boss of this schedule and position with the hero at heroIndex as buddy.
    /// </summary>
    public void StartBossFight(int scheduleId, int enterId, int heroIndex)
    {
        Begin(true);
        this.enterId = enterId;
        this.heroIndex = heroIndex;
        schedule = WorldBossRepo.GetWorldBossScheduleByID(scheduleId);
        bossStats = WorldBossRepo.GetWorldBossStatsByHeroID(schedule.heroid);
        buddyherostats = GameInfo.gPlayerInfo.GetHeroByIndex(heroIndex);
        bulletItemID = Bullet.MISSILE_ITEM_ID;
        localDamage = unsentDamage = combo = maxCombo = excellentCount = niceCount = goodCount = heroChi = rank = 0;
        healing = false;

        UIManager.StartHourglass(10f);
        StartCoroutine(NetworkHandler.SendWebRequest("worldboss/startfight", BossParams(), OnStartFightCB));
    }

    Dictionary<string, string> BossParams()
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("scheduleid", schedule.scheduleid.ToString());
        param.Add("pos", enterId.ToString());
        return param;
    }

    void OnStartFightCB(object res)
    {
        UIManager.StopHourglass();

        WorldBossStartFight result = ((JObject)res).ToObject<WorldBossStartFight>();
        if (result.result != 1)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("wb_fightfailed"));
            StopCatch();
            return;
        }

        bossHp = result.bossinfo.hp;
        updateInterval = result.updinterval;
        worldbossFightWindow.gameObject.SetActive(true);
        worldbossFightWindow.Init(schedule, bossStats, buddyherostats, result.bossinfo, 0);
        monsterController.Init(schedule.heroid);
        StartCoroutine(BattleUpdate());
    }

    /// <summary>
    /// Every update interval the damage done since the last report is sent; the answer carries
    /// the boss hp after everyone's hits. The fight times out at the schedule's end.
    /// </summary>
    IEnumerator BattleUpdate()
    {
        DateTime end = DateTime.Today + new TimeSpan(schedule.timestop, schedule.timestopmin, 0);
        while (fightboss && !worldbossdead && !fighttimeout)
        {
            yield return new WaitForSeconds(Mathf.Max(1, updateInterval));
            SendDamage();
            if (DateTime.Now >= end)
            {
                fighttimeout = true;
                EndBossFight();
            }
        }
    }

    void SendDamage()
    {
        StartCoroutine(DamageReport());
    }

    IEnumerator DamageReport()
    {
        Dictionary<string, string> param = BossParams();
        param.Add("damage", unsentDamage.ToString());
        unsentDamage = 0;
        return NetworkHandler.SendWebRequest("worldboss/update", param, OnBattleUpdateCB);
    }

    void OnBattleUpdateCB(object res)
    {
        WorldBossBattleUpdate result = ((JObject)res).ToObject<WorldBossBattleUpdate>();
        if (result.result != 1 || !fightboss || worldbossdead)
            return;

        // Hits by the other players move the bar too.
        int others = bossHp - result.bossinfo.hp;
        if (others > 0)
            worldbossFightWindow.DamageWorldBoss(others, true);
        bossHp = result.bossinfo.hp;
        if (bossHp <= 0)
            BossDead();
    }

    /// <summary>
    /// A missile does the buddy's attack scaled by the hit's score, doubled while the boss is
    /// weak. Losing a whole hp bar sends the boss into its violent phase.
    /// </summary>
    void BossHit(Score score)
    {
        combo++;
        maxCombo = Mathf.Max(maxCombo, combo);
        worldbossFightWindow.SetComboCount(combo);
        if (score == Score.Excellent) excellentCount++;
        else if (score == Score.Great) niceCount++;
        else goodCount++;

        int damage = Mathf.Max(1, buddyherostats.cp / 10) * (int)score;
        if (monsterController.action == MonsterController.ActionState.Weak)
            damage *= 2;
        DamageBoss(damage);
        StartCoroutine(Reload(0.5f));
    }

    void DamageBoss(int damage)
    {
        localDamage += damage;
        unsentDamage += damage;
        bossHp = Mathf.Max(0, bossHp - damage);
        bool bar_lost = worldbossFightWindow.DamageWorldBoss(damage, false);

        if (bossHp == 0)
            BossDead();
        else if (bar_lost)
            monsterController.Violent();
    }

    void BossDead()
    {
        if (worldbossdead)
            return;
        worldbossdead = true;
        monsterController.Dead();
        EndBossFight();
    }

    /// <summary>
    /// The last damage is reported, then the damage list gives the rank for the results.
    /// </summary>
    void EndBossFight()
    {
        gameControl.SetActive(false);
        StartCoroutine(LastReport());
    }

    IEnumerator LastReport()
    {
        yield return StartCoroutine(DamageReport());
        yield return StartCoroutine(NetworkHandler.SendWebRequest("worldboss/getdamagelist", BossParams(), OnDamageListCB));
    }

    void OnDamageListCB(object res)
    {
        WorldBossDamageList list = ((JObject)res).ToObject<WorldBossDamageList>();
        list.CorrectParse();

        rank = 0;
        for (int i = 0; i < list.list.Count; i++)
        {
            if (list.list[i].nickName == GameInfo.gPlayerInfo.nickname)
            {
                rank = i + 1;
                break;
            }
        }

        worldbossFightWindow.ShowTranscripts(excellentCount, niceCount, goodCount, maxCombo, rank, list.real_selfdmg, localDamage, worldbossdead);
        worldbossFightWindow.InitLeaderBoard(list, rank, localDamage);
        if (CanCatchWorldBoss())
            StartCoroutine(NetworkHandler.SendWebRequest("users/userinfo", OnCatchChanceCB));
    }

    /// <summary>
    /// The catch chance of the fallen boss comes in the player's info; the map's HUD counts it down.
    /// </summary>
    void OnCatchChanceCB(object res)
    {
        PlayerInfo info = ((JObject)res).ToObject<PlayerInfo>();
        GameInfo.gPlayerInfo.wbunitid = info.wbunitid;
        GameInfo.gPlayerInfo.wbcatchtimestamp = info.wbcatchtimestamp;
        UIManager.UIHud.WBCatchTimer.StartTimer();
        UIManager.UIHud.WBCatchTimer.gameObject.SetActive(true);
    }

    /// <summary>
    /// The players ranked within the boss's catch count may catch its hero.
    /// </summary>
    public bool CanCatchWorldBoss()
    {
        return worldbossdead && rank > 0 && rank <= bossStats.catchbosscount;
    }

    public void WinNextStep()
    {
        worldbossFightWindow.OpenLeaderBoard();
    }

    public void LeaveFight()
    {
        if (unsentDamage > 0)
            SendDamage();
        StopCatch();
    }

    public void AddWorldBossEnergy(int energy)
    {
        worldbossenergy = Mathf.Clamp(worldbossenergy + energy, 0, BOSS_CHI_MAX);
        worldbossFightWindow.SetBossChi(worldbossenergy);
    }

    /// <summary>
    /// The boss's attack hits the buddy hero: the skill's damage scaled by the boss's attack; each
    /// hit taken fills the hero's chi by one.
    /// </summary>
    public void HeroResistingAttack(MonsterSkillsJson skill)
    {
        if (herodead)
            return;

        int damage = Mathf.Max(1, skill.damage * bossStats.attack / 100);
        buddyherostats.hp = Mathf.Max(0, buddyherostats.hp - damage);
        worldbossFightWindow.SetHeroHp(buddyherostats.hp, buddyherostats.hpMax);

        heroChi = Mathf.Min(HERO_CHI_MAX, heroChi + 1);
        worldbossFightWindow.SetHeroChi(heroChi, HERO_CHI_MAX);

        if (buddyherostats.hp == 0)
            herodead = true;
    }

    public void OnHeroDead()
    {
        worldbossFightWindow.ShowHeroDeadWindow();
    }

    /// <summary>
    /// The skill button: with full chi the buddy casts its special skill.
    /// </summary>
    public void HeroSupport()
    {
        if (!herodead && heroChi >= HERO_CHI_MAX)
            herosupport = true;
    }

    public void OnHeroSupport()
    {
        herosupport = false;
        heroChi = 0;
        worldbossFightWindow.SetHeroChi(heroChi, HERO_CHI_MAX);

        MonsterSkillsJson skill = HeroRepo.GetSkillById(buddyherostats.sk.spid);
        DamageBoss(Mathf.Max(1, skill.damage * buddyherostats.cp / 100));
    }

    /// <summary>
    /// With auto heal on, a potion is used once the hero falls to the set percentage of its hp.
    /// </summary>
    public void AutoHealHero()
    {
        if (!GameSettings.WorldBossAutoHealHeroEnabled || healing || herodead)
            return;
        if (buddyherostats.hp * 100 > buddyherostats.hpMax * GameSettings.WorldBossHealPercentHeroVal)
            return;

        foreach (ItemJson potion in GameRepo.ItemFactory.GetItemsByItemType(ItemType.Potion))
        {
            if (GameInfo.gPlayerInfo.GetItemCount(potion.itemid) > 0)
            {
                PlayerHealHero(potion.itemid);
                return;
            }
        }
    }

    public void PlayerHealHero(int itemId)
    {
        HealHero(itemId);
    }

    public void ResurrectHero()
    {
        foreach (int itemId in ResurrectionIds)
        {
            if (GameInfo.gPlayerInfo.GetItemCount(itemId) > 0)
            {
                HealHero(itemId);
                return;
            }
        }
    }

    /// <summary>
    /// A potion or a resurrection item on the buddy; the server answers its new hp.
    /// </summary>
    void HealHero(int itemId)
    {
        healing = true;
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("itemid", itemId.ToString());
        param.Add("index", heroIndex.ToString());
        StartCoroutine(NetworkHandler.SendWebRequest("worldboss/healhero", param, (res) =>
        {
            healing = false;
            HealItem result = ((JObject)res).ToObject<HealItem>();
            if (result.result != 1)
            {
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("use_item_failed"));
                return;
            }

            GameInfo.gPlayerInfo.UpdateItemCount(itemId, GameInfo.gPlayerInfo.GetItemCount(itemId) - 1);
            buddyherostats.hp = result.hp;
            worldbossFightWindow.SetHeroHp(buddyherostats.hp, buddyherostats.hpMax);
            if (herodead && result.hp > 0)
                herodead = false;
            else
                monsterController.PlayHeroEffect("heal");
            radialShortcut.CheckOpen();
        }));
    }
}
