// Stand-in for the game's servers: the gym server's entry and the gym window's data (gym/*), as
// PlayerGhost.OnGymInteract, UI_Gym and UI_MasterGym send and read them.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    public sealed partial class GameServer
    {
        /// <summary>
        /// Two forms. Without lat: asks to enter the gym's server (result 1 for a known gym), which
        /// gym/login then completes. With lat and lng: the gym's data (GymInfo) for a player inside
        /// it: its trainers by CP and its rankers by rank; result 0 outside it.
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
            if (player.gymIn != gymid)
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
    }
}
