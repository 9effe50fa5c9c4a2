/*
 * Indexes the achievement table by id and groups its ids by type; Init must run before the
 * lookups, and each lookup returns null when the key is absent.
 */
using Obsanex.JsonContracts;
using System.Collections.Generic;
using Zallevex.Common;

namespace Zallevex.Repository
{
	public static class AchievementRepo
	{
		public static Dictionary<int, AchievementJson> mAchievementById = new Dictionary<int, AchievementJson>();
		public static Dictionary<AchievementType, List<int>> mAchievementListByType = new Dictionary<AchievementType, List<int>>();

		public static void Init(GameDBRepo gameData)
		{
			mAchievementById.Clear();
			mAchievementListByType.Clear();
			
			foreach (var data in gameData.Achievement)
			{
                // Add throws on a repeated achieveid, so ids in the table must be unique.
                mAchievementById.Add(data.Value.achieveid, data.Value);

                if (mAchievementListByType.ContainsKey(data.Value.achievetype))
                {
                    // Ids within a type keep the order in which the table enumerates them.
                    mAchievementListByType[data.Value.achievetype].Add(data.Value.achieveid);
                }
                else
                {
                    mAchievementListByType.Add(data.Value.achievetype, new List<int>
                    {
                        data.Value.achieveid
                    });
                }
			}
		}

        public static AchievementJson GetAchievementDataById(int id)
        {
            AchievementJson data;
            mAchievementById.TryGetValue(id, out data);
            return data;
        }

        public static List<int> GetAchievementListByType(AchievementType type)
        {
            List<int> list;
            mAchievementListByType.TryGetValue(type, out list);
            // Returns the stored list itself, so changes made by a caller alter the repository.
            return list;
        }
	}
}
