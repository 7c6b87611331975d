/*
 * Runs the server and the game as child dotnet processes and lets tests type into them and wait
 * for their output. Proc gathers stdout and stderr into one buffer under a lock. Mark moves the
 * start of what Output and WaitFor see, so a check matches only text produced after it. Server
 * picks a free loopback port and waits until it listens. Game receives that address through an
 * environment variable and adds screen, teleport and login commands on top of Send and WaitFor.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorsaVio.Tests
{
    /// <summary>
    /// A child process whose output is collected; WaitFor looks at what came after the last Mark.
    /// </summary>
    public class Proc : IDisposable
    {
        private readonly Process _process;
        private readonly StringBuilder _output = new StringBuilder();
        /// <summary>
        /// Offset into _output where Output starts. Text is only appended, so it never passes the
        /// buffer's length.
        /// </summary>
        private int _mark;

        public Proc(string dll, string args, string web = null)
        {
            var info = new ProcessStartInfo("dotnet", $"{dll} {args}")
            {
                WorkingDirectory = AppContext.BaseDirectory, RedirectStandardInput = true,
                RedirectStandardOutput = true, RedirectStandardError = true
            };
            if (web != null)
            {
                // The game reads the server's base address from this variable.
                info.Environment["STUB_WEB"] = web;
            }
            _process = Process.Start(info);
            // Output and error lines arrive on reader threads, which is why the buffer is only
            // touched under its lock.
            _process.OutputDataReceived += (_, e) => Append(e.Data);
            _process.ErrorDataReceived += (_, e) => Append(e.Data);
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
        }

        public string Output
        {
            get { lock (_output) return _output.ToString(_mark, _output.Length - _mark); }
        }

        /// <summary>
        /// Waits up to ten seconds for the process to end, so false means it was still running
        /// after that.
        /// </summary>
        public bool HasExited => _process.WaitForExit(10000);

        public void Mark()
        {
            lock (_output) _mark = _output.Length;
        }

        public void Send(string line)
        {
            _process.StandardInput.WriteLine(line);
            _process.StandardInput.Flush();
        }

        public void Signal(string name)
        {
            // Sends the named signal through the kill command, e.g. "STOP" becomes "kill -STOP
            // <pid>".
            Process.Start("kill", $"-{name} {_process.Id}").WaitForExit();
        }

        public bool WaitFor(string text, double seconds = 20, string poll = null)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                // Alternatives are split on '|', and any one of them appearing after the mark is
                // enough.
                if (text.Split('|').Any(Output.Contains))
                {
                    return true;
                }
                if (poll != null && !_process.HasExited)
                {
                    // The poll command is sent every half second, e.g. "screen" keeps the game
                    // printing its screen until the text shows.
                    Send(poll);
                }
                Thread.Sleep(500);
            }
            return false;
        }

        public int Count(string text)
        {
            var output = Output;
            var count = 0;
            // The search restarts one character on, so overlapping matches count: "aa" occurs
            // twice in "aaa".
            for (var i = output.IndexOf(text); i >= 0; i = output.IndexOf(text, i + 1))
            {
                count++;
            }
            return count;
        }

        public void Dispose()
        {
            if (!_process.HasExited)
            {
                // Kills the whole process tree, then waits for the exit.
                _process.Kill(true);
            }
            _process.WaitForExit();
        }

        private void Append(string line)
        {
            // A null line only marks the end of a stream and is not stored.
            if (line != null)
            {
                lock (_output) _output.AppendLine(line);
            }
        }
    }

    public class Server : Proc
    {
        public Server() : this(FreePort())
        {
        }

        private Server(int port) : base("GameServer.dll", port.ToString())
        {
            Web = $"http://127.0.0.1:{port}";
            // The constructor blocks until the server prints "Now listening", failing the test
            // after 20 seconds otherwise.
            Assert.True(WaitFor("Now listening"));
        }

        public string Web { get; }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Port 0 makes the system choose a free port. The listener is stopped so the server
            // can bind that port.
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// The game as a user starts it, reading typed commands.
    /// </summary>
    public class Game : Proc
    {
        public static readonly string Cache = Path.Combine(AppContext.BaseDirectory, "Cache");

        public Game(Server server) : base("Game.dll", "", server.Web)
        {
        }

        public bool See(string text, double seconds = 20) => WaitFor(text, seconds, "screen");

        public void Do(params string[] commands)
        {
            // Marking before sending makes later checks look only at output produced by these
            // commands.
            Mark();
            foreach (var command in commands)
            {
                Send(command);
            }
        }

        /// <summary>
        /// What `screen` shows after the wait.
        /// </summary>
        public string Look(float wait = 0)
        {
            // "end" is not a game command, so its "Unknown command" reply marks the end of the
            // screen dump. The wait time is added to the timeout.
            Do($"wait {wait}", "screen", "end");
            Assert.True(WaitFor("Unknown command: end", wait + 20));
            return Output;
        }

        /// <summary>
        /// Admin's teleport from the map panel: the screen while the panel still shows, after the
        /// server has answered the chunks there.
        /// </summary>
        public string Go(int x, int z)
        {
            Do("click MapButton", $"type CoordsInput {x} {z}", "click TeleportToButton");
            // The screen is captured 1.5 seconds after the teleport, before the map panel is
            // closed.
            var screen = Look(1.5f);
            Do("click MapCloseButton");
            return screen;
        }

        /// <summary>
        /// Waits for the login screen, downloading the bundles first where the cache lacks them.
        /// </summary>
        public void ReachLogin()
        {
            Assert.True(WaitFor("\"Продолжить\"|LoginButton", 20, "screen"));
            // When the other button showed instead of the login button, it is clicked first before
            // waiting for the login button.
            if (!Output.Contains("LoginButton"))
            {
                Do("click Продолжить");
            }
            Assert.True(See("LoginButton"));
        }

        public void LogIn(string login)
        {
            ReachLogin();
            // The login name is also typed as the password.
            Do($"type LoginInput {login}", $"type PasswordInput {login}", "click Login");
            // The compass label showing means the login succeeded and the world is loaded.
            Assert.True(See("CompassLabel"));
        }
    }
}
