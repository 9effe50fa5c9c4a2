using UnityEngine;
using Zallevex.Common.Entities;
using Zallevex.JsonContractor;
using Assets.Scripts.GUI.UI_Fight;

/// <summary>
/// Starter of the guild flag fight window: one of the player's heroes against the hero guarding
/// another family's flag.
/// </summary>
[RequireComponent(typeof(AuthoritativeController))]
[RequireComponent(typeof(CrystalFightManager))]
public class CrystalFIGHTStarter : BaseFIGHTStarter
{
    /// <summary>
    /// The hero fights with a copy of its stats, whose hp the fight's end hands back; the guard
    /// gets random stats and skills for its hero id, as a test fight's enemy does.
    /// </summary>
    public void InitFlagFight(int heroIndex, FlagGhost flag)
    {
        CrystalFightManager fight = GetComponent<CrystalFightManager>();
        fight.server = GetComponent<AuthoritativeController>();
        fight.mEnemygid = flag.mGID;
        fight.mFlaggid = flag.mFlagId;

        AddPlayerHero(heroIndex);

        HeroStats guard = new HeroStats();
        guard.id = flag.mCurrentHeroId;
        AddAgent(guard, false, false, true);

        StartFight();
    }
}
