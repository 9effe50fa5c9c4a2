/*
 * Runs the player's side of a one-on-one guild flag fight on top of BaseBossFightManager. It
 * handles the attack, skill and guard buttons, runs the guard cooldown on each update, and reacts
 * to controller messages with skill-ready, counter and effectiveness displays. When the battle
 * ends it reports the player hero's remaining HP to the guild server. On success it switches guild
 * server, requests the flag reward and opens a score board built from the agents' HP.
 * GetCurrentHeroStats and SetCurrentHeroStats let outside code read and replace the active hero of
 * either side, with fight tuning reapplied on replacement.
 */
using Assets.Scripts.GUI.UI_Fight;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.Common;
using Zallevex.Common.Entities;
using Zallevex.JsonContractor;
using Zallevex.Repository;

using DamageInfo = CombatEquations.DamageInfo;
using Newtonsoft.Json.Linq;
using Obsanex.JsonContracts;
using Newtonsoft.Json;

public class CrystalFightManager : BaseBossFightManager
{
    /// <summary>
    /// Shape of the flag reward response; the reward fields are read only when result is 1.
    /// </summary>
    private class AttackFlagReward
    {
        public int result;
        public FlagReward reward;

        public class FlagReward
        {
            public int energy;
            public int contribution;
            public int honor;
        }
    }

    /// <summary>
    /// Guild and flag IDs of the target. They are sent as gid and flagid at the end of the battle
    /// and used to remove the flag locally after a win.
    /// </summary>
    [HideInInspector]
    public int mEnemygid;
    [HideInInspector]
    public int mFlaggid;

    public GameObject PlayerFullEnergy;

    public GameObject SkillButton;

    public Button GuardButton;
    public Text GuardCDText;
    /// <summary>
    /// Seconds left on the guard cooldown; 0 means guarding is available.
    /// </summary>
    float GuardTimer;
    public GameObject GuardCDGraphic;

    public GameObject EnemySuperEffectiveDisplay;
    public GameObject PlayerSuperEffectiveDisplay;

    public GameObject CounterEffect;

    public GameObject Timer;
    

    /// <summary>
    /// Length of the guard cooldown in seconds, also the divisor for the cooldown graphic's fill.
    /// </summary>
    public float GuardCooldown = 5;

    /// <summary>
    /// Returns the first agent, in dictionary order, on the requested side (true for player) that
    /// is active and alive, or null when none matches. Callers get the agent's own hero object.
    /// </summary>
    public void GetCurrentHeroStats(bool player_or_enemy,out Hero hero)
    {
        hero = null;

        foreach (var pair in this.agents)
        {
            if (pair.Value.isPlayer == player_or_enemy
               && pair.Value.isActive && !pair.Value.isDead())
            {
                hero = pair.Value.hero;
                return;
            }
        }
    }



    /// <summary>
    /// Does nothing when the new ID is not a valid hero ID. Otherwise it replaces the hero of the
    /// first matching agent, the same one GetCurrentHeroStats would return.
    /// </summary>
    public void SetCurrentHeroStats(bool player_or_enemy, ref Hero hero)
    {

        if (!SafeHeroRepo.ValidateHeroID(hero.stats.id))
            return;

        foreach (var pair in this.agents)
        {
            if (pair.Value.isPlayer == player_or_enemy
               && pair.Value.isActive && !pair.Value.isDead())
            {

                // Compared before the assignment below; afterwards the agent already holds the new
                // hero and the IDs would always match.
                bool loadNewModel = pair.Value.hero.stats.id != hero.stats.id;

                pair.Value.hero = hero;
                BaseFIGHTStarter.PrepareHero(ref hero, true, true, false, false);



                // Enemy tuning: HP is doubled and set to full, so a prepared hpMax of 1000 gives
                // hp and hpMax of 2000. Both attack cooldowns are set to 2.
                if (!player_or_enemy)
                {
                    hero.stats.hp = hero.stats.hpMax = hero.stats.hpMax * 2;

                    hero.quick_attack_cooldown = 2;
                    hero.charge_attack_cooldown = 2;
                }
                else
                {
                    // Player tuning: quick attacks start at once, and their cooldown equals the
                    // basic skill's displaytime.
                    hero.quick_attack_startup = 0;

                    var skill = SafeHeroRepo.GetSkillById(hero.stats.sk.bsid);
                    hero.quick_attack_cooldown = skill.displaytime;

                }

                // A changed hero ID loads the new model's assets; the same ID only recaches skill
                // effects for a possibly changed skill.
                if (loadNewModel)
                    pair.Value.LoadAssets();
                else
                    pair.Value.CacheSkillEfx();




                return;
            }
        }
    }

    /// <summary>
    /// Restarts the fight in place: every agent is reset, the clock goes back to 0 and the state
    /// returns to Started.
    /// </summary>
    public void Reset()
    {
        foreach (var pair in this.agents)
            pair.Value.Reset();
        time_elapsed = 0;

        battleState = BattleState.Started;
    }

    /// <summary>
    /// Restores the guard button to ready each time the component is enabled. TempDisplay is added
    /// when missing because damage-info messages call Display on it for both effectiveness
    /// displays.
    /// </summary>
    void OnEnable()
    {
        GuardTimer = 0;
        this.GuardButton.interactable = true;
        GuardCDText.text = string.Empty;

        GuardCDGraphic.GetComponent<Image>().fillAmount = 0;

        if(this.EnemySuperEffectiveDisplay.GetComponent<TempDisplay>() == null)
        {
            this.EnemySuperEffectiveDisplay.AddComponent<TempDisplay>();
        }

        if (this.PlayerSuperEffectiveDisplay.GetComponent<TempDisplay>() == null)
        {
            this.PlayerSuperEffectiveDisplay.AddComponent<TempDisplay>();
        }

        disableHUDonReplacementFail = false;
    }

    /// <summary>
    /// After the base update, shows the time left and counts the guard cooldown down. With
    /// GuardCooldown 5 and 3.2 s remaining, the text shows 4 and the fill is 0.64. Once the timer
    /// crosses 0 it is clamped to 0 and the button is enabled again.
    /// </summary>
    protected override void OnUpdate(float dt)
    {
        base.OnUpdate(dt);

        Timer.GetComponentInChildren<Text>().text = GetTimeLeft().ToString();

        if (GuardTimer > 0)
        {
            GuardTimer -= dt;
            if (GuardTimer <= 0)
            {
                GuardTimer = 0;
                this.GuardButton.interactable = true;
                GuardCDText.text = string.Empty;

                GuardCDGraphic.GetComponent<Image>().fillAmount = 0;
            }
            else
            {
                float cdsec = GuardTimer / GuardCooldown;

                GuardCDText.text = Mathf.CeilToInt(GuardTimer).ToString();
                GuardCDGraphic.GetComponent<Image>().fillAmount = cdsec;
            }
        }
    }

    /// <summary>
    /// Buttons are ignored outside battle. The attack runs as a coroutine, while skill use is a
    /// direct call.
    /// </summary>
    public void AttackButtonPressed()
    {
        if (!IsInBattle())
            return;

        StartCoroutine(PerformPlayerAttack(0, false));
    }

    public void SkillButtonPressed()
    {
        if (!IsInBattle())
            return;

        PerformPlayerSkill();
    }

    public void BlockButtonPressed()
    {
        if (!IsInBattle() || GuardTimer > 0)
            return;

        // The cooldown starts only if PerformPlayerBlock reports that a block happened, so a
        // refused guard costs nothing.
        if (PerformPlayerBlock(true))
        {
            GuardTimer = GuardCooldown;
            this.GuardButton.interactable = false;
            GuardCDText.text = GuardCooldown.ToString();
            GuardCDGraphic.GetComponent<Image>().fillAmount = 1;
        }
    }

    /// <summary>
    /// A message is handled only after the base class accepts it, and the base result is returned.
    /// Unaccepted messages reach none of the cases below.
    /// </summary>
    public override bool ReceiveServerMessage(BaseBossFightManager.Messages msg, string data)
    {
        if (base.ReceiveServerMessage(msg, data))
        {
            switch (msg)
            {
                case Messages.UPDATE_AGENT:
                    // Data starts with the agent key before the first underscore. The full-energy
                    // marker and skill button are updated only for the player's agent, and only
                    // when PlayerFullEnergy is assigned.
                    string[] parse = data.Split('_');
                    Agent agent = agents[int.Parse(parse[0])];
                    if (agent.isPlayer && this.PlayerFullEnergy)
                    {
                        if (agent.SkillReady())
                        {
                            this.PlayerFullEnergy.SetActive(true);
                            this.SkillButton.GetComponentInChildren<Button>().interactable = true;
                        }
                        else
                        {
                            this.PlayerFullEnergy.SetActive(false);
                            this.SkillButton.GetComponentInChildren<Button>().interactable = false;
                        }
                    }
                    break;
                case Messages.COUNTER_INFO:

                    // Counter type 0 plays the guard-success animation and 1 the counter-attack
                    // one; other values show nothing.
                    int counterType = int.Parse(data);

                    int countersuccess = 0;
                    int counterattack = 1;

                    if (counterType == countersuccess)
                    {
                        CounterEffect.GetComponent<Animator>().Play("GuardSuccessShow");
                    }
                    else if (counterType == counterattack)
                    {
                        CounterEffect.GetComponent<Animator>().Play("GuardCounterAttackShow");
                    }

                    break;
                case Messages.RECEIVE_DAMAGE_INFO:

                    CombatEquations.DamageInfo assessment = DamageInfo.Parse(data);

                    // The effectiveness text appears over whichever side isPlayerDamaged marks as
                    // hit; neutral hits show nothing.
                    GameObject display = this.isPlayerDamaged ? PlayerSuperEffectiveDisplay : EnemySuperEffectiveDisplay;


                    switch (assessment.effect)
                    {
                        case CombatEquations.DamageInfo.Effectiveness.SUPER_EFFECTIVE:

                            display.GetComponent<TempDisplay>().Display(1, GUILocalizationRepo.GetLocalizedString("super_effective"));
                            break;
                        case CombatEquations.DamageInfo.Effectiveness.NOT_VERY_EFFECTIVE:

                            display.GetComponent<TempDisplay>().Display(1, GUILocalizationRepo.GetLocalizedString("not_very_effective"));
                            break;
                        default:
                            break;
                    }

                    break;
                case Messages.GUARD_SUCCESS:

                    break;
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Without player hero data nothing happens, not even the base end-of-battle handling.
    /// Otherwise the skill UI is disabled and a report goes to guild/attackflagend. It holds the
    /// player hero's bag index, owned ID and timestamp, its remaining HP, and "1" if the enemy
    /// died, else "0".
    /// </summary>
    public override void OnEndBattle()
    {
        if (GameInfo.gPlayerInfo == null || GameInfo.gPlayerInfo.heros == null)
            return;

        base.OnEndBattle();

        // Turn off the button
        PlayerFullEnergy.SetActive(false);
        SkillButton.GetComponent<Button>().interactable = false;

        UIManager.StartHourglass(10, true);
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("gid", mEnemygid.ToString());

        param.Add("flagid", mFlaggid.ToString());

        List<HeroStats> heroes = GameInfo.gPlayerInfo.heros;
        Dictionary<int, Agent>.Enumerator enumerator = server.agents.GetEnumerator();

        // Only the first player agent is reported; the break also keeps Dictionary.Add from
        // throwing on repeated keys.
        while (enumerator.MoveNext())
        {
            HeroStats sts = enumerator.Current.Value.hero.stats;
            if (enumerator.Current.Value.isPlayer)
            {
                int curIndex = sts.bagIndex;
                HeroStats owned = heroes[curIndex];
                param.Add("index", curIndex.ToString());
                param.Add("hid", owned.id.ToString());
                param.Add("hts", owned.ts.ToString());
                param.Add("hhp", sts.hp.ToString());
                param.Add("type", (this.mEndBattleType == EndBattleType.EnemyDie) ? "1" : "0");

                break;
            }
        }

        UIManager.StartHourglass(10, false);
        StartCoroutine(NetworkHandler.SendGuildWebRequest("guild/attackflagend", param, OnAttackFlagEndCB));
    }

    private void OnAttackFlagEndCB(object res)
    {
        UIManager.StopHourglass();


        AttackFlagEndResult endinfo = ((JObject)res).ToObject<AttackFlagEndResult>();
        // Result 1 moves to the player's guild server and then requests the reward; any other
        // result leaves the guild and closes the fight.
        switch (endinfo.result)
        {
            case 1://battle result ok, get flag reward
                GameInfo.ChangeGuildServer(GameInfo.gPlayerInfo.guildId, () => CollectAttackFlagReward(endinfo));
                break;
            default:
                UIManager.StartHourglass(10, false);
                StartCoroutine(NetworkHandler.SendWebRequest("guild/leave-guild", GameInfo.OnLeaveGuildCB));
                Close();
                break;
        }
    }

    private void CollectAttackFlagReward(AttackFlagEndResult flagEndResult)
    {
        UIManager.StartHourglass(10, false);
        // The end result is captured in the callback so the reward handler can check it and read
        // isremoveflag.
        StartCoroutine(NetworkHandler.SendGuildWebRequest("guild/attackflagreward", res => { OnAttackFlagReward(res, flagEndResult); }));
    }

    private void OnAttackFlagReward(object res, AttackFlagEndResult flagEndResult)
    {
        UIManager.StopHourglass();
        switch (flagEndResult.result)
        {
            case 1:
                CrystalFightScoreBoard results = new CrystalFightScoreBoard();
                // Elapsed time is floored to whole seconds for display, but the unfloored value is
                // used for damage per second below.
                results.time_elapsed = Mathf.FloorToInt(this.time_elapsed);

                List<HeroStats> heroes = GameInfo.gPlayerInfo.heros;
                Dictionary<int, Agent>.Enumerator enumerator = server.agents.GetEnumerator();

                while (enumerator.MoveNext())
                {
                    HeroStats sts = enumerator.Current.Value.hero.stats;
                    if (enumerator.Current.Value.isPlayer)
                    {
                        //player
                        int curIndex = sts.bagIndex;
                        HeroStats owned = heroes[curIndex];
                        // Damage taken is the bag copy's HP minus the fight HP. The bag copy then
                        // takes the fight HP, so the owned hero keeps its losses.
                        results.damage_taken = owned.hp - sts.hp;
                        owned.hp = sts.hp;
                    }
                    else
                    {
                        // Damage dealt is the enemy's missing HP; with more than one enemy, the
                        // last one read wins.
                        results.damage_dealt = sts.hpMax - sts.hp;
                    }
                }

                // For example, 1200 damage over 60 s gives 20.
                results.damage_dealt = results.damage_dealt / this.time_elapsed; //damage per second.

                results.win = this.mEndBattleType == EndBattleType.EnemyDie;

                AttackFlagReward reward = ((JObject)res).ToObject<AttackFlagReward>();
                // Reward points keep their defaults unless the reward response also has result 1.
                if (reward.result == 1)
                {
                    results.familyEnergy = reward.reward.energy;
                    results.familyPoint = reward.reward.contribution;
                    results.honorPoint = reward.reward.honor;
                }

                // The fight canvas is hidden, and the score board gets Close as its callback, so
                // closing the board closes the fight.
                this.UICanvas.enabled = false;
                UIManager.OpenWindow(WindowTypes.GymScoreBoard, delegate (GameObject window)
                {
                    window.GetComponent<WinLoseInit>().InitCrystalFightResult(results, this.Close);
                });

                if (results.win)
                {
                    // A win removes the flag locally only when the end result asks for it, and
                    // adds the honor points received.
                    if (flagEndResult.isremoveflag == 1)
                    {
                        GameInfo.gCombat.mEntitySystem.RemoveFlagDirectly(mEnemygid, mFlaggid);
                    }

                    GameInfo.gPlayerInfo.AddHonor(results.honorPoint);
                }

                break;

            default:
                this.Close();
                break;
        }

        if (GameInfo.gIsInGuildSever)// 離開公會服務器
        {
            UIManager.StartHourglass(10, false);
            // The request runs on the Coroutiner singleton rather than on this component, so it
            // does not depend on this component, which may already have been closed.
            MonoSingleton<Coroutiner>.Instance.StartCoroutine(NetworkHandler.SendWebRequest("guild/leave-guild", GameInfo.OnLeaveGuildCB));
        }
    }
}
