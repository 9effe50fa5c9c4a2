/*
 * Holds field containers for gym data: trainers, gym rankings, battle start and end results,
 * owned-gym rewards, and master-gym ranks and challenges. GymEndBattleInfo receives several
 * numbers as strings. Its CorrectParse turns them into the int fields beside them, using defaults
 * for empty values, so it has to run after the strings are filled and before the real_ values are
 * read. MasterGymChallengeInfo derives the remaining challenge count from two counters.
 */
using System.Collections.Generic;
using System.Linq;
using Zallevex.Repository;
using Obsanex.JsonContracts;
using Newtonsoft.Json;
using UnityEngine;

namespace Zallevex.JsonContractor
{
    public class TrainerInfo
    {
        public string name;
        public List<int> colors; //bodycolor_index, hair_index, itemid1,itemid2,itemid3,itemid4,itemid5, haircolor_index,bodysuit_index
        public int gender = 1; //Gender enum
        public int level;
        public int uid; // these are the public IDs, different from hero IDs.
        public int rank;
        public int id;
        public int cp;
    }

    public class GymInfo
    {
        public int result;
        public string name;
        public List<TrainerInfo> rankerlist;  // sorted by rank
        public List<TrainerInfo> trainerlist; // sorted by CP
        public string photo;
    }

    public class GymRegisterInfo
    {
        public int result;
        public int id;
    }

    public class GymStartBattleInfo
    {
        public int result;
        public GymHero hero;
    }

    public class GymHero
    {
        public int id;
        public int lv;
        public HeroCombatStats info;
        public int hp;
        public Skill sk;
        public LimitSkills lmsks;
    }

    public class GymEndBattleInfo
    {
        public int result;
        public string gym; //loss/win
        /// <summary>
        /// Unlike the other real_ fields, real_gym has no JsonIgnore, so Newtonsoft.Json also reads
        /// and writes it directly.
        /// </summary>
        public int real_gym;
        public string index; //index_loss/index_win
        [JsonIgnore] public int real_index;
        public string health; //health_loss/health_win
        [JsonIgnore] public int real_health;
        public string exp; //rank_exp_loss/rank_exp_win
        [JsonIgnore] public int real_exp;
        public string herolock;
        [JsonIgnore] public int real_herolock;
        
        /// <summary>
        /// Empty or null gym and index become -1, while health, exp and herolock become 0. A
        /// non-numeric string makes int.Parse throw. For example, gym "7", index "" and health "35"
        /// give real_gym 7, real_index -1 and real_health 35.
        /// </summary>
        public void CorrectParse()
        {
            this.real_gym = string.IsNullOrEmpty(this.gym) ? -1 : int.Parse(this.gym);
            this.real_index = string.IsNullOrEmpty(this.index) ? -1 : int.Parse(this.index);
            this.real_health = string.IsNullOrEmpty(this.health) ? 0 : int.Parse(this.health);
            this.real_exp = string.IsNullOrEmpty(this.exp) ? 0 : int.Parse(this.exp);
            this.real_herolock = string.IsNullOrEmpty(this.herolock) ? 0 : int.Parse(this.herolock);
        }
    }

    public class LeaveGymInfo
    {
        public int result;
    }

    public class GymRewardInfo
    {
        public int id; // gym id
        public string name;
        public int rank;
        public int locallevel;
        public List<ItemInfo> reward;
        public long timestamp;
    }

    public class MyGymInfo
    {
        public int result;
        public List<GymRewardInfo> gyminfo;
    }

    public class MyGymGetRewardInfo
    {
        public int result;
        public List<ItemInfo> reward;
        public long timestamp; 
    }

    public class DeleteGymInfo
    {
        public int result;
        public int id; // gym id
    }

    public class DeleteHeroInfo
    {
        public int result;
        public int gymid;
    }

    public class MasterGymInfo
    {
        public int gymid;
        public string name;
        public int rank;
    }

    public class MasterGymGetRankInfo
    {
        public int result;
        public Dictionary<int,MasterGymInfo> rankInfo;
    }

    public class MasterGymChallengeInfo
    {
        public int dailyChallenge; // count of friday + saturday + sunday til 12:00 A.M.
        public int challengecount; // number of challenge after the free challenge
        public int dailyreset;
        public int resetcount;
        public int resetcost;

        /// <summary>
        /// Clamps at zero so challenges used beyond the allowance never show as a negative count:
        /// dailyChallenge 3 with challengecount 5 gives 0, and with challengecount 1 gives 2.
        /// </summary>
        public int GetChallengeLeft()
        {
            int val = dailyChallenge - challengecount;
            if (val < 0) val = 0;
            return val;
        }
    }

    public class MasterGymGetChallengeInfo
    {
        public int result;
        public MasterGymChallengeInfo info;
    }
    
    public class MasterGymStartBattle
    {
        public int result;
        public List<HeroStats> hero;

        public int challengecount;
        public int resetcount;
    }

    public class HpInfo
    {
        public int index;
        public int health;
    }

    public class MasterGymEndBattle
    {
        public int result;
        public int gym;
        public List<HpInfo> hpinfo;
        public int exp;
        public int stardust;
    }
}
