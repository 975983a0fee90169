/*
 * Hosts a NortaNiaCom service over net.tcp on a free loopback port and subscribes a duplex
 * callback whose status events are queued in Statuses. Each test calls the service through Proxy,
 * then takes statuses from the queue one at a time with NextStatus, in the order they arrived.
 * Through IClassFixture, one host, proxy and subscription serve every test in ServiceTests, so the
 * queue and the service's state carry over from one test to the next. Each test still gets its own
 * temp directory with the four certificate and key files.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using BrivaTia;
using BrivaTia.VPNServices;
using NortaNiaBridge;
using VPNExpresUpdater;
using Xunit;

namespace NortaNia.Tests
{
    /// <summary>
    /// The service class as VEServiceController hosts it. Mono's WCF has no duplex channel over
    /// named pipes, so it is hosted over net.tcp on 127.0.0.1, and an EventSender is the
    /// subscriber's callback, so what arrives is what the client's Main receives.
    /// </summary>
    public sealed class ServiceHostFixture : IDisposable
    {
        public readonly ServiceHost Host;
        public readonly INortaNiaCom Proxy;
        public readonly BlockingCollection<ConnectionStatus> Statuses = new BlockingCollection<ConnectionStatus>();
        private readonly DuplexChannelFactory<INortaNiaCom> _factory;

        public ServiceHostFixture()
        {
            // Port 0 makes the OS choose a free port. The listener is stopped again before the
            // host opens, so that port is free for the service.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var address = "net.tcp://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/VExpressService";
            listener.Stop();

            var binding = new NetTcpBinding(SecurityMode.None);
            // The host is given a ready-made service object, so every call from the proxy reaches
            // this one NortaNiaCom.
            Host = new ServiceHost(new NortaNiaCom());
            Host.AddServiceEndpoint(typeof(INortaNiaCom), binding, address);
            Host.Open();

            var callback = new EventSender("NoSuchPipe");
            // Every connection status change sent back to the subscriber is queued here for
            // NextStatus.
            callback.OnConnectionStatusChangedEvent += e => Statuses.Add(e.CurrentConnectionStatus);
            _factory = new DuplexChannelFactory<INortaNiaCom>(callback, binding, new EndpointAddress(address));
            Proxy = _factory.CreateChannel();
            // Without this call the service has no callback, and NextStatus would time out.
            Proxy.SubscribeToEvents();
        }

        public ConnectionStatus NextStatus()
        {
            ConnectionStatus status;
            // Waits up to 20 seconds, then fails with the message instead of blocking forever.
            Assert.True(Statuses.TryTake(out status, 20000), "no status arrived");
            return status;
        }

        public void Dispose()
        {
            // Abort tears down the channel and host at once, with no close handshake.
            _factory.Abort();
            Host.Abort();
        }
    }

    public class ServiceTests : IClassFixture<ServiceHostFixture>, IDisposable
    {
        private readonly ServiceHostFixture _service;
        private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public ServiceTests(ServiceHostFixture service)
        {
            _service = service;
            Directory.CreateDirectory(_dir);
            foreach (var file in new[] { "ca.crt", "cert.crt", "key.key", "auth.key" })
                File.WriteAllText(Path.Combine(_dir, file), file);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Builds the connect request from the same loopback address and port, and the same temp
        /// directory, that OpenVpnTests uses; only the password differs between tests.
        /// </summary>
        private VpnServerConnectionParams Params(string password)
        {
            return new VpnServerConnectionParams
            {
                ServerIp = "127.0.0.1", ServerPort = 1194, ServerName = "Local", ServerCountry = "DE.png",
                UserName = "user", UserPassword = password, ConnectionString = "--client --dev tun",
                CaCertificateBasePath = _dir, UserCertificateBasePath = _dir, KeyBasePath = _dir, userKeyBasePath = _dir,
                AddDefaultRoutes = true, GuiHandlesDisconnects = true
            };
        }

        [Fact]
        public void OpenVpnConnectAndDisconnectReachTheSubscriber()
        {
            // Expects no saved connection info on the service before this connect.
            Assert.Null(_service.Proxy.GetLastConnectionInfos());
            Assert.True(_service.Proxy.ConnectToVpnServer(Params("secret")));
            // The callback reports Connected, and the service's own status query agrees.
            Assert.Equal(ConnectionStatus.Connected, _service.NextStatus());
            Assert.Equal(ConnectionStatus.Connected, _service.Proxy.GetConnectionStatus());
            Assert.Equal("Local", _service.Proxy.GetLastConnectionInfos().ServerName);

            _service.Proxy.DisconnectFromVpnServer(true);
            // The callback reports Disconnected, but GetConnectionStatus answers NotConnected, so
            // the two values are checked separately.
            Assert.Equal(ConnectionStatus.Disconnected, _service.NextStatus());
            Assert.Equal(ConnectionStatus.NotConnected, _service.Proxy.GetConnectionStatus());
        }

        [Fact]
        public void RefusedLoginReachesTheSubscriberAsWrongCredentials()
        {
            // The call returns true for the empty password; the refusal comes only through the
            // callback.
            Assert.True(_service.Proxy.ConnectToVpnServer(Params("")));
            Assert.Equal(ConnectionStatus.WrongCredentials, _service.NextStatus());
        }

        [Fact]
        public void LockAndUnlockTheInternetConnection()
        {
            // The loopback host is whitelisted before the lock is applied.
            _service.Proxy.WhiteListHostForConnectionLock("127.0.0.1");
            _service.Proxy.LockInternetConnection();
            Assert.True(_service.Proxy.IsInternetConnectionLocked());
            _service.Proxy.UnlockInternetConnection();
            Assert.False(_service.Proxy.IsInternetConnectionLocked());
        }

        [Fact]
        public void DebugLogKeepsAddedLinesUntilCleared()
        {
            _service.Proxy.AddToDebugLog("first line");
            Assert.Contains("first line", _service.Proxy.GetConnectionLog());
            _service.Proxy.ClearDebugLog();
            // After ClearDebugLog the log is the empty string, not null.
            Assert.Equal("", _service.Proxy.GetConnectionLog());
        }
    }
}
