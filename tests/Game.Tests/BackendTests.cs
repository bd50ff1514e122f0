/*
 * Runs the game's backend calls over real HTTP on the loopback interface. xUnit builds a new
 * instance of the class for each test, so each test gets its own BackendServer, started in the
 * constructor on the port FreePort found, and Dispose stops it and erases the registry. Boot
 * starts a fresh scene pointed at that port, and RunAndGetError sends one command through
 * GameCommandManager. Both advance engine time with Host.Run so the game's requests are answered
 * and its callbacks run before the asserts.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The game's backend jobs through its own ServerCommandManager/GameCommandManager, against the backend
    /// stand-in started on a free loopback port.
    /// </summary>
    public class BackendTests : IDisposable
    {
        private readonly BackendServer _server = new BackendServer();
        private readonly int _port = FreePort();

        public BackendTests()
        {
            _server.Start(_port);
        }

        public void Dispose()
        {
            _server.Stop();
            LocalRegistryManager.EraseRegistry();
        }

        /// <summary>
        /// Port 0 makes the OS choose a free port; the probe is stopped at once so the port is
        /// released for the server to bind.
        /// </summary>
        static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        // A fresh scene, registry and save, the game's BackendURL pointed at the port, then `seconds` of boot.
        void Boot(float seconds = 3f)
        {
            GameManagerTests.StartProgram("backend-tests");
            LocalRegistryManager.EraseRegistry();
            HyperCubeSaveManager.Instance.ResetSave();
            // Set before Host.Run advances any time, so the calls the boot makes go to this test's
            // server.
            HyperCubeSettings.Instance.BackendURL = "http://127.0.0.1:" + _port + "/";
            Host.Run(seconds);
        }

        static string RunAndGetError(string command)
        {
            string error = null;
            // The callback only stores the message, so null comes back if no answer arrives within
            // the one second of engine time.
            GameCommandManager.RunGameCommand<string>(command, "obj", (response, status, message) => error = message);
            Host.Run(1f);
            return error;
        }

        [Fact]
        public void BootInitializeStoresTheServersAccountIdsInTheRegistry()
        {
            Boot();

            AccountData saved = FileManager.Instance.GetJSONObject<LocalRegistry>("Registry.json", false, true).Account;
            Assert.True(saved.UserId > 0 && saved.DeviceId > 0 && saved.PlayerSaveId > 0);
            Assert.True(GameManager.Instance.MenuController.gameObject.activeSelf);
        }

        [Fact]
        public void SyncMovesTheSaveStampOnAndCallsTheSaveCallback()
        {
            Boot();
            long before = HyperCubeSaveManager.Instance.GameSaveContainer.Stamp;
            bool called = false;

            HyperCubeServerManager.Instance.SaveGameToBackend(param => called = true);
            Host.Run(1f);

            Assert.Equal(before + 1, (long)HyperCubeSaveManager.Instance.GameSaveContainer.Stamp);
            Assert.True(called);
        }

        [Fact]
        public void ConfigWithANewerVersionShowsTheUpdatePopupAndTheCouponIsAddedOnce()
        {
            // Config and coupon are set before Boot, so the boot's own initialization already sees
            // them. InitializeBackend then runs once more, and an expected total of exactly 50
            // means the coupon was counted once, not once per run.
            _server.Config = JObject.Parse("{\"lastestGameVersion\": \"1.1.0\", \"promptUpdatePopup\": true, \"updateUrl\": \"market://details?id=example.runner\"}");
            _server.CouponValue = 50;

            Boot();
            HyperCubeServerManager.Instance.InitializeBackend(null);
            Host.Run(1f);

            Assert.True(HyperCubeCanvas.Instance.UpdatePopup.activeSelf);
            Assert.Equal(50L, HyperCubeSaveManager.Instance.GameSaveContainer.CurrencyAmount.Value);
        }

        [Fact]
        public void UnknownCommandGivesTheServersError()
        {
            Boot();

            Assert.Equal("102:Unknown command Nope", RunAndGetError("Nope"));
        }

        [Fact]
        public void AnswerWithAWrongHashIsRefused()
        {
            Boot();
            // A second listener serves one request: JSON whose hash field cannot match its data.
            // BackendURL is moved to it after Boot, so only the Echo command goes there.
            int forgerPort = FreePort();
            HttpListener forger = new HttpListener();
            forger.Prefixes.Add("http://127.0.0.1:" + forgerPort + "/");
            forger.Start();
            // GetContext blocks until the request comes in, so it waits on a pool thread while
            // RunAndGetError steps the engine on this one.
            Task.Run(() =>
            {
                HttpListenerContext context = forger.GetContext();
                context.Response.OutputStream.Write(Encoding.UTF8.GetBytes("{\"data\":\"{\\\"response\\\":\\\"ok\\\"}\",\"hash\":\"forged\",\"error\":\"\"}"));
                context.Response.Close();
            });
            HyperCubeSettings.Instance.BackendURL = "http://127.0.0.1:" + forgerPort + "/";

            string error = RunAndGetError("Echo");
            forger.Close();

            Assert.Equal("103:Access Forbidden", error);
        }

        [Fact]
        public void BackendInitWithNoOffersStillCompletes()
        {
            Boot();
            LocalRegistryManager.GetLocalRegistry().Config.Offers.Clear();
            bool called = false;

            HyperCubeServerManager.Instance.InitializeBackend(param => called = true);
            Host.Run(1f);

            Assert.True(called);
        }

        [Fact]
        public void BootWithTheServerStoppedReachesTheHomeMenuAfterTheTimeout()
        {
            // With the server stopped first, nothing listens on the port. The menu is still hidden
            // after Boot's 3 seconds and must show within 8 more, once the boot stops waiting.
            _server.Stop();

            Boot();
            Assert.False(GameManager.Instance.MenuController.gameObject.activeSelf);
            Host.Run(8f);

            Assert.True(GameManager.Instance.MenuController.gameObject.activeSelf);
        }
    }
}
