/*
 * Holds one fighter's stats, skill choices, modifiers and action timings, and runs its current
 * action as a countdown driven by Update. The Start methods set action_timer and an ActionType.
 * Update counts the timer down, moves startup phases into their active phase, and returns to NONE
 * when the timer runs out. Attack and defence are computed on demand from the hero's stats and
 * model data.
 */
using UnityEngine;
using System.Collections.Generic;


public class Hero : MonoBehaviour
{
    public Zallevex.JsonContractor.HeroStats stats;
    public int basic_skill_group_index;
    public int special_skill_group_index;
    public List<int> basic_skill_ids;
    public List<int> special_skill_ids;

    public int id = -1;

    /// <summary>
    /// Static counter shared by all Hero instances; each constructed instance takes its next value,
    /// starting at 0.
    /// </summary>
    private static int curr_ID = 0;
    private Hero()
    {
        id = curr_ID++;
    }

    public float CurrentEnergy;
    public float TotalEnergy;

    public int type;

    [HideInInspector]
    public float attackModifier = 1.0f;
    [HideInInspector]
    public float defenceModifier = 1.0f;

    public float quick_attack_cooldown;
    public float quick_attack_window;
    public float quick_attack_startup;

    public float charge_attack_cooldown;
    public float charge_attack_window;
    public float charge_attack_startup;
    public float charge_attack_cast_time;

    public float limit_skill_startup;
    public float limit_skill_cooldown;

    public float guard_window;
    public float guard_cooldown;

    [HideInInspector]
    public float action_timer;
    public string displayName;

    private ActionType current_action;

    /// <summary>
    /// Creates an empty combat stats block when missing, starts energy at 0 out of 100, and resets
    /// both skill indices.
    /// </summary>
    public void Init(Zallevex.JsonContractor.HeroStats stats)
    {
        this.stats = stats;

        if(this.stats.info == null)
        {
            this.stats.info = new Zallevex.JsonContractor.HeroCombatStats();
        }

        TotalEnergy = 100.0f;
        CurrentEnergy = 0.0f;
        basic_skill_group_index = special_skill_group_index = 0;
    }

    public void StartChargeAttack()
    {
        // The timer covers startup and cooldown together; Update switches to CHARGE_ATTACK once
        // only the cooldown remains.
        action_timer = charge_attack_cooldown + charge_attack_startup;
        current_action = ActionType.CHARGE_ATTACK_STARTUP;
    }

    public void StartQuickAttack()
    {
        action_timer = quick_attack_cooldown + quick_attack_startup;
        current_action = ActionType.QUICK_ATTACK_STARTUP;
    }

    public void StartLimitSkill()
    {
        action_timer = limit_skill_cooldown + limit_skill_startup;
        current_action = ActionType.LIMIT_SKILL_STARTUP;
    }

    public void StartGuard()
    {
        action_timer = guard_cooldown;
        current_action = ActionType.GUARD;
    }

    /// <summary>
    /// Duration counts down by Time.deltaTime, so it is in seconds.
    /// </summary>
    public void StartStun(int duration)
    {
        action_timer = duration;
        current_action = ActionType.Stun;
    }

    public ActionType GetCurrentAction()
    {
        return current_action;
    }

    public bool IsIdle()
    {
        return current_action == ActionType.NONE;
    }

    public bool IsCastingSkill()
    {
        return    current_action == ActionType.CHARGE_ATTACK_STARTUP
                || current_action == ActionType.CHARGE_ATTACK
                || current_action == ActionType.LIMIT_SKILL_STARTUP
                || current_action == ActionType.LIMIT_SKILL;
    }

    /// <summary>
    /// Example: a quick cooldown of 1.0 and startup of 0.5 give a 1.5 timer. After 0.5 s it drops
    /// below 1.0 and becomes QUICK_ATTACK, and when it reaches 0 the action returns to NONE. GUARD
    /// and Stun only run the timer down.
    /// </summary>
    void Update()
    {
        if(action_timer > 0)
            action_timer -= Time.deltaTime;
        else
        {
            action_timer  = 0;
            current_action = ActionType.NONE;
        }

        switch(current_action)
        {
            case ActionType.QUICK_ATTACK_STARTUP:
                {
                    if(action_timer < (quick_attack_cooldown))
                    {
                        current_action = ActionType.QUICK_ATTACK;
                    }
                }
                break;
            case ActionType.CHARGE_ATTACK_STARTUP:
                {
                    if(action_timer < (charge_attack_cooldown))
                    {
                        current_action = ActionType.CHARGE_ATTACK;
                    }
                }
                break;
            case ActionType.LIMIT_SKILL_STARTUP:
                {
                    if(action_timer < (limit_skill_cooldown))
                    {
                        current_action = ActionType.LIMIT_SKILL;
                    }
                }
                break;
        }
    }


    public enum ActionType
    {
        NONE,
        QUICK_ATTACK_STARTUP,
        QUICK_ATTACK,
        CHARGE_ATTACK_STARTUP,
        CHARGE_ATTACK,
        GUARD,
        LIMIT_SKILL_STARTUP,
        LIMIT_SKILL,
        Stun,
    }

    /// <summary>
    /// True while time remains. On the frame the timer runs out, this can be false while IsIdle is
    /// also false, until the next Update resets the action.
    /// </summary>
    public bool isBusy()
    {
        return action_timer > 0;
    } 

    public float TimeLeftOnAction()
    {
        return action_timer;
    }

    /// <summary>
    /// (stat + model base) times the level multiplier times attackModifier; e.g. atk 10, baseatt
    /// 90, multiplier 0.5 and modifier 1 give 50.
    /// </summary>
    public float GetAttack()
    {
        var json = Zallevex.Repository.SafeHeroRepo.GetHeroById(stats.id);
        var lv_mult = Zallevex.Repository.SafeHeroRepo.GetCPMultiplier(stats.lv);
        return ((float)stats.info.atk + json.baseatt) * lv_mult * attackModifier;
    }

    public float GetDefence()
    {
        var json = Zallevex.Repository.SafeHeroRepo.GetHeroById(stats.id);
        var lv_mult = Zallevex.Repository.SafeHeroRepo.GetCPMultiplier(stats.lv);
        return ((float)stats.info.def + json.basedef) * lv_mult * defenceModifier;
    }

    /// <summary>
    /// Only the two modifiers return to 1; timers, action and stats are untouched.
    /// </summary>
    public void Reset()
    {
        attackModifier = 1;
        defenceModifier = 1;
    }
}
