// Stand-in for the game's servers: the map around a position (map/getobjects, as EntitySystem's
// Spawn* take it) and the stop window's routes (stop/*, as UI_Stop reads them).
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    public sealed partial class GameServer
    {
        // Entities farther than this from the position are not sent.
        const double SightRange = 300;

        // A stop gives its visit reward once in this time (StopGhost and PlayerGhost count the same).
        const long StopCooldown = 300000;

        // How far past a stop's interactive distance a visit still counts (GPS drift).
        const double NearSlack = 10;

        /// <summary>
        /// Stops (Stop), lures (Lure), gyms (Gym), their guards (GymState), wild heroes (SpawnHero),
        /// guild flags (GuildFlag), guild fields (GuildMainFlag) and world bosses (SpawnWorldBoss)
        /// within 300 m of lat, lng; the position is kept as the player's.
        /// </summary>
        JObject GetObjects(Request req)
        {
            double lat = req.Double("lat");
            double lng = req.Double("lng");
            req.Player.lat = lat;
            req.Player.lng = lng;
            long now = ServerState.Now();

            JArray stops = new JArray(), lures = new JArray(), gyms = new JArray(), gymstates = new JArray();
            JArray heroes = new JArray(), flags = new JArray(), mainflags = new JArray(), worldbosses = new JArray();
            foreach (StopSite s in State.stops)
            {
                if (Distance(lat, lng, s.lat, s.lng) <= SightRange)
                {
                    stops.Add(new JObject(new JProperty("id", s.id), new JProperty("lat", s.lat), new JProperty("lng", s.lng),
                        new JProperty("prefab", s.prefab), new JProperty("dis", s.dis)));
                    if (s.lureremove > now)
                    {
                        lures.Add(new JObject(new JProperty("stopid", s.id), new JProperty("remove", s.lureremove)));
                    }
                }
            }
            foreach (GymSite g in State.gyms)
            {
                if (Distance(lat, lng, g.lat, g.lng) <= SightRange)
                {
                    gyms.Add(new JObject(new JProperty("id", g.id), new JProperty("locallevel", g.locallevel), new JProperty("activity", g.activity),
                        new JProperty("lat", g.lat), new JProperty("lng", g.lng), new JProperty("dis", g.dis)));
                    if (g.guard > 0)
                    {
                        gymstates.Add(new JObject(new JProperty("id", g.id), new JProperty("heroid", g.guard)));
                    }
                }
            }
            foreach (WildHero h in State.heroes)
            {
                if (Distance(lat, lng, h.lat, h.lng) <= SightRange)
                {
                    heroes.Add(JObject.FromObject(h));
                }
            }
            foreach (FlagSite f in State.flags)
            {
                if (Distance(lat, lng, f.lat, f.lng) <= SightRange)
                {
                    JObject flag = JObject.FromObject(f);
                    Guild guild = State.FindGuild(f.gid);
                    flag["guildname"] = guild == null ? "" : guild.name;
                    flags.Add(flag);
                }
            }
            foreach (MainFlag m in State.mainflags)
            {
                if (Distance(lat, lng, m.lat, m.lng) <= SightRange)
                {
                    mainflags.Add(JObject.FromObject(m));
                }
            }
            foreach (WorldBossSite w in State.worldbosses)
            {
                if (Distance(lat, lng, w.lat, w.lng) <= SightRange)
                {
                    worldbosses.Add(new JObject(new JProperty("unitid", w.unitid), new JProperty("bossid", w.bossid),
                        new JProperty("lat", w.lat), new JProperty("lng", w.lng)));
                }
            }

            JObject answer = Result(1);
            // The map cell of the position, the area id of its wild heroes.
            answer["area"] = string.Format(CultureInfo.InvariantCulture, "{0:F3}_{1:F3}", lat, lng);
            answer["stops"] = stops;
            answer["lures"] = lures;
            answer["gyms"] = gyms;
            answer["gymstates"] = gymstates;
            answer["heroes"] = heroes;
            answer["flags"] = flags;
            answer["mainflags"] = mainflags;
            answer["worldbosses"] = worldbosses;
            return answer;
        }

        /// <summary>
        /// StopDetails of a stop ("-1" the player's own while it stands): result 2 is a visit, given
        /// when near is "1", the player is at the stop, its cooldown is over and the bag has room;
        /// it books the items and xp and opens the stop's eight spins. Result 1 is the stop's info
        /// alone, 0 an unknown or expired stop.
        /// </summary>
        JObject GetStopInfo(Request req)
        {
            Player player = req.Player;
            string id = req["id"];
            StopSite stop = State.FindStop(id);
            long now = ServerState.Now();
            bool self = id == "-1";
            if (stop == null || (self && player.selfstop <= now))
            {
                return Result(0);
            }

            bool near = self || Distance(req.Double("lat"), req.Double("lng"), stop.lat, stop.lng) <= stop.dis + NearSlack;
            bool ready = now - player.StopTimestamp(id) >= StopCooldown;

            JObject answer;
            if (req["near"] == "1" && near && ready && player.Bag() + stop.items.Count <= player.itemmax)
            {
                foreach (int item in stop.items)
                {
                    player.AddItem(item, 1);
                }
                player.AddItem(1, stop.getxp);
                player.SetStopTimestamp(id, now);
                player.openStop = id;
                player.rollIndex = -1;
                answer = Result(2);
                answer["items"] = JArray.FromObject(stop.items);
                answer["roulette"] = JArray.FromObject(stop.roulette);
                answer["cost"] = JArray.FromObject(stop.cost);
                answer["getxp"] = stop.getxp.ToString();
            }
            else
            {
                answer = Result(1);
            }
            answer["name"] = stop.name;
            answer["photo"] = stop.photo;
            answer["type"] = stop.type;
            answer["nickname"] = stop.lureremove > now ? stop.lurenickname : "";
            answer["ip"] = Url.Substring("http://".Length).TrimEnd('/');
            return answer;
        }

        /// <summary>
        /// The next of the open stop's spins (StopRoulette): 2 with the prize (a hero, 3001-4000,
        /// joins the heroes) and the coins and diamonds left (the price comes off coins first), 1
        /// when no spin is left or no stop is open, 0 when the price is more than the player holds.
        /// </summary>
        JObject Roulette(Request req)
        {
            Player player = req.Player;
            StopSite stop = player.openStop == null ? null : State.FindStop(player.openStop);
            int index = player.rollIndex + 1;
            if (stop == null || index >= stop.roulette.Count)
            {
                return Result(1);
            }
            int cost = index < stop.cost.Count ? stop.cost[index] : 0;
            if (!Pay(player, 0, cost))
            {
                return Result(0);
            }
            player.rollIndex = index;
            int prize = stop.roulette[index];
            player.AddItem(prize, 1);

            JObject answer = Result(2);
            answer["reward"] = new JObject(new JProperty("id", prize), new JProperty("amount", 1));
            if (prize > HeroItemBase && prize <= HeroItemMax)
            {
                answer["reward"]["hero"] = AddHero(player, prize - HeroItemBase);
            }
            answer["coin"] = player.Item(0);
            answer["diamond"] = player.Item(Diamond);
            answer["getxp"] = 0;
            return answer;
        }

        JObject CloseStop(Request req)
        {
            req.Player.openStop = null;
            return Result(1);
        }
    }
}
