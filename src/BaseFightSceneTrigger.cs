/*
 * On Start, marks the boss fight manager's server as not running and has the starter randomise a
 * fight, normal or boss according to BossFight, guarded so this happens once.
 */
using UnityEngine;

public class BaseFightSceneTrigger : MonoBehaviour
{
    public GameObject FightManager;
    public GameObject FightDebuggerPrefab;
    public bool BossFight;

    private GameObject FightDebugger;
    private bool initialised = false;

    void Start()
    {
        Init();
    }

    void Init()
    {
        if (initialised == true)
            return;

        FightManager.GetComponent<BossFIGHTManager>().server_running = false;
        FightManager.GetComponent<BossFIGHTStarter>().Randomise(BossFight);

        initialised = true;
    }
    void onEnable()
    {

    }

    void onDisable()
    {
        if (FightDebugger)
        {
            Destroy(FightDebugger);
        }
        initialised = false;
    }
}
