/*
 * Drives a debug panel for a one-on-one fight. It hooks four input fields and provides handlers
 * that change the player or enemy hero's id, level and selected skills. It also redraws both
 * heroes' stats every frame. Each edit follows one pattern: read the current Hero from
 * FIGHTManager, change it, then hand it to both FIGHTManager and DummyServer so the two hold the
 * same hero. The player_or_enemy flag is true for the player and false for the enemy throughout.
 * Init needs FightManager assigned first, because every handler reaches the fight components
 * through that GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class FightDebugger : MonoBehaviour
{
    /// <summary>
    /// GameObject expected to carry the fight components (FIGHTManager, Base1v1FightManager,
    /// FIGHTStarter, DummyServer). The handlers look these up with GetComponent on each call rather
    /// than caching them.
    /// </summary>
    public GameObject FightManager;

    public Text playerDebugText;
    public Text enemyDebugText;

    /// <summary>
    /// Last hero ids chosen for each side. Init seeds them from the heroes present, and
    /// IncrementHeroID and DecrementHeroID step from them.
    /// </summary>
    private int currentPlayerID;
    private int currentEnemyID;

    public InputField playerID;
    public InputField enemyID;
    public InputField playerlevel;
    public InputField enemylevel;

    public void Init()
    {
        // The local named FightManager hides the GameObject field, so this.FightManager is needed
        // to reach the field; the same shadowing recurs in most methods below.
        FIGHTManager FightManager = this.FightManager.GetComponent<FIGHTManager>();
        DummyServer server = this.FightManager.GetComponent<DummyServer>();

        server.SetDebug(true);
        // Each field gets a fresh SubmitEvent that replaces its onEndEdit, so the text is parsed
        // once editing ends rather than on every keystroke.
        InputField.SubmitEvent playerHeroEvent = new InputField.SubmitEvent();
        playerHeroEvent.AddListener(SetPlayerHeroIDString);
        playerID.onEndEdit = playerHeroEvent;

        InputField.SubmitEvent enemyHeroEvent = new InputField.SubmitEvent();
        enemyHeroEvent.AddListener(SetEnemyHeroIDString);
        enemyID.onEndEdit = enemyHeroEvent;


        InputField.SubmitEvent playerHeroLevelEvent = new InputField.SubmitEvent();
        playerHeroLevelEvent.AddListener(SetPlayerHeroLevelString);
        playerlevel.onEndEdit = playerHeroLevelEvent;

        InputField.SubmitEvent enemyHeroLevelEvent = new InputField.SubmitEvent();
        enemyHeroLevelEvent.AddListener(SetEnemyHeroLevelString);
        enemylevel.onEndEdit = enemyHeroLevelEvent;

        Hero player, enemy;
        FightManager.GetCurrentHeroStats(true, out player);
        FightManager.GetCurrentHeroStats(false, out enemy);

        // A side may have no hero yet; its tracked id then keeps its previous value, 0 on a first
        // Init.
        if(player != null)
            currentPlayerID = player.stats.id;
        if(enemy != null)
            currentEnemyID = enemy.stats.id;
    }

    public void Timeout()
    {
        Base1v1FightManager script = FightManager.GetComponent<Base1v1FightManager>();
        FIGHTStarter starter = FightManager.GetComponent<FIGHTStarter>();
        DummyServer dummy = FightManager.GetComponent<DummyServer>();

        // Chained assignment gives the dummy server and Base1v1FightManager the same elapsed time,
        // so the two stay equal.
        dummy.time_elapsed = script.time_elapsed = 99;
    }

    public void Cruel()
    {
        FIGHTManager FightManager = this.FightManager.GetComponent<FIGHTManager>();
        FIGHTStarter starter = FightManager.GetComponent<FIGHTStarter>();
        DummyServer dummy = FightManager.GetComponent<DummyServer>();

        // Flips the flag on the dummy server and copies the new value to FIGHTManager, so repeated
        // toggles keep the two matching.
        dummy.attacking_defeated_hero = !dummy.attacking_defeated_hero;
        FightManager.attacking_defeated_hero = dummy.attacking_defeated_hero;
    }

    public void ResetFIGHT()
    {
        // GetComponent on a component searches that component's GameObject, so starter and dummy
        // come from the same object as the manager.
        Base1v1FightManager FightManager = this.FightManager.GetComponent<Base1v1FightManager>();
        FIGHTStarter starter = FightManager.GetComponent<FIGHTStarter>();
        DummyServer dummy = FightManager.GetComponent<DummyServer>();

        FightManager.Reset();
        dummy.Reset();
    }

    public void ToggleDebug()
    {
        FIGHTManager FightManager = this.FightManager.GetComponent<FIGHTManager>();
        FIGHTStarter starter = FightManager.GetComponent<FIGHTStarter>();
        DummyServer dummy = FightManager.GetComponent<DummyServer>();

        // Whatever the dummy server's toggle returns is passed to FIGHTManager.SetDebug, so the
        // manager follows the server's new setting.
        FightManager.SetDebug(dummy.ToggleDebug());
    }

    public void ToggleIWin()
    {
        FIGHTManager FightManager = this.FightManager.GetComponent<FIGHTManager>();
        FIGHTStarter starter = FightManager.GetComponent<FIGHTStarter>();
        DummyServer dummy = FightManager.GetComponent<DummyServer>();

        dummy.ToggleIWin();
    }

    public void ToggleILose()
    {
        FIGHTManager FightManager = this.FightManager.GetComponent<FIGHTManager>();
        FIGHTStarter starter = FightManager.GetComponent<FIGHTStarter>();
        DummyServer dummy = FightManager.GetComponent<DummyServer>();

        dummy.ToggleiLose();
    }

    public void IncrementHeroSpecialSkill(bool player_or_enemy)
    {
        FIGHTManager FightManager = this.FightManager.GetComponent<FIGHTManager>();
        DummyServer dummy = FightManager.GetComponent<DummyServer>();

        Hero hero;
        FightManager.GetCurrentHeroStats(player_or_enemy, out hero);

        // A hero with no special skills is left unchanged; this also keeps the modulo below from
        // dividing by zero.
        if(hero.special_skill_ids.Count < 1)
        {
            return;
        }

        // Wraps forward: with three skills, index 2 becomes (2+1)%3 = 0. The chosen id then goes
        // into the hero's active special skill slot.
        hero.special_skill_group_index = (hero.special_skill_group_index+1)%hero.special_skill_ids.Count;
        hero.stats.sk.spid = hero.special_skill_ids[hero.special_skill_group_index];

        // Both FIGHTManager and the dummy server receive the edited hero, so their copies of the
        // current skill match.
        FightManager.SetCurrentHeroStats(player_or_enemy, ref hero);
        // dummy
        dummy.SetCurrentHeroStats(player_or_enemy, hero);
    }

    public void DecrementHeroSpecialSkill(bool player_or_enemy)
    {
        FIGHTManager FightManager = this.FightManager.GetComponent<FIGHTManager>();
        DummyServer dummy = FightManager.GetComponent<DummyServer>();

        Hero hero;
        FightManager.GetCurrentHeroStats(player_or_enemy, out hero);

        if(hero.special_skill_ids.Count < 1)
        {
            return;
        }

        // Wraps backward: index 0 becomes -1 and is replaced by Count-1, so with three skills the
        // sequence runs 2, 1, 0, 2.
        var index = hero.special_skill_group_index-1;
        if(index < 0)
        {
            index = hero.special_skill_ids.Count-1;
        }
        hero.special_skill_group_index = index;
        hero.stats.sk.spid = hero.special_skill_ids[hero.special_skill_group_index];

        FightManager.SetCurrentHeroStats(player_or_enemy, ref hero);
        // dummy
        dummy.SetCurrentHeroStats(player_or_enemy, hero);
    }

    public void IncrementHeroBasicSkill(bool player_or_enemy)
    {
        FIGHTManager FightManager = this.FightManager.GetComponent<FIGHTManager>();
        DummyServer dummy = FightManager.GetComponent<DummyServer>();

        Hero hero;
        FightManager.GetCurrentHeroStats(player_or_enemy, out hero);

        if(hero.basic_skill_ids.Count < 1)
        {
            return;
        }

        // Same forward wrap as the special skill, applied to the basic skill list and the bsid
        // slot.
        hero.basic_skill_group_index = (hero.basic_skill_group_index+1)%hero.basic_skill_ids.Count;
        hero.stats.sk.bsid = hero.basic_skill_ids[hero.basic_skill_group_index];

        FightManager.SetCurrentHeroStats(player_or_enemy, ref hero);
        // dummy
        dummy.SetCurrentHeroStats(player_or_enemy, hero);
    }

    public void DecrementHeroBasicSkill(bool player_or_enemy)
    {
        FIGHTManager FightManager = this.FightManager.GetComponent<FIGHTManager>();
        DummyServer dummy = FightManager.GetComponent<DummyServer>();

        Hero hero;
        FightManager.GetCurrentHeroStats(player_or_enemy, out hero);

        if(hero.basic_skill_ids.Count < 1)
        {
            return;
        }

        // Backward wrap for basic skills: index 0 jumps to the last entry of the list.
        var index = hero.basic_skill_group_index-1;
        if(index < 0)
        {
            index = hero.basic_skill_ids.Count-1;
        }
        hero.basic_skill_group_index = index;
        hero.stats.sk.bsid = hero.basic_skill_ids[hero.basic_skill_group_index];

        FightManager.SetCurrentHeroStats(player_or_enemy, ref hero);
        // dummy
        dummy.SetCurrentHeroStats(player_or_enemy, hero);
    }

    public void SetPlayerHeroIDString(string data)
    {
        int value = 0;
        // Text that is not a whole number is ignored. The tracked id changes only after a
        // successful parse, so the arrow buttons continue from the typed id.
        if(System.Int32.TryParse(data, out value))
        {
            SetHeroID(value, true);
            currentPlayerID = value;
        }
    }

    public void SetEnemyHeroIDString(string data)
    {
        int value = 0;
        if(System.Int32.TryParse(data, out value))
        {
            SetHeroID(value, false);
            currentEnemyID = value;
        }
    }

    /// <summary>
    /// Replaces the side's hero with a temporary Hero whose fresh HeroStats carries only the
    /// requested id. Level, skills and other stats are left at the defaults of a new HeroStats.
    /// </summary>
    public void SetHeroID(int data, bool player_or_enemy)
    {
        FIGHTManager FightManager = this.FightManager.GetComponent<FIGHTManager>();
        DummyServer dummy = FightManager.GetComponent<DummyServer>();

        int value = data;

        Hero hero;
        FightManager.GetCurrentHeroStats(player_or_enemy, out hero);

        // A throwaway GameObject exists only to host the Hero component. It is destroyed after
        // both receivers have been given the hero.
        Hero newHero = new GameObject().AddComponent<Hero>();
        newHero.stats = new Zallevex.JsonContractor.HeroStats();
        newHero.stats.id = value;

        FightManager.SetCurrentHeroStats(player_or_enemy, ref newHero);
        dummy.SetCurrentHeroStats(player_or_enemy, newHero);
        Destroy(newHero.gameObject);
    }

    public void IncrementHeroID(bool player_or_enemy)
    {
        // Pre-increment updates the tracked id and sends the new value, e.g. 5 becomes 6. The id
        // is not range-checked here.
        int value = player_or_enemy ? ++currentPlayerID : ++currentEnemyID;
        SetHeroID(value, player_or_enemy);
    }

    public void DecrementHeroID(bool player_or_enemy)
    {
        int value = player_or_enemy ? --currentPlayerID : --currentEnemyID;
        SetHeroID(value, player_or_enemy);
    }

    public void SetPlayerHeroLevelString(string level)
    {
        int value = 0;
        if(System.Int32.TryParse(level, out value))
        {
            SetHeroLevel(value, true);
        }
    }

    public void SetEnemyHeroLevelString(string level)
    {
        int value = 0;
        if(System.Int32.TryParse(level, out value))
        {
            SetHeroLevel(value, false);
        }
    }

    /// <summary>
    /// Sets the level on the hero read from FIGHTManager, then pushes it to the dummy server before
    /// FIGHTManager, the reverse of the order the skill handlers use.
    /// </summary>
    public void SetHeroLevel(int level, bool player_or_enemy)
    {
        FIGHTManager FightManager = this.FightManager.GetComponent<FIGHTManager>();
        DummyServer dummy = FightManager.GetComponent<DummyServer>();

        Hero hero;
        FightManager.GetCurrentHeroStats(player_or_enemy, out hero);
        hero.stats.lv = level;
        dummy.SetCurrentHeroStats(player_or_enemy, hero);
        FightManager.SetCurrentHeroStats(player_or_enemy, ref hero);
    }

    public void IncrementHeroLevel(bool player_or_enemy)
    {
        FIGHTManager FightManager = this.FightManager.GetComponent<FIGHTManager>();
        DummyServer dummy = FightManager.GetComponent<DummyServer>();

        Hero hero;
        FightManager.GetCurrentHeroStats(player_or_enemy, out hero);
        // The level moves by one with no lower or upper limit applied in this method.
        hero.stats.lv++;
        dummy.SetCurrentHeroStats(player_or_enemy, hero);
        FightManager.SetCurrentHeroStats(player_or_enemy, ref hero);
    }

    public void DecrementHeroLevel(bool player_or_enemy)
    {
        FIGHTManager FightManager = this.FightManager.GetComponent<FIGHTManager>();
        DummyServer dummy = FightManager.GetComponent<DummyServer>();

        Hero hero;
        FightManager.GetCurrentHeroStats(player_or_enemy, out hero);
        hero.stats.lv--;
        dummy.SetCurrentHeroStats(player_or_enemy, hero);
        FightManager.SetCurrentHeroStats(player_or_enemy, ref hero);
    }

    /// <summary>
    /// Runs every frame and rebuilds both debug panels from the current state. A side with no hero
    /// keeps whatever text it last showed.
    /// </summary>
    void Update()
    {
        FIGHTManager FightManager       = this.FightManager.GetComponent<FIGHTManager>();
        FIGHTStarter starter        = this.FightManager.GetComponent<FIGHTStarter>();
        DummyServer server          = this.FightManager.GetComponent<DummyServer>();

        // Placeholders are not in argument order: {8} is the level, {11} the damage received and
        // {12} the base stamina, matching the argument list below.
        string debug_string = " Hero ID: {0}\n" +
            " lv: {8} \n" +
            " bsid: {1} \n" +
            " spid: {2} \n" +
            " HP: {3}/{4} \n" +
            " EN: {5}/{6} \n" +
            " CD: {7} \n" +
            " atk: {9} \n" +
            " def: {10} \n" +
            " stm: {12} \n" +
            " Damaged: {11}";

        Hero player;
        FightManager.GetCurrentHeroStats(true, out player);

        if(player != null)
        {
            // Looks up skill and hero model data by id to show the skill names, the special
            // skill's energy cost and the model's base stats.
            var bsid = SafeHeroRepo.GetSkillById(player.stats.sk.bsid);
            var spid  = SafeHeroRepo.GetSkillById(player.stats.sk.spid);
            var model_stats = SafeHeroRepo.GetHeroById(player.stats.id);
            var cpmulti = SafeHeroRepo.GetCPMultiplier(player.stats.lv);
            // Attack and defence are shown as (hero stat + model base) times the level multiplier.
            // This is the Hero.GetAttack/GetDefence formula without their modifiers; e.g. atk 10,
            // baseatt 90 and multiplier 0.5 give 50.00. Current energy is shown against the
            // special skill's energy cost.
            playerDebugText.text = string.Format(debug_string,
                player.stats.id,
                bsid.name + " (" + player.stats.sk.bsid.ToString() + ")",
                spid.name + " (" + player.stats.sk.spid + ")",
                player.stats.hp,
                player.stats.hpMax,
                player.CurrentEnergy,
                spid.energy,
                player.TimeLeftOnAction().ToString("0.00"),
                player.stats.lv,
                ((player.stats.info.atk + model_stats.baseatt)*cpmulti).ToString("0.00"),
                ((player.stats.info.def + model_stats.basedef)*cpmulti).ToString("0.00"),
                server.GetDamageReceived(true),
                model_stats.basestm);
        }

        Hero enemy;
        FightManager.GetCurrentHeroStats(false, out enemy);

        // The enemy panel uses the same lookups and format string as the player panel.
        if(enemy != null)
        {
            var bsid = SafeHeroRepo.GetSkillById(enemy.stats.sk.bsid);
            var spid  = SafeHeroRepo.GetSkillById(enemy.stats.sk.spid);
            var model_stats = SafeHeroRepo.GetHeroById(enemy.stats.id);
            var cpmulti = SafeHeroRepo.GetCPMultiplier(enemy.stats.lv);
            enemyDebugText.text = string.Format(debug_string,
                enemy.stats.id,
                bsid.name + " (" + enemy.stats.sk.bsid.ToString() + ")",
                spid.name + " (" + enemy.stats.sk.spid + ")",
                enemy.stats.hp,
                enemy.stats.hpMax,
                enemy.CurrentEnergy,
                spid.energy,
                enemy.TimeLeftOnAction().ToString("0.00"),
                enemy.stats.lv,
                ((enemy.stats.info.atk + model_stats.baseatt)*cpmulti).ToString("0.00"),
                ((enemy.stats.info.def + model_stats.basedef)*cpmulti).ToString("0.00"),
                server.GetDamageReceived(false),
                model_stats.basestm);
        }
    }
}
