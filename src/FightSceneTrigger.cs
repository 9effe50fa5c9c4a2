/*
 * Starts a randomised fight from Start and attaches a fresh debug panel to it. The initialised
 * flag stops Init from running twice.
 */
using UnityEngine;

public class FightSceneTrigger : MonoBehaviour
{

    public GameObject FightManager;

    public GameObject FightDebuggerPrefab;
    
    GameObject FightDebugger;

    bool initialised = false;

    void Start()
    {
        Init();
    }

    void Init()
    {
        if(initialised) return;
        this.FightManager.GetComponent<FIGHTStarter>().Randomise();

        this.FightDebugger   = Instantiate(FightDebuggerPrefab);

        FightDebugger fightDebugger = this.FightDebugger.GetComponent<FightDebugger>();
        fightDebugger.FightManager = this.FightManager;
        fightDebugger.Init();

        initialised = true;
    }

    void onEnable()
    {

    }

    void onDisable()
    {
       // Destroys the debug panel and clears the flag so Init can run again.
       Destroy(FightDebugger); 
       initialised = false;
    }
}
