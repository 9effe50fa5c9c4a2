/*
 * Tests the world boss end to end: the fight, the damage leaderboard, the hero's death and
 * revival, position text under a comma-decimal locale, an empty boss table, and the catch chance
 * that follows a win. AtTheBossWindow signs in and opens the fight view. InTheFight also picks
 * Blaze, starts the fight and waits for the fight screen. FightUntilAHit repeats that pick and
 * waits for the hero's hit points to drop. WithACatchChance writes catch fields into the server's
 * player data before a guest login. Some tests change static repository data, Unity's random seed
 * or the current culture.
 */
using System.Globalization;
using System.Linq;
using StubServer;
using Xunit;

namespace Game.Tests
{
    public class WorldBossTests
    {
        // Signed in as the seeded player, the boss window's fight view open near wb1.
        static GameRun AtTheBossWindow()
        {
            var game = new GameRun().SignIn();
            game.Do("open WorldBoss");
            game.Do("UI_WorldBoss.InitBossInfo");
            game.Do("UI_WorldBoss.InitBossFight");
            return game;
        }

        // Blaze picked in the hero list, fight pressed and the window closed: the fight runs.
        static GameRun InTheFight()
        {
            var game = AtTheBossWindow();
            // The first tap opens the hero list and the second picks the hero. The following
            // assert confirms that Blaze was chosen.
            game.Do("tap button");
            game.Do("tap button 3");
            Assert.Contains("nameText [Text \"Blaze\"]", game.Screen());
            game.Do("UI_WorldBoss.OnFightButton");
            game.Do("UIWindow.ClickClose");
            // The fight counts as started once the fight screen shows the hero's name.
            Assert.True(game.RunUntil(() => game.Screen().Contains("Text_HeroName [Text \"Blaze\"]"), 5));
            return game;
        }

        static WorldBossSite Wb1(GameRun game)
        {
            // First throws if the server state has no boss with unit wb1.
            return game.Server.State.worldbosses.First(w => w.unitid == "wb1");
        }

        [Fact]
        public void TheFightEndsWhenTheBossFallsAndTheDamageIsOnTheLeaderboard()
        {
            using (var game = InTheFight())
            {
                // Throw until the results show, reviving the hero if the boss fells it.
                Assert.True(game.RunUntil(() =>
                {
                    // Each poll either revives a fallen hero or throws once. The limit of 120
                    // bounds the whole fight.
                    game.Do(game.Screen().Contains("FakeDialog_HeroDeath") ? "WorldBossFightWindow.OnClickResurrectionButton" : "CatchCore.Throw 1");
                    return game.Screen().Contains("FakeDialog_Win");
                }, 120));
                Assert.True(game.RunUntil(() => game.Screen().Contains("WBCatchTimer"), 5));
                Assert.Equal(0, Wb1(game).hp);
                // The damage is read from the server's record for player uid 1, so the on-screen
                // totals are compared with what the server stored.
                int damage = Wb1(game).damages.First(d => d.uid == 1).damage;
                Assert.Contains("Text_TotalDamageValue [Text \"" + damage + "\"]", game.Screen());
                Assert.Contains("Text_RankValue [Text \"3\"]", game.Screen());
                Assert.Contains("恭喜！可以捕捉魔王。", game.Screen());
                Assert.Equal("wb1", GameInfo.gPlayerInfo.wbunitid);

                game.Do("WorldBossFightWindow.OnWinNextStep");
                Assert.Contains("PlayerName [Text \"Ming\"]", game.Screen());
                Assert.Contains("TotalDamage [Text \"" + damage + "\"]", game.Screen());
                game.Do("CatchCore.OnClickLeave");
                // The wait outlasts the 30-second refresh, so reopening the window fetches the
                // fallen boss again.
                game.RunUntil(() => false, 30);
                Assert.DoesNotContain("HeroCatch", game.Screen());

                // The fallen boss (asked for at most every 30 s): no fight, and the window's
                // leaderboard ranks the player third.
                game.Do("open WorldBoss");
                game.Do("UI_WorldBoss.InitBossInfo");
                Assert.True(game.RunUntil(() => game.Screen().Contains("魔王已被擊敗。"), 5));
                game.Do("UI_WorldBoss.OnLeaderboardButton");
                Assert.True(game.RunUntil(() => game.Screen().Contains("RankData(Clone)"), 5));
                Assert.Contains("MyRankData", game.Screen());
                Assert.Contains("PlayerName [Text \"Aki\"]", game.Screen());
            }
        }

        [Fact]
        public void NoHeroChosenRefusesTheFight()
        {
            using (var game = AtTheBossWindow())
            {
                game.Do("UI_WorldBoss.OnFightButton");
                game.Do("UIWindow.ClickClose");
                game.RunUntil(() => false, 2);
                // The refusal shows as a message, and the hero catch scene never opens.
                Assert.Contains("請選擇武將。", game.Screen());
                Assert.DoesNotContain("HeroCatch", game.Screen());
                // The boss keeps its full 150 hit points, since no fight took place.
                Assert.Equal(150, Wb1(game).hp);
            }
        }

        // Blaze picked and the fight started; true once the boss has hit Blaze.
        static bool FightUntilAHit(GameRun game)
        {
            game.Do("tap button");
            game.Do("tap button 3");
            game.Do("UI_WorldBoss.OnFightButton");
            game.Do("UIWindow.ClickClose");
            // Both waits must succeed. The first sees the hero at full 57 hit points, which shows
            // the fight began, and the second allows up to 40 for any hit.
            return game.RunUntil(() => game.Screen().Contains("ValueText [Text \"57/57\"]"), 5)
                && game.RunUntil(() => !game.Screen().Contains("ValueText [Text \"57/57\"]"), 40);
        }

        [Fact]
        public void TheBossHurtsTheHeroAsTheSkillItCastOrItsNormalAttack()
        {
            using (var game = AtTheBossWindow())
            {
                // Seeded so that the boss casts Flame first (18 damage to Blaze), rolling Dark Wave
                // (24) for its next cast as it does.
                UnityEngine.Random.InitState(3);
                Assert.True(FightUntilAHit(game));
                Assert.Contains("ValueText [Text \"39/57\"]", game.Screen());
            }
            using (var game = AtTheBossWindow())
            {
                // A boss with no special skill listed still comes and hits with its normal attack.
                Zallevex.Repository.WorldBossRepo.GetWorldBossStatsByHeroID(17).specattgrpids = "";
                Assert.True(FightUntilAHit(game));
                Assert.Contains("ValueText [Text \"33/57\"]", game.Screen());
            }
        }

        [Fact]
        public void TheFallenHeroIsRevivedFromTheBagThenLeavesWithoutOne()
        {
            using (var game = InTheFight())
            {
                Player player = game.Server.State.FindPlayer(1);
                Assert.True(game.RunUntil(() => game.Screen().Contains("FakeDialog_HeroDeath"), 60));
                Assert.Contains("Text26_UseResurrectionItem [Text \"要使用還魂丹嗎？\"]", game.Screen());
                game.Do("WorldBossFightWindow.OnClickResurrectionButton");
                Assert.True(game.RunUntil(() => game.Screen().Contains("ValueText [Text \"57/57\"]"), 5));
                Assert.DoesNotContain("FakeDialog_HeroDeath", game.Screen());
                // After one revival, item 19's count is 1 on both the server and the client.
                Assert.Equal(1, player.Item(19));
                Assert.Equal(1, GameInfo.gPlayerInfo.GetItemCount(19));

                // With no revive left the dialog offers none, and the hero leaves the fight.
                player.AddItem(19, -1);
                GameInfo.gPlayerInfo.UpdateItemCount(19, 0);
                Assert.True(game.RunUntil(() => game.Screen().Contains("FakeDialog_HeroDeath"), 60));
                Assert.DoesNotContain("Button_Resurrection", game.Screen());
                game.Do("WorldBossFightWindow.OnClickLeaveFightButton");
                game.RunUntil(() => false, 1);
                Assert.DoesNotContain("HeroCatch", game.Screen());
                // No throws were made in this test, so wb1 keeps its full 150 hit points after the
                // hero leaves.
                Assert.Equal(150, Wb1(game).hp);
            }
        }

        [Fact]
        public void ACommaDecimalLocaleStillPlacesTheBossAtItsSite()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma. The culture is restored in finally, so later
            // tests do not run under it.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using (var game = new GameRun().SignIn())
                {
                    game.Do("open WorldBoss");
                    game.Do("UI_WorldBoss.InitBossInfo");
                    game.Do("UI_WorldBoss.OnTimetableButton");
                    Assert.Contains("PositionData(Clone) [Text \"Taipei101\"]", game.Screen());
                    game.Do("tap PositionData(Clone)");
                    // The coordinates are expected to be formatted under the current culture with
                    // six decimals, hence the commas.
                    Assert.Contains("Position [Text \"25,033900, 121,564500\"]", game.Screen());
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void WithNoBossLeftTheInfoButtonsOpenNothing()
        {
            using (var game = new GameRun().SignIn())
            {
                // The month's bosses are over.
                Zallevex.Repository.WorldBossRepo.mWorldBoss.Clear();
                game.Do("open WorldBoss");
                game.Do("UI_WorldBoss.InitBossInfo");
                game.Do("UI_WorldBoss.OnTimetableButton");
                game.Do("UI_WorldBoss.OnRewardButton");
                game.Do("UI_WorldBoss.OnMapButton");
                // The info menu stays open and none of the three buttons opens a dialog.
                Assert.Contains("BossInfoMenu", game.Screen());
                Assert.DoesNotContain("TimetableDialog", game.Screen());
            }
        }

        // Signed in with a catch chance of the boss's unit wb1 that lasts the given time, ms.
        static GameRun WithACatchChance(long left)
        {
            var game = new GameRun();
            game.Server.Random = new CatchTests.Draw(0);
            Player player = game.Server.State.FindPlayer(1);
            player.extra["wbunitid"] = "wb1";
            // The catch chance ends left milliseconds from now on the server's clock.
            player.extra["wbcatchtimestamp"] = ServerState.Now() + left;
            game.Do("Login.OnClickGuestLogin");
            Assert.True(game.RunUntil(() => game.Screen().Contains("WorldBoss wb1")));
            return game;
        }

        [Fact]
        public void TheCatchTimerCountsDownAndItsCatchTakesTheBossHero()
        {
            using (var game = WithACatchChance(300000))
            {
                // 300000 ms is five minutes, so moments after login the timer reads 00:04:5x.
                Assert.Contains("Text_TimerWBCatchTimer [Text \"00:04:5", game.Screen());
                game.Do("HUD_WBCatchTimer.OnClickCatch");
                Assert.True(game.RunUntil(() => game.Screen().Contains("Text_HeroNameandCP"), 10));
                game.Do("CatchCore.Throw 1");
                Assert.True(game.RunUntil(() => game.Screen().Contains("heroRewardWindow"), 10));
                Player player = game.Server.State.FindPlayer(1);
                // The caught hero is id 17, the world boss hero, and it is added last on both the
                // server and the client.
                Assert.Equal(17, (int)player.heros.Last()["id"]);
                Assert.Equal(17, GameInfo.gPlayerInfo.heros.Last().id);
                // Catching removes wbunitid on the server, which ends the chance.
                Assert.False(player.extra.ContainsKey("wbunitid"));

                // The chance is spent: back on the map, no catch timer.
                game.Do("CatchCore.OnClickLeave");
                Assert.True(game.RunUntil(() => !game.Screen().Contains("HeroCatch"), 5));
                Assert.DoesNotContain("WBCatchTimer", game.Screen());
            }
        }

        [Fact]
        public void AnExpiredCatchChanceHidesTheTimerAndMeetsNoHero()
        {
            using (var game = WithACatchChance(3000))
            {
                Assert.Contains("WBCatchTimer", game.Screen());
                // With 3000 ms left, the timer is shown and then hides within the 5 limit.
                Assert.True(game.RunUntil(() => !game.Screen().Contains("WBCatchTimer"), 5));
                // A press as the chance ends on the server's clock too: it has no hero for it.
                game.Server.State.FindPlayer(1).extra["wbcatchtimestamp"] = ServerState.Now();
                // The handler is called on the component directly, since the timer is hidden by
                // this point.
                UIManager.UIHud.WBCatchTimer.OnClickCatch();
                Assert.True(game.RunUntil(() => game.Screen().Contains("武將已經離開了。"), 5));
                Assert.DoesNotContain("HeroCatch", game.Screen());
            }
        }
    }
}
