/*
 * Indexes the game data's shop reward rows by rewardid. Init clears the map first, and a repeated
 * rewardid keeps the later row.
 */
using System.Collections.Generic;
using Obsanex.JsonContracts;

namespace Zallevex.Repository
{
	public static class ShopRewardRepo
	{
		public static Dictionary<int, ShopRewardJson> mShopRewardById = new Dictionary<int, ShopRewardJson>();

		public static void Init(GameDBRepo gameData)
		{
			mShopRewardById.Clear();
			foreach (KeyValuePair<int, ShopRewardJson> row in gameData.ShopReward)
			{
				mShopRewardById[row.Value.rewardid] = row.Value;
			}
		}
	}
}
