/*
 * Loads name-value settings into a string map, then reads consecutive limit-skill level thresholds
 * out of it; GetConstant returns an empty string for unknown names.
 */
using System.Collections.Generic;
using Obsanex.JsonContracts;

namespace Zallevex.Repository
{
    public static class CommonRepo
    {
        private static Dictionary<string, string> mMap = new Dictionary<string, string>();
		private static Dictionary<int, int> mLimitSkillExp = new Dictionary<int, int>();
		private static int mLimitSkillMaxLv = 0;

        public static void Init(GameDBRepo gameData)
        {
            mMap.Clear();
			mLimitSkillExp.Clear();
            foreach (KeyValuePair<int, CommonSettingsJson> obj in gameData.CommonSettings)
            {
                mMap[obj.Value.name] = obj.Value.value;
            }

			// Stops at the first level whose key is missing or not an integer: with levels 1 to 3
			// present and 4 absent, the max is 3 and any later level is ignored.
			for (int i = 1; i < 999; i++)
			{
				var exp = CommonRepo.GetConstant("limitskill_lvlup_" + i);
				int sexp;
				if (!string.IsNullOrEmpty(exp) && int.TryParse(exp, out sexp))
				{
					mLimitSkillMaxLv = i;
					mLimitSkillExp[i] = sexp;
					continue;
				}

				break;
			}
        }

        public static string GetConstant(string key)
        {
            if (mMap.ContainsKey(key))
            {
                return mMap[key];
            }
            else
            {
                return string.Empty;
            }
        }

		public static int GetLimitSkillUpgradeExp(int lv)
		{
			if (mLimitSkillExp.ContainsKey(lv))
			{
				return mLimitSkillExp[lv];
			}
			// Unknown levels cost int.MaxValue, so no experience total can reach them.
			return int.MaxValue;
		}

		public static int GetLimitSkillMaxLv()
		{
			return mLimitSkillMaxLv;
		}
    }
}
