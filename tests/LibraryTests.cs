/*
 * Exercises library pieces without the window. BrivaTia.VPNServices.DotRas dials a loopback
 * listener on the PPTP port, the bridge's EventSender runs against a pipe name nothing serves,
 * NetworkDetector watches an interface that ip deletes, and one Helpers check follows. The RAS
 * tests read the machine's active connections through DotRas.RasConnection, so a session one test
 * leaves up shows in the next. Ip is shared with the screen tests, which is why
 * NetworkDetectorTests joins their Client collection.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BrivaTia.VPNServices;
using NortaNiaBridge;
using Xunit;

namespace NortaNia.Tests
{
    public class DotRasTests
    {
        [Fact]
        public void DialReachesTheServerAndHangsUp()
        {
            // The dial needs something listening on the PPTP port; the refused test opens none,
            // and its dial ends in OnAuthError.
            var listener = new TcpListener(IPAddress.Loopback, DotRas.RasDialer.PptpPort);
            listener.Start();
            try
            {
                var ras = new BrivaTia.VPNServices.DotRas();
                var connected = new ManualResetEventSlim();
                var disconnected = 0;
                ras.OnConnected += s => connected.Set();
                ras.OnDisconnected += s => disconnected++;

                // True means the dial was started; the connected event is awaited separately.
                Assert.True(ras.ConnectToDotRas("127.0.0.1", "user", "secret", "pptp"));
                Assert.True(connected.Wait(10000));
                // The dial's TCP connection waits in the listener's backlog until it is accepted
                // here.
                var server = listener.AcceptTcpClient();
                Assert.Contains(DotRas.RasConnection.GetActiveConnections(), c => c.EntryName == "BRABEZA PPTP");
                Assert.Equal(ConnectionStatus.Connected, ras.ConnectStatus);

                ras.DisconnectFromDotRas();
                // Exactly one disconnect event has been raised by the time DisconnectFromDotRas
                // returns.
                Assert.Equal(1, disconnected);
                Assert.Equal(ConnectionStatus.NotConnected, ras.ConnectStatus);
                Assert.Empty(DotRas.RasConnection.GetActiveConnections());
                // A read of 0 bytes means the client side closed its socket, so the hang-up ended
                // the TCP connection.
                Assert.Equal(0, server.GetStream().Read(new byte[1], 0, 1));
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void AnotherRasConnectionOnTheMachineIsLeftUp()
        {
            var listener = new TcpListener(IPAddress.Loopback, DotRas.RasDialer.PptpPort);
            listener.Start();
            var other = new BrivaTia.VPNServices.DotRas();
            try
            {
                var otherUp = new ManualResetEventSlim();
                other.OnConnected += s => otherUp.Set();
                // Entries are named by protocol: this l2tp session is BRABEZA L2TP, and the one
                // under test is BRABEZA PPTP.
                Assert.True(other.ConnectToDotRas("127.0.0.1", "other", "secret", "l2tp"));
                Assert.True(otherUp.Wait(10000));

                var ras = new BrivaTia.VPNServices.DotRas();
                var connected = new ManualResetEventSlim();
                ras.OnConnected += s => connected.Set();
                Assert.True(ras.ConnectToDotRas("127.0.0.1", "user", "secret", "pptp"));
                Assert.True(connected.Wait(10000));
                Assert.Equal(ConnectionStatus.Connected, ras.ConnectStatus);

                // A reconnect hangs up only this session's own connection.
                connected.Reset();
                Assert.True(ras.ConnectToDotRas("127.0.0.1", "user", "secret", "pptp"));
                Assert.True(connected.Wait(10000));
                Assert.Contains(DotRas.RasConnection.GetActiveConnections(), c => c.EntryName == "BRABEZA L2TP");

                // Dispose hangs up only this instance's PPTP connection. other is disposed in
                // finally, even when an assert fails.
                ras.Dispose();
                Assert.Contains(DotRas.RasConnection.GetActiveConnections(), c => c.EntryName == "BRABEZA L2TP");
                Assert.DoesNotContain(DotRas.RasConnection.GetActiveConnections(), c => c.EntryName == "BRABEZA PPTP");
            }
            finally
            {
                other.Dispose();
                listener.Stop();
            }
        }

        [Fact]
        public void RefusedDialIsReportedAsAuthError()
        {
            var ras = new BrivaTia.VPNServices.DotRas();
            var refused = new ManualResetEventSlim();
            ras.OnAuthError += s => refused.Set();

            // The dial still starts (true) with nothing listening, and its failure comes later
            // through OnAuthError, leaving no BRABEZA L2TP connection.
            Assert.True(ras.ConnectToDotRas("127.0.0.1", "user", "secret", "l2tp"));
            Assert.True(refused.Wait(10000));
            Assert.DoesNotContain(DotRas.RasConnection.GetActiveConnections(), c => c.EntryName == "BRABEZA L2TP");
        }
    }

    public class BridgeTests
    {
        [Fact]
        public void UnreachableServiceIsReportedAndConnectFails()
        {
            using (var sender = new EventSender("NoSuchPipe"))
            {
                var unreachable = 0;
                sender.OnServiceNotReachable += s => unreachable++;
                // The unreachable event fires once, before ConnectToVpnServer returns false; using
                // disposes the sender.
                Assert.False(sender.ConnectToVpnServer(new VpnServerConnectionParams { ServerIp = "127.0.0.1" }));
                Assert.Equal(1, unreachable);
            }
        }
    }

    // The client's screen tests add and remove an interface too.
    [Collection("Client")]
    public class NetworkDetectorTests
    {
        internal static void Ip(string args)
        {
            // Runs the ip tool directly and requires exit code 0. It needs network admin rights,
            // and adding a link that already exists fails the calling test.
            using (var ip = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("ip", args) { UseShellExecute = false }))
            {
                ip.WaitForExit();
                Assert.Equal(0, ip.ExitCode);
            }
        }

        [Fact]
        public void ReportsAnInterfaceThatWentAway()
        {
            Ip("link add nortatest0 type veth peer name nortatest1");
            BrivaTia.Network.NetworkInfo[] gone = null;
            var reported = new ManualResetEventSlim();
            // The link is added before the detector is enabled and deleted after, so the deletion
            // happens while the detector polls.
            using (var detector = new BrivaTia.Network.NetworkDetector { Interval = 200 })
            {
                detector.networkDisconnected += networks => { gone = networks; reported.Set(); };
                detector.Enabled = true;
                Ip("link del nortatest0");
                Assert.True(reported.Wait(10000));
            }
            // Deleting one veth end removes its peer too, so gone may also hold nortatest1 and
            // others; only nortatest0 is required.
            Assert.Contains(gone, n => n.InterfaceName == "nortatest0");
        }
    }

    public class HelpersTests
    {
        [Fact]
        public void NameServerChangeRefusesTheLookupErrorMarker()
        {
            // ERR as the second argument makes the call return false.
            Assert.False(Helpers.ChangeNsAndNotify("eth0", "ERR", "8.8.8.8"));
        }
    }
}
