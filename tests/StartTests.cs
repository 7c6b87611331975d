/*
 * Start-up tests. On a first start with an empty cache the client asks before downloading;
 * continuing downloads the bundles and reaches login, and a second start skips the prompt. They
 * also check that cancel quits, that a stopped server fails loading, and that LoadingState shows
 * the login panel only after the bundles succeeded.
 */
using System.IO;
using NorsaVio.Base.AppFSM;
using NorsaVio.ResourceLoading.AssetsBundle;
using NorsaVio.Start;
using UnityEngine;
using Xunit;
using Zenject;

namespace NorsaVio.Tests
{
    public class StartTests
    {
        private static Game FreshStart(Server server)
        {
            // The cache folder is deleted with everything in it so the client asks again, and its
            // prompt must be on screen before the game is returned.
            if (Directory.Exists(Game.Cache))
            {
                Directory.Delete(Game.Cache, true);
            }
            var game = new Game(server);
            Assert.True(game.See("Требуется скачать"));
            return game;
        }

        [Fact]
        public void FirstStartDownloadsThenSecondGoesStraightToLogin()
        {
            using var server = new Server();
            using (var game = FreshStart(server))
            {
                // After continue, the output must show a "Download: " status and the castle bundle
                // counted once.
                game.Do("click Продолжить", "screen");
                Assert.True(game.See("LoginButton"));
                Assert.Contains("StatusLabel \"Download: ", game.Output);
                Assert.Contains("gameobject/castle/castle count 1", game.Output);
            }
            // The same server and the kept cache lead straight to login without the prompt.
            using (var game = new Game(server))
            {
                Assert.True(game.See("LoginButton"));
                Assert.DoesNotContain("Требуется скачать", game.Output);
            }
        }

        [Fact]
        public void CancelQuits()
        {
            using var server = new Server();
            using var game = FreshStart(server);
            game.Do("click Отмена");
            Assert.True(game.HasExited);
        }

        [Fact]
        public void StoppedServerFailsTheManifestAndLoadingStops()
        {
            // The server is disposed before the client starts, so the connection is refused, the
            // client reports the lost connection and never reaches loading success or login.
            var server = new Server();
            server.Dispose();
            using var game = new Game(server);
            Assert.True(game.WaitFor("Connection refused"));
            Assert.True(game.See("Connection lost."));
            Assert.DoesNotContain("Loading success", game.Output);
            Assert.DoesNotContain("LoginButton", game.Output);
        }

        [Fact]
        public void LoginPanelOnlyAfterBundlesAndOnlyWhileLoading()
        {
            UIScene ui = null;
            Player.Load(() => ui = UIScene.Build());
            var container = new DiContainer();
            container.BindInstance(ui.Loading);
            container.BindInstance(ui.Login);
            // Entered before ProgressLoadingAssets.Success, the state keeps login hidden; after
            // Exit and Success, entering again shows login and hides loading.
            var state = container.Instantiate<LoadingState>();
            state.Enter();
            Assert.False(ui.Login.gameObject.activeSelf);
            state.Exit();
            ProgressLoadingAssets.Success();
            Assert.False(ui.Login.gameObject.activeSelf);
            state.Enter();
            Assert.True(ui.Login.gameObject.activeSelf);
            Assert.False(ui.Loading.gameObject.activeSelf);
        }
    }
}
