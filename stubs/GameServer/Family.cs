// Stand-in for the game's servers: the guild server's family routes (guild/*), as UI_Family,
// UI_FamilyLeaderDialog and UI_FamilyCandy send and read them. The family is the player's guild;
// only its leader may change it.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    public sealed partial class GameServer
    {
        // A sent candy: the sender's xp and the family's funds; how long a candy request stays open.
        const int CandyExp = 100, CandyFunds = 10;
        const long CandyRequestTime = 8 * 3600 * 1000;

        Guild Family(Request req)
        {
            return State.FindGuild(req.Player.guildId);
        }

        bool IsLeader(Guild guild, Request req)
        {
            GuildMember self = guild == null ? null : guild.Member(req.Player.id);
            return self != null && self.guildposition == 1;
        }

        /// <summary>
        /// The family as FamilyInfo, its members and join requests keyed by uid; 0 without one.
        /// </summary>
        JObject GetGuildInfo(Request req)
        {
            Guild guild = Family(req);
            if (guild == null)
            {
                return Result(0);
            }
            GuildMember master = guild.members.Find(m => m.guildposition == 1);
            JObject answer = Result(1);
            answer["gid"] = guild.id;
            answer["name"] = guild.name;
            answer["level"] = guild.level;
            answer["funds"] = guild.funds;
            answer["jointype"] = guild.jointype;
            answer["mastername"] = master == null ? "" : master.nickname;
            answer["iconid"] = guild.iconid;
            answer["iconcolorid"] = guild.iconcolorid;
            answer["bordercolorid"] = guild.bordercolorid;
            answer["country"] = guild.country;
            answer["area"] = guild.area;
            answer["township"] = guild.township;
            answer["memberList"] = JObject.FromObject(guild.members.ToDictionary(m => m.uid.ToString()));
            answer["registList"] = JObject.FromObject(guild.requests.ToDictionary(m => m.uid.ToString()));
            return answer;
        }

        /// <summary>
        /// KickMemberResult: 2 for a player who does not lead, 3 for no such member (or the leader).
        /// </summary>
        JObject FireMember(Request req)
        {
            Guild guild = Family(req);
            if (!IsLeader(guild, req))
            {
                return Result(2);
            }
            GuildMember member = guild.Member(req.Int("target"));
            if (member == null || member.guildposition == 1)
            {
                return Result(3);
            }
            guild.members.Remove(member);
            guild.candy.RemoveAll(c => c.uid == member.uid);
            JObject answer = Result(1);
            answer["uid"] = member.uid;
            return answer;
        }

        /// <summary>
        /// Hands the lead to another member; the old leader becomes a member. 0 otherwise.
        /// </summary>
        JObject ChangeGuildMaster(Request req)
        {
            Guild guild = Family(req);
            GuildMember target = guild == null ? null : guild.Member(req.Int("tuid"));
            if (!IsLeader(guild, req) || target == null || target.uid == req.Player.id)
            {
                return Result(0);
            }
            guild.Member(req.Player.id).guildposition = 3;
            target.guildposition = 1;
            return Result(1);
        }

        /// <summary>
        /// Makes a member an officer (2) or a member (3); 2 when the officers are full, 0 otherwise.
        /// </summary>
        JObject PositionChange(Request req)
        {
            Guild guild = Family(req);
            GuildMember target = guild == null ? null : guild.Member(req.Int("target"));
            int position = req.Int("position");
            if (!IsLeader(guild, req) || target == null || target.guildposition == 1 || (position != 2 && position != 3))
            {
                return Result(0);
            }
            if (position == 2 && target.guildposition != 2 && guild.members.Count(m => m.guildposition == 2) >= guild.officerlimit)
            {
                return Result(2);
            }
            target.guildposition = position;
            return Result(1);
        }

        /// <summary>
        /// 2 when the applicant joins, 1 when there is no such request, 3 when the family is full,
        /// 0 for a player who does not lead.
        /// </summary>
        JObject RegistAccept(Request req)
        {
            Guild guild = Family(req);
            if (!IsLeader(guild, req))
            {
                return Result(0);
            }
            GuildMember applicant = guild.requests.Find(m => m.uid == req.Int("target"));
            if (applicant == null)
            {
                return Result(1);
            }
            if (guild.members.Count >= guild.memberlimit)
            {
                return Result(3);
            }
            guild.requests.Remove(applicant);
            applicant.guildposition = 3;
            guild.members.Add(applicant);
            return Result(2);
        }

        /// <summary>
        /// 1 when the request goes, 2 when there is none, 0 for a player who does not lead.
        /// </summary>
        JObject RegistReject(Request req)
        {
            Guild guild = Family(req);
            if (!IsLeader(guild, req))
            {
                return Result(0);
            }
            return Result(guild.requests.RemoveAll(m => m.uid == req.Int("target")) > 0 ? 1 : 2);
        }

        JObject SetJoinType(Request req)
        {
            Guild guild = Family(req);
            int jointype = req.Int("jointype");
            if (!IsLeader(guild, req) || (jointype != 0 && jointype != 1))
            {
                return Result(0);
            }
            guild.jointype = jointype;
            return Result(1);
        }

        JObject SetLocation(Request req)
        {
            Guild guild = Family(req);
            if (!IsLeader(guild, req) || string.IsNullOrEmpty(req["area"]))
            {
                return Result(0);
            }
            guild.country = req.Int("country");
            guild.area = req["area"];
            guild.township = req.Int("township");
            return Result(1);
        }

        JObject SetIcon(Request req)
        {
            Guild guild = Family(req);
            if (!IsLeader(guild, req))
            {
                return Result(0);
            }
            guild.iconid = req.Int("iconid");
            guild.iconcolorid = req.Int("iconcolorid");
            guild.bordercolorid = req.Int("bordercolorid");
            return Result(1);
        }

        /// <summary>
        /// Family_TradeList: the player's own open request (uid -1 for none) and the other members'.
        /// Requests whose time is over are dropped, but the player's own with candy still in it.
        /// </summary>
        JObject GetTransList(Request req)
        {
            Guild guild = Family(req);
            if (guild == null)
            {
                return Result(0);
            }
            long now = ServerState.Now();
            guild.candy.RemoveAll(c => c.ts <= now && (c.uid != req.Player.id || c.candyamount == 0));
            CandyRequest self = guild.candy.Find(c => c.uid == req.Player.id);
            JObject answer = Result(1);
            answer["selfdata"] = self == null ? JObject.FromObject(new CandyRequest() { uid = -1 }) : JObject.FromObject(self);
            answer["requestList"] = JArray.FromObject(guild.candy.Where(c => c.uid != req.Player.id));
            return answer;
        }

        /// <summary>
        /// Gives the player the candy its request gathered and closes it (Family_RetrieveCandy).
        /// </summary>
        JObject GetCandy(Request req)
        {
            Guild guild = Family(req);
            CandyRequest self = guild == null ? null : guild.candy.Find(c => c.uid == req.Player.id);
            if (self == null)
            {
                return Result(0);
            }
            guild.candy.Remove(self);
            req.Player.AddItem(self.candyid, self.candyamount);
            JObject answer = Result(1);
            answer["candyid"] = self.candyid;
            answer["candyamount"] = self.candyamount;
            return answer;
        }

        /// <summary>
        /// Opens a request for a candy of the game's heroes; 2 while the player has one open.
        /// </summary>
        JObject AddTrans(Request req)
        {
            Guild guild = Family(req);
            int cid = req.Int("cid");
            if (guild == null || cid < 1401 || cid > 2000)
            {
                return Result(0);
            }
            if (guild.candy.Exists(c => c.uid == req.Player.id))
            {
                return Result(2);
            }
            guild.candy.Add(new CandyRequest() { uid = req.Player.id, nickname = req.Player.nickname, candyid = cid, ts = ServerState.Now() + CandyRequestTime });
            return Result(1);
        }

        /// <summary>
        /// Sends one candy to a member's request (Family_CandyTransfer): 2 when the player has none,
        /// 3 when it sent to this request already, 4 when the request is full, 0 for no such request.
        /// The player gains xp and one honor, the family funds.
        /// </summary>
        JObject TransCandy(Request req)
        {
            Player player = req.Player;
            Guild guild = Family(req);
            int cid = req.Int("cid");
            CandyRequest target = guild == null ? null : guild.candy.Find(c => c.uid == req.Int("tuid") && c.uid != player.id && c.candyid == cid);
            if (target == null)
            {
                return Result(0);
            }
            int held = cid - 1401 < player.candies.Count ? player.candies[cid - 1401] : 0;
            if (held < 1)
            {
                return Result(2);
            }
            if (target.givers.Contains(player.id))
            {
                return Result(3);
            }
            if (target.candyamount >= (int)player.extra["guildcandymax"])
            {
                return Result(4);
            }
            target.candyamount++;
            target.givers.Add(player.id);
            player.AddItem(cid, -1);
            player.AddItem(1, CandyExp);
            player.AddItem(4, 1);
            guild.funds += CandyFunds;
            JObject answer = Result(1);
            answer["exp"] = CandyExp;
            answer["funds"] = CandyFunds;
            return answer;
        }
    }
}
