/*
 * Checks reward flows against the stub server: the daily login window, mail collection, a claim
 * answered after its window closed, and achievement progress and collection claims. Most
 * assertions compare the player stored on the server with the client's GameInfo copy, so both
 * sides must agree. SystemMessage reads the text of the system message dialog, where refusals
 * show.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zallevex.Repository;

namespace Game.Tests
{
    public class RewardTests
    {
        static string SystemMessage()
        {
            return UIManager.GetWindowGameObject(WindowTypes.Dialog_SystemMessage).GetComponent<UI_OkDialog>().Message.text;
        }

        [Fact]
        public void DailyLoginOpensOnTheFirstSignInOfTheDayOnly()
        {
            using (var game = new GameRun())
            {
                // Clearing the stored last sign-in entry makes this sign-in the first of the day.
                game.Server.State.FindPlayer(1).extra["signgroup"]["last"] = "";
                game.SignIn();
                UI_DailyLogin window = GameRun.Find<UI_DailyLogin>();
                Assert.NotNull(window);
                Assert.Equal("金幣\nx300", window.currentDayLootCountText.text);
                // Only the first day's icon carries the signed mark.
                Assert.True(window.rewardIcons[0].GetComponent<DailyLoginRewardData>().signObj.activeSelf);
                Assert.False(window.rewardIcons[1].GetComponent<DailyLoginRewardData>().signObj.activeSelf);
                // Coins, item 0, include the 300 from today's reward.
                Assert.Equal(5300, GameInfo.gPlayerInfo.items[0]);

                // The next start signs in by itself.
                game.Start();
                Assert.True(game.RunUntil(() => game.Screen().Contains("Stop s1")));
                Assert.Null(GameRun.Find<UI_DailyLogin>());
                // The count is unchanged after the automatic second sign-in, so the reward was not
                // paid twice.
                Assert.Equal(5300, GameInfo.gPlayerInfo.items[0]);
            }
        }

        [Fact]
        public void MailIsCollectedOnceAndItsIconGoes()
        {
            using (var game = new GameRun().SignIn())
            {
                game.Do("UIHud.OnClickMail");
                Assert.True(game.RunUntil(() => GameRun.Find<UI_Mail_Detail>() != null));
                UI_Mail_Detail row = GameRun.Find<UI_Mail_Detail>();
                // A second tap before the answer is refused by the server: the items come once.
                row.OnClicked_Collect();
                // Both calls go out before any reply. The 5500 below shows the items were added
                // once.
                row.OnClicked_Collect();
                Assert.True(game.RunUntil(() => GameRun.Find<UI_RewardDialog>() != null));
                // Lets any late reply land before the counts are read.
                game.RunUntil(() => false, 1);

                Assert.Equal(5500, game.Server.State.FindPlayer(1).items[0]);
                Assert.Equal(5500, GameInfo.gPlayerInfo.items[0]);

                // The second mail, sent two days before the server's start, has 28 days left.
                row = GameRun.Find<UI_Mail_Detail>();
                Assert.Equal("Gym week", row.Title.text);
                // Read as hours and minutes, 28 days is 672 hours, so the countdown already reads
                // 671 and some minutes.
                Assert.StartsWith("671:5", row.Expiry.text);
                Assert.True(UIManager.UIHud.Mail.activeSelf);
                row.OnClicked_Collect();
                Assert.True(game.RunUntil(() => GameRun.Find<UI_Mail_Detail>() == null));
                Assert.Empty(game.Server.State.FindPlayer(1).records.mails);
                Assert.Equal(120, GameInfo.gPlayerInfo.GetDiamond());
                // After the last mail is collected, the mail list is empty on the server and the
                // HUD mail icon is hidden.
                Assert.False(UIManager.UIHud.Mail.activeSelf);
            }
        }

        [Fact]
        public void AClaimAnsweredAfterTheMailClosedStopsTheHourglass()
        {
            using (var game = new GameRun().SignIn())
            {
                game.Do("UIHud.OnClickMail");
                Assert.True(game.RunUntil(() => GameRun.Find<UI_Mail_Detail>() != null));
                GameRun.Find<UI_Mail_Detail>().OnClicked_Collect();
                // The mail window closes while the claim is still in flight. The late reply must
                // still show the reward and clear the hourglass.
                UIManager.GetWindowGameObject(WindowTypes.Dialog_Mail).GetComponent<UIWindow>().ClickClose();
                Assert.True(game.RunUntil(() => GameRun.Find<UI_RewardDialog>() != null, 5));
                Assert.Null(GameRun.Find<UI_Hourglass>());
            }
        }

        [Fact]
        public void AchievementsShowProgressAndOnlyAFinishedCollectionIsClaimedOnce()
        {
            using (var game = new GameRun().SignIn())
            {
                game.Do("open AchievementCommon");
                // The first achievement row reads its title, its goal and 12 of 50.
                Assert.Contains("[Text \"捕捉達人\\n捕捉武將\\n12 / 50\"]", game.Screen());
                // Collection rows are only built once their tab is opened.
                Assert.DoesNotContain("collectionNameText", game.Screen());

                game.Do("tap achToggle");
                TypeCollectionData[] rows = Object.FindObjectsOfType<TypeCollectionData>();
                Assert.Equal(new[] { "火狐家族", "水龜家族" }, rows.Select(r => r.collectionNameText.text));
                // Only the first collection is finished. Claiming it records id 1 on the server,
                // adds coins, and switches the row to its collected button.
                rows[0].ClaimReward();
                Assert.True(game.RunUntil(() => GameRun.Find<UI_RewardDialog>() != null));
                Assert.Equal(new[] { 1 }, game.Server.State.FindPlayer(1).records.collection);
                Assert.Equal(6000, game.Server.State.FindPlayer(1).items[0]);
                Assert.True(rows[0].collectedBtnObj.activeSelf);
                Assert.False(rows[0].collectBtn.gameObject.activeInHierarchy);

                rows[0].ClaimReward();
                // A repeat claim is refused at once on the client, with no wait for the server.
                Assert.Equal("獎勵已經領取過了。", SystemMessage());
                rows[1].ClaimReward();
                game.RunUntil(() => false, 1);
                // The unfinished second collection gets the localized target-not-reached message,
                // and the server's list stays [1].
                Assert.Equal(GUILocalizationRepo.GetLocalizedSysMsgByName("achievement_CollectionTargetNotReached"), SystemMessage());
                Assert.Equal(new[] { 1 }, game.Server.State.FindPlayer(1).records.collection);
            }
        }

        [Fact]
        public void AchievementsOpenedAgainAfterTheCollectionsTabShowTheirProgressNow()
        {
            using (var game = new GameRun().SignIn())
            {
                game.Do("open AchievementCommon");
                game.Do("tap achToggle");
                // The collections tab is used and the window closed, then a hero is evolved, which
                // should move the evolve achievement.
                game.Do("UIWindow.ClickClose");
                game.Do("open Heroes");
                game.Do("HeroScrollView.OpenHeroDetail 0");
                game.Do("UI_Hero_Detail.OnClicked_Evolve");
                Assert.True(game.RunUntil(() => game.Screen().Contains("NameText [Text \"炎狐\"]"), 10));

                game.Do("open AchievementCommon");
                // Reopened, the achievements show the current evolve count of 1 of 10.
                Assert.Contains("[Text \"進化專家\\n進化武將\\n1 / 10\"]", game.Screen());
            }
        }
    }
}
