/*
 * Drives the client's real window through its screens. ClientFixture signs in a free account
 * through the test account server, runs MainFrm on a background STA thread and hands the tests
 * Main once the frame is shown. Tests reach private handlers and fields by reflection and send the
 * service's status reports by calling the bridge callback on pool threads. They poll the screen
 * with Until, which reads controls only through Frame.Invoke. State lives in statics (UserClient,
 * Settings.Default, Main's flags, the cross-thread check), so each screen test starts with Ready
 * to reset it, and the shared Client collection keeps these classes from running at the same time.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BrivaTia.VPNServices;
using Menu = NortaNia.Menu;
using NortaNia.Classes;
using NortaNia.Controls;
using NortaNia.Forms;
using NortaNia.Properties;
using NortaNia.UserControls;
using Xunit;

namespace NortaNia.Tests
{
    /// <summary>
    /// The client's window on a UI thread of its own (under Xvfb), signed in with a free account at
    /// the test's account server, showing Main as the program does after a sign-in.
    /// </summary>
    public sealed class ClientFixture : IDisposable
    {
        /// <summary>
        /// Started with the fixture. Its port becomes the default HTTP proxy below, so the client's
        /// web requests that use the default proxy, the sign-in included, go to it.
        /// </summary>
        public readonly AccountServerFixture Server = new AccountServerFixture();
        /// <summary>
        /// Frame and Main are assigned on the UI thread. Tests may use them only after the
        /// constructor returns, once ready has been set.
        /// </summary>
        public MainFrm Frame;
        public Main Main;

        public ClientFixture()
        {
            // The program runs in its own folder, where ServersU finds the flags.
            Environment.CurrentDirectory = BrivaTia.Helpers.HelperFunctions.AppPath;
            System.IO.Directory.CreateDirectory(Application.UserAppDataPath + @"\data");
            // As the README runs it: the account server is the program's HTTP proxy.
            System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy("http://127.0.0.1:" + Server.Server.Port);
            Settings.Default.IsLogined = false;
            Settings.Default.SelectedProt = "OpenVPN UDP";
            UserClient.product = new Product();
            // Login must return 1 here; any other result fails the fixture before a window is
            // made.
            Assert.Equal(1, new UserClient().Login("free", "pw"));
            var ready = new ManualResetEventSlim();
            // Main is made in Shown, once the frame's handle exists, so Frame.Invoke works by the
            // time ready releases the constructor. Application.Run keeps this thread pumping
            // messages until the frame closes.
            var thread = new Thread(() =>
            {
                Frame = new MainFrm();
                Frame.Shown += (s, e) =>
                {
                    Main = new Main();
                    Util.Add(null, Main, Frame);
                    ready.Set();
                };
                Application.Run(Frame);
            });
            // WinForms needs a single-threaded apartment. As a background thread, it does not keep
            // the test process alive if the window is never closed.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            // A window not shown within 30 seconds fails the fixture, and with it every test of
            // the class.
            Assert.True(ready.Wait(30000), "the window did not show");
        }

        /// <summary>
        /// Runs the function on the UI thread and waits. Invoke hands the result back as object,
        /// and an exception thrown inside reaches the caller.
        /// </summary>
        public T Ui<T>(Func<T> action)
        {
            return (T)Frame.Invoke(action);
        }

        public void Ui(Action action)
        {
            Frame.Invoke(action);
        }

        /// <summary>
        /// Checks the condition on the UI thread at once and then every 100 ms, failing with the
        /// text what once 20 seconds have passed. A condition that is already true returns without
        /// sleeping.
        /// </summary>
        public void Until(Func<bool> condition, string what)
        {
            var watch = Stopwatch.StartNew();
            while (!Ui(condition))
            {
                Assert.True(watch.ElapsedMilliseconds < 20000, what);
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Finds public and non-public instance methods, including protected ones of base classes
        /// such as Control.OnClick, but not private ones of a base class. An unknown name gives a
        /// NullReferenceException, an overloaded one an AmbiguousMatchException.
        /// </summary>
        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Invoke(target, args);
        }

        /// <summary>
        /// Same lookup for fields. A field whose value is not a T fails the cast with
        /// InvalidCastException.
        /// </summary>
        public static T Field<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .GetValue(target);
        }

        /// <summary>
        /// Raises Click through the protected OnClick with no mouse input, so the control need not
        /// be visible. Call it on the UI thread.
        /// </summary>
        public static void Click(Control control)
        {
            Call(control, "OnClick", EventArgs.Empty);
        }

        /// <summary>
        /// Closing the frame on its own thread ends Application.Run there; the account server is
        /// disposed after.
        /// </summary>
        public void Dispose()
        {
            Ui(() => Frame.Close());
            Server.Dispose();
        }
    }

    [Collection("Client")]
    public class ClientScreenTests : IClassFixture<ClientFixture>
    {
        private readonly ClientFixture _client;

        public ClientScreenTests(ClientFixture client)
        {
            _client = client;
        }

        /// <summary>
        /// True when panel2 holds a label named notification with exactly this text. It reads
        /// controls, so callers run it on the UI thread, through Until or Ui.
        /// </summary>
        private bool Notified(string text)
        {
            return _client.Frame.panel2.Controls.OfType<Label>().Any(l => l.Name == "notification" && l.Text == text);
        }

        /// <summary>
        /// Main disconnected with the chosen server and protocol, the options the reports turn on
        /// switched off, and no notices left on screen. A control touched off its UI thread throws.
        /// </summary>
        private Main Ready(string protocol)
        {
            // The flag is static, so it stays on for every later test in the process, including
            // those that never call Ready.
            Control.CheckForIllegalCrossThreadCalls = true;
            Settings.Default.killSwitchBox = false;
            Settings.Default.ReConAuto = false;
            Settings.Default.FallProt = false;
            // The lowercase name is the form UserClient.protocole takes elsewhere in these tests,
            // as pptp after a switch.
            UserClient.protocole = protocol;
            UserClient.country = "Germany-Berlin";
            UserClient.ip = "127.0.0.3";
            UserClient.countryCode = "DE.png";
            UserClient.key = "k";
            UserClient.certificate = "c";
            // Removes every Label in panel2, not only notifications, so Notified sees only what
            // this test brings about.
            _client.Ui(() => _client.Frame.panel2.Controls.OfType<Label>().ToList().ForEach(l => _client.Frame.panel2.Controls.Remove(l)));
            // A test that left a session up fails the next one here, before it starts.
            Assert.Equal("Disconnected", Tag());
            return _client.Main;
        }

        private string Tag()
        {
            // button3's Tag carries the session state as text, Connected or Disconnected.
            return (string)_client.Ui(() => ClientFixture.Field<Button>(_client.Main, "button3").Tag);
        }

        private string AddressLabel()
        {
            return _client.Ui(() => ClientFixture.Field<Label>(_client.Main, "IpLabelTxt").Text);
        }

        /// <summary>
        /// The service's report, made as WCF makes it: a call of the bridge's callback on a worker thread.
        /// </summary>
        private static System.Threading.Tasks.Task Report(ConnectionStatus status)
        {
            // The task is returned unawaited. Connected lets it run on, the disconnect and failure
            // tests wait for it, and the TAP test waits only after answering the question the
            // report brings up.
            return System.Threading.Tasks.Task.Run(() => ObjectHolder.NortaNiaCom.OnConnectionStatusChanged(
                new ConnectionStatusChangedEventArgs { CurrentConnectionStatus = status }));
        }

        private void Connected()
        {
            Report(ConnectionStatus.Connected);
            // Waits for both the notice and the protected address label before reading the
            // button's state.
            _client.Until(() => Notified("Connected successfully") && AddressLabel().EndsWith(" (protected)"), "the connect was not shown");
            Assert.Equal("Connected", Tag());
        }

        private void LoadingGone()
        {
            // The loading cover is any Panel of Main with a background image; the wait ends when
            // none has one.
            _client.Until(() => _client.Main.Controls.OfType<Panel>().All(p => p.BackgroundImage == null), "the loading cover stayed");
        }

        [Theory]
        [InlineData("OpenVPN UDP")]
        [InlineData("PPTP")]
        [InlineData("L2TP")]
        public void ConnectReachesTheBridgeAndFallsBackWhenTheServiceIsUnreachable(string protocol)
        {
            // Calls the private click handler with a null sender. The bridge then reports the
            // service unreachable, and the cover must clear with the state left Disconnected.
            var main = Ready(protocol.ToLower());
            _client.Ui(() => ClientFixture.Call(main, "button3_Click", null, EventArgs.Empty));
            _client.Until(() => Notified("Service Not Reachable"), "no unreachable notice");
            LoadingGone();
            Assert.Equal("Disconnected", Tag());
            // Main.connected_yes is a static string flag, 0 or 1, shared by every Main.
            Assert.Equal("0", Main.connected_yes);
        }

        [Fact]
        public void ConnectedAndDisconnectedReportsShowTheSessionState()
        {
            Ready("openvpn udp");
            // Cleared first so the values read back after Reload can only come from the connect
            // saving them. Reload discards unsaved changes and rereads the stored ones.
            Settings.Default.LastCountry = Settings.Default.LastIp = "";
            Connected();
            Assert.Equal("1", Main.connected_yes);
            // The tray menu follows the session: while connected, only Disconnect is enabled.
            Assert.True(_client.Frame.DisconnectStripMenuItem.Enabled);
            Assert.False(_client.Frame.ConnectStripMenuItem.Enabled);
            Settings.Default.Reload();
            Assert.Equal("Germany-Berlin", Settings.Default.LastCountry);
            Assert.Equal("127.0.0.3", Settings.Default.LastIp);

            // Awaited here, unlike in Connected, so the report has run before polling starts.
            Report(ConnectionStatus.Disconnected).Wait();
            _client.Until(() => Notified("Disconnected"), "no disconnected notice");
            Assert.EndsWith(" (not protected)", AddressLabel());
            Assert.Equal("Disconnected", Tag());
            Assert.Equal("0", Main.connected_yes);
        }

        /// <summary>
        /// Each failure report is tried with the fallback on, one case after an established
        /// session, and one case with it off. PPTP is the protocol the switch notice names.
        /// </summary>
        [Theory]
        [InlineData(ConnectionStatus.WrongCredentials, "Authentication failed", true, false)]
        [InlineData(ConnectionStatus.TIMEOUT, "Connection timed out", true, false)]
        [InlineData(ConnectionStatus.GuiDropped, "Connection dropped", true, false)]
        [InlineData(ConnectionStatus.GuiDropped, "Connection dropped", true, true)]
        [InlineData(ConnectionStatus.WrongCredentials, "Authentication failed", false, false)]
        public void FailedReportTriesTheFallbackProtocolWhenItIsOn(ConnectionStatus status, string notice, bool fallBack, bool established)
        {
            var main = Ready("openvpn udp");
            if (established)
                Connected();
            Settings.Default.FallProt = fallBack;
            Settings.Default.SelectedFallProt = "PPTP";
            // Main's private falled is set false before each case, whatever an earlier case left
            // in it.
            typeof(Main).GetField("falled", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(main, false);

            Report(status).Wait();
            if (fallBack)
            {
                // With fallback on, the notice of the report, the switch and the failed PPTP
                // connect must all appear; protocole then holds the fallback in lowercase.
                _client.Until(() => Notified("Switching protocol to PPTP") && Notified("Service Not Reachable") && Notified(notice),
                    "no switch to the fallback protocol");
                Assert.Equal("pptp", UserClient.protocole);
                // The PPTP connect ran, not the disconnect of the dropped session.
                Assert.Equal("1", Main.itIsDotRas);
                LoadingGone();
            }
            else
            {
                _client.Until(() => Notified(notice), "no notice of the report");
                // Read through Ui since Notified touches controls. With fallback off, no switch
                // may be shown.
                Assert.False(_client.Ui(() => Notified("Switching protocol to PPTP")));
                Assert.Equal("openvpn udp", UserClient.protocole);
            }
            Assert.EndsWith(" (not protected)", AddressLabel());
            Assert.Equal("Disconnected", Tag());
        }

        [Fact]
        public void TapNotFoundAsksToInstallOrRepairTheAdapter()
        {
            Ready("openvpn udp");
            var report = Report(ConnectionStatus.TapNotFound);
            Form question = null;
            // The question is found by its title among the open forms, polled on the UI thread.
            _client.Until(() => (question = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "TAP adapter")) != null,
                "no question about the TAP adapter");
            Assert.True(_client.Ui(() => Notified("No TAP adapter found")));
            // Set on the dialog's own thread. Giving a modal form a DialogResult closes it, which
            // lets the report's task finish.
            question.Invoke(new Action(() => question.DialogResult = DialogResult.Cancel));
            Assert.True(report.Wait(10000));
            Assert.Equal("Disconnected", Tag());
        }

        [Theory]
        [InlineData("wlan", "BRABEZA PPTP")]
        [InlineData("wifi", "wlan0")]
        public void LostNetworkEndsTheRasSession(string detector, string interfaceName)
        {
            var main = Ready("pptp");
            Connected();
            Assert.Equal("1", Main.itIsDotRas);

            // The outer array is Call's params list, so the private Report gets one argument: a
            // string array naming the lost interface. It runs on the test thread, so with the
            // cross-thread check on, Main must reach its controls through the UI thread.
            ClientFixture.Call(ClientFixture.Field<object>(main, detector), "Report", new object[] { new[] { interfaceName } });
            _client.Until(() => Notified("Disconnecting..."), "the session was not ended");
            Assert.Equal("Disconnected", Tag());
            Assert.Equal("0", Main.connected_yes);
            Assert.True(_client.Frame.ConnectStripMenuItem.Enabled);
            Assert.False(_client.Frame.DisconnectStripMenuItem.Enabled);
        }

        /// <summary>
        /// A connect whose tunnel is the machine's TAP interface (a veth named so, holding an
        /// address), which the test then takes away again.
        /// </summary>
        private void ConnectedOverATunnelThatGoesAway(Action beforeItGoes = null)
        {
            // Needs rights to run ip. A TAPnorta0 left by an aborted run makes this first call
            // fail.
            NetworkDetectorTests.Ip("link add TAPnorta0 type veth peer name nortapeer0");
            try
            {
                NetworkDetectorTests.Ip("addr add 127.0.0.9/32 dev TAPnorta0");
                NetworkDetectorTests.Ip("link set nortapeer0 up");
                NetworkDetectorTests.Ip("link set TAPnorta0 up");
                // Cleared so the wait below can only pass on a value taken after this connect.
                typeof(Main).GetField("vpnIPData", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(_client.Main, null);
                Connected();
                _client.Until(() => ClientFixture.Field<string>(_client.Main, "vpnIPData") == "127.0.0.9", "the tunnel address was not taken");
                // Runs while the interface still exists. The finally then deletes TAPnorta0, which
                // also removes its veth peer, even when an assert failed.
                beforeItGoes?.Invoke();
            }
            finally
            {
                NetworkDetectorTests.Ip("link del TAPnorta0");
            }
        }

        [Fact]
        public void DroppedTunnelReconnectsWhenReconnectIsOn()
        {
            Ready("openvpn udp");
            Settings.Default.ReConAuto = true;
            ConnectedOverATunnelThatGoesAway();
            // With ReConAuto on, the drop is followed by a new connect, which meets the
            // unreachable service and ends Disconnected.
            _client.Until(() => Notified("Connection dropped") && Notified("Service Not Reachable"), "no new connect after the drop");
            LoadingGone();
            Assert.Equal("Disconnected", Tag());
        }

        [Fact]
        public void ManualDisconnectStopsTheReconnectWatch()
        {
            Ready("openvpn udp");
            Settings.Default.ReConAuto = true;
            ConnectedOverATunnelThatGoesAway(() =>
            {
                // The tray disconnect comes only after the watch timer runs and before the tunnel
                // is deleted, so the assert below shows the timer off after both.
                _client.Until(() => ClientFixture.Field<System.Windows.Forms.Timer>(_client.Main, "vpnKillSearch").Enabled, "the watch did not start");
                _client.Ui(() => _client.Frame.DisconnectStripMenuItem.PerformClick());
            });
            Assert.Equal("Disconnected", Tag());
            Assert.False(_client.Ui(() => ClientFixture.Field<System.Windows.Forms.Timer>(_client.Main, "vpnKillSearch").Enabled));
        }

        [Fact]
        public void DroppedTunnelTripsTheKillSwitch()
        {
            Ready("openvpn udp");
            Settings.Default.killSwitchBox = true;
            ConnectedOverATunnelThatGoesAway();
            Form dialog = null;
            // The kill-switch dialog is polled for among the open forms. Closing it must leave the
            // tray offering Connect only.
            _client.Until(() => (dialog = Application.OpenForms.OfType<KillSwitchFrm>().FirstOrDefault()) != null, "no kill-switch dialog");
            Assert.True(_client.Ui(() => Notified("Kill switch activated")));
            Assert.EndsWith(" (not protected)", AddressLabel());
            Assert.Equal("0", Main.connected_yes);
            _client.Ui(() => dialog.Close());
            _client.Until(() => _client.Frame.ConnectStripMenuItem.Enabled && !_client.Frame.DisconnectStripMenuItem.Enabled,
                "the tray still offers to disconnect");
            Assert.Equal("Disconnected", Tag());
        }

        [Fact]
        public void TrayServerMenuListsTheServersAndConnects()
        {
            Ready("openvpn udp");
            // Cleared so the assert after the click shows the tray item chose the server.
            UserClient.country = null;
            var items = _client.Ui(() => _client.Frame.ConnectStripMenuItem.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray());
            // With this account server, the tray lists exactly Automatic and Germany; item 1,
            // Germany, picks Germany-Berlin.
            Assert.Equal(new[] { "Automatic", "Germany" }, items);

            _client.Ui(() => _client.Frame.ConnectStripMenuItem.DropDownItems[1].PerformClick());
            Assert.Equal("Germany-Berlin", UserClient.country);
            _client.Until(() => Notified("Service Not Reachable"), "the tray connect did not reach the bridge");
            LoadingGone();
        }

        [Fact]
        public void ServerListShowsCountriesAndLockedRowsAndChoosesAServer()
        {
            var servers = _client.Ui(() =>
            {
                var list = new ServersU();
                Util.Add(_client.Main, list, null);
                return list;
            });
            // Loading is done once the static Main.loaded is set and LoadPanel is hidden.
            _client.Until(() => Main.loaded && !ClientFixture.Field<Panel>(servers, "LoadPanel").Visible, "the list did not load");
            var rows = _client.Ui(() => ClientFixture.Field<Panel>(servers, "CountryPanel").Controls.OfType<ListItem>().ToList());
            Assert.Equal(new[] { "Automatic", "Germany" }, rows.Take(2).Select(r => r.CountryNameLbl.Text));
            // A free plan lists ten locked locations.
            Assert.Equal(10, rows.Count(r => r.ProPnl.Visible));

            UserClient.country = null;
            // Clicking the country name in row 1, Germany, must set UserClient's country and ip
            // and bring Main back showing the choice.
            _client.Ui(() => ClientFixture.Click(rows[1].CountryNameLbl));
            Assert.Equal("Germany-Berlin", UserClient.country);
            Assert.Equal("127.0.0.3", UserClient.ip);
            _client.Until(() => _client.Main.Visible && ClientFixture.Field<Label>(_client.Main, "CountryLblTxt").Text == "Germany-Berlin",
                "Main does not show the chosen server");
        }

        [Fact]
        public void ScreenOpenedFromAWorkerAndBackPressedTwiceReturnsToMain()
        {
            Control.CheckForIllegalCrossThreadCalls = true;
            var screen = _client.Ui(() => new SettingsU());
            // listUserControls is emptied first so screens from earlier tests do not change where
            // BackV2 leads.
            _client.Ui(() => Util.listUserControls.Clear());
            // Util.Add runs on a pool thread with the cross-thread check on, so it must move its
            // control work onto the UI thread itself.
            System.Threading.Tasks.Task.Run(() => Util.Add(_client.Main, screen, null)).Wait();
            Assert.True(_client.Ui(() => screen.Visible && !_client.Main.Visible));

            // Back is pressed twice. After that, Main must be shown and the screen removed from
            // panel2.
            _client.Ui(() => Util.BackV2(screen));
            _client.Ui(() => Util.BackV2(screen));
            Assert.True(_client.Ui(() => _client.Main.Visible && !_client.Frame.panel2.Controls.Contains(screen)));
        }

        [Fact]
        public void SettingsChangesAreSavedAndUsedByTheNextConnect()
        {
            // Setting SelectedItem and Checked raises the screen's change handlers, which are
            // expected to store the setting and set UserClient.protocole in lowercase.
            var settings = _client.Ui(() => new SettingsU());
            _client.Ui(() =>
            {
                ((ComboBox)settings.Controls["Protocol"]).SelectedItem = "L2TP";
                ((CheckBox)settings.Controls["Block DNS leaks"]).Checked = true;
            });
            Assert.Equal("l2tp", UserClient.protocole);
            // Reload rereads the stored values, so these asserts pass only if the screen saved
            // them.
            Settings.Default.Reload();
            Assert.Equal("L2TP", Settings.Default.SelectedProt);
            Assert.True(Settings.Default.DnsLeaks);
            // Puts the protocol back to the fixture's OpenVPN UDP for the tests that follow.
            _client.Ui(() => ((ComboBox)settings.Controls["Protocol"]).SelectedItem = "OpenVPN UDP");
        }
    }
}

namespace NortaNia.Tests
{
    /// <summary>
    /// A class fixture is made per class, so this class signs in its own window and its log-out
    /// does not reach ClientScreenTests. The shared collection keeps the two classes from running
    /// together.
    /// </summary>
    [Collection("Client")]
    public class LogOutTests : IClassFixture<ClientFixture>
    {
        private readonly ClientFixture _client;

        public LogOutTests(ClientFixture client)
        {
            _client = client;
        }

        [Fact]
        public void MenuLogOutForgetsTheAccountAndShowsLogIn()
        {
            // Set first so the asserts below show the log-out cleared them.
            Settings.Default.UsernameBox = "free";
            Settings.Default.RememberMe = true;
            _client.Ui(() =>
            {
                // The menu is opened and its LogOut panel clicked within one UI call, since Menu
                // is in panel1 only after MenuBtn_Click.
                ClientFixture.Call(_client.Main, "MenuBtn_Click", null, EventArgs.Empty);
                var menu = ClientFixture.Field<Panel>(_client.Main, "panel1").Controls.OfType<Menu>().Single();
                ClientFixture.Click(menu.LogOutPnl);
            });
            _client.Until(() => _client.Frame.panel2.Controls.OfType<LogIn>().Any(), "LogIn is not shown");
            Assert.Equal("", Settings.Default.UsernameBox);
            Assert.False(Settings.Default.RememberMe);
            // Once logged out, the tray's connect menu holds no servers.
            Assert.Equal(0, _client.Ui(() => _client.Frame.ConnectStripMenuItem.DropDownItems.Count));

            // Signing in again without asking to be remembered keeps no password.
            Control.CheckForIllegalCrossThreadCalls = true;
            _client.Ui(() =>
            {
                var login = _client.Frame.panel2.Controls.OfType<LogIn>().Single();
                ClientFixture.Field<TextBox>(login, "UserNameTxt").Text = "free";
                ClientFixture.Field<TextBox>(login, "PassWrdTxt").Text = "pw";
                ClientFixture.Field<CheckBox>(login, "RememberChb").Checked = false;
                ClientFixture.Click(ClientFixture.Field<Label>(login, "LogInLbl"));
            });
            // A visible Main in panel2 marks the finished sign-in. Reload then shows what was
            // saved, with PasswordBox empty because RememberChb was off.
            _client.Until(() => _client.Frame.panel2.Controls.OfType<Main>().Any(m => m.Visible), "Main is not shown after the sign-in");
            Settings.Default.Reload();
            Assert.Equal("free", Settings.Default.UsernameBox);
            Assert.Equal("", Settings.Default.PasswordBox);
            Assert.True(Settings.Default.IsLogined);
        }
    }
}
