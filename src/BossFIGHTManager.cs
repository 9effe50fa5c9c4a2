using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Zallevex.Common;
using Zallevex.JsonContractor;
using Zallevex.Repository;
using Assets.Scripts.GUI.UI_Fight;

/// <summary>
/// Family boss fight: the player's heroes attack the boss on their own, using their skill when the
/// gauge is full; at the end the damage is reported to the guild server.
/// </summary>
[RequireComponent(typeof(AuthoritativeController))]
public class BossFIGHTManager : BaseBossFightManager
{
    /// <summary>
    /// False for a test fight: nothing is reported to the guild server.
    /// </summary>
    public bool server_running = true;

    public float attack_interval = 0.3f;   // seconds between two heroes' orders

    [HideInInspector]
    public BossInfo bossInfo;

    bool attacking;

    /// <summary>
    /// The battle server is the controller on this object, as the fight prefab wires it.
    /// </summary>
    void Awake()
    {
        server = GetComponent<AuthoritativeController>();
    }

    protected override void OnUpdate(float dt)
    {
        base.OnUpdate(dt);

        if (!attacking)
        {
            StartCoroutine(AutoAttack());
        }
    }

    IEnumerator AutoAttack()
    {
        attacking = true;
        yield return StartCoroutine(PerformPlayerAttack(attack_interval));
        attacking = false;
    }

    public override void OnEndBattle()
    {
        base.OnEndBattle();

        if (!server_running || bossInfo == null)
        {
            ShowResult();
            return;
        }

        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("bossid", bossInfo.bossid.ToString());
        param.Add("damage", total_damage.ToString());
        param.Add("type", (mEndBattleType == EndBattleType.EnemyDie) ? "1" : "0");

        UIManager.StartHourglass(10, false);
        StartCoroutine(NetworkHandler.SendGuildWebRequest("guild/bossfightend", param, OnBossFightEndCB));
    }

    void OnBossFightEndCB(object res)
    {
        UIManager.StopHourglass();

        int result = (int)((JObject)res)["result"];
        if (result == 1)
        {
            ShowResult();
        }
        else
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("family_GotoFightFailed"), true);
            Close();
        }
    }

    /// <summary>
    /// The damage done is shown, and the window closes when the player confirms.
    /// </summary>
    void ShowResult()
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("Damage", total_damage.ToString());
        string key = (mEndBattleType == EndBattleType.EnemyDie) ? "family_BossFightWin" : "family_BossFightEnd";
        UIManager.OpenOkDialog(GUILocalizationRepo.GetLocalizedString(key, param), Close);
    }
}
