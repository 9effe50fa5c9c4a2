using System;
using System.Collections.Generic;
using System.Linq;
using Obsanex.JsonContracts;
using Zallevex.JsonContractor;

namespace Zallevex.Repository
{
	/// <summary>
	/// Monster data and the tables around it: skills, limit skills, types, levels, CP multipliers
	/// and catch rates. Init must run before any getter.
	/// </summary>
	public static class HeroRepo
	{
		/// <summary>
		/// Hero id to monster row.
		/// </summary>
		public static Dictionary<int, MonsterJson> mIdMap = new Dictionary<int, MonsterJson>();
		/// <summary>
		/// Display index (indexnum) to hero id, in ascending display order.
		/// </summary>
		public static Dictionary<int, int> mHeroDisplayIndex = new Dictionary<int, int>();
		/// <summary>
		/// Candy item id to the first hero in display order that uses it.
		/// </summary>
		public static Dictionary<int, int> mCandyIdMap = new Dictionary<int, int>();
		public static Dictionary<int, MonsterSkillsJson> mSkillById = new Dictionary<int, MonsterSkillsJson>();
		public static Dictionary<int, LimitSkillJson> mLimitSkillById = new Dictionary<int, LimitSkillJson>();
		public static Dictionary<int, LimitSkillClassJson> mLimitSkillClassById = new Dictionary<int, LimitSkillClassJson>();
		public static Dictionary<int, TypeEffectivenessJson> mTypeById = new Dictionary<int, TypeEffectivenessJson>();
		public static Dictionary<int, MonsterLevelJson> mMonsterLevelByLevel = new Dictionary<int, MonsterLevelJson>();
		public static Dictionary<int, float> mCPMultiplierByLevel = new Dictionary<int, float>();
		public static List<CatchRateJson> mCatchRate = new List<CatchRateJson>();

		public static void Init(GameDBRepo gameData)
		{
			mIdMap.Clear();
			mHeroDisplayIndex.Clear();
			mCandyIdMap.Clear();
			mSkillById.Clear();
			mLimitSkillById.Clear();
			mLimitSkillClassById.Clear();
			mTypeById.Clear();
			mMonsterLevelByLevel.Clear();
			mCPMultiplierByLevel.Clear();
			mCatchRate.Clear();

			foreach (KeyValuePair<int, MonsterJson> row in gameData.Monster)
			{
				mIdMap[row.Value.heroid] = row.Value;
			}
			foreach (MonsterJson monster in mIdMap.Values.OrderBy(x => x.indexnum))
			{
				mHeroDisplayIndex[monster.indexnum] = monster.heroid;
				if (monster.evolveitemid > 0 && !mCandyIdMap.ContainsKey(monster.evolveitemid))
					mCandyIdMap[monster.evolveitemid] = monster.heroid;
			}
			foreach (KeyValuePair<int, MonsterSkillsJson> row in gameData.MonsterSkills)
			{
				mSkillById[row.Value.id] = row.Value;
			}
			foreach (KeyValuePair<int, LimitSkillJson> row in gameData.LimitSkill)
			{
				mLimitSkillById[row.Value.skillid] = row.Value;
			}
			foreach (KeyValuePair<int, LimitSkillClassJson> row in gameData.LimitSkillClass)
			{
				mLimitSkillClassById[row.Value.classid] = row.Value;
			}
			foreach (KeyValuePair<int, TypeEffectivenessJson> row in gameData.TypeEffectiveness)
			{
				mTypeById[row.Value.id] = row.Value;
			}
			foreach (KeyValuePair<int, MonsterLevelJson> row in gameData.MonsterLevel)
			{
				mMonsterLevelByLevel[row.Value.level] = row.Value;
			}
			foreach (KeyValuePair<int, CPMultiplierJson> row in gameData.CPMultiplier)
			{
				mCPMultiplierByLevel[row.Value.level] = row.Value.multiplier;
			}
			mCatchRate.AddRange(gameData.CatchRate.Values);
		}

		/// <summary>
		/// Returns null for an unknown hero id.
		/// </summary>
		public static MonsterJson GetHeroById(int heroId)
		{
			MonsterJson data;
			mIdMap.TryGetValue(heroId, out data);
			return data;
		}

		/// <summary>
		/// The hero's dex number (indexnum), or 0 for an unknown hero id.
		/// </summary>
		public static int GetDisplayID(int heroId)
		{
			MonsterJson data = GetHeroById(heroId);
			return data == null ? 0 : data.indexnum;
		}

		public static MonsterSkillsJson GetSkillById(int skillId)
		{
			MonsterSkillsJson data;
			mSkillById.TryGetValue(skillId, out data);
			return data;
		}

		public static LimitSkillJson GetLimitSkillById(int skillId)
		{
			LimitSkillJson data;
			mLimitSkillById.TryGetValue(skillId, out data);
			return data;
		}

		/// <summary>
		/// The limit skill of the class at that level, or null.
		/// </summary>
		public static LimitSkillJson GetLimitSkillByClassIdLvl(int classId, int level)
		{
			return mLimitSkillById.Values.FirstOrDefault(x => x.classid == classId && x.level == level);
		}

		public static LimitSkillClassJson GetLimitSkillClassById(int classId)
		{
			LimitSkillClassJson data;
			mLimitSkillClassById.TryGetValue(classId, out data);
			return data;
		}

		/// <summary>
		/// Returns null for an unknown type id, such as 0 for no second type.
		/// </summary>
		public static TypeEffectivenessJson GetTypeInfo(int typeId)
		{
			TypeEffectivenessJson data;
			mTypeById.TryGetValue(typeId, out data);
			return data;
		}

		/// <summary>
		/// Damage multiplier of an attack of attackType on a target of defenceType. The row is the
		/// attack's type and the column the target's: type ids 1 to 18 are the att columns in
		/// order (normal, armor, holy ... fairy). An unknown type gives 1.
		/// </summary>
		public static float GetTypeEffectiveness(int defenceType, int attackType)
		{
			TypeEffectivenessJson t = GetTypeInfo(attackType);
			if (t == null)
				return 1f;

			float[] columns = new float[] { t.attnormal, t.attarmor, t.attholy, t.attwater, t.attice, t.attfire, t.attelectric, t.attground, t.attwind, t.attgold, t.attfight, t.attpoison, t.attsky, t.attghost, t.attdevil, t.attmagic, t.attdragon, t.attfairy };
			if (defenceType < 1 || defenceType > columns.Length)
				return 1f;
			return columns[defenceType - 1];
		}

		/// <summary>
		/// Stardust and candy needed to power up from this level, or null past the table.
		/// </summary>
		public static MonsterLevelJson GetPowerUpInfo(int level)
		{
			MonsterLevelJson data;
			mMonsterLevelByLevel.TryGetValue(level, out data);
			return data;
		}

		public static float GetCPMultiplier(int level)
		{
			float multiplier;
			mCPMultiplierByLevel.TryGetValue(level, out multiplier);
			return multiplier;
		}

		/// <summary>
		/// CP = (att + iv att) * sqrt(def + iv def) * sqrt(sta + iv sta) * multiplier^2 / 10,
		/// floored, at least 10.
		/// </summary>
		public static int CalculateHeroCP(HeroStats hero)
		{
			MonsterJson data = GetHeroById(hero.id);
			float m = GetCPMultiplier(hero.lv);
			double cp = (data.baseatt + hero.info.atk) * Math.Sqrt(data.basedef + hero.info.def) * Math.Sqrt(data.basestm + hero.info.sta) * m * m / 10.0;
			return Math.Max(10, (int)Math.Floor(cp));
		}

		/// <summary>
		/// Max HP = (sta + iv sta) * multiplier, floored, at least 10.
		/// </summary>
		public static int CalculateHeroMaxHP(HeroStats hero)
		{
			MonsterJson data = GetHeroById(hero.id);
			float m = GetCPMultiplier(hero.lv);
			return Math.Max(10, (int)Math.Floor((data.basestm + hero.info.sta) * m));
		}

		/// <summary>
		/// The hero's catch rate times the rate of the level band that holds the level. A band's
		/// lvratetype is "min-max", e.g. "1-10"; a level in no band keeps the hero's rate.
		/// </summary>
		public static float GetCatchRate(int heroId, int level)
		{
			MonsterJson data = GetHeroById(heroId);
			float rate = data == null ? 0f : data.catchrate;
			for (int i = 0; i < mCatchRate.Count; i++)
			{
				string[] band = mCatchRate[i].lvratetype.Split('-');
				if (level >= int.Parse(band[0]) && level <= int.Parse(band[band.Length - 1]))
					return rate * mCatchRate[i].catchrate;
			}
			return rate;
		}

		/// <summary>
		/// The stages of the hero's evolution line from its first form, each stage the ';'-joined
		/// hero ids of that stage, e.g. ["1", "2", "3"] or ["4", "5;6"].
		/// </summary>
		public static List<string> GetEvolutionPath(int heroId)
		{
			// Walk back to the first form: the hero no other hero evolves into.
			int first = heroId;
			bool found = true;
			while (found)
			{
				found = false;
				foreach (MonsterJson monster in mIdMap.Values)
				{
					if (SplitIds(monster.evolvedheroid).Contains(first))
					{
						first = monster.heroid;
						found = true;
						break;
					}
				}
			}

			List<string> path = new List<string>();
			List<int> stage = new List<int> { first };
			while (stage.Count > 0)
			{
				path.Add(string.Join(";", stage.Select(x => x.ToString()).ToArray()));
				List<int> next = new List<int>();
				foreach (int id in stage)
				{
					MonsterJson monster = GetHeroById(id);
					if (monster != null)
						next.AddRange(SplitIds(monster.evolvedheroid).Where(x => !next.Contains(x)).ToList());
				}
				stage = next;
			}
			return path;
		}

		static List<int> SplitIds(string ids)
		{
			List<int> list = new List<int>();
			if (string.IsNullOrEmpty(ids))
				return list;
			foreach (string s in ids.Split(';'))
			{
				int id;
				if (int.TryParse(s, out id))
					list.Add(id);
			}
			return list;
		}
	}
}
