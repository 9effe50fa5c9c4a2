/*
 * Sets up a crystal fight when the scene starts. It randomises the starter for a boss or normal
 * fight, fixes it to one player and one enemy, and, when a debugger prefab is given, creates the
 * debug panel and links it to the same fight manager. An initialised flag keeps the setup from
 * running twice.
 */
using UnityEngine;
using Zallevex.Common;
using Zallevex.Common.Entities;
using Zallevex.Entities;
using Zallevex.Repository;
using Zallevex.Server;

public class CrystalFightSceneTrigger : MonoBehaviour
{
    public GameObject FightManager;

    public GameObject FightDebuggerPrefab;

    public bool BossFight;

    private GameObject FightDebugger;

    bool initialised;

	// Use this for initialization
	void Start ()
    {
        Init();
	}

    void Init()
    {
        if (initialised)
            return;

        var launcher = FightManager.GetComponent<CrystalFIGHTStarter>();
        launcher.Randomise(BossFight);
        //Change the amount of players and enemies.
        launcher.playercount = 1;
        // The counts are set after Randomise, so they override whatever it chose.
        launcher.enemycount = 1;


        if (FightDebuggerPrefab != null)
        {
            FightDebugger = Instantiate(FightDebuggerPrefab) as GameObject;
            CrystalFightDebugger FightDebug = FightDebugger.GetComponent<CrystalFightDebugger>();
            // FightManager is assigned before Init because Init reads the fight components from
            // it.
            FightDebug.FightManager = this.FightManager;
            FightDebug.Init();
        }


        initialised = true;
    }

    void onEnable()
    {
    }

    void onDisable()
    {
        // Destroys the created debug panel and clears the flag so Init can run again.
        if (this.FightDebugger)
            Destroy(this.FightDebugger);

        initialised = false;
    }
}
