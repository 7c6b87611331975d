/*
 * Weather and lighting tests. One serves a fixed HTTP Date from a local TCP listener, announced
 * through STUB_WEB, and checks LightOfWorld's colour and angle around an hour change. Others call
 * TimeHandler and ColorHandler directly, spawn lightning in a zone, orbit the camera in a running
 * client and flash a FlashLightning. Set writes private instance fields by reflection so
 * components can be wired without their usual setup.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using NorsaVio.Environment.Weather.Lightning;
using NorsaVio.Environment.Weather.TimeDay;
using NorsaVio.Gameplay;
using NorsaVio.Start;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace NorsaVio.Tests
{
    public class WeatherTests
    {
        /// <summary>
        /// GetField returns null for an unknown or static name, so a wrong field name ends in a
        /// NullReferenceException.
        /// </summary>
        private static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        [Fact]
        public void LightTakesMoscowHourOfServerDateAndChangesOnTheHour()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint for
            // STUB_WEB.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task.Run(() =>
            {
                // Only one connection is served: the request is read once and ignored, and the
                // reply is an empty 200 with the Date header.
                using var client = listener.AcceptTcpClient();
                _ = client.GetStream().Read(new byte[4096]);
                client.GetStream().Write(Encoding.ASCII.GetBytes(
                    "HTTP/1.1 200 OK\r\nDate: Sun, 13 Dec 2026 03:59:58 GMT\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
            });
            // STUB_WEB is set before the light is created and cleared afterwards.
            System.Environment.SetEnvironmentVariable("STUB_WEB", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            Light light = null;
            Player.Load(() => light = new GameObject("Light").AddComponent<LightOfWorld>().GetComponent<Light>());
            // The loop ends once blue reaches 0 or after 150 frames.
            for (var i = 0; i < 150 && light.color.b > 0; i++)
            {
                Player.Frame();
            }
            System.Environment.SetEnvironmentVariable("STUB_WEB", null);
            listener.Stop();
            // Moscow 06:59:58: two thirds from night to the morning colour, then 07:00 the full morning colour.
            Assert.Equal(0x93 / 255f * 2 / 3, light.color.r, 3);
            Assert.Equal("(36.00, 30.00, 0.00)", light.transform.eulerAngles.ToString());
            // 2.6 seconds carry the clock past the hour, so red reaches 0x93 / 255 and the angle
            // moves from 36, 30 to 39, 40.
            Player.Wait(2.6f);
            Assert.Equal(0x93 / 255f, light.color.r, 3);
            Assert.Equal("(39.00, 40.00, 0.00)", light.transform.eulerAngles.ToString());
        }

        [Fact]
        public void PartsOfDayAndTheirColoursFollowTheSchedule()
        {
            var time = new TimeHandler();
            // Hours 3 and 23 give Hight, 4 and 10 give Morning, 11 gives Day and 16 gives Evening.
            Assert.Equal(new[] { TimeDay.Hight, TimeDay.Morning, TimeDay.Morning, TimeDay.Day, TimeDay.Evening, TimeDay.Hight },
                new[] { 3, 4, 10, 11, 16, 23 }.Select(time.DetermineTimeDay));
            var colours = new ColorHandler(time);
            Color At(int hour) => colours.ChangeColor(time.DetermineTimeDay(hour), hour);
            Assert.Equal(0f, At(2).r);
            Assert.Equal(0xC3 / 255f, At(13).g, 3);
            Assert.Equal(0xCC / 255f, At(16).r, 3);
            // At 22 red is half of 0x93 / 255: 147 / 255 / 2 is about 0.288.
            Assert.Equal(0x93 / 255f / 2, At(22).r, 3);
        }

        [Fact]
        public void BoltsAppearAheadOfTheCameraAtZoneHeightAndGoOut()
        {
            GameObject zone = null;
            Player.Load(() =>
            {
                var camera = new GameObject("Camera").AddComponent<OrbitCamera>();
                // The camera is disabled so its own update cannot change the rotation set next.
                camera.enabled = false;
                camera.transform.rotation = Quaternion.Euler(20f, 90f, 0f);
                var player = new LocalPlayerController();
                // With the player at 100, 200 and a 90-degree yaw, which faces +x in Unity, bolts
                // must lie on x 120 to 160 and z 170 to 230, at exactly SpawnHeight 30.
                Set(player, "_position", new Vector3(100f, 0f, 200f));
                var settings = new Settings
                {
                    SpawnHeight = 30f, DistanceFromPlayer = 20f, Frequency = 10f,
                    LightningPrefab = (GameObject)typeof(GameScene).GetMethod("LightningPrefab", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null)
                };
                zone = new GameObject("Zone");
                zone.transform.localScale = new Vector3(60f, 1f, 40f);
                var orbit = zone.AddComponent<OrbitLightningZone>();
                Set(orbit, "_settings", settings);
                Set(orbit, "_camera", camera);
                Set(orbit, "_localPlayer", player);
                Set(zone.AddComponent<SpawnerLightning>(), "_settings", settings);
            });
            Player.Wait(0.45f);
            var bolts = Object.FindObjectsOfType<Lightning>();
            Assert.NotEmpty(bolts);
            Assert.All(bolts.Select(b => b.transform.position), p =>
                Assert.True(p is { y: 30f, x: > 119.9f and < 160.1f, z: > 169.9f and < 230.1f }, p.ToString()));
            Object.Destroy(zone);
            Player.Wait(0.8f);
            // UnityEngine.Object converts to false once destroyed, so every bolt must be gone 0.8
            // seconds after the zone is destroyed.
            Assert.All(bolts, b => Assert.False(b));
        }

        [Fact]
        public void RightButtonAndMouseAxesOrbitTheCameraAroundThePlayer()
        {
            using var server = new Server();
            using var game = new Game(server);
            game.LogIn("user");
            // The helper sends the commands, waits for a screen line for the given position and
            // returns its screen pixel pair as text.
            string Tile(string pos, params string[] commands)
            {
                game.Do(commands);
                Assert.True(game.WaitFor($"({pos}) screen (", 20, "screen"));
                return Regex.Match(game.Output, Regex.Escape($"({pos}) screen (") + @"(-?\d+, -?\d+)").Groups[1].Value;
            }
            var start = Tile("80.00, 0.00, 80.00");
            // Without the right button held, the mouse Y axis must leave the view unchanged.
            Assert.Equal(start, Tile("80.00, 0.00, 80.00", "axis Mouse Y -4", "wait 0.3"));
            var pitched = Tile("80.00, 0.00, 80.00", "mouse 1 down", "axis Mouse Y 0");
            Assert.NotEqual(start, pitched);
            // Half a turn around the player shows the tile opposite it where this one was.
            Assert.Equal(pitched, Tile("-80.00, 0.00, -80.00", "axis Mouse X 36", "axis Mouse X 0", "mouse 1 up"));
        }

        [Fact]
        public void FlashDimsTheLightWhileActiveStrikesWithSoundAndRestoresIt()
        {
            FlashLightning flash = null;
            Player.Load(() =>
            {
                flash = new GameObject("Flash").AddComponent<FlashLightning>();
                // Activate must drop green from 0.9 to 0.18 at once, and Deactivate must put 0.9
                // back.
                flash.GetComponent<Light>().color = new Color(1f, 0.9f, 0.8f);
                Set(flash, "_lifetime", 0.5f);
                // Over a 0.5-second lifetime the curve peaks at 4 halfway, so 0.25 seconds after
                // Activate the intensity must be above 1 and the sound playing.
                Set(flash, "_curve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 4f), new Keyframe(1f, 0f)));
            });
            Player.Wait(0.2f);
            var light = flash.GetComponent<Light>();
            Assert.False(flash.GetComponent<AudioSource>().isPlaying);
            flash.Activate();
            Assert.Equal(0.18f, light.color.g);
            Player.Wait(0.25f);
            Assert.True(flash.GetComponent<AudioSource>().isPlaying);
            Assert.True(light.intensity > 1f);
            flash.Deactivate();
            Assert.Equal(0.9f, light.color.g);
        }
    }
}
