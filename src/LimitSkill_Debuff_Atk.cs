/*
 * Lowers the defender's attack modifier by a percentage; Remove adds back everything Apply took
 * once the base Update runs out the duration.
 */
using UnityEngine;
using Assets.Scripts.GUI.UI_Fight;

public class LimitSkill_Debuff_Atk : LimitSkillEffectBase
{
	float totalModifier;
	
	public LimitSkill_Debuff_Atk(int skillid, Agent caster, Agent defender) : base(skillid, caster, defender)
	{
		// Update never calls Apply while this flag is set.
		mApplyOnce = true;
	}
	
	public override bool Apply()
	{
		float postDebuffModifier = mSkillData.value / 100f;
		
		mDefender.hero.attackModifier -= postDebuffModifier;
		totalModifier += postDebuffModifier;
		return false;
	}
	
	protected override void Remove()
	{
		mDefender.hero.attackModifier += totalModifier;
	}
}
