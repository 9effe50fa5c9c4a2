using UnityEngine;
using Zallevex.Common;
using Zallevex.Common.Entities;

/// <summary>
/// Root of the Map scene (GameInfo.gCombat): owns the timers, the entity system and the world
/// boss state, spawns the local player at the GPS position and ticks them each frame. It also
/// switches the main camera's rendering (BatterySaver) and the UI viewport light.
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

    void Start()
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
