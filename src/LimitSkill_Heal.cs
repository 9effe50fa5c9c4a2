/*
 * Heals the caster on each interval tick of the base Update, by a flat amount or a percentage of
 * maximum HP, and never ends the effect early.
 */
using UnityEngine;
using Assets.Scripts.GUI.UI_Fight;

public class LimitSkill_Heal : LimitSkillEffectBase
{	
	public LimitSkill_Heal(int skillid, Agent caster, Agent defender) : base(skillid, caster, defender)
	{
	}

	public override bool Apply()
	{
		Hero target = mCaster.hero;
		int max = target.stats.hpMax;
		if(target.stats.hp == max)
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
			// Value 15 with 200 max HP heals 30.
			amount = mSkillData.value * max / 100;
		}

		target.stats.hp += amount;
		if(target.stats.hp > max)
		{
			target.stats.hp = max;
		}

		mCaster.server.fight.ReceiveServerMessage(BaseBossFightManager.Messages.UPDATE_AGENT, string.Format("{0}_{1}_{2}", target.id, target.stats.hp, target.CurrentEnergy));
		return false;
	}

}
