using System.Collections.Generic;
using System.Linq;
using Obsanex.JsonContracts;

namespace Zallevex.Repository
{
	/// <summary>
	/// Tutorial pages by tutorial id and tip pages by system id, each list in page order.
	/// </summary>
	public static class TutorialRepo
	{
		public static Dictionary<int, List<TutorialJson>> mTutorialById = new Dictionary<int, List<TutorialJson>>();
		public static Dictionary<string, List<TipsJson>> mTipsBySystemId = new Dictionary<string, List<TipsJson>>();

		public static void Init(GameDBRepo gameData)
		{
			mTutorialById.Clear();
			mTipsBySystemId.Clear();
			foreach (KeyValuePair<int, TutorialJson> row in gameData.Tutorial)
			{
				if (!mTutorialById.ContainsKey(row.Value.tutorialid))
					mTutorialById[row.Value.tutorialid] = new List<TutorialJson>();
				mTutorialById[row.Value.tutorialid].Add(row.Value);
			}
			foreach (KeyValuePair<int, TipsJson> row in gameData.Tips)
			{
				if (!mTipsBySystemId.ContainsKey(row.Value.systemid))
					mTipsBySystemId[row.Value.systemid] = new List<TipsJson>();
				mTipsBySystemId[row.Value.systemid].Add(row.Value);
			}
			foreach (int id in mTutorialById.Keys.ToList())
			{
				mTutorialById[id] = mTutorialById[id].OrderBy(x => x.step).ToList();
			}
			foreach (string id in mTipsBySystemId.Keys.ToList())
			{
				mTipsBySystemId[id] = mTipsBySystemId[id].OrderBy(x => x.tipsid).ToList();
			}
		}

		/// <summary>
		/// Returns null for an unknown tutorial id.
		/// </summary>
		public static List<TutorialJson> GetTutorial(int tutorialId)
		{
			List<TutorialJson> list;
			mTutorialById.TryGetValue(tutorialId, out list);
			return list;
		}

		/// <summary>
		/// Returns null for an unknown system id.
		/// </summary>
		public static List<TipsJson> GetTips(string systemId)
		{
			List<TipsJson> list;
			mTipsBySystemId.TryGetValue(systemId, out list);
			return list;
		}
	}
}
