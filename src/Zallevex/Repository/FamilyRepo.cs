/*
 * Builds lookup tables for family icons and colours, countries, areas and townships, bosses,
 * levels and repair flags from the game data. Countries are reached through their sequence number,
 * which maps to a country id; areas are listed per country id and townships per area name. Init
 * fills the level map before deriving the per-level radius sets from it. Some getters return null,
 * zero or an empty string on a miss, while those that index directly throw.
 */
using System.Collections.Generic;
using Obsanex.JsonContracts;
using System.Linq;

namespace Zallevex.Repository
{
	public static class FamilyRepo
	{
		public static Dictionary<int, string> mFamilyIcon = new Dictionary<int, string>();
		public static Dictionary<int, string> mFamilyIconColor = new Dictionary<int, string>();
		public static Dictionary<int, string> mFamilyBorderColor = new Dictionary<int, string>();
		public static Dictionary<int, CountryJson> mFamilyCountry = new Dictionary<int, CountryJson>();
        /// <summary>
        /// Maps a country's sequence number to its id; several getters take a sequence number and
        /// translate it here.
        /// </summary>
        public static Dictionary<int,int> mFamilyCountryBySequenceId = new Dictionary<int, int>();
		public static Dictionary<int, List<string>> mFamilyArea = new Dictionary<int, List<string>>();
		/// <summary>
		/// Maps an area name to its townships, each a single-entry dictionary of sequence to
		/// sub-area name; areas sharing a name in different countries share one list.
		/// </summary>
		public static Dictionary<string, List<Dictionary<int, string>>> mFamilyTownship = new Dictionary<string, List<Dictionary<int, string>>>();

		// boss
		public static Dictionary<int, FamilyBossJson> mFamilyBoss = new Dictionary<int, FamilyBossJson>();
		/// <summary>
		/// Holds the first row for each bossid, whereas mFamilyBoss keeps the source table's own
		/// keys.
		/// </summary>
		public static Dictionary<int, FamilyBossJson> mFamilyBossId = new Dictionary<int, FamilyBossJson>();

		public static Dictionary<int, FamilyLevelJson> mFamilyLevel = new Dictionary<int, FamilyLevelJson>();
		/// <summary>
		/// For each level, holds the distinct radii of all levels from 1 up to it.
		/// </summary>
		public static Dictionary<int, HashSet<float>> mFamilyLevelRadius = new Dictionary<int, HashSet<float>>();

		public static Dictionary<int, RepairFlagJson> mRepairFlag = new Dictionary<int, RepairFlagJson>();


		public static void Init(GameDBRepo gameData)
		{
			mFamilyIcon.Clear();
			mFamilyIconColor.Clear();
			mFamilyBorderColor.Clear();
			mFamilyCountry.Clear();
            mFamilyCountryBySequenceId.Clear();
			mFamilyArea.Clear();
			mFamilyTownship.Clear();
			mRepairFlag.Clear();

			foreach (KeyValuePair<int, FamilyIconJson> icon in gameData.FamilyIcon)
			{
				// Add throws on a repeated id in any of these three tables.
				mFamilyIcon.Add(icon.Value.id, icon.Value.iconpath);
			}
			foreach (KeyValuePair<int, FamilyIconColorJson> icon in gameData.FamilyIconColor)
			{
				mFamilyIconColor.Add(icon.Value.id, icon.Value.color);
			}
			foreach (KeyValuePair<int, FamilyBorderColorJson> icon in gameData.FamilyBorderColor)
			{
				mFamilyBorderColor.Add(icon.Value.id, icon.Value.color);
			}

			// A copy, so the Clear above never empties the source table on a later Init.
			mFamilyCountry = new Dictionary<int, CountryJson>(gameData.Country);
			foreach (KeyValuePair<int, CountryJson> obj in gameData.Country)
			{
				mFamilyArea.Add(obj.Value.id, new List<string>());
                // Add throws if two countries share a sequence number.
                mFamilyCountryBySequenceId.Add(obj.Value.sequence, obj.Value.id);
			}

			foreach (KeyValuePair<int, AreaJson> obj in gameData.Area)
			{
				// Indexing throws if an area names a country id absent from the country table;
				// duplicate area names under one country are listed once.
				if (!mFamilyArea[obj.Value.country].Contains(obj.Value.name))
					mFamilyArea[obj.Value.country].Add(obj.Value.name);

				if (!mFamilyTownship.ContainsKey(obj.Value.name))
					mFamilyTownship.Add(obj.Value.name, new List<Dictionary<int, string>>());
				// Townships are not deduplicated, so a repeated row adds a second entry.
				mFamilyTownship[obj.Value.name].Add(new Dictionary<int, string>() { { obj.Value.sequence, obj.Value.subareaname} });
			}

			// Holds the source table itself rather than a copy.
			mFamilyBoss = gameData.FamilyBoss;

			mFamilyBossId.Clear();
			foreach (KeyValuePair<int, FamilyBossJson> obj in gameData.FamilyBoss)
			{
				if (!mFamilyBossId.ContainsKey(obj.Value.bossid))
					mFamilyBossId[obj.Value.bossid] = obj.Value;
			}

			mFamilyLevel.Clear();
			foreach (KeyValuePair<int, FamilyLevelJson> level in gameData.FamilyLevel)
			{
				mFamilyLevel[level.Value.level] = level.Value;
			}

			mFamilyLevelRadius.Clear();
			// Walks levels from 1 while they are consecutive; with radii 10, 10, 20 for levels 1
			// to 3, the sets are {10}, {10}, {10, 20}, and a gap stops the walk so later levels
			// get no set.
			for (var currntLevel = 1; mFamilyLevel.ContainsKey(currntLevel); currntLevel++)
			{
				var set = new HashSet<float>();
				for (var checkingLevel = 1; checkingLevel <= currntLevel; checkingLevel++)
				{
					var data = GetInfoByLevel(checkingLevel);
					if (data != null)
						set.Add(data.radius);
				}
				mFamilyLevelRadius[currntLevel] = set;
			}

			foreach (KeyValuePair<int, RepairFlagJson> repairFlag in gameData.RepairFlag)
			{
				// Add throws on a repeated type.
				mRepairFlag.Add(repairFlag.Value.type, repairFlag.Value);
			}
		}

		public static Dictionary<int, string> GetFamilyIcon()
		{
			return mFamilyIcon;
		}

		public static string GetFamilyIconById (int id)
		{
			string IconPath = string.Empty;
			// On a missing id TryGetValue sets the result to null, not the empty string above; the
			// two colour lookups below behave the same way.
			mFamilyIcon.TryGetValue (id, out IconPath);
			return IconPath;
		}

		public static Dictionary<int, string> GetFamilyIconColor()
		{
			return mFamilyIconColor;
		}

		public static string GetFamilyIconColorById(int id)
		{
			string color = string.Empty;
			mFamilyIconColor.TryGetValue(id, out color);
			return color;
		}

		public static Dictionary<int, string> GetFamilyBorderColor()
		{
			return mFamilyBorderColor;
		}

		public static string GetFamilyBorderColorById(int id)
		{
			string color = string.Empty;
			mFamilyBorderColor.TryGetValue(id, out color);
			return color;
		}

		public static Dictionary<int, string> GetCountry()
		{
			Dictionary<int, string> Country = new Dictionary<int, string>();

			foreach (KeyValuePair<int, CountryJson> obj in mFamilyCountry)
			{
				// Returns a fresh map keyed by sequence number, not by country id.
				Country.Add(obj.Value.sequence, obj.Value.name);
			}

			return Country;
		}

        public static int GetCountryIdBySequenceId(int sequenceid)
        {
            if (mFamilyCountryBySequenceId.ContainsKey(sequenceid))
            {
                return mFamilyCountryBySequenceId[sequenceid];
            }
            else
            {
                // Returns 0 for an unknown sequence number.
                return 0;
            }
        }

		public static List<string> GetAreaByCountry(int sequenceid)
		{
			// Takes a sequence number, not a country id; indexing throws on an unknown one, and
			// the returned list is the stored one.
			int countryKey = mFamilyCountryBySequenceId[sequenceid];

			return mFamilyArea[countryKey];
		}

		public static List<Dictionary<int, string>> GetTownshipByArea(string area)
		{
			List<Dictionary<int, string>> townshipList = new List<Dictionary<int, string>>();

			// On a missing area TryGetValue leaves null, so the new list above is never returned.
			mFamilyTownship.TryGetValue(area, out townshipList);

			return townshipList;
		}

		public static string GetCountryNameById(int sequenceid)
		{
            // The parameter is a sequence number; an unknown one throws here, before the country
            // lookup.
            int key = mFamilyCountryBySequenceId[sequenceid];

			CountryJson data;
			if (mFamilyCountry.TryGetValue(key, out data))
			{
				return data.name;
			}

			return string.Empty;
		}

		public static string GetTownshipNameByAreaAndId(string area, int townshipid)
		{
			// Throws when the area is unknown; the first township entry holding townshipid
			// supplies the name.
			List<Dictionary<int, string>> townshipList = mFamilyTownship[area];

			Dictionary<int, string> township = townshipList.FirstOrDefault(t => t.ContainsKey(townshipid));

			if (township != null && township.Count > 0)
				return township[townshipid];

			return string.Empty;

		}

		public static FamilyBossJson GetBossById(int id)
		{
			if (mFamilyBoss.ContainsKey(id))
			{
				return mFamilyBoss[id];
			}

			return null;
		}

		public static FamilyBossJson GetBossByBossId(int bossid)
		{
			if (mFamilyBossId.ContainsKey(bossid))
			{
				return mFamilyBossId[bossid];
			}

			return null;
		}

		public static string GetBossNameByBossId(int bossid)
		{
			if (mFamilyBossId.ContainsKey(bossid))
			{
				return mFamilyBossId[bossid].localizedname;
			}

			return string.Empty;
		}

		public static FamilyLevelJson GetInfoByLevel(int level)
		{
			if (mFamilyLevel.ContainsKey(level))
			{
				return mFamilyLevel[level];
			}

			return null;
		}

		public static HashSet<float> GetRadiusSetByLevel(int level)
		{
			if (mFamilyLevelRadius.ContainsKey(level))
			{
				return mFamilyLevelRadius[level];
			}

			// Returns null for levels below 1 or past the first gap in the level table.
			return null;
		}

		public static RepairFlagJson GetRepairFlagInfoByType(int type)
		{
			if(mRepairFlag.ContainsKey(type))
			{
				return mRepairFlag[type];
			}

			return null;
		}
	}

}
