/*
 * Covers the client's start: guest sign-in through the loading scene to the map, registering and
 * signing in with an account, auto-login on a second start, a missing patch manifest that comes
 * back, and the news list on the login screen. Each test drives a GameRun with named actions. It
 * waits on scene components such as LoadingScene and ClientCombat appearing or staying away.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void GuestSignInLoadsThePlayerAndOpensTheMap()
        {
            using (var game = new GameRun())
            {
                game.Do("Login.OnClickGuestLogin");
                var shown = new List<string>();
                // The predicate runs on every check. It records the loading status text until the
                // map's ClientCombat exists, giving the sequence of statuses shown.
                Assert.True(game.RunUntil(() =>
                {
                    LoadingScene loading = GameRun.Find<LoadingScene>();
                    if (loading != null) shown.Add(loading.statusText.text);
                    return GameRun.Find<ClientCombat>() != null;
                }));
                Assert.Contains("載入中 100 %", shown);
                // IndexOf finds the first 100 % status and FindIndex the first loading status.
                // Greater means an earlier progress value was shown before 100 %.
                Assert.True(shown.IndexOf("載入中 100 %") > shown.FindIndex(s => s.StartsWith("載入中 ")));

                Assert.Equal(4, GameInfo.gPlayerInfo.heros.Count);
                Assert.NotNull(GameInfo.gHeroDex);
                // These counts come from the stub server's seeded player: four heroes and three
                // achievement entries.
                Assert.Equal(3, AchievementController.mInventory.Count);
                Assert.NotNull(GameInfo.gPlayerInfo.luckypicks);
                Assert.NotNull(GameInfo.gPlayerInfo.followerInventory);
                Assert.True(game.RunUntil(() => game.Screen().Contains("Nickname [Text \"Ming\"]"), 2));
            }
        }

        [Fact]
        public void AccountPanelRegistersSignsInAndRejectsAWrongPassword()
        {
            using (var game = new GameRun())
            {
                // Auto-login is off, so the later Start shows the login screen again instead of
                // signing in.
                game.Do("Login.OnValueChangeAutoLoginToggle false");
                game.Do("Login.OnClickUsernameLogin");
                game.Do("UI_OfficialAccount.EnableRegisterPanel");
                game.Do("type inputfieldRegister (0) ming@example.com");
                game.Do("type inputfieldRegister (1) secret1");
                game.Do("type inputfieldRegister (2) secret1");
                game.Do("UI_OfficialAccount.OnClickRegister");
                // A new account has no hero yet: it goes on to the avatar scene.
                Assert.True(game.RunUntil(() => GameRun.Find<UI_Customize>() != null));
                // The registration is stored on the server as a new account.
                Assert.Contains(game.Server.State.accounts, a => a.account == "ming@example.com");

                game.Start();
                game.Do("Login.OnClickUsernameLogin");
                game.Do("type inputfieldSignIn (0) ming@example.com");
                game.Do("type inputfieldSignIn (1) wrong12");
                game.Do("UI_OfficialAccount.OnClickSignIn");
                // Lets the refusal arrive before the screen is read.
                game.RunUntil(() => false, 1);
                Assert.Contains("Status [Text \"帳號密碼錯誤\"]", game.Screen());
                // The same error also shows in the account panel: the first txtStatusSignIn line
                // after the panelAccount line.
                Assert.Contains("[Text \"帳號密碼錯誤\"]", game.Screen().Split('\n').SkipWhile(l => !l.Contains("panelAccount")).First(l => l.Contains("txtStatusSignIn")));
            }
        }

        [Fact]
        public void ASecondStartSignsInByItselfWhenAutoLoginIsOn()
        {
            using (var game = new GameRun())
            {
                game.Do("Login.OnValueChangeAutoLoginToggle false");
                game.Do("Login.OnClickGuestLogin");
                Assert.True(game.RunUntil(() => GameRun.Find<ClientCombat>() != null));
                game.Start();
                // With auto-login off, the restart shows no loading scene within 3.
                Assert.False(game.RunUntil(() => GameRun.Find<LoadingScene>() != null, 3));

                game.Do("Login.OnValueChangeAutoLoginToggle true");
                game.Do("Login.OnClickGuestLogin");
                Assert.True(game.RunUntil(() => GameRun.Find<ClientCombat>() != null));
                string player = GameInfo.gPlayerInfo.nickname;
                // The client's player info is cleared, so a match after the restart proves the
                // automatic sign-in loaded it again.
                GameInfo.gPlayerInfo = null;
                game.Start();
                Assert.True(game.RunUntil(() => GameRun.Find<ClientCombat>() != null));
                Assert.Equal(player, GameInfo.gPlayerInfo.nickname);
            }
        }

        [Fact]
        public void AMissingPatchManifestAsksToResumeAndGoesOnOnceItIsBack()
        {
            using (var game = new GameRun())
            {
                game.Server.PatchAvailable = false;
                game.Do("Login.OnClickGuestLogin");
                // With the patch unavailable, the loading scene opens its resume dialog, and the
                // text reports the failed download.
                Assert.True(game.RunUntil(() => GameRun.Find<LoadingScene>() != null && GameRun.Find<LoadingScene>().resumePatchDialog.activeSelf));
                Assert.Contains("下載失敗", GameRun.Find<LoadingScene>().resumePatchText.text);

                game.Do("LoadingScene.OnClickResume");
                // Resuming while the patch is still missing brings the dialog back within 3.
                Assert.True(game.RunUntil(() => GameRun.Find<LoadingScene>().resumePatchDialog.activeSelf, 3));

                game.Server.PatchAvailable = true;
                game.Do("LoadingScene.OnClickResume");
                // Once the patch is back, resuming goes on to the map.
                Assert.True(game.RunUntil(() => GameRun.Find<ClientCombat>() != null));
            }
        }

        [Fact]
        public void NewsListShowsTheServersAnnouncements()
        {
            using (var game = new GameRun())
            {
                // The screen is read before any action. Every announcement title must already be
                // listed.
                string screen = game.Screen();
                foreach (var news in game.Server.State.announcements)
                {
                    Assert.Contains("Title [Text \"" + news.title + "\"]", screen);
                }
            }
        }
    }
}
