// Stand-in for the game's servers: the gym server's entry and the gym window's data (gym/*), as
// PlayerGhost.OnGymInteract, UI_Gym and UI_MasterGym send and read them; my gyms' rewards and
// removals, as UI_MyGym sends and reads them.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    public sealed partial class GameServer
    {
        /// <summary>
        /// Two forms. Without lat: asks to enter the gym's server (result 1 for a known gym), which
        /// gym/login then completes. With lat and lng: the gym's data (GymInfo) for a player inside
        /// it (or entering it): its trainers by CP and its rankers by rank; result 0 outside it.
        /// </summary>
        JObject InteractiveGym(Request req)
        {
            Player player = req.Player;
            int gymid = req.Int("gymid");
            GymSite gym = State.FindGym(gymid);
            if (gym == null)
            {
                return Result(0);
            }
            if (req["lat"] == null)
            {
                player.gymPending = gymid;
                return Result(1);
            }
            // The gym's ready signal comes with the answer to entering, so the data may be asked
            // for before gym/login has answered.
            if (player.gymIn != gymid && player.gymPending != gymid)
            {
                return Result(0);
            }
            player.lat = req.Double("lat");
            player.lng = req.Double("lng");
            JObject answer = Result(1);
            answer["name"] = gym.name;
            answer["photo"] = gym.photo;
            answer["trainerlist"] = JArray.FromObject(gym.trainers.OrderByDescending(t => (int)t["cp"]));
            answer["rankerlist"] = JArray.FromObject(gym.trainers.Where(t => (int)t["rank"] > 0).OrderBy(t => (int)t["rank"]));
            return answer;
        }

        /// <summary>
        /// Enters the gym asked for by gym/interactive-gym; 0 for any other.
        /// </summary>
        JObject GymLogin(Request req)
        {
            int gymid = req.Int("gymid");
            if (req.Player.gymPending != gymid)
            {
                return Result(0);
            }
            req.Player.gymIn = gymid;
            return Result(1);
        }

        JObject LeaveGym(Request req)
        {
            req.Player.gymPending = -1;
            req.Player.gymIn = -1;
            return Result(1);
        }

        /// <summary>
        /// Registers the gym for the player (GymRegisterInfo); 0 for an unknown gym, one already
        /// registered, or a fourth.
        /// </summary>
        JObject RegistGym(Request req)
        {
            Player player = req.Player;
            GymSite gym = State.FindGym(req.Int("id"));
            if (gym == null || player.registedgymids.Exists(g => g.id == gym.id) || player.registedgymids.Count >= 3)
            {
                return Result(0);
            }
            player.registedgymids.Add(new FavGym() { id = gym.id, name = gym.name });
            JObject answer = Result(1);
            answer["id"] = gym.id;
            return answer;
        }

        // Time between two collections of the gyms' rewards, ms.
        const long GymRewardInterval = 24L * 3600 * 1000;

        /// <summary>
        /// The gyms where the player has heroes (GymRewardInfo): the player's rank and the time
        /// it was placed come from its trainer entry there.
        /// </summary>
        JObject OpenReward(Request req)
        {
            JObject answer = Result(1);
            answer["gyminfo"] = new JArray(PlayerGyms(req.Player).Select(gym =>
            {
                JObject trainer = gym.trainers.Find(t => (int)t["uid"] == req.Player.id);
                return new JObject(
                    new JProperty("id", gym.id),
                    new JProperty("name", gym.name),
                    new JProperty("rank", trainer == null ? 0 : (int)trainer["rank"]),
                    new JProperty("locallevel", gym.locallevel),
                    new JProperty("reward", JArray.FromObject(gym.reward)),
                    new JProperty("timestamp", trainer == null ? 0 : (long)trainer["ts"]));
            }));
            return answer;
        }

        /// <summary>
        /// Gives the rewards of the player's gyms and starts the wait for the next (result 2,
        /// MyGymGetRewardInfo); 0 before it is due or without a gym.
        /// </summary>
        JObject GetReward(Request req)
        {
            Player player = req.Player;
            JsonConvert.DeserializeObject<int[]>(req["ranks"]);
            List<GymSite> gyms = PlayerGyms(player);
            long now = ServerState.Now();
            if (now < player.gymreward || gyms.Count == 0)
            {
                return Result(0);
            }
            JArray reward = new JArray();
            foreach (IGrouping<int, ItemAmount> item in gyms.SelectMany(g => g.reward).GroupBy(r => r.id))
            {
                player.AddItem(item.Key, item.Sum(r => r.amount));
                reward.Add(new JObject(new JProperty("id", item.Key), new JProperty("amount", item.Sum(r => r.amount))));
            }
            player.gymreward = now + GymRewardInterval;
            JObject answer = Result(2);
            answer["reward"] = reward;
            answer["timestamp"] = player.gymreward;
            return answer;
        }

        /// <summary>
        /// Takes the player's heroes out of the gym it has entered (DeleteHeroInfo); 0 for another.
        /// </summary>
        JObject RemoveHero(Request req)
        {
            Player player = req.Player;
            int gymid = req.Int("gymid");
            GymSite gym = State.FindGym(gymid);
            if (player.gymIn != gymid || !PlayerGyms(player).Contains(gym))
            {
                return Result(0);
            }
            foreach (JObject hero in player.heros.Where(h => GymOf(h) == gymid))
            {
                hero["gym"] = "";
            }
            gym.trainers.RemoveAll(t => (int)t["uid"] == player.id);
            JObject answer = Result(1);
            answer["gymid"] = gymid;
            return answer;
        }

        /// <summary>
        /// Unregisters a gym of the player (DeleteGymInfo); 0 for one it has not registered.
        /// </summary>
        JObject UnregistGym(Request req)
        {
            int id = req.Int("id");
            if (req.Player.registedgymids.RemoveAll(g => g.id == id) == 0)
            {
                return Result(0);
            }
            JObject answer = Result(1);
            answer["id"] = id;
            return answer;
        }

        List<GymSite> PlayerGyms(Player player)
        {
            return player.heros.Select(GymOf).Distinct().Select(State.FindGym).Where(g => g != null).ToList();
        }

        // The gym a hero is in, as HeroStats.CorrectParse reads "gym": -1 for none.
        static int GymOf(JObject hero)
        {
            string gym = (string)hero["gym"];
            return string.IsNullOrEmpty(gym) ? -1 : int.Parse(gym.Split('_')[0]);
        }
    }
}
