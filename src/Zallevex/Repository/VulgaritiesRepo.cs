using System.Collections.Generic;
using Obsanex.JsonContracts;

namespace Zallevex.Repository
{
	/// <summary>
	/// Banned words. Priority words are checked in every text; the others only when priorityOnly
	/// is false, as for nicknames.
	/// </summary>
	public static class VulgaritiesRepo
	{
		public static List<VulgaritiesJson> mWords = new List<VulgaritiesJson>();

		public static void Init(GameDBRepo gameData)
		{
			mWords.Clear();
			foreach (KeyValuePair<int, VulgaritiesJson> row in gameData.Vulgarities)
			{
				if (!string.IsNullOrEmpty(row.Value.name))
					mWords.Add(row.Value);
			}
		}

		/// <summary>
		/// Returns the first banned word the text contains, or an empty string for a clean text.
		/// The match ignores case.
		/// </summary>
		public static string GetVulgarities(string text, bool priorityOnly = true)
		{
			if (string.IsNullOrEmpty(text))
				return string.Empty;

			string lower = text.ToLowerInvariant();
			for (int i = 0; i < mWords.Count; i++)
			{
				if (priorityOnly && !mWords[i].ispriority)
					continue;
				if (lower.Contains(mWords[i].name.ToLowerInvariant()))
					return mWords[i].name;
			}
			return string.Empty;
		}
	}
}
