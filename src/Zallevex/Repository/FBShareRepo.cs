using UnityEngine;
using Obsanex.JsonContracts;
using System.Collections.Generic;
using Zallevex.Common;

namespace Zallevex.Repository
{

	public static class FBShareRepo
	{
		public static Dictionary<int, FBShareJson> mFBShareById = new Dictionary<int, FBShareJson>();

		public static void Init(GameDBRepo gameData)
		{
			// Keys are 0 to Count - 1 in load order, so a random index below Count always hits.
			mFBShareById.Clear();
			foreach (KeyValuePair<int, FBShareJson> data in gameData.FBShare)
			{
				mFBShareById.Add(mFBShareById.Count, data.Value);
			}
		}

		public static FBShareJson GetRandomShareData()
		{
			if (mFBShareById.Count == 0)
				return null;

			// The upper bound is taken as exclusive here, since key Count does not exist.
			int sequence = ClientUtils.RandomInt(0, mFBShareById.Count);

			return mFBShareById[sequence];
		}
	}
}
