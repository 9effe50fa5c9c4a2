/*
 * Tracks, per hero id, how many times each hero was seen and caught, along with running totals and
 * the highest display id among seen heroes. A HeroDex comes from one of three factories.
 * RandomValue and FullValue fill an entry for every monster in HeroRepo.mIdMap, and Deserialize
 * reads entries from a response's collection and capture arrays. AddSeen and AddCaught then update
 * entries and totals in place, and GetNextSeen and GetPrevSeen walk HeroRepo.mHeroDisplayIndex to
 * step between seen heroes.
 */
using System;
using System.Linq;

using System.Collections.Generic;
using Zallevex.Common;
using Zallevex.Repository;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Obsanex.JsonContracts;

namespace Zallevex.JsonContractor
{
    [Serializable]
    public class HeroDex
    {
        /// <summary>
        /// Highest display id of any seen hero; it starts at 0 and is only ever raised, never
        /// lowered.
        /// </summary>
        public int lastSeenHeroDisplayID { get; private set; }

        /// <summary>
        /// Counts distinct heroes whose caught is above zero, not the total number of catches.
        /// </summary>
        public int totalHeroCaught { get; private set; }

        /// <summary>
        /// Counts distinct heroes whose seen is above zero, not the total number of sightings.
        /// </summary>
        public int totalHeroSeen { get; private set; }

        /// <summary>
        /// Keyed by the monster's heroid rather than by the mIdMap key; most members index it
        /// without checking, so a missing id throws.
        /// </summary>
        public Dictionary<int, HeroDexEntry> dic_entry { get; private set; }

        /// <summary>
        /// Draws a random caught value for each monster and adds a second draw to it to get seen,
        /// so seen never starts below caught unless a draw is negative.
        /// </summary>
        public static HeroDex RandomValue()
        {
            HeroDex herodex = new HeroDex();
            herodex.dic_entry = new Dictionary<int, HeroDexEntry>();

            List<KeyValuePair<int, MonsterJson>> monsterinfo = HeroRepo.mIdMap.ToList();

            foreach (KeyValuePair<int, MonsterJson> monster in monsterinfo)
            {
                int heroid = monster.Value.heroid;
                HeroDexEntry entry = new HeroDexEntry();
                entry.caught = ClientUtils.RandomInt(0, 1);
                entry.seen = entry.caught + ClientUtils.RandomInt(0, 1);

                if (entry.seen > 0)
                {
                    herodex.totalHeroSeen++;
                    int displayid = HeroRepo.GetDisplayID(heroid);
                    if (displayid > herodex.lastSeenHeroDisplayID)
                    {
                        herodex.lastSeenHeroDisplayID = displayid;
                    }
                }
                if (entry.caught > 0)
                    herodex.totalHeroCaught++;

                // Add throws on a repeated key, so the heroids in mIdMap must be distinct.
                herodex.dic_entry.Add(heroid, entry);
            }

            return herodex;
        }
        /// <summary>
        /// Marks every monster as seen and caught once, so both totals equal the number of monsters
        /// and lastSeenHeroDisplayID ends at the largest display id.
        /// </summary>
        public static HeroDex FullValue()
        {
            HeroDex herodex = new HeroDex();
            herodex.dic_entry = new Dictionary<int, HeroDexEntry>();

            List<KeyValuePair<int, MonsterJson>> monsterinfo = HeroRepo.mIdMap.ToList();

            foreach (KeyValuePair<int, MonsterJson> monster in monsterinfo)
            {
                int heroid = monster.Value.heroid;
                HeroDexEntry entry = new HeroDexEntry();
                entry.seen = 1;
                entry.caught = 1;

                if (entry.seen > 0)
                {
                    herodex.totalHeroSeen++;
                    int displayid = HeroRepo.GetDisplayID(heroid);
                    if (displayid > herodex.lastSeenHeroDisplayID)
                    {
                        herodex.lastSeenHeroDisplayID = displayid;
                    }
                }
                if (entry.caught > 0)
                    herodex.totalHeroCaught++;


                herodex.dic_entry.Add(heroid, entry);
            }

            return herodex;
        }

        public static HeroDex Deserialize(JObject response)
        {
            HeroDex herodex = new HeroDex();

            //Response result
            int result = (int)response["result"];
            // A result of 0 is treated as failure, and the returned HeroDex keeps dic_entry null
            // and all totals at 0.
            if (result == 0)
            {
                UnityEngine.Debug.LogWarning("HeroDex Deserialize failed ");
            }
            else
            {
                herodex.dic_entry = new Dictionary<int, HeroDexEntry>();

                //"collection":[],"capture":[]
                List<int> seenArray = JsonConvert.DeserializeObject<List<int>>(response.SelectToken("collection").ToString());
                List<int> caughtArray = JsonConvert.DeserializeObject<List<int>>(response.SelectToken("capture").ToString());

                List<KeyValuePair<int, MonsterJson>> monsterinfo = HeroRepo.mIdMap.ToList();

                foreach (KeyValuePair<int, MonsterJson> monster in monsterinfo)
                {
                    int heroid = monster.Value.heroid;
                    int seen = 0;
                    int caught = 0;
                    if (seenArray.Count > heroid)
                    {
                        seen = seenArray[heroid];
                    }
                    if (caughtArray.Count > heroid)
                    {
                        caught = caughtArray[heroid];
                    }

                    herodex.dic_entry.Add(heroid, new HeroDexEntry() { seen = seen, caught = caught });

                    if (seen > 0)
                    {
                        herodex.totalHeroSeen++;
                        int displayid = HeroRepo.GetDisplayID(heroid);
                        if (displayid > herodex.lastSeenHeroDisplayID)
                        {
                            herodex.lastSeenHeroDisplayID = displayid;
                        }
                    }
                    if (caught > 0)
                        herodex.totalHeroCaught++;
                }
            }
            return herodex;
        }

        /// <summary>
        /// Returns the first hero, in the display index's enumeration order, whose display id is
        /// above this hero's and whose seen is nonzero, or 0 if none qualifies. Every hero id in
        /// the index needs a dic_entry entry.
        /// </summary>
        public int GetNextSeen(int heroid)
        {
            List<KeyValuePair<int, int>> displayindex = HeroRepo.mHeroDisplayIndex.ToList();
            foreach (var pair in displayindex)
            {
                int otherHeroId = pair.Value;
                int otherDisplayId = pair.Key;

                if (HeroRepo.GetDisplayID(heroid) < otherDisplayId && dic_entry[otherHeroId].seen != 0)
                {
                    return otherHeroId;
                }
            }
            return 0;
        }
        public int GetPrevSeen(int heroid)
        {
            List<KeyValuePair<int, int>> displayindex = HeroRepo.mHeroDisplayIndex.ToList();
            // Reversing the list lets the same scan find a seen hero with a smaller display id,
            // starting from the index's end.
            displayindex.Reverse();
            foreach (var pair in displayindex)
            {
                int otherHeroId = pair.Value;
                int otherDisplayId = pair.Key;

                if (HeroRepo.GetDisplayID(heroid) > otherDisplayId && dic_entry[otherHeroId].seen != 0)
                {
                    return otherHeroId;
                }
            }
            return 0;
        }
        /// <summary>
        /// Scans the display index from its end and returns the first hero with nonzero seen, or 0
        /// if there is none.
        /// </summary>
        private int GetLastSeenHeroID()
        {
            List<KeyValuePair<int, int>> displayindex = HeroRepo.mHeroDisplayIndex.ToList();
            displayindex.Reverse();
            foreach (var pair in displayindex)
            {
                if (dic_entry[pair.Value].seen != 0)
                {
                    return pair.Value;
                }
            }
            return 0;
        }

        /// <summary>
        /// Every call adds one sighting, but only a hero's first (seen at or below zero) raises
        /// totalHeroSeen and returns true; e.g. seen 0 to 1 returns true, 1 to 2 returns false.
        /// </summary>
        public bool AddSeen(int id)
        {
            bool isNew = false;
            if (dic_entry[id].seen <= 0)
            {
                totalHeroSeen++;
                isNew = true;
            }
            dic_entry[id].seen++;
            int displayid = HeroRepo.GetDisplayID(id);
            if (displayid > lastSeenHeroDisplayID)
            {
                lastSeenHeroDisplayID = displayid;
            }
            return isNew;
        }

        /// <summary>
        /// The first catch also adds one unit of Collect achievement progress; seen and
        /// lastSeenHeroDisplayID are left unchanged.
        /// </summary>
        public bool AddCaught(int id)
        {
            bool isNew = false;
            if (dic_entry[id].caught <= 0)
            {
                totalHeroCaught++;
                isNew = true;
                AchievementController.AddProgress(AchievementType.Collect, 1);
            }
            dic_entry[id].caught++;
            return isNew;
        }
        

        /// <summary>
        /// Returns null for an unknown id instead of throwing like the direct lookups.
        /// </summary>
        public HeroDexEntry GetHeroDexEntry(int id)
        {
            if (dic_entry.ContainsKey(id))
            {
                return dic_entry[id];
            }

            return null;
        }
    }
}
