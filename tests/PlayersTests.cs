/*
 * Multiplayer tests with two to four clients on one server. The first test checks that clients see
 * each other, attack, run mode, a map change and logout. The second checks public, private,
 * over-long and coloured chat and what happens when senders quit. LogIn logs several clients in at
 * once, and At pulls two numbers out of screen text with the Coords or User pattern; WorldTests
 * reuses both.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace NorsaVio.Tests
{
    public class PlayersTests
    {
        /// <summary>
        /// Coords captures the x and z integers of the coordinates text; User captures x and z of
        /// the world object named user and skips its y.
        /// </summary>
        public const string Coords = @"x (-?\d+) z (-?\d+) ", User = @"world user \(([-\d.]+), [-\d.]+, ([-\d.]+)";

        // Side by side, so their waits overlap.
        internal static void LogIn(params (Game game, string login)[] players) =>
            Task.WaitAll(players.Select(p => Task.Run(() => p.game.LogIn(p.login))).ToArray());

        // The last match's two numbers.
        internal static float[] At(string screen, string pattern)
        {
            // [^1] takes the last match, so the newest line wins; with no match the index throws.
            var g = Regex.Matches(screen, pattern)[^1].Groups;
            // Invariant culture makes '.' the decimal point whatever the machine's locale is.
            return new[] { float.Parse(g[1].Value, CultureInfo.InvariantCulture), float.Parse(g[2].Value, CultureInfo.InvariantCulture) };
        }

        [Fact]
        public void OthersAppearMoveRunChangeMapAndLeave()
        {
            using var server = new Server();
            using var a = new Game(server);
            using var b = new Game(server);
            LogIn((a, "admin"), (b, "user"));
            Assert.True(a.See("world user (0.00, 0.00, 0.00)"));
            Assert.True(b.See("world admin (0.00, 0.00, 0.00)"));

            // The second client taps to select admin and attacks it, and the server must log an
            // attack on target id 1.
            b.Do("wait 1", "tap 640 300");
            Assert.True(b.See("PlayerLabel \"admin\""));
            b.Do("click Attack");
            Assert.True(server.WaitFor("2 {\"a\":\"attack\",\"tid\":\"1\"}"));
            Assert.True(b.See("You attack Admin"));

            // Turning run on and tapping ahead must make the server see mode 1.
            b.Do("click Ok", "click RunToggle", "tap 800 340");
            Assert.True(server.WaitFor("2 {\"a\":\"umsg\",\"msg\":{\"type\":\"mmode\",\"mode\":1}}"));
            var seen = At(a.Look(4.5f), User);
            var own = At(b.Look(), Coords);
            // Admin must see user past z 24 and within 1 unit of user's own coordinates on both
            // axes.
            Assert.True(seen[1] > 24 && Math.Abs(seen[0] - own[0]) < 1 && Math.Abs(seen[1] - own[1]) < 1, $"{seen[1]} {own[1]}");

            // A tap 15 pixels below user's screen point must neither open the action selector nor
            // move admin off 0, 0.
            var user = At(a.Look(), @"world user .* screen \((\d+), (\d+)\)");
            a.Do($"tap {user[0]} {user[1] + 15}");
            var after = a.Look(1);
            Assert.DoesNotContain("ActionSelector", after);
            Assert.Contains("x 0 z 0 ", after);

            // Going to 0, -2490 takes admin to another map, so user must stop seeing admin and log
            // the change; after admin comes back and goes to 5, 10, user sees admin there.
            a.Go(0, -2490);
            Assert.DoesNotContain("world admin", b.Look(2));
            b.Do("click LogsButton");
            Assert.True(b.See("\"Network player 1 changed map to 1\""));
            b.Do("click LogsCloseButton");
            a.Go(0, 2490);
            a.Go(5, 10);
            Assert.True(b.See("world admin (5.00, 0.00, 10.00)"));

            // Escape and then Yes log user out, and admin must then stop showing user.
            b.Do("key Escape", "click Yes");
            Assert.True(server.WaitFor("2 {\"a\":\"logout\"}"));
            Assert.DoesNotContain("world user", a.Look(2));
        }

        [Fact]
        public void ChatMessagesReachTheirEndsCutAndWithColours()
        {
            using var server = new Server();
            using var a = new Game(server);
            using var b = new Game(server);
            using var c = new Game(server);
            LogIn((a, "admin"), (b, "user"), (c, "crafter"));
            Assert.True(c.See("Tree felled"));

            a.Do("click ChatButton", "type MessageInput hello all", "click SendButton", "click SendButton",
                "type MessageInput " + new string('x', 300), "click SendButton");
            // The 300-character message reaches the server cut to 250 characters, with a null
            // target, which marks it as public.
            Assert.True(server.WaitFor("\"msg\":\"" + new string('x', 250) + "\",\"tid\":null}"));
            b.Do("click ChatButton", "type MessageInput secret", "click UsersButton", "click Admin");
            Assert.True(server.WaitFor("2 {\"a\":\"msg\",\"msg\":\"secret\",\"tid\":\"1\"}"));
            // Three msg messages in all: hello all, the cut message and secret, so the repeated
            // click on SendButton added none.
            Assert.Equal(3, server.Count("\"a\":\"msg\""));

            // Private messages are blue for the receiver and green for the sender, and public
            // sender names are red.
            Assert.True(a.See("<color=blue>[Private from User]</color>: secret"));
            Assert.Contains("<color=red>Admin</color>: hello all", a.Output);
            Assert.True(b.See("<color=green>[Private to Admin]</color>: secret"));
            Assert.Contains("<color=red>Admin</color>: hello all", b.Output);
            c.Do("click Ok", "click ChatButton");
            Assert.True(c.See("Admin</color>: hello all"));
            // The third client sees the public message but never the private one.
            Assert.DoesNotContain("secret", c.Look(1));

            server.Mark();
            c.Do("quit");
            Assert.True(server.WaitFor("2 {\"a\":\"list\"}"));
            // Index 1 of the dropdown sends the message privately to id 1.
            b.Do("select UsersDropdown 1", "type MessageInput bye", "click SendButton");
            Assert.True(server.WaitFor("2 {\"a\":\"msg\",\"msg\":\"bye\",\"tid\":\"1\"}"));
            a.Do("quit");
            Assert.DoesNotContain("world admin", b.Look(2));
            // With admin gone, the message is shown as public from User; a new admin login must
            // then reappear for user.
            b.Do("type MessageInput still here", "click SendButton");
            Assert.True(b.See("<color=red>User</color>: still here"));
            using var d = new Game(server);
            d.LogIn("admin");
            Assert.True(b.See("world admin"));
        }
    }
}
