/*
 * Holds field containers for hero, item, egg, stop, mail, ranking and quest data, plus a few
 * behaviours. HeroStats turns its string gym and master-flag fields into typed values in
 * CorrectParse. Its Update derives CP, max HP and the stats' iv through HeroRepo, and the hero
 * reports itself locked while in a gym or flagged. HitHeroResult and HeroTransfer parse string
 * numbers the same way. RankingDataCacheManager keeps ranking pages and top heroes until a daily
 * 04:00 server-time boundary; after that, a lookup clears everything and returns null so the
 * caller refetches. Egg checks incubation time against item data from GameRepo.
 */
using System;
using System.Collections.Generic;
using Obsanex.JsonContracts;
using UnityEngine;
using Newtonsoft.Json;
using Zallevex.Repository;
using Zallevex.Common;

namespace Zallevex.JsonContractor
{
    public class HeroCombatStats
    {
        public int sta; //Stamina
        public int atk; //Attack
        public int def; //Defense
        [JsonIgnore] public int iv;

        /// <summary>
        /// The sum is scaled and divided as integers before FloorToInt, so the fraction is already
        /// dropped. For example, sta 10, atk 12 and def 8 give 3000 / 45 = 66.
        /// </summary>
        public void Update()
        {
            this.iv = Mathf.FloorToInt((100 * (sta + atk + def)) / 45); 
        }

        /// <summary>
        /// iv is copied along with the three stats, so the copy does not need Update to be
        /// meaningful.
        /// </summary>
        public HeroCombatStats Clone()
        {
            return new HeroCombatStats
            {
                sta = this.sta,
                atk = this.atk,
                def = this.def,
                iv = this.iv
            };
        }
    }

    public class Skill
    {
        public int bsid;
        public int spid;

        public Skill Clone()
        {
            return new Skill
            {
                bsid = this.bsid,
                spid = this.spid
            };
        }
    }

    public class LimitSkills
    {
        public List<int> sks;
        public int lv;
        public int exp;
    }

    public class HeroStats
    {
        public int id;
        public int lv;
        public HeroCombatStats info;
        public int hp;
        /// <summary>
        /// Not read from JSON; only Update fills it, so RestoreHP sets hp to 0 until Update has
        /// run.
        /// </summary>
        [JsonIgnore] public int hpMax;
        public Skill sk;
        public long ts; //UTC milliseconds since epoch (JS)
        public string guid;
        public string gym;
        [JsonIgnore] public int gym_real;
        public string name; //Custom name of monster
        public string mf; // Master flag: 0 or null if false, otherwise true
        [JsonIgnore] public bool mf_real;
        public int flag;
        /// <summary>
        /// Always the sum of the two stored parts, so it equals the CP from the last Update even
        /// though neither field holds that value alone.
        /// </summary>
        [JsonIgnore] public int cp
        {
            get
            {
                return this.cpTemp + this.cpRandom;
            }
        }
        [JsonIgnore] public int cpTemp;
        [JsonIgnore] public int cpRandom; // Randomly assigned number, refreshed every time cp is updated.
        [JsonIgnore] public bool isNew;
        public LimitSkills lmsks;
        [JsonIgnore] public int bagIndex = -1; // It's used for new egg view to display the hatched hero info

        /// <summary>
        /// Must run after deserialization: until it does, gym_real keeps its default 0, which
        /// IsInGym reads as being in a gym. The gym string is cut at the first underscore, so
        /// "12_3" gives 12, and empty or null gives -1. An mf of null, empty or "0" is false, and
        /// any other string is true.
        /// </summary>
        public void CorrectParse()
        {
            this.gym_real = string.IsNullOrEmpty(this.gym) ? -1 : int.Parse(this.gym.Split('_')[0]);
            if (string.IsNullOrEmpty(this.mf) || this.mf == "0") this.mf_real = false;
            else this.mf_real = true;
        }

        public void Update()
        {
            // The new CP is split into a random part and the remainder. For example, CP 500 with
            // cpRandom 37 stores cpTemp 463, and cp still returns 500; the split is redrawn on
            // every call. info.Update runs last, so any iv read by CalculateHeroCP or
            // CalculateHeroMaxHP is the value from before this call, and info must not be null.
            int newCP = HeroRepo.CalculateHeroCP(this);
            this.cpRandom = ClientUtils.RandomInt(1, 100);
            this.cpTemp = newCP - this.cpRandom;
            this.hpMax = HeroRepo.CalculateHeroMaxHP(this);
            this.info.Update();
        }

        public void UpdateHP(int newhp)
        {
            this.hp = newhp;
        }

        public void RestoreHP()
        {
            this.hp = this.hpMax;
        }

        /// <summary>
        /// -1 is the only not-in-gym value; CorrectParse sets it for an empty gym string and
        /// ClearGym sets it directly.
        /// </summary>
        public bool IsInGym()
        {
            return !(this.gym_real == -1);
        }

        public bool IsInFlag()
        {
            return !(this.flag == 0);
        }

        /// <summary>
        /// A hero counts as locked while it sits in a gym or has a non-zero flag.
        /// </summary>
        public bool IsLocked()
        {
            return IsInGym() || IsInFlag();
        }

        /// <summary>
        /// Clears the string and the parsed value together, so IsInGym and a later CorrectParse
        /// agree.
        /// </summary>
        public void ClearGym()
        {
            this.gym = null;
            this.gym_real = -1;
        }

        public bool HasLimitSkill()
        {
            // A null lmsks and an empty skill list both count as having no limit skill.
            return (this.lmsks != null) && (lmsks.sks.Count > 0);
        }

        /// <summary>
        /// info and sk are copied through their own Clone, so both must be non-null. guid, lmsks,
        /// isNew and bagIndex are not copied and keep their defaults in the new object.
        /// </summary>
        public HeroStats Clone()
        {
            return new HeroStats
            {
                id = this.id,
                lv = this.lv,
                info = this.info.Clone(),
                hp = this.hp,
                hpMax = this.hpMax,
                sk = this.sk.Clone(),
                ts = this.ts,
                gym = this.gym,
                gym_real = this.gym_real,
                name = this.name,
                mf = this.mf,
                mf_real = this.mf_real,
                flag = this.flag,
                cpTemp = this.cpTemp,
                cpRandom = this.cpRandom,
            };
        }


    }

    public class IndexHeroStats
    {
        public int index;
        public HeroStats herostats;
        /// <summary>
        /// Only the constructor sets this, and it is false when that argument is left out.
        /// </summary>
        public bool disabledBtn { get; private set; }
        public IndexHeroStats(int index, HeroStats herostats,bool disabled = false)
        {
            this.index = index;
            this.herostats = herostats;
            this.disabledBtn = disabled;
        }
    }

    public class HeroUpgrade
    {
        public int result;
        public int index;
        public int level;
        public int candyid;
        public int remains;
        public int remainunvs;
        public int stardust;
    }

    public class HeroUpdateSkill
    {
        public int result;
        public int index;
        public Skill newsk; //New skill set that will be updated
        public int remains;
    }

    public class HeroLearnLimitSkill
    {
        public int result;
        public int tidx;
        public int useidx;
        public LimitSkills lmsk; // NEW LIMIT SKILL
    }

    public class HeroUpgradeLimitSkill
    {
        public int result;
        public int newexp;
        public int newlv;
        public int nowlvexp;
        public int tidx;
        public List<int> useidx;
    }

    public class HeroEvolve
    {
        public int result;
        public int index;
        public int heroid;
        public int candyid;
        public int remains;
        public int remainunvs;
        public int getxp;
        public Skill sk;
    }

    public class HeroTransfer
    {
        public int result;
        public string index; // Sometimes HeroStats list is passed. Sometimes not.
        public int index_real;
        public int candyid;
        public int remains;

        /// <summary>
        /// An empty or null index gives -1; otherwise the string must parse as an int.
        /// </summary>
        public void CorrectParse()
        {
            this.index_real = string.IsNullOrEmpty(this.index) ? -1 : int.Parse(this.index);
        }
    }

    public class HitHeroResult
    {
        public int itemid;
        public int result;
        public int remnants; // the balance ball
        public string getxp; // float
        public string candy;
        public string stardust;

        [JsonIgnore] public int getxp_real;
        [JsonIgnore] public int candy_real;
        [JsonIgnore] public int startdust_real;

        public HeroStats hero;

        /// <summary>
        /// An empty or null string gives 0 for each reward value. Call this before reading the
        /// _real fields, since they stay 0 until it runs.
        /// </summary>
        public void CorrectParse()
        {
            this.getxp_real = string.IsNullOrEmpty(this.getxp) ? 0 : int.Parse(this.getxp);
            this.candy_real = string.IsNullOrEmpty(this.candy) ? 0 : int.Parse(this.candy);
            this.startdust_real = string.IsNullOrEmpty(this.stardust) ? 0 : int.Parse(this.stardust);
        }

        public bool IsGotcha()
        {
            // True only when result equals the integer value of en_Hero_add.en_CatchState.
            return this.result == (int)en_Hero_add.en_CatchState;
        }
    }

    public class MeetHeroResult
    {
        public int result;
        public int id;
        public int lv;
        public int cp;
    }

    public class FeedHeroResult
    {
        public int result;
        public int itemid;
        public int remnants; // the balance ball
    }

    public class HeroEggIncubate
    {
        public int result; // 0: success | -12: egg index error | -16: egg already been incubated yet
        public int index;
        public Egg egg;
    }

    public class HeroEggHatch
    {
        public int result; // 0: success | -12: egg index error | -17: not hatched yet
        public int getxp;
        public int candy;
        public int stardust;

        public int index;
        public int itemid1;
        public int amount1;
        public int itemid2;
        public int amount2;
        public HeroStats hero;

        public List<ItemInfo> bonusitem;
        public int followerid; // If this was a tutorial egg it will yield a follower
        public int followerexp; // if this was a follower egg it will yield some exp
    }

    public class HeroEggInstantHatch
    {
        public int result; // 0: success | -12: egg index error | -17: not hatched yet
        public int getxp;
        public int candy;
        public int stardust;
        
        public int index;
        public int itemid1;
        public int amount1;
        public int itemid2;
        public int amount2;
        public int coin;
        public int diamond;
        public HeroStats hero;

        public List<ItemInfo> bonusitem;
        public int followerid; // If this was a tutorial egg it will yield a follower
        public int followerexp; // if this was a follower egg it will yield some exp
    }

    public class HeroEggBreak
    {
        public int result; //  0: success | -12: egg index error
        public int index;
        public int itemid;
        public int amount;
        public HeroStats hero; // the hero that came out of the egg
    }

    public class ItemInfo
    {
        public int id;
        public int amount;
        public HeroStats hero; // Used for remains
    }

    public class ItemIDAmount
    {
        public int id;
        public int amount;
    }

    public class General
    {
        public ItemInfo itemInfo;
        public int result;
    }

    public class UseLure
    {
        public int result;
        public int stopid;
        public int remove;
        public int itemid;
    }

    public class HealItem
    {
        public int result;
        public int id;
        public int idx;
        public int hp;
    }

    public class UseItem
    {
        public int result;
        public int id; //CatchHeroResult + 1000
        public long timestamp;
    }

    public class RemoveItem
    {
        public int result;
        public int itemid; //CatchHeroResult + 2000
        public int remain;
    }    

    public class RewardItem
    {
        public int itemid;
        public int amount;

        public RewardItem() { }

        public RewardItem(int _itemid, int _amount)
        {
            itemid = _itemid;
            amount = _amount;
        }
    }

    // Tool
    public class StopItem
    {
        public int result;
        public int item; // This is the SPAWN id
        public string id; // This is the STOP id. It is a string because justified JSON does not have value 0

        public float lat;
        public float lng;
        public long remove; // UTC time of removal
        public string areaid;
        public int dis; // DISTANCE IN METERS
    }

    public class SelfStopItem
    {
        public int result;
        public int item; // This is the SPAWN id
        public int id; // This is the STOP id
        public long remove; // UTC time of removal
    }

    
    // Lucky pick freebie
    
    public class LuckyPickItem
    {
        public int result;
        public int id; //bag id
        public List<ItemInfo> items;
    }

    public class SignGroup
    {
        public int groupid;
        public string start; //starting time in UTC format yyyymmdd
        public List<ItemIDAmount> rewards; //reward for day 1 - 7
        public int nextdays;
        public ItemIDAmount nextdaysreward; //reward for day 8
        public List<int> sign; //sign state for this month. day1 as index 0, 2 as 1... day31 as 30
    }

    public class LoginRewardItem
    {
        public int result;
        public int updatetime; //last update time YYYYMMDD in UTC timezone
        public int first; // first time login, 0=no 1=yes
        public List<ItemInfo> items;
        public int sendmail; // 0 = no, 1 = yes
        public SignGroup signgroup;
    }

    public class JournalInfoList
    {
        public int result;
        public List<JournalInfo> list_info;

    }
    public class JournalInfo
    {
        public long time;
        public int type; // LogType
        public int journal_item1;
        public int journal_item2;
        public int journal_item3;
        public int journal_item4;
        public int journal_item5;
        public int journal_item6;
        public int journal_item7;
        public int journal_item8;
        public int journal_item9;
        public int journal_item10;
        public int journal_item11;
        public int journal_item12;
    }

    public class InteractiveRanking
    {
        public int result;
        public string ip;
    }

    public class GetInvokeInfo
    {
        public int result;
        public List<HeroStats> heros;
    }

    public class RankingData
    {
        public string name;
        public int value;
        public int level; // May be null
        public string icon;
        public int rank;
        public int updown; // -1 for down 1 for up 0 for new
    }

    public class GetRankingData
    {
        public int result;
        public List<RankingData> rankingdata;
        public RankingData myrankdata;
        public string rankingtype;
    }

    public class GetTopOneHero
    {
        public int result;
        public HeroStats herodata;
        public string rankingtype;
    }

    public class RankingDataCacheManager
    {
        /// <summary>
        /// Starting at DateTime.MinValue makes the first lookup find the cache expired, reset it
        /// and set the first real boundary.
        /// </summary>
        public DateTime nextUpdate = DateTime.MinValue;
        public Dictionary<string, GetRankingData> mTypeMap;
        public Dictionary<string, Dictionary<int, HeroStats>> mTopOneHeros;
        
        public RankingDataCacheManager()
        {
            this.mTypeMap = new Dictionary<string, GetRankingData>();
            this.mTopOneHeros = new Dictionary<string, Dictionary<int, HeroStats>>();
        }

        /// <summary>
        /// Empties both caches and moves the boundary to the next 04:00 of server time from
        /// ClientUtils.GetServerDT. At 02:30 it becomes 04:00 the same day; at 09:00 it becomes
        /// 04:00 the next day.
        /// </summary>
        private void Reset()
        {
            mTypeMap.Clear();
            mTopOneHeros.Clear();
            DateTime curTime = ClientUtils.GetServerDT();
            if (curTime.Hour < 4)
            {
                nextUpdate = curTime.Date.AddHours(4);
            }
            else
            {
                nextUpdate = curTime.Date.AddDays(1).AddHours(4);
            }
        }

        /// <summary>
        /// Serves a cached page only before nextUpdate. Once that time has passed, the call clears
        /// both caches and returns null, and a simple miss also returns null. Either way the caller
        /// has to fetch the data and store it with UpdateCache.
        /// </summary>
        public GetRankingData GetRankingData(string type)
        {
            if (ClientUtils.GetServerDT() < this.nextUpdate)
            {
                if (mTypeMap.ContainsKey(type))
                {
                    return mTypeMap[type];
                }
            }
            else
            {
                Reset();
            }
            return null;
        }

        public void UpdateCache(GetRankingData data)
        {
            // Keyed by the response's own rankingtype, so a later response for the same type
            // replaces the earlier one; a null rankingtype makes the dictionary indexer throw.
            mTypeMap[data.rankingtype] = data;
        }

        /// <summary>
        /// rankingChanged is true only on the call that finds the boundary passed. That call resets
        /// both caches and returns null, just as a plain miss does.
        /// </summary>
        public HeroStats GetTopHero(string ranktype, int index, out bool rankingChanged)
        {
            rankingChanged = false;
            if (ClientUtils.GetServerDT() < this.nextUpdate)
            {
                if (mTopOneHeros.ContainsKey(ranktype) && mTopOneHeros[ranktype].ContainsKey(index))
                {
                    return mTopOneHeros[ranktype][index];
                }
            }
            else
            {
                rankingChanged = true;
                Reset();
            }

            return null;
        }

        public void UpdateCacheTopHero(string ranktype, int index, HeroStats hero)
        {
            // Update recomputes CP and hpMax before RestoreHP copies hpMax into hp, so the cached
            // hero is at full health. The passed object itself is changed and stored, not a copy.
            hero.Update();
            hero.RestoreHP();
            // Creates the inner map on the first use of a rank type; the entry at index is then
            // added or replaced.
            if (!mTopOneHeros.ContainsKey(ranktype))
            {
                mTopOneHeros.Add(ranktype, new Dictionary<int, HeroStats>());
            }
            mTopOneHeros[ranktype][index] = hero;
        }
    }

    public class StopTime
    {
        public string id;
        public long timestamp;
    }

    public class Egg
    {
        public int id;
        public long timestamp;
        public int incubatorid; //0 for inventory
        public int followerid; //0 for inventory

        public bool IsHatched()
        {
            // An egg with incubatorid 0 or less is never reported as hatched. Otherwise
            // GetTimePast(timestamp) divided by 1000 is compared with the item's status1 times 60;
            // for example, status1 30 needs a quotient of at least 1800.
            if (incubatorid > 0){                
                return (ClientUtils.GetTimePast(timestamp) / 1000) >= (GameRepo.ItemFactory.GetItemById(this.id).status1 * 60);
            }
            return false;
        }
    }

    public class AreaInfo
    {
        public int latmin;
        public int lngmin;
        public int latmax;
        public int lngmax;
    }

    public class MailList
    {
        public int result;
        public List<Mail> maillist;
    }

    public class MailClaimOne
    {
        public int result;
        public string guid;
    }

    public class Mail
    {
        public string guid;
        public long timestamp;
        public int type;
        public string subject;
        public string context;
        public List<ItemInfo> itemlist;
    }

    public class HealChance
    {
        public int index;
        public int days;
    }

    public class Quest
    {
        public long endtime;
        public List<QuestInfo> quests;

        /// <summary>
        /// Returns true as soon as any quest has reward 2; an empty list gives false.
        /// </summary>
        public bool DoubleRewardCollected()
        {
            for (var i = 0; i < quests.Count; i++)
            {
                if (quests[i].reward == 2)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public class QuestInfo{
        public int id;
        public int count;
        public int reward;
    }


    public class IncenseHeroInfo
    {
        public int id;
        public long time; //UTC
    }

    public class SpawnSelfMonster
    {
        public int result;
        public SpawnHero spawnhero;
    }
}
