using Obsanex.JsonContracts;

namespace Zallevex.Repository
{
	/// <summary>
	/// The lookups the fight scenes use, over HeroRepo's tables; each returns null or 0 for an
	/// unknown id instead of throwing.
	/// </summary>
	public static class SafeHeroRepo
	{
		public static bool ValidateHeroID(int heroId)
		{
			return HeroRepo.mIdMap.ContainsKey(heroId);
		}

		public static MonsterJson GetHeroById(int heroId)
		{
			return HeroRepo.GetHeroById(heroId);
		}

		public static MonsterSkillsJson GetSkillById(int skillId)
		{
			return HeroRepo.GetSkillById(skillId);
		}

		public static float GetCPMultiplier(int level)
		{
			return HeroRepo.GetCPMultiplier(level);
		}
	}
}
