using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Menu = NortaNia.Menu;
using NortaNia.Classes;
using NortaNia.Controls;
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
        public readonly AccountServerFixture Server = new AccountServerFixture();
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
            Assert.Equal(1, new UserClient().Login("free", "pw"));
            var ready = new ManualResetEventSlim();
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
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            Assert.True(ready.Wait(30000), "the window did not show");
        }

        public T Ui<T>(Func<T> action)
        {
            return (T)Frame.Invoke(action);
        }

        public void Ui(Action action)
        {
            Frame.Invoke(action);
        }

        public void Until(Func<bool> condition, string what)
        {
            var watch = Stopwatch.StartNew();
            while (!Ui(condition))
            {
                Assert.True(watch.ElapsedMilliseconds < 20000, what);
                Thread.Sleep(100);
            }
        }

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Invoke(target, args);
        }

        public static T Field<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .GetValue(target);
        }

        public static void Click(Control control)
        {
            Call(control, "OnClick", EventArgs.Empty);
        }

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

        private bool Notified(string text)
        {
            return _client.Frame.panel2.Controls.OfType<Label>().Any(l => l.Name == "notification" && l.Text == text);
        }

        [Theory]
        [InlineData("OpenVPN UDP")]
        [InlineData("PPTP")]
        [InlineData("L2TP")]
        public void ConnectReachesTheBridgeAndFallsBackWhenTheServiceIsUnreachable(string protocol)
        {
            var main = _client.Main;
            _client.Ui(() =>
            {
                _client.Frame.panel2.Controls.OfType<Label>().ToList().ForEach(l => _client.Frame.panel2.Controls.Remove(l));
                UserClient.protocole = protocol.ToLower();
                ClientFixture.Call(main, "button3_Click", null, EventArgs.Empty);
            });
            _client.Until(() => Notified("Service Not Reachable"), "no unreachable notice");
            _client.Until(() => main.Controls.OfType<Panel>().All(p => p.BackgroundImage == null), "the loading cover stayed");
            Assert.Equal("Disconnected", _client.Ui(() => ClientFixture.Field<Button>(main, "button3").Tag));
            Assert.Equal("0", Main.connected_yes);
        }

        [Fact]
        public void TrayServerMenuListsTheServersAndConnects()
        {
            var items = _client.Ui(() => _client.Frame.ConnectStripMenuItem.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray());
            Assert.Equal(new[] { "Automatic", "Germany" }, items);

            _client.Ui(() => _client.Frame.ConnectStripMenuItem.DropDownItems[1].PerformClick());
            Assert.Equal("Germany-Berlin", UserClient.country);
            _client.Until(() => Notified("Service Not Reachable"), "the tray connect did not reach the bridge");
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
            _client.Until(() => Main.loaded && !ClientFixture.Field<Panel>(servers, "LoadPanel").Visible, "the list did not load");
            var rows = _client.Ui(() => ClientFixture.Field<Panel>(servers, "CountryPanel").Controls.OfType<ListItem>().ToList());
            Assert.Equal(new[] { "Automatic", "Germany" }, rows.Take(2).Select(r => r.CountryNameLbl.Text));
            // A free plan lists ten locked locations.
            Assert.Equal(10, rows.Count(r => r.ProPnl.Visible));

            UserClient.country = null;
            _client.Ui(() => ClientFixture.Click(rows[1].CountryNameLbl));
            Assert.Equal("Germany-Berlin", UserClient.country);
            Assert.Equal("127.0.0.3", UserClient.ip);
            _client.Until(() => _client.Main.Visible && ClientFixture.Field<Label>(_client.Main, "CountryLblTxt").Text == "Germany-Berlin",
                "Main does not show the chosen server");
        }

        [Fact]
        public void SettingsChangesAreSavedAndUsedByTheNextConnect()
        {
            var settings = _client.Ui(() => new SettingsU());
            _client.Ui(() =>
            {
                ((ComboBox)settings.Controls["Protocol"]).SelectedItem = "L2TP";
                ((CheckBox)settings.Controls["Block DNS leaks"]).Checked = true;
            });
            Assert.Equal("l2tp", UserClient.protocole);
            Settings.Default.Reload();
            Assert.Equal("L2TP", Settings.Default.SelectedProt);
            Assert.True(Settings.Default.DnsLeaks);
            _client.Ui(() => ((ComboBox)settings.Controls["Protocol"]).SelectedItem = "OpenVPN UDP");
        }
    }
}

namespace NortaNia.Tests
{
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
            Settings.Default.UsernameBox = "free";
            Settings.Default.RememberMe = true;
            _client.Ui(() =>
            {
                ClientFixture.Call(_client.Main, "MenuBtn_Click", null, EventArgs.Empty);
                var menu = ClientFixture.Field<Panel>(_client.Main, "panel1").Controls.OfType<Menu>().Single();
                ClientFixture.Click(menu.LogOutPnl);
            });
            _client.Until(() => _client.Frame.panel2.Controls.OfType<LogIn>().Any(), "LogIn is not shown");
            Assert.Equal("", Settings.Default.UsernameBox);
            Assert.False(Settings.Default.RememberMe);
            Assert.Equal(0, _client.Ui(() => _client.Frame.ConnectStripMenuItem.DropDownItems.Count));
        }
    }
}
