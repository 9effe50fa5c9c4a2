// Stand-in for the game's servers: the player's heroes, eggs and lucky picks (hero/*, incubation/*,
// item/luckypick), as UI_Hero_Detail, IncubatorData and UI_UseLuckyPickDialog send and read them.
// Costs, evolutions, hatch pools and lucky-pick contents come from the game data the client ships
// (gamedata.json, copied beside the program).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    public sealed partial class GameServer
    {
        const int DustCode = 2;
        const int SpecialCandy = 1535;
        const int EvolveXp = 500;       // xp of an evolution

        static JObject Monster(int heroid)
        {
            return Rows("Monster").First(m => (int)m["1"] == heroid);
        }

        static int Candy(Player player, int code)
        {
            return code - 1401 < player.candies.Count ? player.candies[code - 1401] : 0;
        }

        /// <summary>
        /// The hero at the form's index, if its id and catch time (hid, hts) still match.
        /// </summary>
        static JObject FindHero(Request req)
        {
            int index = req.Int("index");
            List<JObject> heros = req.Player.heros;
            if (index < 0 || index >= heros.Count || (int)heros[index]["id"] != req.Int("hid") || (long)heros[index]["ts"] != long.Parse(req["hts"]))
            {
                return null;
            }
            return heros[index];
        }

        JObject HeroNickname(Request req)
        {
            JObject hero = FindHero(req);
            if (hero == null || string.IsNullOrEmpty(req["name"]))
            {
                return Error("Bad hero or name");
            }
            hero["name"] = req["name"];
            return Result(1);
        }

        /// <summary>
        /// Raises the hero count levels, up to twice the player's level. Each level costs the dust
        /// and candy of its MonsterLevel row; unvs special candy pays part of the candy, the hero's
        /// own candy the rest. Refused when any of them is short.
        /// </summary>
        JObject HeroUpgrade(Request req)
        {
            Player player = req.Player;
            JObject hero = FindHero(req);
            int count = req.Int("count");
            int unvs = req.Int("unvs");
            if (hero == null || count < 1 || unvs < 0)
            {
                return Error("Bad hero or count");
            }
            int lv = (int)hero["lv"];
            int candyid = (int)Monster((int)hero["id"])["5"];
            int dust = 0, candy = 0;
            foreach (JObject row in Rows("MonsterLevel").Where(r => (int)r["1"] >= lv && (int)r["1"] < lv + count))
            {
                dust += (int)row["2"];
                candy += (int)row["3"];
            }
            if (lv + count > player.level * 2 || dust > player.Item(DustCode) || unvs > Candy(player, SpecialCandy) ||
                candy - unvs > Candy(player, candyid) || unvs > candy)
            {
                return Error("Not enough dust or candy");
            }
            player.AddItem(DustCode, -dust);
            player.AddItem(candyid, unvs - candy);
            player.AddItem(SpecialCandy, -unvs);
            hero["lv"] = lv + count;

            JObject answer = Result(1);
            answer["index"] = req.Int("index");
            answer["level"] = lv + count;
            answer["candyid"] = candyid;
            answer["remains"] = Candy(player, candyid);
            answer["remainunvs"] = Candy(player, SpecialCandy);
            answer["stardust"] = player.Item(DustCode);
            return answer;
        }

        /// <summary>
        /// Turns the hero into its next form (one of the evolved ids of its Monster row) for its
        /// evolution candy and dust; the new form gets its first skills and enters the dex.
        /// </summary>
        JObject HeroEvolve(Request req)
        {
            Player player = req.Player;
            JObject hero = FindHero(req);
            if (hero == null)
            {
                return Error("Bad hero");
            }
            JObject monster = Monster((int)hero["id"]);
            string[] next = ((string)monster["8"]).Split(';', StringSplitOptions.RemoveEmptyEntries);
            int candyid = (int)monster["5"];
            if (next.Length == 0 || Candy(player, candyid) < (int)monster["6"] || player.Item(DustCode) < (int)monster["7"])
            {
                return Error("Cannot evolve");
            }
            player.AddItem(candyid, -(int)monster["6"]);
            player.AddItem(DustCode, -(int)monster["7"]);
            player.AddItem(1, EvolveXp);
            int heroid = int.Parse(next[Random.Next(next.Length)]);
            hero["id"] = heroid;
            hero["sk"] = FirstSkills(heroid);
            player.AddToDex(heroid);

            JObject answer = Result(1);
            answer["index"] = req.Int("index");
            answer["heroid"] = heroid;
            answer["candyid"] = candyid;
            answer["remains"] = Candy(player, candyid);
            answer["remainunvs"] = Candy(player, SpecialCandy);
            answer["getxp"] = EvolveXp;
            answer["sk"] = hero["sk"];
            return answer;
        }

        static JObject FirstSkills(int heroid)
        {
            JObject monster = Monster(heroid);
            return new JObject(
                new JProperty("bsid", int.Parse(((string)monster["19"]).Split(';')[0])),
                new JProperty("spid", int.Parse(((string)monster["20"]).Split(';')[0])));
        }

        static JArray Eggs(Player player)
        {
            return (JArray)player.extra["eggs"];
        }

        /// <summary>
        /// Puts the egg at index into a free incubator of the item id given; the incubation counts
        /// from now. -12 for a bad egg index, -16 for an egg already incubating.
        /// </summary>
        JObject IncubationStart(Request req)
        {
            Player player = req.Player;
            JArray eggs = Eggs(player);
            int index = req.Int("index");
            int incubator = req.Int("id");
            if (index < 0 || index >= eggs.Count)
            {
                return Result(-12);
            }
            if ((int)eggs[index]["incubatorid"] > 0)
            {
                return Result(-16);
            }
            if (eggs.Count(e => (int)e["incubatorid"] == incubator) >= player.Item(incubator))
            {
                return Error("No free incubator");
            }
            eggs[index]["incubatorid"] = incubator;
            eggs[index]["timestamp"] = ServerState.Now();

            JObject answer = Result(1);
            answer["index"] = index;
            answer["egg"] = eggs[index];
            return answer;
        }

        /// <summary>
        /// Breaks an incubating egg open before it hatches, with one egg-breaking item (item type
        /// 4): the egg gives a hero drawn from its hatch list. 2 when the egg has hatched already.
        /// </summary>
        JObject IncubationKnockEgg(Request req)
        {
            Player player = req.Player;
            JArray eggs = Eggs(player);
            int index = req.Int("index");
            if (index < 0 || index >= eggs.Count || (int)eggs[index]["incubatorid"] <= 0)
            {
                return Error("Bad egg index");
            }
            int eggid = (int)eggs[index]["id"];
            int minutes = (int)Rows("Item").First(i => (int)i["1"] == eggid)["2"];
            if (ServerState.Now() - (long)eggs[index]["timestamp"] >= minutes * 60000L)
            {
                return Result(2);
            }
            int hammer = (int)Rows("Item").First(i => (int)i["3"] == 4)["1"];
            if (player.Item(hammer) <= 0)
            {
                return Error("No egg-breaking item");
            }
            player.AddItem(hammer, -1);
            eggs.RemoveAt(index);
            JObject hero = NewHero((int)Draw(Rows("MonsterHatchList").Where(h => (int)h["1"] == eggid), "3")["2"]);
            player.heros.Add(hero);
            player.AddToDex((int)hero["id"]);

            JObject answer = Result(1);
            answer["index"] = index;
            answer["itemid"] = hammer;
            answer["amount"] = player.Item(hammer);
            answer["hero"] = hero;
            return answer;
        }

        /// <summary>
        /// A level 1 hero with random individual values and full HP (as HeroRepo counts it).
        /// </summary>
        JObject NewHero(int heroid)
        {
            JObject monster = Monster(heroid);
            int sta = Random.Next(16);
            double multiplier = (double)Rows("CPMultiplier").First(c => (int)c["1"] == 1)["2"];
            return new JObject(
                new JProperty("id", heroid),
                new JProperty("lv", 1),
                new JProperty("info", new JObject(new JProperty("sta", sta), new JProperty("atk", Random.Next(16)), new JProperty("def", Random.Next(16)))),
                new JProperty("hp", Math.Max(10, (int)Math.Floor(((int)monster["15"] + sta) * multiplier))),
                new JProperty("sk", FirstSkills(heroid)),
                new JProperty("ts", ServerState.Now()),
                new JProperty("guid", Guid.NewGuid().ToString("N")),
                new JProperty("gym", ""),
                new JProperty("name", ""),
                new JProperty("mf", "0"),
                new JProperty("flag", 0));
        }

        /// <summary>
        /// One row, drawn by the weight in the column given.
        /// </summary>
        JObject Draw(IEnumerable<JObject> rows, string weight)
        {
            List<JObject> list = rows.ToList();
            int roll = Random.Next(list.Sum(r => (int)r[weight]));
            foreach (JObject row in list)
            {
                roll -= (int)row[weight];
                if (roll < 0)
                {
                    return row;
                }
            }
            return list.Last();
        }

        /// <summary>
        /// Opens one lucky pick of the item id: one reward drawn from each of its groups, put in
        /// the bag.
        /// </summary>
        JObject LuckyPickOpen(Request req)
        {
            Player player = req.Player;
            int id = req.Int("id");
            int index = id - 10001;
            if (index < 0 || index >= player.luckypicks.Count || player.luckypicks[index] <= 0)
            {
                return Error("No such lucky pick");
            }
            player.luckypicks[index]--;
            JObject pick = Rows("LuckyPick").First(p => (int)p["1"] == id);
            JArray items = new JArray();
            for (int column = 3; column <= 12; column++)
            {
                string group = (string)pick[column.ToString()];
                if (string.IsNullOrEmpty(group))
                {
                    continue;
                }
                JObject reward = Draw(Rows("LuckyPickGroup").Where(g => (string)g["1"] == group), "6");
                player.AddItem((int)reward["4"], (int)reward["5"]);
                items.Add(new JObject(new JProperty("id", (int)reward["4"]), new JProperty("amount", (int)reward["5"])));
            }

            JObject answer = Result(1);
            answer["id"] = id;
            answer["items"] = items;
            return answer;
        }
    }
}
