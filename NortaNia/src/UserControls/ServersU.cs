/*
 * Builds a scrollable server picker on the first timer tick after load and writes the chosen
 * server into the static UserClient fields. The tick fills CountryPanel with an automatic row, one
 * row per entry of UserClient.Servers, and ten locked upgrade rows when the product total is zero.
 * Clicking a country name either opens CityPanel filled with that server's cities or, for a single
 * city, selects it at once. Selection sets country, ip, key, countryCode and certificate on
 * UserClient, then calls Util.BackV2. The onCityPnl flag and each row's Tag carry state between
 * the list-building and click handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NortaNia.Forms;
using NortaNia.Classes;
using NortaNia.Properties;
using NortaNia.Controls;
using System.Drawing;

namespace NortaNia.UserControls
{
    public partial class ServersU : UserControl
    {
        /// <summary>
        /// Returns the instance stored by timer1_Tick once the list is built; it stays null until
        /// then.
        /// </summary>
        public ServersU ServerUC
        {
            get
            {
                return serverUC;
            }

            set
            {
                serverUC = value;
            }
        }

        private ServersU serverUC;
        /// <summary>
        /// Maps flag image file names, read later from the flags folder, to display names; used
        /// only for the locked rows, and Add throws if a key repeats.
        /// </summary>
        Dictionary<string, string> countries = new Dictionary<string, string>();
        Random rnd = new Random();
        /// <summary>
        /// Holds the base extended style from the first read so it can be restored; -1 means it has
        /// not been captured yet.
        /// </summary>
        int originalExStyle = -1;
        bool enableFormLevelDoubleBuffering = true;
        /// <summary>
        /// When enabled, ORs in WS_EX_COMPOSITED (0x02000000), so Windows paints the control and
        /// its children double-buffered; the value is read when the handle is created.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                if (originalExStyle == -1)
                    originalExStyle = base.CreateParams.ExStyle;

                CreateParams createParams = base.CreateParams;
                if (enableFormLevelDoubleBuffering)
                    createParams.ExStyle |= 0x02000000;
                else
                    createParams.ExStyle = originalExStyle;

                return createParams;
            }
        }

        /// <summary>
        /// Only clears the flag; the original style applies the next time CreateParams is read,
        /// such as when the handle is recreated.
        /// </summary>
        public void TurnOffFormLevelDoubleBuffering()
        {
            enableFormLevelDoubleBuffering = false;
        }

        public ServersU()
        {
            InitializeComponent();

            // This static setting turns off the cross-thread access check for every control in the
            // process, not just this one.
            CheckForIllegalCrossThreadCalls = false;
            // Keys are joined to "flags\\" in timer1_Tick to load the image, so each must match a
            // file name there.
            countries.Add("US.png", "United States");
            countries.Add("FR.png", "France");
            countries.Add("GB.png", "United Kingdom");
            countries.Add("DK.png", "Denmark");
            countries.Add("CH.png", "Switzerland");
            countries.Add("CA.png", "Canada");
            countries.Add("_england.png", "England");
            countries.Add("DE.png", "Germany");
            countries.Add("AU.png", "Australia ");
            countries.Add("BE.png", "Belgium");
        }


        #region EVENT - GENERAL

        /// <summary>
        /// True while CityPanel is shown; BackBtn_Click reads it to choose between returning to the
        /// countries and leaving the page.
        /// </summary>
        bool onCityPnl;
        /// <summary>
        /// Sender is a row's name label, so its Parent is the ListItem whose Tag holds the server
        /// record stored by timer1_Tick.
        /// </summary>
        void ArrowLbl_Click(object sender, EventArgs e)
        {
            Label listitemP = sender as Label;
            dynamic server = listitemP.Parent.Tag;
            dynamic cities = (object[])server["cities"];
            if (cities.Length > 1)
            {
                label1.Visible = false;
                CityLabel.Visible = true;
                onCityPnl = true;

                // Clears rows and the footer from an earlier visit so city rows don't pile up; the
                // footer is found by its name.
                CityPanel.Controls.OfType<ListItem>().ToList().ForEach(list => CityPanel.Controls.Remove(list));
                CityPanel.Controls.RemoveByKey("footrpnl");
                CityPanel.BringToFront();
                CountryPanel.SendToBack();
                int i = 0;
                foreach (var city in cities)
                {
                    ListItem l = new ListItem();
                    l.BackColor = Color.FromArgb(237, 237, 237);
                    l.ArrowLbl.BringToFront();
                    // Rows are stacked 34 pixels apart from y = 0, so the third city sits at y =
                    // 68.
                    l.Location = new Point(14, i);

                    l.Name = "listItem12";
                    Dictionary<string, dynamic> citydic = city as Dictionary<string, dynamic>;
                    l.CountryNameLbl.Text = citydic["city"];
                    l.FlagPicture.Image = ((ListItem)listitemP.Parent).FlagPicture.Image;
                    CityPanel.Controls.Add(l);

                    l.greenpnl.Visible = true;
                    // The ranges share their edges and later blocks overwrite earlier ones: load
                    // 50 ends with three yellow bars, load 30 with two lime bars, and a value
                    // outside 0–100 leaves greenpnl at its default color.
                    int load = Convert.ToInt32(citydic["load"]);
                    if (load >= 0 && load <= 25)
                        l.greenpnl.BackColor = Color.FromArgb(44, 208, 0);
                    if (load >= 25 && load <= 50)
                    {
                        l.greenpnl.BackColor = Color.FromArgb(174, 255, 0);
                        l.limepnl.BackColor = Color.FromArgb(174, 255, 0);
                    }
                    if (load >= 50 && load <= 75)
                    {
                        l.greenpnl.BackColor = Color.FromArgb(255, 228, 0);
                        l.limepnl.BackColor = Color.FromArgb(255, 228, 0);
                        l.yellowpnl.BackColor = Color.FromArgb(255, 228, 0);
                    }
                    if (load >= 75 && load <= 100)
                    {
                        l.greenpnl.BackColor = Color.FromArgb(255, 0, 0);
                        l.limepnl.BackColor = Color.FromArgb(255, 0, 0);
                        l.yellowpnl.BackColor = Color.FromArgb(255, 0, 0);
                        l.redpnl.BackColor = Color.FromArgb(255, 0, 0);
                    }

                    // Stores the name as country label text, a dash and the city, then brings the
                    // country list forward again before leaving.
                    l.CountryNameLbl.Click += (ss, ee) =>
                    {
                        UserClient.country = listitemP.Text + "-" + citydic["city"];
                        UserClient.ip = citydic["domain"];
                        UserClient.key = citydic["key"];
                        UserClient.countryCode = server["flag"];
                        UserClient.certificate = citydic["certificate"];
                        CountryPanel.BringToFront();
                        CityPanel.SendToBack();
                        Util.BackV2(this);
                    };

                    i += 34;
                }

                // A 10-pixel strip under the last row gives bottom padding inside the scroll area;
                // its name lets the next visit remove it.
                Panel footr = new Panel();
                footr.Name = "footrpnl";
                footr.BackColor = Color.FromArgb(237, 237, 237);
                footr.Size = new Size(326, 10);
                footr.Location = new Point(14, i);
                CityPanel.Controls.Add(footr);
            }
            else
            {
                // With one city, it is chosen without showing CityPanel; this branch expects the
                // cities array to hold at least one entry.
                Dictionary<string, dynamic> city = cities[0] as Dictionary<string, dynamic>;
                UserClient.country = listitemP.Text + "-" + city["city"];
                UserClient.countryCode = server["flag"];
                UserClient.ip = city["domain"];
                UserClient.key = city["key"];
                UserClient.certificate = city["certificate"];
                Util.BackV2(this);
            }
        }

        /// <summary>
        /// From the city view this only switches back to the countries; otherwise it leaves the
        /// page through Util.BackV2.
        /// </summary>
        private void BackBtn_Click(object sender, EventArgs e)
        {
            if (onCityPnl)
            {
                onCityPnl = false;
                label1.Visible = true;
                CityLabel.Visible = false;
                CountryPanel.BringToFront();
                CityPanel.SendToBack();
            }
            else
                Util.BackV2(this);
        }
        #endregion

        #region PAGELOAD
        /// <summary>
        /// The timer is already enabled by the designer with a 10 ms interval, so the list is built
        /// on a tick while LoadPanel stays visible.
        /// </summary>
        private void ServersU_Load(object sender, EventArgs e)
        {
            Invoke(new MethodInvoker(() =>
            {
                timer1.Start();
            }));
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Builds the whole country list in one pass and stops the timer at the end, so this runs
        /// once per load.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            int i = 0;
            // The first row is the automatic choice, with the earth flag and all four load bars
            // hidden.
            ListItem l = new ListItem();
            l.BackColor = Color.FromArgb(237, 237, 237);
            l.Location = new Point(14, i);

            l.Name = "listItem";
            l.CountryNameLbl.Text = Resources.Automatique;
            Util.InsertFlagIntoPB("earth.png", l.FlagPicture);
            l.greenpnl.Visible = false;
            l.limepnl.Visible = false;
            l.yellowpnl.Visible = false;
            l.redpnl.Visible = false;
            l.CountryNameLbl.Click += (ss, ee) =>
            {
                // Picks a random server with the shared rnd and a random city with a new Random,
                // then reuses BackBtn_Click to leave.
                dynamic server = UserClient.Servers[rnd.Next(0, UserClient.Servers.Length)];
                dynamic city = server["cities"][new Random().Next(0, server["cities"].Length)];
                UserClient.country = server["name"] + "-" + city["city"];
                UserClient.ip = city["domain"];
                UserClient.countryCode = server["flag"];
                UserClient.key = city["key"];
                UserClient.certificate = city["certificate"];
                BackBtn_Click(null, null);
            };
            CountryPanel.Controls.Add(l);
            i += 34;
            foreach (var server in UserClient.Servers)
            {
                ListItem list = new ListItem();
                list.BackColor = Color.FromArgb(237, 237, 237);
                list.Location = new Point(14, i);

                list.Name = "listItem13";
                list.CountryNameLbl.Text = server["name"];
                Util.InsertFlagIntoPB(server["flag"], list.FlagPicture);

                // Servers with several cities show the arrow and no load bars; a single-city
                // server shows that city's load instead.
                if (server["cities"].Length > 1)
                {
                    list.ArrowLbl.BringToFront();
                    list.ArrowLbl.Visible = true;
                }
                else
                {
                    list.greenpnl.Visible = true;
                    var city = server["cities"][0];
                    int load = Convert.ToInt32(city["load"]);
                    if (load >= 0 && load <= 25)
                        list.greenpnl.BackColor = Color.FromArgb(44, 208, 0);
                    if (load >= 25 && load <= 50)
                    {
                        list.greenpnl.BackColor = Color.FromArgb(174, 255, 0);
                        list.limepnl.BackColor = Color.FromArgb(174, 255, 0);
                    }
                    if (load >= 50 && load <= 75)
                    {
                        list.greenpnl.BackColor = Color.FromArgb(255, 228, 0);
                        list.limepnl.BackColor = Color.FromArgb(255, 228, 0);
                        list.yellowpnl.BackColor = Color.FromArgb(255, 228, 0);
                    }
                    if (load >= 75 && load <= 100)
                    {
                        list.greenpnl.BackColor = Color.FromArgb(255, 0, 0);
                        list.limepnl.BackColor = Color.FromArgb(255, 0, 0);
                        list.yellowpnl.BackColor = Color.FromArgb(255, 0, 0);
                        list.redpnl.BackColor = Color.FromArgb(255, 0, 0);
                    }
                }
                // ArrowLbl_Click reads this Tag back through the label's Parent.
                list.Tag = server; //pour envoyer la liste des pays et villes correspondantes en parametre

                CountryPanel.Controls.Add(list);
                // The handler goes on the name label, which is why ArrowLbl_Click casts sender to
                // Label.
                list.CountryNameLbl.Click += ArrowLbl_Click;
                i += 34;
            }

            // With a zero product total, ten locked country rows follow the real servers.
            if (UserClient.product.Total == 0)
            {
                Random rand = new Random();
                // Sorting on random keys and rebuilding the dictionary shuffles it; Keys and
                // Values are then read by the same index j, so the flag and the name stay paired.
                countries = countries.OrderBy(x => rand.Next()).ToDictionary(item => item.Key, item => item.Value);
                // The fixed count of 10 matches the ten entries added in the constructor.
                for (int j = 0; j < 10; j++)
                {
                    ListItem list = new ListItem();
                    list.BackColor = Color.FromArgb(237, 237, 237);
                    list.Location = new Point(14, i);

                    list.Name = "listItem13";
                    list.CountryNameLbl.Text = countries.Values.ToList()[j];
                    list.ProPnl.Visible = true;
                    list.greenpnl.Visible = false;
                    list.limepnl.Visible = false;
                    list.yellowpnl.Visible = false;
                    list.redpnl.Visible = false;
                    list.pictureBox1.Visible = true;
                    list.CountryNameLbl.Click += (ss, ee) =>
                    {
                        // Blurs the control behind an added overlay panel, asks about upgrading,
                        // opens the site's orders page on Yes, and removes the blur either way.
                        Panel pnl = new Panel();
                        Invoke(new System.Action(() =>
                        {
                            Controls.Add(pnl);
                        }));
                        Screenshot.Blur(this, pnl, 2);
                        DialogResult choice = MetroMessageBox.Show(this, Resources.UpMsgSer, "UPGRADE", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, 120, false);
                        if (choice == DialogResult.Yes)
                        {
                            System.Diagnostics.Process.Start(Settings.Default.SiteUrl + "member/orders");
                            Screenshot.UnBlur(pnl);
                        }
                        else
                        {
                            Screenshot.UnBlur(pnl);
                        }
                    };
                    Util.loadImage("flags\\" + countries.Keys.ToList()[j], list.FlagPicture);
                    CountryPanel.Controls.Add(list);
                    i += 34;
                }

            }

            // Same bottom padding strip as in the city list, placed after the last row.
            Panel p = new Panel();
            p.BackColor = Color.FromArgb(237, 237, 237);
            p.Size = new Size(326, 10);
            p.Location = new Point(14, i);
            CountryPanel.Controls.Add(p);
            // Marks the page as loaded, stores this instance for ServerUC, hides the loading
            // overlay and stops the timer so the list is not built again.
            Main.loaded = true;
            serverUC = this;
            LoadPanel.Visible = false;
            timer1.Stop();
        }
        #endregion
    }
}
