// Stand-in for the game's servers: the gym's trading market (gym/ah*) and the sale check
// (users/checksell), as UI_Trading, UI_TradingListData, UI_MyGym and PlayerGhost send and read them.
// A gym's market holds listings {idx, seller, hero, diamond, pw}; the seller's records.trading
// holds its one listing {hero, diamond, pw, gymid, timestamp, sold} until the sale is checked.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    public sealed partial class GameServer
    {
        /// <summary>
        /// The market of the gym the player is in (AuctionHero rows); 0 in any other.
        /// </summary>
        JObject GetMarket(Request req)
        {
            GymSite gym = GymIn(req);
            if (gym == null)
            {
                return Result(0);
            }
            JObject answer = Result(1);
            answer["list"] = new JArray(gym.market.Select(l =>
            {
                JObject hero = (JObject)l["hero"];
                JObject info = (JObject)hero["info"];
                int sum = (int)info["sta"] + (int)info["atk"] + (int)info["def"];
                return new JObject(
                    new JProperty("idx", l["idx"]),
                    new JProperty("id", hero["id"]),
                    new JProperty("cp", Cp(hero)),
                    new JProperty("iv", 100 * sum / 45 / 100f),
                    new JProperty("diamond", l["diamond"]),
                    new JProperty("pw", string.IsNullOrEmpty((string)l["pw"]) ? "" : "*"));
            }));
            return answer;
        }

        /// <summary>
        /// The listed hero of row idx (TradingHeroDetailInfo); 0 when it is gone.
        /// </summary>
        JObject GetMarketHero(Request req)
        {
            GymSite gym = GymIn(req);
            int idx = req.Int("idx");
            JObject listing = gym == null ? null : gym.market.Find(l => (int)l["idx"] == idx);
            if (listing == null)
            {
                return Result(0);
            }
            JObject answer = Result(1);
            answer["hero"] = listing["hero"].DeepClone();
            return answer;
        }

        /// <summary>
        /// Buys the hero named by guid: 0 when it is gone, 2 wrong password, 3 too few diamonds,
        /// 4 the player's own, 5 hero bag full. The seller is paid when its sale is checked.
        /// </summary>
        JObject BuyHero(Request req)
        {
            Player player = req.Player;
            GymSite gym = GymIn(req);
            string guid = req["guid"];
            JObject listing = gym == null ? null : gym.market.Find(l => (string)l["hero"]["guid"] == guid);
            if (listing == null)
            {
                return Result(0);
            }
            int price = (int)listing["diamond"];
            if ((string)listing["pw"] != (req["pw"] ?? ""))
            {
                return Result(2);
            }
            if (player.Item(Diamond) < price)
            {
                return Result(3);
            }
            if ((int)listing["seller"] == player.id)
            {
                return Result(4);
            }
            if (player.heros.Count + player.invokecount >= player.heromax)
            {
                return Result(5);
            }
            gym.market.Remove(listing);
            JObject hero = (JObject)listing["hero"];
            player.heros.Add(hero);
            player.AddItem(Diamond, -price);
            Player seller = State.FindPlayer((int)listing["seller"]);
            if (seller != null && seller.records.trading != null)
            {
                seller.records.trading["sold"] = 1;
            }
            JObject answer = Result(1);
            answer["hero"] = hero.DeepClone();
            answer["diamond"] = player.Item(Diamond);
            return answer;
        }

        /// <summary>
        /// Lists hero hidx (hid, hts must still name it) for diamond: 0 bad price or gym,
        /// 2 too few diamonds for the fee (ahbase, plus ahpw with a password), 3 not that hero or
        /// one in a gym or flag, 5 a listing already up, 7 a dead hero.
        /// </summary>
        JObject UploadHero(Request req)
        {
            Player player = req.Player;
            GymSite gym = GymIn(req);
            int index = req.Int("hidx");
            int price = req.Int("diamond");
            string pw = req["pw"] ?? "";
            if (gym == null || price <= 0)
            {
                return Result(0);
            }
            JObject hero = index >= 0 && index < player.heros.Count ? player.heros[index] : null;
            if (hero == null || (string)hero["id"] != req["hid"] || (string)hero["ts"] != req["hts"] ||
                !string.IsNullOrEmpty((string)hero["gym"]) || (int)hero["flag"] != 0)
            {
                return Result(3);
            }
            if (player.records.trading != null)
            {
                return Result(5);
            }
            if ((int)hero["hp"] <= 0)
            {
                return Result(7);
            }
            int fee = (int)player.extra["ahbase"] + (pw.Length > 0 ? (int)player.extra["ahpw"] : 0);
            if (player.Item(Diamond) < fee)
            {
                return Result(2);
            }
            player.AddItem(Diamond, -fee);
            player.heros.RemoveAt(index);
            int idx = gym.market.Count == 0 ? 1 : gym.market.Max(l => (int)l["idx"]) + 1;
            gym.market.Add(new JObject(new JProperty("idx", idx), new JProperty("seller", player.id),
                new JProperty("hero", hero), new JProperty("diamond", price), new JProperty("pw", pw)));
            player.records.trading = new JObject(new JProperty("hero", hero.DeepClone()), new JProperty("diamond", price),
                new JProperty("pw", pw), new JProperty("gymid", gym.id), new JProperty("timestamp", ServerState.Now()),
                new JProperty("sold", 0));
            return TradingAnswer(player);
        }

        /// <summary>
        /// Takes the player's unsold listing in this gym off the market and gives the hero back; 0
        /// when there is none, 2 within 24 hours of its listing.
        /// </summary>
        JObject TakeBackHero(Request req)
        {
            Player player = req.Player;
            GymSite gym = GymIn(req);
            JObject listing = gym == null ? null : gym.market.Find(l => (int)l["seller"] == player.id);
            if (listing == null)
            {
                return Result(0);
            }
            if (ServerState.Now() - (long)player.records.trading["timestamp"] < TradingHold)
            {
                return Result(2);
            }
            gym.market.Remove(listing);
            player.heros.Add((JObject)listing["hero"]);
            player.records.trading = null;
            return TradingAnswer(player);
        }

        /// <summary>
        /// The minute poll: 1 once the player's listing is sold, paying its price; 0 while it is up.
        /// </summary>
        JObject CheckSell(Request req)
        {
            Player player = req.Player;
            JObject trading = player.records.trading;
            if (trading == null || (int)trading["sold"] == 0)
            {
                return Result(0);
            }
            player.AddItem(Diamond, (int)trading["diamond"]);
            player.records.trading = null;
            JObject answer = TradingAnswer(player);
            answer["coin"] = 0;
            return answer;
        }

        const int Diamond = 3;

        // How long a listing stays up before it can be taken back, ms.
        const long TradingHold = 86400000;

        static JObject TradingAnswer(Player player)
        {
            JObject answer = Result(1);
            answer["diamond"] = player.Item(Diamond);
            answer["invokecount"] = player.invokecount;
            return answer;
        }

        /// <summary>
        /// The gym of the request's gymid when the player has entered it, else null.
        /// </summary>
        GymSite GymIn(Request req)
        {
            int gymid = req.Int("gymid");
            return req.Player.gymIn == gymid ? State.FindGym(gymid) : null;
        }
    }
}
