using UnityEngine;
using Assets.Scripts.GUI.UI_Fight;
using Obsanex.JsonContracts;
using Zallevex.Repository;

/// <summary>
/// BaseType ( Target with which actor? How is target value interpreted? [flat or percentage]):
/// DAMAGE ( SELF, BOTH )
/// DEBUFF_DEF ( DEF )
/// DEBUFF_ATK ( ATK )
/// DEBUFF_ALL ( ATK, DEF )
/// BUFF_ATK ( SELF, ATK )
/// BUFF_DEF ( SELF, DEF )
/// BUFF_ALL ( SELF, ATK, DEF )
/// STUN ( null, [duration] )
/// HEAL ( SELF, HP[prec./flat] )
/// DRAW_HP ( BOTH, HP[prec./flat] )
/// REDUCE_ENG ( DEF, ENG[prec./flat] )
/// </summary>
public class LimitSkillEffectBase
{
	protected LimitSkillClassJson mClassData;
	protected LimitSkillJson mSkillData;

	protected Agent mCaster;
	protected Agent mDefender;

	public float mTimeLeft;
	protected float mIntervalLeft;
	protected bool mApplyOnce;
	
	/// <summary>
	/// Loads the skill and its class by id. Both must exist in HeroRepo, since their fields are
	/// read here with no null check.
	/// </summary>
	public LimitSkillEffectBase(int skillid, Agent caster, Agent defender)
	{
		mSkillData = HeroRepo.GetLimitSkillById(skillid);
		mClassData = HeroRepo.GetLimitSkillClassById(mSkillData.classid);

		mTimeLeft = mSkillData.duration;
		mIntervalLeft = mSkillData.interval;

		mCaster = caster;
		mDefender = defender;
	}
	
	public virtual bool Apply()
	{
		return false;
	}
	
	/// <summary> Returns 0 while running, 1 when timed out, 2 when the effect ended early </summary>
	public virtual int Update(float dt)
	{
		int ret = 0;
		mTimeLeft -= dt;
		// Effects with mApplyOnce set, or with an interval of zero or less, are never applied
		// here, but Remove still runs at expiry.
		if(!mApplyOnce && mSkillData.interval > 0)
		{
			mIntervalLeft -= dt;
			if(mIntervalLeft <= 0f)
			{
				mIntervalLeft += mSkillData.interval;
				if(Apply())
				{
					// Apply returning true ends the effect at once and reports 2, not 1.
					ret = 2;
					mTimeLeft = 0f;
				}
			}
		}

		if(mTimeLeft <= 0f)
		{
			// Remove runs only on the call where mTimeLeft first reaches zero or below.
			Remove();
			if(ret == 0)
			{
				ret = 1;
			}
		}
		
		return ret;
	}
	
	protected virtual void Remove()
	{
		
	}
}
