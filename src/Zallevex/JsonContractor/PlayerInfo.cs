/*
 * Holds one player's state as a JSON data contract and wraps it with accessors that keep the
 * collections consistent. The flat items list stores currencies by slot: coin at 0, XP at 1, dust
 * at 2, diamond at 3, honor at 4 and stone at 5. Larger item IDs are routed by numeric range to
 * candies, eggs, luckypicks or followerInventory. Coin and diamond changes raise UnityEvents,
 * while XP is buffered in xpGain until folded into items. Hero, gym, guild and timer mutations
 * also push changes out to scene objects reached through GameInfo and UIManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Zallevex.Common;
using Zallevex.Common.Entities;
using Zallevex.Repository;
using Newtonsoft.Json;
using System.Linq;
using Enumerable = System.Linq.Enumerable;

namespace Zallevex.JsonContractor
{
    public class PlayerInfo
    {
        public Int32 result;
        public string description;
        /// <summary>
        /// Slot-indexed counters. Positions 0 to 5 are read by the currency accessors, every itemid
        /// up to 100 indexes here directly, and positions from 11 upward are summed as bag contents
        /// by GetBagAmount.
        /// </summary>
        public List<int> items;
        /// <summary>
        /// Capacity compared with GetBagAmount; the bag counts as full once that sum reaches this
        /// value.
        /// </summary>
        public int itemmax;
        public int heromax;
        /// <summary>
        /// Per-stop visit times written by UpdateStopTimestamp in milliseconds since the Unix
        /// epoch; may stay null until the first update.
        /// </summary>
        public List<StopTime> stops;

        public string nickname;
        public int gender;
        public int level;
        public long incense;
        public List<IncenseHeroInfo> incensehero;
        public long luckyegg;
        public List<int> colors;
        /// <summary>
        /// Candy counts indexed by itemid minus 1401, so itemid 1401 maps to index 0.
        /// </summary>
        public List<int> candies;
        public List<Egg> eggs;
        public long gymreward;
        public long create;
        /// <summary>
        /// Checked against a limit of 3 only by RegisterGymValid_TotalCount; RegisterGym adds
        /// without checking.
        /// </summary>
        public List<FavGymInfo> registedgymids;
        public List<FavGymInfo> favoritegymids;
        public List<AreaInfo> areainfo;
        public int unitstep;
        
        public long selfstop;
        public Quest quest;
        public LoginRewardItem loginreward;

        /// <summary>
        /// Many methods address heroes by list position, so removing or reordering entries shifts
        /// the indexes other callers hold.
        /// </summary>
        public List<HeroStats> heros;
        public List<HeroStats> invokeheros;

        /// <summary>
        /// Added to heros.Count by IsHeroBagFull; it is a separate field and is not derived from
        /// invokeheros.
        /// </summary>
        public int invokecount;
        public int step;
        
        // catch hero loss CP rate
        public int ahbase;
        public int ahpw;

        /// <summary>
        /// 公会灯开关：每天可设次数
        /// </summary>
        public Int32 guildcandymax;
        /// <summary>
        /// 公会灯开关：倒数结束时间
        /// </summary>
        public long guildcandycd;
        /// <summary>
        /// 孵蛋扣钱：基本系数
        /// </summary>
        public int hatchcostbase;

        /// <summary>
        /// 公会灯开关：公会传送每次消费荣誉点数
        /// </summary>
        public int guildtranshonorcost = 5;
        /// <summary>
        /// 公会灯开关：创建公会消费荣誉点数
        /// </summary>
        public int guildcost = 50;
        /// <summary>
        /// BOSS窗口：清除时间冷却
        /// </summary>
        public int bossreset = 20;

        public long selfherocheck;
        public Int32 guildId;
        public int paymenttotal;
        public int receiveflag;  // 0-not receive; 1-normal receive; 2-till period end
        public string uniqueid;         // 玩家的唯一ID，目前使用Guid生成，当玩家删除客户端后会发生变化
        public long guildtranstimestamp;

        public int alchemyaddcost;               //每颗蛋增加费用多少
        public long alchemytime;                //每颗灰烬石磨多久
        public int alchemyhelpmax;               //帮助孵化灰烬石上限
        /// <summary>
        /// Counts indexed by itemid minus 10001, so itemid 10005 maps to index 4.
        /// </summary>
        public List<int> luckypicks;            //幸运饼干列表

        //World Boss
        public string wbunitid;            //当前宝宝对应的worldbossunit的id
        public long wbcatchtimestamp;      //当前宝宝对应的catchtimestamp  

        /// <summary>
        /// Receives item IDs 20001 to 30000 and supplies the follower looked up by RemoveEgg.
        /// </summary>
        public FollowerInventory followerInventory;  //随从数据

        public int searchinterval;          // 寻宝搜索间隔
        public int searchmin = 1;              // 寻宝系数最小值
        public int searchmax;              // 寻宝系数最大值
        public float searchcostbase;        // 寻宝权重基数

        /// <summary>
        /// Only the two hero lists are created here; items, candies, eggs, luckypicks and the other
        /// lists must be assigned elsewhere before the methods that touch them are called.
        /// </summary>
        public PlayerInfo()
        {
            heros = new List<HeroStats>();
            invokeheros = new List<HeroStats>();
        }

        /// <summary>
        /// Runs CorrectParse on every hero in both collections; unlike UpdateHero it does not check
        /// the lists for null.
        /// </summary>
        public void CorrectParse()
        {
            for (int i = 0; i < heros.Count; ++i)
            {
                heros[i].CorrectParse();
            }
            for (int i = 0; i < invokeheros.Count; ++i)
            {
                invokeheros[i].CorrectParse();
            }
        }

        //-----------------COIN---------------
        public int GetCoin()
        {
            // Each currency getter checks the list length first, so a short items list reads as 0
            // instead of throwing; here slot 0 needs at least one element.
            if (items.Count >= 1)
            {
                return items[0];
            }
            return 0;
        }

        public Int32 GetHonor()
        {
            if (items.Count >= 5)
            {
                return items[4];
            }
            return 0;
        }

        public Int32 GetStone()
        {
            if (items.Count >= 6)
            {  
                return items[5]; 
            }
            return 0;
        }

        /// <summary>
        /// Add helpers pass a signed delta to ClientUtils, and Set helpers pass the absolute value;
        /// a negative delta subtracts, as OnTeleportGuildBaseDeductCost does.
        /// </summary>
        public void AddHonor(Int32 value)
        {
            ClientUtils.AddToListAppendZero(items, 4, value);
        }

        public void SetHonor(Int32 value)
        {
            ClientUtils.UpdateListAppendZero(items, 4, value);
        }

        public void AddCoin(int coin)
        {
            ClientUtils.AddToListAppendZero(items, 0, coin);
            // Listeners receive the new total read back from slot 0, not the delta that was added.
            onChangeCoin.Invoke(items[0]);
        }

        public void SetCoin(int coin)
        {
            ClientUtils.UpdateListAppendZero(items, 0, coin);
            onChangeCoin.Invoke(items[0]);
        }

        public void AddStone(Int32 value)
        {
            ClientUtils.AddToListAppendZero(items, 5, value);
        }

        public void SetStone(Int32 value)
        {
            ClientUtils.UpdateListAppendZero(items, 5, value);
        }

        /// <summary>
        /// Sum of coin slot 0 and diamond slot 3; for example, 120 coins and 30 diamonds give 150.
        /// </summary>
        public int GetMoney()
        {
            return GetCoin() + GetDiamond();
        }

        /// <summary>
        /// Concrete subclass of UnityEvent&lt;int&gt; used as the type of the coin and diamond
        /// change events.
        /// </summary>
        [Serializable]
        public class OnCollectionChanged_int : UnityEvent<int>
        {
        }

        /// <summary>
        /// Excluded from JSON, so a freshly deserialized instance starts with no listeners and
        /// registrations stay on this object.
        /// </summary>
        [JsonIgnore]
        OnCollectionChanged_int onChangeCoin = new OnCollectionChanged_int();

        public void CoinChange_AddListener(UnityAction<int> listener)
        {
            onChangeCoin.AddListener(listener);  
        }

        public void CoinChange_RemoveListener(UnityAction<int> listener)
        {
            onChangeCoin.RemoveListener(listener); 
        }

        //-----------------DIAMOND---------------
        [JsonIgnore]
        OnCollectionChanged_int onChangeDiamond = new OnCollectionChanged_int();

        public int GetDiamond()
        {
            if (items.Count >= 4)
            {
				return items[3];
            }
            return 0;
        }

        public void AddDiamond(int value)
        {
			ClientUtils.AddToListAppendZero(items, 3, value);
            // Fires with the new diamond total from slot 3 after the delta is applied.
            onChangeDiamond.Invoke(items[3]);
        }

        public void SetDiamond(int value)
        {
            ClientUtils.UpdateListAppendZero(items, 3, value);
            onChangeDiamond.Invoke(items[3]);
        }

        public void SetPaymentTotal(int value)
        {
            this.paymenttotal = value;
        }

        public void DiamondChange_AddListener(UnityAction<int> listener)
        {
            onChangeDiamond.AddListener(listener);
        }

        public void DiamondChange_RemoveListener(UnityAction<int> listener)
        {
            onChangeDiamond.RemoveListener(listener);
        }

        //-----------------XP---------------
        [JsonIgnore]
        public int xpGain;

        [JsonIgnore]
        public bool hasMail;

        public int GetXP()
        {
            if (items.Count >= 2)
            {
                return items[1];
            }
            return 0;
        }

        /// <summary>
        /// Moves buffered XP into slot 1 and clears the buffer. For example, with xpGain at 80 and
        /// slot 1 at 500, slot 1 becomes 580 and xpGain becomes 0.
        /// </summary>
        public void AddXPGainToReal()
        {
            ClientUtils.AddToListAppendZero(items, 1, xpGain);
            xpGain = 0;
        }

        public void UpdateXP(int xp)
        {
            ClientUtils.UpdateListAppendZero(items, 1, xp);
        }

        public void AddXPGain(int xp)
        {
            // At the maximum level, gains are dropped rather than buffered, so AddXPGainToReal
            // later adds nothing from them.
            if (level == PlayerLevelRepo.GetMaxLevel())
            {
                return;
            }
            // Accumulates across calls: adding 50 and then 30 leaves xpGain at 80 until it is
            // folded in.
            xpGain += xp;
            Debug.Log("xp gained: " + xp);
        }

        //-----------------DOUST---------------
        public int GetDust()
        {
            if (items.Count >= 3)
            {
				return items[2];
            }
            return 0;
        }

        public void UpdateDust(int remain)
        {
            ClientUtils.UpdateListAppendZero(items, 2, remain);
        }

        //------------ITEM----------------
        public int GetItemCount(int itemid)
        {
            // Routes by ID range. IDs up to 100 read items directly, 1401–2000 read candies,
            // 10001–11000 read luckypicks, and anything else logs a warning. Out-of-range results
            // read as 0; for example, 1405 returns candies[4].
            if (itemid <= 100)
            {
                if (itemid < items.Count)
                {
                    return items[itemid];
                }
            }
            else if (itemid >= 1401 && itemid <= 2000)
            {
                return GetCandyCount(itemid);
            }
            else if (itemid >= 2001 && itemid <= 2100)
            {
                // Egg IDs are not counted here and report 0.
                return 0;
            }
            else if (itemid >= 10001 && itemid <= 11000)
            {
                return GetLuckyPickCount(itemid);
            }
            else
            {
                Debug.LogWarningFormat("This item should not call GetItemCount id={0}", itemid);
            }
            return 0;
        }

        /// <summary>
        /// Sets absolute amounts, using the same ranges as GetItemCount plus the follower range
        /// 20001–30000.
        /// </summary>
        public void UpdateItemCount(int itemid, int amount)
        {
            if (itemid <= 100)
            {
                ClientUtils.UpdateListAppendZero(items, itemid, amount);
            }
            else if (itemid >= 1401 && itemid <= 2000)
            {
                UpdateCandy(itemid, amount);
            }
            else if (itemid >= 2001 && itemid <= 2100)
            {
                // Each call for an egg ID creates exactly one egg; amount is ignored.
                AddEgg(itemid);
            }
            else if (itemid >= 10001 && itemid <= 11000)
            {
                UpdateLuckyPick(itemid, amount);
            }
            else if (itemid >= 20001 && itemid <= 30000)
            {
                // Passes false as the third argument, whereas AddItemCount passes true for the
                // same range.
                followerInventory.AddItem(itemid, amount, false);
            }
            else
            {
                Debug.LogWarningFormat("This item should not call UpdateItemCount id={0}, amount={1}", itemid, amount);
            }
        }

        /// <summary>
        /// Adds a signed delta by ID range. Slots 0, 1, 3, 4 and 5 go through their own helpers, so
        /// coin and diamond listeners fire and XP lands in the xpGain buffer rather than in slot 1.
        /// </summary>
        public void AddItemCount(int itemid, int amount)
        {
            if (itemid == 0)
            {
                AddCoin(amount);
            }
            else if (itemid == 1)
            {
                AddXPGain(amount);
            }
            else if (itemid == 3)
            {
                AddDiamond(amount);
            }
            else if (itemid == 4)
            {
                AddHonor(amount);
            }
            else if (itemid == 5)
            {
                AddStone(amount);
            }
            else if (itemid <= 100)
            {
                // Remaining slots up to 100, including dust slot 2, are added directly without any
                // event.
                ClientUtils.AddToListAppendZero(items, itemid, amount);
            }
            else if (itemid >= 1401 && itemid <= 2000)
            {
                AddCandy(itemid, amount);
            }
            else if (itemid >= 2001 && itemid <= 2100)
            {
                AddEgg(itemid);
            }
            else if (itemid >= 10001 && itemid <= 11000)
            {
                AddLuckyPick(itemid, amount);
            }
            else if (itemid >= 20001 && itemid <= 30000)
            {
                followerInventory.AddItem(itemid, amount, true);
            }
            else
            {
                Debug.LogWarningFormat("This item should not call AddItemCount id={0}, amount={1}", itemid, amount);
            }
        }

        //-----------CANDY----------------
        public int GetCandyIndex(int itemid)
        {
            // Returns a negative index for IDs below 1401, which GetCandyCount then treats as a
            // count of 0.
            return (itemid - 1401);
        }

        public int GetCandyCount(int itemid)
        {
            int candy_idx = GetCandyIndex(itemid);
            if (candy_idx >= 0 && candy_idx < candies.Count)
            {
                return candies[candy_idx];
            }
            return 0;
        }

        /// <summary>
        /// Adds a delta at the candy index derived from itemid.
        /// </summary>
        public void AddCandy(int itemid, int remain)
        {
            int candy_idx = GetCandyIndex(itemid);
            ClientUtils.AddToListAppendZero(candies, candy_idx, remain);
        }

        public void UpdateCandy(int itemid, int remain)
        {
            int candy_idx = GetCandyIndex(itemid);
            ClientUtils.UpdateListAppendZero(candies, candy_idx, remain);
        }

        //------------EGG-----------
        public void AddEgg(int itemid)
        {
            // Every new egg starts with timestamp DateTime.MinValue.Ticks, which is 0, and
            // incubatorid -1.
            var egg = new Egg { id = itemid, timestamp = DateTime.MinValue.Ticks, incubatorid = -1 };
            ClientUtils.UpdateListAppendZero(eggs, egg);
        }

        /// <summary>
        /// Writes by position with no bounds check, so index must be below eggs.Count.
        /// </summary>
        public void UpdateEgg(int index, Egg value)
        {
            eggs[index] = value;
        }

        /// <summary>
        /// Indexes at or beyond the egg count are ignored.
        /// </summary>
        public void RemoveEgg(int index)
        {
            if (index < eggs.Count)
            {
                Egg egg = eggs[index];
                // An egg tied to a follower first sets that follower idle and refreshes the
                // follower detail window, so the window must exist when such an egg is removed.
                if (egg.followerid > 0)
                {
                    followerInventory.followers[egg.followerid].action.SetIdle();
                    UIManager.GetWindowGameObject(WindowTypes.Follower).GetComponent<UI_Follower_Detail>().OnActionChanged(egg.followerid);
                }
                eggs.RemoveAt(index);
            }
        }

        public Egg GetEggByFollower(int followerid) 
        {
            for (int i = 0; i < eggs.Count; ++i)
            {
                if (eggs[i].followerid == followerid)
                {
                    return eggs[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Counts eggs whose incubatorid equals 38.
        /// </summary>
        public int GetUsedLimitedIncubators()
        {
            int sum = 0;
            for (int i = 0; i < eggs.Count; ++i)
            {
                if (eggs[i].incubatorid == 38)
                {
                    ++sum;
                }
            }
            return sum;
        }

        /// <summary>
        /// Returns the position of the first egg reporting IsHatched, or -1 when eggs is null or
        /// none qualify.
        /// </summary>
        public int GetHatchedEggIndex()
        {
            if (eggs != null)
            {
                for (int i = 0; i < eggs.Count; ++i)
                {
                    if (eggs[i].IsHatched()) 
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        //-------------lucky pick------------
        public int GetLuckyPickIndex(int itemid)
        {
            // Maps itemid 10001 to index 0; lower IDs yield negatives that GetLuckyPickCount reads
            // as 0.
            return (itemid - 10001);
        }

        public int GetLuckyPickCount(int itemid)
        {
            int luckypick_idx = GetLuckyPickIndex(itemid);
            if (luckypick_idx >= 0 && luckypick_idx < luckypicks.Count)
            {
                return luckypicks[luckypick_idx];
            }
            return 0;
        }

        public void AddLuckyPick(int itemid, int remain)
        {
            int luckypick_idx = GetLuckyPickIndex(itemid);
            ClientUtils.AddToListAppendZero(luckypicks, luckypick_idx, remain);
        }

        public void UpdateLuckyPick(int itemid, int remain)
        {
            int luckypick_idx = GetLuckyPickIndex(itemid);
            ClientUtils.UpdateListAppendZero(luckypicks, luckypick_idx, remain);
        }

        /// <summary>
        /// Subtracts one only when the count is positive, so this method never drives the count
        /// below zero.
        /// </summary>
        public void DeductLuckyPick(int itemid)
        {
            if (GetLuckyPickCount(itemid) > 0)
            {
                int luckypick_idx = GetLuckyPickIndex(itemid);
                ClientUtils.AddToListAppendZero(luckypicks, luckypick_idx, -1);
            }
        }

        //------------- heros -----------
        public void UpdateHero()
        {
            // Calls Update on every hero in both collections, skipping either list if it is null.
            if (heros != null)
            {
                for (int i = 0; i < heros.Count; ++i)
                {
                    heros[i].Update();
                }
            }
            if (invokeheros != null)
            {
                for (int i = 0; i < invokeheros.Count; ++i)
                {
                    invokeheros[i].Update();
                }
            }

        }

        /// <summary>
        /// Treats the pair of ts and id as a hero's identity. Returns false when idx is past the
        /// end or the list is null.
        /// </summary>
        public bool CheckHero(int idx, HeroStats stats)
        {
            if (heros == null)
            {
                return false;
            }
            if (heros.Count > idx)
            {
                return heros[idx].ts == stats.ts && heros[idx].id == stats.id;
            }
            return false;
        }

        /// <summary>
        /// Replaces an existing position only; an out-of-range idx leaves heros unchanged.
        /// </summary>
        public void UpdateHero(int idx, HeroStats stats)
        {
            if (heros == null)
            {
                return;
            }
            if (heros.Count > idx)
            {
                // The incoming stats are corrected before storage and updated after, matching the
                // order AddHero uses.
                stats.CorrectParse();
                heros[idx] = stats;
                heros[idx].Update();
            }
        }

        public HeroStats GetHeroByIndex(int hero_index)
        {
            if (heros != null && heros.Count > hero_index)
            {
                return heros[hero_index];
            }
            return null;
        }

        /// <summary>
        /// Appends first and then corrects and updates, so the stored object is the same one that
        /// gets adjusted.
        /// </summary>
        public void AddHero(HeroStats heroStats, bool isCatch = false, bool adddex = true)
        {
            heros.Add(heroStats);
            heroStats.CorrectParse();
            heroStats.Update();

            if (adddex)
            {
                // Both dex calls run on every call, and sightness is refreshed if either reports a
                // change.
                bool seen = GameInfo.gHeroDex.AddSeen(heroStats.id);
                bool caught = GameInfo.gHeroDex.AddCaught(heroStats.id);
                if (seen || caught)
                {
                    GameInfo.RefreshSightness();
                }

                // isNew is set only when AddCaught returns true, even if the hero was already
                // seen.
                if (caught)
                {
                    heroStats.isNew = true;
                }
            }

            if (isCatch)
            {
                AchievementController.AddProgress(AchievementType.Catch, heroStats.id);
                AchievementController.AddProgress(AchievementType.TotalCatch, 1);
            }
        }

        /// <summary>
        /// Indexes outside 0 to Count-1 are ignored; later heroes shift down by one.
        /// </summary>
        public void RemoveHero(int hero_index)
        {
            if (hero_index >= 0 && hero_index < heros.Count)
            {
                heros.RemoveAt(hero_index);
            }
        }

        public void AddInvokeHero(HeroStats stats)
        {
            if (stats == null)
            {
                return;
            }
            invokeheros.Add(stats);
        }

        /// <summary>
        /// Matches on id and ts and removes only the first match.
        /// </summary>
        public void RemoveInvokeHero(HeroStats stats)
        {
            for (Int32 i = 0; i < invokeheros.Count; ++i)
            {
                if (invokeheros[i].id == stats.id && invokeheros[i].ts == stats.ts)
                {
                    invokeheros.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns up to top heroes ordered by descending cp, drawn from both collections.
        /// </summary>
        public List<HeroStats> GetTopHeroByCP(int top)
        {
            int invokeCount = invokeheros.Count;
            int heroCount = heros.Count;
            // Only heros is ranked when no invoked heroes exist.
            if (invokeCount == 0)
            {
                top = Math.Min(top, heros.Count);
                return (from x in heros
                        orderby x.cp descending
                        select x).Take(top).ToList();
            }
            List<HeroStats> list = new List<HeroStats>(invokeCount + heroCount);
            list.AddRange(heros);
            list.AddRange(invokeheros);
            // Clamps top to the combined size; for example, 3 heroes plus 2 invoked with top 10
            // yields all 5.
            top = Math.Min(top, invokeCount + heroCount);
            return (from x in list
                orderby x.cp descending
                select x).Take(top).ToList();
        }

        //----------- 怪兽花园 ------------
        public void ResetHeroGymId(int gym_real)
        {
            // -1 is ignored; any other value clears gym to empty and gym_real to -1 on every hero
            // in that gym.
            if (gym_real != -1)
            {
                for (int i = 0; i < heros.Count; ++i)
                {
                    if (heros[i].gym_real == gym_real)
                    {
                        heros[i].gym = String.Empty;
                        heros[i].gym_real = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the gym both as its string form and as gym_real; an out-of-range index changes
        /// nothing.
        /// </summary>
        public void SetHeroGymId(int hero_index, int gym_real)
        {
            HeroStats seledHero = GetHeroByIndex(hero_index);
            if (seledHero != null)
            {
                seledHero.gym = gym_real.ToString();  // 上一版本
                seledHero.gym_real = gym_real;		// 下一版本为gym
            }
        }

        /// <summary>
        /// Gives the flag to one hero and strips it from all others. For example, giving flag 7 to
        /// hero 2 sets any other hero's flag 7 to 0.
        /// </summary>
        public void SetHeroFlagId(int hero_index, int flag)
        {
            HeroStats seledHero = GetHeroByIndex(hero_index);
            if (seledHero != null)
            {
                seledHero.flag = flag;
            }

            // Clearing still runs when hero_index is out of range; flag 0 skips clearing.
            if (flag != 0)
            {
                for (int i = 0; i < heros.Count; ++i)
                {
                    if (i != hero_index)
                    {
                        if (heros[i].flag == flag)      // 杀不毁旧的flag
                        {
                            heros[i].flag = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each flagged hero loses its flag and also has hp set to 0.
        /// </summary>
        public void ResetFlagHeroes()    // 清除所有旗帜的影响
        {
            for (int i = 0; i < heros.Count; ++i)
            {
                if (heros[i].flag != 0)     // 死了也杀不毁旧的flag
                {
                    heros[i].flag = 0;
                    heros[i].hp = 0;        //  当客户端收到flag/gym异常时，hp需要为0
                }
            }
        }

        /// <summary>
        /// Counts heroes with gym_real above 0; -1 and 0 are not counted.
        /// </summary>
        public int GetHeroInGyms()
        {
            int count = 0;
            for (int i = 0; i < heros.Count; ++i)
            {
                if (heros[i].gym_real > 0)
                {
                    ++count;
                }
            }
            return count;
        }

        //------------ check hp -------------
        public void UpdateHeroHP(int index, int newhp)
        {
            if (index >= 0 && index < heros.Count)
            {
                heros[index].UpdateHP(newhp);
            }
        }

        //------------- stop --------------- 
        public long GetStopTimestamp(string stopid)
        {
            // Returns 0 when stops is null or when no entry has that id.
            if (stops != null)
            {
                for (int i = 0; i < stops.Count; ++i)
                {
                    if (stops[i].id == stopid)
                    {
                        return stops[i].timestamp;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Refreshes an existing entry in place, or appends a new one when none matches, so each id
        /// appears at most once.
        /// </summary>
        public void UpdateStopTimestamp(string stopid)
        {
            // Milliseconds since the Unix epoch in UTC; for example, one second after the epoch
            // gives 1000.
            long now_timestamp = (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
            if (stops == null)
            {
                stops = new List<StopTime>();
            }
            else
            {
                for (int i = 0; i < stops.Count; ++i)
                {
                    if (stops[i].id == stopid)
                    {
                        stops[i].timestamp = now_timestamp;
                        return;
                    }
                }
            }
            // Reached when the list was just created or when no entry matched.
            StopTime stopTime = new StopTime();
            stopTime.id = stopid;
            stopTime.timestamp = now_timestamp;
            stops.Add(stopTime);
        }

        public void RemoveStopTimestamp(string stopid)
        {
            if (stops != null)
            {
                // Removes every entry with that id.
                stops.RemoveAll(i =>
                {
                    return i.id == stopid;
                });
            }
        }

        //----------------------------------
        public int GetBagAmount()
        {
            // Sums slots from index 11 to the end; slots 0 to 10, including the currency slots,
            // are not counted.
            int sum = 0;
            for (int i = 11; i < items.Count; ++i)
            {
                sum += items[i];
            }
            return sum;
        }

        public bool IsItemBagFull()
        {
            int sum = GetBagAmount();
            return itemmax <= sum;
        }

        /// <summary>
        /// Full when heros.Count plus the invokecount field reaches heromax.
        /// </summary>
        public bool IsHeroBagFull()
        {
            return (heros.Count + invokecount) >= heromax;
        }

        /// <summary>
        /// Full at 9 or more eggs.
        /// </summary>
        public bool IsHeroEggBagFull()
        {
            return this.eggs.Count >= 9;
        }

        //-------------incense----------------
        public void UpdateIncenseTime(long remove, List<IncenseHeroInfo> info)
        {
            // Stores the new value and forwards it to the local player ghost when one exists; the
            // selfstop and luckyegg updaters below follow the same pattern.
            incense = remove;
            incensehero = info;
            PlayerGhost ghost = GameInfo.gLocalPlayer;
            if (ghost != null)
            {
                ghost.UpdateIncense(remove);
            }
        }

        //-------------luckyegg----------------
        public void UpdateLuckyEggTime(long remove)
        {
            luckyegg = remove;
            PlayerGhost ghost = GameInfo.gLocalPlayer;
            if (ghost != null)
            {
                ghost.UpdateLuckyEgg(remove);
            }
        }

        //-----------selfstop----------------
        public void UpdateSelfStopTime(long remove)
        {
            selfstop = remove;
            PlayerGhost ghost = GameInfo.gLocalPlayer;
            if (ghost != null)
            {
                ghost.UpdateSelfStop(remove);
            }
        }

        //------------gym---------------
        public void RegisterGym(FavGymInfo gyminfo)
        {
            // Adds without checking the limit or duplicates; callers use
            // RegisterGymValid_TotalCount and IsRegistedGym first.
            registedgymids.Add(gyminfo);
        }

        public void UnregisterGym(FavGymInfo gyminfo)
        {
            // Removes the first element equal to gyminfo under FavGymInfo's equality.
            registedgymids.Remove(gyminfo);
        }

        public int RegisterGymCount
        {
            get { return registedgymids.Count; }
        }

        public bool RegisterGymValid_TotalCount()
        {
            return registedgymids.Count < 3;     // 当前只能3个
        }

        /// <summary>
        /// Matches by id with a linear scan.
        /// </summary>
        public bool IsRegistedGym(int gymid)
        {
            for (int i = 0; i < registedgymids.Count; ++i)
            {
                if (registedgymids[i].id == gymid)
                {
                    return true;
                }
            }
            return false;
        }

        //////////////////////
        public List<HeroStats> SortHeroBy(HeroSortSetting setting)
        {
            // Sorts a copy, so the order of heros and the indexes other methods rely on stay
            // unchanged.
            List<HeroStats> tempHeros = new List<HeroStats>(heros);

            // Each setting except IV breaks ties by descending info.iv; an unmatched setting
            // returns the copy in its original order.
            if (setting == HeroSortSetting.Catchtime)
            {
                tempHeros = tempHeros.OrderByDescending(o => o.ts).ThenByDescending(o => o.info.iv).ToList();
            }
            else if (setting == HeroSortSetting.Favorite)
            {
                tempHeros = tempHeros.OrderByDescending(o => o.mf).ThenByDescending(o => o.info.iv).ToList();
            }
            else if (setting == HeroSortSetting.Number)
            {
                tempHeros = tempHeros.OrderBy(o => HeroRepo.GetDisplayID(o.id)).ThenByDescending(o => o.info.iv).ToList();
            }
            else if (setting == HeroSortSetting.HP)
            {
                tempHeros = tempHeros.OrderByDescending(o => o.hpMax).ThenByDescending(o => o.info.iv).ToList();
            }
            else if (setting == HeroSortSetting.CP)
            {
                tempHeros = tempHeros.OrderByDescending(o => o.cp).ThenByDescending(o => o.info.iv).ToList();
            }
            else if (setting == HeroSortSetting.Name)
            {
                // Uses each hero's name, or its localized species name when the name is empty. The
                // comparison is case-insensitive under the culture named by a localized string.
                tempHeros = tempHeros.OrderBy(o => String.IsNullOrEmpty(o.name) ? HeroRepo.GetHeroById(o.id).localizedname : o.name, StringComparer.Create(new System.Globalization.CultureInfo(GUILocalizationRepo.GetLocalizedString("CultureInfoLocalizedString")), true))
                            .ThenByDescending(o => o.info.iv).ToList();
            }
            else if (setting == HeroSortSetting.IV)
            {
                tempHeros = tempHeros.OrderByDescending(o => o.info.iv).ToList();
            }

            return tempHeros;
        }

        //----------- guild rewards --------
        public void UpdateGymReward(long timestamp)
        {
            gymreward = timestamp;
        }

        /// <summary>
        /// Lists every hero with its index. A hero is marked disabled when it is locked or below
        /// full hp.
        /// </summary>
        public List<IndexHeroStats> GetFightAvailableHero()
        {
            List<IndexHeroStats> availableheros = new List<IndexHeroStats>();
            for (int i = 0; i < heros.Count; ++i)
            {
                bool disabled = heros[i].IsLocked() || heros[i].hp < heros[i].hpMax;   //疲劳不可采集战斗
                IndexHeroStats indexHero = new IndexHeroStats(i, heros[i], disabled);
                availableheros.Add(indexHero);
            }
            return availableheros;
        }

        /// <summary>
        /// Like GetFightAvailableHero, but only locked heroes or those at 0 hp are disabled.
        /// </summary>
        public List<IndexHeroStats> GetAvailableAliveHero()
        {
            List<IndexHeroStats> availableheros = new List<IndexHeroStats>();
            for (int i = 0; i < heros.Count; ++i)
            {
                bool disabled = heros[i].IsLocked() || heros[i].hp == 0;   //疲劳可采集战斗
                IndexHeroStats indexHero = new IndexHeroStats(i, heros[i], disabled);
                availableheros.Add(indexHero);
            }
            return availableheros;
        }

        /// <summary>
        /// Reacts only to leaving a guild (nonzero to zero) or joining one (zero to nonzero). A
        /// direct switch between two nonzero ids only updates guildId.
        /// </summary>
        public void SetGuild(int newguildid)
        {
            // Uses the old guildId for lookups, which is why the assignment waits until the end.
            if (guildId > 0 && newguildid == 0)     //脱离公会
            {
                // 进入公会type的所有gym，颜色修改为原公会状态
                List<FlagGhost> gymList = GameInfo.gCombat.mEntitySystem.GetAllFlagsByGid(guildId);
                for (int i = 0; i < gymList.Count; i++)
                {
                    gymList[i].UpdateColor("red");
                }

                // 修改公会基地颜色
                GameObject guildMainFlag = GameInfo.gCombat.mEntitySystem.GetGuildMainFlagGameObjectByGid(guildId);

                if (guildMainFlag != null)
                {
                    var lines = guildMainFlag.GetComponents<CircleLine>();

                    for (int j = 0; j < lines.Length; ++j)
                    {
                        lines[j].SetColor(Color.red);
                    }
                }

                // 离开公会后清除所有小队的Flag状态
                ResetFlagHeroes();
                // Flag state is cleared before the forced mail check.
                GameInfo.gLocalPlayer.ForceCheckMail();
            }
            else if (guildId == 0 && newguildid > 0)//加入公会
            {
                // Recolors the new guild's flags and base lines blue, mirroring the red recoloring
                // done on leaving.
                List<FlagGhost> gymList = GameInfo.gCombat.mEntitySystem.GetAllFlagsByGid(newguildid);
                for (int i = 0; i < gymList.Count; i++)
                {
                    gymList[i].UpdateColor("blue");
                }

                // 修改公会基地颜色
                GameObject guildMainFlag = GameInfo.gCombat.mEntitySystem.GetGuildMainFlagGameObjectByGid(newguildid);

                if (guildMainFlag != null)
                {
                    var lines = guildMainFlag.GetComponents<CircleLine>();

                    for (int j = 0; j < lines.Length; ++j)
                    {
                        lines[j].SetColor(Color.blue);
                    }
                }
            }

            guildId = newguildid;
        }

        #region guild

        /// <summary>
        /// True when honor in slot 4 is at least guildtranshonorcost.
        /// </summary>
        public bool HasCostToTeleportGuildBase()
        {
            return GetHonor() >= guildtranshonorcost;
        }

        /// <summary>
        /// Deducts the cost when affordable and otherwise zeroes honor. For example, with a cost of
        /// 5, honor 8 becomes 3, while honor 3 becomes 0.
        /// </summary>
        public void OnTeleportGuildBaseDeductCost()
        {
            if (HasCostToTeleportGuildBase())
            {
                AddHonor(-guildtranshonorcost);
            }
            else
            {
                SetHonor(0);
            }
        }
        #endregion
    }
}
