/*
 * Runs a team fight against server-style messages: agents are added and start loading assets, Init
 * places them on the preset anchors and HUDs and tells the server which ids are active, and a
 * coroutine waits for the models before the battle starts. Once started, ReceiveServerMessage
 * turns each incoming message into agent commands such as attack, skill, damage, HP update and
 * replacement. The per-fight tallies and the end result are recorded here, and player input is
 * turned into attack, skill and guard orders. The agents dictionary, keyed by agent id, is shared
 * by all these steps and is emptied by CleanUp.
 */
using Obsanex.JsonContracts;
using Facebook.Unity;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Zallevex.Repository;
using Assets.Scripts.GUI.UI_Fight;


public class BaseBossFightManager : BaseFightManager {
	/// <summary>
	/// Messages the server sends in. Most attack and damage messages carry "attackerId_defenderId"
	/// as their data, for example "4_9".
	/// </summary>
	public enum Messages {
		QUICK_ATTACK,
		QUICK_ATTACK_DAMAGE_EFFECT,
		SKILL_ATTACK,
		SKILL_ATTACK_DAMAGE_EFFECT,
		LIMITSKILL_ATTACK,
		LIMITSKILL_ATTACK_DAMAGE_EFFECT,
        COUNTER_INFO,
        RECEIVE_DAMAGE_INFO,
        UPDATE_AGENT,
        REPLACE_AGENT,
        END_BATTLE,
        RECORD_DAMAGE,
        RECORD_GETHURT,
        GUARD_SUCCESS,
	};

	// preset positions of arena
	public GameObject[] PlayerAnchors;
	public GameObject[] EnemyAnchors;
    public GameObject[] PlayerHUDs;
    public GameObject[] EnemyHUD;

    /// <summary>
    /// Gets ACTIVATE_AGENTS messages here and is passed to each agent in AddAgent. StartBattle
    /// starts it, and OnEndBattle tells it the battle has exited.
    /// </summary>
    public AuthoritativeController server;
    /// <summary>
    /// The enemy the player side attacks. AcquireTarget sets it, and the player attack, skill and
    /// guard orders use it.
    /// </summary>
    protected Agent playertarget;
	protected CombatEquations.DamageInfo info;
	/// <summary>
	/// Every agent added through AddAgent, keyed by its id. It is created on the first AddAgent, so
	/// Init needs at least one added agent to find it.
	/// </summary>
	protected Dictionary<int, Agent> agents;

    /// <summary>
    /// Set by each damage-effect message to whether the defender of that hit is on the player side.
    /// </summary>
    public bool isPlayerDamaged;
    /// <summary>
    /// Set by COUNTER_INFO and read by the next QUICK_ATTACK_DAMAGE_EFFECT. A value of 1 makes that
    /// attacker replay its quick attack animation, and the field is then reset to 0.
    /// </summary>
    private int countered;

    //set true if you want the player to attack even defeated enemy hero
    public bool attacking_defeated_hero = false;

    public bool disableHUDonReplacementFail = true;          // if no hero to be replaced, then hide the HUD.

    /// <summary>
    /// The base Init puts the state back to Idle and clears the tallies first. Init then places the
    /// agents and starts ValidateModels, which calls StartBattle later, so server messages before
    /// that point are refused.
    /// </summary>
    public override void Init(float delay) {
		base.Init (delay);
		
		// Every player HUD starts hidden. Only the agents placed below are given one.
		for (int i = 0; i < PlayerHUDs.Length; i++) {
			PlayerHUDs[i].SetActive(false);
		}

        int index_player = 0;
        int index_enemy = 0;
        string ids = string.Empty;
        // init and enable all the agents
        foreach (KeyValuePair<int, Agent> item in agents)
        {
            if (item.Value.isPlayer && index_player < PlayerAnchors.Length)
            {
                item.Value.SetAnchor(PlayerAnchors[index_player]);
                item.Value.SetHUD(PlayerHUDs[index_player]);
                item.Value.Enable();
                ids = ids + item.Value.id + "_";
                ++index_player;
            }

            if (!item.Value.isPlayer && index_enemy < EnemyAnchors.Length)
            {
                item.Value.SetAnchor(EnemyAnchors[index_enemy]);
                item.Value.SetHUD(EnemyHUD[index_enemy]);
                item.Value.Enable();
                ids = ids + item.Value.id + "_";
                ++index_enemy;
            }
        }

        // Trims the trailing underscore so the server gets the ids only, for example "3_7_"
        // becomes "3_7".
        ids = ids.Remove(ids.Length-1);
        server.ReceiveMessage(AuthoritativeController.Messages.ACTIVATE_AGENTS, ids);

        StartCoroutine(ValidateModels(delay));
    }

    protected override void StartBattle()
    {
        base.StartBattle();

        server.Init(0f);
    }

    /// <summary>
    /// Polls every agent until all of them report their assets loaded, rechecking 0.1 s after
    /// finding one that has not. It then waits out the rest of the delay, so the battle never
    /// starts sooner than the delay. For example, with a delay of 2.5 s and loading that took 0.8
    /// s, it waits a further 1.7 s.
    /// </summary>
    private IEnumerator ValidateModels(float delay)
    {
        float start_time = Time.realtimeSinceStartup;

        bool models_loaded = false;
        while (!models_loaded)
        {
            // The flag is assumed true and is reset by the first agent found unloaded, which also
            // ends this pass of the loop.
            models_loaded = true;

            foreach (KeyValuePair<int, Agent> agent in agents)
            {
                if (!agent.Value.AssetsLoaded())
                {
                    models_loaded = false;
                    yield return new WaitForSeconds(0.1f);
                    break;
                }
            }
        }

        float loaded_time = Time.realtimeSinceStartup;
        float delta = loaded_time - start_time;
        if (delta < delay)
        {
            yield return new WaitForSeconds(delay - delta);
        }

        StartBattle();

        yield return null;
    }


    /// <summary>
    /// Returns false while the battle is still Idle, and for UPDATE_AGENT when the target is dead.
    /// Every other message returns true, including message kinds with no case here.
    /// </summary>
    public virtual bool ReceiveServerMessage(Messages msg, string data) {
        if (battleState == BattleState.Idle)
            return false;

        switch (msg) {
            case Messages.QUICK_ATTACK:
                {
                    string[] arr = data.Split('_');
                    Agent attacker = agents[int.Parse(arr[0])];
                    Agent defender = agents[int.Parse(arr[1])];
                    // The defender is set as the target before the attack message is sent, so the
                    // agent knows who it hits.
                    attacker.SetTarget(defender);
                    attacker.ReceiveMessage(Agent.Messages.QUICK_ATTACK, string.Empty);
                    break;
                }
            case Messages.QUICK_ATTACK_DAMAGE_EFFECT: {
                    string[] arr = data.Split('_');
                    Agent attacker = agents[int.Parse(arr[0])];
                    Agent defender = agents[int.Parse(arr[1])];

                    isPlayerDamaged = defender.isPlayer;

                    attacker.SetTarget(defender);
                    attacker.ReceiveMessage(Agent.Messages.QUICK_ATTACK_DAMAGE_EFFECT, string.Empty);
                    defender.ReceiveMessage(Agent.Messages.DAMAGED, string.Empty);

                    //if counter case, starts counter-attack
                    if(countered == 1)
                    {
                        attacker.ReceiveMessage(Agent.Messages.QUICK_ATTACK_ANIMATION, string.Empty);
                        countered = 0;
                    }
                   
                    break;
                }
            case Messages.SKILL_ATTACK: {
                    string[] arr = data.Split('_');
                    Agent attacker = agents[int.Parse(arr[0])];
                    Agent defender = agents[int.Parse(arr[1])];
                    attacker.SetTarget(defender);
                    attacker.ReceiveMessage(Agent.Messages.SKILL, string.Empty);
                    break;
                }
            case Messages.SKILL_ATTACK_DAMAGE_EFFECT: {
                    string[] arr = data.Split('_');
                    Agent attacker = agents[int.Parse(arr[0])];
                    Agent defender = agents[int.Parse(arr[1])];

                    isPlayerDamaged = defender.isPlayer;

                    attacker.SetTarget(defender);
                    attacker.ReceiveMessage (Agent.Messages.SKILL_ATTACK_DAMAGE_EFFECT, string.Empty);
                    defender.ReceiveMessage (Agent.Messages.DAMAGED, string.Empty);
                    break;
                }
            case Messages.LIMITSKILL_ATTACK: {
                    string[] arr = data.Split('_');
                    Agent attacker = agents[int.Parse(arr[0])];
                    Agent defender = agents[int.Parse(arr[1])];
                    attacker.SetTarget(defender);
                    attacker.ReceiveMessage(Agent.Messages.LIMITSKILL_ATTACK, string.Empty);
                    break;
                }
            case Messages.LIMITSKILL_ATTACK_DAMAGE_EFFECT: {
                    string[] arr = data.Split('_');
                    Agent attacker = agents[int.Parse(arr[0])];
                    Agent defender = agents[int.Parse(arr[1])];

                    isPlayerDamaged = defender.isPlayer;

                    attacker.SetTarget(defender);
                    attacker.ReceiveMessage(Agent.Messages.LIMITSKILL_DAMAGE_EFFECT, string.Empty);

                    // Depending on the attacker's limit skill, the defender may not be sent the
                    // damage reaction at all.
                    if(attacker.HasLimitSkillApplyToEnemy())
                        defender.ReceiveMessage(Agent.Messages.DAMAGED, string.Empty);

                    break;
                }
        case Messages.RECEIVE_DAMAGE_INFO: {
                    break;
                }
        case Messages.COUNTER_INFO: {
                // Stored as a number and checked for the value 1 on the next quick-attack damage
                // effect.
                countered = Int32.Parse(data);
                break;
                }
            // The data is "id_hp_gauge", for example "5_120_40". The agent is sent only "120_40".
            case Messages.UPDATE_AGENT:
                {
                    string[] arr = data.Split('_');
                    Agent updateTarget = agents[int.Parse(arr[0])];
                    int updatedhp = int.Parse(arr[1]);
                    int updatedlimitskillgauge = int.Parse(arr[2]);

                    if(updateTarget.isDead())
                    {
                        return false;
                    }
                    updateTarget.ReceiveMessage(Agent.Messages.UPDATE_HP_EN, arr[1] + '_' + arr[2]);
                    break;
            }
            case Messages.REPLACE_AGENT:
                {
                    string[] arr = data.Split('_');
                    Agent defeated_agent = agents[int.Parse(arr[0])];
                    GameObject target_anchor = defeated_agent.GetAnchor();

                    Debug.Log("Replace agent: " + defeated_agent.id);

                    // try to get the next agent in the list to replace the defeated one
                    bool bReplacable = false;
                    // Takes the first agent in dictionary order that is on the same side, has HP
                    // left and is not active. That agent moves onto the defeated one's anchor and
                    // HUD, and only its id is sent to the server.
                    foreach (KeyValuePair<int, Agent> item in agents)
                    {
                        if (defeated_agent.isPlayer == item.Value.isPlayer && item.Value.hero.stats.hp > 0 && !item.Value.isActive)
                        {
                            item.Value.SetAnchor(defeated_agent.GetAnchor());
                            item.Value.SetHUD(defeated_agent.GetHUD());
                            item.Value.Enable();

                            server.ReceiveMessage(AuthoritativeController.Messages.ACTIVATE_AGENTS, item.Value.id.ToString());
                            bReplacable = true;
                            break;
                        }
                    }

                    // if no hero to be replaced, then hide the HUD
                    if(disableHUDonReplacementFail && !bReplacable)
                    {
                        defeated_agent.GetHUD().SetActive(false);
                    }

                    break;
                }

            case Messages.RECORD_DAMAGE:
                {
                    total_damage += int.Parse(data);
                    break;
                }

            case Messages.RECORD_GETHURT:
                {
                    total_hurt += int.Parse(data);
                    break;
                }

            // The data "0" records that the enemy died and "1" that the player died. Any other
            // value keeps the current end type, which is Timeout unless something else set it.
            // EndBattle has no effect once the battle has ended.
            case Messages.END_BATTLE:
                {
                    if(data == "0")
                    {
                        mEndBattleType = EndBattleType.EnemyDie;
                    }else if(data == "1")
                    {
                        mEndBattleType = EndBattleType.IDie;
                    }
                    EndBattle();
                    break;
                }
        }

		return true;
	}

	/// <summary>
	/// Picks the first enemy in dictionary order that is active, skipping dead ones unless
	/// attacking_defeated_hero is set. If none qualifies, playertarget keeps whatever it held
	/// before.
	/// </summary>
	protected void AcquireTarget() {
		foreach (KeyValuePair<int, Agent> item in agents) {
			if (item.Value.isPlayer)
				continue;

			if (item.Value.isDead() && !attacking_defeated_hero)
				continue;


			// not attackable (such as the agent is not yet ready)
			if(item.Value.isActive == false)
				continue;

			playertarget = item.Value;
			break;
		}
	}

    /// <summary>
    /// Returns a new list on each call with the enemies that are alive and active. It can be empty.
    /// </summary>
    public List<Agent> GetLivingActiveEnemyAgents()
    {
        List<Agent> result = new List<Agent>();
        foreach (Agent agent in agents.Values)
        {
            if(!agent.isPlayer && !agent.isDead())
            {
                if(agent.isActive)
                {
                    result.Add(agent);
                }
            }
        }
        return result;
    }

    public List<Agent> GetLivingActivePlayerAgents()
    {
        List<Agent> result = new List<Agent>();
        foreach (Agent agent in agents.Values)
        {
            if (agent.isPlayer && !agent.isDead())
            {
                if (agent.isActive)
                {
                    result.Add(agent);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// A coroutine that orders each living, active player agent in turn to attack the acquired
    /// target. An idle agent uses its skill when autoskill is set and the skill is ready, and a
    /// quick attack otherwise. Agents that are not idle are skipped. The delay is also waited after
    /// the last agent, so three agents with a delay of 0.2 s take 0.6 s.
    /// </summary>
    public IEnumerator PerformPlayerAttack (float delay, bool autoskill = true) {
		AcquireTarget ();

        // The agent list is taken once at the start, so agents that join or die during the waits
        // do not change this run.
        List<Agent> playeragents = GetLivingActivePlayerAgents();

        int index = 0;
        while(index < playeragents.Count)
        {
            Agent agent = playeragents[index];
            agent.SetTarget(playertarget);
            if (agent.hero.IsIdle())
            {
                if (autoskill && agent.SkillReady())
                {
                    agent.ReceiveMessage(Agent.Messages.SKILL, string.Empty);
                }
                else
                {
                    agent.ReceiveMessage(Agent.Messages.QUICK_ATTACK, string.Empty);
                }
            }
            yield return new WaitForSeconds(delay);
            index += 1;
        }
        yield return null;
    }

    /// <summary>
    /// Only idle agents whose skill is ready act, and only they are given the target. The call
    /// returns at once, with no wait between agents.
    /// </summary>
    public void PerformPlayerSkill()
    {
        AcquireTarget();

        List<Agent> playeragents = GetLivingActivePlayerAgents();

        for (int i = 0; i < playeragents.Count; i++)
        {
            Agent agent = playeragents[i];
            if (agent.hero.IsIdle() && agent.SkillReady())
            {
                agent.SetTarget(playertarget);
                agent.ReceiveMessage(Agent.Messages.SKILL, string.Empty);
            }
        }
    }

    /// <summary>
    /// Performs the player block.
    /// Returns true of performing block successfully.
    /// </summary>
    /// <param name="autoskill">If set to <c>true</c> autoskill.</param>
    public bool PerformPlayerBlock(bool autoskill = true)
    {
        bool guard = false;

        List<Agent> playeragents = GetLivingActivePlayerAgents();

        for (int i = 0; i < playeragents.Count; i++)
        {
            Agent agent = playeragents[i];
            if (agent.hero.IsIdle())
            {
                agent.SetTarget(playertarget);
                agent.ReceiveMessage(Agent.Messages.GUARD, string.Empty);
                guard = true;
            }
        }
        return guard;
    }

    public virtual void UpdateLimitSkill(float fill) {
	}
		
	/// <summary>
	/// The first call creates the "Client" root under this manager, and every agent's object is
	/// parented under it. Asset loading starts here, and ValidateModels later waits for it.
	/// Dictionary.Add throws an exception if an agent with the same id is already stored.
	/// </summary>
	public Agent AddAgent(Hero hero, bool isPlayer, bool isBoss) {

		if (root == null) {
			root = new GameObject ();
			root.name = "Client";
			root.transform.SetParent (gameObject.transform, false);
		}

		if (agents == null) {
			agents = new Dictionary<int, Agent> ();
		}

		GameObject go = new GameObject ();
		go.transform.SetParent (root.transform, false);
		Agent agent = go.AddComponent<Agent> ();
		agent.Init (server, hero, isPlayer, isBoss);
		agent.LoadAssets ();
		agents.Add (agent.id, agent);

		return agent;
	}

	/// <summary>
	/// Returns null for an unknown id instead of throwing.
	/// </summary>
	public Agent GetAgent(int id) {
		if (agents.ContainsKey (id)) {
			return agents [id];
		}
		return null;
	}

    /// <summary>
    /// The base state change comes first, and then the server is told the battle has exited.
    /// </summary>
    public override void OnEndBattle()
    {
        base.OnEndBattle();

        server.BattleExited();
    }
    /// <summary>
    /// Runs from OnDisable through the base class. Agents clean themselves up before the dictionary
    /// is emptied, and the child objects left under the anchors are destroyed. The base call then
    /// destroys the root holding the agent objects.
    /// </summary>
    protected override void CleanUp () {
		// destroy all models
		if (agents != null) {
			foreach (KeyValuePair<int, Agent> item in agents) {
				item.Value.CleanUp ();
			}
			agents.Clear ();
		}

        for (int i = 0; i < PlayerAnchors.Length; i++)
        {
            foreach (Transform child in PlayerAnchors[i].transform)
            {
                GameObject.Destroy(child.gameObject);
            }
        }

        for (int i = 0; i < EnemyAnchors.Length; i++)
        {
            foreach (Transform child in EnemyAnchors[i].transform)
            {
                GameObject.Destroy(child.gameObject);
            }
        }

        base.CleanUp ();
	}
}
