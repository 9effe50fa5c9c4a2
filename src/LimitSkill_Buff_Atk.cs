/*
 * Adds a percentage to the caster's attack modifier, and once the base Update runs out the
 * duration, Remove subtracts everything Apply added.
 */
using UnityEngine;
using Assets.Scripts.GUI.UI_Fight;

public class LimitSkill_Buff_Atk : LimitSkillEffectBase
{
	float totalModifier;

	public LimitSkill_Buff_Atk(int skillid, Agent caster, Agent defender) : base(skillid, caster, defender)
	{
		// Update never calls Apply while this flag is set.
		mApplyOnce = true;
	}
	
	public override bool Apply()
	{
		float postBuffModifier = mSkillData.value / 100f;

		mCaster.hero.attackModifier += postBuffModifier;
		totalModifier += postBuffModifier;
		return false;
	}
	
	protected override void Remove()
	{
		mCaster.hero.attackModifier -= totalModifier;
	}
}
