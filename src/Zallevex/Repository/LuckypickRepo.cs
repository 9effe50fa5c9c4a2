using System.Collections.Generic;
using Obsanex.JsonContracts;

namespace Zallevex.Repository
{
	/// <summary>
	/// Lucky picks by luckypickid and their draw groups by groupid, each group a list of entries.
	/// </summary>
	public static class LuckypickRepo
	{
		public static Dictionary<int, LuckyPickJson> mLuckyPickById = new Dictionary<int, LuckyPickJson>();
		public static Dictionary<string, List<LuckyPickGroupJson>> mGroupById = new Dictionary<string, List<LuckyPickGroupJson>>();

		public static void Init(GameDBRepo gameData)
		{
			mLuckyPickById.Clear();
			mGroupById.Clear();
			foreach (KeyValuePair<int, LuckyPickJson> row in gameData.LuckyPick)
			{
				mLuckyPickById[row.Value.luckypickid] = row.Value;
			}
			foreach (KeyValuePair<int, LuckyPickGroupJson> row in gameData.LuckyPickGroup)
			{
				if (!mGroupById.ContainsKey(row.Value.groupid))
					mGroupById[row.Value.groupid] = new List<LuckyPickGroupJson>();
				mGroupById[row.Value.groupid].Add(row.Value);
			}
		}
	}
}
