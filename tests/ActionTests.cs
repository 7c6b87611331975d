/*
 * End-to-end tests that start a server process and one or two game processes, drive each game with
 * typed commands (waits, taps at screen pixels, clicks on named controls, admin teleports) and
 * check the game's screen dump and the server's output. Each test gets a fresh server on its own
 * port. Both processes are killed when the using declarations end. The last test runs a
 * CharController inside the test process through Player and checks the mining levels it reports.
 */
using System.Collections.Generic;
using NorsaVio.Gameplay;
using UnityEngine;
using Xunit;

namespace NorsaVio.Tests
{
    // game.Go(x, z - 10) puts the camera 15 units before z, which a tap at (640, 318) hits on the ground. The
    // character stops 0.5 units before its target; taps in the first second after login are ignored.
    public class ActionTests
    {
        [Fact]
        public void TapOnATileWalksThere()
        {
            using var server = new Server();
            // Using declarations dispose in reverse order, so the game process is killed before
            // the server it talks to.
            using var game = new Game(server);
            game.LogIn("user");
            // Without the one-second wait the tap would be dropped, and the position checks below
            // would time out.
            game.Do("wait 1", "tap 640 300");
            Assert.True(game.See("x 0 z 5 chunk 0 0"));
            // Assert.Contains matches a prefix, so any z whose text starts with 5.39 passes.
            Assert.Contains("\"pos\":[0.0,0.0,5.39", server.Output);
        }

        [Fact]
        public void TapOnAMushroomHerbAndChestTakesEach()
        {
            using var server = new Server();
            using var game = new Game(server);
            game.LogIn("admin");
            // Each tuple gives the object's world x and z and the exact item id the server must
            // log for it.
            foreach (var (x, z, id) in new[] { (57, 110, "570110"), (312, 309, "3120309"), (146, 307, "1460307") })
            {
                game.Go(x, z - 10);
                game.Do("tap 640 318");
                // Waits up to the default 20 seconds for the collect message in the server's
                // output.
                Assert.True(server.WaitFor($"\"type\":\"coll\",\"itemid\":{id}"));
                // Look(1) dumps the screen after one second, and the taken object's coordinates
                // must be gone from it.
                Assert.DoesNotContain($"({x}.00, 0.00, {z}.00)", game.Look(1));
            }
            // Of the three objects, only the last one's id must also appear in a "get" request.
            Assert.Contains("\"a\":\"get\",\"itemid\":1460307", server.Output);
        }

        [Fact]
        public void TreeIsOnlyWalkedToUntilScannedThenFelledForBothPlayers()
        {
            using var server = new Server();
            using var game = new Game(server);
            game.LogIn("admin");
            using var other = new Game(server);
            other.LogIn("user");
            // The second client sees the tree before it is felled, so the final check on it shows
            // that the removal reached the other player.
            Assert.Contains("tree2(Clone) (-94.00, 0.00, -30.00)", other.Look(1));
            game.Go(-94, -40);
            game.Do("tap 640 318");
            // This tap comes before any scan, so the character only walks up to the tree and
            // nothing is felled yet.
            Assert.True(game.See("x -94 z -31 chunk"));
            // After Scan and a four-second wait, the same tap starts the craft, and the craft
            // timer label must show.
            game.Do("click Scan", "wait 4", "tap 640 300");
            Assert.True(game.See("CraftTimerLabel"));
            Assert.True(game.See("Tree felled: +1 wood."));
            Assert.Contains("\"itemid\":-940030,\"level\":4,\"done\":0", server.Output);
            Assert.DoesNotContain("(-94.00, 0.00, -30.00)", game.Look());
            Assert.DoesNotContain("(-94.00, 0.00, -30.00)", other.Look());
        }

        [Fact]
        public void ScannedStoneIsDugFromItsSide()
        {
            using var server = new Server();
            using var game = new Game(server);
            game.LogIn("admin");
            game.Go(375, 60);
            game.Do("click Scan", "wait 4", "tap 640 318");
            // After the dig the character stands at z 68, short of where the tap pointed.
            Assert.True(game.See("x 375 z 68 chunk"));
            Assert.True(game.See("Stone mined: +1 stone."));
            Assert.Contains("\"itemid\":3750070,\"level\":5,\"done\":1", server.Output);
        }

        [Fact]
        public void RunSwitchSendsMoveModeAndLocksForWalkTimeAfterTheLimit()
        {
            using var server = new Server();
            using var game = new Game(server);
            game.LogIn("admin");
            game.Do("wait 1", "click RunToggle", "tap 640 355");
            Assert.True(server.WaitFor("\"type\":\"mmode\",\"mode\":1"));
            server.Mark();
            // The server output was marked after mode 1, so the mode 0 check below cannot be met
            // by the earlier request.
            Assert.True(game.See("ui RunToggle button(off)"));
            Assert.Contains("\"type\":\"mmode\",\"mode\":0", server.Output);
            game.Mark();
            // Marking the game output first and ending the match with a newline requires a fresh
            // screen line where the button's name has no "(off)" suffix.
            Assert.True(game.See("ui RunToggle button\n"));
        }

        [Fact]
        public void AutoMoveFollowsTheRoadAndStopsWhereItEnds()
        {
            using var server = new Server();
            using var game = new Game(server);
            game.LogIn("admin");
            game.Go(1130, 160);
            game.Do("click AutoMoveButton");
            // Thirty seconds instead of the default twenty, since the drive along the road takes
            // longer.
            Assert.True(game.See("x 1200 z 160 chunk", 30));
            // Two seconds later the position is unchanged, so the character has stopped where the
            // road ends.
            Assert.Contains("x 1200 z 160 chunk", game.Look(2));
        }

        [Fact]
        public void CraftReportsItsLevelsAndOnlyAForcedTargetEndsIt()
        {
            CharController character = null;
            Player.Load(() => character = new GameObject("me").AddComponent<CharController>());
            var levels = new List<int>();
            // Finished levels are stored negated so a single list shows both the order and the
            // end, e.g. 1, 2, 3, 4, -5.
            character.MiningStateUpdated += (_, level, done) => levels.Add(done ? -level : level);
            character.Craft(TargetAction.ChopTree, 0.5f);
            // A plain Move target is refused while the craft runs.
            Assert.False(character.SetTarget(Vector3.one, TargetAction.Move));
            Player.Wait(0.8f);
            Assert.Equal(new[] { 1, 2, 3, 4, -5 }, levels);
            Assert.Equal(TargetAction.None, character.CurrentAction);
            character.Craft(TargetAction.DigOre, 0.5f);
            // A forced target is accepted, and because the count stays at 5 after 0.3 s, the dig
            // it interrupted reported no level.
            Assert.True(character.SetTarget(Vector3.one, TargetAction.Move, true));
            Player.Wait(0.3f);
            Assert.Equal(5, levels.Count);
        }
    }
}
