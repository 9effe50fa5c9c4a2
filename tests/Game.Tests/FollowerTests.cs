/*
 * Covers the follower screen against the stub server: customising, the wardrobe, switching and
 * replacing followers, feeding, exploring, lucky-pick draws, AR photos and framing. Most tests
 * start from OnTheFollowerScreen, which signs in, opens the window and waits for the detail
 * screen's model. They then drive the UI through game.Do or by calling components directly.
 * Results are checked in the server's followerInventory JSON through ServerBag, against the
 * client's GameInfo, and through Shown, which reads a named Text in a window. One test switches
 * CurrentCulture and restores it in a finally block, so later tests run in the culture they
 * started with.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class FollowerTests
    {
        // Signed in as the seeded player, with the follower screen open on its first follower.
        static GameRun OnTheFollowerScreen(GameRun game = null)
        {
            // A caller can pass a run whose server state was set beforehand, so the client signs
            // in already seeing it.
            game = (game ?? new GameRun()).SignIn();
            game.Do("open Follower");
            // The first follower's model being loaded marks the screen as ready.
            Assert.True(game.RunUntil(() => Detail.FollowerAsyncModel.mModel != null, 5));
            return game;
        }

        static UI_Follower_Detail Detail
        {
            get { return UIManager.GetWindowGameObject(WindowTypes.Follower).GetComponent<UI_Follower_Detail>(); }
        }

        static JObject ServerBag(GameRun game)
        {
            // The seeded player's follower data on the server, as JSON.
            return game.Server.State.players[0].followerInventory;
        }

        static string Shown(WindowTypes window, string field)
        {
            // First throws if the window has no Text with that name, so a missing field fails the
            // test here.
            return UIManager.GetWindowGameObject(window).GetComponentsInChildren<UnityEngine.UI.Text>().First(t => t.name == field).text;
        }

        [Fact]
        public void CustomiseWardrobeSwitchReplaceAndPhotoAreKeptAfterASecondStart()
        {
            using (var game = OnTheFollowerScreen())
            {
                game.Do("UI_Follower_Detail.OnClicked_OpenCustomize");
                game.Do("UI_Follower_Customize.OnClicked_Hair");
                // The item picked while the hair part is open is stored as the avatar's haircolor,
                // 20116.
                game.Do("UI_Follower_Customize.onItemSelected 20116");
                game.Do("UI_Follower_Customize.OnClicked_BackPart");
                game.Do("UI_Follower_Customize.OnClicked_OpenWardrobe");
                game.Do("UI_Follower_WardrobePrefab.OnClicked_ChangeSuit");
                // Changing the suit swaps in the second body model; the idle second lets it load
                // before the screen is read.
                game.RunUntil(() => false, 1);
                Assert.Contains("F_Body_2(Clone)", game.Screen());
                game.Do("UI_Follower_Detail.OnClicked_CloseCustomize");
                game.RunUntil(() => false, 1);
                JToken saved = ServerBag(game)["followers"]["1"]["avatar"];
                // Closing the customiser saves the avatar: hair 20111, body 20114, back 20115,
                // haircolor 20116.
                Assert.Equal(new[] { 20111, 20114, 20115, 20116 }, new[] { "hair", "body", "back", "haircolor" }.Select(s => (int)saved[s]));

                game.Do("UI_Follower_Detail.OnClicked_ChangeFollower");
                // Calls OnClick directly on the icon whose name text is 小兔, instead of going
                // through a tap.
                Object.FindObjectsOfType<UI_Follower_GameIcon>().First(i => i.Name.text == "小兔").OnClick();
                Assert.True(game.RunUntil(() => Detail.ScreenInteract.Model != null, 2));
                Assert.Equal("小兔", Shown(WindowTypes.Follower, "Name"));
                game.Do("UI_Follower_Interact.OnClicked");
                // Interacting leaves a Jump clip among the model's animation states.
                Assert.Contains(Detail.FollowerAsyncModel.mModel.GetComponent<Animation>().Cast<AnimationState>(), clip => clip.name == "Jump");
                game.Do("UI_Follower_Detail.OnClicked_OpenMenu");
                game.Do("UI_Follower_Menu.OnToggleReplace true");
                // Replacing puts the follower's hair model on the local player's avatar, and the
                // server records replaceid 2.
                Assert.True(game.RunUntil(() => GameInfo.gLocalPlayer.AnimObj.GetComponentsInChildren<Transform>().Any(t => t.name == "F_Hair_2(Clone)"), 3));
                Assert.Equal(2, (int)ServerBag(game)["replaceid"]);

                game.Do("UI_Follower_Detail.OnClicked_ARCamera");
                // The AR view lists its play-action buttons, with the first labelled 待機.
                Assert.Contains("Button_PlayAction(Clone) [Text \"待機\"]", game.Screen());
                game.Do("UI_FollowerAR.ScreenShot");
                // The half second gives the capture time to finish before the photo is saved.
                game.RunUntil(() => false, 0.5f);
                game.Do("UI_FollowerAR.SavePhoto");
                // Exactly one PNG must be in the data path after the save.
                Assert.Single(Directory.GetFiles(Engine.PersistentDataPath, "*.png"));
                Assert.Equal("照片已儲存。", Shown(WindowTypes.Dialog_SystemMessage, "Message"));

                // It signs in by itself.
                game.Start();
                // After the restart, the replaced follower's hair is back on screen and the saved
                // body 20114 is still in the client's inventory.
                Assert.True(game.RunUntil(() => game.Screen().Contains("F_Hair_2(Clone)")));
                Assert.Equal(20114, GameInfo.gPlayerInfo.followerInventory.GetFollowerInfo(1).avatar.body);
            }
        }

        [Fact]
        public void ABodyChangedAndBackWhileTheFirstLoadsShowsOneModel()
        {
            using (var game = new GameRun().SignIn())
            {
                // The screen's first body is still loading when the body is changed and back.
                UIManager.OpenWindow(WindowTypes.Follower);
                // Both changes are made before the window's first body has finished loading.
                Detail.FollowerAsyncModel.ChangeItem(20114);
                Detail.FollowerAsyncModel.ChangeItem(20104);
                game.RunUntil(() => false, 1);
                // Assert.Single with a predicate fails on zero or on several matches, so a body
                // left over from an earlier load would fail it.
                Transform body = Assert.Single(Detail.FollowerAsyncModel.AvatarContent.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("F_Body_"));
                Assert.Equal("F_Body_1(Clone)", body.name);
            }
        }

        [Fact]
        public void FeedingToTheLevelsExpRaisesItAndAnExploreBringsRewards()
        {
            using (var game = OnTheFollowerScreen())
            {
                game.Do("UI_Follower_Detail.OnClicked_Feed");
                // Five exp items are typed, the whole bag, so the server's expitem drops to 0.
                game.Do("type Spinner 5");
                game.Do("UI_Follower_Feed.OnClicked_Feed");
                Assert.True(game.RunUntil(() => Shown(WindowTypes.Follower, "Level") == "4", 3));
                JToken fox = ServerBag(game)["followers"]["1"];
                // Feeding them brings the fox to level 4 with 950 exp.
                Assert.Equal(new[] { 4, 950, 0 }, new[] { (int)fox["lv"], (int)fox["exp"], (int)ServerBag(game)["expitem"] });

                Assert.Equal("探索", Shown(WindowTypes.Follower, "ExploreText"));
                game.Do("UI_Follower_Detail.OnClicked_Explore");
                game.Do("UI_Follower_Explore.OnClicked_Yes");
                // The server's action type for the fox becomes 2, and the explore button is
                // disabled.
                Assert.True(game.RunUntil(() => (int)fox["action"]["type"] == 2, 3));
                Assert.False(Detail.ExploreBtn.interactable);

                // The seed's second follower is back from an hour's explore.
                game.Do("UI_Follower_Detail.ChangeFollower 2");
                Assert.Equal("領取獎勵", Shown(WindowTypes.Follower, "ExploreText"));
                JToken rabbit = ServerBag(game)["followers"]["2"];
                // Sums the server's item counts from index 11 on, so the explore's reward can be
                // checked as a total.
                int bag = game.Server.State.players[0].items.Skip(11).Sum();
                game.Do("UI_Follower_Detail.EndSearch");
                Assert.True(game.RunUntil(() => UIManager.GetWindowGameObject(WindowTypes.Dialog_Reward).activeSelf, 3));
                // Ending the explore resets the rabbit's action type to 0, gives it 100 exp and
                // adds 2 items to both bags.
                Assert.Equal(new[] { 0, 100 }, new[] { (int)rabbit["action"]["type"], (int)rabbit["exp"] });
                Assert.Equal(bag + 2, game.Server.State.players[0].items.Skip(11).Sum());
                Assert.Equal(bag + 2, GameInfo.gPlayerInfo.items.Skip(11).Sum());
                Assert.True(game.RunUntil(() => Shown(WindowTypes.Follower, "Level") == "2", 3));
            }
        }

        [Fact]
        public void TheFreeDrawThenTenDrawsForTheirPriceFillTheFollowerBag()
        {
            using (var game = OnTheFollowerScreen())
            {
                game.Do("UI_Follower_Detail.OnClicked_LuckyPick");
                Assert.True(game.RunUntil(() => Shown(WindowTypes.Follower, "CostOneTime") == "免費", 3));
                game.Do("UI_Follower_Gacha.OnClicked_DrawSingle");
                Assert.True(game.RunUntil(() => UIManager.GetWindowGameObject(WindowTypes.PetPick).activeSelf, 3));
                // The free draw leaves coins at 5000.
                Assert.Equal(5000, GameInfo.gPlayerInfo.GetCoin());

                game.Do("UI_Follower_Gacha.OnClicked_DrawTen");
                // Ten draws ask for 2700 coins, so confirming leaves 5000 − 2700 = 2300 on both
                // server and client.
                Assert.Equal("將使用2700金幣，確定嗎？", Shown(WindowTypes.Dialog_YesNo, "Message"));
                game.Do("UI_YesNoDialog.OnClickYes");
                // Waits until the result text named ItemTexts (9) is filled before reading the
                // bags.
                Assert.True(game.RunUntil(() => Shown(WindowTypes.PetPick, "ItemTexts (9)") != "", 3));
                Assert.Equal(2300, game.Server.State.players[0].items[0]);
                Assert.Equal(2300, GameInfo.gPlayerInfo.GetCoin());
                // The draws' exp items and wardrobe pieces are mirrored into the client's follower
                // inventory.
                Assert.Equal((int)ServerBag(game)["expitem"], GameInfo.gPlayerInfo.followerInventory.expitem);
                Assert.Equal(ServerBag(game)["followers"]["2"]["wardrobe"]["hair"].ToObject<int[]>(), GameInfo.gPlayerInfo.followerInventory.GetFollowerInfo(2).wardrobe.hair);

                // Hiding the result window goes back to the draw screen, where a single draw, with
                // the free one used, now costs 300.
                UIManager.GetWindowGameObject(WindowTypes.PetPick).SetActive(false);
                Assert.Equal("300", Shown(WindowTypes.Follower, "CostOneTime"));
            }
        }

        [Fact]
        public void ADrawBeyondTheMoneyIsRefusedWithTheWindowsMessage()
        {
            using (var game = new GameRun())
            {
                // Coins cut to 100 and followerfree set to its maximum before sign-in, so the
                // client loads both.
                game.Server.State.players[0].items[0] = 100;
                game.Server.State.players[0].followerfree = long.MaxValue;
                OnTheFollowerScreen(game);
                game.Do("UI_Follower_Detail.OnClicked_LuckyPick");
                Assert.True(game.RunUntil(() => Shown(WindowTypes.Follower, "CostOneTime") != "", 3));
                game.Do("UI_Follower_Gacha.OnClicked_DrawSingle");
                Assert.Equal("金幣不足。", Shown(WindowTypes.Dialog_SystemMessage, "Message"));
                game.RunUntil(() => false, 1);
                Assert.False(UIManager.GetWindowGameObject(WindowTypes.PetPick).activeSelf);
                // The refused draw opens no result window and leaves the server's coins at 100.
                Assert.Equal(100, game.Server.State.players[0].items[0]);
            }
        }

        [Fact]
        public void FeedingMoreThanTheBagAndExploringWhileAwayAreRefused()
        {
            using (var game = OnTheFollowerScreen())
            {
                game.Do("UI_Follower_Detail.OnClicked_Feed");
                game.Do("type Spinner 9");
                // Typing 9 is clamped to the bag's 5, and typing 7 afterwards leaves the field
                // showing 5.
                Assert.Equal(5, GameRun.Find<UI_Follower_Feed>().Spinner.Value);
                game.Do("type Spinner 7");
                Assert.Contains("Spinner [InputField \"5\"]", game.Screen());
                game.Do("UI_Follower_Feed.OnClicked_Cancel");
                // UseExpItem is called with 9 directly, bypassing the spinner's clamp; the server
                // refuses it and expitem stays at 5.
                game.Do("UI_Follower_Detail.UseExpItem 9");
                Assert.True(game.RunUntil(() => UIManager.GetWindowGameObject(WindowTypes.Dialog_SystemMessage).activeSelf, 3));
                Assert.Equal("請求失敗。", Shown(WindowTypes.Dialog_SystemMessage, "Message"));
                Assert.Equal(5, (int)ServerBag(game)["expitem"]);

                game.Do("UI_Follower_Detail.OnClicked_Explore");
                game.Do("UI_Follower_Explore.OnClicked_Yes");
                game.RunUntil(() => false, 1);
                // The explore's end time is recorded, so the refused early end can be checked to
                // leave it unchanged.
                long back = (long)ServerBag(game)["followers"]["1"]["action"]["time"];
                game.Do("UI_Follower_Detail.OnClicked_Explore");
                // A second explore on a busy follower is refused with a message, and the explore
                // dialog does not open.
                Assert.Equal("夥伴正在忙碌。", Shown(WindowTypes.Dialog_SystemMessage, "Message"));
                Assert.False(UIManager.GetWindowGameObject(WindowTypes.Dialog_FollowerExplore).activeSelf);
                game.Do("UI_Follower_Detail.EndSearch");
                game.RunUntil(() => false, 1);
                // Ending too early is refused with a different message, and the stored time is
                // untouched.
                Assert.Equal("夥伴沒有在探索。", Shown(WindowTypes.Dialog_SystemMessage, "Message"));
                Assert.Equal(back, (long)ServerBag(game)["followers"]["1"]["action"]["time"]);
            }
        }

        [Fact]
        public void FramingReadsItsConfigInACommaLocaleAndASwitchWhileEasingLeavesTheModelTappable()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, so a culture-sensitive parse of a config such as
            // "1.5" would not give 1.5.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using (var game = OnTheFollowerScreen())
                {
                    // The fox's face framing is "0;1;1.5;0": a zoom of 1.5.
                    game.Do("UI_Follower_Detail.OnClicked_OpenCustomize");
                    game.Do("UI_Follower_Customize.OnClicked_Face");
                    // The 3 seconds let the face framing's easing finish before the scale is read.
                    game.RunUntil(() => false, 3);
                    Assert.Equal(1.5f, Detail.FollowerAsyncModel.AvatarContent.localScale.x);

                    // Another follower chosen while the eye framing eases snaps to its own.
                    game.Do("UI_Follower_Customize.OnClicked_Eye");
                    // The switch lands while the eye framing is still easing.
                    game.Do("UI_Follower_Detail.ChangeFollower 2");
                    Assert.True(game.RunUntil(() => Detail.ScreenInteract.Model != null, 2));
                    game.Do("UI_Follower_Interact.OnPointerDown null");
                    game.Do("UI_Follower_Interact.OnPointerUp null");
                    // A pointer down and up with a null event still plays Jump, so the new model
                    // takes taps after the interrupted ease.
                    Assert.True(Detail.FollowerAsyncModel.mModel.GetComponent<Animation>().IsPlaying("Jump"));
                }
            }
            finally
            {
                // Restored even when an assertion throws.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ADiscardedSnapshotIsDestroyed()
        {
            using (var game = OnTheFollowerScreen())
            {
                game.Do("UI_Follower_Detail.OnClicked_ARCamera");
                game.Do("UI_FollowerAR.ScreenShot");
                game.RunUntil(() => false, 0.5f);
                // The screenshot's sprite sits on the click-blocker image, and its texture is kept
                // separately to check both.
                Sprite shot = Object.FindObjectsOfType<UnityEngine.UI.Image>().First(i => i.name == "Image_ClickBlocker").sprite;
                Texture2D texture = shot.texture;
                game.Do("UI_FollowerAR.CancelScreenShot");
                // Unity's overloaded == reports a destroyed object as null, so this holds only if
                // both the sprite and its texture were destroyed.
                Assert.True(shot == null && texture == null);
            }
        }
    }
}
