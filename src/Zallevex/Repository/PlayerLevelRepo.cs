/*
 * Indexes the game data's player level rows by level and records the highest level seen, which
 * GetMaxLevel returns.
 */
using System.Collections.Generic;
using Obsanex.JsonContracts;

namespace Zallevex.Repository
{
	public static class PlayerLevelRepo
	{
		public static Dictionary<int, PlayerLevelJson> mLevelMap = new Dictionary<int, PlayerLevelJson>();
		private static int mMaxLevel = 0;

		public static void Init(GameDBRepo gameData)
		{
			mLevelMap.Clear();
			// Resetting to 0 before the scan means an empty table leaves the max at 0.
			mMaxLevel = 0;
			foreach (KeyValuePair<int, PlayerLevelJson> row in gameData.PlayerLevel)
			{
				mLevelMap[row.Value.level] = row.Value;
				// Levels need not arrive in order; the largest one wins.
				if (row.Value.level > mMaxLevel)
					mMaxLevel = row.Value.level;
			}
		}

		/// <summary>
		/// The highest level in the table, or 0 before Init.
		/// </summary>
		public static int GetMaxLevel()
		{
			return mMaxLevel;
		}
	}
}
