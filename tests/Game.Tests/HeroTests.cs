/*
 * Drives the Heroes window end to end against the stub server, with a fresh GameRun in each test.
 * A test can optionally seed the server's first player, then signs in, opens Heroes and sends
 * typed lines through game.Do. It then checks two things: the rendered screen text and the player
 * record on the server, so a change has to show on both sides. Steps that reach the server are
 * awaited with RunUntilAnswered before any assert. Direct edits to server state are made under its
 * State lock and, where the client must see them at once, copied into GameInfo.gPlayerInfo by
 * hand.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using StubServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each fact holds its GameRun in a using block, so the stub server stops and the engine resets
    /// when the test ends, even after a failed assert.
    /// </summary>
    public class HeroTests
    {
        // Signed in as the seeded player (changed first by seed), on the map, with the Heroes window open.
        static GameRun InTheHeroes(System.Action<Player> seed = null)
        {
            // The constructor starts the server and the Login scene but does not sign in, so the
            // seed below still lands before the client first loads the player.
            var game = new GameRun();
            // A null seed leaves the stock player. Because seeding comes before SignIn, the values
            // fetched at sign-in already carry the change.
            seed?.Invoke(Player(game));
            game.SignIn();
            game.Do("open Heroes");
            return game;
        }

        static Player Player(GameRun game)
        {
            // Reads the server's own record, not the client's copy, so asserts on it check what
            // the server stored.
            return game.Server.State.players[0];
        }

        static bool Shown(WindowTypes type)
        {
            return UIManager.GetWindowGameObject(type).activeSelf;
        }

        static string Message()
        {
            // Reads the dialog's text without checking that it is active, so each assert reads it
            // right after the step that should set it.
            return UIManager.GetWindowGameObject(WindowTypes.Dialog_SystemMessage).GetComponent<UI_OkDialog>().Message.text;
        }

        static void RunUntilAnswered(GameRun game)
        {
            // Waits up to 5 seconds until no UI_Hourglass is found, because Unity treats a missing
            // Object as false. If no hourglass ever appeared, the wait returns at once.
            Assert.True(game.RunUntil(() => !GameRun.Find<UI_Hourglass>(), 5));
        }

        [Fact]
        public void ARowOpensTheDetailAndARenameShowsInDetailAndList()
        {
            using (var game = InTheHeroes())
            {
                // Row 0 is the hero whose server record is heros[0], as the rename asserts below
                // show.
                game.Do("HeroScrollView.OpenHeroDetail 0");
                Assert.True(Shown(WindowTypes.HeroDetail));
                // A tap on a hero model not spawned yet plays nothing.
                game.Do("HeroInteract.OnPointerUp null");

                game.Do("UI_Hero_Detail.OnClicked_EditNick");
                game.Do("type InputField Foxy");
                game.Do("UI_Hero_EditNick.OnClicked_Submit");
                // The submit goes to the server, so the name is checked only after the hourglass
                // has gone.
                RunUntilAnswered(game);
                Assert.Equal("Foxy", (string)Player(game).heros[0]["name"]);
                // NameText belongs to the detail window and nameText to the list row; the new name
                // must reach both.
                Assert.Contains("NameText [Text \"Foxy\"]", game.Screen());
                Assert.Contains("nameText [Text \"Foxy\"]", game.Screen());

                // Blaze has a limit skill, listed in its detail.
                game.Do("HeroScrollView.OpenHeroDetail 1");
                string screen = game.Screen();
                Assert.Contains("NameText [Text \"Blaze\"]", screen);
                Assert.Contains("CPText [Text \"304\"]", screen);
                Assert.Contains("Name [Text \"烈火\"]", screen);
                // An empty Name text would mean a skill row was drawn without its name.
                Assert.DoesNotContain("Name [Text \"\"]", screen);
            }
        }

        [Fact]
        public void AnEmptyOrVulgarNicknameIsRefusedAndNotSent()
        {
            using (var game = InTheHeroes())
            {
                game.Do("HeroScrollView.OpenHeroDetail 0");
                game.Do("UI_Hero_Detail.OnClicked_EditNick");
                game.Do("type InputField 笨蛋");
                game.Do("UI_Hero_EditNick.OnClicked_Submit");
                // The refusal shows without waiting for any answer, because the check runs on the
                // client.
                Assert.Equal("含有不當字詞 [笨蛋]", Message());

                game.Do("UI_Hero_Detail.OnClicked_EditNick");
                // Types an empty string, the second case the client must refuse.
                game.Do("type InputField \"\"");
                game.Do("UI_Hero_EditNick.OnClicked_Submit");
                Assert.Equal("暱稱含有無效字元。", Message());
                // Runs one second so that a request, had one been sent, would have reached the
                // stub server. The name still being empty there proves none was sent.
                game.RunUntil(() => false, 1);
                Assert.Equal("", (string)Player(game).heros[0]["name"]);
            }
        }

        [Fact]
        public void PowerUpTakesDustAndCandyAndEvolveTurnsTheHeroIntoItsNextForm()
        {
            using (var game = InTheHeroes())
            {
                game.Do("HeroScrollView.OpenHeroDetail 0");
                game.Do("UI_Hero_Detail.OnClicked_PowerUp");
                // The first power-up of hero 0 costs 600 dust.
                Assert.Contains("DustCost [Text \"600\"]", game.Screen());
                game.Do("UI_Hero_Dialog_PowerUp.OnClicked_PowerUp");
                game.Do("UI_YesNoDialog.OnClickYes");
                RunUntilAnswered(game);
                Assert.Equal(11, (int)Player(game).heros[0]["lv"]);
                // Item(2) matches DustText, so it holds the dust: 3000 before, minus 600, leaves
                // 2400.
                Assert.Equal(2400, Player(game).Item(2));
                Assert.Equal(24, Player(game).candies[0]);
                Assert.Contains("DustText [Text \"2400\"]", game.Screen());

                // 24 candies are short of the 25 an evolution costs.
                game.Do("UI_Hero_Detail.OnClicked_Evolve");
                Assert.Equal("糖果不足。", Message());
                // Locks State so the edit does not race the stub server's handling of requests.
                lock (game.Server.State) Player(game).candies[0] = 25;
                // The server edit does not reach the client by itself, so the client's count for
                // candy 1401 is set to match; 1401 maps to candies[0] by the id minus 1401 rule.
                GameInfo.gPlayerInfo.UpdateCandy(1401, 25);
                game.Do("UI_Hero_Detail.OnClicked_Evolve");
                // Evolution goes through the server and renames the detail, so the test waits up
                // to 10 seconds for the new name.
                Assert.True(game.RunUntil(() => game.Screen().Contains("NameText [Text \"炎狐\"]"), 10));
                Assert.Equal(2, (int)Player(game).heros[0]["id"]);
                Assert.Equal(2, Player(game).records.caught[2]);
                // The evolution costs 2400 - 1900 = 500 dust.
                Assert.Equal(1900, Player(game).Item(2));
            }
        }

        [Fact]
        public void PowerUpIsRefusedWhenTheDustIsShort()
        {
            // Starting from 1100 dust, one 600 power-up leaves 500.
            using (var game = InTheHeroes(p => p.items[2] = 1100))
            {
                // One power-up of 600 leaves the dust short of the next: the dialog opens again refusing it.
                game.Do("HeroScrollView.OpenHeroDetail 0");
                game.Do("UI_Hero_Detail.OnClicked_PowerUp");
                game.Do("UI_Hero_Dialog_PowerUp.OnClicked_PowerUp");
                game.Do("UI_YesNoDialog.OnClickYes");
                RunUntilAnswered(game);
                game.Do("UI_Hero_Detail.OnClicked_PowerUp");
                // With 500 dust left, the dialog disables its OK button.
                Assert.Contains("OkBtn [Button disabled]", game.Screen());

                // Calling the handler directly gets past the disabled button, so this step tests
                // the server's own refusal. Level and dust stay where the first power-up left
                // them.
                game.Do("UI_Hero_Dialog_PowerUp.OnClicked_PowerUp");
                game.Do("UI_YesNoDialog.OnClickYes");
                RunUntilAnswered(game);
                Assert.Equal("請求失敗。", Message());
                Assert.Equal(11, (int)Player(game).heros[0]["lv"]);
                Assert.Equal(500, Player(game).Item(2));
            }
        }

        [Fact]
        public void SpecialCandyPaysForAPowerUpWhenToggledOn()
        {
            // With candies[3] at zero, the button starts disabled, so the later power-up can only
            // be paid with the five item 1535 candies.
            using (var game = InTheHeroes(p => { p.candies[3] = 0; p.AddItem(1535, 5); }))
            {
                game.Do("HeroScrollView.OpenHeroDetail 2");
                game.Do("UI_Hero_Detail.OnClicked_PowerUp");
                Assert.Contains("OkBtn [Button disabled]", game.Screen());
                // Sets the toggle's value on the component first, then runs its handler as its own
                // step so the dialog recomputes the cost with the toggle on.
                GameRun.Find<UI_Hero_Dialog_PowerUp>().SpecialCandyToggle.isOn = true;
                game.Do("UI_Hero_Dialog_PowerUp.ToggleUseSpecialCandy");
                Assert.Contains("SpecialCandyCost [Text \"1\"]", game.Screen());
                game.Do("UI_Hero_Dialog_PowerUp.OnClicked_PowerUp");
                game.Do("UI_YesNoDialog.OnClickYes");
                RunUntilAnswered(game);
                Assert.Equal(9, (int)Player(game).heros[2]["lv"]);
                // One of the five special candies is spent: 5 - 1 = 4. It sits at candies[134]
                // (1535 - 1401) on the server and shows the same count on the client.
                Assert.Equal(4, Player(game).candies[1535 - 1401]);
                Assert.Equal(4, GameInfo.gPlayerInfo.GetCandyCount(1535));
            }
        }

        [Fact]
        public void PowerUpIsRefusedWhereTheToggleOrTheDustDoesNotPayForIt()
        {
            // Blaze's next level costs 2 candies: one of them would be special candy.
            using (var game = InTheHeroes(p => { p.candies[0] = 1; p.AddItem(1535, 5); }))
            {
                game.Do("HeroScrollView.OpenHeroDetail 1");
                game.Do("UI_Hero_Detail.OnClicked_PowerUp");
                // One normal candy of the two needed leaves the button disabled while the toggle
                // is off.
                Assert.Contains("OkBtn [Button disabled]", game.Screen());
                // Closes the dialog so that reopening it reads the dust value set next.
                game.Do("UI_Hero_Dialog_PowerUp.OnClicked_Cancel");

                // 700 dust pays for no level of Blaze's 800: the toggle enables nothing.
                GameInfo.gPlayerInfo.UpdateDust(700);
                // UpdateDust changes only the client's dust, which is enough for the dialog's own
                // check.
                game.Do("UI_Hero_Detail.OnClicked_PowerUp");
                game.Do("tap SpecialCandyToggle");
                game.Do("UI_Hero_Dialog_PowerUp.ToggleUseSpecialCandy");
                // 700 dust is below Blaze's 800, so the special candy cannot enable the power-up.
                Assert.Contains("OkBtn [Button disabled]", game.Screen());
            }
        }

        [Fact]
        public void TheDexTabShowsEveryEntryAndAnEntryOpensItsDetail()
        {
            using (var game = InTheHeroes())
            {
                game.Do("UI_HeroToggle.OnClicked_Dex");
                UI_HeroDexIcon[] icons = Object.FindObjectsOfType<UI_HeroDexIcon>();
                // The list needs one icon per dex entry, including entries never seen.
                Assert.Equal(GameInfo.gHeroDex.dic_entry.Count, icons.Length);
                // Hero 17 is neither seen nor caught: a frame with no tap.
                Assert.Equal(icons.Length - 1, icons.Count(i => i.transform.Find("iconbase").gameObject.activeSelf));

                game.Do("UI_HeroDexIcon.Execute");
                Assert.True(Shown(WindowTypes.HeroDexDetail));
                string screen = game.Screen();
                Assert.Contains("nameText [Text \"火狐\"]", screen);
                Assert.Contains("seenText [Text \"3\"]", screen);
            }
        }

        [Fact]
        public void AnIncubatingEggBrokenOpenGivesAHeroFromItsPool()
        {
            using (var game = InTheHeroes())
            {
                // Before any hatch, the hatch panel is not on screen at all.
                Assert.DoesNotContain("uiHeroHatch", game.Screen());
                game.Do("UI_HeroToggle.OnClicked_Eggs");
                game.Do("UI_HeroEggs.OnClicked_Egg 0");
                game.Do("IncubatorData.OnClickIncubate");
                RunUntilAnswered(game);
                JToken egg = Player(game).extra["eggs"][0];
                // The server has tied the egg to incubator 34.
                Assert.Equal(34, (int)egg["incubatorid"]);
                Assert.Contains("timeText [Text \"00:30:00\"]", game.Screen());
                game.RunUntil(() => false, 5);
                // About five seconds have passed, so 00:30:00 has run down to 00:29:5x. The prefix
                // match allows for the exact timing.
                Assert.Contains("timeText [Text \"00:29:5", game.Screen());

                game.Do("IncubatorData.OpenBreakEggDialog");
                game.Do("UI_YesNoDialog.OnClickYes");
                RunUntilAnswered(game);
                Assert.Empty(Player(game).extra["eggs"]);
                // Breaking the egg spends item 36, which drops to 0 here; when the break is
                // refused below, the count stays at 1.
                Assert.Equal(0, Player(game).Item(36));
                // The hatched hero is appended as the fifth record, which is why the count reads
                // 5/250 afterward.
                int hero = (int)Player(game).heros[4]["id"];
                // The egg's pool holds heroes 1 and 4, so the test accepts either one and checks
                // the matching name.
                Assert.Contains(hero, new[] { 1, 4 });
                Assert.Contains("heroName [Text \"" + (hero == 1 ? "火狐" : "水龜") + "\"]", game.Screen());

                game.Do("tap uiHeroHatch");
                game.Do("UI_HeroToggle.OnClicked_Heroes");
                Assert.Contains("heroCountText [Text \"5/250\"]", game.Screen());
                Assert.DoesNotContain("uiHeroHatch", game.Screen());
            }
        }

        [Fact]
        public void AnEggThatHasHatchedIsNotBrokenOpen()
        {
            using (var game = InTheHeroes())
            {
                game.Do("UI_HeroToggle.OnClicked_Eggs");
                game.Do("UI_HeroEggs.OnClicked_Egg 0");
                game.Do("IncubatorData.OnClickIncubate");
                RunUntilAnswered(game);
                // Moves the incubation start back 1,800,000 ms, which is 30 minutes, the full
                // countdown, so the server counts the egg as hatched.
                lock (game.Server.State) Player(game).extra["eggs"][0]["timestamp"] = ServerState.Now() - 1800000;
                game.Do("IncubatorData.OpenBreakEggDialog");
                game.Do("UI_YesNoDialog.OnClickYes");
                RunUntilAnswered(game);
                Assert.Equal("蛋已經孵化了。", Message());
                Assert.Equal(1, Player(game).Item(36));
                // After the refusal, both the egg and its item are still held.
                Assert.Single(Player(game).extra["eggs"]);
            }
        }

        [Fact]
        public void ALuckyPickShowsItsContentsAndOpensIntoTheBag()
        {
            using (var game = InTheHeroes())
            {
                game.Do("open Items");
                game.Do("UI_LuckyPick.OnClicked_View 10002");
                Assert.Contains("longDescriptionText [Text \"內含：金幣500或初級火砲5個\"]", game.Screen());
                // Snapshots the client's counts so the reward can be checked as a difference.
                int coins = GameInfo.gPlayerInfo.items[0], balls = GameInfo.gPlayerInfo.items[28];

                game.Do("UI_LuckyPick.OnClicked_Use 10002");
                game.Do("UI_UseLuckyPickDialog.OnClickOK");
                Assert.True(game.RunUntil(() => Shown(WindowTypes.Dialog_Reward), 5));
                // The server's held count at luckypicks[1] falls to 0 after the pick is used.
                Assert.Equal(0, Player(game).luckypicks[1]);
                // One of group G1: 500 coins or 5 fire balls, in the bag on both sides.
                bool coin = Player(game).Item(0) == 5500;
                Assert.Equal(coin ? coins + 500 : coins, GameInfo.gPlayerInfo.items[0]);
                Assert.Equal(coin ? balls : balls + 5, GameInfo.gPlayerInfo.items[28]);
                // Keeps only the text after the reward dialog and before its rewardPrefab line, so
                // a name elsewhere on screen cannot match.
                string reward = game.Screen().Split("Dialog_Reward")[1];
                Assert.Contains(coin ? "nameText [Text \"金幣\"]" : "nameText [Text \"初級火砲\"]", reward.Substring(0, reward.IndexOf("rewardPrefab\n")));
                // The opening's hourglass goes when it runs out.
                Assert.True(game.RunUntil(() => !GameRun.Find<UI_Hourglass>(), 3));

                // A pick the player holds none of: the server refuses it.
                game.Do("UI_LuckyPick.OnClicked_Use 10003");
                game.Do("UI_UseLuckyPickDialog.OnClickOK");
                // The refusal arrives as a server answer, so the test waits for the message
                // instead of reading it at once.
                Assert.True(game.RunUntil(() => Message() == "使用福袋失敗。", 5));
            }
        }
    }
}
