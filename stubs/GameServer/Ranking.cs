// Stand-in for the game's servers: the leaderboards (ranking/getranking, ranking/gettophero), as
// UI_Leaderboard reads them. The boards of the game data's Leaderboard table are ranked from the
// state: players by level or by the best hero's CP of their last ranking/rankfightpower upload,
// families by energy.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    public sealed partial class GameServer
    {
        // LeaderboardType: the type column of the Leaderboard table.
        const int BoardLevel = 1, BoardPower = 2, BoardFamily = 3;

        /// <summary>
        /// The board's rows, rank 1 first, and the asker's own row (its family's on the family
        /// board, with the family's icon and level; none without a family); 0 for an unknown board.
        /// </summary>
        JObject GetRanking(Request req)
        {
            int type = req.Int("type");
            JArray rows = new JArray();
            JObject mine = null;
            if (type == BoardFamily)
            {
                List<Guild> guilds = State.guilds.OrderByDescending(g => g.energy).ToList();
                for (int i = 0; i < guilds.Count; i++)
                {
                    JObject row = RankingRow(guilds[i].name, guilds[i].energy, i + 1);
                    row["icon"] = string.Format("[{0},{1},{2}]", guilds[i].iconid, guilds[i].iconcolorid, guilds[i].bordercolorid);
                    row["level"] = guilds[i].level;
                    rows.Add(row);
                    if (guilds[i].id == req.Player.guildId)
                    {
                        mine = row;
                    }
                }
            }
            else if (type == BoardLevel || type == BoardPower)
            {
                List<Player> players = RankedPlayers(type);
                for (int i = 0; i < players.Count; i++)
                {
                    JObject row = RankingRow(players[i].nickname, type == BoardLevel ? players[i].level : players[i].records.topone, i + 1);
                    row["level"] = players[i].level;
                    rows.Add(row);
                    if (players[i] == req.Player)
                    {
                        mine = row;
                    }
                }
            }
            else
            {
                return Result(0);
            }
            JObject answer = Result(1);
            answer["rankingdata"] = rows;
            answer["myrankdata"] = mine;
            answer["rankingtype"] = type.ToString();
            return answer;
        }

        /// <summary>
        /// The best hero of the player at that rank of a player board (index 0: the asker), as
        /// last uploaded; 0 when there is none.
        /// </summary>
        JObject GetTopHero(Request req)
        {
            int type = req.Int("type");
            int index = req.Int("index");
            List<Player> players = type == BoardLevel || type == BoardPower ? RankedPlayers(type) : new List<Player>();
            Player player = index == 0 ? req.Player : index <= players.Count ? players[index - 1] : null;
            if (player == null || player.records.tophero == null)
            {
                return Result(0);
            }
            JObject answer = Result(1);
            answer["herodata"] = player.records.tophero.DeepClone();
            answer["rankingtype"] = type.ToString();
            return answer;
        }

        /// <summary>
        /// The players that have made their profile, best first.
        /// </summary>
        List<Player> RankedPlayers(int type)
        {
            return State.players.Where(p => !string.IsNullOrEmpty(p.nickname))
                .OrderByDescending(p => type == BoardLevel ? p.level : p.records.topone).ToList();
        }

        static JObject RankingRow(string name, int value, int rank)
        {
            return new JObject(new JProperty("name", name), new JProperty("value", value), new JProperty("rank", rank), new JProperty("updown", 0));
        }
    }
}
