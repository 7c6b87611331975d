/*
 * World tests through a running client logged in as admin: regions switching at map edges with
 * their map image and landmarks, boarding and sailing a ship, the robbery event near a point, and
 * the magic and abilities screens. The static import of PlayersTests supplies At and the Coords
 * pattern for reading positions.
 */
using Xunit;
using static NorsaVio.Tests.PlayersTests;

namespace NorsaVio.Tests
{
    public class WorldTests
    {
        [Fact]
        public void RegionsSwitchAtTheEdgesWithTheirCompassMapLandmarksAndMountains()
        {
            using var server = new Server();
            using var game = new Game(server);
            game.LogIn("admin");
            // At -420, -400 the first region shows map0, the port and the ship at -490, -395.
            var screen = game.Go(-420, -400);
            Assert.Contains("MapImage image map0", screen);
            Assert.Contains("world Port(Clone)", screen);
            Assert.Contains("world Ship(Clone) (-490.00, 0.00, -395.00)", screen);

            // Going to 2470 on x switches region: the player reappears near x -2450 with the
            // compass on East, and the same spot now shows map2 with no port or ship.
            game.Go(2470, 0);
            game.Do("click MapCloseButton", "wait 1", "tap 1200 330");
            Assert.True(game.See("CompassLabel \"East\""));
            Assert.Contains("x -2450 z ", game.Output);
            screen = game.Go(-420, -400);
            Assert.Contains("MapImage image map2", screen);
            Assert.DoesNotContain("Port(Clone)", screen);
            Assert.DoesNotContain("Ship(Clone)", screen);

            // Going back and to 760, 760 shows the castle image; after a move along z, 0, 0 shows
            // map3 with mountains.
            game.Go(-2490, 0);
            Assert.Contains("MapImage image castle", game.Go(760, 760));
            game.Go(2490, 0);
            game.Go(0, -2490);
            screen = game.Go(0, 0);
            Assert.Contains("MapImage image map3", screen);
            Assert.Contains("world Mountain", screen);
        }

        [Fact]
        public void ATappedShipSailsOnVerticalInputUntilTappedAgain()
        {
            using var server = new Server();
            using var game = new Game(server);
            game.LogIn("admin");
            game.Go(-490, -420);
            game.Do("click MapCloseButton");
            var ship = At(game.Look(0.5f), @"Ship\(Clone\) \(-490.00, 0.00, -395.00\) screen \((\d+), (\d+)\)");
            // A tap 20 pixels below the ship boards it, and 2 seconds of vertical input must carry
            // ship and player to about -480 on x with z still -395.
            game.Do($"tap {ship[0]} {ship[1] + 20}", "axis Vertical 1", "wait 2", "axis Vertical 0");
            var boarded = At(game.Look(), @"Ship\(Clone\) \(([-\d.]+), 0.00, (-395.00)");
            var own = At(game.Output, Coords);
            Assert.InRange(boarded[0], -481f, -479f);
            Assert.True(System.Math.Abs(own[0] - boarded[0]) < 1 && own[1] == -395);

            // The tap at 640, 240 leaves the ship, so further vertical input must not move it.
            game.Do("tap 640 240", "axis Vertical 1", "wait 1", "axis Vertical 0");
            Assert.Equal(boarded[0], At(game.Look(), @"Ship\(Clone\) \(([-\d.]+), 0.00, (-395.00)")[0]);
        }

        [Fact]
        public void NearTheRobberyPointTheNpcCatchesUpAndTheRobberyStarts()
        {
            using var server = new Server();
            using var game = new Game(server);
            game.LogIn("admin");
            game.Go(600, -590);
            game.Do("click MapCloseButton");
            // No robbery message right after arrival; it must come later, followed by the warning
            // that clears on Ok.
            Assert.Equal(0, server.Count("\"robbery\""));
            Assert.True(server.WaitFor("1 {\"a\":\"robbery\"}"));
            Assert.True(game.See("\"Robbers are on their way!\""));
            game.Do("click Ok");
            Assert.True(game.See("CompassLabel"));
            Assert.DoesNotContain("Robbers", game.Output);
        }

        [Fact]
        public void MagicAndAbilitiesAskForMagicDataAndLeadBack()
        {
            using var server = new Server();
            using var game = new Game(server);
            game.LogIn("admin");
            game.Do("wait 1", "click MagicButton", "tap 640 330");
            Assert.True(server.WaitFor("1 {\"a\":\"magic\"}"));
            server.Mark();
            // Pressing AbilsButton twice asks for magic data again, and the player must stay at 0,
            // 0 until the tap at 640, 330 moves them.
            game.Do("click AbilsButton", "click AbilsButton");
            Assert.True(server.WaitFor("1 {\"a\":\"magic\"}"));
            Assert.Contains("x 0 z 0 ", game.Look(1));
            game.Do("tap 640 330");
            Assert.DoesNotContain("x 0 z 0 ", game.Look(2));
        }
    }
}
