// Stand-in for the game's servers: catching a wild hero or the world boss's (hero/meet, hero/hit)
// and the catch item (item/use), as CatchCore sends and reads them. Rates, stats and item kinds
// come from the game data (gamedata.json beside the program, the client's own).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    public sealed partial class GameServer
    {
        // Item kinds (ItemType): balls are thrown, the mating net gives the catch buff.
        const int ItemTypeBall = 1, ItemTypeMakeLove = 3;

        // What a catch gives besides the hero: xp, stardust and candies of the hero's family.
        const int CatchXp = 100, CatchStardust = 100, CatchCandy = 3;

        // How long the mating net's buff lasts, ms; while it lasts the catch rate is 1.5 times.
        const long CatchBuffTime = 1800000;

        // result of hero/hit: 1 caught (en_CatchState), 2 broke free.
        const int BrokeFree = 2;

        static JObject sGameData;

        // The hero each wild hero will be once caught, fixed when it is first met: by unit id.
        readonly Dictionary<string, JObject> mMetHeroes = new Dictionary<string, JObject>();

        // When each player's catch buff ends, ms: by player id.
        readonly Dictionary<int, long> mCatchBuffs = new Dictionary<int, long>();

        /// <summary>
        /// The draws of the catches and of the met heroes' levels and stats.
        /// </summary>
        public Random Random { get; set; } = new Random();

        static JObject GameData
        {
            get
            {
                if (sGameData == null)
                {
                    string dir = Path.GetDirectoryName(typeof(GameServer).Assembly.Location);
                    sGameData = JObject.Parse(File.ReadAllText(Path.Combine(dir, "gamedata.json")));
                }
                return sGameData;
            }
        }

        // A table's row whose column "1" (the item or level id) is the value, or null.
        static JObject Row(string table, int id)
        {
            return (JObject)GameData[table].Children<JProperty>().Select(p => p.Value).FirstOrDefault(v => (int)v["1"] == id);
        }

        static float CpMultiplier(int lv)
        {
            JToken row = Row("CPMultiplier", lv);
            return row == null ? 1f : (float)row["2"];
        }

        /// <summary>
        /// The wild hero of this unit, or the world boss's hero while the player's catch chance of its
        /// unit (wbunitid) lasts.
        /// </summary>
        WildHero FindWild(Player player, string unitid)
        {
            WorldBossSite boss = State.worldbosses.Find(w => w.unitid == unitid);
            if (boss != null && player.extra.ContainsKey("wbunitid") && (string)player.extra["wbunitid"] == unitid &&
                (long)player.extra["wbcatchtimestamp"] > ServerState.Now())
            {
                return new WildHero() { unitId = unitid, id = boss.bossid, lat = boss.lat, lng = boss.lng };
            }
            return State.heroes.Find(h => h.unitId == unitid);
        }

        /// <summary>
        /// MeetHeroResult of a wild hero within sight of the player: its id, level and CP. Its level
        /// (1 to the player's) and stats are drawn when it is first met and kept until it is caught.
        /// </summary>
        JObject MeetHero(Request req)
        {
            Player player = req.Player;
            WildHero wild = FindWild(player, req["unitid"]);
            if (wild == null || Distance(player.lat, player.lng, wild.lat, wild.lng) > SightRange)
            {
                return Result(0);
            }
            JObject hero;
            if (!mMetHeroes.TryGetValue(wild.unitId, out hero))
            {
                hero = NewHero(wild.id, player);
                mMetHeroes[wild.unitId] = hero;
            }
            JObject answer = Result(1);
            answer["id"] = wild.id;
            answer["lv"] = hero["lv"];
            answer["cp"] = Cp(hero);
            return answer;
        }

        /// <summary>
        /// A ball hits the met hero: the ball is used up and the hero is caught when a draw falls
        /// below its catch rate (the game data's rate for its level, raised by the ball and the
        /// buff). A catch moves it to the player's heroes and dex, off the map, with xp (and the
        /// throw's bonus, score × 10, that the client adds), stardust and candies (HitHeroResult);
        /// else it broke free. Result 0 when the hero was not met or
        /// no such ball is left; itemid and remnants always give the ball's count.
        /// </summary>
        JObject HitHero(Request req)
        {
            Player player = req.Player;
            int itemid = req.Int("itemid");
            string unitid = req["unitid"];
            JToken item = Row("Item", itemid);
            WildHero wild = FindWild(player, unitid);
            JObject hero;
            JObject answer;
            if (wild == null || !mMetHeroes.TryGetValue(unitid, out hero) || item == null || (int)item["3"] != ItemTypeBall || player.Item(itemid) <= 0)
            {
                answer = Result(0);
            }
            else
            {
                player.AddItem(itemid, -1);
                if (Random.NextDouble() < CatchRate(player, hero, itemid))
                {
                    State.heroes.Remove(wild);
                    player.extra.Remove("wbunitid");
                    player.extra.Remove("wbcatchtimestamp");
                    mMetHeroes.Remove(unitid);
                    hero["ts"] = ServerState.Now();
                    player.heros.Add(hero);
                    player.AddToDex(wild.id);
                    player.AddItem(1, CatchXp + req.Int("score") * 10);
                    player.AddItem(DustCode, CatchStardust);
                    player.AddItem((int)Row("Monster", wild.id)["5"], CatchCandy);
                    answer = Result(1);
                    answer["getxp"] = CatchXp.ToString();
                    answer["stardust"] = CatchStardust.ToString();
                    answer["candy"] = CatchCandy.ToString();
                    answer["hero"] = hero;
                }
                else
                {
                    answer = Result(BrokeFree);
                }
            }
            answer["itemid"] = itemid;
            answer["remnants"] = player.Item(itemid);
            return answer;
        }

        /// <summary>
        /// The mating net (UseItem): one is used and the catch buff lasts until timestamp. Result 0
        /// for another item or none left.
        /// </summary>
        JObject UseItem(Request req)
        {
            Player player = req.Player;
            int itemid = req.Int("itemid");
            JToken item = Row("Item", itemid);
            if (item == null || (int)item["3"] != ItemTypeMakeLove || player.Item(itemid) <= 0)
            {
                return Result(0);
            }
            player.AddItem(itemid, -1);
            long end = ServerState.Now() + CatchBuffTime;
            mCatchBuffs[player.id] = end;
            JObject answer = Result(1);
            answer["id"] = itemid;
            answer["timestamp"] = end;
            return answer;
        }

        /// <summary>
        /// The hero's rate times its level band's (CatchRate "min-max"); the cannons 28, 29 and 30
        /// raise it as 1.6x - x²/2, 2.1x - x² and 2.6x - x²; the buff multiplies by 1.5.
        /// </summary>
        float CatchRate(Player player, JObject hero, int itemid)
        {
            int lv = (int)hero["lv"];
            float x = (float)Row("Monster", (int)hero["id"])["10"];
            foreach (JProperty band in GameData["CatchRate"].Children<JProperty>())
            {
                string[] range = ((string)band.Value["1"]).Split('-');
                if (lv >= int.Parse(range[0]) && lv <= int.Parse(range[range.Length - 1]))
                {
                    x *= (float)band.Value["2"];
                    break;
                }
            }
            float rate = itemid == 28 ? 1.6f * x - x * x / 2 : itemid == 29 ? 2.1f * x - x * x : itemid == 30 ? 2.6f * x - x * x : x;
            long buff;
            if (mCatchBuffs.TryGetValue(player.id, out buff) && buff > ServerState.Now())
            {
                rate *= 1.5f;
            }
            return rate;
        }

        /// <summary>
        /// A hero (HeroStats) of this id with its level (1 to the player's) and stats of 0 to 15
        /// drawn, full hp and one basic and one special skill of its lists.
        /// </summary>
        JObject NewHero(int id, Player player)
        {
            int lv = Random.Next(1, player.level + 1);
            JToken data = Row("Monster", id);
            int sta = Random.Next(16), atk = Random.Next(16), def = Random.Next(16);
            string[] basic = ((string)data["19"]).Split(';');
            string[] special = ((string)data["20"]).Split(';');
            JObject hero = new JObject();
            hero["id"] = id;
            hero["lv"] = lv;
            hero["info"] = new JObject(new JProperty("sta", sta), new JProperty("atk", atk), new JProperty("def", def));
            hero["hp"] = MaxHp(hero);
            hero["sk"] = new JObject(new JProperty("bsid", int.Parse(basic[Random.Next(basic.Length)])),
                new JProperty("spid", int.Parse(special[Random.Next(special.Length)])));
            hero["ts"] = 0;
            hero["guid"] = "h-" + Guid.NewGuid().ToString("N");
            hero["gym"] = "";
            hero["name"] = "";
            hero["mf"] = "0";
            hero["flag"] = 0;
            return hero;
        }

        /// <summary>
        /// Full hp as the client counts it (HeroRepo.CalculateHeroMaxHP).
        /// </summary>
        static int MaxHp(JObject hero)
        {
            int sta = (int)Row("Monster", (int)hero["id"])["15"] + (int)hero["info"]["sta"];
            return Math.Max(10, (int)Math.Floor(sta * CpMultiplier((int)hero["lv"])));
        }

        /// <summary>
        /// CP as the client counts it (HeroRepo.CalculateHeroCP).
        /// </summary>
        static int Cp(JObject hero)
        {
            JToken data = Row("Monster", (int)hero["id"]);
            JToken info = hero["info"];
            float m = CpMultiplier((int)hero["lv"]);
            double cp = ((int)data["13"] + (int)info["atk"]) * Math.Sqrt((int)data["14"] + (int)info["def"]) *
                Math.Sqrt((int)data["15"] + (int)info["sta"]) * m * m / 10.0;
            return Math.Max(10, (int)Math.Floor(cp));
        }
    }
}
