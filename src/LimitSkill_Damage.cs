/*
 * Deals damage from caster to defender each time the base Update's interval fires, reports it to
 * the fight manager, and ends the effect early once either side is dead or the defender reaches 0
 * HP.
 */
using UnityEngine;
using Assets.Scripts.GUI.UI_Fight;
using Zallevex.Repository;

public class LimitSkill_Damage : LimitSkillEffectBase
{
	public LimitSkill_Damage(int skillid, Agent caster, Agent defender) : base(skillid, caster, defender)
	{
	}

	public override bool Apply()
	{
		if(mCaster.isDead() || mDefender.isDead())
		{
			return true;
		}

		Hero defender = mDefender.hero;
		
		int dmg = 0;
		if(mClassData.absolute)
		{
			dmg = CombatEquations.ComputeDamage(mCaster.hero, defender, mSkillData.value);
		}
		else
		{
			// Percentage of the defender's current HP with integer division: value 20 at 450 HP
			// deals 90.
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


		// True makes the base Update zero the time left and return 2.
		return (defender.stats.hp == 0);
	}
}
