// Stand-in for the game's servers: sign-in, accounts and the player's data (users/*, follower/getbg),
// as Login, LoginController, UI_OfficialAccount, UI_Customize, GameLoader and PlayerGhost read them.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    public sealed partial class GameServer
    {
        // Login.LoginResult
        const int LoginFailed = 0, LoginSuccess = 1, AccountDoesNotExist = 4, BadPassword = 5;

        /// <summary>
        /// type 0 (official) needs a registered account and its password; 1 (Facebook, token),
        /// 2 (Google, id) and 3 (guest) sign this device in as the guest player. Success sets the
        /// session cookie and gives the installer and asset versions.
        /// </summary>
        JObject Login(Request req)
        {
            Player player;
            switch (req.Int("type"))
            {
                case 0:
                    Account account = State.FindAccount(req["account"]);
                    if (account == null)
                    {
                        return Result(AccountDoesNotExist);
                    }
                    if (account.password != req["password"])
                    {
                        return Result(BadPassword);
                    }
                    player = State.FindPlayer(account.player);
                    break;
                case 1:
                case 2:
                case 3:
                    string credential = req.Int("type") == 1 ? req["token"] : req.Int("type") == 2 ? req["id"] : req["uniqueid"];
                    if (string.IsNullOrEmpty(credential))
                    {
                        return Result(LoginFailed);
                    }
                    player = State.FindPlayer(State.guestplayer);
                    break;
                default:
                    return Result(LoginFailed);
            }
            if (!string.IsNullOrEmpty(req["uniqueid"]))
            {
                player.uniqueid = req["uniqueid"];
            }
            SignIn(req, player);
            JObject answer = Result(LoginSuccess);
            answer["ver"] = State.ver;
            answer["asset"] = State.asset;
            answer["assetmax"] = State.assetmax;
            return answer;
        }

        /// <summary>
        /// A new account with a new player (no hero yet); 0 when the name is taken or empty.
        /// </summary>
        JObject Register(Request req)
        {
            string name = req["account"];
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(req["password"]) || State.FindAccount(name) != null)
            {
                return Result(0);
            }
            Player player = State.AddNewPlayer();
            State.accounts.Add(new Account() { account = name, password = req["password"], player = player.id });
            return Result(1);
        }

        /// <summary>
        /// The player as PlayerInfo: result 1 once it has a hero, 2 while it is new.
        /// A player who has made its avatar (1) is signed in for the day first (Rewards.cs), so
        /// the bag sent holds the day's reward.
        /// </summary>
        JObject UserInfo(Request req)
        {
            if (req.Player.heros.Count == 0)
            {
                return PlayerInfo(req.Player, 2);
            }
            JObject login = DailySignIn(req.Player);
            JObject info = PlayerInfo(req.Player, 1);
            info["loginreward"] = login;
            return info;
        }

        JObject PlayerInfo(Player player, int result)
        {
            JObject info = JObject.FromObject(player);
            info.Remove("id");
            info.Remove("records");
            info.Remove("selfstopleft");
            info["result"] = result;
            return info;
        }

        /// <summary>
        /// Makes the new player's profile and gives it the starter heroes; 0 when the nickname is
        /// empty or another player's, or the player was made already.
        /// </summary>
        JObject UserCreate(Request req)
        {
            Player player = req.Player;
            string nickname = req["nickname"];
            if (player.heros.Count > 0 || string.IsNullOrEmpty(nickname) || State.FindPlayerByNickname(nickname) != null)
            {
                return Result(0);
            }
            player.nickname = nickname;
            player.gender = req.Int("gender");
            player.colors = JsonConvert.DeserializeObject<List<int>>(req["colors"]);
            foreach (JObject starter in State.starterheroes)
            {
                JObject hero = (JObject)starter.DeepClone();
                hero["ts"] = ServerState.Now();
                hero["guid"] = Guid.NewGuid().ToString();
                player.heros.Add(hero);
                player.AddToDex((int)hero["id"]);
            }
            return PlayerInfo(player, 1);
        }

        JObject Customize(Request req)
        {
            List<int> colors = JsonConvert.DeserializeObject<List<int>>(req["colors"]);
            if (colors == null || colors.Count == 0)
            {
                return Result(0);
            }
            req.Player.gender = req.Int("gender");
            req.Player.colors = colors;
            JObject answer = Result(1);
            answer["gender"] = req.Player.gender;
            answer["colors"] = JArray.FromObject(colors);
            return answer;
        }

        /// <summary>
        /// The dex as HeroDex.Deserialize reads it: seen and caught counts by hero id.
        /// </summary>
        JObject Collect(Request req)
        {
            JObject answer = Result(1);
            answer["collection"] = JArray.FromObject(req.Player.records.seen);
            answer["capture"] = JArray.FromObject(req.Player.records.caught);
            return answer;
        }

        JObject GetInvokeInfo(Request req)
        {
            JObject answer = Result(1);
            answer["heros"] = JArray.FromObject(req.Player.invokeheros);
            return answer;
        }

        JObject UserHero(Request req)
        {
            JObject answer = Result(1);
            answer["heroes"] = JArray.FromObject(req.Player.heros);
            answer["invokecount"] = req.Player.invokecount;
            return answer;
        }

        JObject GetAchievement(Request req)
        {
            JObject answer = Result(1);
            answer["list"] = JArray.FromObject(req.Player.records.achievements);
            return answer;
        }

        JObject GetCollection(Request req)
        {
            JObject answer = Result(1);
            answer["collection"] = JArray.FromObject(req.Player.records.collection);
            return answer;
        }

        /// <summary>
        /// The hero the player has up for sale (TradingInfo_MyHero); result 0 when none.
        /// </summary>
        JObject GetMyTrading(Request req)
        {
            JObject trading = req.Player.records.trading;
            if (trading == null)
            {
                return Result(0);
            }
            JObject answer = (JObject)trading.DeepClone();
            answer["result"] = 1;
            return answer;
        }

        JObject GetLuckyPicks(Request req)
        {
            JObject answer = Result(1);
            answer["luckypicks"] = JArray.FromObject(req.Player.luckypicks);
            return answer;
        }

        JObject GetFollowerBag(Request req)
        {
            JObject answer = Result(1);
            answer["followerbg"] = req.Player.followerInventory.DeepClone();
            answer["searchinterval"] = req.Player.searchinterval;
            answer["searchmax"] = req.Player.searchmax;
            answer["searchcostbase"] = req.Player.searchcostbase;
            return answer;
        }

        /// <summary>
        /// The minute poll (HeroUpdate): no hero changed on the server's side; the player's guild
        /// (0 for none) and invoke count as they stand.
        /// </summary>
        JObject Update(Request req)
        {
            JObject answer = Result(1);
            answer["heroinfo"] = new JArray();
            Guild guild = State.FindGuild(req.Player.guildId);
            answer["guildInfo"] = new JObject(new JProperty("guildid", req.Player.guildId), new JProperty("guildname", guild == null ? "" : guild.name));
            answer["invokecount"] = req.Player.invokecount;
            return answer;
        }
    }
}
