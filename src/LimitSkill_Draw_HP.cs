/*
 * Damages the defender the same way as the plain damage effect on each interval tick, then heals
 * the caster by half the damage, ending the effect early when either side is dead or the defender
 * hits 0 HP.
 */
using UnityEngine;
using Assets.Scripts.GUI.UI_Fight;

public class LimitSkill_Draw_HP : LimitSkillEffectBase
{
	public LimitSkill_Draw_HP(int skillid, Agent caster, Agent defender) : base(skillid, caster, defender)
	{
	}
	
	public override bool Apply()
	{
		if(mCaster.isDead() || mDefender.isDead())
		{
			return true;
		}
		
		Hero caster = mCaster.hero;
		Hero defender = mDefender.hero;
		
		int dmg = 0;
		if(mClassData.absolute)
		{
			dmg = CombatEquations.ComputeDamage(caster, defender, mSkillData.value);
		}
		else
		{
			// Integer percentage of the defender's current HP: value 10 at 95 HP gives 9.
			dmg = mSkillData.value * defender.stats.hp / 100;
		}
		
		defender.stats.hp -= dmg;
		
		if(defender.stats.hp < 0)
		{
			defender.stats.hp = 0;
		}
		
		if(!mDefender.isPlayer)
		{
			mDefender.server.fight.ReceiveServerMessage(BaseBossFightManager.Messages.RECORD_DAMAGE, dmg.ToString());
		}
		else
		{
			mDefender.server.fight.ReceiveServerMessage(BaseBossFightManager.Messages.RECORD_GETHURT, dmg.ToString());
		}
		mDefender.server.fight.ReceiveServerMessage(BaseBossFightManager.Messages.UPDATE_AGENT, string.Format("{0}_{1}_{2}", defender.id, defender.stats.hp, defender.CurrentEnergy));

		int max = caster.stats.hpMax;
		// A caster already at full HP gets no heal and no update message.
		if(caster.stats.hp == max)
		{
			return (defender.stats.hp == 0);
		}

		// Half the damage, floored, but at least 1: 7 damage heals 3, while 1 or 0 damage heals 1.
		int amount = System.Math.Max(1, Mathf.FloorToInt(dmg * .5f));
		caster.stats.hp += amount;
		if(caster.stats.hp > max)
		{
			caster.stats.hp = max;
		}
		mCaster.server.fight.ReceiveServerMessage(BaseBossFightManager.Messages.UPDATE_AGENT, string.Format("{0}_{1}_{2}", caster.id, caster.stats.hp, caster.CurrentEnergy));

		return (defender.stats.hp == 0);

	}
}
