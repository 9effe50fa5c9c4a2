/*
 * Adds a percentage to the caster's defence modifier; Remove, called when the base Update finds
 * the duration spent, subtracts the sum Apply added.
 */
using UnityEngine;
using Assets.Scripts.GUI.UI_Fight;

public class LimitSkill_Buff_Def : LimitSkillEffectBase
{
	float totalModifier;

	public LimitSkill_Buff_Def(int skillid, Agent caster, Agent defender) : base(skillid, caster, defender)
	{
		mApplyOnce = true;
	}

	public override bool Apply()
	{
		float postBuffModifier = mSkillData.value / 100f;

		mCaster.hero.defenceModifier += postBuffModifier;
		// Summed so that Remove undoes every Apply call at once.
		totalModifier += postBuffModifier;
		return false;
	}
	
	protected override void Remove()
	{
		mCaster.hero.defenceModifier -= totalModifier;
	}
}
