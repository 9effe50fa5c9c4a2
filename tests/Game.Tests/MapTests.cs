/*
 * Checks the map scene against the stub server's world: which entities appear around the player as
 * the GPS moves, taps on gyms and stops, the sightings list, and HUD parts driven by device input.
 * Most tests sign in through OnTheMap and then change Engine.InputState, such as latitude,
 * acceleration or compass heading. They then run the engine for a while so the game's per-frame
 * code picks up the change. Changes on the server side are made under its State lock and waited on
 * with RunUntil, not checked at once.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Zallevex.Common.Entities;

namespace Game.Tests
{
    public class MapTests
    {
        // Signed in as the seeded player, on the map with what is around it.
        static GameRun OnTheMap()
        {
            // SignIn returns only once a stop appears, so each test starts with the area around
            // the player loaded.
            return new GameRun().SignIn();
        }

        static GameObject Named(string name)
        {
            // First throws when no object has this name, which fails the test at that point.
            return UnityEngine.Object.FindObjectsOfType<GameObject>().First(g => g.name == name);
        }

        [Fact]
        public void EntitiesAroundThePlayerFollowItsPosition()
        {
            using (var game = OnTheMap())
            {
                string screen = game.Screen();
                Assert.Contains("LocalPlayer", screen);
                Assert.Contains("Gym 101", screen);
                Assert.Contains("Hero w1", screen);
                // Stop s4 lies outside the area loaded at the start position.
                Assert.DoesNotContain("Stop s4", screen);

                // Moves the GPS 0.006 degrees north of the 25.0330 start, about 670 m.
                Engine.InputState.latitude = 25.0390f;
                // Loading the new area takes server answers, so the test waits up to the default
                // 20 seconds.
                Assert.True(game.RunUntil(() => game.Screen().Contains("Stop s4")));
                screen = game.Screen();
                Assert.Contains("Gym 103", screen);
                Assert.Contains("Hero w4", screen);
                Assert.DoesNotContain("Stop s1", screen);
                // The entities around the old position are removed when the player moves away.
                Assert.DoesNotContain("Hero w1", screen);
            }
        }

        [Fact]
        public void DebugWalkMovesThePlayerToTheTappedGround()
        {
            using (var game = OnTheMap())
            {
                float lat = GameInfo.gLocationManager.playerlat;
                game.Do("PlayerInput.UpdateDebugMove true");
                // The tap lands north of the player, so the debug walk must raise its latitude.
                game.Do("tap Ground 0 0 1");
                Assert.True(GameInfo.gLocationManager.playerlat > lat);
                // The GPS no longer moves it while the debug walk is on.
                Engine.InputState.latitude = 25.05f;
                game.RunUntil(() => false, 1);
                // A GPS reading of 25.05 would go past 25.04; staying below it shows the reading
                // was ignored.
                Assert.True(GameInfo.gLocationManager.playerlat < 25.04f);
            }
        }

        [Fact]
        public void ATapOnAGymEntersItsServerAndOpensTheGymWindow()
        {
            using (var game = OnTheMap())
            {
                game.Do("tap Gym 101");
                Assert.True(game.RunUntil(() => UIManager.GetWindowGameObject(WindowTypes.Gym).activeSelf, 5));
                // Entering a gym switches the client to that gym's server, shown by the flag.
                Assert.True(GameInfo.gIsInGymServer);
                // The shown name must come from the server's own gym record.
                Assert.Contains("GymName [Text \"" + game.Server.State.gyms.First(g => g.id == 101).name + "\"]", game.Screen());

                // Closing a gym's window leaves the gym: the master gym opens, then this one again.
                UIManager.GetWindowGameObject(WindowTypes.Gym).GetComponent<UIWindow>().ClickClose();
                Assert.True(game.RunUntil(() => !GameInfo.gIsInGymServer, 5));
                game.Do("tap Gym 102");
                // Gym 102 opens the MasterGym window instead of the Gym window.
                Assert.True(game.RunUntil(() => UIManager.GetWindowGameObject(WindowTypes.MasterGym).activeSelf, 5));
                UIManager.GetWindowGameObject(WindowTypes.MasterGym).GetComponent<UIWindow>().ClickClose();
                Assert.True(game.RunUntil(() => !GameInfo.gIsInGymServer, 5));
                game.Do("tap Gym 101");
                // Opening gym 101 a second time checks that leaving a gym left nothing behind that
                // blocks it.
                Assert.True(game.RunUntil(() => UIManager.GetWindowGameObject(WindowTypes.Gym).activeSelf, 5));
            }
        }

        [Fact]
        public void ATapOnTheOwnStopOpensItsStopWindow()
        {
            using (var game = OnTheMap())
            {
                // The player's own stop is found by its prefab clone name.
                game.Do("tap prefab_zdgostop_red(Clone)");
                Assert.True(game.RunUntil(() => UIManager.GetWindowGameObject(WindowTypes.HeroStop).activeSelf, 5));
                Assert.True(game.RunUntil(() => UIManager.GetWindowGameObject(WindowTypes.Dialog_Reward).activeSelf, 5));
                Assert.Contains("SpinLeft [Text \"8\"]", game.Screen());
            }
        }

        [Fact]
        public void SightingsListTheNearHeroesNearestFirst()
        {
            using (var game = OnTheMap())
            {
                // Recomputes the list from the server's heroes: distances are measured from
                // longitude 121.5654 and latitude 25.0330, heroes beyond 300 m are dropped and the
                // rest are sorted nearest first. A hero 301 m away would be left out.
                var expected = game.Server.State.heroes
                    .Select(h => new { h.id, d = GeoDistance.DistanceBetweenPlaces(121.5654, 25.0330, h.lng, h.lat) })
                    .Where(h => h.d <= 300).OrderBy(h => h.d).Select(h => h.id).ToList();
                var shown = GameInfo.gCombat.mEntitySystem.mSightOrderList.Select(s => s.id).ToList();
                // The client's order must match exactly, in both count and sequence.
                Assert.Equal(expected, shown);
                var icons = UIManager.UIHud.SightingHUD.HeroIcons;
                Assert.Equal(ClientUtils.LoadHeroIcon(expected[0]).name, icons[0].sprite.name);
                // The icon slot after the last sighted hero must be hidden.
                Assert.False(icons[expected.Count].gameObject.activeSelf);
            }
        }

        [Fact]
        public void BatterySaverBlacksOutFaceDownAndRestoresFaceUp()
        {
            using (var game = OnTheMap())
            {
                GameSettings.SetBatterySaverEnabled(true);
                var saver = GameRun.Find<BatterySaver>();
                Engine.InputState.acceleration = new Vector3(0f, 1f, 0f);
                // Runs one second so the saver's per-frame check sees the new reading.
                game.RunUntil(() => false, 1);
                Assert.True(saver.GetComponent<Canvas>().enabled);
                Assert.Equal(1f, saver.GetComponent<CanvasGroup>().alpha);
                // A culling mask of 0 means the camera draws nothing while blacked out.
                Assert.Equal(0, Camera.main.cullingMask);

                Engine.InputState.acceleration = new Vector3(0f, 0f, -1f);
                game.RunUntil(() => false, 1);
                Assert.False(saver.GetComponent<Canvas>().enabled);
                Assert.NotEqual(0, Camera.main.cullingMask);
                // Restoring must also bring back the HUD canvas, not only the camera.
                Assert.True(UIManager.UIHud.GetComponent<Canvas>().enabled);
            }
        }

        [Fact]
        public void CompassFollowsTheHeadingUntilToggledToNorth()
        {
            using (var game = OnTheMap())
            {
                Engine.InputState.compassHeading = 90f;
                game.RunUntil(() => false, 0.2f);
                // Compares after rounding to one decimal place, as float rotations are not exact.
                Assert.Equal(90f, GameRun.Find<Compass>().transform.rotation.eulerAngles.z, 1);
                // After the toggle, the compass stops following the heading and points north.
                game.Do("Compass.ToggleCompass");
                game.RunUntil(() => false, 0.2f);
                Assert.Equal(0f, GameRun.Find<Compass>().transform.rotation.eulerAngles.z, 1);
            }
        }

        [Fact]
        public void MailBadgeShowsOnceTheServerHoldsMail()
        {
            // Does not use SignIn, because the mailbox must be emptied before the first login
            // fetches it.
            using (var game = new GameRun())
            {
                var mails = game.Server.State.players[0].records.mails;
                // Copies the mails before clearing them so they can be put back later.
                var held = mails.ToList();
                mails.Clear();
                game.Do("Login.OnClickGuestLogin");
                Assert.True(game.RunUntil(() => GameInfo.gLocalPlayer != null && UIManager.UIHud != null));
                // With no mail on the server, the badge has to stay hidden.
                Assert.True(game.RunUntil(() => !UIManager.UIHud.Mail.activeSelf, 2));

                lock (game.Server.State) mails.AddRange(held);
                // Asks for mail now instead of waiting for a later check.
                GameInfo.gLocalPlayer.ForceCheckMail();
                Assert.True(game.RunUntil(() => UIManager.UIHud.Mail.activeSelf, 2));
            }
        }

        [Fact]
        public void HeroPollTakesTheGuildTheServerHolds()
        {
            using (var game = OnTheMap())
            {
                Assert.Equal(3, GameInfo.gPlayerInfo.guildId);
                lock (game.Server.State) game.Server.State.players[0].guildId = 7;
                // Nothing here asks for the guild, so the 70 seconds leave room for the hero poll
                // to bring the new value.
                Assert.True(game.RunUntil(() => GameInfo.gPlayerInfo.guildId == 7, 70));
            }
        }
    }
}
