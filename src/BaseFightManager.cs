/*
 * Holds the shared battle state, Idle to Started to End, with the timer and the damage tallies.
 * Update counts time only while the battle has started, and ends the battle when the time limit
 * runs out. EndBattle lets OnEndBattle run only once, and disabling the component cleans the
 * battle up.
 */
using Zallevex.Repository;
using UnityEngine;
using Facebook.Unity;

public class BaseFightManager : MonoBehaviour {
    public enum BattleState
    {
        Idle,
        Started,
        End
    };

	public Canvas UICanvas;
    public GameObject startEffect;

    protected GameObject root;
    [HideInInspector]
	public float time_elapsed;              // elapsed in second
    [HideInInspector]
    public float time_elapsed_total;
	[HideInInspector]
	public int total_damage;
    [HideInInspector]
    public int total_hurt;

    protected BattleState battleState = BattleState.Idle;


    /// <summary>
    /// Any value of 0 or below turns the time limit off.
    /// </summary>
    public float time_limit = 99.9f;		// in second, if -1 then no limit

	[HideInInspector]
	public float start_delay;

    protected EndBattleType mEndBattleType = EndBattleType.Timeout;

    public virtual void Init(float delay) {
		start_delay = delay;
        startEffect.SetActive(true);

		battleState = BattleState.Idle;
		time_elapsed = 0;
        time_elapsed_total = 0;

		total_damage = 0;
		total_hurt = 0;
		UICanvas.enabled = true;
	}

	public bool IsInBattle() {
		return battleState == BattleState.Started;
	}

	protected virtual void StartBattle() {
		battleState = BattleState.Started;
	}

	/// <summary>
	/// Rounds up, so a limit of 99.9 s with 10.2 s elapsed shows 90, and the time is up only once
	/// the elapsed time reaches the limit.
	/// </summary>
	protected int GetTimeLeft() {
		if (time_limit > 0)
			return Mathf.CeilToInt (time_limit - time_elapsed);
		return 0;
	}


	void Update() {
		if (!IsInBattle ())
			return;

		float dt = Time.deltaTime;
		time_elapsed += dt;
        time_elapsed_total += dt;

			OnUpdate (dt);

			if (time_limit > 0 && GetTimeLeft () <= 0) {
				OnTimeUp ();
			}
	}

	protected virtual void OnUpdate(float dt) {

	}

    protected virtual void OnTimeUp()
    {
        mEndBattleType = EndBattleType.Timeout;
        EndBattle();
    }

    public virtual void OnEndBattle()
    {

    }

    /// <summary>
    /// A second call, whether from a time-up or a server message, does nothing.
    /// </summary>
    public void EndBattle() {
		if (battleState == BattleState.End)
			return;
		
		battleState = BattleState.End;

        OnEndBattle();
    }

	public virtual void Close() {
		UIWindow window = GetComponent <UIWindow>();
		if(window!=null){
			window.OnClosing();
		}
	}

	protected virtual void CleanUp() {
		// destroy all renderers
		EffectsPlayer.ClearCache ();

		if (root != null) {
			Destroy (root);
		}
	}
    void OnDisable()
    {
        CleanUp();

    }

}
