/*
 * Builds the fighters and starts a fight on the same object as the fight manager and the server
 * controller. Each hero is prepared on a temporary Hero object and registered with both of them.
 * In randomised mode it first loads and parses the game data, initialises the repositories, then
 * creates playercount player agents and enemycount enemy agents with random heroes, skills and
 * stats. StartFight then hands the manager a 2.5 s start delay and starts the battle music.
 * Without randomising, agents have to be added before Init, because the manager's Init places the
 * agents already added.
 */
using Obsanex.JsonContracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using System.Collections.Generic;
using Zallevex.Repository;
using Zallevex.JsonContractor;
using System;
using Assets.Scripts.GUI.UI_Fight;


public class BaseFIGHTStarter : MonoBehaviour {
    /// <summary>
    /// How many player and enemy agents StartRandomise creates.
    /// </summary>
    public int playercount = 9;
    public int enemycount = 1;

    /// <summary>
    /// Set by Init. It makes the enemy a boss with a fixed id, uses the higher player stat ranges
    /// and turns off the extra enemy stats in SetExtraStats.
    /// </summary>
    protected bool boss_battle = false;
    private bool ranked_or_practise;
    private bool randomised_data;
    private int mGymId;

    private const int NUM_HERO_MODELS = 1000;

    private bool initialised = false;
    
    /// <summary>
    /// A test fight with gym id 1, empty stats, ranked mode set and random data.
    /// </summary>
    public void Randomise(bool boss_fight)
    {
        Init(1, new HeroStats(), new HeroStats(), true, true, boss_fight);
    }

	/// <summary>
	/// Init the specified gymid and ranked_or_practise.
	/// </summary>
	public void Init(int gymid, HeroStats assignedPlayerHeroStats, HeroStats enemyHeroStats, bool ranked_or_practise, bool randomise_data = false, bool boss_fight = false)
	{
        this.ranked_or_practise = ranked_or_practise;
        randomised_data = randomise_data;
        mGymId = gymid;
        boss_battle = boss_fight;

        // The repositories have to be initialised before StartRandomise, because picking heroes
        // and skills reads them.
        if(randomise_data)
        {
            TextAsset text_asset = AssetLoader.Instance.Load<TextAsset>("GameData_GameRepo/gamedata.json");
            GameDBRepo repo_game_db = Parse(text_asset.text);

            GUILocalizationRepo.Init(repo_game_db);
            HeroRepo.Init(repo_game_db);
            FamilyRepo.Init(repo_game_db);

            StartRandomise();
        }
        

        StartFight();
	}

    private void StartRandomise()
    {
        for (int i = 0; i < playercount; i++)
        {
            RandomiseAgent(true);
        }
        for (int i = 0; i < enemycount; i++)
        {
            RandomiseAgent(false);
        }
    }

    /// <summary>
    /// A boss gets a fixed hero id, and its model height comes from the boss data. Any other hero
    /// gets ids drawn until SafeHeroRepo accepts one.
    /// </summary>
    private void RandomiseAgent(bool isPlayer)
    {
        //randomise heroID
        int randomHeroID = -1;

        bool isBoss = boss_battle && !isPlayer;
        if (isBoss)
        {
            randomHeroID = 17;
        }
        else
        {
            // The draw starts at -1 so that it always runs at least once. Random.Range with
            // integer bounds gives 0 to 999 here.
            while (!SafeHeroRepo.ValidateHeroID(randomHeroID))
            {
                randomHeroID = (int)Mathf.Floor(UnityEngine.Random.Range(0, NUM_HERO_MODELS));
            }
        }

        //create new HeroStats with HeroID
        HeroStats randomHeroStat = new HeroStats();
        randomHeroStat.id = randomHeroID;

        //add agent with new randomHeroStat into the fightround
        Agent newAgent = AddAgent(randomHeroStat, isPlayer, isBoss, true);
        if (isBoss)
        {
            newAgent.SetModelLocalY(FamilyRepo.GetBossById(randomHeroID).fighty);
        }
    }

    /// <summary>
    /// The Hero lives on a temporary object that is destroyed after the manager and the server have
    /// each added the agent. SetExtraStats runs after PrepareHero, so its values override the ones
    /// PrepareHero set.
    /// </summary>
    public Agent AddAgent(HeroStats hstats, bool isPlayer, bool isBoss, bool randomise = false) {
        GameObject go = new GameObject();
        go.AddComponent<Hero>();
        Hero hero = go.GetComponent<Hero>();
        hero.Init(hstats);
        PrepareHero(ref hero, randomise, randomise, isBoss, boss_battle);
        SetExtraStats(hero, isPlayer, isBoss);

        BaseBossFightManager manager = GetComponent<BaseBossFightManager>();
        Agent agent = manager.AddAgent(hero, isPlayer, isBoss);

        AuthoritativeController server = GetComponent<AuthoritativeController>();
        server.AddAgent(hero, isPlayer, isBoss);

        Destroy(go);

        return agent;
    }

    /// <summary>
    /// The player's hero at the bag index fights with a copy of its stats, so the fight does not
    /// change the hero itself; the copy keeps its limit skill and bag index.
    /// </summary>
    protected Agent AddPlayerHero(int index)
    {
        HeroStats owned = GameInfo.gPlayerInfo.GetHeroByIndex(index);
        HeroStats stats = owned.Clone();
        stats.lmsks = owned.lmsks;
        stats.bagIndex = index;
        return AddAgent(stats, true, false);
    }

    /// <summary>
    /// Only non-boss enemies are changed: their maximum HP doubles and they start full, for example
    /// 500 becomes 1000 and 1000. Both cooldowns are set to 2 s.
    /// </summary>
    protected virtual void SetExtraStats(Hero hero, bool isPlayer, bool isBoss) {
        if (isPlayer == false && boss_battle == false) {
            hero.stats.hp = hero.stats.hpMax = hero.stats.hpMax * 2;
            hero.quick_attack_cooldown = 2f;
            hero.charge_attack_cooldown = 2f;
        }
    }

    /// <summary>
    /// Fills in the skills and stats when asked, then derives the attack timings from the chosen
    /// skills. Because of that, stats.sk.bsid and stats.sk.spid have to name skills known to
    /// SafeHeroRepo.
    /// </summary>
    public static void PrepareHero(ref Hero hero, bool randomise_skills = false, bool randomise_stats = false, bool isBoss = false, bool boss_battle = false) {
        //Set random skillID
        if (randomise_skills)
        {
            // A boss takes its name and its basic and special skill groups straight from its boss
            // data.
            if (isBoss)
            {
                int monster_id = hero.stats.id;

                FamilyBossJson boss_json = FamilyRepo.GetBossById(monster_id);

                hero.stats.name = boss_json.localizedname;

                Skill boss_skill = new Skill();
                boss_skill.bsid = boss_json.basicattgrpid;
                boss_skill.spid = boss_json.specattgrpid;

                hero.stats.sk = boss_skill;
            }
            else
            {
                //try random skillset
                MonsterJson monster_json = SafeHeroRepo.GetHeroById(hero.stats.id);

                // string to array
                if (hero.basic_skill_ids == null)
                {
                    // A skill group list is built from the ";"-separated id text, a single id
                    // giving a list of one; an empty text leaves the list null and bsid or spid
                    // at the default of a new Skill.
                    if (!string.IsNullOrEmpty(monster_json.basicattgrpid))
                    {
                        string[] basic_ids = monster_json.basicattgrpid.Split(';');
                        hero.basic_skill_ids = new List<int>();

                        foreach (string id_text in basic_ids)
                        {
                            int temp = 0;
                            if (!Int32.TryParse(id_text, out temp))
                            {
                                Debug.Log("Bad string format");
                            }

                            hero.basic_skill_ids.Add(Int32.Parse(id_text));
                        }
                    }
                }

                if (hero.special_skill_ids == null)
                {
                    if (!string.IsNullOrEmpty(monster_json.specattgrpid))
                    {
                        string[] special_ids = monster_json.specattgrpid.Split(';');
                        hero.special_skill_ids = new List<int>();

                        foreach (string id_text in special_ids)
                        {
                            hero.special_skill_ids.Add(Int32.Parse(id_text));
                        }
                    }
                }

                // The skill is always a new object, so a skill group with no ids keeps the default
                // of a new Skill.
                hero.stats.sk = new Skill();
                // random index of available skills
                if (hero.basic_skill_ids != null)
                {
                    hero.basic_skill_group_index = ClientUtils.RandomInt(0, hero.basic_skill_ids.Count - 1);
                    hero.stats.sk.bsid = hero.basic_skill_ids[hero.basic_skill_group_index];

                }
                if (hero.special_skill_ids != null)
                {
                    hero.special_skill_group_index = ClientUtils.RandomInt(0, hero.special_skill_ids.Count - 1);
                    hero.stats.sk.spid = hero.special_skill_ids[hero.special_skill_group_index];

                }

            }

        }

        if (randomise_stats)
        {
            // A boss gets its HP straight from its base stamina, for example 5000 gives hp and
            // hpMax of 5000.
            if (isBoss)
            {
                int monster_id = hero.stats.id;

                FamilyBossJson boss_json = FamilyRepo.GetBossById(monster_id);

                HeroStats boss_stats = new HeroStats();
                hero.stats.id = monster_id;
                hero.stats.hp = hero.stats.hpMax = boss_stats.hpMax = boss_json.basestm;
                hero.stats.name = boss_json.localizedname;

                Skill boss_skill = new Skill();
                boss_skill.bsid = boss_json.basicattgrpid;
                boss_skill.spid = boss_json.specattgrpid;

                boss_stats.sk = boss_skill;
            }
            else
            {
                // Random.Range with integer bounds leaves out the upper bound. A boss battle gives
                // level 8–9, attack 200–299 and defence 80–99, and other fights give level 5–9,
                // attack 1–14 and defence 1–14.
                if (boss_battle)
                {
                    hero.stats.lv = UnityEngine.Random.Range(8, 10);
                    hero.stats.info.atk = UnityEngine.Random.Range(200, 300);
                    hero.stats.info.def = UnityEngine.Random.Range(80, 100);
                }
                else
                {
                    hero.stats.lv = UnityEngine.Random.Range(5, 10);
                    hero.stats.info.atk = UnityEngine.Random.Range(1, 15);
                    hero.stats.info.def = UnityEngine.Random.Range(1, 15);
                }

                // The stats are recomputed from the new level and values before HP is filled to
                // the new maximum.
                hero.stats.Update();
                hero.stats.hp = hero.stats.hpMax;
            }
        }

        MonsterSkillsJson rand_basic_skill = SafeHeroRepo.GetSkillById(hero.stats.sk.bsid);
        MonsterSkillsJson rand_special_skill = SafeHeroRepo.GetSkillById(hero.stats.sk.spid);

        hero.quick_attack_startup = 0.5f;
        // The cooldown is the skill's display time less the startup, for example 1.5 s − 0.5 s =
        // 1.0 s.
        hero.quick_attack_cooldown = rand_basic_skill.displaytime - hero.quick_attack_startup;

        hero.charge_attack_cast_time = 0.5f;
        hero.charge_attack_startup = 0.5f;
        hero.charge_attack_cooldown = rand_special_skill.displaytime - hero.charge_attack_startup;
        hero.guard_cooldown = 0.5f;

        hero.guard_window = 0.5f;

        //Passing this kind of "corrupt" data to the client would cause crash because the database is build on each other.
        //This is the best way to disable the crash temporarily.
        if(hero.stats.hp == 0)
            hero.stats.hp = 1 ;
    }

	/// <summary>
	/// The manager places the agents and starts ValidateModels, so every agent has to be added
	/// before this call.
	/// </summary>
	public void StartFight() {
        float delay = 2.5f;
		BaseBossFightManager mng = GetComponent<BaseBossFightManager> ();
        mng.Init(delay);
        initialised = true;

        // start battle music
        if (GameSettings.MusicEnabled)
        {
            Music.Instance.StartFadeInMusic("Battle", 20.0f, 20.0f);
        }
    }

    /// <summary>
    /// When deserialising fails, the GameDBHash stored in the data is compared with the contract's
    /// schema hash. A mismatch raises an exception naming that cause, and otherwise the first
    /// exception is thrown again.
    /// </summary>
    private static GameDBRepo Parse(string strGameDB)
    {
        try
        {
            return JsonConvert.DeserializeObject<GameDBRepo>(strGameDB);
        }
        catch (Exception ex)
        {
            JObject jObject = JObject.Parse(strGameDB);

            UInt32 schemaHashInGameData = (UInt32)jObject["GameDBHash"];
            UInt32 customContractSchemaHash = GameDBRepo.GetSchemaHash();
            if (schemaHashInGameData != customContractSchemaHash)
            {
                throw new Exception("!!! Mismatched GameDB Hash. Update jsoncontracts and gamedata again.", ex);
            }

            throw ex;
        }
    }
}
