/*
 * Lowers the defender's defence modifier by a percentage, restored by Remove when the base Update
 * finds the duration spent.
 */
using UnityEngine;
using Assets.Scripts.GUI.UI_Fight;

public class LimitSkill_Debuff_Def : LimitSkillEffectBase
{
	float totalModifier;

	public LimitSkill_Debuff_Def(int skillid, Agent caster, Agent defender) : base(skillid, caster, defender)
	{
		mApplyOnce = true;
	}

	public override bool Apply()
	{
		float postDebuffModifier = mSkillData.value / 100f;
		
		mDefender.hero.defenceModifier -= postDebuffModifier;
		// Summed so that Remove restores every Apply call together.
		totalModifier += postDebuffModifier;
		return false;
	}
	
	protected override void Remove()
	{
		mDefender.hero.defenceModifier += totalModifier;
	}
}
