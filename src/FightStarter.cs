/*
 * Sets up a one-on-one fight. It builds player and enemy HeroStats and asynchronously loads each
 * hero's prefab. Once both sides have loaded, it attaches and prepares Hero components, registers
 * them with FIGHTManager and DummyServer, and starts the battle. Besides the gym path, Randomise
 * loads game data from JSON and picks random models from HeroModelIDs. The load counters and
 * stored stats are shared between Init and the load callbacks; the GymHero overload clears the
 * counters before loading.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using GameDataEditor;
using Newtonsoft.Json;
using Obsanex.JsonContracts;
using Zallevex.JsonContractor;
using Zallevex.Repository;
using Newtonsoft.Json.Linq;

public class FIGHTStarter : MonoBehaviour
{
    [System.NonSerialized]
    private GameDataLoader GameDataLoader;

    /// <summary>
    /// Model ids as numeric strings; StartRandomise picks from them and parses each with int.Parse.
    /// </summary>
    public string[] HeroModelIDs;

    public AudioClip audioOnButtonPressed;
    
    /// <summary>
    /// Counts of prefabs that loaded successfully for each side. The fight starts when they equal
    /// playerHeroesToLoad and enemyheroesToLoad.
    /// </summary>
    private int loaded_players = 0,loaded_enemies = 0;
    private int models_loaded;
    private int sets_loaded;
    private int active_characters_each = 1;
    private int playerHeroesToLoad     = 1;
    private int enemyheroesToLoad      = 1;

    private int mGymId;

    private HeroStats originalHeroStats;
    private HeroStats myHeroStats;
    private HeroStats enemyHeroStats;
    private bool initialised = false;
    private bool randomised_data;
    private bool ranked_or_practise;

    public void Randomise()
    {
        Init(1, new HeroStats(), new HeroStats(), true, true);
    }

    GameObject debugger_ui;
    /// <summary>
    /// Copies the gym enemy and the assigned player into new HeroStats objects with new combat and
    /// skill blocks. It calls Update on each and sets hp to hpMax, then delegates to the HeroStats
    /// overload.
    /// </summary>
    public void Init(int gymid, HeroStats assignedPlayerHeroStats, GymHero enemyHeroStats, bool ranked_or_practise, int challengerRank = -1, bool randomise_data = false)
    {
        HeroStats newEnemy = new HeroStats();
        newEnemy.id = enemyHeroStats.id;
        newEnemy.lv = enemyHeroStats.lv;

        newEnemy.info = new HeroCombatStats();
        newEnemy.info.atk = enemyHeroStats.info.atk;
        newEnemy.info.def = enemyHeroStats.info.def;
        newEnemy.info.sta = enemyHeroStats.info.sta;

        newEnemy.sk = new Skill();
        newEnemy.sk.bsid = enemyHeroStats.sk.bsid;
        newEnemy.sk.spid = enemyHeroStats.sk.spid;

        newEnemy.Update();
        newEnemy.hp = newEnemy.hpMax;

        HeroStats newPlayer = new HeroStats();
        newPlayer.id = assignedPlayerHeroStats.id;
        newPlayer.lv = assignedPlayerHeroStats.lv;

        newPlayer.info = new HeroCombatStats();
        newPlayer.info.atk = assignedPlayerHeroStats.info.atk;
        newPlayer.info.def = assignedPlayerHeroStats.info.def;
        newPlayer.info.sta = assignedPlayerHeroStats.info.sta;

        newPlayer.sk = new Skill();
        newPlayer.sk.bsid = assignedPlayerHeroStats.sk.bsid;
        newPlayer.sk.spid = assignedPlayerHeroStats.sk.spid;

        newPlayer.Update();
        newPlayer.hp = newPlayer.hpMax;

        // In debug mode, a DebugUI panel is created pointing at this GameObject and the dummy
        // server's debug flag is toggled.
        if(GameInfo.gIsFIGHTDebugging)
        {
            var prefab = GetFightDebugPrefab();
            debugger_ui = Instantiate(prefab);

            FightDebugger fightDebugger = debugger_ui.GetComponent<FightDebugger>();

            fightDebugger.FightManager = gameObject;

            GetComponentInParent<DummyServer>().ToggleDebug();
        }

        // The caller's original player stats, not the copy, are kept here and on FIGHTManager.
        originalHeroStats = assignedPlayerHeroStats;
        FIGHTManager fightManager = GetComponent<FIGHTManager>();

        fightManager.OriginalPlayerHero = assignedPlayerHeroStats;
        fightManager.mChallengerRank = challengerRank;

        // Counters are cleared before any prefab load is requested, so the callbacks count from
        // zero.
        loaded_players = loaded_enemies = 0;
        Init(gymid, newPlayer, newEnemy, ranked_or_practise, randomise_data);
    }

    public void Init(int gymid, HeroStats assignedPlayerHeroStats, HeroStats enemyHeroStats, bool ranked_or_practise, bool randomise_data = false)
    {
        this.ranked_or_practise = ranked_or_practise;
        this.randomised_data = randomise_data;

        // Without randomisation, the given stats are used as they are and both prefabs are
        // requested. With it, game data is read from JSON and StartRandomise chooses the models.
        if (!randomise_data)
        {
            mGymId = gymid;

            enemyHeroStats.Update();
            myHeroStats = assignedPlayerHeroStats;
            this.enemyHeroStats = enemyHeroStats;

            {
                // Prefab names use the hero id padded to four digits, e.g. id 7 gives
                // prefab_hero_0007.prefab.
                string name = string.Format("Models_hero_prefabs/prefab_hero_{0}.prefab", 
                    (myHeroStats.id).ToString("0000"));

                // Completion arrives later through OnPlayerModelLoaded and OnEnemyModelLoaded;
                // each callback checks whether both sides are done.
                MonoSingleton<AssetLoader>.Instance.InstantiateAsync(name, OnPlayerModelLoaded);
            }

            {
                string name = string.Format("Models_hero_prefabs/prefab_hero_{0}.prefab", 
                    (enemyHeroStats.id).ToString("0000"));

                MonoSingleton<AssetLoader>.Instance.InstantiateAsync(name, OnEnemyModelLoaded);
            }
        }
        else
        {
            TextAsset txtFile = MonoSingleton<AssetLoader>.Instance.Load<TextAsset>("GameData_GameRepo/gamedata.json");

            GameDBRepo gameDB = Parse(txtFile.text);

            // The hero and localization repositories are filled from the parsed game data.
            HeroRepo.Init(gameDB);

            GUILocalizationRepo.Init (gameDB);

            StartRandomise();
        }
    }

    private void StartRandomise()
    {
        for (int i = 0; i < active_characters_each; ++i)
        {
            // Random.Range with int arguments excludes the maximum, so the index runs from 0 to
            // Length-1; Floor and the cast leave that integer unchanged.
            int rand_player_model = (int)Mathf.Floor(UnityEngine.Random.Range(0,HeroModelIDs.Length));
            int rand_enemy_model = (int)Mathf.Floor(UnityEngine.Random.Range(0, HeroModelIDs.Length));

            GameObject myHero = new GameObject();
            GameObject enemyHero = new GameObject();



            int my_model_id = int.Parse(HeroModelIDs[rand_player_model]);
            int enemy_model_id = int.Parse(HeroModelIDs[rand_enemy_model]);

            // Only the id is set here. AddHero later randomises skills and stats because
            // randomised_data is true on this path.
            myHeroStats = new HeroStats();
            enemyHeroStats = new HeroStats();

            myHeroStats.id = my_model_id;
            enemyHeroStats.id = enemy_model_id;

            {
                string name = string.Format("Models_hero_prefabs/prefab_hero_{0}.prefab", (my_model_id).ToString("0000"));

                MonoSingleton<AssetLoader>.Instance.InstantiateAsync(name, OnPlayerModelLoaded);
            }

            {
                string name = string.Format("Models_hero_prefabs/prefab_hero_{0}.prefab", (enemy_model_id).ToString("0000"));

                MonoSingleton<AssetLoader>.Instance.InstantiateAsync(name, OnEnemyModelLoaded);
            }
        }
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
        if(debugger_ui)
            Destroy(debugger_ui);
    }

    /// <summary>
    /// A null prefab is not counted, yet the completion check still runs. If a load fails, the
    /// counts never reach their targets and the fight does not start.
    /// </summary>
    private void OnPlayerModelLoaded(GameObject animobj)
    {
        if(animobj != null)
        {
            AddHero(animobj, true, randomised_data);
            loaded_players++;
        }

        // Whichever side finishes last satisfies both counts and starts the fight.
        if(loaded_players == playerHeroesToLoad && loaded_enemies == enemyheroesToLoad)
        {
            StartFight();
        }
    }

    private void OnEnemyModelLoaded(GameObject animobj)
    {
        if(animobj != null)
        {
            AddHero(animobj, false, randomised_data);
            loaded_enemies++;
        }

        if(loaded_players == playerHeroesToLoad && loaded_enemies == enemyheroesToLoad)
        {
            StartFight();
        }
    }

    void StartFight()
    {
        FIGHTManager fightManager = GetComponent<FIGHTManager>();

        // FIGHTManager is initialised before the dummy server is linked to it as client and told
        // to start the battle.
        fightManager.Init(mGymId, 1.5f, ranked_or_practise);

        DummyServer dummy         = GetComponent<DummyServer>();

        dummy.client = fightManager;

        dummy.StartBattle(1.5f);
        initialised = true;
    }

    void OnAnimObjLoaded(GameObject animobj)
    {
    }


    /// <summary>
    /// Fills in skill choices, optional random stats and action timings for a hero whose stats are
    /// already assigned.
    /// </summary>
    public static void PrepareHero(ref Hero hero, bool randomise_skills=false, bool randomise_stats=false)
    {
        if(randomise_skills)
        {
            var heroJson = SafeHeroRepo.GetHeroById(hero.stats.id);
            // Skill id lists come from the hero's data as semicolon-separated text, e.g. "101;102"
            // becomes [101, 102]. They are built only when not already present.
            if(hero.basic_skill_ids == null)
            {
                var tbid_string = heroJson.basicattgrpid;
                var bsids = tbid_string.Split(';');

                hero.basic_skill_ids = new List<int>();

                foreach(var id in bsids)
                {
                    hero.basic_skill_ids.Add(int.Parse(id));
                }
            }

            if(hero.special_skill_ids == null)
            {
                var tsid_string = heroJson.specattgrpid;
                var ssids = tsid_string.Split(';');

                hero.special_skill_ids = new List<int>();

                foreach(var id in ssids)
                {
                    hero.special_skill_ids.Add(int.Parse(id));
                }
            }

            // A new Skill replaces any existing one before a random entry from each list is
            // chosen.
            hero.stats.sk = new Skill();

            hero.basic_skill_group_index = ClientUtils.RandomInt(0, hero.basic_skill_ids.Count - 1);
            hero.special_skill_group_index = ClientUtils.RandomInt(0, hero.special_skill_ids.Count - 1);

            hero.stats.sk.bsid = hero.basic_skill_ids[hero.basic_skill_group_index];
            hero.stats.sk.spid = hero.special_skill_ids[hero.special_skill_group_index];
        }

        if(randomise_stats)
        {
            // Integer Random.Range excludes the maximum, so the level is 5 to 9 and attack and
            // defence are 0 to 14. Stats are then updated and HP restored.
            hero.stats.lv = UnityEngine.Random.Range(5, 10);
            hero.stats.info.atk = UnityEngine.Random.Range(0, 15);
            hero.stats.info.def = UnityEngine.Random.Range(0, 15);
            hero.stats.Update();
            hero.stats.RestoreHP();
        }

        var basic_skill = SafeHeroRepo.GetSkillById(hero.stats.sk.bsid);
        var special_skill = SafeHeroRepo.GetSkillById(hero.stats.sk.spid);

        hero.quick_attack_startup  = 0.5f;
        // Startup plus cooldown equals the skill's display time, e.g. a display time of 1.2 gives
        // a 0.7 cooldown. Hero.StartQuickAttack's timer therefore lasts exactly the display time.
        hero.quick_attack_cooldown = basic_skill.displaytime - hero.quick_attack_startup;

        hero.charge_attack_cast_time = 0.5f;
        hero.charge_attack_startup   = 0.5f;
        hero.charge_attack_cooldown = special_skill.displaytime - hero.charge_attack_startup; 

        hero.guard_cooldown = 0.5f;
        hero.guard_window = 0.5f;

        // A hero with 0 HP is raised to 1 before entering the fight.
        if(hero.stats.hp == 0) hero.stats.hp = 1;
    }

    void AddHero(GameObject hero, bool isPlayer, bool randomise = false)
    {
        // Adds the Hero component and initialises it with the stats stored for that side.
        hero.AddComponent<Hero>();

        if(isPlayer)
        {
            hero.GetComponent<Hero>().Init(myHeroStats);
        }
        else
        {
            hero.GetComponent<Hero>().Init(enemyHeroStats);
        }

        Hero fighter = hero.GetComponent<Hero>();
        FIGHTStarter.PrepareHero(ref fighter, randomise, randomise);

        if(isPlayer == false)
        {
            // The enemy gets double max HP and starts full, e.g. 80 becomes 160 for both values.
            // Both attack cooldowns are fixed at 2, overriding PrepareHero's values.
            fighter.stats.hp = fighter.stats.hpMax = fighter.stats.hpMax*2;

            fighter.quick_attack_cooldown = 2;
            fighter.charge_attack_cooldown = 2;
        }
        else
        {
            // The player's quick attack has no startup and a cooldown equal to the whole display
            // time. The total timer is unchanged, but Hero.Update switches to QUICK_ATTACK on the
            // first frame after the attack starts.
            fighter.quick_attack_startup = 0;
            var skill = SafeHeroRepo.GetSkillById(fighter.stats.sk.bsid);
            fighter.quick_attack_cooldown = skill.displaytime;
        }

        FIGHTManager fightManager = GetComponent<FIGHTManager>();
        DummyServer dummy = GetComponent<DummyServer>();

        // FIGHTManager and the dummy server both register the same GameObject.
        if(isPlayer)
        {
            fightManager.AddPlayerHero(hero);
            dummy.AddPlayerHero(hero);
        }
        else
        {
            fightManager.AddEnemyHero(hero);
            dummy.AddEnemyHero(hero);
        }
    }

    GameObject GetFightDebugPrefab()
    {
        // Loads the DebugUI prefab from a Resources folder.
        return Resources.Load<GameObject>("DebugUI");
    }

    /// <summary>
    /// Deserializes the game database. On failure it reads GameDBHash from the raw JSON: if the
    /// hash differs from GameDBRepo.GetSchemaHash it throws a wrapping exception, otherwise it
    /// rethrows the original error.
    /// </summary>
    private static GameDBRepo Parse(string strGameDB)
    {
        GameDBRepo gameDB;
        try
        {
            gameDB = JsonConvert.DeserializeObject<GameDBRepo>(strGameDB);
        }
        catch(Exception e)
        {
            var jObject = JObject.Parse(strGameDB);
            var hash = (uint)jObject["GameDBHash"];
            if(hash != GameDBRepo.GetSchemaHash())
            {
                throw new Exception("!!! Mismatched GameDB Hash. Update jsoncontracts and gamedata again.", e);
            }
            else
            {
                throw e;
            }
        }

        return gameDB;
    }
}
