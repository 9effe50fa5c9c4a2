/*
 * Runs one fighter from setup to the end of a fight. Init copies the hero onto this object and
 * must come first, since LoadAssets builds the model path from the hero. LoadAssets fetches the
 * model on a later frame; only when it arrives do the animation controller and skill effects
 * exist. SetHUD must come before Enable, which turns the HUD on. ReceiveMessage takes the player's
 * orders (forwarded to the server while the hero is idle, played as animation otherwise) and
 * hp/energy updates that redraw the HUD.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Obsanex.JsonContracts;
using Zallevex.Common;
using Zallevex.Repository;

namespace Assets.Scripts.GUI.UI_Fight
{
    /// <summary>
    /// One fighter of a boss or crystal fight: its hero, model and HUD at an arena anchor. The
    /// player's orders go to the AuthoritativeController while the hero is idle; once the server
    /// has started the action, the same message plays it.
    /// </summary>
    public class Agent : MonoBehaviour
    {
        /// <summary>
        /// QUICK_ATTACK, SKILL and GUARD are orders that either go to the server or play their
        /// clip; the other messages only play a clip or effect, or update the numbers.
        /// </summary>
        public enum Messages
        {
            QUICK_ATTACK,
            QUICK_ATTACK_ANIMATION,
            QUICK_ATTACK_DAMAGE_EFFECT,
            SKILL,
            SKILL_ATTACK_DAMAGE_EFFECT,
            LIMITSKILL_ATTACK,
            LIMITSKILL_DAMAGE_EFFECT,
            DAMAGED,
            GUARD,
            UPDATE_HP_EN,
        }

        /// <summary>
        /// Copied from the hero in Init; it is the sender part of every order sent to the server.
        /// </summary>
        public int id;
        public bool isPlayer;
        public bool isBoss;
        public bool isActive;
        public AuthoritativeController server;

        public Hero hero { get; set; }

        GameObject anchor;
        GameObject hud;
        GameObject model;
        AnimationController animController;
        EffectsPlayer effects;
        Agent target;
        bool assetsLoaded;
        /// <summary>
        /// Kept so that a model arriving after SetModelLocalY still gets this height.
        /// </summary>
        float modelLocalY;
        /// <summary>
        /// Set only by CreateLimitSkillEffect, so HasLimitSkillApplyToEnemy is false until that has
        /// run.
        /// </summary>
        LimitSkillClassJson limitSkillClass;

        /// <summary>
        /// The hero is copied onto this object, because the one handed in lives on a temporary
        /// object that the starter destroys; the stats stay shared.
        /// </summary>
        public void Init(AuthoritativeController server, Hero hero, bool isPlayer, bool isBoss)
        {
            this.server = server;
            this.isPlayer = isPlayer;
            this.isBoss = isBoss;

            Hero own = gameObject.AddComponent<Hero>();
            own.Init(hero.stats);
            own.id = hero.id;
            own.basic_skill_group_index = hero.basic_skill_group_index;
            own.special_skill_group_index = hero.special_skill_group_index;
            own.basic_skill_ids = hero.basic_skill_ids;
            own.special_skill_ids = hero.special_skill_ids;
            own.type = hero.type;
            own.quick_attack_cooldown = hero.quick_attack_cooldown;
            own.quick_attack_window = hero.quick_attack_window;
            own.quick_attack_startup = hero.quick_attack_startup;
            own.charge_attack_cooldown = hero.charge_attack_cooldown;
            own.charge_attack_window = hero.charge_attack_window;
            own.charge_attack_startup = hero.charge_attack_startup;
            own.charge_attack_cast_time = hero.charge_attack_cast_time;
            own.limit_skill_startup = hero.limit_skill_startup;
            own.limit_skill_cooldown = hero.limit_skill_cooldown;
            own.guard_window = hero.guard_window;
            own.guard_cooldown = hero.guard_cooldown;
            own.displayName = hero.displayName;
            this.hero = own;

            id = own.id;
            gameObject.name = "Agent_" + id;
            isActive = false;
        }

        public void LoadAssets()
        {
            // Stays false until the model callback succeeds; a missing prefab leaves it false for
            // good.
            assetsLoaded = false;
            if (model != null)
            {
                Destroy(model);
                model = null;
            }

            // A boss's stats id is its family boss entry; the model is named by the entry's bossid.
            string path = isBoss
                ? string.Format("Models_boss_prefabs/prefab_boss_{0}.prefab", FamilyRepo.GetBossById(hero.stats.id).bossid.ToString("0000"))
                : string.Format("Models_hero_prefabs/prefab_hero_{0}.prefab", hero.stats.id.ToString("0000"));
            // Hero stats id 25 gives "Models_hero_prefabs/prefab_hero_0025.prefab", since "0000"
            // pads to four digits. AssetLoader drops the extension and hands the prefab over on a
            // later frame.
            AssetLoader.Instance.LoadAsync<GameObject>(path, OnModelLoaded);
        }

        void OnModelLoaded(GameObject prefab)
        {
            if (prefab == null)
            {
                Debug.Log("Agent " + id + ": model not found for hero " + hero.stats.id);
                return;
            }

            model = (GameObject)Instantiate(prefab);
            model.name = "Model";
            model.transform.SetParent(transform, false);
            model.transform.localPosition = new Vector3(0, modelLocalY, 0);
            // The model shows only if Enable has already run; otherwise Enable turns it on later.
            model.SetActive(isActive);
            animController = model.AddComponent<AnimationController>();
            // The effects hang on the model's transform, so they are built only once the model
            // exists.
            CacheSkillEfx();
            assetsLoaded = true;
        }

        public bool AssetsLoaded()
        {
            return assetsLoaded;
        }

        public void CacheSkillEfx()
        {
            // Clears the previous effects so that reloading the model does not keep the old ones.
            if (effects != null)
                effects.CleanUp();

            List<int> skill_ids = new List<int>();
            // The basic and special skill ids are the only effects PlayHitEffect plays.
            skill_ids.Add(hero.stats.sk.bsid);
            skill_ids.Add(hero.stats.sk.spid);
            effects = new EffectsPlayer(skill_ids, model.transform);
        }

        public void SetModelLocalY(float y)
        {
            modelLocalY = y;
            if (model != null)
                model.transform.localPosition = new Vector3(0, y, 0);
        }

        /// <summary>
        /// The agent stands at the anchor, facing the way the anchor faces.
        /// </summary>
        public void SetAnchor(GameObject anchor)
        {
            this.anchor = anchor;
            // With worldPositionStays false, the zeroed local position and rotation put the agent
            // exactly on the anchor.
            transform.SetParent(anchor.transform, false);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
        }

        public GameObject GetAnchor()
        {
            return anchor;
        }

        public void SetHUD(GameObject hud)
        {
            this.hud = hud;
        }

        public GameObject GetHUD()
        {
            return hud;
        }

        public void Enable()
        {
            isActive = true;
            gameObject.SetActive(true);
            if (model != null)
                model.SetActive(true);
            // hud is used without a check here, unlike in RefreshHUD.
            hud.SetActive(true);
            RefreshHUD();
            Play("standby");
        }

        /// <summary>
        /// Back to full hp, no energy and no buffs, for a rematch.
        /// </summary>
        public void Reset()
        {
            hero.Reset();
            // hp is set after hero.Reset, so the value that stays is hpMax.
            hero.stats.hp = hero.stats.hpMax;
            hero.CurrentEnergy = 0;
            RefreshHUD();
            Play("standby");
        }

        public void CleanUp()
        {
            if (effects != null)
                effects.CleanUp();
            Destroy(gameObject);
        }

        public void SetTarget(Agent target)
        {
            this.target = target;
        }

        public bool isDead()
        {
            // Overkill counts too; hp of -40 is dead.
            return hero.stats.hp <= 0;
        }

        public bool SkillReady()
        {
            // Energy at or above the total means the skill is ready.
            return hero.CurrentEnergy >= hero.TotalEnergy;
        }

        /// <summary>
        /// The limit skill's class says whether it hits the enemy or the caster's own side.
        /// </summary>
        public bool HasLimitSkillApplyToEnemy()
        {
            return limitSkillClass != null && !limitSkillClass.targetself;
        }

        /// <summary>
        /// Builds the effect of the hero's first limit skill at its limit-skill level, against
        /// the defender (or the caster itself for a skill that targets its own side). Returns null
        /// when the hero has no limit skill.
        /// </summary>
        public LimitSkillEffectBase CreateLimitSkillEffect(Agent defender)
        {
            if (!hero.stats.HasLimitSkill())
                return null;

            // Only the first limit skill class is used, at the level stored with the hero's limit
            // skills.
            int class_id = hero.stats.lmsks.sks[0];
            LimitSkillJson skill = HeroRepo.GetLimitSkillByClassIdLvl(class_id, hero.stats.lmsks.lv);
            limitSkillClass = HeroRepo.GetLimitSkillClassById(class_id);
            // For a self-targeting skill the defender becomes this agent, so buffs and heals land
            // on the caster.
            if (limitSkillClass.targetself)
                defender = this;

            // LimitSkillType names no value; the table stores the base types in the order
            // LimitSkillEffectBase lists them.
            switch ((int)limitSkillClass.skilltype)
            {
                case 0: return new LimitSkill_Damage(skill.skillid, this, defender);        // DAMAGE
                case 1: return new LimitSkill_Debuff_Def(skill.skillid, this, defender);    // DEBUFF_DEF
                case 2: return new LimitSkill_Debuff_Atk(skill.skillid, this, defender);    // DEBUFF_ATK
                case 3: return new LimitSkill_Debuff_All(skill.skillid, this, defender);    // DEBUFF_ALL
                case 4: return new LimitSkill_Buff_Atk(skill.skillid, this, defender);      // BUFF_ATK
                case 5: return new LimitSkill_Buff_Def(skill.skillid, this, defender);      // BUFF_DEF
                case 6: return new LimitSkill_Buff_All(skill.skillid, this, defender);      // BUFF_ALL
                case 7: return new LimitSkill_Stun(skill.skillid, this, defender);          // STUN
                case 8: return new LimitSkill_Heal(skill.skillid, this, defender);          // HEAL
                case 9: return new LimitSkill_Draw_HP(skill.skillid, this, defender);       // DRAW_HP
                case 10: return new LimitSkill_Reduce_Eng(skill.skillid, this, defender);   // REDUCE_ENG
            }
            // A skill type outside 0 to 10 gives null, the same result as having no limit skill.
            return null;
        }

        public void ReceiveMessage(Messages m, string data)
        {
            switch (m)
            {
                case Messages.QUICK_ATTACK:
                    // Agent 3 aiming at agent 7 sends "3_7", so SetTarget must have run first. A
                    // busy hero plays the attack clip instead.
                    if (hero.IsIdle())
                        server.ReceiveMessage(AuthoritativeController.Messages.QUICK_ATTACK, id + "_" + target.id);
                    else
                        Play("atk1");
                    break;
                case Messages.QUICK_ATTACK_ANIMATION:
                    Play("atk1");
                    break;
                case Messages.QUICK_ATTACK_DAMAGE_EFFECT:
                    // The quick attack shows the basic skill's effect; the skill and the limit
                    // skill both show the special skill's effect.
                    PlayHitEffect(hero.stats.sk.bsid);
                    break;
                case Messages.SKILL:
                    if (hero.IsIdle())
                        server.ReceiveMessage(AuthoritativeController.Messages.SKILL, id + "_" + target.id);
                    else
                        Play("spell_direct_cast1");
                    break;
                case Messages.SKILL_ATTACK_DAMAGE_EFFECT:
                    PlayHitEffect(hero.stats.sk.spid);
                    break;
                case Messages.LIMITSKILL_ATTACK:
                    Play("spell_direct_cast1");
                    break;
                case Messages.LIMITSKILL_DAMAGE_EFFECT:
                    PlayHitEffect(hero.stats.sk.spid);
                    break;
                case Messages.DAMAGED:
                    // A dead agent gets no hit reaction, so its dying clip is not replaced.
                    if (!isDead())
                        Play("gethit");
                    break;
                case Messages.GUARD:
                    if (hero.IsIdle())
                        server.ReceiveMessage(AuthoritativeController.Messages.GUARD, id.ToString());
                    else
                        Play("guard");
                    break;
                case Messages.UPDATE_HP_EN:
                    {
                        // data is "hp_gauge".
                        string[] arr = data.Split('_');
                        // "850_42.5" sets hp to 850 and energy to 42.5.
                        hero.stats.hp = int.Parse(arr[0]);
                        hero.CurrentEnergy = float.Parse(arr[1]);
                        RefreshHUD();
                        // Reaching 0 hp here is what plays the dying clip; the HUD is already
                        // redrawn by then.
                        if (isDead())
                            Play("dying");
                        break;
                    }
            }
        }

        void Play(string anim)
        {
            // Until the model has loaded there is no controller, and animation messages play
            // nothing.
            if (animController == null)
                return;

            // dying and standby play alone. Any other clip is followed by standby, so the hero
            // goes back to its idle pose; a new clip cuts off the one still running.
            if (anim == "dying" || anim == "standby")
                animController.PlayAnimation(anim);
            else
                animController.PlayAnimation(new string[] { anim, "standby" });
        }

        void PlayHitEffect(int skill_id)
        {
            // The effect plays on the target's model and on that model's layer, so it draws
            // wherever the target draws.
            if (effects != null && target != null && target.model != null)
                effects.PlaySkillEfx(skill_id, target.model, target.model.layer);
        }

        /// <summary>
        /// The HUD shows the name, level and hp, the hp bar and the energy bar (the first and second
        /// bars under it).
        /// </summary>
        void RefreshHUD()
        {
            if (hud == null)
                return;

            // The first Text under the HUD is taken as the label.
            Text label = hud.GetComponentInChildren<Text>();
            if (label != null)
                label.text = string.Format("{0} Lv{1} HP {2}/{3}", string.IsNullOrEmpty(hero.stats.name) ? SafeHeroRepo.GetHeroById(hero.stats.id).localizedname : hero.stats.name, hero.stats.lv, hero.stats.hp, hero.stats.hpMax);

            // The bars come in hierarchy order, so the first one under the HUD shows hp and the
            // second shows energy; with one bar, energy is not shown.
            UI_ProgressBarC[] bars = hud.GetComponentsInChildren<UI_ProgressBarC>();
            if (bars.Length > 0)
            {
                bars[0].Max = hero.stats.hpMax;
                bars[0].Value = hero.stats.hp;
            }
            if (bars.Length > 1)
            {
                bars[1].Max = hero.TotalEnergy;
                bars[1].Value = hero.CurrentEnergy;
            }
        }
    }
}
