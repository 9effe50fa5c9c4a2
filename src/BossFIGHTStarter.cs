using System.Collections.Generic;
using UnityEngine;
using Zallevex.Common;
using Zallevex.JsonContractor;
using Zallevex.Repository;
using Assets.Scripts.GUI.UI_Fight;

/// <summary>
/// Starter of the family boss fight window: the chosen heroes against the summoned boss.
/// </summary>
[RequireComponent(typeof(AuthoritativeController))]
[RequireComponent(typeof(BossFIGHTManager))]
public class BossFIGHTStarter : BaseFIGHTStarter
{
    /// <summary>
    /// The heroes fight with copies of their stats; the boss starts at the hp the guild server gave
    /// for it.
    /// </summary>
    public void InitFamilyBossFight(List<int> heroIndexes, BossInfo boss)
    {
        boss_battle = true;

        foreach (int index in heroIndexes)
        {
            AddPlayerHero(index);
        }

        // The guild server gives no level; level 0 has no CP multiplier, so no attack or defence.
        HeroStats boss_stats = new HeroStats();
        boss_stats.id = boss.serialid;
        boss_stats.lv = 1;
        Agent boss_agent = AddAgent(boss_stats, false, true, true);
        boss_agent.hero.stats.hp = boss.hp;
        boss_agent.SetModelLocalY(FamilyRepo.GetBossById(boss.serialid).fighty);

        GetComponent<BossFIGHTManager>().bossInfo = boss;

        StartFight();
    }
}
