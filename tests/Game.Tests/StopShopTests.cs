/*
 * Exercises map stops and the shop against the stub server. For stops it covers a visit and spin,
 * a hero won from a spin, the cool-down refusal, lures, the stop's message board, the spin group,
 * and a visit under a comma-decimal culture. For the shop it covers purchases, a coin refusal, the
 * honor store, and a paid diamond pack whose receipt is verified. AtStopS1, Lure and InTheShop
 * build the shared starting states. Verify posts a receipt straight to the server's billing/verify
 * endpoint. Message reads the system message dialog, where refusals show.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class StopShopTests
    {
        // Signed in as the seeded player, standing at stop s1, with its window open after the visit.
        static GameRun AtStopS1()
        {
            var game = new GameRun().SignIn(25.0335f, 121.5650f);
            game.Do("tap Stop s1");
            // The visit counts as finished once the reward dialog becomes active.
            Assert.True(game.RunUntil(() => UIManager.GetWindowGameObject(WindowTypes.Dialog_Reward).activeSelf, 5));
            return game;
        }

        // The stop with the player's lure and its topic.
        static void Lure(GameRun game)
        {
            game.Do("UI_Stop.OnOpenLureWindow");
            game.Do("type TitleInputField Meetup");
            game.Do("UI_Stop.OnClicked_Lure");
            // The lure is in place once the stop shows its topic.
            Assert.True(game.RunUntil(() => game.Screen().Contains("Topic [Text \"Meetup\"]"), 5));
        }

        static GameRun InTheShop()
        {
            var game = new GameRun().SignIn();
            game.Do("open Shop");
            Assert.True(game.RunUntil(() => GameRun.Find<UI_ShopItemData>() != null, 5));
            return game;
        }

        // A billing/verify request of the pack's receipt sent by hand, with the session cookie or none.
        static int Verify(GameRun game, string receipt, string cookie)
        {
            // The form names the pack diamond_100 and carries the receipt under test.
            var form = new Dictionary<string, string>() { { "owner", "Ming" }, { "productid", "diamond_100" }, { "receipt", receipt } };
            var request = new HttpRequestMessage(HttpMethod.Post, game.Server.Url + "billing/verify") { Content = new FormUrlEncodedContent(form) };
            if (cookie != null)
            {
                request.Headers.Add("Cookie", cookie);
            }
            // With UseCookies off, the handler adds no cookies of its own, so only the Cookie
            // header given here is sent, or none.
            using (var client = new HttpClient(new HttpClientHandler() { UseCookies = false }))
            {
                // Sends synchronously and returns the reply's JSON "result" field; the refusals
                // tested below expect 0.
                return (int)JObject.Parse(client.Send(request).Content.ReadAsStringAsync().Result)["result"];
            }
        }

        static string Message()
        {
            // Unlike RewardTests, this reads the dialog's "Message" child Text directly.
            return UIManager.GetWindowGameObject(WindowTypes.Dialog_SystemMessage).transform.Find("Message").GetComponent<Text>().text;
        }

        [Fact]
        public void AVisitAndASpinGiveItemsXpAndStartTheCoolDown()
        {
            using (var game = AtStopS1())
            {
                var player = game.Server.State.players[0];
                var stop = game.Server.State.stops.First(s => s.id == "s1");
                game.Do("UI_Stop.OnClicked_Roll");
                // One spin leaves the counter at 7 spins left.
                Assert.True(game.RunUntil(() => game.Screen().Contains("SpinLeft [Text \"7\"]"), 5));

                // The expected count is the 30 held before, plus one for each 11 among the stop's
                // visit items, plus one if the roulette's first slot is 11. For example, items
                // [11, 12, 11] with roulette [11, …] give 30 + 2 + 1 = 33.
                int item11 = 30 + stop.items.Count(i => i == 11) + (stop.roulette[0] == 11 ? 1 : 0);
                Assert.Equal(item11, player.Item(11));
                Assert.Equal(item11, GameInfo.gPlayerInfo.GetItemCount(11));
                // Item 1 rises from 12000 by the stop's getxp, checked on the server's player.
                Assert.Equal(12000 + stop.getxp, player.Item(1));
                // After the visit, the stop is drawn with the prefab_zdgostop_pcd child directly
                // below it.
                Assert.Contains("Stop s1\n  prefab_zdgostop_pcd(Clone)", game.Screen());
            }
        }

        [Fact]
        public void ASpunHeroIsDrawnAsACaughtOne()
        {
            using (var game = new GameRun())
            {
                // The server's random source is replaced with a fixed CatchTests.Draw(0.99) before
                // sign-in, so the spin's outcome is fixed.
                game.Server.Random = new CatchTests.Draw(0.99);
                game.SignIn(25.0322f, 121.5661f);
                game.Do("tap Stop s2");
                Assert.True(game.RunUntil(() => UIManager.GetWindowGameObject(WindowTypes.Dialog_Reward).activeSelf, 5));
                int heroes = GameInfo.gPlayerInfo.heros.Count;
                game.Do("UI_Stop.OnClicked_Roll");
                Assert.True(game.RunUntil(() => GameInfo.gPlayerInfo.heros.Count == heroes + 1, 5));
                // Its level (1 to the player's 12) and stats are drawn, as a met hero's are.
                var hero = GameInfo.gPlayerInfo.heros.Last();
                // The id, level and three stats come out fixed under the fixed draw.
                Assert.Equal((4, 12, 15, 15, 15), (hero.id, hero.lv, hero.info.sta, hero.info.atk, hero.info.def));
                // The client's new hero carries the same guid as the last hero stored on the
                // server.
                Assert.Equal(hero.guid, (string)game.Server.State.players[0].heros.Last()["guid"]);
            }
        }

        [Fact]
        public void ASecondVisitDuringTheCoolDownIsRefused()
        {
            using (var game = AtStopS1())
            {
                var player = game.Server.State.players[0];
                game.Do("UI_Stop.OnClicked_Close");
                // The reward and stop windows are both closed, so the next tap opens the stop
                // afresh.
                UIManager.GetWindowGameObject(WindowTypes.HeroStop).GetComponent<UIWindow>().ClickClose();
                // A copy of the bag is taken before the second visit; the refused spin must leave
                // the server's items equal to it.
                int[] items = player.items.ToArray();
                game.Do("tap Stop s1");
                Assert.True(game.RunUntil(() => game.Screen().Contains("StopName [Text \"Xinyi Square\"]"), 5));
                game.Do("UI_Stop.OnClicked_Roll");
                game.RunUntil(() => false, 1);
                Assert.Equal("站點冷卻中。", Message());
                Assert.Equal(items, player.items);
            }
        }

        [Fact]
        public void ALureTakesOneFromTheBagAndShowsOnTheStop()
        {
            using (var game = AtStopS1())
            {
                Lure(game);
                var stop = game.Server.State.stops.First(s => s.id == "s1");
                // The lure's removal time is later than the server's current time.
                Assert.True(stop.lureremove > StubServer.ServerState.Now());
                // Item 33, the lure, now stands at 2 on both the server and the client.
                Assert.Equal(2, game.Server.State.players[0].Item(33));
                Assert.Equal(2, GameInfo.gPlayerInfo.GetItemCount(33));
                string screen = game.Screen();
                Assert.Contains("Name [Text \"Ming\"]", screen);
                Assert.Contains("lure(Clone)", screen);
                Assert.DoesNotContain("LureObjAnimator", screen);
            }
        }

        [Fact]
        public void TheBoardListsEachMessageAndRefusesEmptyAndVulgarOnes()
        {
            using (var game = AtStopS1())
            {
                Lure(game);
                game.Do("type ChatMsgInputField hello");
                game.Do("UI_Stop.OnSendChatMessage");
                // The condition never holds, so this waits the full 11. The send with nothing
                // newly typed must add nothing, since the board ends with exactly two messages.
                game.RunUntil(() => false, 11);
                game.Do("UI_Stop.OnSendChatMessage");
                game.Do("type ChatMsgInputField 笨蛋");
                game.Do("UI_Stop.OnSendChatMessage");
                // The vulgar text is refused at once with the message shown, and the server's
                // board does not get it.
                Assert.StartsWith("含有不當字詞", Message());
                game.Do("type ChatMsgInputField \"see you\"");
                game.Do("UI_Stop.OnSendChatMessage");
                Assert.True(game.RunUntil(() => game.Screen().Contains("TextMessage [Text \"see you\"]"), 5));

                Assert.Contains("TextMessage [Text \"hello\"]", game.Screen());
                // The server keeps the messages in the order they were sent.
                Assert.Equal(new[] { "hello", "see you" }, game.Server.State.stops.First(s => s.id == "s1").articles.Select(a => a.msg));
            }
        }

        [Fact]
        public void AStopWithAShortRouletteOpensItsSpins()
        {
            using (var game = new GameRun())
            {
                // The stop's roulette is cut to three entries before sign-in, and its spin group
                // must still be shown.
                game.Server.State.stops.First(s => s.id == "s1").roulette = new List<int>() { 11, 12, 27 };
                game.SignIn(25.0335f, 121.5650f);
                game.Do("tap Stop s1");
                Assert.True(game.RunUntil(() => game.Screen().Contains("SpinGroup"), 5));
            }
        }

        [Fact]
        public void AVisitInACommaDecimalLocaleIsAVisit()
        {
            using (var game = new GameRun().SignIn(25.0335f, 121.5650f))
            {
                var culture = System.Globalization.CultureInfo.CurrentCulture;
                // Under de-DE, numbers format with a comma as the decimal separator. The old
                // culture is restored in finally, so later tests run under the usual one.
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                try
                {
                    game.Do("tap Stop s1");
                    Assert.True(game.RunUntil(() => UIManager.GetWindowGameObject(WindowTypes.Dialog_Reward).activeSelf, 5));
                }
                finally
                {
                    System.Globalization.CultureInfo.CurrentCulture = culture;
                }
            }
        }

        [Fact]
        public void AFailedOpeningOfTheShopIsAskedAgainAtTheNext()
        {
            using (var game = new GameRun().SignIn())
            {
                // The server is out of reach while the shop opens.
                System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:1/");
                game.Do("open Shop");
                // The URL is restored before the wait, so closing the shop and opening it again
                // must reach the server and list its rows.
                System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", game.Server.Url);
                Assert.True(game.RunUntil(() => GameRun.Find<UI_Hourglass>() == null, 5));
                UIManager.GetWindowGameObject(WindowTypes.Shop).GetComponent<UIWindow>().ClickClose();
                game.Do("open Shop");
                Assert.True(game.RunUntil(() => GameRun.Find<UI_ShopItemData>() != null, 5));
            }
        }

        [Fact]
        public void BuyingAnItemTakesItsPriceAndFillsTheBag()
        {
            using (var game = InTheShop())
            {
                game.Do("UI_ShopItemData.OnPurchaseItem");
                game.Do("UI_ShopDetail.OnConfirmPurchaseItem");
                // One purchase of the first row leaves 3000 coins, and item 11 at 50 on both
                // sides.
                Assert.True(game.RunUntil(() => game.Screen().Contains("Token [Text \"3000\"]"), 5));
                Assert.Equal(3000, game.Server.State.players[0].Item(0));
                Assert.Equal(50, game.Server.State.players[0].Item(11));
                Assert.Equal(50, GameInfo.gPlayerInfo.GetItemCount(11));

                // A row's button buys its own goods: the second for coins, the third for diamonds.
                game.Do("tap ItemData(Clone) 2");
                game.Do("UI_ShopDetail.OnConfirmPurchaseItem");
                // The second row's goods cost 500 coins: 3000 goes to 2500, and item 28 becomes
                // 20.
                Assert.True(game.RunUntil(() => game.Screen().Contains("Token [Text \"2500\"]"), 5));
                Assert.Equal(20, game.Server.State.players[0].Item(28));
                game.Do("tap ItemData(Clone) 3");
                game.Do("UI_ShopDetail.OnConfirmPurchaseItem");
                // The third row is paid in diamonds. Diamonds show 50, item 33 reaches 4, and
                // coins stay at 2500.
                Assert.True(game.RunUntil(() => game.Screen().Contains("Daimond [Text \"50\"]"), 5));
                Assert.Equal(4, game.Server.State.players[0].Item(33));
                Assert.Equal(2500, game.Server.State.players[0].Item(0));
            }
        }

        [Fact]
        public void APriceAboveTheCoinsIsRefused()
        {
            using (var game = InTheShop())
            {
                // Each purchase of the first row costs 2000 coins and adds 20 of item 11. One
                // purchase gives 3000 and 50 in the test above; two give 1000 and 70 here. The
                // third asks 2000 of 1000 and is refused.
                for (int i = 0; i < 3; i++)
                {
                    game.Do("UI_ShopItemData.OnPurchaseItem");
                    game.Do("UI_ShopDetail.OnConfirmPurchaseItem");
                    game.RunUntil(() => false, 1);
                }
                Assert.Equal("金幣不足。", Message());
                Assert.Equal(1000, game.Server.State.players[0].Item(0));
                Assert.Equal(70, game.Server.State.players[0].Item(11));
            }
        }

        [Fact]
        public void TheHonorStoreRefreshesFreeOnceAndSellsEachGoodsOnce()
        {
            using (var game = InTheShop())
            {
                game.Do("UI_Shop.OnToggleSwitchRight");
                Assert.True(game.RunUntil(() => GameRun.Find<UI_HonorShopItemData>() != null, 5));
                var player = game.Server.State.players[0];
                var first = player.honorstore;
                // The refresh draws the honor goods in their order: 5 and 8 honor first.
                game.Server.Random = new CatchTests.Draw(0);
                game.Do("UI_Shop.OnHonorShopRefreshButton");
                // The free refresh is used up, so the next one shows a cost of 20.
                Assert.True(game.RunUntil(() => player.honorstore != first && game.Screen().Contains("RefreshCost [Text \"20\"]"), 5));

                var goods = player.honorstore[0];
                int held = player.Item(goods.coinid), items = player.Item(goods.itemid);
                game.Do("UI_HonorShopItemData.OnPurchaseItem");
                game.Do("UI_ShopDetail.OnConfirmPurchaseItem");
                Assert.True(game.RunUntil(() => game.Screen().Contains("Soldout"), 5));
                // The goods' coin is a signed change to its currency and is negative here, so held
                // plus coin is what remains.
                Assert.True(goods.coin < 0);
                Assert.Equal(held + goods.coin, player.Item(goods.coinid));
                // Every goods is an item, in the bag on both sides.
                Assert.Equal(items + goods.amount, player.Item(goods.itemid));
                // The goods' amount is added to the same item on the server and in the client's
                // bag.
                Assert.Equal(items + goods.amount, GameInfo.gPlayerInfo.GetItemCount(goods.itemid));

                // The second row's button buys the second goods.
                goods = player.honorstore[1];
                held = player.Item(goods.coinid);
                game.Do("tap ItemButton 2");
                game.Do("UI_ShopDetail.OnConfirmPurchaseItem");
                // The wait is on the server's second goods entry getting its negative price.
                Assert.True(game.RunUntil(() => goods.coin < 0, 5));
                Assert.Equal(held + goods.coin, player.Item(goods.coinid));
            }
        }

        [Fact]
        public void ADiamondPackIsRefusedUnpaidAndCreditedOncePaid()
        {
            using (var game = InTheShop())
            {
                var pack = GameObject.FindObjectsOfType<UI_ShopItemData>()
                    .First(r => r.transform.Find("Name").GetComponent<Text>().text == "鑽石 x 100");
                // The sixth row is tapped with no payment set up. The purchase fails with a
                // message, and diamonds, item 3, stay at 100.
                game.Do("tap ItemData(Clone) 6");
                game.RunUntil(() => false, 1);
                Assert.Equal("購買失敗。", Message());
                Assert.Equal(100, game.Server.State.players[0].Item(3));

                // SetPaidForTest marks the product paid and returns its receipt. The row's
                // purchase then adds 100 diamonds, from 100 to 200.
                string receipt = SIS.IAPManager.SetPaidForTest("diamond_100");
                pack.OnPurchaseItem();
                Assert.True(game.RunUntil(() => game.Screen().Contains("Daimond [Text \"200\"]"), 5));
                Assert.Equal(200, game.Server.State.players[0].Item(3));
                Assert.Equal(200, GameInfo.gPlayerInfo.GetDiamond());

                // The same receipt again, and a paid one without a session, are refused.
                Assert.Equal(0, Verify(game, receipt, NetworkHandler.CookieStr));
                receipt = SIS.IAPManager.SetPaidForTest("diamond_100");
                // A fresh paid receipt sent without a cookie also returns 0, and the diamonds stay
                // at 200.
                Assert.Equal(0, Verify(game, receipt, null));
                Assert.Equal(200, game.Server.State.players[0].Item(3));
                // A normal purchase still works after both refusals, from 200 to 300.
                pack.OnPurchaseItem();
                Assert.True(game.RunUntil(() => game.Screen().Contains("Daimond [Text \"300\"]"), 5));
            }
        }
    }
}
