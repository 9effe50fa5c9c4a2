// Stand-in for the game's servers: the world boss (worldboss/getalive, startfight, update,
// getdamagelist, healhero), as UI_WorldBoss and CatchCore send and read them. The boss of each
// position (a WorldBossSite of the state, by its pos) keeps its hp and the damage each player dealt;
// when it falls, the players ranked within its catch count get the catch chance of its unit.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    public sealed partial class GameServer
    {
        // Seconds between the fight's damage reports (WorldBossStartFight.updinterval).
        const int BossUpdateInterval = 2;

        // How long the catch chance lasts after the boss falls, ms.
        const long BossCatchTime = 600000;

        // The resurrection items (WorldBossFightWindow's ids).
        static readonly int[] ResurrectionItems = { 19, 20 };

        // result of worldboss/startfight: 3 the position is not the schedule's, 4 out of its time.
        const int BossPosError = 3, BossOutTime = 4;

        // Item kind (ItemType) of the potions.
        const int ItemTypePotion = 2;

        /// <summary>
        /// The boss of the schedule (its scheduleid) at the position (its enterid), or null.
        /// </summary>
        WorldBossSite BossSite(Request req, out JToken schedule)
        {
            int scheduleid = req.Int("scheduleid");
            schedule = GameData["WorldBoss"].Children<JProperty>().Select(p => p.Value).FirstOrDefault(v => (int)v["2"] == scheduleid);
            int pos = req.Int("pos");
            return schedule == null ? null : State.worldbosses.Find(w => w.pos == pos && w.pos > 0);
        }

        /// <summary>
        /// WorldBossGetAlive: alive 1 while the boss has hp, 0 once it fell; result 0 for an unknown
        /// schedule or position.
        /// </summary>
        JObject GetAlive(Request req)
        {
            JToken schedule;
            WorldBossSite site = BossSite(req, out schedule);
            if (site == null)
            {
                return Result(0);
            }
            JObject answer = Result(1);
            answer["alive"] = site.hp > 0 ? 1 : 0;
            return answer;
        }

        /// <summary>
        /// WorldBossStartFight: the boss's hp and the report interval, while the schedule runs
        /// (its day of the month, from its start to its stop) at one of its positions and the boss
        /// stands; else 4 (out of time), 3 (not its position) or 0.
        /// </summary>
        JObject StartFight(Request req)
        {
            JToken schedule;
            WorldBossSite site = BossSite(req, out schedule);
            if (site == null)
            {
                return Result(0);
            }
            DateTime now = DateTime.Now;
            TimeSpan start = new TimeSpan((int)schedule["5"], (int)schedule["6"], 0), stop = new TimeSpan((int)schedule["7"], (int)schedule["8"], 0);
            if ((int)schedule["4"] != now.Day || now.TimeOfDay < start || now.TimeOfDay >= stop)
            {
                return Result(BossOutTime);
            }
            if (!((string)schedule["12"]).Split(';').Contains(site.pos.ToString()))
            {
                return Result(BossPosError);
            }
            if (site.hp <= 0)
            {
                return Result(0);
            }
            JObject answer = Result(1);
            answer["bossinfo"] = new JObject(new JProperty("hp", site.hp));
            answer["updinterval"] = BossUpdateInterval;
            return answer;
        }

        /// <summary>
        /// WorldBossBattleUpdate: the player's damage since the last report is booked and taken off
        /// the boss; the answer is its hp after everyone's hits. The report that fells it gives the
        /// catch chance.
        /// </summary>
        JObject BossUpdate(Request req)
        {
            JToken schedule;
            WorldBossSite site = BossSite(req, out schedule);
            int damage = req.Int("damage");
            if (site == null || damage < 0)
            {
                return Result(0);
            }
            if (site.hp > 0 && damage > 0)
            {
                damage = Math.Min(damage, site.hp);
                BossDamage row = site.damages.Find(d => d.uid == req.Player.id);
                if (row == null)
                {
                    row = new BossDamage() { uid = req.Player.id, nickName = req.Player.nickname };
                    site.damages.Add(row);
                }
                row.damage += damage;
                site.hp -= damage;
                if (site.hp == 0)
                {
                    BossFell(site);
                }
            }
            JObject answer = Result(1);
            answer["bossinfo"] = new JObject(new JProperty("hp", site.hp));
            return answer;
        }

        /// <summary>
        /// The players ranked within the boss's catch count (WorldBossStats) may catch its unit
        /// until wbcatchtimestamp (PlayerInfo.wbunitid, wbcatchtimestamp).
        /// </summary>
        void BossFell(WorldBossSite site)
        {
            JToken stats = GameData["WorldBossStats"].Children<JProperty>().Select(p => p.Value).First(v => (int)v["1"] == site.bossid);
            foreach (BossDamage row in site.damages.OrderByDescending(d => d.damage).Take((int)stats["9"]))
            {
                Player player = State.FindPlayer(row.uid);
                player.extra["wbunitid"] = site.unitid;
                player.extra["wbcatchtimestamp"] = ServerState.Now() + BossCatchTime;
            }
        }

        /// <summary>
        /// WorldBossDamageList: the players' damage to the boss, highest first, and the player's own
        /// (selfdmg, empty when it dealt none).
        /// </summary>
        JObject GetDamageList(Request req)
        {
            JToken schedule;
            WorldBossSite site = BossSite(req, out schedule);
            if (site == null)
            {
                return Result(0);
            }
            BossDamage self = site.damages.Find(d => d.uid == req.Player.id);
            JObject answer = Result(1);
            answer["list"] = JArray.FromObject(site.damages.OrderByDescending(d => d.damage));
            answer["selfdmg"] = self == null ? "" : self.damage.ToString();
            answer["scheduleId"] = req.Int("scheduleid");
            answer["timestamp"] = ServerState.Now() / 1000;
            return answer;
        }

        /// <summary>
        /// HealItem: a potion or a resurrection item on the hero at index; the item is used up and
        /// the hero is at its full hp. Result 0 for another item, none left or no such hero.
        /// </summary>
        JObject HealHero(Request req)
        {
            Player player = req.Player;
            int itemid = req.Int("itemid");
            int index = req.Int("index");
            JToken item = Row("Item", itemid);
            bool heals = ResurrectionItems.Contains(itemid) || (item != null && (int)item["3"] == ItemTypePotion);
            if (!heals || player.Item(itemid) <= 0 || index < 0 || index >= player.heros.Count)
            {
                return Result(0);
            }
            player.AddItem(itemid, -1);
            JObject hero = player.heros[index];
            hero["hp"] = MaxHp(hero);
            JObject answer = Result(1);
            answer["id"] = itemid;
            answer["idx"] = index;
            answer["hp"] = hero["hp"];
            return answer;
        }
    }
}
