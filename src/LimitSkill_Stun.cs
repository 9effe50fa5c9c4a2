/*
 * Stuns the defender for the skill's duration; Update never calls Apply here, and no Remove
 * override undoes anything.
 */
using UnityEngine;
using Assets.Scripts.GUI.UI_Fight;

public class LimitSkill_Stun : LimitSkillEffectBase
{
	public LimitSkill_Stun(int skillid, Agent caster, Agent defender) : base(skillid, caster, defender)
	{
		mApplyOnce = true;
	}

	public override bool Apply()
	{
		mDefender.server.fight.GetAgent(mDefender.id).hero.StartStun(mSkillData.duration);
		return false;
	}
}
