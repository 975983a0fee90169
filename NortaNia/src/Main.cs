/*
 * Drives the main screen of a VPN client. It shows the user's public address and the chosen
 * server, starts and stops tunnels through ObjectHolder.NortaNiaCom, and reacts to the status
 * events that object raises. Connect picks a path by UserClient.protocole: the RAS-based pptp and
 * l2tp, or openvpn tcp/udp, which first writes certificate files. It starts a session only while
 * button3.Tag reads "Disconnected" and otherwise tears the session down. The static strings
 * connected_yes and itIsDotRas record whether a session is up and which disconnect call it needs,
 * and the disconnect handlers branch on them. After a successful connect, vpnKillSearch keeps
 * checking that the tunnel address is still bound to the host, and either resets the UI behind a
 * dialog or reconnects; Load fills the tray connect menu and the first paint raises Shown, which
 * can auto-connect.
 */
using DotRas;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using NortaNia.Classes;
using NortaNia.Forms;
using NortaNia.Properties;
using NortaNia.UserControls;
using NortaNiaBridge;
using BrivaTia.Helpers;
using BrivaTia.Network;
using BrivaTia.VPNServices;

namespace NortaNia
{
    /// <summary>
    /// User control holding the connect toggle, the address and country labels and their flags. It
    /// also wires the tray menu items of MainFrm.Default to this control's handlers.
    /// </summary>
    public class Main : UserControl
    {
        /// <summary>
        /// Chooses the on or off image of button3. It becomes true only in the Connected status
        /// branch, and every reset path sets it back to false before the image is picked.
        /// </summary>
        private bool isClicked;
        /// <summary>
        /// Used as the title of every balloon tip this control shows on the tray icon.
        /// </summary>
        public const string AppName = "Express VPN";
        /// <summary>
        /// Result of the latest checkVPNIP pass. It is cleared at the start of each pass and set
        /// only when the saved tunnel address is found among the host's IPv4 addresses.
        /// </summary>
        private bool vpnON;
        /// <summary>
        /// Tunnel address captured by GetActiveIP right after a successful connect, when the kill
        /// switch or auto-reconnect is on. checkVPNIP compares the host's addresses against it.
        /// GetActiveIP returns an empty string rather than null when nothing is found, and an empty
        /// value makes checkVPNIP do nothing.
        /// </summary>
        private string vpnIPData;
        /// <summary>
        /// Public address from the constructor's lookup, or the fixed fallback when the lookup
        /// returns null. Every reset path shows it with the not-protected suffix, and Connect
        /// refuses to start when UserClient.ip equals it.
        /// </summary>
        private string RealIp;
        /// <summary>
        /// Location text built as country and city joined by a dash, or the Unknown resource.
        /// </summary>
        private string RealLoc;
        /// <summary>
        /// Code used to build the location flag file name: it is upper-cased and ".png" is
        /// appended.
        /// </summary>
        private string CountryCode;
        private string statusread;
        private string statusr;
        private string statusw;
        /// <summary>
        /// Set once the fallback protocol has been tried. Nothing in this control clears it, so
        /// HandleFallBackProt switches protocols at most once for the life of the control.
        /// </summary>
        private bool falled;
        /// <summary>
        /// Overlay shown while a connection is pending. showLoading replaces it with a new Panel on
        /// each call, and the status handlers pass the current one to Screenshot.UnBlur.
        /// </summary>
        private Panel pnlLoading;
        /// <summary>
        /// Designer container that owns both timers; Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Button button3;
        private Button MenuBtn;
        private Label HelpChoseLbl;
        private Label ServerLocLbl;
        private Label IpAdress;
        private Label label5;
        private RasPhoneBook AllUsersPhoneBook;
        /// <summary>
        /// Kill-switch poll. Each tick disables the timer and runs checkVPNIP, which re-enables it
        /// only while the tunnel address is still present.
        /// </summary>
        internal System.Windows.Forms.Timer vpnKillSearch;
        private Label IpLabelTxt;
        private Label CountryLblTxt;
        /// <summary>
        /// Hosts the Menu control that MenuBtn_Click creates. Main_Click and button3_Click hide it.
        /// </summary>
        public Panel panel1;
        private PictureBox pictureBox1;
        internal System.Windows.Forms.Timer AutoConTimer;
        /// <summary>
        /// Shows the user's own location flag while disconnected, and the server's flag once
        /// connected.
        /// </summary>
        private PictureBox CountryFlagPb;
        /// <summary>
        /// Shows the flag of the selected server. It is refreshed in the constructor and whenever
        /// the control becomes visible.
        /// </summary>
        private PictureBox ServerFlagBP;
        /// <summary>
        /// Raised exactly once, from the first OnPaint. Main_Load subscribes Main_Shown to it.
        /// </summary>
        public event EventHandler Shown;

        //init global preferences
        public static List<string> netArr = new List<string>();
        //create randomize class
        private readonly Random rnd = new Random();
        /// <summary>
        /// "1" when the active or last session used RAS (pptp or l2tp) and "0" for openvpn. The
        /// close and tray-disconnect handlers use it to pick DisconnectFromDotRas or
        /// DisconnectFromVpnServer.
        /// </summary>
        public static string itIsDotRas = "0";
        //string to append log messages to that shall be written to the log file if desired.
        private string Logs = "";
        //make sure that values are only set onShown.
        private bool wasShown = false;
        /// <summary>
        /// "1" only after the Connected status arrives; every reset path writes "0". The tray
        /// disconnect handler ignores clicks while it reads "0", and the close handler exits at
        /// once in that case.
        /// </summary>
        public static string connected_yes = "0";
        //declare loaded for further use
        public static bool loaded = false;
        /// <summary>
        /// Both detectors are created enabled with an Interval of 1000. The constructor attaches
        /// their disconnect events, and each one routes into DisconnectStripMenuItem_Click when the
        /// kill switch is off.
        /// </summary>
        private WiFiDetector wifi = new WiFiDetector { Interval = 1000, Enabled = true };
        private NetworkDetector wlan = new NetworkDetector { Interval = 1000, Enabled = true };
        /// <summary>
        /// The designer controls must exist before anything else runs here, because the rest of the
        /// constructor writes to labels and picture boxes. The address lookup blocks construction
        /// until it returns.
        /// </summary>
        internal Main()
        {
            InitializeComponent();
            //Start not attached services
            SetupService();

            //global
            UserClient.protocole = Settings.Default.SelectedProt.ToLower();

            // Turns off the InvalidOperationException for touching controls from other threads.
            CheckForIllegalCrossThreadCalls = false;

            // The lookup result is read as a dynamic keyed object. The keys used are "country",
            // "city", "query" and "countryCode".
            dynamic json = (UserClient.GetRealIp());
            if (json != null)
            {
                // For example, a country of "France" and a city of "Paris" give "France-Paris".
                RealLoc = json["country"] + "-" + json["city"];

                RealIp = json["query"];
                CountryCode = json["countryCode"];
            }
            else
            {
                RealLoc = Resources.Unknown;
                RealIp = "127.0.0.1";
                CountryCode = "unkown";
            }
            // A code of "de" becomes "DE.png". This naming is repeated in every reset path, so the
            // flag file names must be upper-case codes with a .png suffix.
            Util.InsertFlagIntoPB(CountryCode.ToUpper() + ".png", CountryFlagPb);
            // Shows UserClient.realIp here, while later reset paths show the RealIp field.
            IpLabelTxt.Text = UserClient.realIp + Resources.NotProtected;
            // Nothing is connected yet, so the tray disconnect item starts disabled.
            MainFrm.Default.DisconnectStripMenuItem.Enabled = false;
            CountryLblTxt.Text = UserClient.country;
            // UserClient.countryCode is passed without adding an extension. The server entries
            // built in Main_Load store it as a flag file name that already includes one.
            Util.InsertFlagIntoPB(UserClient.countryCode, ServerFlagBP);

            // The detectors raise these events after construction. Each handler marshals to the UI
            // thread with Invoke before it touches controls.
            wifi.OnWifiDisconnected += Wifi_OnWifiDisconnected;
            wlan.networkDisconnected += Wlan_networkDisconnected;
        }


        //start the service

        public void SetupService()
        {
            // Runs once from the constructor. Calling it again would attach every handler a second
            // time, so each status event would be handled twice.
            ObjectHolder.NortaNiaCom.OnConnectionStatusChangedEvent += NortaNiaCom_OnConnectionStatusChangedEvent;
            ObjectHolder.NortaNiaCom.OnDebugDataAvailableEvent += NortaNiaCom_OnDebugDataAvailableEvent;
            ObjectHolder.NortaNiaCom.OnFunctionCallOk += NortaNiaCom_OnFunctionCallOk;
            ObjectHolder.NortaNiaCom.OnServiceNotReachable += NortaNiaCom_OnServiceNotReachable;
            ObjectHolder.NortaNiaCom.OnServiceOutDated += NortaNiaCom_OnServiceOutDated;
        }

        /// <summary>
        /// The UI is reset and the notification shown on the UI thread.
        /// </summary>
        private void NortaNiaCom_OnServiceOutDated(object sender)
        {
            // Invoke runs the reset and notice on the UI thread and blocks the service's thread
            // until they finish.
            this.Invoke(new Action(() =>
            {
                HandleDisconnected();
                NotificationManager.Show(Parent, "Service OutDated", Color.Red, 5000);
            }));
        }

        /// <summary>
        /// Same reset as for an outdated service, with a different notice.
        /// </summary>
        private void NortaNiaCom_OnServiceNotReachable(object sender)
        {
            this.Invoke(new Action(() =>
            {
                HandleDisconnected();
                NotificationManager.Show(Parent, "Service Not Reachable", Color.Red, 5000);
            }));
        }

        /// <summary>
        /// Subscribed in SetupService but takes no action.
        /// </summary>
        private void NortaNiaCom_OnFunctionCallOk(object sender)
        {

        }

        /// <summary>
        /// Subscribed in SetupService; the debug text is ignored.
        /// </summary>
        private void NortaNiaCom_OnDebugDataAvailableEvent(object sender, string debugData)
        {

        }

        /// <summary>
        /// Only the status event is unsubscribed before disposal. After this call
        /// ObjectHolder.NortaNiaCom is null.
        /// </summary>
        public void FinalizeService()
        {
            // The other four handlers stay attached to the object until it is disposed.
            ObjectHolder.NortaNiaCom.OnConnectionStatusChangedEvent -= NortaNiaCom_OnConnectionStatusChangedEvent;
            ObjectHolder.NortaNiaCom.Dispose();
            // Any later use of ObjectHolder.NortaNiaCom would throw NullReferenceException. Every
            // caller in this control exits the process right after this call.
            ObjectHolder.NortaNiaCom = null;
        }


        /// <summary>
        /// Central state machine for service reports. Connected saves the selection and switches
        /// the UI to protected. Disconnected resets the UI. Failure statuses first try the fallback
        /// protocol, then reset. Tap errors also offer to install or repair the adapter.
        /// </summary>
        private void NortaNiaCom_OnConnectionStatusChangedEvent(ConnectionStatusChangedEventArgs e)
        {
            // The report is handled on the UI thread, which owns the controls it updates.
            if (InvokeRequired)
            {
                // Invoke runs this same method again on the UI thread, where InvokeRequired is
                // false, and the return stops the worker thread from running the body a second
                // time.
                Invoke(new Action(() => NortaNiaCom_OnConnectionStatusChangedEvent(e)));
                return;
            }
            // Parent is read once here so that every branch and the worker lambda use the same
            // container for notifications.
            var parent = Parent;
            // Connected is tested with its own if, so after the worker task is queued the chain
            // below is still checked. None of those branches match Connected.
            if (e.CurrentConnectionStatus == ConnectionStatus.Connected)
            {
                // The work after a successful connect runs on a worker thread. Its control updates
                // and the timer start are marshalled to the UI thread with Invoke.
                TaskEx.Run(() =>
                {

                    // The overlay from showLoading is handed to Screenshot.UnBlur before anything
                    // else, so it is dismissed even if a later step throws.
                    Screenshot.UnBlur(pnlLoading);
                    // This is the only place connected_yes becomes "1", which arms the tray
                    // disconnect handler and the connected branch of the close handler.
                    connected_yes = "1";
                    // These saved values are what Main_Shown restores on the next start when
                    // RememSelectedLoc is set.
                    Settings.Default.LastCountry = UserClient.country;
                    Settings.Default.LastIp = UserClient.ip;
                    Settings.Default.LastProtocole = UserClient.protocole;
                    Settings.Default.LastKey = UserClient.key;
                    Settings.Default.LastCertificate = UserClient.certificate;
                    Settings.Default.LastCountryCode = UserClient.countryCode;
                    Settings.Default.Save();

                    // For example, "openvpn udp" gives "0", while "pptp" or "l2tp" gives "1". Any
                    // protocol string without "openvpn" is treated as RAS.
                    if (UserClient.protocole.Contains("openvpn"))
                    {
                        itIsDotRas = "0";
                    }
                    else
                    {
                        itIsDotRas = "1";
                    }
                    // Invoke blocks this worker until the UI thread has applied the changes, so
                    // the steps below see the Tag already set to "Connected".
                    this.Invoke(new Action(() =>
                    {
                        NotificationManager.Show(parent, Resources.ConSuc, Color.Green, 4000);
                        MainFrm.Default.NotifyIcon1.ShowBalloonTip(4000, AppName, Resources.ConSuc + " \n " + Resources.NewIp + " : " + UserClient.ip, ToolTipIcon.Info);
                        MainFrm.Default.NotifyIcon1.Icon = Resources.conicon;
                        MainFrm.Default.Icon = Resources.conicon;
                        MainFrm.Default.ConnectStripMenuItem.Enabled = false;
                        MainFrm.Default.DisconnectStripMenuItem.Enabled = true;
                        isClicked = true;
                        button3.Tag = "Connected";
                        // isClicked was set to true just above, so this picks the on image.
                        button3.Image = (isClicked) ? Properties.Resources.on : Properties.Resources.off;
                        IpLabelTxt.ForeColor = Color.FromArgb(30, 150, 36);
                    }));
                    // The protected label below is built from UserClient.domain after this call.
                    UserClient.GetIpFromDomain("");
                    this.Invoke(new Action(() =>
                    {
                        IpLabelTxt.Text = UserClient.domain + Resources.Protected;
                        CountryLblTxt.ForeColor = Color.FromArgb(30, 150, 36);
                        CountryLblTxt.Text = UserClient.country;
                        Util.InsertFlagIntoPB(UserClient.countryCode, CountryFlagPb);
                    }));
                    // Appended without a line break, unlike the entries in checkVPNIP.
                    Logs += "Connection successful!";
                    // The two conditions are exclusive. Together they start the poll whenever
                    // killSwitchBox or ReConAuto is set. For example, with killSwitchBox false and
                    // ReConAuto true, only the second block runs. With both false, no tunnel
                    // address is captured and the timer stays off.
                    if (Settings.Default.killSwitchBox)
                    {
                        vpnIPData = GetActiveIP();
                        this.Invoke(new Action(() =>
                        {
                            vpnKillSearch.Enabled = true;
                        }));
                    }
                    // With auto-reconnect on, the same poll runs, and checkVPNIP takes its
                    // reconnect path when the address disappears.
                    if (!Settings.Default.killSwitchBox && Settings.Default.ReConAuto)
                    {
                        vpnIPData = GetActiveIP();
                        this.Invoke(new Action(() =>
                        {
                            vpnKillSearch.Enabled = true;
                        }));
                    }
                });
            }
            // This runs on the UI thread because of the InvokeRequired check above, so the Invoke
            // below runs synchronously.
            if (e.CurrentConnectionStatus == ConnectionStatus.Disconnected)
            {
                // This reset leaves the tray connect and disconnect items as they are.
                HandleDisconnected();
                this.Invoke(new Action(() =>
                {
                    NotificationManager.Show(parent, Resources.Disconnected, Color.Red, 4000);
                }));
            }
            else if (e.CurrentConnectionStatus == ConnectionStatus.GuiDropped && !Settings.Default.killSwitchBox)
            {
                // The UI is reset before the fallback protocol is tried: Connect starts a new
                // session only when the Tag reads "Disconnected".
                HandleDisconnected();
                // With killSwitchBox set, a GuiDropped status matches no branch. The kill-switch
                // poll is then the only thing that notices the drop.
                HandleFallBackProt();
                this.Invoke(new Action(() =>
                {
                    NotificationManager.Show(parent, Resources.ConDropped, Color.Red, 4000);
                }));
            }
            else if (e.CurrentConnectionStatus == ConnectionStatus.TIMEOUT)
            {
                // Here the fallback runs before the reset. Connect starts a new session only if
                // button3.Tag already reads "Disconnected" at that point, and the reset then runs
                // on top of whatever Connect did.
                HandleFallBackProt();
                HandleDisconnected();
                this.Invoke(new Action(() =>
                {
                    NotificationManager.Show(parent, Resources.ConTimeOut, Color.Red, 4000);
                }));
            }
            else if (e.CurrentConnectionStatus == ConnectionStatus.WrongCredentials)
            {
                // Wrong credentials are handled like a timeout: one fallback attempt, then a reset
                // and the authentication notice.
                HandleFallBackProt();
                HandleDisconnected();
                this.Invoke(new Action(() =>
                {
                    NotificationManager.Show(parent, Resources.AuthFailed, Color.Red, 4000);
                }));
            }
            else if (e.CurrentConnectionStatus == ConnectionStatus.TapNotFound)
            {
                // A missing adapter gets the same fallback and reset, followed by the
                // install-or-repair prompt.
                HandleFallBackProt();
                HandleDisconnected();
                this.Invoke(new Action(() =>
                {
                    NotificationManager.Show(Parent, Resources.NoTap, Color.Red, 4000);
                }));
                // The dialog is modal, so this handler stays on the UI thread until the user
                // answers. Yes installs, No repairs, and Cancel does nothing.
                HandleInstallTap(Resources.NoTapTitle, Resources.NoTapMsg);
            }
            else if (e.CurrentConnectionStatus == ConnectionStatus.TapDisabled)
            {
                HandleFallBackProt();
                HandleDisconnected();
                this.Invoke(new Action(() =>
                {
                    NotificationManager.Show(Parent, Resources.TapDesac, Color.Red, 4000);
                }));

                HandleInstallTap(Resources.NoTapTitle, Resources.NoTapMsg);
            }
            else if (e.CurrentConnectionStatus == ConnectionStatus.Unknown)
            {
                // Unknown statuses try the fallback and reset silently, with no notification.
                HandleFallBackProt();
                HandleDisconnected();
            }
        }
        /// <summary>
        /// Reacts only when the kill switch is off and the first reported interface carries one of
        /// the two RAS entry names. An empty array throws at index 0.
        /// </summary>
        private void Wlan_networkDisconnected(NetworkInfo[] newNetworks)
        {

            if (!Settings.Default.killSwitchBox)
            {
                // The names must match the entry names that GetActiveIP looks for, or this handler
                // never fires.
                if (newNetworks.ToList()[0].InterfaceName == "BRABEZA PPTP" || newNetworks.ToList()[0].InterfaceName == "BRABEZA L2TP")
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        DisconnectStripMenuItem_Click(null, null);
                    }));
                }
            }
        }
        /// <summary>
        /// Any Wi-Fi disconnect triggers a tray disconnect while the kill switch is off. That
        /// handler does nothing unless connected_yes reads something other than "0".
        /// </summary>
        private void Wifi_OnWifiDisconnected(HelperFunctions.WlanInfos[] newWiFis)
        {
            if (!Settings.Default.killSwitchBox)
            {
                // The detector raises this event off the UI thread, so the disconnect is
                // marshalled with Invoke.
                this.Invoke(new MethodInvoker(() =>
                {
                    DisconnectStripMenuItem_Click(null, null);
                }));
            }
        }
        /// <summary>
        /// Retries once with the protocol chosen in settings. For example, a SelectedFallProt of
        /// "OpenVPN TCP" becomes "openvpn tcp", which matches one of Connect's branches.
        /// </summary>
        private void HandleFallBackProt()
        {
            // Runs only when the fallback option is on and no fallback has happened yet during
            // this control's lifetime.
            if (Settings.Default.FallProt && !falled)
            {
                // Set before Connect so that a failure of the fallback attempt does not trigger
                // another switch.
                falled = true;
                Screenshot.UnBlur(pnlLoading);
                this.Invoke(new MethodInvoker(() =>
                {
                    NotificationManager.Show(Parent, Resources.SwitchingProt + Settings.Default.SelectedFallProt, Color.Blue, 4000);
                }));
                MainFrm.Default.NotifyIcon1.ShowBalloonTip(4000, AppName, Resources.SwitchingProt + Settings.Default.SelectedFallProt, ToolTipIcon.Info);
                // Changes only UserClient.protocole for this run; Settings.Default.SelectedProt
                // keeps its value.
                UserClient.protocole = Settings.Default.SelectedFallProt.ToLower();
                // Connect reads button3.Tag. When a caller resets first, as the GuiDropped branch
                // does, the Tag reads "Disconnected" and a new session starts.
                Connect();
            }
        }
        /// <summary>
        /// Prompts after a tap failure. Yes runs InstallTap and waits for it on the UI thread. No
        /// starts FixTap on its own thread. Cancel leaves things as they are.
        /// </summary>
        private void HandleInstallTap(string title, string msg)
        {
            // The dialog is modal and owned by this control.
            var result = MetroMessageBox.Show(this, msg, title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Error, 160, true);
            if (result == DialogResult.Yes)
            {
                InstallTap();
            }
            else if (result == DialogResult.No)
            {
                FixTap();
            }
        }
        /// <summary>
        /// Puts the control into its disconnected look: loading overlay released, icons swapped,
        /// Tag set to "Disconnected", labels back to the real address and location flag.
        /// </summary>
        private void HandleDisconnected()
        {
            Screenshot.UnBlur(pnlLoading);
            // The timer is stopped only when the kill switch is on. With only auto-reconnect on,
            // it keeps running after this reset.
            if (Settings.Default.killSwitchBox)
            {
                try
                {
                    vpnKillSearch.Stop();
                }
                catch (Exception)
                {
                }
            }
            MainFrm.Default.NotifyIcon1.Icon = Resources.disicon;
            MainFrm.Default.Icon = Resources.disicon;
            // Resets the shared flag, so a later tray disconnect or close treats the session as
            // already down.
            connected_yes = "0";
            isClicked = false;
            button3.Tag = "Disconnected";

            button3.Image = (isClicked) ? Properties.Resources.on : Properties.Resources.off;
            CountryLblTxt.ForeColor = Color.FromArgb(244, 67, 54);
            IpLabelTxt.ForeColor = Color.FromArgb(244, 67, 54);
            // Uses RealIp from the constructor's lookup, not a fresh lookup.
            IpLabelTxt.Text = RealIp + Resources.NotProtected;
            CountryLblTxt.Text = UserClient.country;
            Util.InsertFlagIntoPB(CountryCode.ToUpper() + ".png", CountryFlagPb);
        }


        //write the configuration files according to the selections made by the user
        private void WriteConfigFile(string ip, string prot, string lprot, bool dnsleaks)
        {
            // Builds a client configuration that refers to sibling files by relative name:
            // acc.tmp, ca.crt, cert.crt, key.key and auth.key. The last four are the files
            // WriteCertificateFiles writes into the same data folder.
            var sBuilder = new StringBuilder();

            sBuilder.AppendLine("client");
            sBuilder.AppendLine("dev tun");
            // For a protocol of "udp" this gives "remote <ip> 1194 udp". The port is always 1194.
            sBuilder.AppendLine("remote " + ip + " 1194 " + prot);
            // lprot is written as given, so passing a value from RandOpenVpnPort yields a line
            // such as "lport 34567".
            sBuilder.AppendLine("lport " + lprot);
            sBuilder.AppendLine("auth-user-pass acc.tmp");
            // The DNS blocking directive is added only when the caller asks for it.
            if (dnsleaks)
            {
                sBuilder.AppendLine("block-outside-dns");
            }
            sBuilder.AppendLine("ca ca.crt");
            sBuilder.AppendLine("cert cert.crt");
            sBuilder.AppendLine("key key.key");
            sBuilder.AppendLine("tls-auth auth.key");
            sBuilder.AppendLine("ping 5");
            sBuilder.AppendLine("ping-restart 5");
            sBuilder.AppendLine("pull");
            sBuilder.AppendLine("tun-mtu 1500");
            sBuilder.AppendLine("tun-mtu-extra 32");
            sBuilder.AppendLine("mssfix 1450");
            sBuilder.AppendLine("resolv-retry infinite");
            sBuilder.AppendLine("persist-key");
            sBuilder.AppendLine("verb 4");
            sBuilder.AppendLine("key-direction 1");
            sBuilder.AppendLine("route-delay 0 120");
            sBuilder.AppendLine("ns-cert-type server");
            sBuilder.AppendLine("hand-window 180");
            sBuilder.AppendLine("route-metric 1");
            sBuilder.AppendLine("topology subnet");
            sBuilder.AppendLine("comp-lzo adaptive");
            sBuilder.AppendLine("cipher AES-128-CBC");
            sBuilder.AppendLine("log logfile.tmp");


            // Overwrites any existing file. File.WriteAllText throws DirectoryNotFoundException if
            // the data folder does not exist.
            File.WriteAllText(Application.UserAppDataPath + "\\data\\vpn.express.ovpn", sBuilder.ToString());
        }
        /// <summary>
        /// Splits UserClient.certificate into four files by their tags. Regex.Match throws
        /// ArgumentNullException if the certificate is null. The return value is always null.
        /// </summary>
        public object WriteCertificateFiles()
        {
            //parse the certificates to find between the tags
            Match m = Regex.Match(UserClient.certificate, @"<ca>([\s\S]*?)<\/ca>");
            // The lazy group takes the text between the first opening and closing tag. For
            // "<ca>ABC</ca>" it yields "ABC". A missing tag gives an empty string, and an empty
            // file is still written.
            string mCa = m.Groups[1].Value;
            //parse the certificates to find between the tags
            Match m1 = Regex.Match(UserClient.certificate, @"<cert>([\s\S]*?)<\/cert>");
            string mCert = m1.Groups[1].Value;
            //parse the certificates to find between the tags
            Match m2 = Regex.Match(UserClient.certificate, @"<key>([\s\S]*?)<\/key>");
            string mKey = m2.Groups[1].Value;
            //parse the certificates to find between the tags
            Match m3 = Regex.Match(UserClient.certificate, @"<tls-auth>([\s\S]*?)<\/tls-auth>");
            string mTls = m3.Groups[1].Value;
            //create the certificate files for our vpn connection according to selections
            File.WriteAllText(Application.UserAppDataPath + "\\data\\ca.crt", mCa);


            // The file names match those the generated configuration refers to, and the folder
            // Connect passes as the base path.
            File.WriteAllText(Application.UserAppDataPath + "\\data\\cert.crt", mCert);
            File.WriteAllText(Application.UserAppDataPath + "\\data\\key.key", mKey);
            File.WriteAllText(Application.UserAppDataPath + "\\data\\auth.key", mTls);
            // Callers ignore the result; nothing else is returned.
            return null;
        }


        //convert a Byte value into a proper MegaByte value
        public double BytesToMegabytes(double Bytes)
        {
            // Divides by 1024 twice. For example, 1,572,864 bytes gives 1.5.
            double mega = Bytes / 1024.0F / 1024.0F;

            // Formatting to two decimals and parsing back rounds the value. For example, 1.5
            // becomes "1.50" and then 1.5, and 1536 becomes "1,536.00" and then 1536 under the
            // current culture.
            return double.Parse(mega.ToString("###,###,##0.00"));
        }
        /// <summary>
        /// Same computation and rounding as the method above.
        /// </summary>
        public double BytesToMegabyte(double Bytes)
        {
            double mega = Bytes / 1024.0F / 1024.0F;

            return double.Parse(mega.ToString("###,###,##0.00"));
        }


        //check if the selected IP is a proper working IP, according to IP4v for usage
        public bool IsValidIPAddress(string strIPAddress)
        {
            // Stays false unless every part converts and there are exactly four parts.
            bool functionReturnValue = false;
            try
            {
                long arrIPLength = 0;
                string[] arrIP = Microsoft.VisualBasic.Strings.Split(strIPAddress, ".", -1, Microsoft.VisualBasic.CompareMethod.Text);
                if (Microsoft.VisualBasic.Information.IsArray(arrIP))
                {
                    for (long i = 0; i <= arrIP.Length - 1; i++)
                    {
                        arrIPLength += 1;
                        // Convert.ToByte throws for text that is not a number from 0 to 255. For
                        // example, "256" or "fe80::1" ends in the empty catch, and the method
                        // returns false.
                        Convert.ToByte(arrIP[i]);
                    }
                    // Only a four-part address passes. The loop counter equals the array length,
                    // so this is a length check.
                    functionReturnValue = arrIPLength == 4;
                }
            }
            catch
            {
            }
            return functionReturnValue;
        }


        //get the IP address of the virtual ethernet adapter (Tap Interface) for the killswitch function
        public string GetActiveIP()
        {
            // Stays empty when no suitable adapter or RAS entry is found. It is also returned
            // as-is when an exception ends the search.
            string ip = "";

            try
            {
                // The protocol tests run inside the adapter loop, so for RAS protocols the RAS
                // connection scan repeats for each adapter until an address is found.
                foreach (System.Net.NetworkInformation.NetworkInterface adapter in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                {
                    // For pptp, l2tp and sstp, the RAS connection's projected address is preferred
                    // over adapter properties.
                    if ((UserClient.protocole.ToLower() == "pptp") || (UserClient.protocole.ToLower() == "l2tp") || (UserClient.protocole.ToLower() == "sstp"))
                    {
                        // Only connections with one of the two entry names are considered. These
                        // names must match the ones Wlan_networkDisconnected checks.
                        foreach (RasConnection ras in RasConnection.GetActiveConnections())
                        {
                            // Other RAS entries are skipped, even if they are active.
                            if (ras.EntryName == "BRABEZA PPTP" || ras.EntryName == "BRABEZA L2TP")
                            {
                                RasIPInfo ipInfo = (RasIPInfo)ras.GetProjectionInfo(RasProjectionType.IP);
                                if (ipInfo != null)
                                {
                                    ip = ipInfo.IPAddress.ToString();
                                    // Leaves only the RAS loop; the check below then returns the
                                    // address found.
                                    break;
                                }
                            }
                        }
                        if (ip != "")
                        {
                            return ip;
                        }
                        // Fallback when no named RAS entry reported an IP projection: the first
                        // PPP adapter that is up.
                        if (adapter.NetworkInterfaceType == NetworkInterfaceType.Ppp && adapter.OperationalStatus == OperationalStatus.Up)
                        {
                            // If the first unicast address is not a dotted IPv4 address, such as
                            // an IPv6 one, the second is taken. An adapter with fewer addresses
                            // throws, and the empty catch then returns what ip holds.
                            ip = adapter.GetIPProperties().UnicastAddresses[0].Address.ToString();
                            if (IsValidIPAddress(ip.Trim()) == false)
                            {
                                ip = adapter.GetIPProperties().UnicastAddresses[1].Address.ToString();
                            }
                            return ip;
                        }
                    }
                    // For openvpn, the tunnel is found by an Ethernet adapter whose description
                    // contains "TAP".
                    if ((UserClient.protocole.ToLower() == "openvpn tcp") || (UserClient.protocole.ToLower() == "openvpn udp"))
                    {
                        // The first matching adapter that is up supplies the address, picked as in
                        // the PPP case.
                        if (adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet && adapter.Description.Contains("TAP"))
                        {
                            if (adapter.OperationalStatus == OperationalStatus.Up)
                            {
                                ip = adapter.GetIPProperties().UnicastAddresses[0].Address.ToString();
                                if (IsValidIPAddress(ip.Trim()) == false)
                                {
                                    ip = adapter.GetIPProperties().UnicastAddresses[1].Address.ToString();
                                }
                                return ip;
                            }
                            else if (adapter.OperationalStatus == OperationalStatus.Up)
                            {
                                ip = adapter.GetIPProperties().UnicastAddresses[0].Address.ToString();
                                if (IsValidIPAddress(ip.Trim()) == false)
                                {
                                    ip = adapter.GetIPProperties().UnicastAddresses[1].Address.ToString();
                                }
                                return ip;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return ip;
        }


        //killswitch function
        private void checkVPNIP()
        {

            // Cleared each pass, so a single miss is enough to trigger the drop handling below.
            vpnON = false;
            // With an empty saved address the method returns at once. The tick handler has already
            // disabled the timer, so polling stops.
            if (vpnIPData.ToString() != "")
            {
                // Resolves this host's own name and scans the returned addresses. The DNS lookup
                // blocks the UI thread while it runs.
                IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());

                foreach (IPAddress IP in host.AddressList)
                {
                    // Only IPv4 entries are compared with the saved tunnel address.
                    if (IP.AddressFamily.ToString() == "InterNetwork")
                    {
                        if ((IP.ToString() == vpnIPData.Trim()))
                        {
                            vpnON = true;
                            Logs += "\r\nVPN Connection Good.";
                            // The first tick uses the designer's interval. InitializeComponent
                            // sets none, so the Windows Forms default of 100 ms applies. Each
                            // confirmed pass then schedules the next one 5000 ms later.
                            vpnKillSearch.Interval = 5000;
                            vpnKillSearch.Enabled = true;
                        }
                    }
                }

                // Reached when the saved address is no longer bound to any of the host's IPv4
                // addresses.
                if (vpnON == false)
                {
                    // Without auto-reconnect, the kill-switch reset runs and a modal dialog is
                    // shown. The timer is not restarted.
                    if (Settings.Default.ReConAuto == false)
                    {
                        Logs += "\r\nVPN Connection Dropped...";
                        Logs += "\r\nVPN Kill Switch is activated!";
                        connected_yes = "0";
                        isClicked = false;
                        // Only the UI state is reset here; no disconnect call to
                        // ObjectHolder.NortaNiaCom is made in this branch.
                        button3.Tag = "Disconnected";
                        button3.Image = (isClicked) ? Properties.Resources.on : Properties.Resources.off;
                        IpLabelTxt.ForeColor = Color.FromArgb(244, 67, 54);
                        CountryLblTxt.ForeColor = Color.FromArgb(244, 67, 54);
                        IpLabelTxt.Text = RealIp + Resources.NotProtected;
                        CountryLblTxt.Text = UserClient.country;
                        this.Invoke(new MethodInvoker(() =>
                        {
                            NotificationManager.Show(Parent, Resources.KillSwitch, Color.Yellow, 4000);
                        }));

                        MainFrm.Default.NotifyIcon1.ShowBalloonTip(4000, AppName, Resources.KillSwitch, ToolTipIcon.Info);

                        Util.InsertFlagIntoPB(CountryCode.ToUpper() + ".png", CountryFlagPb);
                        KillSwitchFrm swtF = new KillSwitchFrm(Resources.KillSwitchTitle,Resources.KillSwitchMsg, this);
                        // ShowDialog blocks until the dialog closes. The tick handler disabled the
                        // timer first, so no further ticks reenter this method meanwhile.
                        swtF.ShowDialog();


                        // The tray items are updated only after the dialog closes.
                        MainFrm.Default.ConnectStripMenuItem.Enabled = true;
                        MainFrm.Default.DisconnectStripMenuItem.Enabled = false;
                    }
                    else
                    {
                        // With auto-reconnect on, the drop is announced and a new session is
                        // started for the same selection.
                        this.Invoke(new MethodInvoker(() =>
                        {
                            NotificationManager.Show(Parent, Resources.ConDropped, Color.Yellow, 4000);
                        }));
                        MainFrm.Default.NotifyIcon1.ShowBalloonTip(4000, AppName, Resources.ConDropped, ToolTipIcon.Info);
                        connected_yes = "0";
                        isClicked = false;
                        // The Tag must read "Disconnected" before Connect, or Connect would take
                        // its disconnect branch instead.
                        button3.Tag = "Disconnected";
                        button3.Image = (isClicked) ? Properties.Resources.on : Properties.Resources.off;

                        connected_yes = "0";
                        // Connect still requires UserClient.ip to differ from RealIp, and only the
                        // notice appears if it does not.
                        Connect();
                    }
                }
            }
        }


        //function for forcing a VPN session to disconnect for quick and dirty disconnects when the app closes
        public void disconnectme(bool exit)
        {
            // The control stays disabled during the disconnect. When exit is false it is enabled
            // again at the end.
            Enabled = false;
            //stop the killswitch timer
            if (Settings.Default.killSwitchBox || Settings.Default.ReConAuto)
            {
                try
                {
                    vpnKillSearch.Stop();
                }
                catch (Exception)
                {
                }
            }

            // Only the RAS disconnect is issued, so callers use this method when itIsDotRas reads
            // "1".
            ObjectHolder.NortaNiaCom.DisconnectFromDotRas(true);

            MainFrm.Default.NotifyIcon1.ShowBalloonTip(3000, AppName, Resources.Disconnected, ToolTipIcon.Info);
            //toggle variables that hold the current connection status
            connected_yes = "0";

            isClicked = false;
            button3.Tag = "Disconnected";

            button3.Image = (isClicked) ? Properties.Resources.on : Properties.Resources.off;
            //change label colors and set the ip back to default
            IpLabelTxt.ForeColor = Color.FromArgb(244, 67, 54);
            CountryLblTxt.ForeColor = Color.FromArgb(244, 67, 54);
            IpLabelTxt.Text = RealIp + Resources.NotProtected;
            CountryLblTxt.Text = UserClient.country;
            Util.InsertFlagIntoPB(CountryCode.ToUpper() + ".png", CountryFlagPb);
            MainFrm.Default.NotifyIcon1.Icon = Resources.disicon;
            MainFrm.Default.Icon = Resources.disicon;
            MainFrm.Default.ConnectStripMenuItem.Enabled = true;
            MainFrm.Default.DisconnectStripMenuItem.Enabled = false;
            // With exit set, the service is released and the process ends with code -1. The
            // control is never re-enabled in that case.
            if (exit)
            {
                FinalizeService();
                Environment.Exit(-1);
            }
            // Re-enables input after a non-exiting disconnect.
            Enabled = true;
        }



        /// <summary>
        /// Returns the first adapter, in GetAllNetworkInterfaces order, that is up, is neither
        /// tunnel nor loopback, and has both received and sent IPv4 bytes. Returns null when none
        /// qualifies.
        /// </summary>
        private System.Net.NetworkInformation.NetworkInterface GetConnectedInterface()
        {
            System.Net.NetworkInformation.NetworkInterface ni = null;
            foreach (System.Net.NetworkInformation.NetworkInterface adapter in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                if ((adapter.OperationalStatus == OperationalStatus.Up) &&
                    (adapter.NetworkInterfaceType != NetworkInterfaceType.Tunnel) &&
                    (adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback))
                {
                    IPv4InterfaceStatistics stats = adapter.GetIPv4Statistics();
                    // An up adapter with zero bytes in either direction is skipped.
                    if ((stats.BytesReceived > 0) && (stats.BytesSent > 0))
                    {
                        ni = adapter;
                        break;
                    }
                }
            }
            return ni;
        }
        /// <summary>
        /// Creates a new overlay panel holding a zoomed image and adds it to this control. It then
        /// passes both to Screenshot.Blur with a value of 4.
        /// </summary>
        private void showLoading()
        {
            // Assigning the field here is what lets the status handlers later dismiss this panel.
            pnlLoading = new Panel();

            var pb = new PictureBox();
            pb.Image = Properties.Resources._444;
            pb.SizeMode = PictureBoxSizeMode.Zoom;
            // Fixed size, placed at the top-left corner of the panel.
            pb.Size = new Size(376, 282);
            Point p = new Point(0, 0);
            pb.Location = p;
            pb.Name = "pictureBox1";
            pb.TabStop = false;
            // When called on the UI thread, as from a click, Invoke runs the additions
            // immediately.
            this.Invoke(new Action(() =>
            {
                pnlLoading.Controls.Add(pb);
                Controls.Add(pnlLoading);
            }));



            // Runs after the panel has been added to Controls.
            Screenshot.Blur(this, pnlLoading, 4);
        }
        /// <summary>
        /// Runs tap-fixer.exe from the application folder, elevated when needed, and waits for it
        /// to end. It then reports whether Helpers.IsTapV9Installed finds the expected driver.
        /// </summary>
        private static bool InstallTap()
        {
            // The program name is joined with HelperFunctions.AppPath, so the executable must sit
            // beside the application.
            ProcessStartInfo psi = new ProcessStartInfo
            {
                FileName = Path.Combine(HelperFunctions.AppPath, "tap-fixer.exe")
            };
            if (!HelperFunctions.IsAdmin())
            {
                // The "runas" verb makes Windows ask for elevation when the process is not already
                // an administrator. If the user declines, Process.Start throws, and the catch logs
                // it and returns false.
                psi.Verb = "runas";
            }
            try
            {
                Process p = Process.Start(psi);
                p?.WaitForExit();
                // WaitForExit blocks the calling thread, which is the UI thread when reached from
                // HandleInstallTap.
                return BrivaTia.VPNServices.Helpers.IsTapV9Installed("9.9.2");
            }
            catch (Exception ex)
            {
                HelperFunctions.DebugLine("Could not install TAP adapter " + ex.Message);
            }
            return false;
        }
        /// <summary>
        /// Picks a local port for the openvpn --lport option.
        /// </summary>
        private int RandOpenVpnPort()
        {
            DateTime thisDay = DateTime.Now;
            // Seeding with the current millisecond gives only 1000 possible seeds, from 0 to 999,
            // so two calls within the same millisecond return the same port.
            Random random = new Random(thisDay.Millisecond);
            // The upper bound is exclusive, so results range from 2000 to 65499.
            return random.Next(2000, 65500);
        }
        /// <summary>
        /// Runs a repair batch file on a new foreground thread and returns at once. Because the
        /// thread is not marked as background, it keeps the process alive until the batch ends.
        /// </summary>
        private static void FixTap()
        {
            // The work runs off the UI thread, so the UI stays responsive while the batch runs.
            var thread = new Thread(() =>
            {
                string path = "";

                // On a 64-bit Windows, the 64-bit batch file in the bin folder is chosen.
                if (Environment.Is64BitOperatingSystem)
                {
                    path = HelperFunctions.AppPath + "\\bin\\fixmytap64.bat";

                }
                else
                {
                    path = HelperFunctions.AppPath + "\\bin\\fixmytap.bat";

                }
                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = path,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden
                };
                if (!HelperFunctions.IsAdmin())
                {
                    // Elevation is requested as in InstallTap. A refusal is only logged through
                    // DebugLine.
                    psi.Verb = "runas";

                }
                try
                {
                    Process p = Process.Start(psi);
                    p?.WaitForExit();
                }
                catch (Exception ex)
                {
                    HelperFunctions.DebugLine("Could not install TAP adapter " + ex.Message);
                }

            });
            // No result is reported back; HandleInstallTap does not wait for this thread.
            thread.Start();
        }
        //function to connect to the VPN network
        private async void Connect()
        {
          // Connect is async void, so everything up to the first await runs synchronously on the
          // caller's thread. That covers the Tag check, showLoading and the balloon. Protocols
          // other than pptp, l2tp and the two openvpn values match no branch, so nothing happens
          // for them.
          Control parent = Parent;
            //only connect if there is a connection selected and the status is normal
            if (UserClient.ip != RealIp)
            {
                //if connected to a proper connection, try to connect to the selected server and protocol

                if (UserClient.protocole.ToLower() == "pptp")
                {
                    // The Tag is the toggle: "Disconnected" starts a session, and "Connected"
                    // tears the current one down.
                    if ((button3.Tag.ToString() == "Disconnected"))
                    {
                        //create pictureBox for smoth transition while waiting for connection
                        showLoading();

                        // int.MaxValue keeps the connecting balloon up until another balloon
                        // replaces it.
                        MainFrm.Default.NotifyIcon1.ShowBalloonTip(int.MaxValue, AppName, Resources.Conecting, ToolTipIcon.Info);
                        connected_yes = "0";
                        //set this variable to be able to perfor the proper disconnect for this protocol type later.
                        itIsDotRas = "1";


                        // Parameters for a RAS pptp session. The port field is 1194 and the fixed
                        // name servers are passed as well. DotRasType selects the tunnel type.
                        VpnServerConnectionParams serverConnectionParams = new VpnServerConnectionParams()
                        {
                            ServerIp = UserClient.ip,
                            ServerCountry = UserClient.countryCode,
                            ServerName = UserClient.country,
                            ServerPort = 1194,
                            UserName = Settings.Default.UsernameBox,
                            UserPassword = UserClient.Password,
                            ConnectionLost = ConnectionLostOperation.Retry,
                            SecureConnect = true,
                            SecureConnectMode = SecureConnectMode.ViaGT,
                            DisableIpV6 = true,
                            ConnectionString = "",
                            NameServer1 = "8.8.8.8",
                            NameServer2 = "8.8.4.4",
                            AddDefaultRoutes = true,
                            GuiHandlesDisconnects = true,
                            RoutingExceptions = null,
                            DotRasType = "pptp"
                        };

                        // The call runs on a worker thread. The result is not read here; the
                        // outcome arrives through OnConnectionStatusChangedEvent, which switches
                        // the UI to connected or runs the failure branches.
                        await TaskEx.Run(() => ObjectHolder.NortaNiaCom.ConnectToRasDotRas(serverConnectionParams));

                    }
                    else if ((button3.Tag.ToString() == "Connected"))
                    {
                        //stop the killswitch timer
                        if (Settings.Default.killSwitchBox || Settings.Default.ReConAuto)
                        {
                            try
                            {
                                vpnKillSearch.Stop();
                            }
                            catch (Exception)
                            {
                            }
                        }
                        // Unlike disconnectme, this path neither disables the control nor shows a
                        // balloon.
                        ObjectHolder.NortaNiaCom.DisconnectFromDotRas(true);

                        //toggle variables that hold the current connection status
                        isClicked = false;
                        button3.Tag = "Disconnected";
                        button3.Image = (isClicked) ? Properties.Resources.on : Properties.Resources.off; 
                        //change necessary label colors and set the ip back to default
                        IpLabelTxt.ForeColor = Color.FromArgb(244, 67, 54);
                        CountryLblTxt.ForeColor = Color.FromArgb(244, 67, 54);
                        IpLabelTxt.Text = RealIp + Resources.NotProtected;
                        CountryLblTxt.Text = UserClient.country;
                        Util.InsertFlagIntoPB(CountryCode.ToUpper() + ".png", CountryFlagPb);
                        MainFrm.Default.NotifyIcon1.Icon = Resources.disicon;
                        MainFrm.Default.Icon = Resources.disicon;
                        //set this variable to indicate that the connection is not active
                        connected_yes = "0";
                        MainFrm.Default.ConnectStripMenuItem.Enabled = true;
                        MainFrm.Default.DisconnectStripMenuItem.Enabled = false;
                    }

                }
                else if (UserClient.protocole.ToLower() == "l2tp")
                {
                    // Same flow as pptp, with DotRasType set to "l2tp".
                    if ((button3.Tag.ToString() == "Disconnected"))
                    {
                        //create pictureBox for smoth transition while waiting for connection
                        showLoading();

                        MainFrm.Default.NotifyIcon1.ShowBalloonTip(int.MaxValue, AppName, Resources.Conecting, ToolTipIcon.Info);

                        itIsDotRas = "1";
                        connected_yes = "0";
                        VpnServerConnectionParams serverConnectionParams = new VpnServerConnectionParams()
                        {
                            ServerIp = UserClient.ip,
                            ServerCountry = UserClient.countryCode,
                            ServerName = UserClient.country,
                            ServerPort = 1194,
                            UserName = Settings.Default.UsernameBox,
                            UserPassword = UserClient.Password,
                            ConnectionLost = ConnectionLostOperation.Retry,
                            SecureConnect = true,
                            SecureConnectMode = SecureConnectMode.ViaGT,
                            DisableIpV6 = true,
                            ConnectionString = "",
                            NameServer1 = "8.8.8.8",
                            NameServer2 = "8.8.4.4",
                            AddDefaultRoutes = true,
                            GuiHandlesDisconnects = true,
                            RoutingExceptions = null,
                            DotRasType = "l2tp"
                        };
                        // As with pptp, success or failure comes back through the status event
                        // rather than from this call.
                        await TaskEx.Run(() =>
                      {
                          ObjectHolder.NortaNiaCom.ConnectToRasDotRas(serverConnectionParams);
                      });

                    }
                    else if ((button3.Tag.ToString() == "Connected"))

                    {
                        //stop the killswitch timer
                        if (Settings.Default.killSwitchBox || Settings.Default.ReConAuto)
                        {
                            try
                            {
                                vpnKillSearch.Stop();
                            }
                            catch (Exception)
                            {
                            }
                        }
                        ObjectHolder.NortaNiaCom.DisconnectFromDotRas(true);

                        //toggle variables that hold the current connection status
                        isClicked = false;
                        button3.Tag = "Disconnected";
                        button3.Image = (isClicked) ? Properties.Resources.on : Properties.Resources.off;
                        //change necessary label colors and set the ip back to default
                        IpLabelTxt.ForeColor = Color.FromArgb(244, 67, 54);
                        CountryLblTxt.ForeColor = Color.FromArgb(244, 67, 54);
                        IpLabelTxt.Text = RealIp + Resources.NotProtected;
                        Util.InsertFlagIntoPB(CountryCode.ToUpper() + ".png", CountryFlagPb);
                        CountryLblTxt.Text = UserClient.country;
                        MainFrm.Default.NotifyIcon1.Icon = Resources.disicon;
                        MainFrm.Default.Icon = Resources.disicon;
                        //set this variable to indicate that the connection is not active
                        MainFrm.Default.ConnectStripMenuItem.Enabled = true;
                        MainFrm.Default.DisconnectStripMenuItem.Enabled = false;
                        connected_yes = "0";
                    }

                }
                else if ((UserClient.protocole.ToLower() == "openvpn tcp") || (UserClient.protocole.ToLower() == "openvpn udp"))
                {

                    // Starts an openvpn session using the certificate files in the data folder and
                    // options passed as command-line arguments.
                    if ((button3.Tag.ToString() == "Disconnected"))
                    {
                        //create pictureBox for smoth transition while waiting for connection
                        showLoading();

                        // Called with the selected server address before the certificate files are
                        // written.
                        UserClient.GetIpFromDomain(UserClient.ip);
                        itIsDotRas = "0";
                        MainFrm.Default.NotifyIcon1.ShowBalloonTip(int.MaxValue, AppName, Resources.Conecting, ToolTipIcon.Info);
                        //write the client certificate files
                        connected_yes = "0";
                        // Must run before the connect call below, because the parameters point the
                        // certificate and key base paths at the folder this method writes.
                        WriteCertificateFiles();


                        //connect to the VPN Network
                        string cDir = Application.UserAppDataPath + @"\data";


                        // The leading spaces matter because these strings are appended directly
                        // after "AES-128-CBC". With both options on and port 34567, the string
                        // ends in "--cipher AES-128-CBC --block-outside-dns --lport 34567".
                        var dnsLeaks = Settings.Default.DnsLeaks ? " --block-outside-dns" : "";
                        // RandOpenVpnPort is called only when RandPort is enabled.
                        var rndPort = Settings.Default.RandPort ? " --lport " + RandOpenVpnPort() : "";

                        // The options here mirror the directives WriteConfigFile writes, passed as
                        // arguments instead of a file. The name servers are left empty for this
                        // path.
                        VpnServerConnectionParams serverConnectionParams = new VpnServerConnectionParams()
                        {
                            CaCertificateBasePath = cDir,
                            UserCertificateBasePath = cDir,
                            ServerIp = UserClient.ip,
                            ServerCountry = UserClient.countryCode,
                            ServerName = UserClient.country,
                            ServerPort = 1194,
                            UserName = Settings.Default.UsernameBox,
                            UserPassword = UserClient.Password,
                            ConnectionLost = ConnectionLostOperation.Retry,
                            SecureConnect = true,
                            SecureConnectMode = SecureConnectMode.ViaGT,
                            DisableIpV6 = true,
                            ConnectionString = "--client --dev tun --ping 5 --ping-restart 5 --pull --tun-mtu 1500 --tun-mtu-extra 32 --mssfix 1450 --resolv-retry infinite --persist-key --verb 4 --key-direction 1 --route-delay 0 120 --ns-cert-type server --hand-window 180 --route-metric 1 --topology subnet --comp-lzo adaptive --cipher AES-128-CBC"+ dnsLeaks+ rndPort,
                            NameServer1 = "",
                            NameServer2 = "",
                            AddDefaultRoutes = true,
                            GuiHandlesDisconnects = true,
                            RoutingExceptions = null,
                            KeyBasePath = cDir,
                            userKeyBasePath = cDir
                        };

                        await TaskEx.Run(() =>
                        {
                            // Openvpn sessions go through ConnectToVpnServer. RAS sessions use
                            // ConnectToRasDotRas.
                            ObjectHolder.NortaNiaCom.ConnectToVpnServer(serverConnectionParams);
                        });

                    }
                    else if ((button3.Tag.ToString() == "Connected"))
                    {

                        //stop the killswitch timer
                        if (Settings.Default.killSwitchBox || Settings.Default.ReConAuto)
                        {
                            try
                            {
                                vpnKillSearch.Stop();
                            }
                            catch (Exception)
                            {
                            }
                        }
                        // The openvpn disconnect is paired with the connect call above; the RAS
                        // paths use DisconnectFromDotRas.
                        ObjectHolder.NortaNiaCom.DisconnectFromVpnServer(true);
                        //toggle variables that hold the current connection status
                        connected_yes = "0";
                        button3.Tag = "Disconnected";
                        MainFrm.Default.ConnectStripMenuItem.Enabled = true;
                        MainFrm.Default.DisconnectStripMenuItem.Enabled = false;
                        isClicked = false;
                        button3.Image = (isClicked) ? Properties.Resources.on : Properties.Resources.off;
                        //change necessary label colors and set the ip back to default
                        IpLabelTxt.ForeColor = Color.FromArgb(244, 67, 54);
                        CountryLblTxt.ForeColor = Color.FromArgb(244, 67, 54);
                        IpLabelTxt.Text = RealIp + Resources.NotProtected;
                        Util.InsertFlagIntoPB(CountryCode.ToUpper() + ".png", CountryFlagPb);
                        CountryLblTxt.Text = UserClient.country;
                        MainFrm.Default.NotifyIcon1.Icon = Resources.disicon;
                        MainFrm.Default.Icon = Resources.disicon;
                    }

                }
            }
            else
            {
                // Shown when the selected server address equals the user's real address, meaning
                // no server was picked.
                NotificationManager.Show(parent, Resources.SelecServer, Color.Red, 3000);

            }


        }


        /// <summary>
        /// Closes the menu panel first, then toggles the connection according to button3.Tag.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            // Passing nulls is acceptable because Main_Click reads neither argument.
            Main_Click(null, null);
            Connect();
        }

        /// <summary>
        /// Wired by the designer to the hover events of four labels, but takes no action.
        /// </summary>
        private void label4_MouseEnter(object sender, EventArgs e)
        {

        }

        private void label4_MouseLeave(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Toggles the menu panel. Opening builds a new Menu with its logout targets hooked to
        /// LogOutPnl_Click and replaces any earlier Menu in panel1.
        /// </summary>
        private void MenuBtn_Click(object sender, EventArgs e)
        {
            if (panel1.Visible)
            {
                panel1.Hide();
                panel1.Visible = false;
            }
            else
            {
                // A fresh Menu each time, so the removals below find no handler to remove and the
                // additions attach exactly one.
                Menu menu = new Menu();
                menu.LogOutPnl.Click -= LogOutPnl_Click;
                menu.label4.Click -= LogOutPnl_Click;
                menu.LogOutPnl.Click += LogOutPnl_Click;
                menu.label4.Click += LogOutPnl_Click;
                // ToList copies the matches first. Disposing a control removes it from
                // panel1.Controls, which would break enumeration of the live collection.
                panel1.Controls.OfType<Menu>().ToList().ForEach(old => old.Dispose());
                panel1.Controls.Add(menu);
                // Hide followed by setting Visible to true leaves the panel shown.
                panel1.Hide();
                panel1.Visible = true;
            }
        }

        /// <summary>
        /// The server list opens only while disconnected; otherwise the user is told to disconnect
        /// first.
        /// </summary>
        private void ServerLocLbl_Click(object sender, EventArgs e)
        {

            // The Tag string is the only connection-state test here; connected_yes is not
            // consulted.
            if (button3.Tag.ToString() == "Disconnected")
            {
                Util.Add(this, new ServersU(), null);
            }
            else
            {
                NotificationManager.Show(Parent, Resources.DiscFirst, Color.Red, 4000);
            }
        }

        private void HelpChoseLbl_Click(object sender, EventArgs e)
        {
            Util.Add(this, new SettingsU(), null);
        }

        private void IpAdress_Click(object sender, EventArgs e)
        {

        }

        private void label5_Click(object sender, EventArgs e)
        {
            Util.Add(this, new Account(), null);
        }

        /// <summary>
        /// The timer is disabled before the check. This stops further ticks from reentering
        /// checkVPNIP while it blocks on DNS or on its modal dialog. checkVPNIP turns the timer
        /// back on only after a successful match.
        /// </summary>
        private void vpnKillSearch_Tick(object sender, EventArgs e)
        {
            vpnKillSearch.Enabled = false;
            checkVPNIP();
        }



        private void Main_VisibleChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Each time the control becomes visible, the server label and flag are refreshed from
        /// UserClient, so a selection made elsewhere shows up.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            // Skipped while the control is being disposed, to avoid touching controls that are
            // being released.
            if (this.Visible && !Disposing)
            {
                CountryLblTxt.Text = UserClient.country;
                Util.InsertFlagIntoPB(UserClient.countryCode, ServerFlagBP);
            }
        }
        /// <summary>
        /// Returns bare file names, with extensions, for the files directly in path. Subfolders are
        /// not searched.
        /// </summary>
        private string[] GetFileNames(string path)
        {
            string[] files = Directory.GetFiles(path);

            for (int i = 0; i < files.Length; i++)
            {
                // For example, a full path ending in "\de.png" becomes "de.png".
                files[i] = Path.GetFileName(files[i]);
            }

            return files;
        }
        /// <summary>
        /// Checks the user's plan, hooks the tray close and disconnect items, and for a logged-in
        /// user fills the tray connect menu. The menu gets an automatic entry followed by one entry
        /// per server.
        /// </summary>
        private void Main_Load(object sender, EventArgs e)
        {
            Control parent = this.Parent;
            if (UserClient.product != null)
            {
                // A plan counts as ended when Total is at least 0 and TodayDate is later than
                // EndDate. The control is then disabled and the orders page opened.
                if (UserClient.product.Total >= 0 && UserClient.product.TodayDate > UserClient.product.EndDate)
                {
                    NotificationManager.Show(parent, "Your Plan " + UserClient.product.Name + " has been ended, to continue using our service kindly upgrade your membership", Color.Blue, 3000);
                    MainFrm.Default.ConnectStripMenuItem.HideDropDown();
                    this.Enabled = false;

                    // Process.Start with a URL hands it to the shell, which opens it in the
                    // default browser.
                    Process.Start(Settings.Default.SiteUrl + "member/orders");
                }


            }
            else
            {
                // Without any product the control is disabled, and the notice stays up for
                // int.MaxValue.
                this.Enabled = false;
                Process.Start(Settings.Default.SiteUrl + "member/orders");
                NotificationManager.Show(parent, "It seems that you haven't purchased any VPN package.\n Please Go upgrade Your Account.", Color.Blue, int.MaxValue);


            }

            // Removing before adding keeps exactly one close handler, even if Load runs more than
            // once.
            MainFrm.Default.closeApplicationToolStripMenuItem.Click -= closeApplicationToolStripMenuItem_Click;
            MainFrm.Default.closeApplicationToolStripMenuItem.Click += closeApplicationToolStripMenuItem_Click;
            // Subscribed here so the handler is in place before the first OnPaint raises Shown.
            Shown += Main_Shown;
            // Routes the tray disconnect item into the same handler that the Wi-Fi and network
            // detectors use.
            MainFrm.Default.DisconnectStripMenuItem.Click += DisconnectStripMenuItem_Click;
            // The connect menu is filled only for a logged-in user; otherwise it keeps its current
            // items.
            if (UserClient.IsLogin)
            {

                MainFrm.Default.ConnectStripMenuItem.Enabled = true;
                ToolStripMenuItem toolStripButton1 = new ToolStripMenuItem();

                toolStripButton1.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                toolStripButton1.ImageAlign = ContentAlignment.MiddleLeft;
                toolStripButton1.Name = "toolStripButton1";
                toolStripButton1.Text = Resources.Automatique;
                // The automatic entry uses earth.png from the flags folder. File.OpenRead throws
                // if that file is missing.
                toolStripButton1.Image = Image.FromStream(File.OpenRead(Util.FlagsPath + "\\" + "earth.png"));
                toolStripButton1.TextAlign = ContentAlignment.MiddleRight;
                // Picks a random server and a random city, copies the city's domain, key and
                // certificate into UserClient, and connects.
                toolStripButton1.Click += (ss, ee) =>
                {

                        // Random.Next excludes its upper bound, so with 5 servers the index ranges
                        // from 0 to 4. An empty server array throws IndexOutOfRangeException here.
                        var server = UserClient.Servers[rnd.Next(0, UserClient.Servers.Length)];

                        var cities = server["cities"];
                        // A new Random is created on every click, unlike the server pick, which
                        // uses the shared rnd field.
                        var cc = cities[new Random().Next(0, cities.Length)];
                        UserClient.country = server["name"] + "-" + cc["city"];
                        UserClient.ip = cc["domain"];
                        UserClient.countryCode = server["flag"];
                        UserClient.key = cc["key"];
                        UserClient.certificate = cc["certificate"];
                        IpLabelTxt.Text = UserClient.ip;
                        CountryLblTxt.Text = UserClient.country;
                        Connect();

                };


                MainFrm.Default.ConnectStripMenuItem.DropDownItems.Add(toolStripButton1);

                    // One tray item per server. Its flag image is found by matching file names in
                    // the flags folder case-insensitively.
                    foreach (var server in UserClient.Servers)
                    {
                        ToolStripMenuItem toolStripButton = new ToolStripMenuItem();

                        // The folder listing is read again for every server.
                        var fileNames = GetFileNames(Util.FlagsPath);
                        foreach (string file in fileNames)
                        {
                            // The flag value must equal a whole file name, including its
                            // extension. For example, "DE.png" matches "de.png".
                            if (file.ToLower() == server["flag"].ToLower())
                            {

                                toolStripButton.Image = Bitmap.FromStream(File.OpenRead(Util.FlagsPath + "\\" + server["flag"].ToLower()));
                                break;
                            }
                            // An empty flag falls back to "unkown.png". This check sits inside the
                            // file loop, so it needs at least one file in the folder. A non-empty
                            // flag with no matching file leaves the item without an image.
                            if (server["flag"].ToLower() == "")
                            {
                                toolStripButton.Image = Image.FromStream(File.OpenRead(Util.FlagsPath + "\\" + "unkown.png"));
                                break;
                            }
                        }
                        toolStripButton.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                        toolStripButton.ImageAlign = ContentAlignment.MiddleLeft;
                        toolStripButton.Name = "toolStripButton1";
                        toolStripButton.Text = server["name"];
                        // The item's Tag holds the server's city list; the click handler reads the
                        // cities from the captured server instead.
                        toolStripButton.Tag = server["cities"];
                        toolStripButton.TextAlign = ContentAlignment.MiddleRight;

                        // In C# 5 and later, each foreach pass has its own server variable, so
                        // every item's click uses its own server.
                        toolStripButton.Click += (ss, ee) =>
                        {

                            var cities = server["cities"];
                            var cc = cities[new Random().Next(0, cities.Length)];
                            UserClient.country = server["name"] + "-" + cc["city"];
                            UserClient.ip = cc["domain"];
                            UserClient.countryCode = server["flag"];
                            UserClient.key = cc["key"];
                            UserClient.certificate = cc["certificate"];
                            IpLabelTxt.Text = UserClient.ip;
                            CountryLblTxt.Text = UserClient.country;
                            Connect();
                        };

                        MainFrm.Default.ConnectStripMenuItem.DropDownItems.Add(toolStripButton);
                    }


            }


        }
        //declare some closing actions
        private void closeApplicationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // With no active session, the service is released and the process exits at once with
            // code -1.
            if (connected_yes != "0" && connected_yes != null)
            {
                // RAS sessions are closed on a background thread through disconnectme(true), which
                // also ends the process.
                if (itIsDotRas == "1")
                {
                    NotificationManager.Show(Parent, Resources.Discon, Color.Blue, int.MaxValue);
                    MainFrm.Default.NotifyIcon1.ShowBalloonTip(4000, AppName, Resources.Discon, ToolTipIcon.Info);

                    // disconnectme touches controls from this thread. That is possible because the
                    // constructor turned off CheckForIllegalCrossThreadCalls.
                    Thread t = new Thread(() =>
                    {
                        disconnectme(true);
                    });
                    // A background thread does not keep the process alive on its own; disconnectme
                    // ends it with Environment.Exit.
                    t.IsBackground = true;
                    t.Start();
                }
                else
                {
                    // Openvpn sessions are closed synchronously before the service is released and
                    // the process exits.
                    ObjectHolder.NortaNiaCom.DisconnectFromVpnServer(true);
                    FinalizeService();
                    Environment.Exit(-1);
                }
            }
            else
            {
                FinalizeService();
                Environment.Exit(-1);

            }
        }


        /// <summary>
        /// Logs out: disconnects any session, empties the tray connect menu, clears the remembered
        /// credentials, blanks the credential file and shows the login view.
        /// </summary>
        private void LogOutPnl_Click(object sender, EventArgs e)
        {
            // Does nothing if no session is up, since that handler checks connected_yes.
            DisconnectStripMenuItem_Click(null, null);
            MainFrm.Default.ConnectStripMenuItem.Enabled = false;
            // Main_Load builds the menu items again after the next login.
            MainFrm.Default.ConnectStripMenuItem.DropDownItems.Clear();
            MainFrm.Default.DisconnectStripMenuItem.Enabled = false;
            // The cleared values are saved together by the Save call below.
            Settings.Default.UsernameBox = "";
            Settings.Default.PasswordBox = "";
            Settings.Default.IsLogined = false;
            Settings.Default.RememberMe = false;
            Settings.Default.Save();
            // acc.tmp is the file named in the generated configuration's auth-user-pass line, so
            // it is emptied rather than deleted.
            File.WriteAllText(Application.UserAppDataPath + "\\data\\acc.tmp", "");
            Util.Add(this, new LogIn(), null);
        }
        //disconnects the vpn session on taskbar menu choice
        private void DisconnectStripMenuItem_Click(object sender, EventArgs e)
        {
            //if connected to a vpn session

            if (connected_yes != "0")
            {

                // RAS sessions go through disconnectme without exiting. Openvpn sessions are
                // closed and reset inline below.
                if (itIsDotRas == "1")
                {

                    NotificationManager.Show(Parent, Resources.Discon, Color.Blue, 4000);
                    MainFrm.Default.NotifyIcon1.ShowBalloonTip(4000, AppName, Resources.Discon, ToolTipIcon.Info);
                    disconnectme(false);
                }
                else
                {
                    // The timer is stopped when either the kill switch or auto-reconnect is on,
                    // matching the conditions that started it.
                    if (Settings.Default.killSwitchBox || Settings.Default.ReConAuto)
                    {
                        try
                        {
                            vpnKillSearch.Stop();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // After this call the UI is put back into the disconnected state, as in
                    // Connect's openvpn teardown.
                    ObjectHolder.NortaNiaCom.DisconnectFromVpnServer(true);
                    connected_yes = "0";
                    isClicked = false;
                    button3.Tag = "Disconnected";
                    button3.Image = (isClicked) ? Properties.Resources.on : Properties.Resources.off;
                    IpLabelTxt.ForeColor = Color.FromArgb(244, 67, 54);
                    CountryLblTxt.ForeColor = Color.FromArgb(244, 67, 54);
                    IpLabelTxt.Text = RealIp + Resources.NotProtected;
                    CountryLblTxt.Text = UserClient.country;
                    Util.InsertFlagIntoPB(CountryCode.ToUpper() + ".png", CountryFlagPb);
                    MainFrm.Default.NotifyIcon1.Icon = Resources.disicon;
                    MainFrm.Default.Icon = Resources.disicon;
                    MainFrm.Default.ConnectStripMenuItem.Enabled = true;
                    MainFrm.Default.DisconnectStripMenuItem.Enabled = false;
                }
            }
        }


        //recover the chosen settings on application start
        private void Main_Shown(object sender, EventArgs e)
        {
            // Restores the previous session's selection, including its protocol, from the values
            // saved on the last successful connect.
            if (Settings.Default.RememSelectedLoc)
            {
                UserClient.country = Settings.Default.LastCountry;
                UserClient.ip = Settings.Default.LastIp;
                UserClient.protocole = Settings.Default.LastProtocole;
                UserClient.key = Settings.Default.LastKey;
                UserClient.certificate = Settings.Default.LastCertificate;
                UserClient.countryCode = Settings.Default.LastCountryCode;
            }
            // Auto-connect uses the remembered selection when there is one, and otherwise a random
            // server and city. The random path keeps the protocol set from SelectedProt in the
            // constructor.
            if (Settings.Default.AutoConOnAppStart)
            {
                if (!Settings.Default.RememSelectedLoc)
                {
                    // Two new Random instances pick the server and the city. An empty server array
                    // throws here.
                    var server = UserClient.Servers[new Random().Next(0, UserClient.Servers.Length)];

                    var cities = server["cities"];
                    var cc = cities[new Random().Next(0, cities.Length)];
                    UserClient.country = server["name"] + "-" + cc["city"];
                    UserClient.ip = cc["domain"];
                    UserClient.countryCode = server["flag"];
                    UserClient.key = cc["key"];
                    UserClient.certificate = cc["certificate"];
                    Connect();
                }
                else
                {
                    // Same values as the restore above, loaded again before connecting.
                    UserClient.country = Settings.Default.LastCountry;
                    UserClient.ip = Settings.Default.LastIp;
                    UserClient.protocole = Settings.Default.LastProtocole;
                    UserClient.key = Settings.Default.LastKey;
                    UserClient.certificate = Settings.Default.LastCertificate;
                    UserClient.countryCode = Settings.Default.LastCountryCode;
                    Connect();
                }

            }

        }

        /// <summary>
        /// Turns the first paint into a one-time Shown event, since a UserControl has no Shown
        /// event of its own.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // wasShown makes sure later repaints do not raise Shown again.
            if (!wasShown)
            {
                wasShown = true;
                Shown?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clicking the control's background closes the menu panel if it is open.
        /// </summary>
        private void Main_Click(object sender, EventArgs e)
        {
            if (panel1.Visible)
            {
                panel1.Hide();
                panel1.Visible = false;

            }
        }

        /// <summary>
        /// Releases the designer container, which holds vpnKillSearch and AutoConTimer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is null only if InitializeComponent never ran.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup. button3 starts with the off image and Tag "Disconnected", which is the
        /// state Connect needs to start a session. vpnKillSearch gets only a Tick handler here, so
        /// its first interval is the default.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Main));
            this.button3 = new Button();
            this.MenuBtn = new Button();
            this.HelpChoseLbl = new Label();
            this.ServerLocLbl = new Label();
            this.IpAdress = new Label();
            this.label5 = new Label();
            this.panel1 = new Panel();
            this.vpnKillSearch = new System.Windows.Forms.Timer(this.components);
            this.IpLabelTxt = new Label();
            this.CountryLblTxt = new Label();
            this.pictureBox1 = new PictureBox();
            this.AutoConTimer = new System.Windows.Forms.Timer(this.components);
            this.CountryFlagPb = new PictureBox();
            this.ServerFlagBP = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.CountryFlagPb)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ServerFlagBP)).BeginInit();
            this.SuspendLayout();
            // 
            // button3
            // 
            this.button3.BackColor = Color.Transparent;
            resources.ApplyResources(this.button3, "button3");
            this.button3.Cursor = Cursors.Hand;
            this.button3.FlatAppearance.BorderColor = Color.FromArgb(225, 225, 225);
            this.button3.FlatAppearance.BorderSize = 0;
            this.button3.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.button3.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.button3.Image = Properties.Resources.off;
            this.button3.Name = "button3";
            this.button3.Tag = "Disconnected";
            this.button3.UseVisualStyleBackColor = false;
            this.button3.Click += new EventHandler(this.button3_Click);
            // 
            // MenuBtn
            // 
            this.MenuBtn.BackColor = Color.Transparent;
            this.MenuBtn.Cursor = Cursors.Hand;
            this.MenuBtn.FlatAppearance.BorderColor = Color.FromArgb(237, 237, 237);
            this.MenuBtn.FlatAppearance.BorderSize = 0;
            this.MenuBtn.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.MenuBtn.FlatAppearance.MouseOverBackColor = Color.Transparent;
            resources.ApplyResources(this.MenuBtn, "MenuBtn");
            this.MenuBtn.Name = "MenuBtn";
            this.MenuBtn.UseVisualStyleBackColor = false;
            this.MenuBtn.Click += new EventHandler(this.MenuBtn_Click);
            // 
            // HelpChoseLbl
            // 
            resources.ApplyResources(this.HelpChoseLbl, "HelpChoseLbl");
            this.HelpChoseLbl.BackColor = Color.Transparent;
            this.HelpChoseLbl.Cursor = Cursors.Hand;
            this.HelpChoseLbl.FlatStyle = FlatStyle.Flat;
            this.HelpChoseLbl.ForeColor = Color.White;
            this.HelpChoseLbl.Name = "HelpChoseLbl";
            this.HelpChoseLbl.Click += new EventHandler(this.HelpChoseLbl_Click);
            this.HelpChoseLbl.MouseEnter += new EventHandler(this.label4_MouseEnter);
            this.HelpChoseLbl.MouseLeave += new EventHandler(this.label4_MouseLeave);
            // 
            // ServerLocLbl
            // 
            resources.ApplyResources(this.ServerLocLbl, "ServerLocLbl");
            this.ServerLocLbl.BackColor = Color.Transparent;
            this.ServerLocLbl.Cursor = Cursors.Hand;
            this.ServerLocLbl.FlatStyle = FlatStyle.Flat;
            this.ServerLocLbl.ForeColor = Color.White;
            this.ServerLocLbl.Name = "ServerLocLbl";
            this.ServerLocLbl.Click += new EventHandler(this.ServerLocLbl_Click);
            this.ServerLocLbl.MouseEnter += new EventHandler(this.label4_MouseEnter);
            this.ServerLocLbl.MouseLeave += new EventHandler(this.label4_MouseLeave);
            // 
            // IpAdress
            // 
            resources.ApplyResources(this.IpAdress, "IpAdress");
            this.IpAdress.BackColor = Color.Transparent;
            this.IpAdress.Cursor = Cursors.Default;
            this.IpAdress.FlatStyle = FlatStyle.Flat;
            this.IpAdress.ForeColor = Color.White;
            this.IpAdress.Name = "IpAdress";
            this.IpAdress.Click += new EventHandler(this.IpAdress_Click);
            this.IpAdress.MouseEnter += new EventHandler(this.label4_MouseEnter);
            this.IpAdress.MouseLeave += new EventHandler(this.label4_MouseLeave);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.BackColor = Color.Transparent;
            this.label5.Cursor = Cursors.Hand;
            this.label5.FlatStyle = FlatStyle.Flat;
            this.label5.ForeColor = Color.White;
            this.label5.Name = "label5";
            this.label5.Click += new EventHandler(this.label5_Click);
            this.label5.MouseEnter += new EventHandler(this.label4_MouseEnter);
            this.label5.MouseLeave += new EventHandler(this.label4_MouseLeave);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // vpnKillSearch
            // 
            this.vpnKillSearch.Tick += new EventHandler(this.vpnKillSearch_Tick);
            // 
            // IpLabelTxt
            // 
            resources.ApplyResources(this.IpLabelTxt, "IpLabelTxt");
            this.IpLabelTxt.BackColor = Color.Transparent;
            this.IpLabelTxt.Cursor = Cursors.Default;
            this.IpLabelTxt.FlatStyle = FlatStyle.Flat;
            this.IpLabelTxt.ForeColor = Color.FromArgb(244, 67, 54);
            this.IpLabelTxt.Name = "IpLabelTxt";
            // 
            // CountryLblTxt
            // 
            resources.ApplyResources(this.CountryLblTxt, "CountryLblTxt");
            this.CountryLblTxt.BackColor = Color.Transparent;
            this.CountryLblTxt.Cursor = Cursors.Arrow;
            this.CountryLblTxt.FlatStyle = FlatStyle.Flat;
            this.CountryLblTxt.ForeColor = Color.FromArgb(244, 67, 54);
            this.CountryLblTxt.Name = "CountryLblTxt";
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = Color.FromArgb(38, 50, 56);
            this.pictureBox1.Image = Properties.Resources.settings;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // CountryFlagPb
            // 
            this.CountryFlagPb.BackColor = Color.FromArgb(38, 50, 56);
            resources.ApplyResources(this.CountryFlagPb, "CountryFlagPb");
            this.CountryFlagPb.Name = "CountryFlagPb";
            this.CountryFlagPb.TabStop = false;
            // 
            // ServerFlagBP
            // 
            this.ServerFlagBP.BackColor = Color.FromArgb(38, 50, 56);
            resources.ApplyResources(this.ServerFlagBP, "ServerFlagBP");
            this.ServerFlagBP.Name = "ServerFlagBP";
            this.ServerFlagBP.TabStop = false;
            // 
            // Main
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Transparent;
            this.BackgroundImage = Properties.Resources.compte;
            this.Controls.Add(this.ServerFlagBP);
            this.Controls.Add(this.CountryFlagPb);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.CountryLblTxt);
            this.Controls.Add(this.IpLabelTxt);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.IpAdress);
            this.Controls.Add(this.ServerLocLbl);
            this.Controls.Add(this.HelpChoseLbl);
            this.Controls.Add(this.MenuBtn);
            this.Controls.Add(this.button3);
            this.DoubleBuffered = true;
            this.Name = "Main";
            this.Load += new EventHandler(this.Main_Load);
            this.VisibleChanged += new EventHandler(this.Main_VisibleChanged);
            this.Click += new EventHandler(this.Main_Click);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.CountryFlagPb)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ServerFlagBP)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
