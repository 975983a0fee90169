/*
 * Starts OpenVpn with the openvpn.exe in the tools path and checks the events it raises and the
 * status it reports. xUnit builds a new instance for each test, so each test gets its own temp
 * directory holding four small certificate and key files, and Dispose removes it. Events fire on
 * other threads, so tests wait on ManualResetEventSlim with timeouts. OpenSslTests separately
 * checks that a Diffie-Hellman parameter file is written.
 */
using System;
using System.IO;
using System.Threading;
using BrivaTia.Helpers;
using BrivaTia.VPNServices;
using Xunit;

namespace NortaNia.Tests
{
    /// <summary>
    /// OpenVpn as the service drives it, against the openvpn.exe stand-in in the bin folder.
    /// </summary>
    public class OpenVpnTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly OpenVpn _vpn = new OpenVpn(HelperFunctions.ToolsPath);

        public OpenVpnTests()
        {
            Directory.CreateDirectory(_dir);
            // Each file holds only its own name, but it must exist:
            // MissingCertificateStopsTheConnect deletes one and expects the connect to fail.
            foreach (var file in new[] { "ca.crt", "cert.crt", "key.key", "auth.key" })
                File.WriteAllText(Path.Combine(_dir, file), file);
        }

        public void Dispose()
        {
            // Disposing OpenVpn ends the openvpn process it started, as
            // DisposeEndsTheRunningOpenVpn checks.
            _vpn.Dispose();
            Directory.Delete(_dir, true);
        }

        private bool Connect(string password)
        {
            // The same directory goes into all four path arguments. The tests expect "secret" to
            // be accepted and an empty password to be refused later through OnAuthError.
            return _vpn.ConnectToVpnServer("127.0.0.1", 1194, "user", password, _dir, _dir, _dir, _dir,
                "--client --dev tun", true, null, new ProxyServer());
        }

        [Fact]
        public void ConnectReportsTrafficAndDisconnects()
        {
            var connected = new ManualResetEventSlim();
            var traffic = new ManualResetEventSlim();
            var disconnected = new ManualResetEventSlim();
            _vpn.OnConnected += s => connected.Set();
            _vpn.OnTrafficDataAvailable += (received, sent) => { if (received > 0) traffic.Set(); };
            _vpn.OnDisconnected += s => disconnected.Set();

            Assert.True(Connect("secret"));
            Assert.True(connected.Wait(20000));
            Assert.Equal(ConnectionStatus.Connected, _vpn.ConnectStatus);
            Assert.True(traffic.Wait(10000));

            // disconnected is read without waiting, so OnDisconnected must already have been
            // raised when DisconnectFromVpnServer(true) returns.
            _vpn.DisconnectFromVpnServer(true);
            Assert.True(disconnected.IsSet);
            Assert.Equal(ConnectionStatus.NotConnected, _vpn.ConnectStatus);
        }

        [Fact]
        public void DisposeEndsTheRunningOpenVpn()
        {
            var connected = new ManualResetEventSlim();
            _vpn.OnConnected += s => connected.Set();
            Assert.True(Connect("secret"));
            Assert.True(connected.Wait(20000));
            // Reads the private field by name through reflection; if _mOpenVpnEx is renamed,
            // GetField returns null and this line throws.
            var running = (System.Diagnostics.Process)typeof(OpenVpn)
                .GetField("_mOpenVpnEx", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(_vpn);
            // A second Process object for the same id can still be used for WaitForExit after
            // Dispose releases the one that OpenVpn holds.
            var process = System.Diagnostics.Process.GetProcessById(running.Id);

            // The class's Dispose calls _vpn.Dispose again afterwards, so a second call must not
            // throw.
            _vpn.Dispose();
            Assert.True(process.WaitForExit(10000));
        }

        [Fact]
        public void ConfigFileWithASpaceInItsPathIsLoaded()
        {
            var config = Path.Combine(_dir, "my server.ovpn");
            File.WriteAllText(config, "client");
            var listening = new ManualResetEventSlim();
            var missing = false;
            // Setting listening here too ends the wait at once when certificates are reported
            // missing, so the test fails on the assert instead of timing out.
            _vpn.OnCertificateMissing += s => { missing = true; listening.Set(); };
            _vpn.OnDebugDataAvailable += line => { if (line.StartsWith("MANAGEMENT: TCP Socket listening")) listening.Set(); };

            Assert.True(_vpn.ConnectToVpnServer(config));
            Assert.True(listening.Wait(20000));
            Assert.False(missing);
        }

        [Fact]
        public void RefusedLoginRaisesAuthError()
        {
            var refused = new ManualResetEventSlim();
            var connected = false;
            _vpn.OnAuthError += s => refused.Set();
            _vpn.OnConnected += s => connected = true;

            // Connect returns true even with the empty password; the refusal arrives only later,
            // as OnAuthError.
            Assert.True(Connect(""));
            Assert.True(refused.Wait(20000));
            Assert.False(connected);
        }

        [Fact]
        public void MissingCertificateStopsTheConnect()
        {
            var missing = false;
            _vpn.OnCertificateMissing += s => missing = true;
            // Without key.key, Connect returns false and has already raised OnCertificateMissing,
            // so no wait is needed.
            File.Delete(Path.Combine(_dir, "key.key"));

            Assert.False(Connect("secret"));
            Assert.True(missing);
        }
    }

    public class OpenSslTests
    {
        [Fact]
        public void CreatesDiffieHellmanParameterFile()
        {
            // The space in the directory name checks that a path containing a space reaches
            // openssl intact.
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + " keys");
            Directory.CreateDirectory(dir);
            try
            {
                var keyFile = new OpenSsl(HelperFunctions.ToolsPath, dir).CreateDiffieHellmanKeyFile();
                Assert.Equal(Path.Combine(dir, "dh1024.pem"), keyFile);
                Assert.Contains("BEGIN DH PARAMETERS", File.ReadAllText(keyFile));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
