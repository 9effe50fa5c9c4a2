/*
 * Spawns and drives one creature for a catch encounter or a world-boss fight: the two Init
 * overloads pick a prefab, an async asset load calls back into OnMonsterPrefabLoaded or
 * OnWorldBossPrefabLoaded, and that callback places, scales and layers the model and then starts
 * one AI coroutine. All behaviour hangs off currentAction. The AI loops, hit and flee handlers and
 * the animation callbacks all read and write it, and an action only starts from Idle. Catch-side
 * calls (OnRein, Release, Reset, CleanUp) move this object's transform under the capture animator
 * and back. CleanMonster must run before a new model is loaded so that HeroLock, which is parented
 * inside the model, survives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Obsanex.JsonContracts;
using Zallevex.Repository;
using Zallevex.Common;
using Zallevex.JsonContractor;

public class MonsterController : MonoBehaviour
{
    /// <summary>
    /// States shared by the catch AI and the boss AI; Standby, Dead, Weak and Violent are the ones
    /// that CanInterruptAction refuses to leave through Idle.
    /// </summary>
    public enum ActionState
    {
        InActive,
        Standby,
        Idle,
        Weak,
        Violent,
        Dead,
        Attack,
        Skill,
        Flee,
        Leave,
        Hit,
    };

    /// <summary>
    /// Single source of truth for the AI loops, collider toggling and flak visibility; InActive
    /// until a model has loaded.
    /// </summary>
    ActionState currentAction = ActionState.InActive;

    private AnimationController animController;
    Coroutine aiCoroutine = null;

    /// <summary>
    /// Every access goes through the CatchCore singleton, so this component needs that instance to
    /// exist before Start runs.
    /// </summary>
    public CatchCore core { get { return CatchCore.instance;  } }

    /// <summary>
    /// Read-only view of currentAction; only this class changes the state.
    /// </summary>
    public ActionState action
    {
        get { return currentAction; }
    }

    [Header("Size Setting")]
    public MonsterSize defaultSize;
    //距離
    public float defaultDistance = 10.0f;
    //大小
    public float defaultScale=1.0f;
    /// <summary>
    /// Half-widths in degrees of the spawn cone around the hunter's forward; CheckFleeImmediately
    /// and OnFlee also use them to pick angles that land outside that cone.
    /// </summary>
    public float defaultAngleLeft = 30.0f;
    public float defaultAngleRight = 30.0f;
    public float defaultCameraHeight = 2.0f;

    // Field Of View
    private float startFOV = 20.0f;

    /// <summary>
    /// Not read anywhere in this class.
    /// </summary>
    public float nameBarHeight = 1.5f;

    /// <summary>
    /// Percent chance on a 0 to 100 scale that an attack starts at each MonsterAIPorcess tick; with
    /// 50, a roll of 0 to 50 attacks.
    /// </summary>
    public float attackProbability=50f;
    /// <summary>
    /// Seconds between AI attack decisions; the prefab callbacks overwrite it from hero or boss
    /// data.
    /// </summary>
    public float attackFequency = 4f;

    public bool canFlee = true;
    /// <summary>
    /// Degrees per second that Update turns the monster around the hunter while fleeAngle is
    /// positive.
    /// </summary>
    public float fleeVelocity = 500f;

    GameObject shadowPrefab;
    GameObject shadow;

    //默认高度
    public float defaultHeight = 0.0f;
    /// <summary>
    /// Uniform scale given to the shottarget child; it comes from the hero data's target scale.
    /// </summary>
    public float flakScale = 1.0f;
    public int heroID = 149;
    public string specailPlacement;
    /// <summary>
    /// Capped level used for the catch-rate lookup; Init limits it to twice the player level.
    /// </summary>
    private int lv = 1;
    private int cp = 1;
    /// <summary>
    /// Base catch chance from HeroRepo; CalculateCatchRate scales it per bullet item and buff.
    /// </summary>
    private float catchRate = 1f;

    /// <summary>
    /// Set by Flee when AR is off; CheckFleeImmediately consumes it with a single instant jump
    /// instead of the animated turn.
    /// </summary>
    bool fleeImmediately = false;
    /// <summary>
    /// Distance that Update pulls HeroLock from shottarget toward the camera.
    /// </summary>
    public float flakZ;
    /// <summary>
    /// Degrees still to turn during an animated flee; Update only rotates while it is above zero
    /// and counts it down each frame.
    /// </summary>
    float fleeAngle =0f;
    /// <summary>
    /// Sign of the flee rotation, -1 or 1, set in OnFlee.
    /// </summary>
    int fleeDir;
    /// <summary>
    /// When true, the end of the flee turn stops the catch instead of returning to Idle.
    /// </summary>
    bool needLeave = false;

    /// <summary>
    /// Local transform saved by OnRein and restored by Reset and Release.
    /// </summary>
    Vector3 tempLocation;
    Vector3 tempScale;
    Quaternion tempRotation;

    /// <summary>
    /// Vertical offsets for the M and S presets; SHeight also lifts the buddy hero in world-boss
    /// fights.
    /// </summary>
    public float MHeight;
    public float SHeight;

    /// <summary>
    /// Capture animator; OnRein parents this object under it to play "Gotcha", and Release plays
    /// "Release".
    /// </summary>
    public Animator animator;

    /// <summary>
    /// Targeting marker; it is reparented under shottarget while a model exists and back under this
    /// object when the model is destroyed.
    /// </summary>
    public Transform HeroLock;
    public GameObject monster;   //主控怪物
    public GameObject hero;

    /// <summary>
    /// Hero definition from HeroRepo, filled by InitMonster and InitWorldBoss;
    /// OnMonsterPrefabLoaded falls back to test text when it is null.
    /// </summary>
    Obsanex.JsonContracts.MonsterJson heroJson = null;

    public Obsanex.JsonContracts.MonsterJson data
    {
        get { return this.heroJson; }
    }

    /// <summary>
    /// Stored by Init but not read elsewhere in this class.
    /// </summary>
    string unitID;

    // Monster camera data
    public float LDistance = 27.383f;
    /// <summary>
    /// L preset for distance, height, root scale, camera height and camera FOV; M and S below
    /// follow the same pattern and OnMonsterPrefabLoaded copies one set into the default fields.
    /// </summary>
    public float LHeight = 1.484f;
    public float LScale = 5.038f;
    public float LCameraHeight = 2f;
    public float LFOV = 45f;

    /// <summary>
    /// Director layer matching the chosen size; OnRein activates it when the capture starts.
    /// </summary>
    Director.Layer directLayer;

    public float MDistance = 16.727f;
    public float MScale = 4.49f;
    public float MCameraHeight = 2f;
    public float MFOV = 20f;
    /// <summary>
    /// Effect name chosen per size and played by OnMakeLove.
    /// </summary>
    string makeLoveEffectName;

    public float SDistance = 5f;
    public float SScale = 2f;
    public float SCameraHeight = 2f;
    public float SFOV = 30f;

    public MonsterEffect effectSystem;
    EffectsPlayer heroEffectPlayer = null;

    /// <summary>
    /// Four effect instances keyed "dangge", "fightback", "spawn" and "heal"; PlayHeroEffect needs
    /// one of these keys or the dictionary lookup throws.
    /// </summary>
    Dictionary<string, GameObject> heroEffects;

    /// <summary>
    /// Entry for a normal catch: it fixes level and catch rate, resets the launcher to the core
    /// defaults, and then starts the async model load. Example: player_lv 10 and heroLV 25 give max
    /// 20, so lv is 20.
    /// </summary>
    public void Init(string unitId, int heroId, int heroLV, int heroCP, int player_lv)
    {
        heroID = heroId;
        unitID = unitId;
        int max_lvel = player_lv * 2;
        if (heroLV > max_lvel)
        {
            lv = max_lvel;
        }
        else
        {
            lv = heroLV;
        }
        cp = heroCP;
        // Uses the capped lv, so a hero above twice the player level is caught at the capped
        // level's rate.
        catchRate = HeroRepo.GetCatchRate(heroID, lv);

        // Resets the launcher to the core defaults, since OnWorldBossPrefabLoaded overwrites these
        // values with per-boss ones.
        core.launcher.basePower = core.fireBallPower;
        core.launcher.elevation = core.fireBallElevation;

        InitMonster();
    }

    /// <summary>
    /// Entry for a world-boss fight; only the id is set here, because the boss callback reads its
    /// stats from core and WorldBossData.
    /// </summary>
    public void Init(int worldboss_heroId)
    {
        heroID = worldboss_heroId;
        
        InitWorldBoss();
    }

    /// <summary>
    /// Creates the four hero effects once, parented with worldPositionStays false and hidden until
    /// PlayHeroEffect uses them. It then hides the UI and spawns a model straight away if the core
    /// is not active yet.
    /// </summary>
    public void Start()
    {
        heroEffects = new Dictionary<string, GameObject>();
        heroEffects["dangge"] = (GameObject)GameObject.Instantiate(AssetLoader.Instance.Load<GameObject>("Effects_hero_prefab/eff_dangge.prefab"));
        heroEffects["fightback"] = (GameObject)GameObject.Instantiate(AssetLoader.Instance.Load<GameObject>("Effects_hero_prefab/eff_fightback.prefab"));
        heroEffects["spawn"] = (GameObject)GameObject.Instantiate(AssetLoader.Instance.Load<GameObject>("Effects_hero_prefab/spawn_effect.prefab"));
        heroEffects["heal"] = (GameObject)GameObject.Instantiate(AssetLoader.Instance.Load<GameObject>("Effects_hero_prefab/wb_healing.prefab"));

        foreach (KeyValuePair<string, GameObject> effect in heroEffects)
        {
            effect.Value.transform.SetParent(transform, false);
            effect.Value.SetActive(false);
        }


        HeroLock.gameObject.SetActive(false);

        core.ShowHeroNameAndCP(false);

        if(shadowPrefab == null)
            shadowPrefab = Resources.Load("Shadow/CheapShadow") as GameObject;

        // When the core is inactive, loads whatever heroID currently holds, which may be the
        // inspector default if Init was never called.
        if (!core.active)
        {
            InitMonster();
        }
    }

    /// <summary>
    /// Destroys the current monster and buddy hero. HeroLock is moved back under this object first
    /// because it sits inside the monster's hierarchy and would be destroyed with it.
    /// </summary>
    void CleanMonster()
    {
        if (monster != null)
        {
            core.ShowHeroNameAndCP(false);

            HeroLock.SetParent(transform, false);
            HeroLock.gameObject.SetActive(false);

            DestroyImmediate(monster);
            monster = null;
        }

        if (hero != null)
        {
            // Lets the hero's effect player clean up before its transform is destroyed.
            if (heroEffectPlayer != null)
                heroEffectPlayer.CleanUp();

            EffectsPlayer.ClearCache();

            DestroyImmediate(hero);
            hero = null;
        }
    }

    /// <summary>
    /// Keeps at most one AI coroutine: any running loop is stopped before the new one starts, so
    /// switching between catch and boss AI never leaves two loops writing currentAction.
    /// </summary>
    void InitAI(IEnumerator ai_process)
    {
        if (aiCoroutine == null)
            aiCoroutine = StartCoroutine(ai_process);
        else
        {
            StopCoroutine(aiCoroutine);
            aiCoroutine = StartCoroutine(ai_process);
        }
    }

    /// <summary>
    /// Async load callback for a catch monster. It builds the model under this object, works out
    /// size and placement from data, positions it in front of the hunter, and then starts idle, AI,
    /// fade-in and collider baking.
    /// </summary>
    void OnMonsterPrefabLoaded(GameObject animObject)
    {
        if(animObject == null)
        {
            Debug.Log("Load hero error: Not exist prefab data in asset.");
            return;
        }

        // Drops a load result whose name does not match the current id, so a late callback from an
        // earlier heroID is ignored. Example: heroID 7 expects "prefab_hero_0007".
        if (animObject.name == string.Format("prefab_hero_{0}", heroID.ToString("0000")))
            monster = GameObject.Instantiate(animObject) as GameObject;
        else
            return;

        BoxCollider collider = monster.GetComponent<BoxCollider>();
        if (collider != null)
        {
            // The prefab's box collider is removed; MeshColliderUpdate added next provides the
            // collider that hits are tested against.
            Component.Destroy(collider);
        }

        monster.AddComponent<MeshColliderUpdate>();

        // Must come after MeshColliderUpdate is added, because CheckEnableCollider fetches that
        // component.
        CheckEnableCollider();

        animController = monster.AddComponent<AnimationController>();

        //使怪物成为e目錄的子物件
        monster.transform.parent = (gameObject.transform);

        //e方向設定
        monster.transform.localRotation = Quaternion.identity;
        // Resets the local transform so the model sits exactly on this object; this object's own
        // position and facing are set further down.
        monster.transform.localScale = Vector3.one;
        monster.transform.localPosition = Vector3.zero;

        monster.name = "Monster";

        //Add cheap shadow
        shadow = (GameObject)GameObject.Instantiate(shadowPrefab);
        shadow.name = "Shadow";
        shadow.transform.parent = monster.transform;

        shadow.transform.localPosition = new Vector3(0, 0.01f, 0);
        // A flattened half-size quad just above the ground so it does not z-fight with the floor.
        shadow.transform.localScale = new Vector3(0.5f, 0.5f, 0f);

        // 判斷 monster size
        directLayer = Director.Layer.S;
        // Five placement values: size index, distance, height, scale and camera height; both
        // sources are parsed with the invariant culture, so the decimal separator must be a dot
        // and a bad token throws.
        List<float> specialData = null;
        if (heroJson != null)
        {
            core.Text_HeroNameandCP.text = heroJson.localizedname + "     " + GUILocalizationRepo.GetLocalizedString("catch_powervalue") + cp;
            defaultSize = heroJson.monstersize;
            if (defaultSize == MonsterSize.SP) // 特規武將
            {
                specialData = heroJson.catchplacement.Split(';').Select(i => float.Parse(i, CultureInfo.InvariantCulture)).ToList();
                // Any count other than five falls back to the M preset rather than indexing past
                // the list.
                if (specialData.Count != 5) 
                {
                    Debug.LogWarning("Special placement error, hero id: " + heroID);
                    defaultSize = MonsterSize.M;
                }
            }
            // A non-empty inspector placement overrides the data's placement and forces SP
            // whenever it has exactly five values.
            if(!string.IsNullOrEmpty(specailPlacement))
            {
                specialData = specailPlacement.Split(';').Select(i => float.Parse(i, CultureInfo.InvariantCulture)).ToList();
                if (specialData.Count == 5)
                {
                    defaultSize = MonsterSize.SP;
                }
            }
            // Attack interval is the data value plus the follower bonus summed under
            // "CatchMonsterAttack".
            attackFequency = heroJson.attackfreq + GameInfo.gPlayerInfo.followerInventory.GetTotalSEByName("CatchMonsterAttack");
            catchRate = HeroRepo.GetCatchRate(heroID, lv);

            flakScale = heroJson.targetscale;
            flakZ = heroJson.targetzpos;
        }
        else
        {
            Debug.Log("Load default hero data.");
            core.Text_HeroNameandCP.text = "Test Monster     CP100";
        }
        // Copies one preset into the default fields. For SP, the first value picks the effect,
        // layer and FOV and the other four set geometry; a size index other than 0, 1 or 2 keeps
        // layer S and leaves startFOV as it was. Example: "1;12;0.5;3;2.5" gives the M layer and
        // FOV, distance 12, height 0.5, scale 3 and camera height 2.5.
        switch (defaultSize)
        {
            case MonsterSize.L:
                defaultDistance = LDistance;
                defaultHeight = LHeight;
                defaultScale = LScale;
                defaultCameraHeight = LCameraHeight;
                startFOV = LFOV;
                makeLoveEffectName = "kimotiii_effect_L";
                directLayer = Director.Layer.L;
                break;
            case MonsterSize.M:
                defaultDistance = MDistance;
                defaultHeight = MHeight;
                defaultScale = MScale;
                defaultCameraHeight = MCameraHeight;
                startFOV = MFOV;
                makeLoveEffectName = "kimotiii_effect_M";
                directLayer = Director.Layer.M;
                break;
            case MonsterSize.S:
                defaultDistance = SDistance;
                defaultHeight = SHeight;
                defaultScale = SScale;
                defaultCameraHeight = SCameraHeight;
                startFOV = SFOV;
                makeLoveEffectName = "kimotiii_effect_S";
                directLayer = Director.Layer.S;
                break;
            case MonsterSize.SP:
                int sizeIndex = (int)specialData[0];
                if(sizeIndex == 0)
                {
                    makeLoveEffectName = "kimotiii_effect_S";
                    directLayer = Director.Layer.S;
                    startFOV = SFOV;
                }
                else if (sizeIndex == 1)
                {
                    makeLoveEffectName = "kimotiii_effect_M";
                    directLayer = Director.Layer.M;
                    startFOV = MFOV;
                }
                else if(sizeIndex == 2)
                {
                    makeLoveEffectName = "kimotiii_effect_L";
                    directLayer = Director.Layer.L;
                    startFOV = LFOV;
                }


                defaultDistance = specialData[1];
                defaultHeight = specialData[2];
                defaultScale = specialData[3];
                defaultCameraHeight = specialData[4];
                break;
        }
        // 設定 monster 位置
        Vector3 randPos = core.hunterTransform.forward;
        // With AR on, the spawn direction is turned by a random angle in [-defaultAngleLeft,
        // defaultAngleRight] around world up; without AR it stays straight ahead. Example:
        // defaults with M give a point 16.727 units out, within 30 degrees either side.
        float randAngle = core.ar_enabled ? Random.Range(-defaultAngleLeft, defaultAngleRight) : 0;
        randPos = Quaternion.AngleAxis(randAngle, Vector3.up) * randPos;
        randPos *= defaultDistance;

        Vector3 monsterpos = core.hunterTransform.position + randPos;
        monsterpos += new Vector3(0, defaultHeight, 0);

        Debug.Log("spawn pos:" + monsterpos);

        gameObject.transform.position = monsterpos; //怪物的location
        // Faces the hunter so the model's front looks toward the player.
        gameObject.transform.LookAt(core.hunterTransform.position);


        //改縮放大小
        Transform root = monster.transform.FindDeepChild("root");
        Vector3 size = root.transform.localScale;
        // Scaling the "root" child rather than the model keeps the model's own transform at one,
        // as set above.
        root.transform.localScale = new Vector3(size.x * defaultScale, size.y * defaultScale, size.z * defaultScale);

        // Aim point for shots and HeroLock; without one, root is used and flakScale is not
        // applied.
        shottarget = monster.transform.FindDeepChild("shottarget");
        if (shottarget == null)
        {
            shottarget = root;
        }
        else
        {
            shottarget.localScale = new Vector3(flakScale, flakScale, flakScale);
        }

        HeroLock.SetParent(shottarget.transform, false);
        // Parented without keeping world position, so HeroLock takes the shottarget's space;
        // Update then overrides its position every frame.
        HeroLock.transform.localScale = new Vector3(0.01f, 0.01f, 1f);

        flak.Reset();
        // The flak colour shows the catch chance for the bullet item that is loaded at spawn time.
        flakColor.SetCatchRate(CalculateCatchRate());
        
        HeroLock.gameObject.SetActive(false);
        core.SetCameraHeight(defaultCameraHeight);


        //Monster fade in
        Debug.Log("Monster Spawned");

        FadeEffect fadeEffect = monster.AddComponent<FadeEffect>();
        fadeEffect.FadeIn = true;
        fadeEffect.FadeTime = 1.4f;

        // Set directly so the following Idle passes CanInterruptAction even if a previous run left
        // a blocking state.
        currentAction = ActionState.Idle;
        Idle();

        InitAI(MonsterAIPorcess());

        // Without AR the camera is aimed at the monster: the aim height is 0.2 for a head below 1
        // unit, otherwise 90% of the head height. Example: a head at y 3 gives 2.7.
        if (!core.ar_enabled)
        {
            Transform attTransform = monster.transform.FindDeepChild("att_head");
            if (attTransform == null)
                attTransform = shottarget;

            float directFindPoint;
            if (attTransform.position.y < 1.0f)
                directFindPoint = 0.2f;
            else
                directFindPoint = attTransform.position.y * 0.9f;

            core.ARController.DirectFindMonster(startFOV, directFindPoint, 0f);
        }
        else 
        {
            // In AR the catch UI and launcher appear only when the fade-in finishes.
            fadeEffect.Callback = delegate (bool fadeIn)
            {
                core.ShowHeroNameAndCP(true);
                core.monsterController.HeroLock.gameObject.SetActive(true);
                core.HeroPoint_L.gameObject.SetActive(true);
                core.HeroPoint_R.gameObject.SetActive(true);
                core.Toggle_AR.gameObject.SetActive(true);
                core.Button_Leave.transform.parent.gameObject.SetActive(true);

                core.gameControl.SetActive(true);

                core.InitLauncher();
            };
        }

        // set layer
        monster.SetLayerRecursively(LayerMask.NameToLayer("UI_Viewport"));
        HeroLock.gameObject.SetLayerRecursively(LayerMask.NameToLayer("DepthOnly"));

        // Collider baking waits for the end of the frame, after this frame's position and scale
        // changes.
        StartCoroutine(BakeCollider());
    }

    public Transform shottarget; // 弓箭目標點
    public Flak flak;
    public FlakColor flakColor;

    /// <summary>
    /// Async load callback for a world boss. It builds the boss the same way as a catch monster but
    /// takes scale, position, camera and launcher values from the prefab's WorldBossData, then
    /// starts BossAIPorcess and loads the buddy hero. No name check is done here.
    /// </summary>
    void OnWorldBossPrefabLoaded(GameObject anim_obj)
    {
        if (anim_obj == null)
        {
            Debug.Log("Load hero error: Not exist prefab data in asset.");
            return;
        }
        core.ShowHeroNameAndCP(false);
        monster = GameObject.Instantiate(anim_obj) as GameObject;

        BoxCollider collider = monster.GetComponent<BoxCollider>();
        if (collider != null)
        {
            Component.Destroy(collider);
        }

        // The boss prefab must carry WorldBossData; the rest of this method and the fight methods
        // fetch it repeatedly.
        WorldBossData worldbossdata = monster.GetComponent<WorldBossData>();
        // As in BossAIPorcess, a non-integer id (or an empty list) becomes 0 rather than throwing.
        List<int> skillList = core.bossStats.specattgrpids.Split(';').Select(i => { int id; int.TryParse(i, out id); return id; }).ToList();
        skillList.Add(core.bossStats.basicattgrpid);
        worldbossdata.SetWorldBossScale();

        monster.AddComponent<MeshColliderUpdate>();
        CheckEnableCollider();

        animController = monster.AddComponent<AnimationController>();

        monster.transform.parent = (gameObject.transform);

        //e方向設定
        monster.transform.localRotation = Quaternion.identity;
        monster.transform.localScale = Vector3.one;
        monster.transform.localPosition = Vector3.zero;

        monster.name = "Monster";

        // Add cheap shadow
        shadow = (GameObject)GameObject.Instantiate(shadowPrefab);
        shadow.name = "Shadow";
        shadow.transform.parent = monster.transform;
        shadow.transform.localPosition = new Vector3(0, 0.01f, 0);
        shadow.transform.localScale = new Vector3(0.5f, 0.5f, 0f);

        // World bosses always use the L director layer.
        directLayer = Director.Layer.L;

        startFOV = worldbossdata.startFOV;
        worldbossdata.SetWorldBossPos();
        core.launcher.basePower = worldbossdata.fireBallPower;
        core.launcher.elevation = worldbossdata.fireBallElevation;
        gameObject.transform.LookAt(core.hunterTransform.position);
        HeroLock.gameObject.SetActive(false);
        core.SetCameraHeight(worldbossdata.cameraHeight);

        //Monster fade in 
        Debug.Log("WorldBoss Spawned");
        FadeEffect fadeEffect = monster.AddComponent<FadeEffect>();
        fadeEffect.FadeIn = true;
        fadeEffect.FadeTime = 1.4f;

        // currentAction is not set first; this works because InActive and Idle both pass
        // CanInterruptAction.
        Idle();


        InitAI(BossAIPorcess());

        // Either aims with the same head-height rule as catch monsters or uses the begin and end
        // heights set on the boss prefab.
        if (worldbossdata.autoDirectFind)
        {
            Transform attTransform = monster.transform.FindDeepChild("att_head");
            if (attTransform == null)
                attTransform = shottarget;

            float directFindPoint;
            if (attTransform.position.y < 1.0f)
                directFindPoint = 0.2f;
            else
                directFindPoint = attTransform.position.y * 0.9f;

            core.ARController.DirectFindMonster(startFOV, directFindPoint, 0f);
        }
        else
        {
            core.ARController.DirectFindMonster(startFOV, worldbossdata.directFindHeightBegin, worldbossdata.directFindHeightEnd);
        }

        monster.SetLayerRecursively(LayerMask.NameToLayer("UI_Viewport"));
        HeroLock.gameObject.SetLayerRecursively(LayerMask.NameToLayer("DepthOnly"));

        StartCoroutine(BakeCollider());

        // The buddy hero is loaded only after the boss exists, because its placement and scale
        // read the boss's WorldBossData.
        InitHero();
    }

    /// <summary>
    /// Loads the player's buddy hero asynchronously, places it heroDistance units ahead of the
    /// hunter facing the boss, scaled by heroScale, and starts its animation loop. It needs a world
    /// boss in monster by the time the callback runs.
    /// </summary>
    public void InitHero()
    {
        HeroStats heroStats = core.buddyherostats;

        MonoSingleton<AssetLoader>.Instance.LoadAsync<GameObject>(string.Format("Models_hero_prefabs/prefab_hero_{0}.prefab", heroStats.id.ToString("0000")),
              delegate (GameObject animObject)
              {
              hero = GameObject.Instantiate(animObject) as GameObject;
              BoxCollider collider = hero.GetComponent<BoxCollider>();
              if (collider != null)
              {
                      Component.Destroy(collider); //消除animObject(怪物)身上的BoxCollider
                  }


                  // Only the hero's one support skill is preloaded for its effect player.
                  List<int> sk_ids = new List<int>();
                  sk_ids.Add(heroStats.sk.spid);
                  // load skill effect
                  EffectsPlayer.ClearCache();
                  heroEffectPlayer = new EffectsPlayer(sk_ids, hero.transform);


                  AnimationController hero_animController = hero.AddComponent<AnimationController>();

                  //使怪物成為e目錄的子物件
                  hero.transform.parent = (gameObject.transform);

                  //e方向設定
                  hero.transform.localRotation = Quaternion.identity;
                  hero.transform.localScale = Vector3.one;
                  hero.transform.localPosition = Vector3.zero;

                  hero.name = "BuddyHero";

                  // Add cheap shadow 影子
                  shadow = (GameObject)GameObject.Instantiate(shadowPrefab);
                  shadow.name = "Shadow";
                  shadow.transform.parent = hero.transform;

                  shadow.transform.localPosition = new Vector3(0, 0.01f, 0);
                  shadow.transform.localScale = new Vector3(0.5f, 0.5f, 0f);

                  WorldBossData worldbossdata = monster.GetComponent<WorldBossData>();

                  Vector3 randPos = core.hunterTransform.forward;
                  randPos *= worldbossdata.heroDistance;

                  //e產生e位置
                  Vector3 monsterpos = core.hunterTransform.position + randPos;
                  // Lifted by SHeight, the S-preset height, rather than by boss data.
                  monsterpos += new Vector3(0, SHeight, 0);

                  hero.transform.position = monsterpos;
                  hero.transform.LookAt(monster.transform.position);
                  hero.transform.localScale = new Vector3(worldbossdata.heroScale, worldbossdata.heroScale, worldbossdata.heroScale);

                  Debug.Log("Buddy hero Spawned");
                  FadeEffect fadeEffect = monster.AddComponent<FadeEffect>();
                  fadeEffect.FadeIn = true;
                  fadeEffect.FadeTime = 1.4f;

              // set layer
              hero.SetLayerRecursively(LayerMask.NameToLayer("UI_Viewport"));

              StartCoroutine(ProcessHeroAI(hero, hero_animController));
          });
    }

    /// <summary>
    /// Plays one of the pooled hero effects at the hero, raised by 20% of the boss camera height,
    /// and matches the hero's rotation, scale and layer.
    /// </summary>
    public void PlayHeroEffect(string name)
    {
        WorldBossData worldbossdata = monster.GetComponent<WorldBossData>();    
        Vector3 play_pos = hero.transform.position + new Vector3(0, worldbossdata.cameraHeight * 0.2f, 0);
        Vector3 scale = hero.transform.localScale;
        EffectsPlayer.PlayEffectAt(heroEffects[name], play_pos, hero.transform.rotation, scale, hero.layer);    
    }

    /// <summary>
    /// Per-fixed-step loop that animates the buddy hero for as long as core.fightboss is true: it
    /// plays dying and waits on death, casts support when requested while idle, and holds in
    /// standby after the boss dies or time runs out. The local string tracks the hero's own state
    /// apart from the monster's currentAction.
    /// </summary>
    IEnumerator ProcessHeroAI(GameObject hero, AnimationController hero_animController)
    {
        HeroStats heroStats = core.buddyherostats;
        string action = "idle";
        hero_animController.PlayAnimation("standby");
        while (core.fightboss)
        {
            yield return new WaitForFixedUpdate();
            // Healing is ticked through the core on every fixed step of the fight.
            core.AutoHealHero();

            if(core.herodead && action != "dead")
            {
                action = "dead";
                hero_animController.PlayAnimation("dying", delegate {
                    core.OnHeroDead();
                });
                // Blocks until the fight ends or the hero is revived; only a revival inside a
                // running fight plays the spawn effect and returns to standby.
                yield return new WaitUntil(()=>{ return !core.fightboss || !core.herodead; });

                if (core.fightboss)
                {
                    PlayHeroEffect("spawn");
                    action = "idle";
                    hero_animController.PlayAnimation("standby");
                }
            }
            else if (core.herosupport && action == "idle")
            {
                action = "castskill";
                hero_animController.PlayAnimation("spell_direct_cast1",
                    delegate {
                        core.OnHeroSupport();
                        action = "idle";
                        hero_animController.PlayAnimation("standby");
                        // The boss reacts with gethit only if it is idle, so a boss attack or
                        // skill animation is not cut off.
                        if(this.action == ActionState.Idle)
                            animController.PlayAnimation(new string[] { "gethit", "standby" });
                });

                heroEffectPlayer.PlaySkillEfx(core.buddyherostats.sk.spid, hero, hero.layer);
            }

            // After a win or timeout the loop waits here until the fight closes, then exits and
            // destroys the hero.
            if(core.worldbossdead || core.fighttimeout)
            {
                hero_animController.PlayAnimation("standby");
                Debug.Log("Wait untail leave fight");
                yield return new WaitUntil(() => { return !core.fightboss; });
                Debug.Log("worldboss dead and leave fight");
            }
        }

        DestroyImmediate(hero);
    }

    /// <summary>
    /// Uses the SoundFX singleton when present; otherwise plays through an AudioSource on this
    /// object, adding one if needed.
    /// </summary>
    void PlayAudioClip(AudioClip clip)
    {
        if (clip == null)
            return;

        if (SoundFX.Instance == null)
        {
            AudioSource audio = GetComponent<AudioSource>();
            if (audio == null)
                    audio = gameObject.AddComponent<AudioSource>();

            audio.clip = clip;
            audio.Play();
        }
        else
        {
            SoundFX.Instance.PlaySoundFX(clip);
        }
    }

    /// <summary>
    /// Clears any previous models, loads the hero data synchronously, then starts the model load;
    /// setup continues in OnMonsterPrefabLoaded once the asset arrives.
    /// </summary>
    public void InitMonster()
    {
        CleanMonster();

        heroJson = HeroRepo.GetHeroById(heroID);
        MonoSingleton<AssetLoader>.Instance.LoadAsync<GameObject>(string.Format("Models_hero_prefabs/prefab_hero_{0}.prefab", heroID.ToString("0000")), OnMonsterPrefabLoaded);
    }

    /// <summary>
    /// Same sequence as InitMonster but loads a boss prefab; setup continues in
    /// OnWorldBossPrefabLoaded.
    /// </summary>
    public void InitWorldBoss()
    {
        CleanMonster();

        heroJson = HeroRepo.GetHeroById(heroID);
        MonoSingleton<AssetLoader>.Instance.LoadAsync<GameObject>(string.Format("Models_boss_prefabs/prefab_worldboss_{0}.prefab", heroID.ToString("0000")), OnWorldBossPrefabLoaded);
    }


    /// <summary>
    /// HeroLock may show only in a normal catch, outside photo mode, when the last shot did not
    /// fail and while no fade-in is running on the monster.
    /// </summary>
    public bool CanShowFlak()
    {
        if (core.fightboss)
            return false;

        if (core.photoShoot)
            return false;

        if (core.launcher.bullet.IsHitFailed())
            return false;

        // Check fade in
        FadeEffect fadeEffect = monster.GetComponent<FadeEffect>();
        if (fadeEffect != null && fadeEffect.FadeIn)
            return false;

        return true;
    }

    /// <summary>
    /// The collider is off while attacking or casting so shots cannot land during those animations,
    /// and on in every other state.
    /// </summary>
    public void CheckEnableCollider()
    {
        if (monster != null)
        {
            bool enable = true;
            if (currentAction == ActionState.Attack || currentAction == ActionState.Skill)
                enable = false;

            monster.GetComponent<MeshColliderUpdate>().EnableCollider(enable);
        }
    }

    IEnumerator BakeCollider()
    {
        yield return new WaitForEndOfFrame();
        Debug.Log("BakeCollider");

        monster.GetComponent<MeshColliderUpdate>().BakeCollider();
    }

    /// <summary>
    /// Standby, Dead, Weak and Violent must end on their own callbacks; every other state, InActive
    /// included, may be replaced by Idle.
    /// </summary>
    public bool CanInterruptAction()
    {
        if (currentAction == ActionState.Standby
            || currentAction == ActionState.Dead
            || currentAction == ActionState.Weak
            || currentAction == ActionState.Violent
            )
            return false;
        return true;
    }

    /// <summary>
    /// Returns to standby from any interruptible state and shows HeroLock only when CanShowFlak
    /// allows it.
    /// </summary>
    public void Idle()
    {
        if (!CanInterruptAction())
            return;

        currentAction = ActionState.Idle;
        HeroLock.gameObject.SetActive(CanShowFlak());
        animController.PlayAnimation("standby");

        Debug.Log("Idle");
    }

    /// <summary>
    /// Rebakes after the frame ends and then turns the collider on regardless of state, matching
    /// the pose of the new animation.
    /// </summary>
    IEnumerator BakeAndEnableCollider()
    {
        yield return new WaitForEndOfFrame();
        Debug.Log("BakeCollider");

        var updater = monster.GetComponent<MeshColliderUpdate>();
        updater.BakeCollider();
        updater.EnableCollider(true);
    }



    /// <summary>
    /// Boss stun: the state becomes Weak, so hits and Idle are ignored until the "giddy" callback
    /// sets Idle again, rebakes the collider and shows the current step.
    /// </summary>
    public void Weak()
    {
        currentAction = ActionState.Weak;
        core.worldbossFightWindow.ShowBossWeakly();
        monster.GetComponent<WorldBossData>().ShowCurrentStep(false);
        StartCoroutine(BakeAndEnableCollider());
        animController.PlayAnimation("giddy", () =>
        {
            currentAction = ActionState.Idle;
            animController.PlayAnimation("standby");
            StartCoroutine(BakeAndEnableCollider());
            monster.GetComponent<WorldBossData>().ShowCurrentStep(true);
        }, 60f);

    }

    /// <summary>
    /// Boss rage phase: the UI is hidden and the collider is off until the "violent" animation
    /// ends; then the next step is shown and the flak gets its weakness.
    /// </summary>
    public void Violent()
    {
        core.worldbossFightWindow.ShowWorldBossUI(false);

        currentAction = ActionState.Violent;
        monster.GetComponent<MeshColliderUpdate>().EnableCollider(false);
        monster.GetComponent<WorldBossData>().ShowCurrentStep(false);
        animController.PlayAnimation("violent", () =>
        {
            core.worldbossFightWindow.ShowWorldBossUI(true);
            currentAction = ActionState.Idle;
            animController.PlayAnimation("standby");
            StartCoroutine(BakeAndEnableCollider());
            monster.GetComponent<WorldBossData>().ShowNextStep();
            flak.SetWeakness();
        });
    }

    /// <summary>
    /// Final boss state; Dead blocks Idle and OnHit, and BossAIPorcess exits when it sees it.
    /// </summary>
    public void Dead() {
        currentAction = ActionState.Dead;
        animController.PlayAnimation("giddy");
        monster.GetComponent<MeshColliderUpdate>().EnableCollider(false);
        monster.GetComponent<WorldBossData>().RemoveAllShotTarget();
    }

    /// <summary>
    /// Freezes the boss with the collider off; Standby also ends BossAIPorcess at its next check.
    /// </summary>
    public void StandBy()
    {
        currentAction = ActionState.Standby;
        animController.PlayAnimation("standby");
        monster.GetComponent<MeshColliderUpdate>().EnableCollider(false);
    }

    /// <summary>
    /// Catch AI: every attackFequency seconds it rolls for an attack while Idle. Any other state at
    /// the moment of the check ends the coroutine for good, and InitAI must be called again to
    /// restart it.
    /// </summary>
    IEnumerator MonsterAIPorcess()
    {
        while (true)
        {
            yield return new WaitForSeconds(attackFequency);
            if (currentAction == ActionState.Idle)
            {
                float probability = Random.Range(0f, 99.9f);
                if (probability <= attackProbability)
                {
                    currentAction = ActionState.Attack;
                    HeroLock.gameObject.SetActive(false);
                    // Turning the object off and then on restarts it even if it was already
                    // active.
                    core.eff_HeroCatch.SetActive(false);
                    core.eff_HeroCatch.SetActive(true);
                    monster.GetComponent<MeshColliderUpdate>().EnableCollider(false);

                    core.webCamera.GetComponent<Shaker>().BeginShake();
                    // The attack callback calls Idle and then CheckEnableCollider, so the collider
                    // comes back only once the state has left Attack.
                    animController.PlayAnimation("atk1", () =>
                    {
                        Idle();
                        CheckEnableCollider();
                    });
                    PlayAnimationWithSound soundResource = monster.GetComponent<PlayAnimationWithSound>();
                    if (soundResource)
                    {
                        PlayAudioClip(soundResource.Atk1);
                    }
                    else {
                        Debug.Log("Not exist audio.");
                    }
                }
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Boss AI: after a 15 second grace period it waits for an idle moment, then either casts the
    /// prepared skill when energy allows or does a normal attack that builds energy. The loop ticks
    /// every 0.1 seconds and exits on Standby or Dead.
    /// </summary>
    IEnumerator BossAIPorcess()
    {
        MonsterSkillsJson prepareCastSkill = null;

        WorldBossStatsJson bossStats = WorldBossRepo.GetWorldBossStatsByHeroID(heroID);
        attackFequency = bossStats.attackfreq;
        MonsterSkillsJson normalAttackSkill = HeroRepo.GetSkillById(bossStats.basicattgrpid);
        // Without a basic attack skill the boss never acts, so the coroutine ends at once.
        if(normalAttackSkill == null)
        {
            Debug.Log("worldboss can't normal attack, lost nt skill");
            yield break;
        }
        // Each id that fails to parse logs a warning and becomes 0; Split always returns at least
        // one entry, so an empty string yields one entry of 0.
        List<int> skillList = bossStats.specattgrpids.Split(';').Select(i => { int id;if (int.TryParse(i, out id)) { return id; } else { Debug.LogWarningFormat("world boss skill error, heroid: {0}", heroID); return 0; } }).ToList();
        if (skillList.Count > 0)
        {
            prepareCastSkill = HeroRepo.GetSkillById(skillList[UnityEngine.Random.Range(0, skillList.Count)]); 
        }

        currentAction = ActionState.Idle;

        yield return new WaitForSeconds(15f);

        while (true)
        {
            // Holds the AI while the core's first reminder is showing.
            yield return new WaitUntil(() => { return !core.firstremind; });
            if (currentAction == ActionState.Standby || currentAction == ActionState.Dead)
                yield break;

            if (currentAction == ActionState.Idle)
            {
                // While the hero is down and time remains, the boss waits for the revival plus one
                // second for the hero's fade-in before counting its attack interval.
                if (core.herodead && !core.fighttimeout)
                {
                    yield return new WaitUntil(() => { return !core.herodead; });
                    yield return new WaitForSeconds(1f); // fade in
                }

                yield return new WaitForSeconds(attackFequency);

                // Checked again because OnHit, Weak or Violent can change the state during the
                // wait.
                if(currentAction == ActionState.Idle)  //在等待時刻決定要Attack 且目前為Idle的狀態時
                {
                    // HeroLock is left visible while the current bullet is a missile.
                    if(!core.launcher.bullet.IsMissile())
                        HeroLock.gameObject.SetActive(false);

                    core.eff_HeroCatch.SetActive(false);
                    core.eff_HeroCatch.SetActive(true);
                    monster.GetComponent<MeshColliderUpdate>().EnableCollider(false);

                    // The skill needs a living hero, time left and enough energy. Example: energy
                    // 80 and skill cost 50 leave 30 after the deduction.
                    if(!core.herodead && !core.fighttimeout &&
                       prepareCastSkill != null &&
                       core.worldbossenergy >= prepareCastSkill.energy) // 能量足夠 釋放技能
                    {
                        Debug.Log("WorldBoss cast skill");
                        currentAction = ActionState.Skill;
                        core.AddWorldBossEnergy(-prepareCastSkill.energy);
                        monster.GetComponent<WorldBossData>().ShowCurrentStep(false);
                        // Captured in a local because prepareCastSkill is replaced before the
                        // animation callback runs.
                        MonsterSkillsJson castSkill = prepareCastSkill;
                        animController.PlayAnimation("spell_direct_cast1", delegate {
                                core.HeroResistingAttack(castSkill);

                                PlayHeroEffect("fightback");

                                Animation hero_anim = hero.GetComponent<Animation>();
                                if(hero_anim.IsPlaying("standby"))
                                {
                                    hero_anim.Play("gethit");
                                    hero_anim.PlayQueued("standby");
                                }

                                Idle();
                                CheckEnableCollider();

                                if(currentAction == ActionState.Idle)
                                    monster.GetComponent<WorldBossData>().ShowCurrentStep(true);
                        });

                        // Random.Range with int bounds excludes the upper bound, so any index of
                        // skillList can be drawn and none past the end.
                        prepareCastSkill = HeroRepo.GetSkillById(skillList[UnityEngine.Random.Range(0, skillList.Count)]); // 決定下次要放 Skill
                    }
                    else
                    {
                        Debug.Log("WorldBoss normal attack");
                        currentAction = ActionState.Attack;
                        core.webCamera.GetComponent<Shaker>().BeginShake();

                        // Normal attacks add their skill's energy, which is what later pays for
                        // skills.
                        core.AddWorldBossEnergy(normalAttackSkill.energy);
                        PlayHeroEffect("dangge");
                        monster.GetComponent<WorldBossData>().ShowCurrentStep(false);
                        animController.PlayAnimation("atk1", ()=> {
                            core.HeroResistingAttack(normalAttackSkill);
                            Idle();
                            CheckEnableCollider();

                            if (currentAction == ActionState.Idle)
                                monster.GetComponent<WorldBossData>().ShowCurrentStep(true);
                        });
                    }
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Hits are ignored while already in Hit, Weak or Dead. In a normal catch, gethit then standby
    /// play with no callback, so the state stays Hit until another call changes it; in a boss fight
    /// the animation's end returns to Idle.
    /// </summary>
    public void OnHit()
    {
        if(currentAction != ActionState.Hit
            && currentAction != ActionState.Weak
            && currentAction != ActionState.Dead)
        {
            currentAction = ActionState.Hit;
            HeroLock.gameObject.SetActive(false);
            monster.GetComponent<MeshColliderUpdate>().EnableCollider(false);

            if (!core.fightboss)
            {
                animController.PlayAnimation(new string[] { "gethit", "standby" });
            }
            else
            {
                animController.PlayAnimation("gethit", ()=> {
                    Idle();
                });
            }
        }
    }

    public void OnHitFailed()
    {
        HeroLock.gameObject.SetActive(false);
    }

    /// <summary>
    /// Starts the capture: it saves the local transform for Reset and Release, reparents under the
    /// capture animator at the offset between the monster controller and the bullet, and plays
    /// "Gotcha" from frame 0 at double speed.
    /// </summary>
    public void OnRein()
    {
        core.ShowHeroNameAndCP(false);

        tempLocation = transform.localPosition;
        tempRotation = transform.localRotation;
        tempScale = transform.localScale;

        Vector3 localLocation = core.monsterController.transform.position -
                                core.launcher.bullet.transform.position;

        transform.SetParent(animator.gameObject.transform);
        transform.localPosition = localLocation;
        animator.speed = 2.0f;
        animator.Play("Gotcha", -1, 0f);

        core.director.Active (directLayer);


    }

    /// <summary>
    /// Ends the capture animation. With isRelease true the monster breaks out with atk1 after a 0.2
    /// delay and the director goes to Release; with false the capture succeeds, the rarity effect
    /// plays and the director goes to Gotcha.
    /// </summary>
    public void Release(bool isRelease = true)
    {
        Vector3 dummyHunterLocation = animator.gameObject.transform.localPosition;
        // Flattens the animator object's height to 0 while keeping x and z.
        animator.gameObject.transform.localPosition = new Vector3(dummyHunterLocation.x, 0.0f, dummyHunterLocation.z);

        transform.localScale = tempScale;
        transform.localPosition = Vector3.zero;
        animator.speed = isRelease ? 2.0f : 1.5f;
        animator.Play("Release");

        if (isRelease)
        {
            animController.PlayAnimation("atk1", () =>
            {
                animController.PlayAnimation("standby");
            }, delay: 0.2f);
        }
        else
        {
            animController.PlayAnimation("standby");
        }

        // The catch chance is recomputed so the flak colour is current for the next throw.
        flakColor.SetCatchRate(CalculateCatchRate ());

    
        if (!isRelease)
        {
			PlayGotchaEffect ();
            core.director.GotoState(Director.State.Gotcha);
        }
        else
        {
            core.director.GotoState(Director.State.Release);
        }
    }

    /// <summary>
    /// Restores the pre-capture parent and transform saved by OnRein. A zero saved position counts
    /// as nothing saved, so nothing is restored in that case.
    /// </summary>
    public void Reset()
    {
        if (tempLocation != Vector3.zero)
        {
            animator.gameObject.transform.localPosition = tempLocation;

            transform.parent = core.coreGameObject.transform;
            transform.localPosition = tempLocation;
            transform.localRotation = tempRotation;
            transform.localScale = tempScale;
            CheckEnableCollider();
        }
    }

    /// <summary>
    /// Full teardown between encounters. It hides effects, destroys the models, restores the
    /// transform and clears the flee state; heroID becomes -1, which no prefab name check can
    /// match.
    /// </summary>
    public void CleanUp()
    {
        if (heroEffects != null)
            foreach(KeyValuePair<string, GameObject> effect in heroEffects)
            {
                effect.Value.SetActive(false);
            }

        effectSystem.StopAll();

        CleanMonster();
        Reset();
        heroID = -1;
        needLeave = false;
        fleeImmediately = false;
        fleeAngle = 0;
    }

    /// <summary>
    /// Fleeing needs the inspector flag and the hunter's Radar reporting the monster as found.
    /// </summary>
    bool CanFlee()
    {
        if (!canFlee)
            return false;

        Radar radar = core.hunterTransform.GetComponent<Radar>();
        if (!radar.findmonster)
            return false;

        return true;
    }

    /// <summary>
    /// In AR the monster turns away after one second through OnFlee and Update. Without AR a flag
    /// is set and CheckFleeImmediately later moves it in one step.
    /// </summary>
    public void Flee()
    {
        if (!CanFlee())
            return;

        if (core.ar_enabled)
        {
            Debug.Log("Flee");
            currentAction = ActionState.Flee;
            HeroLock.gameObject.SetActive(false);

            core.HeroPoint_L.SetActive(false);
            core.HeroPoint_R.SetActive(false);



            StartCoroutine(OnFlee(1f, false));
        }
        else
        {
            fleeImmediately = true;
            Idle();
        }
    }

    /// <summary>
    /// Jumps the monster around the hunter by a random angle in [defaultAngleRight, 360 -
    /// defaultAngleLeft]. Since non-AR spawns sit at angle 0, the defaults give 30 to 330 degrees
    /// and always leave the monster outside the spawn cone.
    /// </summary>
    public void CheckFleeImmediately()
    {
        if (!fleeImmediately)
            return;

        Debug.Log("FleeImmediately");
        float fleeAngle = Random.Range(defaultAngleRight, 360 - defaultAngleLeft);
        transform.RotateAround(core.hunterTransform.position, CatchCore.instance.hunterTransform.up, fleeAngle);
        fleeImmediately = false;
    }

    /// <summary>
    /// Ends the encounter by leaving: it records the hero as seen, hides the targeting UI, removes
    /// the spawned hero and fades the monster out over 3 seconds; only the fade callback stops the
    /// catch.
    /// </summary>
    public void FleeThenLeave()
    {
        Debug.Log("Monster Flee Then Leave");

        // Add Seen Record
        if (GameInfo.gHeroDex.AddSeen(heroID))
            GameInfo.RefreshSightness();

        currentAction = ActionState.Flee;
        HeroLock.gameObject.SetActive(false);

        core.HeroPoint_L.SetActive(false);
        core.HeroPoint_R.SetActive(false);

        core.ShowCatchMessage(false);

        effectSystem.Play("monster_flee_1");


        // Hero will disappear when monster leave
        core.RemoveSpawnHero();

        //Monster Flee need FadeOut
        FadeEffect fadeEffect = monster.AddComponent<FadeEffect>();
        fadeEffect.FadeIn = false;
        fadeEffect.FadeTime = 3f;
        fadeEffect.FadeParticle = true;
        fadeEffect.Callback = delegate (bool fadeIn) {
            Debug.Log("FadeOut");
            currentAction = ActionState.Leave;
            core.StopCatch();
        };
    }

    /// <summary>
    /// Chooses the flee turn that Update then plays. Random.Range(1, 3) yields 1 or 2, and a left
    /// turn uses the complement angle with direction -1. Example: 100 degrees to the left becomes a
    /// turn of -260.
    /// </summary>
    IEnumerator OnFlee(float wait_time, bool leave)
    {
        yield return new WaitForSeconds(wait_time);
        Debug.Log("dir: " + fleeDir);
        // Flee left or right flow
        fleeAngle = Random.Range(defaultAngleRight, 360 - defaultAngleLeft);
        fleeDir = Random.Range(1, 3);
        if (fleeDir == 1)
        {
            fleeDir = -1; //左轉
            fleeAngle = 360 - fleeAngle;
            Debug.Log("angle: " + fleeAngle);
            effectSystem.Play("monster_flee_1");
            Debug.Log("Flee left");
        }
        else
        {
            fleeDir = 1; //右轉
            Debug.Log("angle: " + fleeAngle);
            effectSystem.Play("monster_flee_2");
            Debug.Log("Flee right");
        }


        Idle();
        // Set after Idle so that Update, when the turn finishes, knows whether to stop the catch
        // or return to Idle.
        needLeave = leave;
    }

    /// <summary>
    /// Catch chance for the loaded bullet: item ids 28, 29 and 30 apply a quadratic curve to the
    /// base rate, any other id keeps it, and an active buff multiplies the result by 1.5. Example:
    /// base 0.4 with id 29 gives 0.84 - 0.16 = 0.68, or 1.02 with the buff.
    /// </summary>
    float CalculateCatchRate()
    {
        int itemId = core.bulletItemID;
        float value = catchRate;
        float rate = catchRate;

        switch (itemId)
        {
            case 28: //Ball_1	初級火砲	使捕獲率提升1.6倍 (注：以100%捕捉率達到1%為閥值，公式=1.6x-x^2/2)	HP*25	Icon_b1
                rate = 1.6f * value - Mathf.Pow(value, 2) / 2;
                break;

            case 29: //Ball_2	中級火砲	使捕獲率提升2.1倍(注：以100%捕捉率達到1%為閥值，公式=2.1x-x^2)	HP*75	Icon_b2
                rate = 2.1f * value - Mathf.Pow(value, 2);
                break;

            case 30: //Ball_3	高級火砲	使捕獲率提升2.6倍(注：以100%捕捉率達到1%為閥值，公式=2.6x-x^2)	HP*150	Icon_b3
                rate = 2.6f * value - Mathf.Pow(value, 2);
                break;
        }

        //「500%喵碰特別狀態」，使菊花槍捕捉成功機率增加50%
        if (core.HasBuff())
        {
            rate *= 1.5f;
        }

        Debug.Log("CatchRate: " + rate);

        return rate;
    }

    /// <summary>
    /// Plays the size-specific effect chosen at spawn and refreshes the flak colour.
    /// </summary>
    public void OnMakeLove()
    {
        effectSystem.Play(makeLoveEffectName);
        flakColor.SetCatchRate(CalculateCatchRate ());
    }

    public void OnChangeBullet()
    {
        flakColor.SetCatchRate(CalculateCatchRate ());
    }

	/// <summary>
	/// SS has its own effect, S and EX share one, and every other rarity uses the default; data
	/// must be loaded.
	/// </summary>
	public void PlayGotchaEffect()
	{
		switch(data.rarity)
		{
			case Zallevex.Common.MonsterRarity.SS:
				effectSystem.Play("get_hero_ss");
			break;
			case Zallevex.Common.MonsterRarity.S:
			case Zallevex.Common.MonsterRarity.EX:
				effectSystem.Play("get_hero_s");
			break;
			default:
				effectSystem.Play("get_hero_n");
			break;
		}
	}



    void FixedUpdate()
    {
    }

    /// <summary>
    /// Each frame it keeps HeroLock flakZ units from the aim point toward the camera and advances
    /// any animated flee turn.
    /// </summary>
    void Update()
    {
        if(shottarget != null)
        {
            Vector3 off = core.webCamera.transform.position - shottarget.transform.position;
            off.Normalize();
            // Example: with flakZ 0.5, HeroLock sits half a unit in front of shottarget along the
            // line to the camera.
            HeroLock.transform.position = shottarget.position + (off * flakZ);
        }

        if (fleeAngle > 0)
        {
            // Example: at 500 degrees per second and 0.02 seconds per frame, each frame turns 10
            // degrees, so a 200 degree flee takes about 20 frames.
            float angle = fleeVelocity * Time.deltaTime;
            transform.RotateAround(core.hunterTransform.position, core.hunterTransform.up, angle * fleeDir);
            fleeAngle -= angle;
            // When the turn is used up, the monster either leaves and stops the catch, or becomes
            // Idle again with its markers shown.
            if (fleeAngle <= 0)
            {
                if (needLeave)
                {
                    currentAction = ActionState.Leave;
                    needLeave = false;
                    core.StopCatch();
                }
                else
                {
                    currentAction = ActionState.Idle;
                    HeroLock.gameObject.SetActive(CanShowFlak());
                    core.HeroPoint_L.SetActive(true);
                    core.HeroPoint_R.SetActive(true);
                }
            }
        }
    }
}
