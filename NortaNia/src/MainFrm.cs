using System;
using System.Drawing;
using System.Windows.Forms;
using NortaNia.Classes;
using NortaNia.Properties;

namespace NortaNia
{
    /// <summary>
    /// The program's window: its panel2 holds the current screen, and its tray icon offers connect
    /// (with the server list), disconnect and close. At start it signs in with the remembered
    /// account and shows Main, or shows LogIn.
    /// </summary>
    public class MainFrm : Form
    {
        public static MainFrm Default;

        public Panel panel2 = new Panel { Name = "panel2", Dock = DockStyle.Fill };
        public NotifyIcon NotifyIcon1 = new NotifyIcon();
        public ToolStripMenuItem ConnectStripMenuItem = new ToolStripMenuItem("Connect") { Enabled = false };
        public ToolStripMenuItem DisconnectStripMenuItem = new ToolStripMenuItem("Disconnect") { Enabled = false };
        public ToolStripMenuItem closeApplicationToolStripMenuItem = new ToolStripMenuItem("Close application");

        public MainFrm()
        {
            Default = this;
            Text = Main.AppName;
            ClientSize = new Size(376, 600);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            BackColor = Color.FromArgb(25, 118, 210);
            Icon = Resources.disicon;
            Controls.Add(panel2);

            var trayMenu = new ContextMenuStrip();
            trayMenu.Items.AddRange(new ToolStripItem[] { ConnectStripMenuItem, DisconnectStripMenuItem, closeApplicationToolStripMenuItem });
            closeApplicationToolStripMenuItem.Click += (s, e) =>
            {
                // Main takes this over once it is shown.
                if (!UserClient.IsLogin)
                    Environment.Exit(0);
            };
            NotifyIcon1.ContextMenuStrip = trayMenu;
            NotifyIcon1.Icon = Resources.disicon;
            NotifyIcon1.Text = Main.AppName;
            NotifyIcon1.Visible = true;
            NotifyIcon1.DoubleClick += (s, e) => { Show(); Activate(); };
            FormClosed += (s, e) => NotifyIcon1.Visible = false;
            // Environment.Exit would otherwise leave the icon to Mono's finalizer, which hangs in X11.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => NotifyIcon1.Dispose();
            Load += MainFrm_Load;
        }

        private void MainFrm_Load(object sender, EventArgs e)
        {
            if (Settings.Default.IsLogined && Settings.Default.RememberMe)
            {
                var client = new UserClient();
                var result = LogIn.CheckForInternetConnection()
                    ? client.Login(Settings.Default.UsernameBox, Settings.Default.PasswordBox)
                    : client.offlineLogin(Settings.Default.UsernameBox, Settings.Default.PasswordBox);
                if (result == 1)
                {
                    Util.Add(null, new Main(), this);
                    return;
                }
            }
            Util.Add(null, new LogIn(), this);
        }
    }
}
