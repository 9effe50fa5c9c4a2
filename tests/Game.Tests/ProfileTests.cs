/*
 * Drives the client against a stub server through profile flows: a new player creates an avatar
 * and nickname, bad nicknames are refused, the avatar is re-customised from the profile, settings
 * survive a restart, the player signs out, and the leaderboard is shown. Each test gets a GameRun,
 * sends named UI actions with Do, and waits with RunUntil. It then checks both the rendered screen
 * text and the player stored on the server. OnTheMap and NewPlayer build the two starting states;
 * Under slices one subtree out of the screen text.
 */
using System.Collections.Generic;
using System.Linq;
using StubServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zallevex.Repository;

namespace Game.Tests
{
    public class ProfileTests
    {
        static GameRun OnTheMap()
        {
            // The seeded player, signed in and on the map; later tests read it back as player 1.
            return new GameRun().SignIn();
        }

        // Signed in as a player that has no profile yet: the avatar screen.
        static GameRun NewPlayer(out Player player)
        {
            var game = new GameRun();
            // Marking the new player as the server's guest makes the guest login button sign in as
            // that player rather than the seeded one.
            player = game.Server.State.AddNewPlayer();
            game.Server.State.guestplayer = player.id;
            game.Do("Login.OnClickGuestLogin");
            Assert.True(game.RunUntil(() => GameRun.Find<UI_Customize>() != null));
            return game;
        }

        // The lines of the screen under the root of that name.
        static List<string> Under(string screen, string root)
        {
            // Skips to the line equal to root, then keeps the following lines while they start
            // with a space. For example, "UI\n  A\n  B\nMap" with root "UI" gives ["  A", "  B"].
            // A missing root gives an empty list. The indentation is kept, so callers can match on
            // depth.
            return screen.Split('\n').SkipWhile(l => l != root).Skip(1).TakeWhile(l => l.StartsWith(" ")).ToList();
        }

        [Fact]
        public void ANewPlayerMakesItsAvatarAndEntersTheMapUnderItsNickname()
        {
            using (var game = NewPlayer(out Player player))
            {
                game.Do("UI_Customize.OnGenderButton");
                game.Do("UI_Customize.OnChangePart Hair");
                game.Do("UI_Customize.OnNextColor");
                game.Do("UI_Customize.OnOkButton");
                // A nickname in use is refused, and the screen's hourglass goes.
                game.Do("type Nickname Ming");
                game.Do("UI_Customize.OnNicknameDialogYesButton");
                // The refusal comes back from the server, so this waits up to 5. The text is
                // compared in its localized form.
                Assert.True(game.RunUntil(() => game.Screen().Contains("[Text \"" + GUILocalizationRepo.GetLocalizedSysMsgByName("sys_NickNameUsed") + "\"]"), 5));
                Assert.DoesNotContain(Under(game.Screen(), "Customisation"), l => l.Contains("Hourglass"));
                game.Do("type Nickname Kai");
                game.Do("UI_Customize.OnNicknameDialogYesButton");
                Assert.True(game.RunUntil(() => GameRun.Find<ClientCombat>() != null));
                // The nickname on the map is checked only after the combat scene exists.
                Assert.True(game.RunUntil(() => game.Screen().Contains("Nickname [Text \"Kai\"]"), 2));

                Assert.Equal("Kai", player.nickname);
                Assert.Equal(0, player.gender);
                // One OnNextColor press leaves a single 2 among the nine colour slots; the others
                // stay at 1.
                Assert.Equal(new[] { 1, 2, 1, 1, 1, 1, 1, 1, 1 }, player.colors);
                Assert.NotEmpty(player.heros);
            }
        }

        [Fact]
        public void AnEmptyOrVulgarNicknameShowsTheNotificationAndSendsNothing()
        {
            using (var game = NewPlayer(out Player player))
            {
                game.Do("UI_Customize.OnOkButton");
                // Nothing has been typed, so the empty nickname is refused on the client, and the
                // notification shows at once without waiting.
                game.Do("UI_Customize.OnNicknameDialogYesButton");
                Assert.Contains("NicknameNotificationText [Text \"" + GUILocalizationRepo.GetLocalizedSysMsgByName("sys_NickNameHasInvalidChar") + "\"]", game.Screen());

                game.Do("type Nickname 笨蛋王");
                game.Do("UI_Customize.OnNicknameDialogYesButton");
                // The condition never holds, so the game runs its full 1 and any stray request has
                // time to reach the server before the checks below.
                game.RunUntil(() => false, 1);
                // A vulgar nickname is refused with the matched word shown in brackets after the
                // localized message.
                Assert.Contains("NicknameNotificationText [Text \"" + GUILocalizationRepo.GetLocalizedSysMsgByName("sys_Has_Vulgarities") + " [笨蛋]\"]", game.Screen());
                Assert.Equal("", player.nickname);
                Assert.Empty(player.heros);
                Assert.NotNull(GameRun.Find<UI_Customize>());
            }
        }

        [Fact]
        public void TheProfilesCustomisePanelSavesTheAvatarAndTheMapShowsIt()
        {
            using (var game = OnTheMap())
            {
                game.Do("open Profile");
                game.Do("UI_Profile.OnCustomizeButton");
                // Opened from the profile, the customise screen shows neither the nickname dialog
                // nor an hourglass under the UI root.
                Assert.DoesNotContain(Under(game.Screen(), "UI"), l => l.Contains("NicknameDialog") || l.Contains("Hourglass"));
                game.Do("UI_Customize.OnGenderButton");
                game.Do("UI_Customize.OnChangePart Upper");
                game.Do("UI_Customize.OnNextColor");
                game.Do("UI_Customize.OnOkButton");
                // The change goes through a yes/no dialog; the customise screen closes only after
                // the yes.
                game.Do("UI_YesNoDialog.OnClickYes");
                Assert.True(game.RunUntil(() => GameRun.Find<UI_Customize>() == null, 2));

                Player player = game.Server.State.FindPlayer(1);
                Assert.Equal(1, player.gender);
                Assert.Equal(new[] { 1, 2, 1, 1, 1, 1, 1, 1, 1 }, player.colors);
                string screen = game.Screen();
                Assert.Contains("Portrait [Image portrait_1]", screen);
                // The leading spaces matter here. Two spaces put the female avatar directly under
                // LocalPlayer, and six spaces put the one under UI deeper in that tree.
                Assert.Contains("  prefab_avatar_female(Clone)", Under(screen, "LocalPlayer"));
                Assert.Contains("      prefab_avatar_female(Clone)", Under(screen, "UI"));
            }
        }

        [Fact]
        public void SettingsAreSavedAndReadBackOnTheNextStart()
        {
            using (var game = OnTheMap())
            {
                game.Do("open Settings");
                Assert.Contains("toggleSFX [Toggle on]", game.Screen());
                game.Do("tap toggleSFX");
                // The toggle is tapped and its handler is called, so the next start must find
                // sound effects off.
                game.Do("UI_Settings.ToggleSoundFX");

                // The next start signs in by itself; its settings are read at once.
                game.Start();
                Assert.False(GameSettings.SoundFXEnabled);
                // The stop s1 label appearing on screen marks that the map has loaded.
                Assert.True(game.RunUntil(() => game.Screen().Contains("Stop s1")));
                game.Do("open Settings");
                Assert.Contains("toggleSFX [Toggle off]", game.Screen());
                Assert.Contains("toggleGuildSightLine [Toggle on]", game.Screen());
                game.Do("UI_Settings.OnClickLicenses");
                Assert.Contains("scrollText [Text \"" + GUILocalizationRepo.GetLocalizedString("settings_licenses_text") + "\"]", game.Screen());
            }
        }

        [Fact]
        public void SignOutGoesBackToLoginAndTheNextStartWaitsForASignIn()
        {
            using (var game = OnTheMap())
            {
                game.Do("open Settings");
                game.Do("UI_Settings.OnClickSignOut");
                Assert.True(game.RunUntil(() => GameRun.Find<Login>() != null));
                Assert.Null(GameRun.Find<ClientCombat>());

                game.Start();
                // False means no loading scene appeared within 3. After sign-out, the next start
                // stays on the login screen.
                Assert.False(game.RunUntil(() => GameRun.Find<LoadingScene>() != null, 3));
            }
        }

        [Fact]
        public void LeaderboardRanksThePlayersAndShowsARowsHero()
        {
            using (var game = OnTheMap())
            {
                game.Do("open Leaderboard");
                UI_Leaderboard board = GameRun.Find<UI_Leaderboard>();
                // Each row becomes its name plus the last space-separated word of its rank text.
                // For example, a row named X with rank text "Lv 22" gives "X 22".
                List<string> Rows() => board.RankContent.GetComponentsInChildren<UI_Leaderboard_Data>()
                    .Select(r => r.Name.text + " " + r.RankValue.text.Split(' ').Last()).ToList();
                // The rows are filled from a server reply, so their count is awaited before the
                // order is compared.
                Assert.True(game.RunUntil(() => Rows().Count == 5, 2));
                Assert.Equal(new[] { "Dai 22", "Aki 15", "Ming 12", "Lin 8", "Wu 5" }, Rows());

                board.TypeContent.GetChild(1).GetComponent<UI_Leaderboard_GameIcon>().OnClick();
                // The second tab ranks by the server's records.topone, and the seeded player's own
                // value must be positive for the row check to mean anything.
                int ming = game.Server.State.FindPlayer(1).records.topone;
                Assert.True(ming > 0);
                Assert.True(game.RunUntil(() => Rows().SequenceEqual(new[] { "Dai 1021", "Aki 690", "Ming " + ming, "Lin 0", "Wu 0" }), 2));
                // The player's own rank row at the bottom matches the row in the list.
                Assert.Equal("Ming " + ming, board.MyRankData.Name.text + " " + board.MyRankData.RankValue.text.Split(' ').Last());

                board.RankContent.GetChild(0).GetComponent<UI_Leaderboard_Data>().OnClick_HeroDetail();
                // Tapping the top row opens its hero's detail, which is expected to show hero 3.
                Assert.True(game.RunUntil(() => game.Screen().Contains("NameText [Text \"" + HeroRepo.GetHeroById(3).localizedname + "\"]"), 2));
                // Dai's stored power is his top hero's CP.
                Assert.Contains("[Text \"1021\"]", game.Screen());

                // Family rows carry their family's icon and level.
                board.TypeContent.GetChild(2).GetComponent<UI_Leaderboard_GameIcon>().OnClick();
                Assert.True(game.RunUntil(() => Rows().SequenceEqual(new[] { "Dragon Gate 120", "Jade Lotus 0" }), 2));
                // Each family row's icon is read as its sprite name and its level text, in row
                // order.
                Assert.Equal(new[] { "Tiger 2", "Dragon 1" }, board.RankContent.GetComponentsInChildren<UI_FamilyIcon>()
                    .Select(i => i.transform.Find("Icon").GetComponent<Image>().sprite.name + " " + i.transform.Find("Level").GetComponent<Text>().text));
            }
        }
    }
}
