using System.Collections.Generic;
using UnityEngine;
using Obsanex.JsonContracts;
using Zallevex.Repository;

namespace Assets.Scripts.GUI.UI_Fight
{
    /// <summary>
    /// The fight's server, run in the client: it owns the timing, damage, energy and limit skill
    /// effects of every agent, moves the enemies, and tells the fight manager what happened through
    /// BaseBossFightManager.Messages ("attackerId_defenderId", "id_hp_gauge", ...).
    /// </summary>
    public class AuthoritativeController : MonoBehaviour
    {
        /// <summary>
        /// Requests from the client: ACTIVATE_AGENTS "id_id_...", QUICK_ATTACK and SKILL
        /// "attackerId_defenderId", GUARD "id".
        /// </summary>
        public enum Messages
        {
            ACTIVATE_AGENTS,
            QUICK_ATTACK,
            SKILL,
            GUARD,
        }

        public const int QUICK_ATTACK_ENERGY = 10;     // energy won by each landed quick attack
        public const int DAMAGED_ENERGY = 5;           // energy won by each hit taken
        public float enemy_think_time = 1f;            // pause of an idle enemy before it acts

        public Dictionary<int, Agent> agents = new Dictionary<int, Agent>();

        BaseBossFightManager mFight;
        public BaseBossFightManager fight
        {
            get
            {
                if (mFight == null)
                    mFight = GetComponent<BaseBossFightManager>();
                return mFight;
            }
        }

        bool running;
        float startDelay;
        Dictionary<int, float> guardStart = new Dictionary<int, float>();
        Dictionary<int, float> enemyIdle = new Dictionary<int, float>();
        List<LimitSkillEffectBase> effects = new List<LimitSkillEffectBase>();

        /// <summary>
        /// The server's agents are the manager's: AddAgent runs after the manager has made the
        /// agent for this hero.
        /// </summary>
        public void AddAgent(Hero h, bool isPlayer, bool isBoss)
        {
            Agent agent = fight.GetAgent(h.id);
            agents[agent.id] = agent;
        }

        public void Init(float delay)
        {
            startDelay = delay;
            running = true;
            effects.Clear();
            guardStart.Clear();
            enemyIdle.Clear();

            foreach (Agent agent in agents.Values)
            {
                if (agent.isActive)
                    SendUpdate(agent);
            }
        }

        public void BattleExited()
        {
            running = false;
            effects.Clear();
            StopAllCoroutines();
        }

        /// <summary>
        /// The window's next fight brings new agents, as the manager's clean-up drops these.
        /// </summary>
        void OnDisable()
        {
            agents.Clear();
        }

        public void ReceiveMessage(Messages m, string data)
        {
            switch (m)
            {
                case Messages.ACTIVATE_AGENTS:
                    foreach (string id in data.Split('_'))
                    {
                        Agent agent = agents[int.Parse(id)];
                        agent.isActive = true;
                        if (running)
                            SendUpdate(agent);
                    }
                    break;
                case Messages.QUICK_ATTACK:
                    {
                        string[] arr = data.Split('_');
                        QuickAttack(agents[int.Parse(arr[0])], agents[int.Parse(arr[1])]);
                        break;
                    }
                case Messages.SKILL:
                    {
                        string[] arr = data.Split('_');
                        Skill(agents[int.Parse(arr[0])], agents[int.Parse(arr[1])]);
                        break;
                    }
                case Messages.GUARD:
                    {
                        Agent agent = agents[int.Parse(data)];
                        if (!running || agent.isDead() || !agent.hero.IsIdle())
                            return;
                        agent.hero.StartGuard();
                        guardStart[agent.id] = Time.time;
                        agent.ReceiveMessage(Agent.Messages.GUARD, string.Empty);
                        break;
                    }
            }
        }

        bool CanAct(Agent attacker, Agent defender)
        {
            return running && defender != null && attacker.isActive && !attacker.isDead() && attacker.hero.IsIdle();
        }

        void QuickAttack(Agent attacker, Agent defender)
        {
            if (!CanAct(attacker, defender))
                return;

            attacker.hero.StartQuickAttack();
            fight.ReceiveServerMessage(BaseBossFightManager.Messages.QUICK_ATTACK, attacker.id + "_" + defender.id);
            StartCoroutine(Resolve(attacker, defender, attacker.hero.quick_attack_startup, BaseBossFightManager.Messages.QUICK_ATTACK_DAMAGE_EFFECT));
        }

        /// <summary>
        /// A full gauge casts the hero's limit skill if it has one, otherwise its special skill;
        /// either way the gauge is spent.
        /// </summary>
        void Skill(Agent attacker, Agent defender)
        {
            if (!CanAct(attacker, defender) || attacker.hero.CurrentEnergy < attacker.hero.TotalEnergy)
                return;

            attacker.hero.CurrentEnergy = 0;
            if (attacker.hero.stats.HasLimitSkill())
            {
                attacker.hero.StartLimitSkill();
                fight.ReceiveServerMessage(BaseBossFightManager.Messages.LIMITSKILL_ATTACK, attacker.id + "_" + defender.id);
                StartCoroutine(Resolve(attacker, defender, attacker.hero.limit_skill_startup, BaseBossFightManager.Messages.LIMITSKILL_ATTACK_DAMAGE_EFFECT));
            }
            else
            {
                attacker.hero.StartChargeAttack();
                fight.ReceiveServerMessage(BaseBossFightManager.Messages.SKILL_ATTACK, attacker.id + "_" + defender.id);
                StartCoroutine(Resolve(attacker, defender, attacker.hero.charge_attack_startup, BaseBossFightManager.Messages.SKILL_ATTACK_DAMAGE_EFFECT));
            }
            SendUpdate(attacker);
        }

        System.Collections.IEnumerator Resolve(Agent attacker, Agent defender, float startup, BaseBossFightManager.Messages effect)
        {
            yield return new WaitForSeconds(startup);

            if (!running || attacker.isDead())
                yield break;

            if (effect == BaseBossFightManager.Messages.LIMITSKILL_ATTACK_DAMAGE_EFFECT)
            {
                LimitSkillEffectBase limit = attacker.CreateLimitSkillEffect(defender);
                fight.ReceiveServerMessage(effect, attacker.id + "_" + defender.id);
                // One-off effects apply now; the others apply at their interval from Update.
                if (limit.Apply() == false)
                    effects.Add(limit);
                CheckDefeated(defender);
                yield break;
            }

            if (defender.isDead())
                yield break;

            bool quick = effect == BaseBossFightManager.Messages.QUICK_ATTACK_DAMAGE_EFFECT;
            MonsterSkillsJson skill = SafeHeroRepo.GetSkillById(quick ? attacker.hero.stats.sk.bsid : attacker.hero.stats.sk.spid);
            CombatEquations.DamageInfo info = CombatEquations.ComputeDamage(attacker.hero, defender.hero, skill);

            // A guard cuts the damage to a quarter; a guard raised within the guard window before
            // the hit also strikes back.
            bool counter = false;
            if (defender.hero.GetCurrentAction() == Hero.ActionType.GUARD)
            {
                info.damage = Mathf.Max(1, info.damage / 4);
                counter = quick && Time.time - guardStart[defender.id] <= defender.hero.guard_window;
                fight.ReceiveServerMessage(BaseBossFightManager.Messages.COUNTER_INFO, counter ? "1" : "0");
                fight.ReceiveServerMessage(BaseBossFightManager.Messages.GUARD_SUCCESS, defender.id.ToString());
            }

            fight.ReceiveServerMessage(effect, attacker.id + "_" + defender.id);
            fight.ReceiveServerMessage(BaseBossFightManager.Messages.RECEIVE_DAMAGE_INFO, info.ToString());
            Damage(attacker, defender, info.damage, quick ? QUICK_ATTACK_ENERGY : 0);

            if (counter && !defender.isDead())
            {
                MonsterSkillsJson counter_skill = SafeHeroRepo.GetSkillById(defender.hero.stats.sk.bsid);
                CombatEquations.DamageInfo counter_info = CombatEquations.ComputeDamage(defender.hero, attacker.hero, counter_skill);
                fight.ReceiveServerMessage(BaseBossFightManager.Messages.QUICK_ATTACK_DAMAGE_EFFECT, defender.id + "_" + attacker.id);
                Damage(defender, attacker, counter_info.damage, QUICK_ATTACK_ENERGY);
            }
        }

        /// <summary>
        /// The stats are the manager's, which drops an update for an agent already dead, so the
        /// defender's new hp is not written here but sent in its update and set by the manager.
        /// </summary>
        void Damage(Agent attacker, Agent defender, int damage, int energy)
        {
            fight.ReceiveServerMessage(defender.isPlayer ? BaseBossFightManager.Messages.RECORD_GETHURT : BaseBossFightManager.Messages.RECORD_DAMAGE, damage.ToString());

            attacker.hero.CurrentEnergy = Mathf.Min(attacker.hero.TotalEnergy, attacker.hero.CurrentEnergy + energy);
            defender.hero.CurrentEnergy = Mathf.Min(defender.hero.TotalEnergy, defender.hero.CurrentEnergy + DAMAGED_ENERGY);
            SendUpdate(attacker);
            SendUpdate(defender, Mathf.Max(0, defender.hero.stats.hp - damage));

            CheckDefeated(defender);
        }

        /// <summary>
        /// A defeated agent is replaced by the next of its side; when its side has nobody left the
        /// battle ends ("0" the enemy lost, "1" the player lost).
        /// </summary>
        void CheckDefeated(Agent agent)
        {
            if (!agent.isDead() || !agent.isActive)
                return;

            agent.isActive = false;
            foreach (Agent other in agents.Values)
            {
                if (other.isPlayer == agent.isPlayer && !other.isDead())
                {
                    fight.ReceiveServerMessage(BaseBossFightManager.Messages.REPLACE_AGENT, agent.id.ToString());
                    return;
                }
            }

            fight.ReceiveServerMessage(BaseBossFightManager.Messages.REPLACE_AGENT, agent.id.ToString());
            fight.ReceiveServerMessage(BaseBossFightManager.Messages.END_BATTLE, agent.isPlayer ? "1" : "0");
            BattleExited();
        }

        void SendUpdate(Agent agent)
        {
            SendUpdate(agent, agent.hero.stats.hp);
        }

        void SendUpdate(Agent agent, int hp)
        {
            fight.ReceiveServerMessage(BaseBossFightManager.Messages.UPDATE_AGENT, string.Format("{0}_{1}_{2}", agent.id, hp, agent.hero.CurrentEnergy));
        }

        /// <summary>
        /// Runs the limit skill effects, and each idle enemy attacks the first living player
        /// agent after a short pause, with its skill when the gauge is full.
        /// </summary>
        void Update()
        {
            if (!running)
                return;

            if (startDelay > 0)
            {
                startDelay -= Time.deltaTime;
                return;
            }

            for (int i = effects.Count - 1; i >= 0; i--)
            {
                if (effects[i].Update(Time.deltaTime) != 0)
                    effects.RemoveAt(i);
            }
            foreach (Agent agent in new List<Agent>(agents.Values))
            {
                if (running)
                    CheckDefeated(agent);
            }
            if (!running)
                return;

            List<Agent> players = fight.GetLivingActivePlayerAgents();
            if (players.Count == 0)
                return;

            foreach (Agent enemy in fight.GetLivingActiveEnemyAgents())
            {
                if (!enemy.hero.IsIdle())
                {
                    enemyIdle[enemy.id] = 0;
                    continue;
                }

                float idle;
                enemyIdle.TryGetValue(enemy.id, out idle);
                idle += Time.deltaTime;
                enemyIdle[enemy.id] = idle;
                if (idle < enemy_think_time)
                    continue;

                enemyIdle[enemy.id] = 0;
                if (enemy.SkillReady())
                    Skill(enemy, players[0]);
                else
                    QuickAttack(enemy, players[0]);
            }
        }
    }
}
