/*
 * Drives a running game client against a test server with text commands and checks both the
 * client's text output and the messages the server received. Each test builds a Server, then a
 * Game bound to it, and the using declarations dispose both at the end. The client is moved with
 * Do, LogIn and ReachLogin and read with See and Output, while the server side is read with Mark,
 * WaitFor and Count.
 */
using Xunit;

namespace NorsaVio.Tests
{
    public class LoginTests
    {
        [Fact]
        public void RefusedLoginsShowTheServerErrorAndStayOnLogin()
        {
            using var server = new Server();
            using var game = new Game(server);
            game.ReachLogin();
            game.Do("type LoginInput admin", "type PasswordInput wrong", "click Login");
            Assert.True(game.See("Wrong login or password."));
            // The type commands carry no text, so both fields are empty and the refusal must
            // change to the empty-login message.
            game.Do("click Ok", "type LoginInput", "type PasswordInput", "click Login");
            Assert.True(game.See("Enter your login."));
            // The client is still on the login screen: the login button is there and the in-game
            // compass never appeared.
            Assert.Contains("LoginButton", game.Output);
            Assert.DoesNotContain("CompassLabel", game.Output);
        }

        [Fact]
        public void OnlyAccessLevelEightGetsTeleportHealAndBuildInfo()
        {
            using var server = new Server();
            // The same steps run for an admin and a plain user, and the flag says whether the
            // admin-only buttons must appear for that login.
            foreach (var (login, admin) in new[] { ("admin", true), ("user", false) })
            {
                server.Mark();
                using var game = new Game(server);
                game.LogIn(login);
                Assert.Contains("CoordinatesLabel \"x 0 z 0 chunk 0 0\"", game.Output);
                Assert.True(server.WaitFor("reqlst"));
                // Login must have sent exactly nine map requests since Mark.
                Assert.Equal(9, server.Count("{\"a\":\"map\""));
                Assert.Equal(admin, game.Output.Contains("HealButton") && game.Output.Contains("BuildInfoButton"));
                game.Do("click Map");
                Assert.True(game.See("MapCloseButton"));
                Assert.Equal(admin, game.Output.Contains("TeleportButton") && game.Output.Contains("TeleportToButton"));
            }
        }

        [Fact]
        public void CutOffCraftResumesAfterTwoSeconds()
        {
            using var server = new Server();
            using var game = new Game(server);
            game.LogIn("crafter");
            // Right after login there is no craft timer yet; it must appear later on its own
            // showing 0:05, and the server must then receive a level 1 message.
            Assert.DoesNotContain("CraftTimerLabel", game.Output);
            Assert.True(game.See("CraftTimerLabel \"0:05\""));
            Assert.True(server.WaitFor("\"level\":1"));
        }
    }
}
