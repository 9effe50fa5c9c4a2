using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Zallevex.Common;
using Zallevex.Common.Entities;
using Zallevex.JsonContractor;

/// <summary>
/// Root of the Map scene (GameInfo.gCombat): owns the timers, the entity system and the world
/// boss state, spawns the local player at the GPS position and ticks them each frame. When the
/// player has moved it asks the server for the map around it ("map/getobjects") and hands each
/// kind to the entity system. It also switches the main camera's rendering (BatterySaver) and the
/// UI viewport light.
/// </summary>
public class ClientCombat : MonoBehaviour
{
    public Timers mTimers;
    public EntitySystem mEntitySystem;
    public WorldBossController WorldBossController;

    // Lights the 3-D viewports of windows shown over the map (ViewportAmbientLightSetter).
    [SerializeField]
    Light UIAmbientLight;

    int mSceneCullingMask;

    // The map is asked for again once the player is this many metres from where it was last asked.
    const double MapRefreshDistance = 20;
    float mMapLat;
    float mMapLon;
    bool mMapAsked;
    bool mMapPending;

    void Awake()
    {
        mTimers = new Timers();
        mEntitySystem = new EntitySystem(mTimers);
        WorldBossController = new WorldBossController();
        GameInfo.gCombat = this;

        mSceneCullingMask = Camera.main.cullingMask;

        PlayerGhost player = mEntitySystem.SpawnEntity<PlayerGhost>();
        mEntitySystem.mLocalPlayer = player;
        GameInfo.gLocalPlayer = player;
        player.Init(GameInfo.gLocationManager.playerlat, GameInfo.gLocationManager.playerlon);
    }

    /// <summary>
    /// Timers run in seconds, the entity system in milliseconds.
    /// </summary>
    void Update()
    {
        float dt = Time.deltaTime;
        mTimers.Update(dt);
        mEntitySystem.Update((long)(dt * 1000f));
        mEntitySystem.mLocalPlayer.Update();
        AskMapIfMoved();
    }

    void AskMapIfMoved()
    {
        float lat = GameInfo.gLocationManager.playerlat;
        float lon = GameInfo.gLocationManager.playerlon;
        if (mMapPending || (mMapAsked && GeoDistance.DistanceBetweenPlaces(lon, lat, mMapLon, mMapLat) < MapRefreshDistance))
        {
            return;
        }
        mMapAsked = true;
        mMapPending = true;
        mMapLat = lat;
        mMapLon = lon;
        Dictionary<string, string> form = new Dictionary<string, string>();
        form.Add("lat", lat.ToString(CultureInfo.InvariantCulture));
        form.Add("lng", lon.ToString(CultureInfo.InvariantCulture));
        StartCoroutine(NetworkHandler.SendWebRequest("map/getobjects", form, OnMapObjects));
    }

    /// <summary>
    /// Spawns what is new around the player and removes what the answer no longer holds; the wild
    /// heroes also make the sightings list, nearest first.
    /// </summary>
    void OnMapObjects(object res)
    {
        mMapPending = false;
        JObject map = (JObject)res;
        if ((int)map["result"] != 1 || mEntitySystem.mStops == null)
        {
            return;
        }
        EntitySystem es = mEntitySystem;

        List<Stop> stops = map["stops"].ToObject<List<Stop>>();
        foreach (string id in es.mStops.Keys.Except(stops.Select(x => x.id)).ToList())
            es.RemoveStopDirectly(id);
        foreach (Stop stop in stops)
            es.SpawnStop(stop);
        foreach (Lure lure in map["lures"].ToObject<List<Lure>>())
            es.UpdateStopLure(lure);

        List<Gym> gyms = map["gyms"].ToObject<List<Gym>>();
        foreach (int id in es.mGyms.Keys.Except(gyms.Select(x => x.id)).ToList())
            es.RemoveGymDirectly(id);
        foreach (Gym gym in gyms)
        {
            if (es.GetGym(gym.id) == null)
                es.SpawnGym(gym);
        }
        foreach (GymState state in map["gymstates"].ToObject<List<GymState>>())
            es.UpdateGymState(state);

        string area = (string)map["area"];
        List<SpawnHero> heroes = map["heroes"].ToObject<List<SpawnHero>>();
        foreach (string unitId in es.mHeros.Keys.Except(heroes.Select(x => x.unitId)).ToList())
        {
            es.RemoveSightness(unitId);
            es.RemoveHeroDirectly(unitId);
        }
        foreach (SpawnHero hero in heroes)
        {
            if (!es.IsHeroAlive(hero.unitId))
                es.SpawnHero(area, hero);
            es.UpdateSightness(hero.unitId, hero.id, hero.lng, hero.lat, GeoDistance.DistanceBetweenPlaces(mMapLon, mMapLat, hero.lng, hero.lat));
        }
        es.ReorderSightness();

        List<GuildFlag> flags = map["flags"].ToObject<List<GuildFlag>>();
        foreach (FlagGhost flag in es.mFlags.Values.Where(f => !flags.Any(x => x.gid == f.mGID && x.id == f.mFlagId)).ToList())
            es.RemoveFlagDirectly(flag.mGID, flag.mFlagId);
        foreach (GuildFlag flag in flags)
            es.SpawnGuildFlag(flag);
        es.UpdateGuildMainFlags(map["mainflags"].ToObject<List<GuildMainFlag>>());

        List<SpawnWorldBoss> bosses = map["worldbosses"].ToObject<List<SpawnWorldBoss>>();
        foreach (string unitId in es.mWorldBosses.Keys.Except(bosses.Select(x => x.unitid)).ToList())
            es.RemoveWorldBossDirectly(unitId);
        foreach (SpawnWorldBoss boss in bosses)
        {
            if (!es.mWorldBosses.ContainsKey(boss.unitid))
                es.SpawnWorldBoss(boss);
        }
    }

    void OnDestroy()
    {
        if (mEntitySystem != null)
        {
            mEntitySystem.CleanUp();
        }
    }

    public void SetUIAmbientLight(bool on)
    {
        UIAmbientLight.enabled = on;
    }

    /// <summary>
    /// The main camera draws nothing (a window covers the map).
    /// </summary>
    public void DisableSceneRendering()
    {
        Camera.main.cullingMask = 0;
    }

    /// <summary>
    /// The main camera draws the layers it drew when the map started.
    /// </summary>
    public void RestoreSceneRendering()
    {
        Camera.main.cullingMask = mSceneCullingMask;
    }
}
