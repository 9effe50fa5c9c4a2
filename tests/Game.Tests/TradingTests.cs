/*
 * Drives the game client against the StubServer through GameRun and checks the trading market and
 * the player's gyms. Commands go through Do, and waits use RunUntil. Each test then asserts on
 * both the client's GameInfo and the server's State. The starting positions build on one another:
 * OnTheMap signs in, AtGym101 also opens gym 101's window, and AtTheMarket also opens that gym's
 * market. Row, Message and Listing read a market row, the system dialog's text and a server-side
 * listing. Every test owns its GameRun in a using block, so each run is disposed at the end.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using StubServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zallevex.Repository;

namespace Game.Tests
{
    public class TradingTests
    {
        // Signed in as the seeded player, on the map.
        static GameRun OnTheMap()
        {
            return new GameRun().SignIn(25.0327f, 121.5644f);
        }

        // Standing at gym 101, with the gym's window open.
        static GameRun AtGym101()
        {
            var game = OnTheMap();
            game.Do("tap Gym 101");
            // RunUntil returns false if the condition does not hold within the given limit.
            // Asserting on it fails the setup here, instead of letting later commands act on a
            // window that never opened.
            Assert.True(game.RunUntil(() => UIManager.GetWindowGameObject(WindowTypes.Gym).activeSelf, 5));
            return game;
        }

        static GameRun AtTheMarket()
        {
            var game = AtGym101();
            game.Do("UI_Gym.OnTradingButton");
            // The market counts as loaded once a row with this hero's name shows in the screen
            // dump. Tests built on AtTheMarket rely on rows being present.
            Assert.True(game.RunUntil(() => game.Screen().Contains("heroNameText [Text \"炎狐\"]"), 5));
            return game;
        }

        static UI_TradingListData Row(string hero)
        {
            // Matches a row by the text of its heroNameText child. First throws if no such row
            // exists, so callers may only name heroes that are listed on screen.
            return Object.FindObjectsOfType<UI_TradingListData>().First(r => r.transform.Find("heroNameText").GetComponent<Text>().text == hero);
        }

        static string Message(GameRun game)
        {
            // Reads the system-message dialog's text whether the dialog is shown or not. Callers
            // poll it with RunUntil until it equals the expected localized message.
            return UIManager.GetWindowGameObject(WindowTypes.Dialog_SystemMessage).GetComponent<UI_OkDialog>().Message.text;
        }

        static JObject Listing(GameRun game, string guid)
        {
            // Searches gym 101's market on the server by the listed hero's guid. Find gives null
            // when nothing matches, which tests use to show that a listing was bought or taken
            // back.
            return game.Server.State.FindGym(101).market.Find(l => (string)l["hero"]["guid"] == guid);
        }

        [Fact]
        public void TheMarketIsSearchedAndAPasswordedHeroBought()
        {
            using (var game = AtTheMarket())
            {
                // Before the search both heroes are listed and the search dialog is closed. The
                // filter is then proved by the first hero's row going away.
                Assert.Contains("heroNameText [Text \"九尾炎狐\"]", game.Screen());
                Assert.DoesNotContain("fakeDialogSearch", game.Screen());
                game.Do("UI_Trading.OnSearchPress");
                game.Do("type searchInput 龜");
                game.Do("UI_SearchDialog.OnSearchPress");
                Assert.True(game.RunUntil(() => !game.Screen().Contains("九尾炎狐"), 5));
                Assert.Contains("heroNameText [Text \"雪龜\"]", game.Screen());

                // The hero count is taken before buying, so the purchase is confirmed by exactly
                // one more hero.
                int heroes = GameInfo.gPlayerInfo.heros.Count;
                game.Do("UI_TradingListData.OnClick");
                Assert.True(game.RunUntil(() => UIManager.GetWindowGameObject(WindowTypes.HeroDetail).activeSelf, 5));
                game.Do("UI_Hero_Detail.OnClicked_Action");
                // This listing is password-protected, so the password must be typed before
                // confirming.
                game.Do("type passwordInput 1234");
                game.Do("UI_DialogInputPrice.OnConfirmPress");
                Assert.True(game.RunUntil(() => GameInfo.gPlayerInfo.heros.Count == heroes + 1, 5));
                // The price is checked on both sides: the client's diamonds and the server's item
                // 3 both end at 60.
                Assert.Equal(60, GameInfo.gPlayerInfo.GetDiamond());
                Assert.Equal(60, game.Server.State.FindPlayer(1).Item(3));
                Assert.Null(Listing(game, "h-2002"));
                // The bought listing is removed on the server first, and the row's disappearance
                // from the screen follows asynchronously.
                Assert.True(game.RunUntil(() => !game.Screen().Contains("雪龜"), 5));
            }
        }

        [Fact]
        public void TooFewDiamondsOrAWrongPasswordAreRefused()
        {
            using (var game = AtTheMarket())
            {
                int heroes = GameInfo.gPlayerInfo.heros.Count;
                // Each case holds a hero, the password to type (an empty string types none) and
                // the localization key of the expected refusal message.
                foreach (var (hero, pw, message) in new[] { ("炎狐", "", "sys_tradingpurchasefail_money"), ("雪龜", "0000", "sys_tradingpurchasefail_password") })
                {
                    Row(hero).OnClick();
                    Assert.True(game.RunUntil(() => UIManager.GetWindowGameObject(WindowTypes.HeroDetail).activeSelf, 5));
                    game.Do("UI_Hero_Detail.OnClicked_Action");
                    if (pw != "") game.Do("type passwordInput " + pw);
                    game.Do("UI_DialogInputPrice.OnConfirmPress");
                    Assert.True(game.RunUntil(() => Message(game) == GUILocalizationRepo.GetLocalizedSysMsgByName(message), 5));
                    // The dialog and the hero detail window are both closed, so the next case
                    // starts from the market list again.
                    game.Do("UI_OkDialog.OnClickOk");
                    UIManager.GetWindowGameObject(WindowTypes.HeroDetail).GetComponent<UIWindow>().closeButton.onClick.Invoke();
                }
                // After both refusals nothing has moved: the hero count, the server's item 3 at
                // 100 and the second listing are all unchanged.
                Assert.Equal(heroes, GameInfo.gPlayerInfo.heros.Count);
                Assert.Equal(100, game.Server.State.FindPlayer(1).Item(3));
                Assert.NotNull(Listing(game, "h-2003"));
            }
        }

        [Fact]
        public void AHeroIsListedForAFeeAndTakenBack()
        {
            using (var game = AtTheMarket())
            {
                game.Do("UI_Trading.OnUploadPress");
                game.Do("UI_TradingDetail.OnSortingPress");
                // Sort option 5 is applied, and the button sprite confirms it, so that index 1 in
                // the list below is a known hero.
                game.Do("UI_HeroSort_Dialog.OnClicked_Sort 5");
                Assert.Contains("heroSortButtonImg [Image sortBySprite (5)]", game.Screen());
                // Blaze, a hero with a limit skill.
                game.Do("UI_TradingDetail.OnPress 1 null");
                game.Do("UI_Hero_Detail.OnClicked_Action");
                game.Do("type priceInput 70");
                game.Do("UI_DialogInputPrice.OnConfirmPress");
                // Listing costs a fee separate from the asking price. Diamonds fall from the
                // seeded 100 to 90, while the listing stores the price 70 under "diamond".
                Assert.True(game.RunUntil(() => GameInfo.gTradingHeroInfo.isTradingHero(), 5));
                Assert.Equal(90, GameInfo.gPlayerInfo.GetDiamond());
                Assert.DoesNotContain(GameInfo.gPlayerInfo.heros, h => h.guid == "h-0002");
                Assert.Equal(70, (int)Listing(game, "h-0002")["diamond"]);
                Assert.True(game.RunUntil(() => game.Screen().Contains("coinText [Text \"70\"]"), 5));

                // Within 24 hours of its listing it stays up.
                game.Do("UI_Trading.OnRetrieveHeroBack");
                // Retrieval inside the 24-hour hold is refused with sys_RequestFail.
                Assert.True(game.RunUntil(() => Message(game) == GUILocalizationRepo.GetLocalizedSysMsgByName("sys_RequestFail"), 10));
                // A condition that is never true just lets 2 units of time pass, and its result is
                // ignored. This shows that the refusal has no delayed effect.
                game.RunUntil(() => false, 2);
                Assert.True(GameInfo.gTradingHeroInfo.isTradingHero());
                Assert.NotNull(Listing(game, "h-0002"));
                // The market's log-ins open no gym window over it.
                Assert.True(UIManager.GetWindowGameObject(WindowTypes.Trading).transform.GetSiblingIndex() > UIManager.GetWindowGameObject(WindowTypes.Gym).transform.GetSiblingIndex());
                game.Do("UI_OkDialog.OnClickOk");

                // The listing's timestamp is backdated by 86400000 ms, which is 24 hours, under a
                // lock on the shared state object. The next retrieval is then past the hold.
                lock (game.Server.State) game.Server.State.FindPlayer(1).records.trading["timestamp"] = ServerState.Now() - 86400000;
                game.Do("UI_Trading.OnRetrieveHeroBack");
                Assert.True(game.RunUntil(() => !GameInfo.gTradingHeroInfo.isTradingHero(), 10));
                Assert.Contains(GameInfo.gPlayerInfo.heros, h => h.guid == "h-0002");
                Assert.Null(Listing(game, "h-0002"));
                // A successful retrieval also clears the player's trading record, as well as the
                // market listing.
                Assert.Null(game.Server.State.FindPlayer(1).records.trading);
                Assert.True(game.RunUntil(() => !game.Screen().Contains("coinText [Text \"70\"]"), 5));
            }
        }

        [Fact]
        public void ASoldListingIsReportedAndPaidAfterSignIn()
        {
            // Starts without the sign-in helpers and logs in as the second seeded account through
            // the official-account form.
            using (var game = new GameRun())
            {
                game.Do("Login.OnClickUsernameLogin");
                game.Do("type inputfieldSignIn (0) lin@example.com");
                game.Do("type inputfieldSignIn (1) secret2");
                game.Do("UI_OfficialAccount.OnClickSignIn");
                // The sold-listing report appears on its own after sign-in, with no market visit
                // needed.
                Assert.True(game.RunUntil(() => GameRun.Find<UI_TradingMessage>() != null));
                Assert.Contains("tradingMessage [Text \"火狐已經賣出！\"]", game.Screen());
                Assert.Equal(50, GameInfo.gPlayerInfo.GetDiamond());
                // The proceeds are credited at sign-in and the server's trading record is cleared,
                // so the sale is not reported again.
                Assert.Null(game.Server.State.FindPlayer(2).records.trading);
                game.Do("UI_TradingMessage.OnButtonClick");
                Assert.True(game.RunUntil(() => GameRun.Find<UI_TradingMessage>() == null, 2));
            }
        }

        [Fact]
        public void MyGymsListTheRewardCollectItAndRemoveAHero()
        {
            using (var game = OnTheMap())
            {
                game.Do("open MyGym");
                Assert.True(game.RunUntil(() => game.Screen().Contains("LeftData(Clone)"), 5));
                // The gym reward shown is 60, and collecting it must add exactly that to the
                // client's coins and to the server's item 0.
                Assert.Contains("Coin [Text \"60\"]", game.Screen());
                int coins = GameInfo.gPlayerInfo.GetCoin();
                game.Do("UI_MyGym.OnCollectRewardButton");
                Assert.True(game.RunUntil(() => GameInfo.gPlayerInfo.GetCoin() == coins + 60, 5));
                Assert.Equal(coins + 60, game.Server.State.FindPlayer(1).Item(0));
                // After collecting, the countdown restarts near 24 hours. The prefix allows for
                // seconds that have already passed.
                Assert.Contains("CollectTimeText [Text \"23:59:5", game.Screen());

                game.Do("UI_LeftData.OnClickDelete");
                game.Do("UI_YesNoDialog.OnClickYes");
                Assert.True(game.RunUntil(() => !game.Screen().Contains("LeftData(Clone)"), 5));
                // Removing the hero empties gym 103's trainers on the server, and no client hero
                // stays in a gym.
                Assert.Empty(game.Server.State.FindGym(103).trainers);
                Assert.DoesNotContain(GameInfo.gPlayerInfo.heros, h => h.IsInGym());
                Assert.True(game.RunUntil(() => !GameInfo.gIsInGymServer, 5));
            }
        }

        [Fact]
        public void AGymRegisteredAtItsWindowIsListedInMyGymsAndUnregistered()
        {
            using (var game = AtGym101())
            {
                game.Do("UI_Gym.OnRegisterButton");
                Assert.True(game.RunUntil(() => GameInfo.gPlayerInfo.IsRegistedGym(101), 5));
                UIManager.GetWindowGameObject(WindowTypes.Gym).GetComponent<UIWindow>().ClickClose();
                // Closing the gym window clears gIsInGymServer. The test waits for that before
                // opening MyGym.
                Assert.True(game.RunUntil(() => !GameInfo.gIsInGymServer, 5));

                game.Do("open MyGym");
                Assert.True(game.RunUntil(() => game.Screen().Contains("RightData(Clone)"), 5));
                Assert.Contains("LeftData(Clone)", game.Screen());
                // Splitting on RightContent and taking the second part checks that the gym name
                // appears after that marker, in the registered-gym list. The index throws if the
                // marker is missing.
                Assert.Contains("GymName [Text \"Songshou Gym\"]", game.Screen().Split("RightContent")[1]);
                game.Do("UI_RightData.OnClickDelete");
                game.Do("UI_YesNoDialog.OnClickYes");
                Assert.True(game.RunUntil(() => !game.Screen().Contains("RightData(Clone)"), 5));
                Assert.Empty(game.Server.State.FindPlayer(1).registedgymids);
                Assert.False(GameInfo.gPlayerInfo.IsRegistedGym(101));
            }
        }

        [Fact]
        public void CollectingAgainBeforeTheRewardIsDueIsRefused()
        {
            using (var game = OnTheMap())
            {
                game.Do("open MyGym");
                Assert.True(game.RunUntil(() => game.Screen().Contains("LeftData(Clone)"), 5));
                game.Do("UI_MyGym.OnCollectRewardButton");
                // Waiting for the server's gymreward to be set proves the first collect landed
                // before the second is tried.
                Assert.True(game.RunUntil(() => game.Server.State.FindPlayer(1).gymreward > 0, 5));
                int coins = game.Server.State.FindPlayer(1).Item(0);
                game.Do("UI_MyGym.OnCollectRewardButton");
                Assert.True(game.RunUntil(() => Message(game) == GUILocalizationRepo.GetLocalizedSysMsgByName("sys_MyGymGetRewardFailed"), 5));
                // The refused second collect leaves the server's coins exactly as they were after
                // the first.
                Assert.Equal(coins, game.Server.State.FindPlayer(1).Item(0));
            }
        }
    }
}
