/*
 * Runs the world-boss fight HUD and its end-of-fight dialogs. Init resets the dialogs and fills
 * the boss and hero bars from the schedule, boss stats and boss info. Other code then drives it
 * through DamageWorldBoss, the HP and chi setters, SetComboCount and ShowHeroDeadWindow, and
 * finishes with ShowTranscripts and InitLeaderBoard. Boss health is drawn as bossHpBarCount
 * stacked bars of equal size, which SetBossCurrentHp turns into a bar count, colours and fill. Two
 * once-a-second InvokeRepeating timers run: OnFightInterval counts down to the schedule's end, and
 * OnCooldown forces leaving after the death dialog; OnDisable cancels both and destroys spawned
 * leaderboard rows.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class WorldBossFightWindow : BaseWindowBehaviour
{
    public GameObject GameObject_root_WorldBoss;
    public GameObject FakeDialog_HeroDeath;
    public GameObject FakeDialog_Win;
    public GameObject FakeDialog_LeaderBoard_DEFAULTOFF;
    public Sprite BossWin;
    public Sprite TimeOut;
    public Image WinImage;
    public GameObject PotionNotEnough;
    public Button Button_Resurrection;
    public Text Text26_UseResurrectionItem;
    public Text Text_LeaveFightReciprocal;
    public Text Text_BossName;
    public UI_ProgressBarC ProgressBarFill_BossHpBar;
    public UI_ProgressBarC ProgressBarFill_BossMPBar;
    public FIGHTBar Fullbar_FightTime;
    public Image Image_BossHpBarTop;
    public Image Image_BossHpBarBottom;
    public Text Text_BarValue;
    public Text Text_TotalDamage;
    public GameObject ComboTextGameObject;
    public Text Text_ComboTextValue;
    public Button Button_Skill;
    public Text Text_HeroName;
    public UI_ProgressBarC ProgressBarFill_HeroHP;
    public UI_ProgressBarC ProgressBarFill_HeroMP;
    public Text Text_ExcellentHitValue;
    public Text Text_NiceHitValue;
    public Text Text_GoodHitValue;
    public Text Text_TopComboValue;
    public Text Text_TotalDamageValue;
    public Text Text26WinResultsText;
    public GameObject rankLabelGameObject;
    public Text Text_RankValue;
    public Animator TotalDamage;
    public Animator BossHPBar;
    public Animator ComboText;
    public Animator Fake_DialogWin;
    public GameObject leaderboardData;
    public GameObject NoRankData;
    public Transform leaderboardContent;
    public Transform leaderboardSelfContent;

    /// <summary>
    /// Created in Init; OnDisable iterates it, so Init must have run before the window is first
    /// disabled.
    /// </summary>
    private List<GameObject> leaderboardItems;
    /// <summary>
    /// Running animation handles, kept so a new value can stop the previous animation on the same
    /// bar.
    /// </summary>
    private Coroutine bossMPBarCoroutine;
    private Coroutine heroHPBarCoroutine;
    private Coroutine heroMPBarCoroutine;
    private Obsanex.JsonContracts.WorldBossStatsJson bossStats;
    private Zallevex.JsonContractor.HeroStats heroStats;
    /// <summary>
    /// Starts from last_total_damage and grows only with hits that did not come from the server.
    /// </summary>
    private int totalDamage;
    /// <summary>
    /// Hit points left over after splitting the boss's maximum into equal bars; Init removes them
    /// from the current HP so the bars divide evenly.
    /// </summary>
    private int remainderHp;
    /// <summary>
    /// Full length of today's fight window in seconds; fightDurationSeconds is the part still
    /// remaining.
    /// </summary>
    private int fightSeconds;
    private int fightDurationSeconds;
    /// <summary>
    /// Bars that still hold HP; SetBossCurrentHp compares against it to report when a bar empties.
    /// </summary>
    private int currentHpBarCount;
    private bool arEnabled;
    private bool canCastSkill;
    private Obsanex.JsonContracts.WorldBossJson schduleData;
    /// <summary>
    /// Seconds shown on the death dialog before OnCooldown leaves the fight.
    /// </summary>
    private int cooldownTimes = 10;
    /// <summary>
    /// Divisor for the per-bar HP and modulus for colour lookup, so bossHpBarColor needs at least
    /// this many entries.
    /// </summary>
    public int bossHpBarCount = 3;
    /// <summary>
    /// Indexed by barIndex modulo bossHpBarCount; the top image takes that entry and the bottom
    /// image the next one.
    /// </summary>
    public List<Color> bossHpBarColor = new List<Color> {
        new Color(0, 1f, 33 / 255f),
        new Color(255, 255, 255),
        new Color(255, 0f, 0f)
    };
    /// <summary>
    /// Bars already emptied (bossHpBarCount minus bars remaining); -1 until the first
    /// SetBossCurrentHp.
    /// </summary>
    private int barIndex = -1;
    /// <summary>
    /// HP per bar, set in Init to the boss's maximum HP divided by bossHpBarCount.
    /// </summary>
    private int barHpAmount = 1;
    /// <summary>
    /// Boss HP as tracked by this window, with the remainder removed; DamageWorldBoss lowers it and
    /// floors it at 0.
    /// </summary>
    private int currentHp = 1;


    /// <summary>
    /// The hero HP bar starts full at 100 of 100 until Init supplies real values.
    /// </summary>
    private void Awake()
    {
        this.ProgressBarFill_HeroHP.Max = 100;
        this.ProgressBarFill_HeroHP.Value = 100;
    }

    /// <summary>
    /// Example: boss maximum 1000 with 3 bars gives 333 HP per bar and a remainder of 1. A boss at
    /// 800 HP is then tracked as 799, shown as three bars with the top one partly filled.
    /// </summary>
    public void Init (Obsanex.JsonContracts.WorldBossJson schdule, Obsanex.JsonContracts.WorldBossStatsJson boss_stats, Zallevex.JsonContractor.HeroStats hero_stats, Zallevex.JsonContractor.WorldBossInfo boss_info,int last_total_damage)
    {
        schduleData = schdule;
        leaderboardItems = new List<GameObject>();
        ShowWorldBossUI(true);
        FakeDialog_HeroDeath.SetActive(false);
        FakeDialog_Win.SetActive(false);
        FakeDialog_LeaderBoard_DEFAULTOFF.SetActive(false);
        this.bossStats = boss_stats;
        this.heroStats = hero_stats;
        this.currentHp = boss_info.hp;
        this.totalDamage = last_total_damage;
        this.Text_TotalDamage.text = this.totalDamage.ToString();
        this.Text_BossName.text = this.bossStats.localizedname;
        this.currentHpBarCount = barHpAmount = boss_stats.hp / bossHpBarCount;
        this.remainderHp = boss_stats.hp % bossHpBarCount;
        // The remainder is removed only when the boss has at least that much HP, so currentHp
        // cannot go negative here.
        if (boss_info.hp >= this.remainderHp)
            this.currentHp -= this.remainderHp;
        Image_BossHpBarBottom.fillAmount = 1;
        // The top image becomes the driven bar; SetBossCurrentHp switches to the bottom image on
        // the last bar.
        ProgressBarFill_BossHpBar.BarImage = Image_BossHpBarTop;
        ProgressBarFill_BossHpBar.BarImage.color = bossHpBarColor[0];
        this.ProgressBarFill_BossHpBar.Max = 100;
        this.ProgressBarFill_BossHpBar.Value = 100;
        this.ProgressBarFill_BossMPBar.Value = 0;
        this.ProgressBarFill_HeroMP.Value = 0;
        this.Text_ComboTextValue.text = "0";
        // Falls back to the repository's localized name when the hero has no name of its own.
        this.Text_HeroName.text = string.IsNullOrEmpty(heroStats.name)?Zallevex.Repository.HeroRepo.GetHeroById(heroStats.id).localizedname: heroStats.name;
        SetBossCurrentHp(this.currentHp);
        this.SetHeroHp(this.heroStats.hp, this.heroStats.hpMax);

        // Starting chi at 0 leaves canCastSkill false and the skill button disabled.
        this.SetHeroChi(0, CatchCore.HERO_CHI_MAX);

        SetFightDuration();
    }

    /// <summary>
    /// Stops any animation already running for this bar so two coroutines never write the same bar,
    /// then stores the new handle back into the caller's field through ref.
    /// </summary>
    private void SetProgressBarValue (UI_ProgressBarC bar, ref Coroutine barUpdater, float val)
    {
        if (barUpdater != null)
        {
            StopCoroutine(barUpdater);
        }
        barUpdater = StartCoroutine(ProcessProgressBar(bar, barUpdater, val));
    }

    /// <summary>
    /// Eases the displayed value toward the target with smooth time 0.6 s and speed capped at 20
    /// per second, until within 0.01. Because of the cap, a move from 0 to 100 takes at least 5
    /// seconds.
    /// </summary>
    private IEnumerator ProcessProgressBar (UI_ProgressBarC bar, Coroutine barUpdater, float val)
    {
        var currentVal = bar.Value;
        var currentSpeed = 0f;

        var smoothTime = 0.6f;
        var maxSpeed = 20f;

        while (Mathf.Abs(currentVal - val) > 0.01f)
        {
            currentVal = Mathf.SmoothDamp(currentVal, val, ref currentSpeed, smoothTime, maxSpeed, Time.deltaTime);
            bar.Value = currentVal;
            yield return null;
        }
        bar.Value = currentVal;
    }

    /// <summary>
    /// Builds today's start and end from the schedule's hours and minutes on the local clock.
    /// Outside the window the bar is emptied and no timer runs. Example: a 20:00–20:30 window at
    /// 20:10 gives fightSeconds 1800, 1200 remaining and a fill of about 0.667. Cancelling first
    /// keeps repeated calls from stacking timers.
    /// </summary>
    private void SetFightDuration ()
    {
        CancelInvoke("OnFightInterval");
        var now = DateTime.Now;

        var startTime = DateTime.Today + new TimeSpan(schduleData.timestart, schduleData.timestartmin, 0);
        var endTime = DateTime.Today + new TimeSpan(schduleData.timestop, schduleData.timestopmin, 0);

        if (now < startTime || now >= endTime)
        {
            this.Fullbar_FightTime.target_fill = 0;
            return;
        }
            

        fightSeconds = (int)(endTime - startTime).TotalSeconds;
        fightDurationSeconds = (int)(endTime - now).TotalSeconds;
        if (fightDurationSeconds > 0)
        {
            InvokeRepeating("OnFightInterval", 1, 1);
        }
        else
        {
            fightDurationSeconds = 0;
        }

        Fullbar_FightTime.target_fill = (float)fightDurationSeconds / fightSeconds;
    }

    /// <summary>
    /// On resume, the remaining time is recomputed from the clock rather than from the per-second
    /// countdown.
    /// </summary>
    private void OnApplicationPause (bool pause)
    {
        if (pause != true)
        {
            SetFightDuration();
        }
    }

    /// <summary>
    /// Fires once a second after a one-second delay, so 1200 remaining becomes 1199 and the fill
    /// about 0.666.
    /// </summary>
    private void OnFightInterval ()
    {
        fightDurationSeconds--;
        // The countdown stops at the window's end.
        if (fightDurationSeconds <= 0)
            CancelInvoke("OnFightInterval");
        Fullbar_FightTime.target_fill = (float)fightDurationSeconds / fightSeconds;
    }

    /// <summary>
    /// With positive server damage the text shows whether the boss can be caught. With none but
    /// local damage, it shows the same text and uses the local figure. With neither, it reports
    /// failure and shows 0. If the boss is not dead, the failure text and time-out sprite replace
    /// the text chosen earlier. The rank label appears only for a rank above 0.
    /// </summary>
    public void ShowTranscripts(int excellent_count, int nice_count, int good_count, int max_count, int rank, int damage,int local_damage, bool worldboss_dead)
    {
        if (damage <= 0) 
        {
            if (local_damage>0)
            {
                Text26WinResultsText.text = Zallevex.Repository.GUILocalizationRepo.GetLocalizedString(CatchCore.instance.CanCatchWorldBoss() ? "wb_rankcancatch" : "wb_rankcanntcatch");
                damage = local_damage;
            }
            else 
            {
                Text26WinResultsText.text = Zallevex.Repository.GUILocalizationRepo.GetLocalizedString("wb_fightfailed");
                damage = 0;
            }
        }
        else
        {
            Text26WinResultsText.text = Zallevex.Repository.GUILocalizationRepo.GetLocalizedString(CatchCore.instance.CanCatchWorldBoss() ? "wb_rankcancatch" : "wb_rankcanntcatch");
        }
        ShowWorldBossUI(false);
        if (worldboss_dead)
        {
            WinImage.sprite=BossWin;
        }
        else
        {
            Text26WinResultsText.text = Zallevex.Repository.GUILocalizationRepo.GetLocalizedString("wb_fightfailed");
            WinImage.sprite = TimeOut;
        }
        Text_ExcellentHitValue.text = excellent_count.ToString();
        Text_NiceHitValue.text = nice_count.ToString();
        Text_GoodHitValue.text = good_count.ToString();
        Text_TopComboValue.text = max_count.ToString();

        if (rank > 0)
        {
            Text_RankValue.text = rank.ToString();
            rankLabelGameObject.SetActive(true);
        }
        else
        {
            rankLabelGameObject.SetActive(false);
        }

        Text_TotalDamageValue.text = damage.ToString();
        FakeDialog_Win.SetActive(true);
        if (worldboss_dead)
        {
            Fake_DialogWin.Play("BossWinShow1");
        }
        else
        {
            Fake_DialogWin.Play("BossTimeOut");
        }
    }

    /// <summary>
    /// Sets the hero's HP bar at once, with no animation, unlike chi.
    /// </summary>
    public void SetHeroHp(int val, int max)
    {
        this.ProgressBarFill_HeroHP.Max = max;
        this.ProgressBarFill_HeroHP.Value = val;
    }

    /// <summary>
    /// Max is set at once while the value animates. The skill unlocks only when chi is full and
    /// nonzero: 100 of 100 enables it, while 99 of 100 and 0 of 0 do not.
    /// </summary>
    public void SetHeroChi(int val, int max)
    {
        this.ProgressBarFill_HeroMP.Max = max;
        SetProgressBarValue(ProgressBarFill_HeroMP, ref heroMPBarCoroutine, val);
        this.canCastSkill = val > 0 && val == max;
        this.Button_Skill.interactable = this.canCastSkill;
    }

    public void SetBossChi(int val)
    {
        SetProgressBarValue(ProgressBarFill_BossMPBar, ref bossMPBarCoroutine, val);
    }

    /// <summary>
    /// Fill of the current bar on the 0–100 scale set in Init, truncated; it is not the boss's
    /// total HP, and reads 1 once the boss is at 0.
    /// </summary>
    public int hprate
    {
        get
        {
            return (int)ProgressBarFill_BossHpBar.Value;
        }
    }

    /// <summary>
    /// Server-reported damage lowers the boss's HP but is not added to totalDamage. Returns whether
    /// a whole bar emptied.
    /// </summary>
    public bool DamageWorldBoss(int damage, bool form_server)
    {
        if (!form_server) {
            this.totalDamage += damage;
            this.Text_TotalDamage.text = this.totalDamage.ToString();
        }

        this.TotalDamage.Play("TotalDamgeGetHit");
        if (CatchCore.instance.monsterController.action == MonsterController.ActionState.Weak)
        {
            this.BossHPBar.Play("BossHPBarGethITWeak_WB");
        }
        else {
            this.BossHPBar.Play("BossHpBarGethIT_WB");
        }
        this.currentHp -= damage;
        if (this.currentHp < 0)
            this.currentHp = 0;
        return SetBossCurrentHp(this.currentHp);
    }

    /// <summary>
    /// Bars remaining is hp divided by barHpAmount, rounded up. With 333 HP per bar and 3 bars: 799
    /// gives 3 bars (barIndex 0); 666 gives 2 and a full bar; 300 gives 1, which is the last bar; 0
    /// gives 0, and barIndex 3 still finds colours through the modulus.
    /// </summary>
    private bool SetBossCurrentHp(int hp)
    {
        bool changed = false;
        var idx = hp / barHpAmount;
        if (hp % barHpAmount > 0)
            ++idx;
        // A char plus a string concatenates, so 3 bars display as "x3".
        Text_BarValue.text = 'x'+idx.ToString();
        changed = idx != currentHpBarCount;
        currentHpBarCount = idx;
        barIndex = bossHpBarCount - currentHpBarCount;
        Debug.Log ("current hp: " + hp + " , idx: " + barIndex);
        // On the last bar the bottom image becomes the driven bar and the top is emptied; it stays
        // that way until Init resets BarImage.
        if (barIndex == bossHpBarCount-1) 
        {
            ProgressBarFill_BossHpBar.BarImage = Image_BossHpBarBottom;
            Image_BossHpBarTop.fillAmount = 0;
        } 
        else 
        {
            Image_BossHpBarTop.color = bossHpBarColor[barIndex % bossHpBarCount];
            Image_BossHpBarBottom.color = bossHpBarColor[(barIndex+1) % bossHpBarCount];
        }

        // At 0 HP the bar shows 1 rather than 0. An exact multiple of barHpAmount means the
        // current bar is whole, so it shows full. Otherwise the fill is proportional: 799 leaves
        // 133 of 333, about 40 percent.
        if (hp == 0) {
            ProgressBarFill_BossHpBar.Value = 1;
        } else if (hp > 0 && hp % barHpAmount == 0) {
            ProgressBarFill_BossHpBar.Value = 100;
        } else {
            ProgressBarFill_BossHpBar.Value = ProgressBarFill_BossHpBar.Max * (hp % barHpAmount) / barHpAmount;
        }
        return changed;
    }

    public void ShowBossWeakly ()
    {
        this.BossHPBar.Play("BossHpBarWeak_WB");
    }

    /// <summary>
    /// Zero hides the combo text. Every positive multiple of 5, such as 5 or 10, plays the special
    /// animation.
    /// </summary>
    public void SetComboCount(int count)
    {
        if (count == 0)
        {
            this.ComboTextGameObject.SetActive(false);
            return;
        }
        this.ComboTextGameObject.SetActive(true);
        this.Text_ComboTextValue.text = count.ToString();
        if (count > 0 && count % 5 == 0)
        {
            this.ComboText.Play("ComboShowComboSP");
        }
        else
        {
            this.ComboText.Play("ComboShowCombo");
        }
    }

    public void OnWinNextStep ()
    {
        ShowWorldBossUI(false);
        CatchCore.instance.WinNextStep();
    }

    /// <summary>
    /// Adds one row per entry, in list order, numbered from 1. The self row uses the server's
    /// own-damage figure and rank when it is positive. Otherwise it shows local damage with rank 0,
    /// or the no-rank placeholder when there is no damage either. Every spawned object is tracked
    /// so OnDisable can destroy it. SetParent with false keeps each prefab's local layout.
    /// </summary>
    public void InitLeaderBoard (Zallevex.JsonContractor.WorldBossDamageList list, int rank, int local_damage)
    {
        var ranks = list.list;
        for (var i = 0; i < ranks.Count; i++)
        {
            var rank_info = ranks[i];
            var go = UnityEngine.Object.Instantiate(leaderboardData);
            var item = go.GetComponent<UI_WorldBossLeaderboardData>();
            item.Init(i + 1, rank_info);
            go.transform.SetParent(leaderboardContent, false);
            leaderboardItems.Add(go);
        }

        if (list.real_selfdmg > 0) {
            var self_go = UnityEngine.Object.Instantiate(leaderboardData);
            var self_script = self_go.GetComponent<UI_WorldBossLeaderboardData>();
            self_script.Init(rank, list.real_selfdmg, GameInfo.gPlayerInfo.nickname);
            self_go.transform.SetParent(leaderboardSelfContent, false);
            leaderboardItems.Add(self_go);
        }
        else if (local_damage > 0)
        {
            var self_go = UnityEngine.Object.Instantiate(leaderboardData);
            var self_script = self_go.GetComponent<UI_WorldBossLeaderboardData>();
            self_script.Init(0, local_damage, GameInfo.gPlayerInfo.nickname);
            self_go.transform.SetParent(leaderboardSelfContent, false);
            leaderboardItems.Add(self_go);
        }
        else
        {
            var noRankData = UnityEngine.Object.Instantiate(NoRankData);
            noRankData.transform.SetParent(leaderboardSelfContent, false);
            leaderboardItems.Add(noRankData);
        }
    }

    public void OpenLeaderBoard ()
    {
        FakeDialog_LeaderBoard_DEFAULTOFF.SetActive(true);
    }


    public void ShowWorldBossUI(bool show)
    {
        GameObject_root_WorldBoss.SetActive(show);
    }

    /// <summary>
    /// The list is not cleared here, but Init builds a new one, so destroyed rows are not
    /// revisited. Cancelling both timers stops them firing while the window is hidden.
    /// </summary>
    private void OnDisable ()
    {
        foreach (var item in leaderboardItems)
        {
            UnityEngine.Object.Destroy(item);
        }
        FakeDialog_HeroDeath.SetActive(false);
        FakeDialog_Win.SetActive(false);
        CancelInvoke("OnCooldown");
        CancelInvoke("OnFightInterval");
    }

    /// <summary>
    /// Opens the dialog showing (10) and starts the per-second countdown. The resurrection ids are
    /// scanned in order; the first one the player holds sets the button text to that item's name.
    /// </summary>
    public void ShowHeroDeadWindow()
    {
        Button_Skill.interactable = false;

        FakeDialog_HeroDeath.SetActive(true);

        cooldownTimes = 10;
        Text_LeaveFightReciprocal.text = "(" + cooldownTimes + ")";

        InvokeRepeating("OnCooldown", 1f, 1f);

        int[] resurrectionItems = CatchCore.ResurrectionIds;

        int thisItemCount = 0;
        foreach (int item in resurrectionItems)
        {
            thisItemCount = GameInfo.gPlayerInfo.GetItemCount(item);
            if (thisItemCount > 0)
            {
                Button_Resurrection.gameObject.SetActive(true);
                Obsanex.JsonContracts.ItemJson temp_item = GameRepo.ItemFactory.GetItemById(item);
                Dictionary<string, string> dicParams = new Dictionary<string, string>();
                dicParams.Add("ItemName",temp_item.localizedname);
                Text26_UseResurrectionItem.text = Zallevex.Repository.GUILocalizationRepo.GetLocalizedString("use_item_Resurrection",dicParams);
                Text26_UseResurrectionItem.gameObject.SetActive(true);
                break;
            }
        }
        // After an unsuccessful scan, the count from the last id checked is 0, as it is for an
        // empty id list, so the resurrection option is hidden.
        if (thisItemCount == 0)
        {
            Text26_UseResurrectionItem.gameObject.SetActive(false);
            Button_Resurrection.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Restores the skill button to the state chi last set and stops the countdown.
    /// </summary>
    public void HideHeroDeadWindow()
    {
        this.Button_Skill.interactable = this.canCastSkill;
        FakeDialog_HeroDeath.SetActive(false);
        CancelInvoke("OnCooldown");
    }

    public void OnClickResurrectionButton()
    {
        CatchCore.instance.ResurrectHero();
        this.HideHeroDeadWindow();
    }

    /// <summary>
    /// Hiding first cancels the countdown, so OnCooldown cannot call LeaveFight a second time.
    /// </summary>
    public void OnClickLeaveFightButton()
    {
        this.HideHeroDeadWindow();
        CatchCore.instance.LeaveFight();
    }

    /// <summary>
    /// Each tick lowers the count shown: (9) after one second, down to (0) after ten. The eleventh
    /// tick, finding 0, closes the dialog and leaves, so leaving comes about 11 seconds after the
    /// dialog opens.
    /// </summary>
    private void OnCooldown()
    {
        if (cooldownTimes <= 0)
        {
            this.HideHeroDeadWindow();
            CatchCore.instance.LeaveFight();
            return;
        }

        cooldownTimes--;
        Debug.Log("Leave Fight: " + cooldownTimes);
        Text_LeaveFightReciprocal.text = "(" + cooldownTimes + ")";

    }

    public void OnClickSkillButton()
    {
        CatchCore.instance.HeroSupport();
    }

    /// <summary>
    /// Returns -1 until Init has run SetBossCurrentHp.
    /// </summary>
    public int GetCurrentBarIndex()
    {
        return barIndex;
    }
}
