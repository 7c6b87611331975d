/*
 * Tests of the exit and castle-gate dialogs, the lost-connection message and pings, run against
 * server and game processes. A last test builds the message panel in-process with a fresh
 * DiContainer. Quitting is checked in two ways: by the request the server received and by the game
 * process ending.
 */
using System.Text.RegularExpressions;
using NorsaVio.Services;
using NorsaVio.Start;
using NorsaVio.UI.MessageDialog;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;
using static NorsaVio.UI.MessageDialog.MessageDialogButton;

namespace NorsaVio.Tests
{
    public class DialogTests
    {
        private static void Teleport(Game game, string to)
        {
            game.Do("click Map", $"type CoordsInput {to}", "click TeleportToButton", "click MapCloseButton");
            // The label must read the two coordinates with " z " between them, e.g. "800 660"
            // gives "x 800 z 660".
            Assert.True(game.See($"CoordinatesLabel \"x {to.Replace(" ", " z ")}"));
        }

        private static void QuitsWith(Server server, Game game, string requests)
        {
            // HasExited waits up to ten seconds for the game process to end after the request
            // arrives.
            Assert.True(server.WaitFor(requests));
            Assert.True(game.HasExited);
        }

        [Fact]
        public void EscapeAsksExitCloseResumesYesLogsOutAndQuits()
        {
            using var server = new Server();
            using var game = new Game(server);
            game.LogIn("user");
            game.Do("key Escape");
            Assert.True(game.See("\"Exit?\""));
            game.Do("click Close");
            Assert.True(game.See("CompassLabel"));
            // Output holds only what came after "click Close", so this checks that the dialog text
            // did not show again.
            Assert.DoesNotContain("Exit?", game.Output);
            game.Do("key Escape", "click Yes");
            QuitsWith(server, game, "{\"a\":\"logout\"}");
        }

        [Fact]
        public void CastleGateDialogCancelsOrExitsAndQuits()
        {
            using var server = new Server();
            // Each button gets a new game on the same server. The Mark keeps the previous round's
            // exit and logout from satisfying this round's waits.
            foreach (var button in new[] { "Вернуться", "Выход" })
            {
                server.Mark();
                using var game = new Game(server);
                game.LogIn("admin");
                Teleport(game, "800 660");
                // Groups 1 and 2 are the gate's pixel x and y read from the screen dump, and they
                // are reused as the tap position.
                var gate = Regex.Match(game.Output, @"CastleGate .* screen \((\d+), (\d+)\)").Groups;
                var tap = $"tap {gate[1]} {gate[2]}";
                game.Do(tap);
                Assert.True(game.See("Портал в 90-е"));
                game.Do("click Отмена");
                Assert.True(game.See("CompassLabel"));
                game.Do(tap, $"click {button}");
                QuitsWith(server, game, "{\"a\":\"exit\",\"town\":null}");
                Assert.True(server.WaitFor("{\"a\":\"logout\"}"));
            }
        }

        [Fact]
        public void StoppedServerShowsConnectionLostAndQuitEnds()
        {
            using var server = new Server();
            using var game = new Game(server);
            game.LogIn("user");
            // Disposing the server kills its process while the game keeps running.
            server.Dispose();
            Assert.True(game.See("\"Connection lost.\""));
            game.Do("click Quit");
            Assert.True(game.HasExited);
        }

        [Fact]
        public void AnsweredPingsGoOnEveryTwentySeconds()
        {
            using var server = new Server();
            using var game = new Game(server);
            // No login is needed, and each wait allows 30 seconds. After Mark, only a second,
            // later ping can match.
            Assert.True(server.WaitFor("{\"a\":\"ping\"}", 30));
            server.Mark();
            Assert.True(server.WaitFor("{\"a\":\"ping\"}", 30));
            Assert.DoesNotContain("Connection lost.", game.Output);
        }

        [Fact]
        public void UnansweredPingIsCaughtByTheWatchdog()
        {
            using var server = new Server();
            using var game = new Game(server);
            game.LogIn("user");
            // The STOP signal suspends the server without closing its socket, so the game's pings
            // go unanswered until CONT resumes it.
            server.Signal("STOP");
            Assert.True(game.WaitFor("Connection lost.", 60));
            server.Signal("CONT");
            Assert.True(server.WaitFor("{\"a\":\"ping\"}"));
        }

        [Fact]
        public void ServerErrorListsItsErrorsUnderTheMessage()
        {
            UIScene ui = null;
            Player.Load(() => ui = UIScene.Build());
            var container = new DiContainer();
            // The panel prefab comes from the UI scene built above, and the message service
            // resolves its factory from this container.
            container.BindFactory<string, MessageButtonConfig[], MessagePanel, MessagePanel.Factory>().FromComponentInNewPrefab(ui.MessagePanelPrefab);
            container.Bind<PopupMessageService>().AsSingle();
            container.Resolve<PopupMessageService>().ShowMessage("Refused", new[] { "No room", "Try later" });
            var panel = Object.FindObjectOfType<MessagePanel>();
            // The message and each error appear on their own line, in the order given.
            Assert.Equal("Refused\nNo room\nTry later", panel.Text.text);
            panel.GetComponentInChildren<Button>().onClick.Invoke();
            Player.Frame();
            // After the button's click and one frame, the panel converts to false, as a Unity
            // object does once destroyed.
            Assert.False(panel);
        }
    }
}
