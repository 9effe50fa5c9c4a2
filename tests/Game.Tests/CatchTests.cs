/*
 * Drives the catch scene end to end against the stub server and checks the client's player info
 * against the server's player record. Each test builds its run through AtTheCatch, which installs
 * a fixed server draw, signs in, taps hero w1 and waits until the catch screen shows that hero.
 * The test then throws, picks balls from the wheel or leaves. A draw of 0 makes the first hit
 * catch and 0.99 makes it break free, and the break-free tests also set the hero's fleerate in
 * HeroRepo to decide whether it stays or flees.
 */
using System.IO;
using System.Linq;
using StubServer;
using Xunit;
using Zallevex.Repository;

namespace Game.Tests
{
    public class CatchTests
    {
        // The server's draws all give this value: 0 catches at the first hit, 0.99 never.
        internal sealed class Draw : System.Random
        {
            /// <summary>
            /// The one number handed back by Sample; NextDouble returns it directly, so every
            /// server roll made through this Random resolves from it.
            /// </summary>
            readonly double value;
            public Draw(double value) { this.value = value; }
            protected override double Sample() { return value; }
        }

        // Signed in as the seeded player, at the catch of w1 with the hero in view.
        static GameRun AtTheCatch(double draw)
        {
            var game = new GameRun();
            // The draw has to be installed before SignIn, so that the server's first catch roll
            // already uses it.
            game.Server.Random = new Draw(draw);
            game.SignIn();
            game.Do("tap Hero w1");
            // The hero's name-and-CP label is the sign that the catch scene has loaded with w1 in
            // view; a timed-out wait fails here rather than in the test.
            Assert.True(game.RunUntil(() => game.Screen().Contains("Text_HeroNameandCP")));
            return game;
        }

        static Player Player(GameRun game)
        {
            // Id 1 is the seeded player the run signs in as, so this is the server's copy of the
            // client's own record.
            return game.Server.State.FindPlayer(1);
        }

        [Fact]
        public void CatchAddsTheHeroAndShowsTheReward()
        {
            using (var game = AtTheCatch(0))
            {
                // Captured before the throw so the catch can be checked as exactly one more hero
                // on both client and server.
                int heroes = GameInfo.gPlayerInfo.heros.Count;
                Assert.Contains("Text_HeroNameandCP [Text \"火狐", game.Screen());
                game.Do("CatchCore.Throw 1");
                Assert.True(game.RunUntil(() => game.Screen().Contains("heroRewardWindow")));
                Assert.Contains("dustText [Text \"100\"]", game.Screen());
                Assert.Equal(heroes + 1, GameInfo.gPlayerInfo.heros.Count);
                Assert.Equal(heroes + 1, Player(game).heros.Count);
                // The seeded stock of item 11 is 30, which the no-ball test still reads when no
                // throw is sent, so one throw leaves 29 on each side.
                Assert.Equal(29, Player(game).Item(11));
                Assert.Equal(29, GameInfo.gPlayerInfo.GetItemCount(11));
                // The server keeps dust as item 2; the client's dust has to equal it after the
                // reward.
                Assert.Equal(Player(game).Item(2), GameInfo.gPlayerInfo.GetDust());
                // The throw's bonus xp (score × 10, beside the catch's 100) is the server's too.
                Assert.True(GameInfo.gPlayerInfo.xpGain > 100);
                // The client shows the reward's xp as a separate pending xpGain, so the server's
                // item 1 equals GetXP plus that gain rather than GetXP alone.
                Assert.Equal(Player(game).Item(1), GameInfo.gPlayerInfo.GetXP() + GameInfo.gPlayerInfo.xpGain);
                Assert.Equal(Player(game).candies[0], GameInfo.gPlayerInfo.GetCandyCount(1401));
                // A caught hero leaves the server's map list and the map itself, so it cannot be
                // met again.
                Assert.DoesNotContain(game.Server.State.heroes, h => h.unitId == "w1");
                Assert.DoesNotContain("Hero w1", game.Screen());
                Assert.DoesNotContain("hero_0001", game.Screen());
            }
        }

        [Fact]
        public void TheWheelChangesTheBallAndAPhotoIsSaved()
        {
            using (var game = AtTheCatch(0.99))
            {
                // With fleerate 0, a hero that breaks free under the 0.99 draw always stays, so
                // the scene comes back for another throw.
                HeroRepo.GetHeroById(1).fleerate = 0f;
                // The wheel's rows: 12, 13, ... then, with 13 loaded, 11, 12, ...
                game.Do("tap openButton");
                game.Do("tap itemPrefab(Clone) 2");
                Assert.Equal(13, CatchCore.instance.bulletItemID);
                game.Do("tap openButton");
                game.Do("tap itemPrefab(Clone) 2");
                // The second open lists the rows around the loaded ball, so the same row index now
                // yields 12 instead of 13.
                Assert.Equal(12, CatchCore.instance.bulletItemID);
                game.Do("CatchCore.Throw 1");
                // The throw spends ball 12, the one loaded from the wheel, while item 11 stays at
                // its seeded 30.
                Assert.True(game.RunUntil(() => Player(game).Item(12) == 9));
                Assert.Equal(30, Player(game).Item(11));
                // It breaks free: its name, CP and target ring show again for the next throw.
                Assert.True(game.RunUntil(() => !game.Screen().Contains("Text_HeroNameandCP")));
                // The second argument bounds the wait; the name label must vanish and then return
                // together with the HeroLock ring.
                Assert.True(game.RunUntil(() => game.Screen().Contains("Text_HeroNameandCP") && game.Screen().Contains("HeroLock"), 5));
                // The mating net's row, the last, opens the use-item window.
                game.Do("tap openButton");
                game.Do("tap itemPrefab(Clone) 6");
                Assert.Contains("Text_Name [Text \"喵碰\"]", game.Screen());

                game.Do("open ScreenShot");
                game.Do("ScreenShotWindow.ScreenShot");
                game.Do("ScreenShotWindow.Save");
                // Assert.Single demands exactly one PNG in the Pictures folder, so a save that
                // wrote none or two would fail.
                Assert.Single(Directory.GetFiles(Path.Combine(UnityEngine.Application.persistentDataPath, "Pictures"), "*.png"));
                Assert.Contains("照片已儲存。", game.Screen());
            }
        }

        [Fact]
        public void AHeroThatBreaksFreeMayFleeTheMap()
        {
            using (var game = AtTheCatch(0.99))
            {
                // Fleerate 1 with the 0.99 draw means the hero breaks free and then always flees
                // the map.
                HeroRepo.GetHeroById(1).fleerate = 1f;
                int heroes = Player(game).heros.Count;
                game.Do("CatchCore.Throw 1");
                // The catch scene closing by itself is the flee; the test then checks that w1 is
                // gone from the map.
                Assert.True(game.RunUntil(() => !game.Screen().Contains("HeroCatch")));
                Assert.DoesNotContain("Hero w1", game.Screen());
                Assert.Equal(heroes, Player(game).heros.Count);
                // The hero count is unchanged and one ball of item 11 is spent, 30 down to 29.
                Assert.Equal(29, Player(game).Item(11));
            }
        }

        [Fact]
        public void NoBallSendsNoThrowAndLeavingKeepsTheHero()
        {
            using (var game = AtTheCatch(0))
            {
                // Every ball id, plus 28, 29 and 30, is zeroed on the client only; the server's
                // item 11 stays at 30, so any refusal here comes from the client.
                foreach (int ball in CatchCore.BallIds.Concat(new[] { 28, 29, 30 }))
                    GameInfo.gPlayerInfo.UpdateItemCount(ball, 0);
                game.Do("CatchCore.Throw 1");
                // The predicate never holds, so this just runs the game for the full 3 to give a
                // throw time to go out if one were sent.
                game.RunUntil(() => false, 3);
                Assert.Contains("Dialog_SystemMessage", game.Screen());
                Assert.Equal(30, Player(game).Item(11));
                // The bullet never left the launcher, which matches the server's ball count being
                // untouched.
                Assert.False(CatchCore.instance.launcher.bullet.IsFlying());

                game.Do("CatchCore.OnClickLeave");
                game.RunUntil(() => false, 1);
                Assert.DoesNotContain("HeroCatch", game.Screen());
                // Leaving without a catch keeps w1 on the map and in the server's hero list.
                Assert.Contains("Hero w1", game.Screen());
                Assert.Contains(game.Server.State.heroes, h => h.unitId == "w1");
            }
        }
    }
}
