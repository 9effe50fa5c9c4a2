/*
 * Indexes the game data's leaderboard rows by type so GetByType can look one up. Init must run
 * first, and it clears the map so that a rerun rebuilds it.
 */
using System.Collections.Generic;
using Obsanex.JsonContracts;

namespace Zallevex.Repository
{
	public static class LeaderboardRepo
	{
		public static Dictionary<int, LeaderboardJson> mLeaderboardByType = new Dictionary<int, LeaderboardJson>();

		public static void Init(GameDBRepo gameData)
		{
			mLeaderboardByType.Clear();
			foreach (KeyValuePair<int, LeaderboardJson> row in gameData.Leaderboard)
			{
				// A repeated type keeps the later row.
				mLeaderboardByType[row.Value.type] = row.Value;
			}
		}

		/// <summary>
		/// Returns null for an unknown type.
		/// </summary>
		public static LeaderboardJson GetByType(int type)
		{
			LeaderboardJson data;
			mLeaderboardByType.TryGetValue(type, out data);
			return data;
		}
	}
}
