using UnityEngine;
using Obsanex.JsonContracts;
using Zallevex.Repository;

/// <summary>
/// Damage formula of the boss and crystal fights, and the RECEIVE_DAMAGE_INFO payload that
/// carries its result to the fight manager.
/// </summary>
public static class CombatEquations
{
    /// <summary>
    /// Payload "damage_effectiveness", e.g. "120_1" is 120 damage, super effective.
    /// </summary>
    public class DamageInfo
    {
        public enum Effectiveness
        {
            NORMAL,
            SUPER_EFFECTIVE,
            NOT_VERY_EFFECTIVE,
        }

        public int damage;
        public Effectiveness effect;

        public static DamageInfo Parse(string data)
        {
            string[] arr = data.Split('_');
            DamageInfo info = new DamageInfo();
            info.damage = int.Parse(arr[0]);
            info.effect = (Effectiveness)int.Parse(arr[1]);
            return info;
        }

        public override string ToString()
        {
            return damage + "_" + (int)effect;
        }
    }

    /// <summary>
    /// Half the skill power scaled by attack over defence, plus one, so every hit does at least 1:
    /// power 40, attack 100 and defence 50 give 41.
    /// </summary>
    public static int ComputeDamage(Hero attacker, Hero defender, int skillValue)
    {
        return Mathf.FloorToInt(0.5f * skillValue * attacker.GetAttack() / defender.GetDefence()) + 1;
    }

    /// <summary>
    /// Damage of a basic or special skill: the skill's damage times the type effectiveness of its
    /// property against both types of the defender (a type of 0 is none).
    /// </summary>
    public static DamageInfo ComputeDamage(Hero attacker, Hero defender, MonsterSkillsJson skill)
    {
        MonsterJson defender_json = SafeHeroRepo.GetHeroById(defender.stats.id);
        float multiplier = HeroRepo.GetTypeEffectiveness(defender_json.type1, skill.propertyid);
        if (defender_json.type2 != 0)
        {
            multiplier *= HeroRepo.GetTypeEffectiveness(defender_json.type2, skill.propertyid);
        }

        DamageInfo info = new DamageInfo();
        info.damage = ComputeDamage(attacker, defender, Mathf.FloorToInt(skill.damage * multiplier));
        if (multiplier > 1f)
            info.effect = DamageInfo.Effectiveness.SUPER_EFFECTIVE;
        else if (multiplier < 1f)
            info.effect = DamageInfo.Effectiveness.NOT_VERY_EFFECTIVE;
        else
            info.effect = DamageInfo.Effectiveness.NORMAL;
        return info;
    }
}
