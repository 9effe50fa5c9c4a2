using System.Collections.Generic;
using Obsanex.JsonContracts;

namespace Zallevex.Repository
{
	/// <summary>
	/// Localised texts from the game data: UI strings by key and system messages by name. A
	/// "{name}" in a text is replaced by the value of that name in the given parameters.
	/// </summary>
	public static class GUILocalizationRepo
	{
		public static Dictionary<string, string> mStringByKey = new Dictionary<string, string>();
		public static Dictionary<string, string> mSysMsgByName = new Dictionary<string, string>();

		public static void Init(GameDBRepo gameData)
		{
			mStringByKey.Clear();
			mSysMsgByName.Clear();
			// A repeated name keeps the later row.
			foreach (KeyValuePair<int, GUILocalizedStringJson> row in gameData.GUILocalizedString)
			{
				mStringByKey[row.Value.name] = row.Value.localizedval;
			}
			foreach (KeyValuePair<int, SystemMessageJson> row in gameData.SystemMessage)
			{
				mSysMsgByName[row.Value.name] = row.Value.localizedval;
			}
		}

		/// <summary>
		/// An unknown key returns the key itself, so a missing text shows its name.
		/// </summary>
		public static string GetLocalizedString(string key, Dictionary<string, string> param = null)
		{
			string text;
			if (!mStringByKey.TryGetValue(key, out text))
				text = key;
			return FillParam(text, param);
		}

		public static string GetLocalizedSysMsgByName(string name, Dictionary<string, string> param = null)
		{
			string text;
			if (!mSysMsgByName.TryGetValue(name, out text))
				text = name;
			return FillParam(text, param);
		}

		/// <summary>
		/// Hours, minutes and seconds as "hh:mm:ss"; hours are not wrapped at a day, e.g. 90061
		/// gives "25:01:01". A negative span shows as "00:00:00".
		/// </summary>
		public static string GetLocalizedTimeString(long seconds)
		{
			if (seconds < 0)
				seconds = 0;
			return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, (seconds / 60) % 60, seconds % 60);
		}

		/// <summary>
		/// Names are matched case-sensitively, so "{hero}" and "{Hero}" are different names.
		/// </summary>
		static string FillParam(string text, Dictionary<string, string> param)
		{
			if (param == null || text == null)
				return text;
			foreach (KeyValuePair<string, string> pair in param)
			{
				text = text.Replace("{" + pair.Key + "}", pair.Value);
			}
			return text;
		}
	}
}
