/*
 * Indexes the game data's master gym area rows by id. Init clears the map first, and a repeated id
 * keeps the later row.
 */
using System.Collections.Generic;
using Obsanex.JsonContracts;

namespace Zallevex.Repository
{
	public static class MasterGymRepo
	{
		public static Dictionary<int, MasterGymAreaJson> mMasterGymAreaById = new Dictionary<int, MasterGymAreaJson>();

		public static void Init(GameDBRepo gameData)
		{
			mMasterGymAreaById.Clear();
			foreach (KeyValuePair<int, MasterGymAreaJson> row in gameData.MasterGymArea)
			{
				mMasterGymAreaById[row.Value.id] = row.Value;
			}
		}
	}
}
