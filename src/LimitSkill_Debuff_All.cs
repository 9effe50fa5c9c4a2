/*
 * Lowers the defender's attack and defence modifiers by a percentage, and Remove adds the summed
 * amount back when the base Update finds the duration spent.
 */
using UnityEngine;
using Assets.Scripts.GUI.UI_Fight;

public class LimitSkill_Debuff_All : LimitSkillEffectBase
{
	float totalModifier;

	public LimitSkill_Debuff_All(int skillid, Agent caster, Agent defender) : base(skillid, caster, defender)
	{
		mApplyOnce = true;
	}

	public override bool Apply()
	{
		// Value 10 becomes 0.1 off each modifier.
		float postDebuffModifier = mSkillData.value / 100f;

		mDefender.hero.attackModifier -= postDebuffModifier;
		mDefender.hero.defenceModifier -= postDebuffModifier;
		totalModifier += postDebuffModifier;
		return false;
	}
	
	protected override void Remove()
	{
		mDefender.hero.attackModifier += totalModifier;
		mDefender.hero.defenceModifier += totalModifier;
	}
}
