// Stand-in for the game's servers: the player's followers (follower/*, as UI_Follower_Detail,
// UI_Follower_Gacha and UI_Follower_PetPick read them). The follower bag is kept as the client's
// FollowerInventory; levels, item types, wardrobe pieces and bag items come from the client's game
// data (gamedata.json, copied beside the program).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    /// <summary>
    /// Follower rules of the state: draw costs, the free draw's interval (ms), the exp fruit a
    /// drawn piece already owned turns into, and an explore's exp and bag items per hour.
    /// </summary>
    public sealed class FollowerRules
    {
        public int onetimes;
        public int tentimes;
        public long freeinterval;
        public int duplicate;
        public int searchexp;
        public int searchitems;
    }

    public sealed partial class GameServer
    {
        // Avatar slots and the item type each takes (Zallevex.Common.ItemType).
        static readonly Dictionary<string, int> AvatarSlots = new Dictionary<string, int>
        {
            { "hair", 5 }, { "face", 6 }, { "body", 7 }, { "back", 8 }, { "eye", 9 },
            { "eyecolor", 10 }, { "haircolor", 11 }, { "bodycolor", 12 }, { "background", 13 },
        };

        static IEnumerable<JObject> Rows(string table)
        {
            return ((JObject)GameData[table]).Properties().Select(p => (JObject)p.Value);
        }

        static int ExpItemId()
        {
            return int.Parse((string)Rows("CommonSettings").First(r => (string)r["1"] == "follower_expitemid")["2"]);
        }

        // Cumulative exp that ends the level; 0 past the table.
        static int ExpByLv(int lv)
        {
            JObject row = Row("FollowerExp", lv);
            return row == null ? 0 : (int)row["2"];
        }

        static int MaxExp()
        {
            return ExpByLv(Rows("FollowerExp").Count() - 1);
        }

        // The follower the request's id names, or null.
        JObject Follower(Request req)
        {
            return req.Player.followerInventory["followers"][req.Int("id").ToString()] as JObject;
        }

        /// <summary>
        /// The wardrobe lists that hold a piece: the shared one for eye, colours and background,
        /// else those of every follower it fits (followerid 0 fits all), or of the one follower asked
        /// for. None for body colour or an item that is no piece.
        /// </summary>
        static List<JArray> PieceLists(JObject inventory, int itemId, string followerId = null)
        {
            List<JArray> lists = new List<JArray>();
            JObject item = Row("Item", itemId);
            JObject detail = Row("FollowerItemDetail", itemId);
            if (item == null || detail == null)
            {
                return lists;
            }
            string slot = AvatarSlots.First(s => s.Value == (int)item["3"]).Key;
            if (slot == "hair" || slot == "face" || slot == "body" || slot == "back")
            {
                foreach (JProperty f in ((JObject)inventory["followers"]).Properties())
                {
                    if (((int)detail["2"] <= 0 || (int)detail["2"] == int.Parse(f.Name)) && (followerId == null || followerId == f.Name))
                    {
                        lists.Add((JArray)f.Value["wardrobe"][slot]);
                    }
                }
            }
            else if (slot != "bodycolor")
            {
                lists.Add((JArray)(inventory["wardrobe"][slot] ?? (inventory["wardrobe"][slot] = new JArray())));
            }
            return lists;
        }

        static bool Owned(JArray list, int index)
        {
            return index < 0 || (index < list.Count && (int)list[index] == 1);
        }

        /// <summary>
        /// Takes the price from the coins, the rest from the diamonds; false if both fall short.
        /// </summary>
        static bool Pay(Player player, int price)
        {
            if (player.Item(0) + player.Item(Diamond) < price)
            {
                return false;
            }
            int fromCoin = Math.Min(player.Item(0), price);
            player.AddItem(0, -fromCoin);
            player.AddItem(Diamond, fromCoin - price);
            return true;
        }

        /// <summary>
        /// Sets the slots the client changed; each value is 0 (the follower's default) or a piece of
        /// that slot's type that the player owns (any body colour).
        /// </summary>
        JObject ChangeAvatar(Request req)
        {
            JObject follower = Follower(req);
            JObject avatar = JObject.Parse(req["avatar"]);
            if (follower == null)
            {
                return Result(0);
            }
            foreach (JProperty slot in avatar.Properties())
            {
                int itemId = (int)slot.Value;
                JObject item = Row("Item", itemId);
                int type;
                if (!AvatarSlots.TryGetValue(slot.Name, out type) || (itemId != 0 && (item == null || (int)item["3"] != type)))
                {
                    return Result(0);
                }
                JObject detail = Row("FollowerItemDetail", itemId);
                if (itemId != 0 && PieceLists(req.Player.followerInventory, itemId, req["id"]).Any(l => !Owned(l, (int)detail["4"])))
                {
                    return Result(0);
                }
            }
            foreach (JProperty slot in avatar.Properties())
            {
                follower["avatar"][slot.Name] = slot.Value;
            }
            JObject answer = Result(1);
            answer["id"] = follower["id"];
            answer["avatar"] = follower["avatar"].DeepClone();
            return answer;
        }

        /// <summary>
        /// The follower shown on the map in place of the avatar; 0 shows the avatar again.
        /// </summary>
        JObject ChangeFollowerId(Request req)
        {
            int id = req.Int("id");
            if (id != 0 && Follower(req) == null)
            {
                return Result(0);
            }
            req.Player.followerInventory["replaceid"] = id;
            JObject answer = Result(1);
            answer["id"] = id;
            return answer;
        }

        /// <summary>
        /// Feeds count exp fruits: each gives its item's exp, up to the top level's exp. The level
        /// is raised by follower/uplevel.
        /// </summary>
        JObject UseExpItem(Request req)
        {
            JObject follower = Follower(req);
            JObject inventory = req.Player.followerInventory;
            int count = req.Int("count");
            if (follower == null || count < 1 || count > (int)inventory["expitem"])
            {
                return Result(0);
            }
            inventory["expitem"] = (int)inventory["expitem"] - count;
            follower["exp"] = Math.Min(MaxExp(), (int)follower["exp"] + count * (int)Row("Item", ExpItemId())["2"]);
            JObject answer = Result(1);
            answer["id"] = follower["id"];
            answer["exp"] = follower["exp"];
            answer["lv"] = follower["lv"];
            answer["expitem"] = inventory["expitem"];
            return answer;
        }

        /// <summary>
        /// Raises the level past every level whose exp the follower has reached; 0 if none.
        /// </summary>
        JObject UpLevel(Request req)
        {
            JObject follower = Follower(req);
            if (follower == null)
            {
                return Result(0);
            }
            int lv = (int)follower["lv"];
            while (ExpByLv(lv) > 0 && (int)follower["exp"] >= ExpByLv(lv))
            {
                lv++;
            }
            if (lv == (int)follower["lv"])
            {
                return Result(0);
            }
            follower["lv"] = lv;
            JObject answer = Result(1);
            answer["id"] = follower["id"];
            answer["lv"] = lv;
            return answer;
        }

        /// <summary>
        /// Sends an idle follower away for hour hours (searchmin, then every searchinterval, up to
        /// searchmax); paying ceil(searchcostbase * hour) doubles its rewards. 2 while it is busy,
        /// 3 when the money falls short.
        /// </summary>
        JObject StartSearch(Request req)
        {
            Player player = req.Player;
            JObject follower = Follower(req);
            int hour = req.Int("hour");
            bool pay = req["pay"] == "1";
            int min = player.extra.ContainsKey("searchmin") ? (int)player.extra["searchmin"] : 1;
            if (follower == null || hour < min || hour > player.searchmax || (hour - min) % player.searchinterval != 0)
            {
                return Result(0);
            }
            if ((int)follower["action"]["type"] != 0)
            {
                return Result(2);
            }
            if (pay && !Pay(player, (int)Math.Ceiling(player.searchcostbase * hour)))
            {
                return Result(3);
            }
            follower["action"] = new JObject(
                new JProperty("type", 2),
                new JProperty("time", ServerState.Now() + hour * 3600000L),
                new JProperty("data", pay ? hour * 2 : hour));
            JObject answer = Result(1);
            answer["id"] = follower["id"];
            answer["action"] = follower["action"].DeepClone();
            if (pay)
            {
                answer["coin"] = player.Item(0);
                answer["diamond"] = player.Item(Diamond);
            }
            return answer;
        }

        /// <summary>
        /// Brings back a follower whose explore is over: exp and bag items drawn from the game
        /// data's bag items, by the explore's reward hours. 2 when it is not back yet, 3 when the
        /// bag is full.
        /// </summary>
        JObject EndSearch(Request req)
        {
            Player player = req.Player;
            JObject follower = Follower(req);
            if (follower == null)
            {
                return Result(0);
            }
            JToken action = follower["action"];
            if ((int)action["type"] != 2 || (long)action["time"] > ServerState.Now())
            {
                return Result(2);
            }
            if (player.items.Skip(11).Sum() >= player.itemmax)
            {
                return Result(3);
            }
            FollowerRules rules = State.follower;
            int hours = (int)action["data"];
            List<int> pool = Rows("Item")
                .Where(r => (int)r["1"] >= 11 && (int)r["1"] <= 100 && (bool)r["14"])
                .Select(r => (int)r["1"]).ToList();
            JArray items = new JArray();
            for (int i = 0; i < hours * rules.searchitems; i++)
            {
                int id = pool[Random.Next(pool.Count)];
                player.AddItem(id, 1);
                JObject given = items.Values<JObject>().FirstOrDefault(it => (int)it["id"] == id);
                if (given == null)
                {
                    items.Add(new JObject(new JProperty("id", id), new JProperty("amount", 1)));
                }
                else
                {
                    given["amount"] = (int)given["amount"] + 1;
                }
            }
            follower["exp"] = Math.Min(MaxExp(), (int)follower["exp"] + hours * rules.searchexp);
            follower["action"] = new JObject(new JProperty("type", 0), new JProperty("time", 0), new JProperty("data", 0));
            JObject answer = Result(1);
            answer["id"] = follower["id"];
            answer["exp"] = follower["exp"];
            answer["items"] = items;
            return answer;
        }

        JObject GetGachaInfo(Request req)
        {
            JObject answer = Result(1);
            answer["freeStamp"] = req.Player.followerfree;
            answer["costInfo"] = new JObject(new JProperty("onetimes", State.follower.onetimes), new JProperty("tentimes", State.follower.tentimes));
            return answer;
        }

        /// <summary>
        /// One draw: free once the free time has come (which starts it again), else for the single
        /// price; 2 when the money falls short.
        /// </summary>
        JObject SingleGacha(Request req)
        {
            Player player = req.Player;
            bool free = player.followerfree <= ServerState.Now();
            if (!free && !Pay(player, State.follower.onetimes))
            {
                return Result(2);
            }
            JObject answer = Result(1);
            if (free)
            {
                player.followerfree = ServerState.Now() + State.follower.freeinterval;
                answer["freeStamp"] = player.followerfree;
            }
            answer["gacha"] = Draw(player);
            answer["aftermoney"] = player.Item(0);
            answer["aftercoin"] = player.Item(Diamond);
            return answer;
        }

        JObject TenTimesGacha(Request req)
        {
            Player player = req.Player;
            if (!Pay(player, State.follower.tentimes))
            {
                return Result(2);
            }
            JObject answer = Result(1);
            answer["gacha"] = new JArray(Enumerable.Range(0, 10).Select(i => Draw(player)));
            answer["aftermoney"] = player.Item(0);
            answer["aftercoin"] = player.Item(Diamond);
            return answer;
        }

        /// <summary>
        /// Draws one wardrobe piece of the game data and puts it in the follower bag; a piece
        /// owned already comes as exp fruits instead (realId, realAmount).
        /// </summary>
        JObject Draw(Player player)
        {
            JObject inventory = player.followerInventory;
            List<JObject> pool = Rows("FollowerItemDetail").ToList();
            JObject detail = pool[Random.Next(pool.Count)];
            int id = (int)detail["1"];
            int index = (int)detail["4"];
            List<JArray> lists = PieceLists(inventory, id);
            int realId = id;
            int realAmount = 1;
            if (lists.All(l => Owned(l, index)))
            {
                realId = ExpItemId();
                realAmount = State.follower.duplicate;
                inventory["expitem"] = (int)inventory["expitem"] + realAmount;
            }
            foreach (JArray list in lists)
            {
                while (list.Count <= index)
                {
                    list.Add(0);
                }
                list[index] = 1;
            }
            return new JObject(new JProperty("id", id), new JProperty("amount", 1),
                new JProperty("realId", realId), new JProperty("realAmount", realAmount));
        }
    }
}
