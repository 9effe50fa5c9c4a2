/*
 * Caches world boss tables from GameDBRepo in static maps and answers schedule, position and
 * reward queries from them. Init must run first: it clears every map, indexes position rows by
 * enterid, keeps schedules with a positive scheduleid by id and by day, and folds reward rows into
 * min/max rank ranges per lucky-pick amount. Several getters hand back the cached lists or
 * dictionaries themselves, so a caller that changes them alters the cache.
 */
using System.Linq;
using System.Collections.Generic;
using Obsanex.JsonContracts;
using UnityEngine;
using System;
using System.Globalization;

namespace Zallevex.Repository
{
	public static class WorldBossRepo
	{
		public class WorldBossPos
		{
			public float lat;
			public float lng;

			public WorldBossPos()
			{
			}
		}

		/// <summary>
		/// When true, the schedule queries select entries with a negative scheduleid instead of a
		/// positive one. Init resets it to false.
		/// </summary>
		public static bool DebugEnabled = false;
		public static Dictionary<int, WorldBossJson> mWorldBoss = new Dictionary<int, WorldBossJson>();
		public static Dictionary<int, List<WorldBossJson>> mDayWorldBoss = new Dictionary<int, List<WorldBossJson>>();
		public static Dictionary<int, WorldBossStatsJson> mWorldBossStats = new Dictionary<int, WorldBossStatsJson>();
		public static Dictionary<int, WorldBossRewardJson> mWorldBossReward = new Dictionary<int, WorldBossRewardJson>();
		public static Dictionary<int, WorldBossRewardDamageJson> mWorldBossRewardDamage = new Dictionary<int, WorldBossRewardDamageJson>();
		/// <summary>
		/// Spawn coordinates per enterid. Rows whose latlong does not split into exactly two parts
		/// are left out.
		/// </summary>
		public static Dictionary<int, List<WorldBossPos>> mWorldBossPos = new Dictionary<int, List<WorldBossPos>>();
		/// <summary>
		/// Per scheduleid, the enterids parsed from the schedule's semicolon-separated pos text,
		/// with -1 for each part that is not an integer.
		/// </summary>
		public static Dictionary<int, int[]> mWorldBossSchedulePos = new Dictionary<int, int[]>();

		public static Dictionary<int, List<int>> mWorldBossPosEnterIdById = new Dictionary<int, List<int>>();
		public static Dictionary<int, List<WorldBossPosJson>> mWorldBossPosByEnterId = new Dictionary<int, List<WorldBossPosJson>>();

		/// <summary>
		/// Per lucky-pick amount, the lowest and highest rank that award it. The lose map does the
		/// same for loseluckypickamt.
		/// </summary>
		public static Dictionary<int, RankRewardData> mWorldBossRankRewardByAmount = new Dictionary<int, RankRewardData>();
		public static Dictionary<int, RankRewardData> mWorldBossLoseRankRewardByAmount = new Dictionary<int, RankRewardData>();


		/// <summary>
		/// Clearing first means a repeat call replaces rather than appends. Duplicate heroid or
		/// rank values in the source throw ArgumentException from Dictionary.Add.
		/// </summary>
		public static void Init(GameDBRepo gameData)
		{
			DebugEnabled = false;
			mWorldBoss.Clear();
			mDayWorldBoss.Clear();
			mWorldBossStats.Clear();
			mWorldBossReward.Clear();
			mWorldBossRewardDamage.Clear();
			mWorldBossPos.Clear();
			mWorldBossSchedulePos.Clear();
			mWorldBossPosEnterIdById.Clear();
			mWorldBossPosByEnterId.Clear();
			mWorldBossRankRewardByAmount.Clear();
			mWorldBossLoseRankRewardByAmount.Clear();

			{
				foreach (var data in gameData.WorldBossPos)
				{
					WorldBossPos p = new WorldBossPos();
					// A part that fails to parse logs a warning and becomes 0, so "abc,31.2" still
					// yields a position, with lng 0.
					var val = data.Value.latlong.Split(',').Select(i =>
					{
						float res;
						if (!float.TryParse(i, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out res))
						{
							Debug.LogWarningFormat("WorldBossPos val type error, id:{0}", data.Key);
							return 0f;
						}
						return res;
					}).ToList();
					if (val.Count == 2)
					{
						// The first value is stored as lng and the second as lat, so "121.5,25.0"
						// gives lng 121.5 and lat 25.0.
						p.lng = val[0];
						p.lat = val[1];
						if (mWorldBossPos.ContainsKey(data.Value.enterid))
							mWorldBossPos[data.Value.enterid].Add(p);
						else
						{
							List<WorldBossPos> list = new List<WorldBossPos>();
							list.Add(p);
							mWorldBossPos[data.Value.enterid] = list;
						}
					}
					else
					{
						Debug.LogWarningFormat("WorldBossPos format error, id:{0}", data.Key);
					}

					// These two indexes are filled for every row, including rows rejected above
					// for bad format, so GetWorldPosListByEnterId can return rows that
					// mWorldBossPos lacks.
					if (!mWorldBossPosEnterIdById.ContainsKey(data.Value.enterid))
					{
						mWorldBossPosEnterIdById.Add(data.Value.enterid, new List<int>());
					}
					mWorldBossPosEnterIdById[data.Value.enterid].Add(data.Key);

					if (!mWorldBossPosByEnterId.ContainsKey(data.Value.enterid))
					{
						mWorldBossPosByEnterId.Add(data.Value.enterid, new List<WorldBossPosJson>());
					}
					mWorldBossPosByEnterId[data.Value.enterid].Add(data.Value);
				}
			}

			List<WorldBossJson> dayList;
			foreach (KeyValuePair<int, WorldBossJson> pair in gameData.WorldBoss)
			{
				int day = pair.Value.day;

				int schduleid = pair.Value.scheduleid;

				// Only ids above 0 are cached. An id of -1, 0 or any other negative falls through
				// both branches and is dropped.
				if (schduleid == -1)
				{
				}
				else if (schduleid > 0)
				{
					// A later row with the same scheduleid overwrites the earlier one here and in
					// the pos map, but both rows still go into the day list.
					mWorldBoss[schduleid] = pair.Value;
					int[] pos = pair.Value.pos.Split(';').Select(i =>
					{
						int res;
						if (!int.TryParse(i, out res))
						{
							Debug.LogWarningFormat("WorldBoss pos field val type error, schdule id: {0}", schduleid);
							return -1;
						}

						return res;

					}).ToArray();

					if (pos.Length == 0)
					{
						Debug.LogWarningFormat("WorldBoss pos not exsit, schdule id: {0}", schduleid);
					}

					mWorldBossSchedulePos[schduleid] = pos;

					if (mDayWorldBoss.ContainsKey(day))
					{
						dayList = mDayWorldBoss[day];
					}
					else
					{
						dayList = new List<WorldBossJson>();
						mDayWorldBoss[day] = dayList;
					}
					dayList.Add(pair.Value);
				}
			}

			foreach (var pair in gameData.WorldBossStats)
			{
				mWorldBossStats.Add(pair.Value.heroid, pair.Value);
			}
			foreach(var pair in gameData.WorldBossReward)
			{
				mWorldBossReward.Add(pair.Value.rank, pair.Value);

				// Rows sharing a luckypickamt collapse into one range, with a minrank of 0 treated
				// as unset. For example, ranks 3, 1 and 5 with the same amount give minrank 1 and
				// maxrank 5.
				if (!mWorldBossRankRewardByAmount.ContainsKey(pair.Value.luckypickamt))
				{
					mWorldBossRankRewardByAmount.Add(pair.Value.luckypickamt, new RankRewardData());
				}
				var rankRewardData = mWorldBossRankRewardByAmount[pair.Value.luckypickamt];
				if(rankRewardData.minrank > pair.Value.rank || rankRewardData.minrank == 0)
					rankRewardData.minrank = pair.Value.rank; 
				if(rankRewardData.maxrank < pair.Value.rank)
					rankRewardData.maxrank = pair.Value.rank; 
				mWorldBossRankRewardByAmount[pair.Value.luckypickamt] = rankRewardData;

				// The same range building is keyed by loseluckypickamt, so one row can count
				// toward different amounts in the two maps.
				if (!mWorldBossLoseRankRewardByAmount.ContainsKey(pair.Value.loseluckypickamt))
				{
					mWorldBossLoseRankRewardByAmount.Add(pair.Value.loseluckypickamt, new RankRewardData());
				}
				var loseRankRewardData = mWorldBossLoseRankRewardByAmount[pair.Value.loseluckypickamt];
				if(loseRankRewardData.minrank > pair.Value.rank || loseRankRewardData.minrank == 0)
					loseRankRewardData.minrank = pair.Value.rank; 
				if(loseRankRewardData.maxrank < pair.Value.rank)
					loseRankRewardData.maxrank = pair.Value.rank; 
				mWorldBossLoseRankRewardByAmount[pair.Value.loseluckypickamt] = loseRankRewardData;
			}
			foreach(var pair in gameData.WorldBossRewardDamage)
			{
				mWorldBossRewardDamage.Add(pair.Key, pair.Value);
			}
		}

		/// <summary>
		/// Null when Init kept no schedule under this id.
		/// </summary>
		public static WorldBossJson GetWorldBossScheduleByID(int schedule_id)
		{
			if (mWorldBoss.ContainsKey(schedule_id))
			{
				return mWorldBoss[schedule_id];
			}
			return null;
		}

		/// <summary>
		/// Returns the shared day list rather than a copy, or null when no schedule falls on that
		/// day.
		/// </summary>
		public static List<WorldBossJson> GetWorldBossScheduleListByDay(int day)
		{
			if (mDayWorldBoss.ContainsKey(day))
			{
				return mDayWorldBoss[day];
			}
			return null;
		}

		/// <summary>
		/// Gathers the positions of every enterid the schedule lists, skipping ids without
		/// positions, including -1 from bad pos text. The result is an empty list if nothing
		/// matches and null for an unknown schedule.
		/// </summary>
		public static List<WorldBossPos> GetWorldBossPosByScheduleID(int schedule_id)
		{
			if (mWorldBossSchedulePos.ContainsKey(schedule_id))
			{
				List<WorldBossPos> list = new List<WorldBossPos>();
				foreach (int enterid in mWorldBossSchedulePos[schedule_id])
				{
					if (mWorldBossPos.ContainsKey(enterid))
					{
						list.AddRange(mWorldBossPos[enterid]);
					}
				}
				return list;
			}
			return null;
		}

		/// <summary>
		/// Only an exact rank with its own row returns a reward; any other rank returns null.
		/// </summary>
		public static WorldBossRewardJson GetRankReward(int rank)
		{
			if (mWorldBossReward.ContainsKey(rank))
			{
				return mWorldBossReward[rank];
			}
			return null;
		}

		public static WorldBossStatsJson GetWorldBossStatsByHeroID(int hero_id)
		{
			if (mWorldBossStats.ContainsKey(hero_id))
			{
				return mWorldBossStats[hero_id];
			}
			return null;
		}

		/// <summary>
		/// Picks the schedule with the latest start at or before the given day of month, hour and
		/// minute, then finds the position of that schedule closest to playerpos.
		/// </summary>
		public static NearestWorldBossData GetLastNearestWorldBoss(Vector2 playerpos, int day, int hour, int minute)
		{
			// At day 10, 14:30, a boss starting on day 10 at 14:30 qualifies, but one starting at
			// 15:00 does not.
			List<WorldBossJson> sortedbossbyday = (from x in mWorldBoss.Values
												   where (DebugEnabled ? (x.scheduleid < 0) : (x.scheduleid > 0)) && ((x.day < day) || (x.day == day && x.timestart < hour) || (x.day == day && x.timestart == hour && x.timestartmin <= minute))
												   select x).ToList<WorldBossJson>();


			if (sortedbossbyday.Count == 0)
				return null;

			WorldBossJson lastboss = null;
			// Keeps the latest start by day, then hour, then minute. On an exact tie, the earlier
			// entry in the list stays.
			for (int i = 0; i < sortedbossbyday.Count; i++)
			{
				var current = sortedbossbyday[i];
				if (lastboss == null)
					lastboss = current;
				else
				{
					if ((lastboss.day < current.day)
						|| (lastboss.day == current.day && lastboss.timestart < current.timestart)
						|| (lastboss.day == current.day && lastboss.timestart == current.timestart && lastboss.timestartmin < current.timestartmin))
						lastboss = current;
				}
			}

			// If no row comes closer than 99999, the result carries lat and lng 0 and both ids -1.
			float nearest = 99999;
			int enterid = -1;
			int pos_id = -1;
			float lat = 0;
			float lng = 0;

			if (lastboss != null)
			{
				var pos = lastboss.pos.Split(';');

				for (int i = 0; i < pos.Length; i++)
				{
					// int.Parse throws on pos text that is not an integer, unlike the TryParse
					// used in Init.
					int id = int.Parse(pos[i]);
					var posRows = GetWorldPosListByEnterId(id);
					// An enterid with no position rows has no list and offers no spawn point.
					if (posRows == null)
						continue;
					foreach (var posRow in posRows)
					{
						var latlong = posRow.latlong.Split(',');
						// Here the first latlong part becomes posLat, the x component of the point
						// compared with playerpos.
						float posLat = float.Parse(latlong[0], CultureInfo.InvariantCulture);
						float posLng = float.Parse(latlong[1], CultureInfo.InvariantCulture);
						Vector2 dest = new Vector2(posLat, posLng);
						float distance = Mathf.Abs(Vector2.Distance(playerpos, dest));
						if (distance < nearest)
						{
							nearest = distance;
							lat = posLat;
							lng = posLng;
							enterid = posRow.enterid;
							pos_id = posRow.id;
						}
					}
				}

				return new NearestWorldBossData(lat, lng, enterid, pos_id, lastboss);
			}
			return null;
		}

		/// <summary>
		/// Picks the upcoming or still-running schedule with the earliest start in the current
		/// month and returns its position nearest playerpos, in the same form as
		/// GetLastNearestWorldBoss.
		/// </summary>
		public static NearestWorldBossData GetNearestWorldBoss(Vector2 playerpos, DateTime now)
		{
			int day = now.Day;
			int hour = now.Hour;
			int minute = now.Minute;

			// Schedules on days past the month's length are excluded, such as day 30 and 31
			// entries in a 28-day February.
			var maxday = DateTime.DaysInMonth(now.Year, now.Month);

			// Filtering uses the stop time, so a boss that started earlier still counts. At day
			// 10, 14:30, a boss on day 10 stopping at 14:45 qualifies.
			List<WorldBossJson> sortedbossbyday = (from x in mWorldBoss.Values
												   where (DebugEnabled ? (x.scheduleid < 0) : (x.scheduleid > 0)) && x.day <= maxday && ((x.day > day) || (x.day == day && x.timestop > hour) || (x.day == day && x.timestop == hour && x.timestopmin > minute))
												   select x).ToList<WorldBossJson>();

			if (sortedbossbyday.Count == 0)
				return null;

			WorldBossJson lastboss = null;
			for (int i = 0; i < sortedbossbyday.Count; i++)
			{
				var current = sortedbossbyday[i];
				if (lastboss == null)
					lastboss = current;
				else
				{
					// Keeps the earliest start, so a running boss wins over a later one.
					if ((lastboss.day > current.day)
						|| (lastboss.day == current.day && lastboss.timestart > current.timestart)
						|| (lastboss.day == current.day && lastboss.timestart == current.timestart && lastboss.timestartmin > current.timestartmin))
						lastboss = current;
				}
			}

			float nearest = 99999;
			int enterid = -1;
			int pos_id = -1;
			float lat = 0;
			float lng = 0;

			if (lastboss != null)
			{
				var pos = lastboss.pos.Split(';');

				for (int i = 0; i < pos.Length; i++)
				{
					int id = int.Parse(pos[i]);
					// This returns null for an enterid with no positions, which is skipped.
					var posRows = GetWorldPosListByEnterId(id);
					if (posRows == null)
						continue;
					foreach (var posRow in posRows)
					{
						var latlong = posRow.latlong.Split(',');
						float posLat = float.Parse(latlong[0], CultureInfo.InvariantCulture);
						float posLng = float.Parse(latlong[1], CultureInfo.InvariantCulture);
						Vector2 dest = new Vector2(posLat, posLng);
						float distance = Mathf.Abs(Vector2.Distance(playerpos, dest));
						if (distance < nearest)
						{
							nearest = distance;
							lat = posLat;
							lng = posLng;
							enterid = posRow.enterid;
							pos_id = posRow.id;
						}
					}
				}

				return new NearestWorldBossData(lat, lng, enterid, pos_id, lastboss);
			}
			return null;
		}

		/// <summary>
		/// Uses the same stop-time filter as GetNearestWorldBoss and returns up to count schedules
		/// ordered by start. It returns null when none remain, and an empty list when count is 0.
		/// </summary>
		public static List<WorldBossJson> GetNextSchedules(DateTime now, int count)
		{
			int day = now.Day;
			int hour = now.Hour;
			int minute = now.Minute;

			var maxday = DateTime.DaysInMonth(now.Year, now.Month);

			List<WorldBossJson> sortedbossbyday = (from x in mWorldBoss.Values
												   where (DebugEnabled ? (x.scheduleid < 0) : (x.scheduleid > 0)) && x.day <= maxday && ((x.day > day) || (x.day == day && x.timestop > hour) || (x.day == day && x.timestop == hour && x.timestopmin > minute))
												   select x).ToList<WorldBossJson>();
			if (sortedbossbyday.Count == 0)
				return null;

			return (from x in sortedbossbyday
					orderby x.day, x.timestart, x.timestartmin
					select x).Take(count)
				.ToList();
		}

		/// <summary>
		/// Returns the shared list of position rows for the enterid, or null when Init saw none.
		/// </summary>
		public static List<WorldBossPosJson> GetWorldPosListByEnterId(int enterid)
		{
			if (mWorldBossPosByEnterId.ContainsKey(enterid))
			{
				return mWorldBossPosByEnterId[enterid];
			}
			return null;
		}

		/// <summary>
		/// Returns the live dictionary built by Init, so changes made by callers affect later
		/// lookups. The two methods below do the same.
		/// </summary>
		public static Dictionary<int, RankRewardData> GetRankRewardList()
		{
			return mWorldBossRankRewardByAmount;
		}

		public static Dictionary<int, RankRewardData> GetLoseRankRewardList()
		{
			return mWorldBossLoseRankRewardByAmount;
		}

		public static Dictionary<int, WorldBossRewardDamageJson> GetDamageRewardList()
		{
			return mWorldBossRewardDamage;
		}
	}
}
