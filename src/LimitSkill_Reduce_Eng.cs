/*
 * Drains the defender's energy on each interval tick of the base Update, by a flat amount or a
 * floored percentage of current energy, clamped at zero.
 */
using UnityEngine;
using Assets.Scripts.GUI.UI_Fight;

public class LimitSkill_Reduce_Eng : LimitSkillEffectBase
{
	public LimitSkill_Reduce_Eng(int skillid, Agent caster, Agent defender) : base(skillid, caster, defender)
	{
	}
	
	public override bool Apply()
	{
		Hero target = mDefender.hero;
		if(target.CurrentEnergy == 0f)
		{
			return false;
		}
 
		int amount = 0;
		if(mClassData.absolute)
		{
			amount = mSkillData.value;
		}
		else
		{
			// Value 25 at 90 energy gives 22.5, floored to 22.
			amount = Mathf.FloorToInt(mSkillData.value * target.CurrentEnergy / 100f);
		}
		target.CurrentEnergy -= amount;
		if(target.CurrentEnergy < 0f)
		{
			target.CurrentEnergy = 0f;
		}
		
		mDefender.server.fight.ReceiveServerMessage(BaseBossFightManager.Messages.UPDATE_AGENT, string.Format("{0}_{1}_{2}", target.id, target.stats.hp, target.CurrentEnergy));
		return false;
	}
}
