/*
 * Covers family boss summons and fights, flag battles on the map, and limit-skill effects, all
 * against the stub server. Summon tests open the summon window and hand it family 3 the way
 * OpenSummon does, then summon and fight through BossFIGHTManager. They check the server's boss
 * hp, damages, kills and the player's lucky picks. Flag tests tap a Dragon Gate flag, fight its
 * guard through CrystalFightManager's buttons, and check that the flag is gone and the rewards are
 * paid. The limit-skill test applies effects directly to a live fight's agents and checks the stat
 * changes. Writes to server state go under a lock on it.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GUI.UI_Fight;
using StubServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zallevex.JsonContractor;

namespace Game.Tests
{
    public class FightTests
    {
        // Signed in as the seeded player, leader of family 3, with Dragon Gate's flags around.
        static GameRun OnTheMap()
        {
            // Signing in is all it takes to be on the map; the seed puts Dragon Gate's flags
            // there.
            return new GameRun().SignIn();
        }

        // The summon window as the family window hands it the family.
        static void OpenSummon(GameRun game)
        {
            game.Do("open Summon");
            // Funds of 800 match what the server seeds for family 3, so the window and the server
            // agree before any summon.
            game.Do("UI_Summon.Init 3 {\"gid\":3,\"funds\":800}");
            // The boss rows show once Init has filled the window.
            Assert.True(game.RunUntil(() => game.Screen().Contains("BossData(Clone)"), 5));
        }

        static Guild Family(GameRun game)
        {
            return game.Server.State.FindGuild(3);
        }

        [Fact]
        public void SummonTakesItsCostFromTheFamilyAndShowsTheBoss()
        {
            using (var game = OnTheMap())
            {
                OpenSummon(game);
                // The boss shown first costs 500 energy, so a summon leaves 800 − 500 = 300 in
                // family funds.
                Assert.Contains("Energy [Text \"500\"]", game.Screen());
                game.Do("UI_SummonData.OnSummonButton");
                game.Do("UI_YesNoDialog.OnClickYes");
                // A fresh boss shows its full HP bar, 1500 of 1500.
                Assert.True(game.RunUntil(() => game.Screen().Contains("ValueText [Text \"1500/1500\"]"), 5));
                Assert.Equal(300, Family(game).funds);
                Assert.Contains("BossName [Text \"九尾炎狐\"]", game.Screen());
                // The summoned boss's card names its rank in the reward dialog.
                game.Do("UI_SummonData.OnRewardButton");
                Assert.Contains("RankName [Text \"Fox Den\"]", game.Screen());
            }
        }

        [Fact]
        public void SummonShortOfFundsAndAFightWithNoHeroAreRefused()
        {
            using (var game = OnTheMap())
            {
                OpenSummon(game);
                // Boss row 2 is refused for lack of family energy, and funds stay at 800.
                game.Do("UI_Summon.OnSummonButton 2");
                Assert.True(game.RunUntil(() => game.Screen().Contains("家族能量不足。"), 5));
                Assert.Equal(800, Family(game).funds);
                Assert.Null(Family(game).boss.rank);

                game.Do("UI_OkDialog.OnClickOk");
                game.Do("UI_Summon.OnSummonButton 1");
                // Boss row 1 is within the 800, and the server then marks the boss with rank "1".
                Assert.True(game.RunUntil(() => Family(game).boss.rank == "1", 5));
                game.Do("UI_Summon.OnTeamButton");
                game.Do("UI_SummonTeamDialog.OnFightButton");
                game.RunUntil(() => false, 1);
                // Fighting with no hero selected is refused on screen, and the server records no
                // join.
                Assert.Contains("請選擇出戰武將。", game.Screen());
                Assert.Empty(Family(game).boss.joins);
            }
        }

        [Fact]
        public void BossFightEndsAndItsDamageGoesOnTheLeaderboard()
        {
            using (var game = OnTheMap())
            {
                OpenSummon(game);
                game.Do("UI_Summon.OnSummonButton 1");
                Assert.True(game.RunUntil(() => Family(game).boss.rank == "1", 5));
                // Boss hp is cut to 200 under the lock, so the fight ends quickly and its total
                // damage is a known 200.
                lock (game.Server.State) Family(game).boss.hp = 200;
                game.Do("UI_Summon.OnTeamButton");
                // Two heroes are picked into the team; without a pick the fight is refused, as in
                // the test before.
                game.Do("UI_SummonTeamDialog.OnHeroSelected 0 0");
                game.Do("UI_SummonTeamDialog.OnHeroSelected 1 1");
                game.Do("UI_SummonTeamDialog.OnFightButton");
                Assert.True(game.RunUntil(() => game.Screen().Contains("EnemyHUD (0) [Text \"九尾炎狐 Lv1 HP"), 5));
                // The agent is kept before the fight ends because, once dead, it no longer comes
                // back from the living-enemies list.
                Agent fallen = GameRun.Find<BossFIGHTManager>().GetLivingActiveEnemyAgents()[0];
                game.Do("BossFIGHTManager.PerformPlayerBlock");
                // The victory text may take many rounds, hence the long bound of 100.
                Assert.True(game.RunUntil(() => game.Screen().Contains("勝利！造成"), 100));
                // The killing blow reaches the boss's HUD (hidden then) and plays its fall.
                Assert.EndsWith("HP 0/1500", fallen.GetHUD().GetComponent<Text>().text);
                Assert.True(fallen.GetComponentInChildren<Animation>().IsPlaying("dying"));

                GuildBoss boss = Family(game).boss;
                Assert.Equal(0, boss.hp);
                // Kills for rank "1" reads 2 after this kill, and the leaderboard entry for uid 1
                // holds the full 200 damage.
                Assert.Equal(2, boss.Kills("1"));
                Assert.Equal(200, boss.damages.Single(d => d.uid == 1).damage);
                // Settled: the clear and hit lucky picks (10001, 10002) to the player, who fought and hit it.
                Assert.Null(boss.rank);
                // Once settled, the boss rank is cleared and the lucky picks land in the player's
                // luckypicks counts.
                Assert.Equal(new[] { 3, 2, 0 }, game.Server.State.FindPlayer(1).luckypicks);

                game.Do("UI_OkDialog.OnClickOk");
                OpenSummon(game);
                // Reopened, the window shows the kill count of 2 and no pending-settlement label.
                Assert.Contains("KilledCount [Text \"2\"]", game.Screen());
                Assert.DoesNotContain("RemainTime [Text \"處理中…\"]", game.Screen());
                game.Do("UI_Summon.OnLeaderboardButton");
                Assert.True(game.RunUntil(() => game.Screen().Contains("TotalDamage [Text \"200\"]"), 5));
            }
        }

        [Fact]
        public void AWonFlagAttackTakesTheFlagDownAndGivesItsReward()
        {
            using (var game = OnTheMap())
            {
                // Dragon Gate's main flag cannot be attacked.
                game.Do("tap Flag 7_1");
                // Tapping the main flag leaves the CrystalFight window inactive, so no fight
                // starts.
                Assert.False(UIManager.GetWindowGameObject(WindowTypes.CrystalFight).activeSelf);

                game.Do("tap Flag 7_2");
                CrystalFightManager fight = GameRun.Find<CrystalFightManager>();
                Assert.True(game.RunUntil(() => fight.IsInBattle(), 5));
                Agent guard = fight.GetLivingActiveEnemyAgents()[0];
                game.Do("CrystalFightManager.BlockButtonPressed");
                // Right after Block, the GuardButton is not interactable, so blocking cannot be
                // pressed again at once.
                Assert.False(fight.GuardButton.interactable);
                while (fight.IsInBattle())
                {
                    // Attacks one at a time with a 1-second idle between them until the battle
                    // ends.
                    game.Do("CrystalFightManager.AttackButtonPressed");
                    game.RunUntil(() => false, 1);
                }
                Assert.True(game.RunUntil(() => game.Screen().Contains("Text_HonorPoint [Text \"20\"]"), 5));
                Assert.Contains("    Win", game.Screen());
                // The guard's HUD ends at HP 0 of 88, at Lv9.
                Assert.Contains("EnemyHUD (0) [Text \"九尾炎狐 Lv9 HP 0/88\"]", game.Screen());
                Assert.True(guard.GetComponentInChildren<Animation>().IsPlaying("dying"));

                Assert.DoesNotContain("Flag 7_2", game.Screen());
                Assert.DoesNotContain(game.Server.State.flags, f => f.id == 2);
                // A won flag adds 30 to family funds, 800 + 30 = 830, and gives the player 10
                // contribution and 40 of item 4.
                Assert.Equal(830, Family(game).funds);
                Player player = game.Server.State.FindPlayer(1);
                Assert.Equal(10, player.contribution);
                Assert.Equal(40, player.Item(4));
                // The fight's hp for hero 3 is written back, so the client's and server's values
                // match.
                Assert.Equal(GameInfo.gPlayerInfo.heros[3].hp, (int)player.heros[3]["hp"]);
                // After the battle, the client is no longer flagged as on the guild server.
                Assert.False(GameInfo.gIsInGuildSever);
            }
        }

        [Fact]
        public void AFlagGuardWithASingleSpecialSkillFightsWithIt()
        {
            // The run is made without SignIn so the flag can be changed before the client loads
            // the flags.
            using (var game = new GameRun())
            {
                // Flag 7_2 guarded by the Fox, whose special skill text is the one id "201".
                game.Server.State.flags.First(f => f.id == 2).bossid = 1;
                game.SignIn();
                game.Do("tap Flag 7_2");
                CrystalFightManager fight = GameRun.Find<CrystalFightManager>();
                Assert.True(game.RunUntil(() => fight.IsInBattle(), 5));
                // A special skill text holding one id still becomes that skill, 201, on the
                // guard's stats.
                Assert.Equal(201, fight.GetLivingActiveEnemyAgents()[0].hero.stats.sk.spid);
            }
        }

        [Fact]
        public void LimitSkillsChangeTheStatsOfTheirTarget()
        {
            using (var game = OnTheMap())
            {
                game.Do("tap Flag 7_2");
                CrystalFightManager fight = GameRun.Find<CrystalFightManager>();
                Assert.True(game.RunUntil(() => fight.IsInBattle(), 5));
                Agent hero = fight.GetLivingActivePlayerAgents()[0];
                Agent guard = fight.GetLivingActiveEnemyAgents()[0];
                // Gives the first hero limit skill 1 at level 1; the same stats object is changed
                // below to try skills 2 and 3.
                hero.hero.stats.lmsks = new LimitSkills() { sks = new List<int>() { 1 }, lv = 1 };

                // Damage: 10 % of the guard's hp at once and at each second of its four.
                int hp = guard.hero.stats.hp;
                LimitSkillEffectBase effect = hero.CreateLimitSkillEffect(guard);
                Assert.True(hero.HasLimitSkillApplyToEnemy());
                Assert.False(effect.Apply());
                // Integer division: a guard at 880 hp would drop by 88 to 792 on Apply.
                Assert.Equal(hp - hp / 10, guard.hero.stats.hp);
                hp = guard.hero.stats.hp;
                // The first second's tick takes 10 % of the hp left after Apply; Update returns 0
                // while the effect runs.
                Assert.Equal(0, effect.Update(1f));
                Assert.Equal(hp - hp / 10, guard.hero.stats.hp);
                // After 1 + 3 = 4 seconds in total, Update returns 1 instead of 0.
                Assert.Equal(1, effect.Update(3f));

                // Heal: 10 % of the caster's own max hp.
                hero.hero.stats.lmsks.sks[0] = 2;
                // Hp is set to 5 so the heal's gain is exact: with hpMax 300 it would become 5 +
                // 30 = 35.
                hero.hero.stats.hp = 5;
                effect = hero.CreateLimitSkillEffect(guard);
                // The heal does not apply to an enemy, so its target is the caster itself.
                Assert.False(hero.HasLimitSkillApplyToEnemy());
                effect.Apply();
                Assert.Equal(5 + hero.hero.stats.hpMax / 10, hero.hero.stats.hp);

                // Stun: the guard can do nothing for four seconds.
                hero.hero.stats.lmsks.sks[0] = 3;
                hero.CreateLimitSkillEffect(guard).Apply();
                Assert.Equal(Hero.ActionType.Stun, guard.hero.GetCurrentAction());
                // The stun sets the guard's current action to Stun for the full 4 seconds.
                Assert.Equal(4f, guard.hero.TimeLeftOnAction());
            }
        }
    }
}
