// Stand-in for the game's servers: the player's mail (mail/*, as PlayerGhost, UI_Mail and
// UI_Mail_Detail read it) and the fight-power ranking upload (ranking/rankfightpower).
using Newtonsoft.Json.Linq;

namespace StubServer
{
    public sealed partial class GameServer
    {
        /// <summary>
        /// 1 while the player holds mail (a mail stays until its reward is claimed), else 0.
        /// </summary>
        JObject GetIsMail(Request req)
        {
            return Result(req.Player.records.mails.Count > 0 ? 1 : 0);
        }

        JObject GetMailList(Request req)
        {
            JObject answer = Result(1);
            answer["maillist"] = JArray.FromObject(req.Player.records.mails);
            return answer;
        }

        /// <summary>
        /// Gives the mail's items and removes it (MailClaimOne); 0 for a mail the player has not.
        /// </summary>
        JObject GetMailReward(Request req)
        {
            Player player = req.Player;
            MailItem mail = player.records.mails.Find(m => m.guid == req["guid"]);
            if (mail == null)
            {
                return Result(0);
            }
            foreach (ItemAmount item in mail.itemlist)
            {
                player.AddItem(item.id, item.amount);
            }
            player.records.mails.Remove(mail);
            JObject answer = Result(1);
            answer["guid"] = mail.guid;
            return answer;
        }

        /// <summary>
        /// Keeps the player's best hero's CP, the sum of its top twenty and the best hero.
        /// </summary>
        JObject RankFightPower(Request req)
        {
            Player player = req.Player;
            player.records.topone = req.Int("topone");
            player.records.toptwenty = req.Int("toptwenty");
            player.records.tophero = string.IsNullOrEmpty(req["tophero"]) ? null : JObject.Parse(req["tophero"]);
            return Result(1);
        }
    }
}
