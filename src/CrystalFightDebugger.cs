/*
 * Provides an on-screen debug panel for a one-on-one crystal fight. It reads the active player and
 * enemy heroes from the CrystalFightManager on FightManager, lets input fields and buttons change
 * their ID, level and selected skills, and pushes each change to the AuthoritativeController. Init
 * must run first, after FightManager is assigned: it puts the controller into debug mode, hooks
 * the four input fields and seeds the tracked IDs. Every frame, Update formats both heroes' stats
 * into the two text fields. The tracked IDs are the only state kept between calls, and the
 * step-by-one ID buttons work from them.
 */
using UnityEngine;
using UnityEngine.UI;
using Zallevex.JsonContractor;
using Assets.Scripts.GUI.UI_Fight;
using Soul = Obsanex.JsonContracts.SoulJson;
using Wing = Obsanex.JsonContracts.WingJson;
using Zallevex.Repository;
using Zallevex.Common.Entities;

public class CrystalFightDebugger : MonoBehaviour
{
    /// <summary>
    /// Object that holds the fight components. Every method looks its components up here on each
    /// call, so it must be set before Init or any button handler runs.
    /// </summary>
    public GameObject FightManager;

    public Text playerDebugText;
    public Text enemyDebugText;

    /// <summary>
    /// Last ID applied or read for each side. IncrementHeroID and DecrementHeroID step from these
    /// rather than from the hero itself, and they stay 0 if no hero was active at Init.
    /// </summary>
    private int currentPlayerID;
    private int currentEnemyID;

    public InputField playerID;
    public InputField enemyID;

    public InputField playerlevel;
    public InputField enemylevel;

    /// <summary>
    /// Assigning a new SubmitEvent to onEndEdit replaces any listeners the field already had, so
    /// each field calls only its matching setter when editing ends.
    /// </summary>
    public void Init()
    {
        var system = FightManager.GetComponent<CrystalFightManager>();
        var server = FightManager.GetComponent<AuthoritativeController>();
        server.SetDebug(true);

        UnityEngine.UI.InputField.SubmitEvent playerHeroEvent = new UnityEngine.UI.InputField.SubmitEvent();
        playerHeroEvent.AddListener(SetPlayerHeroIDString);
        playerID.onEndEdit = playerHeroEvent;

        UnityEngine.UI.InputField.SubmitEvent enemyHeroEvent = new UnityEngine.UI.InputField.SubmitEvent();
        enemyHeroEvent.AddListener(SetEnemyHeroIDString);
        enemyID.onEndEdit = enemyHeroEvent;

        UnityEngine.UI.InputField.SubmitEvent playerHeroLevelEvent = new UnityEngine.UI.InputField.SubmitEvent();
        playerHeroLevelEvent.AddListener(SetPlayerHeroLevelString);
        playerlevel.onEndEdit = playerHeroLevelEvent;

        UnityEngine.UI.InputField.SubmitEvent enemyHeroLevelEvent = new UnityEngine.UI.InputField.SubmitEvent();
        enemyHeroLevelEvent.AddListener(SetEnemyHeroLevelString);
        enemylevel.onEndEdit = enemyHeroLevelEvent;

        // Seeds the tracked IDs from the heroes active now; a side with no active, living hero
        // leaves its ID untouched.
        Hero h;
        system.GetCurrentHeroStats(true, out h);

        Hero e;
        system.GetCurrentHeroStats(false, out e);

        if (h != null)
        {
            currentPlayerID = h.stats.id;
        }
        if (e != null)
        {
            currentEnemyID = e.stats.id;
        }
    }

    public void Timeout()
    {
         var system = FightManager.GetComponent<Base1v1FightManager>();
         var launcher = FightManager.GetComponent<CrystalFIGHTStarter>();
         var server = FightManager.GetComponent<AuthoritativeController>();

        // Jumps the elapsed fight time forward to 99 by writing the field directly on the
        // Base1v1FightManager component.
        system.time_elapsed = 99;
    }

    public void Cruel()
    {
         var system = FightManager.GetComponent<CrystalFightManager>();
        // Flips the flag on each call, so one button both turns it on and turns it off.
        system.attacking_defeated_hero = !system.attacking_defeated_hero;
    }

    public void ResetFIGHT()
    {
         var system = FightManager.GetComponent<CrystalFightManager>();
         var launcher = FightManager.GetComponent<CrystalFIGHTStarter>();
         var server = FightManager.GetComponent<AuthoritativeController>();
        // The fight manager is reset first (agents, clock and battle state), then the controller.
        system.Reset();
        server.Reset();
    }

    /// <summary>
    /// ToggleDebug, ToggleIWin and ToggleILose keep no state of their own; each call flips the
    /// matching switch on the AuthoritativeController.
    /// </summary>
    public void ToggleDebug()
    {
        var system = FightManager.GetComponent<CrystalFightManager>();
        var launcher = FightManager.GetComponent<CrystalFIGHTStarter>();
        var server = FightManager.GetComponent<AuthoritativeController>();
        server.ToggleDebug();
    }

    public void ToggleIWin()
    {
        var system = FightManager.GetComponent<CrystalFightManager>();
        var launcher = FightManager.GetComponent<CrystalFIGHTStarter>();
        var server = FightManager.GetComponent<AuthoritativeController>();
        server.ToggleIWin();

    }

    public void ToggleILose()
    {
        var system = FightManager.GetComponent<CrystalFightManager>();
        var launcher = FightManager.GetComponent<CrystalFIGHTStarter>();
        var server = FightManager.GetComponent<AuthoritativeController>();
        server.ToggleILose();

    }

    /// <summary>
    /// Selects the next special skill for the chosen side (true for player) and wraps to the first
    /// after the last: with three IDs and index 2, (2 + 1) % 3 gives 0. It returns without change
    /// if no hero is active or the hero has no special skills, which also keeps the modulo from
    /// dividing by zero.
    /// </summary>
    public void IncrementHeroSpecialSkill(bool player_or_enemy)
    {
        var system = FightManager.GetComponent<CrystalFightManager>();
        var server = FightManager.GetComponent<AuthoritativeController>();

        Hero hero;
        system.GetCurrentHeroStats(player_or_enemy, out hero);

        if (hero == null || hero.special_skill_ids.Count < 1)
            return;

        hero.special_skill_group_index = (hero.special_skill_group_index + 1) % hero.special_skill_ids.Count;
        hero.stats.sk.spid = hero.special_skill_ids[hero.special_skill_group_index];
        // Skill effects are recached after spid changes so the agent's visuals match the new
        // skill; then only the controller is given the updated hero.
        hero.gameObject.GetComponent<Agent>().CacheSkillEfx();

        server.SetCurrentHeroStats(player_or_enemy, hero);
    }

    /// <summary>
    /// Steps backward through special skills and wraps from index 0 to the last entry: with three
    /// IDs, 0 - 1 gives -1, which becomes 2.
    /// </summary>
    public void DecrementHeroSpecialSkill(bool player_or_enemy)
    {
        var system = FightManager.GetComponent<CrystalFightManager>();
        var server = FightManager.GetComponent<AuthoritativeController>();

        Hero hero;
        system.GetCurrentHeroStats(player_or_enemy, out hero);

        if (hero == null || hero.special_skill_ids.Count < 1)
            return;

        int index = hero.special_skill_group_index - 1;
        if (index < 0) index = hero.special_skill_ids.Count - 1;

        hero.special_skill_group_index = index;
        hero.stats.sk.spid = hero.special_skill_ids[hero.special_skill_group_index];
        hero.gameObject.GetComponent<Agent>().CacheSkillEfx();
        server.SetCurrentHeroStats(player_or_enemy, hero);
    }

    /// <summary>
    /// Same forward cycling as the special-skill version, applied to basic_skill_ids and
    /// stats.sk.bsid.
    /// </summary>
    public void IncrementHeroBasicSkill(bool player_or_enemy)
    {
        var system = FightManager.GetComponent<CrystalFightManager>();
        var server = FightManager.GetComponent<AuthoritativeController>();

        Hero hero;
        system.GetCurrentHeroStats(player_or_enemy, out hero);

        if (hero == null || hero.basic_skill_ids.Count < 1)
            return;

        hero.basic_skill_group_index = (hero.basic_skill_group_index + 1) % hero.basic_skill_ids.Count;
        hero.stats.sk.bsid = hero.basic_skill_ids[hero.basic_skill_group_index];
        hero.gameObject.GetComponent<Agent>().CacheSkillEfx();

        server.SetCurrentHeroStats(player_or_enemy, hero);
    }

    /// <summary>
    /// Backward step over basic skills, with the same wrap to the last index as
    /// DecrementHeroSpecialSkill.
    /// </summary>
    public void DecrementHeroBasicSkill(bool player_or_enemy)
    {
        var system = FightManager.GetComponent<CrystalFightManager>();
        var server = FightManager.GetComponent<AuthoritativeController>();

        Hero hero;
        system.GetCurrentHeroStats(player_or_enemy, out hero);

        if (hero == null || hero.basic_skill_ids.Count < 1)
            return;

        int index = hero.basic_skill_group_index - 1;
        if (index < 0) index = hero.basic_skill_ids.Count - 1;

        hero.basic_skill_group_index = index;
        hero.stats.sk.bsid = hero.basic_skill_ids[hero.basic_skill_group_index];
        hero.gameObject.GetComponent<Agent>().CacheSkillEfx();
        server.SetCurrentHeroStats(player_or_enemy, hero);
    }

    /// <summary>
    /// Handler for the player ID field. Text that does not parse as an int is ignored, so the
    /// tracked ID changes only when SetHeroID has been attempted.
    /// </summary>
    public void SetPlayerHeroIDString(string data)
    {
        int results = 0;
        if (int.TryParse(data, out results))
        {
            SetHeroID(results, true);
            currentPlayerID = results;
        }
    }

    public void SetEnemyHeroIDString(string data)
    {
        int results = 0;
        if (int.TryParse(data, out results))
        {
            SetHeroID(results, false);
            currentEnemyID = results;
        }
    }

    /// <summary>
    /// Writes the new ID into the active hero of the chosen side and hands it to the manager, which
    /// checks the ID against the hero repository, reapplies fight setup and loads a new model when
    /// the ID differs. The hero is then passed to the controller.
    /// </summary>
    public void SetHeroID(int data, bool player_or_enemy)
    {
        var system = FightManager.GetComponent<CrystalFightManager>();
        var server = FightManager.GetComponent<AuthoritativeController>();
        {

            {
                Hero hero;
                system.GetCurrentHeroStats(player_or_enemy, out hero);
                hero.stats.id = data;
                system.SetCurrentHeroStats(player_or_enemy, ref hero);
                server.SetCurrentHeroStats(player_or_enemy, hero);

            }

        }
    }

    public void IncrementHeroID(bool player_or_enemy)
    {
        // Pre-increment updates the tracked ID before it is applied. A tracked player ID of 5
        // becomes 6 and SetHeroID(6, true) runs; the tracked value has advanced even if the
        // manager rejects that ID.
        var increment = player_or_enemy ? ++currentPlayerID : ++currentEnemyID;

        SetHeroID(increment, player_or_enemy);
    }
    public void DecrementHeroID(bool player_or_enemy)
    {
        // Same as the increment, stepping the tracked ID down by one before applying it, e.g. 6
        // becomes 5.
        var decrement = player_or_enemy ? --currentPlayerID : --currentEnemyID;

        SetHeroID(decrement, player_or_enemy);

    }

    /// <summary>
    /// Level field handler; non-numeric text leaves the level unchanged.
    /// </summary>
    public void SetPlayerHeroLevelString(string level)
    {
        int result;
        if (int.TryParse(level, out result))
        {
            SetHeroLevel(result, true);
        }
    }

    public void SetEnemyHeroLevelString(string level)
    {
        int result;
        if (int.TryParse(level, out result))
        {
            SetHeroLevel(result, false);
        }
    }
    /// <summary>
    /// Sets the level and lets stats.Update run on it. The hero then goes to the controller and
    /// afterwards to the manager, which reruns fight setup for it.
    /// </summary>
    public void SetHeroLevel(int level, bool player_or_enemy)
    {
        var system = FightManager.GetComponent<CrystalFightManager>();
        var server = FightManager.GetComponent<AuthoritativeController>();

        Hero hero;
        system.GetCurrentHeroStats(player_or_enemy, out hero);

        hero.stats.lv = level;
        hero.stats.Update();
        server.SetCurrentHeroStats(player_or_enemy, hero);
        system.SetCurrentHeroStats(player_or_enemy, ref hero);
    }
    /// <summary>
    /// Raises the level by one and recalculates through stats.Update, then passes the hero to the
    /// controller only.
    /// </summary>
    public void IncrementHeroLevel(bool player_or_enemy)
    {
        var system = FightManager.GetComponent<CrystalFightManager>();
        var server = FightManager.GetComponent<AuthoritativeController>();

        Hero hero;
        system.GetCurrentHeroStats(player_or_enemy, out hero);

        hero.stats.lv++;
        hero.stats.Update();
        server.SetCurrentHeroStats(player_or_enemy, hero);
    }

    /// <summary>
    /// Lowers the level by one, recalculates, and passes the hero to both the controller and the
    /// manager.
    /// </summary>
    public void DecrementHeroLevel(bool player_or_enemy)
    {
        var system = FightManager.GetComponent<CrystalFightManager>();
        var server = FightManager.GetComponent<AuthoritativeController>();

        Hero hero;
        system.GetCurrentHeroStats(player_or_enemy, out hero);

        hero.stats.lv--;
        hero.stats.Update();
        server.SetCurrentHeroStats(player_or_enemy, hero);
        system.SetCurrentHeroStats(player_or_enemy, ref hero);
    }

    // Update is called once per frame
    void Update()
    {
        var system = FightManager.GetComponent<CrystalFightManager>();
         var launcher = FightManager.GetComponent<CrystalFIGHTStarter>();
         var server = FightManager.GetComponent<AuthoritativeController>();
        // Composite format shared by both panels. Argument positions do not follow display order:
        // {8} is the level shown second, and {12} (stamina) is shown before {11} (damage
        // received).
        string debugformat = " Hero ID: {0}\n lv: {8} \n bsid: {1} \n spid: {2} \n HP: {3}/{4} \n EN: {5}/{6} \n CD: {7} \n atk: {9} \n def: {10} \n stm: {12} \n Damaged: {11}";

        Hero player;
        system.GetCurrentHeroStats(true, out player);

        if (player != null)
        {
            // Skill and hero records are looked up in the repository by the IDs in the hero's
            // stats. They supply the names, the special skill's energy cost (shown as the energy
            // maximum), and the base attack, defence and stamina.
            var playersk = SafeHeroRepo.GetSkillById(player.stats.sk.bsid);
            var playersp = SafeHeroRepo.GetSkillById(player.stats.sk.spid);
            var playerhero = SafeHeroRepo.GetHeroById(player.stats.id);

            // Displayed attack and defence are (stat + hero base) times the level's CP multiplier:
            // atk 10, baseatt 40 and a multiplier of 0.5 show 25.00.
            float playercp = SafeHeroRepo.GetCPMultiplier(player.stats.lv);

            playerDebugText.text = string.Format (debugformat,
                player.stats.id, 
                playersk.name + " (" + player.stats.sk.bsid.ToString() + ")",
                playersp.name + " (" + player.stats.sk.spid + ")",
                player.stats.hp, 
                player.stats.hpMax,
                player.CurrentEnergy,
                playersp.energy,
                player.TimeLeftOnAction().ToString("0.00"),
                player.stats.lv,
                ((player.stats.info.atk + playerhero.baseatt) * playercp).ToString("0.00"),
                ((player.stats.info.def + playerhero.basedef) * playercp).ToString("0.00"),
                server.GetDamageReceived(true),
				playerhero.basestm
                );
        }

        // The enemy panel repeats the player's formatting, with damage received read for the enemy
        // side.
        Hero enemy;
        system.GetCurrentHeroStats(false, out enemy);
        if (enemy != null)
        {
            var enemysk = SafeHeroRepo.GetSkillById(enemy.stats.sk.bsid);
            var enemysp = SafeHeroRepo.GetSkillById(enemy.stats.sk.spid);
            var enemyhero = SafeHeroRepo.GetHeroById(enemy.stats.id);

            float enemycp = SafeHeroRepo.GetCPMultiplier(enemy.stats.lv);

            enemyDebugText.text = string.Format(debugformat,
                enemy.stats.id, 
                enemysk.name + " (" + enemy.stats.sk.bsid.ToString() + ")",
                enemysp.name + " (" + enemy.stats.sk.spid + ")",
                enemy.stats.hp, 
                enemy.stats.hpMax,
                enemy.CurrentEnergy,
                enemysp.energy,
                enemy.TimeLeftOnAction().ToString("0.00"),
                enemy.stats.lv,
                ((enemy.stats.info.atk + enemyhero.baseatt) * enemycp).ToString("0.00"),
                ((enemy.stats.info.def + enemyhero.basedef) * enemycp).ToString("0.00"),
                server.GetDamageReceived(false),
                enemyhero.basestm
                );
        }
    }


}
