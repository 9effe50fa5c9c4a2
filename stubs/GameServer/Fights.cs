// Stand-in for the game's servers: the guild server's fights (guild/*), as UI_Summon,
// BossFIGHTManager and CrystalFightManager send and read them: the family boss (its ranks, summon,
// joining a fight, the fight's end and the damage list) and the attack on another family's flag.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    public sealed partial class GameServer
    {
        // Fights a member may join against one summoned boss.
        const int MaxBossJoinCount = 3;

        // What a won flag attack gives: family energy (funds), the member's contribution, honor.
        const int FlagEnergy = 30, FlagContribution = 10, FlagHonor = 20;

        /// <summary>
        /// The summoned boss while its time runs (BossInfo, its rewards, the player's joins, the
        /// time it ends as remaintitme); otherwise the ranks to summon by rank id (RankInfo) and the
        /// highest rank the family has killed. 0 for a player in no family.
        /// </summary>
        JObject GetBossList(Request req)
        {
            Guild guild = State.FindGuild(req.Player.guildId);
            if (guild == null)
            {
                return Result(0);
            }
            GuildBoss boss = guild.boss;
            JObject answer = Result(1);
            answer["cdtimestamp"] = boss.endtime;
            if (BossAlive(boss, false))
            {
                BossRank rank = State.bossranks[boss.rank];
                int joins;
                boss.joins.TryGetValue(req.Player.id, out joins);
                answer["bossinfo"] = BossInfo(boss);
                answer["reward"] = new JObject(new JProperty("luckypick", rank.luckypick), new JProperty("turnup", rank.turnup), new JProperty("consolation", rank.consolation));
                answer["joincount"] = joins;
                answer["maxjoincount"] = MaxBossJoinCount;
                answer["remaintitme"] = boss.endtime;
                answer["bosskillcount"] = boss.Kills(boss.rank);
                return answer;
            }
            JObject list = new JObject();
            foreach (KeyValuePair<string, BossRank> rank in State.bossranks)
            {
                JObject info = JObject.FromObject(rank.Value);
                info["bosskillcount"] = boss.Kills(rank.Key);
                list[rank.Key] = info;
            }
            answer["bosslist"] = list;
            answer["currentRank"] = boss.currentrank;
            return answer;
        }

        /// <summary>
        /// Summons the rank's boss for the family, taking its energy cost from the family's funds.
        /// SummonBossResult: 2 a member neither leader nor officer, 3 fewer flags than the rank
        /// needs, 4 funds short, 6 a boss already summoned, 7 a rank above the one after the
        /// highest killed; 0 no family or no such rank.
        /// </summary>
        JObject SummonBoss(Request req)
        {
            Guild guild = State.FindGuild(req.Player.guildId);
            BossRank rank;
            if (guild == null || !State.bossranks.TryGetValue(req["rankid"], out rank))
            {
                return Result(0);
            }
            if (guild.Member(req.Player.id).guildposition > 2)
            {
                return Result(2);
            }
            GuildBoss boss = guild.boss;
            if (BossAlive(boss, false))
            {
                return Result(6);
            }
            if (int.Parse(req["rankid"]) > boss.currentrank + 1)
            {
                return Result(7);
            }
            if (State.flags.Count(f => f.gid == guild.id) < rank.flagrequire)
            {
                return Result(3);
            }
            if (guild.funds < rank.energycost)
            {
                return Result(4);
            }
            guild.funds -= rank.energycost;
            boss.rank = req["rankid"];
            boss.hp = rank.hp;
            boss.endtime = ServerState.Now() + rank.remaintitme * 60000L;
            boss.joins.Clear();
            boss.fighting.Clear();
            boss.damages.Clear();
            JObject answer = Result(1);
            answer["bossinfo"] = BossInfo(boss);
            answer["maxjoincount"] = MaxBossJoinCount;
            return answer;
        }

        /// <summary>
        /// Joins the living boss's fight with the heroes at the indexes ("2,5"), whose ids and
        /// times must match. GotoBossFightResult: 2 no living boss, 3 no joins left; 0 a bad team.
        /// </summary>
        JObject JoinFight(Request req)
        {
            Player player = req.Player;
            Guild guild = State.FindGuild(player.guildId);
            if (guild == null || !BossAlive(guild.boss, true))
            {
                return Result(2);
            }
            GuildBoss boss = guild.boss;
            int joins;
            boss.joins.TryGetValue(player.id, out joins);
            if (joins >= MaxBossJoinCount)
            {
                return Result(3);
            }
            string[] indexes = req["index"].Split(',');
            string[] ids = req["hid"].Split(',');
            string[] times = req["hts"].Split(',');
            if (indexes.Length != ids.Length || indexes.Length != times.Length ||
                indexes.Where((index, i) => PlayerHero(player, int.Parse(index), ids[i], times[i]) == null).Any())
            {
                return Result(0);
            }
            boss.joins[player.id] = joins + 1;
            boss.fighting.Add(player.id);
            JObject answer = Result(1);
            answer["bossinfo"] = BossInfo(boss);
            return answer;
        }

        /// <summary>
        /// Ends the player's joined fight: the damage (at most the boss's hp) goes on the family's
        /// damage list and off the boss's hp; a boss brought to 0 counts as killed for its rank and
        /// is settled. 0 for a fight not joined or another boss.
        /// </summary>
        JObject BossFightEnd(Request req)
        {
            Player player = req.Player;
            Guild guild = State.FindGuild(player.guildId);
            if (guild == null || !guild.boss.fighting.Contains(player.id) || State.bossranks[guild.boss.rank].bossid != req.Int("bossid"))
            {
                return Result(0);
            }
            GuildBoss boss = guild.boss;
            boss.fighting.Remove(player.id);
            int damage = Math.Max(0, Math.Min(req.Int("damage"), boss.hp));
            boss.hp -= damage;
            BossDamage row = boss.damages.Find(d => d.uid == player.id);
            if (row == null)
            {
                row = new BossDamage() { uid = player.id, nickName = player.nickname };
                boss.damages.Add(row);
            }
            row.damage += damage;
            if (damage > 0 && boss.hp == 0)
            {
                boss.kills[boss.rank] = boss.Kills(boss.rank) + 1;
                boss.currentrank = Math.Max(boss.currentrank, int.Parse(boss.rank));
                SettleBoss(boss);
            }
            return Result(1);
        }

        /// <summary>
        /// A felled boss's rewards: its rank's clear lucky pick to each member who fought it, its
        /// hit lucky pick to each who hit it. It is then no longer summoned; its damage list stays.
        /// </summary>
        void SettleBoss(GuildBoss boss)
        {
            BossRank rank = State.bossranks[boss.rank];
            foreach (int uid in boss.joins.Keys)
            {
                State.FindPlayer(uid)?.AddItem(rank.luckypick, 1);
            }
            foreach (BossDamage hit in boss.damages.Where(d => d.damage > 0))
            {
                State.FindPlayer(hit.uid)?.AddItem(rank.turnup, 1);
            }
            boss.rank = null;
            boss.endtime = ServerState.Now();
            boss.fighting.Clear();
        }

        /// <summary>
        /// The damage done to the family's boss by each member, highest first (WorldBossDamage).
        /// </summary>
        JObject GetGuildDamageList(Request req)
        {
            Guild guild = State.FindGuild(req.Player.guildId);
            if (guild == null)
            {
                return Result(0);
            }
            JObject answer = Result(1);
            answer["list"] = JArray.FromObject(guild.boss.damages.OrderByDescending(d => d.damage));
            return answer;
        }

        /// <summary>
        /// Back from the guild server to the game server.
        /// </summary>
        JObject LeaveGuild(Request req)
        {
            return Result(1);
        }

        /// <summary>
        /// The end of an attack on another family's flag that can be attacked, with the hero at
        /// index (id and time must match), whose hp is kept. A win (type 1) takes the flag down
        /// (isremoveflag 1) and books its reward for guild/attackflagreward. 0 otherwise.
        /// </summary>
        JObject AttackFlagEnd(Request req)
        {
            Player player = req.Player;
            int gid = req.Int("gid");
            int flagid = req.Int("flagid");
            FlagSite flag = State.flags.Find(f => f.gid == gid && f.id == flagid);
            JObject hero = PlayerHero(player, req.Int("index"), req["hid"], req["hts"]);
            if (flag == null || flag.canbattle != 1 || gid == player.guildId || hero == null)
            {
                return Result(0);
            }
            hero["hp"] = Math.Min(req.Int("hhp"), (int)hero["hp"]);
            bool win = req["type"] == "1";
            if (win)
            {
                State.flags.Remove(flag);
            }
            player.flagReward = win ? 1 : 0;
            JObject answer = Result(1);
            answer["isremoveflag"] = win ? 1 : 0;
            return answer;
        }

        /// <summary>
        /// The reward of the last flag attack, once: energy to the family's funds, contribution
        /// and honor to the player; nothing for a lost one. 0 when none is booked.
        /// </summary>
        JObject AttackFlagReward(Request req)
        {
            Player player = req.Player;
            if (player.flagReward < 0)
            {
                return Result(0);
            }
            int won = player.flagReward;
            player.flagReward = -1;
            Guild guild = State.FindGuild(player.guildId);
            if (guild != null)
            {
                guild.funds += FlagEnergy * won;
            }
            player.contribution += FlagContribution * won;
            player.AddItem(4, FlagHonor * won);
            JObject answer = Result(1);
            answer["reward"] = new JObject(new JProperty("energy", FlagEnergy * won), new JProperty("contribution", FlagContribution * won), new JProperty("honor", FlagHonor * won));
            return answer;
        }

        /// <summary>
        /// A summoned boss whose time has not ended; with alive, one with hp left as well.
        /// </summary>
        static bool BossAlive(GuildBoss boss, bool alive)
        {
            return boss.rank != null && boss.endtime > ServerState.Now() && (!alive || boss.hp > 0);
        }

        JObject BossInfo(GuildBoss boss)
        {
            BossRank rank = State.bossranks[boss.rank];
            return new JObject(new JProperty("bossid", rank.bossid), new JProperty("serialid", rank.serialid),
                new JProperty("type", int.Parse(boss.rank)), new JProperty("rankname", rank.rankname), new JProperty("hp", boss.hp));
        }

        /// <summary>
        /// The player's hero at the index when its id and time are those given, else null.
        /// </summary>
        static JObject PlayerHero(Player player, int index, string id, string ts)
        {
            if (index < 0 || index >= player.heros.Count)
            {
                return null;
            }
            JObject hero = player.heros[index];
            return (string)hero["id"] == id && (string)hero["ts"] == ts ? hero : null;
        }
    }

    /// <summary>
    /// A family boss rank that can be summoned (RankInfo): the FamilyBoss table's model id
    /// (bossid) and row (serialid), its hp and challenge time in minutes, its cost in family
    /// energy, the family flags it needs and its lucky pick rewards.
    /// </summary>
    public sealed class BossRank
    {
        public int bossid;
        public int serialid;
        public string rankname;
        public int hp;
        public int energycost;
        public int flagrequire;
        public int remaintitme;
        public int luckypick;
        public int turnup;
        public int consolation;
    }

    /// <summary>
    /// A family's boss: the highest rank killed, kills by rank, and the boss summoned last (its
    /// rank, null once settled, hp, the time it ends, joins by player, players in its fight, damage
    /// by player).
    /// </summary>
    public sealed class GuildBoss
    {
        public int currentrank;
        public Dictionary<string, int> kills = new Dictionary<string, int>();
        public string rank;
        public int hp;
        public long endtime;
        public Dictionary<int, int> joins = new Dictionary<int, int>();
        public HashSet<int> fighting = new HashSet<int>();
        public List<BossDamage> damages = new List<BossDamage>();

        public int Kills(string rank)
        {
            int count;
            kills.TryGetValue(rank, out count);
            return count;
        }
    }

    /// <summary>
    /// A player's damage to a family or world boss, as WorldBossDamage.
    /// </summary>
    public sealed class BossDamage
    {
        public int uid;
        public string nickName;
        public int damage;
    }
}
