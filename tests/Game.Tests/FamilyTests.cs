/*
 * Exercises the family window against the stub server's family 3, whose leader is the seeded
 * player. The tests accept, kick and reject join requests, switch the join type, set the location
 * and emblem, hand over the lead, and trade candy. InTheFamily signs in, opens the window and
 * waits for the family name before returning. Each test then drives taps and dialog calls through
 * game.Do and checks the result twice: on the screen dump and in the server's Guild record read
 * through Family. The one test that writes server state while the client runs takes a lock on
 * State first.
 */
using System.Linq;
using StubServer;
using Xunit;

namespace Game.Tests
{
    public class FamilyTests
    {
        // Signed in as the seeded player, the leader of family 3, with its family window open.
        static GameRun InTheFamily()
        {
            // SignIn returns the same GameRun, so creating it and signing in can be chained.
            var game = new GameRun().SignIn();
            game.Do("open Family");
            // Waiting on the family name makes sure the family's data has arrived before any test
            // taps a row.
            Assert.True(game.RunUntil(() => game.Screen().Contains("FamilyName [Text \"Jade Lotus\"]")));
            return game;
        }

        static Guild Family(GameRun game)
        {
            // The same guild id the seeded player leads, so each read sees what the server now
            // keeps for that family.
            return game.Server.State.FindGuild(3);
        }

        [Fact]
        public void LeaderAcceptsKicksRejectsAndSwitchesTheJoinType()
        {
            using (var game = InTheFamily())
            {
                // The leader dialog holds the join requests; row numbers in the taps below index
                // its rows.
                game.Do("UI_Family.OnLeaderButton");
                game.Do("tap Accept 1");
                // Accepting adds a member row, and the wait only ends once the window lists 5
                // members.
                Assert.True(game.RunUntil(() => GameRun.Find<UI_Family>().GetComponentsInChildren<UI_FamilyMemberData>().Length == 5));
                // The accepted newcomer, player 2104, joins at guildposition 3.
                Assert.Equal(3, Family(game).Member(2104).guildposition);

                // The Delete on row 3 is confirmed through the yes/no dialog; it removes Lan,
                // player 2102, from the window and from the server.
                game.Do("tap Delete 3");
                game.Do("UI_YesNoDialog.OnClickYes");
                Assert.True(game.RunUntil(() => !game.Screen().Contains("PlayerName [Text \"Lan\"]")));
                Assert.Null(Family(game).Member(2102));

                game.Do("UI_FamilyLeaderDialog.OnAutoRequestToggle");
                // The first toggle is refused with a message. The second, made after the last
                // request has been rejected, goes through.
                Assert.Contains("無法變更加入方式。", game.Screen());
                game.Do("UI_OkDialog.OnClickOk");
                game.Do("tap Reject 1");
                Assert.True(game.RunUntil(() => Family(game).requests.Count == 0));
                // Idles for 1 so the reject's refresh settles before the second toggle.
                game.RunUntil(() => false, 1);
                game.Do("UI_FamilyLeaderDialog.OnAutoRequestToggle");
                Assert.True(game.RunUntil(() => game.Screen().Contains("JoinType [Text \"自動加入\"]")));
                // The server's jointype 1 is the value behind the join-type label the window now
                // shows.
                Assert.Equal(1, Family(game).jointype);

                game.Do("UI_FamilyMemberData.ButtonClick");
                // The message is built from the member row's name and rank label, with a trailing
                // number.
                Assert.Contains("Message [Text \"Ming 族長 12\"]", game.Screen());
            }
        }

        [Fact]
        public void LocationAndEmblemAreSavedAndShown()
        {
            using (var game = InTheFamily())
            {
                game.Do("UI_Family.OnLocationButton");
                // Three picks, with Next between them, build the three-part location; the server
                // keeps only the middle part as area.
                game.Do("tap LocationData(Clone) 1");
                game.Do("UI_FamilyLocationDialog.OnNextButton");
                game.Do("tap LocationData(Clone) 2");
                game.Do("UI_FamilyLocationDialog.OnNextButton");
                game.Do("tap LocationData(Clone) 1");
                // Switched off, the township is not confirmed; picked again, it is kept through a
                // step back and on.
                game.Do("tap LocationData(Clone) 1");
                // With the last level's pick switched off, nothing is selected there, so Confirm
                // stays disabled.
                Assert.Contains("ConfirmButton [Button disabled]", game.Screen());
                game.Do("tap LocationData(Clone) 1");
                game.Do("UI_FamilyLocationDialog.OnCancelButton");
                game.Do("UI_FamilyLocationDialog.OnNextButton");
                // Confirm works after Cancel and Next because the re-picked township survived the
                // step back.
                game.Do("UI_FamilyLocationDialog.OnConfirmButton");
                Assert.True(game.RunUntil(() => game.Screen().Contains("Location [Text \"台灣 新北市 板橋區\"]")));
                Assert.Equal("新北市", Family(game).area);

                game.Do("UI_Family.OnEditIconButton");
                game.Do("tap FamilyIcon(Clone) 2");
                // Picking an icon only previews it; row 2 shows Tiger.
                Assert.Contains("Icon [Image Tiger]", game.Screen());
                game.Do("UI_EditIconDialog.OnCancel");
                // Cancel restores the saved Dragon, so a preview alone never reaches the server.
                Assert.Contains("Icon [Image Dragon]", game.Screen());
                game.Do("UI_Family.OnEditIconButton");
                game.Do("tap FamilyIcon(Clone) 3");
                game.Do("UI_EditIconDialog.OnConfirm");
                // No screen change marks the save, so the test idles for 1 before reading iconid.
                game.RunUntil(() => false, 1);
                Assert.Equal(3, Family(game).iconid);

                // Opened again, the window shows what the server kept.
                game.Do("tap closeButton");
                game.Do("open Family");
                // Icon row 3, stored as iconid 3, shows as Phoenix.
                Assert.True(game.RunUntil(() => game.Screen().Contains("Icon [Image Phoenix]")));
                Assert.Contains("Location [Text \"台灣 新北市 板橋區\"]", game.Screen());
            }
        }

        [Fact]
        public void AfterHandingOverTheLeadTheLeaderToolsAreRefused()
        {
            using (var game = InTheFamily())
            {
                game.Do("UI_Family.OnLeaderButton");
                // AssignRank on row 2 targets member 2101, who is confirmed as the new leader.
                game.Do("tap AssignRank 2");
                game.Do("UI_FamilyAssignRankDialog.OnLeaderButton");
                game.Do("UI_YesNoDialog.OnClickYes");
                // The leader label moves to the other member, and the LeaderButton disappears for
                // the seeded player.
                Assert.True(game.RunUntil(() => game.Screen().Contains("Rank [Text \"族長\"]") && !game.Screen().Contains("LeaderButton")));
                // The member that took the lead now has guildposition 1.
                Assert.Equal(1, Family(game).Member(2101).guildposition);

                game.Do("UI_Family.OnEditIconButton");
                game.Do("tap FamilyIcon(Clone) 2");
                game.Do("UI_EditIconDialog.OnConfirm");
                // Once the player is no longer leader, the server refuses the emblem change; the
                // window keeps Dragon and iconid stays 1.
                Assert.True(game.RunUntil(() => game.Screen().Contains("設定族徽失敗。")));
                Assert.Contains("Icon [Image Dragon]", game.Screen());
                Assert.Equal(1, Family(game).iconid);

                // A member neither leader nor officer summons no boss.
                game.Do("UI_OkDialog.OnClickOk");
                game.Do("open Summon");
                // Init is called directly with the family id and a JSON body holding gid and
                // funds, standing in for the family window's hand-off.
                game.Do("UI_Summon.Init 3 {\"gid\":3,\"funds\":800}");
                Assert.True(game.RunUntil(() => game.Screen().Contains("BossData(Clone)")));
                game.Do("UI_Summon.OnSummonButton 1");
                Assert.True(game.RunUntil(() => game.Screen().Contains("沒有召喚魔王的權限。")));
                // The refusal leaves no boss rank set and the family funds at 800.
                Assert.Null(Family(game).boss.rank);
                Assert.Equal(800, Family(game).funds);
            }
        }

        [Fact]
        public void CandyExchangeRetrievesPostsSendsAndRefreshes()
        {
            using (var game = InTheFamily())
            {
                game.Do("open FamilyCandy");
                // The counter reads 2/3 on entry, from the seeded candy data.
                Assert.True(game.RunUntil(() => game.Screen().Contains("candyCount [Text \"2/3\"]")));
                game.Do("tap RetrieveButton");
                // Retrieving raises candy 1401 to 27 on the client and, per the next check, on the
                // server.
                Assert.True(game.RunUntil(() => GameInfo.gPlayerInfo.GetCandyCount(1401) == 27));
                Assert.Equal(27, game.Server.State.FindPlayer(1).candies[0]);

                game.Do("UI_FamilyCandy.OnOpenFakeDialogCandyBag");
                Assert.Contains("FakeDialog_CandyBag", game.Screen());
                // Toggle 4 is the candy the request asks for, which the server stores as candyid
                // 1404.
                game.Do("tap gameIcon_toggle 4");
                game.Do("UI_FamilyCandy.OnOkPressed");
                Assert.True(game.RunUntil(() => game.Screen().Contains("申請成功。")));
                Assert.DoesNotContain("FakeDialog_CandyBag", game.Screen());
                Assert.Equal(1404, Family(game).candy.Single(c => c.uid == 1).candyid);
                // After the post, the counter's label drops to 0/3.
                Assert.True(game.RunUntil(() => game.Screen().Contains("candyCount [Text \"0/3\"]")));

                // Agreeing to row 1 sends candy to member 2101's request.
                game.Do("tap AgreeButton 1");
                game.Do("UI_YesNoDialog.OnClickYes");
                // Funds go from 800 to 810 for the sent candy; the wait also needs the Hourglass
                // indicator gone, so the request has finished.
                Assert.True(game.RunUntil(() => game.Screen().Contains("Funds [Text \"810\"]") && !game.Screen().Contains("Hourglass")));
                Assert.Equal(9, GameInfo.gPlayerInfo.GetCandyCount(1404));
                // The client's 1404 count becomes 9, and that request's candyamount on the server
                // becomes 2.
                Assert.Equal(2, Family(game).candy.Single(c => c.uid == 2101).candyamount);

                // A request posted meanwhile shows at the next refresh, 30 s on.
                lock (game.Server.State)
                {
                    Family(game).candy.Add(new CandyRequest() { uid = 2103, nickname = "Kai", candyid = 1401, ts = ServerState.Now() + 60000 });
                }
                // The 20-second wait must fail, so the new request is not shown before the
                // refresh; the 15-second wait after it must then see it.
                Assert.False(game.RunUntil(() => game.Screen().Contains("playerName [Text \"Kai\"]"), 20));
                Assert.True(game.RunUntil(() => game.Screen().Contains("playerName [Text \"Kai\"]"), 15));
            }
        }

        [Fact]
        public void SendingACandyThePlayerLacksIsRefused()
        {
            using (var game = InTheFamily())
            {
                game.Do("open FamilyCandy");
                // Waiting for Lan's row makes sure the request list has loaded before row 2 is
                // tapped.
                Assert.True(game.RunUntil(() => game.Screen().Contains("playerName [Text \"Lan\"]")));
                game.Do("tap AgreeButton 2");
                game.Do("UI_YesNoDialog.OnClickYes");
                Assert.True(game.RunUntil(() => game.Screen().Contains("Message [Text \"糖果不足。\"]")));
                // The refused send leaves Lan's (2102) request at candyamount 0 and funds at 800,
                // both on screen and on the server.
                Assert.Equal(0, Family(game).candy.Single(c => c.uid == 2102).candyamount);
                Assert.Contains("Funds [Text \"800\"]", game.Screen());
                Assert.Equal(800, Family(game).funds);
            }
        }
    }
}
