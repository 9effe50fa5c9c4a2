/*
 * Raises the caster's attack and defence modifiers by a percentage, then takes the summed amount
 * back off when the base Update finds the duration spent and calls Remove.
 */
using UnityEngine;
using Assets.Scripts.GUI.UI_Fight;

public class LimitSkill_Buff_All : LimitSkillEffectBase
{
	float totalModifier;

	public LimitSkill_Buff_All(int skillid, Agent caster, Agent defender) : base(skillid, caster, defender)
	{
		mApplyOnce = true;
	}

	public override bool Apply()
	{
		// Value 15 becomes 0.15 on each modifier.
		float postBuffModifier = mSkillData.value / 100f;

		mCaster.hero.attackModifier += postBuffModifier;
		mCaster.hero.defenceModifier += postBuffModifier;
		totalModifier += postBuffModifier;
		return false;
	}
	
	protected override void Remove()
	{
		mCaster.hero.attackModifier -= totalModifier;
		mCaster.hero.defenceModifier -= totalModifier;
	}
}
