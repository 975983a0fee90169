/*
 * Signs a user in from a Windows Forms user control. The constructor fills the fields from saved
 * user settings; hover handlers style the link-like labels; two labels open web pages built from
 * the site address. The login click captures the field values on the UI thread and starts a
 * background thread. That thread shows a Loading overlay through Invoke, checks connectivity,
 * calls UserClient.Login and branches on the integer it returns. On 1 it saves settings, writes a
 * credentials file and switches to Main; the other handled codes hide the overlay and show a red
 * notification.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;

using System.Threading;
using System.Diagnostics;

using NortaNia.Classes;
using NortaNia.Controls;
using NortaNia.Properties;

namespace NortaNia {
    public partial class LogIn:UserControl {
        public LogIn() {
            
            InitializeComponent();
            UserNameTxt.PlaceholderText = NortaNia.Properties.Resources.UserNameTxt_PlaceholderText;

            CheckForIllegalCrossThreadCalls = false;

            // PasswordBox holds a value only if "remember" was checked at the last successful
            // login; otherwise it was saved as an empty string.
            UserNameTxt.Text = Settings.Default.UsernameBox;
            PassWrdTxt.Text = Settings.Default.PasswordBox;
            RememberChb.Checked = Settings.Default.RememberMe;
        }

        /// <summary>
        /// Shared by ForgotPwdLbl and SignUpLbl, so it works on sender, which must be a Label. The
        /// Font(font, style) constructor replaces the whole style, which is why leaving sets
        /// Regular rather than removing one flag.
        /// </summary>
        private void label1_MouseEnter(object sender,EventArgs e) {
            Label lbl = (Label)sender;
            lbl.Font = new Font(lbl.Font,FontStyle.Underline);
        }

        private void label1_MouseLeave(object sender,EventArgs e) {
            Label lbl = (Label)sender;
            lbl.Font = new Font(lbl.Font,FontStyle.Regular);
        }

        /// <summary>
        /// LogInLbl signals hover by colour instead of underline; leaving restores White, the
        /// colour the designer sets.
        /// </summary>
        private void LogInLbl_MouseEnter(object sender, EventArgs e) {
            LogInLbl.ForeColor = Color.FromArgb(1,87,155);
        }

        private void LogInLbl_MouseLeave(object sender, EventArgs e) {
            this.LogInLbl.ForeColor = Color.White;
        }

        private void ForgotPwdLbl_Click(object sender,EventArgs e) {
            // The path is appended directly, so SiteUrl must end with '/' for the address to come
            // out right.
            Process.Start(Settings.Default.SiteUrl + "password/reset");
        }

        private void SignUpLbl_Click(object sender,EventArgs e) {
            Process.Start(Settings.Default.SiteUrl + "order");
        }

        private void BackBtn_Click(object sender,EventArgs e) {
            Util.BackV2(this);
        }

        private void LogInLbl_Click(object sender,EventArgs ee) {

            // Captured on the UI thread for the worker to use as the notification host; it needs
            // the control to sit at least two levels deep, or Parent.Parent is null.
            Control par = this.Parent.Parent;
            // The fields are read here, on the UI thread; the worker below touches controls only
            // through Invoke.
            string userName = UserNameTxt.Text, password = PassWrdTxt.Text;
            bool remember = RememberChb.Checked;

            // If either field is empty the worker ends at once with no message; only the Enter-key
            // path reports empty fields.
            Thread thrd = new Thread(new ThreadStart(() => {
                if (userName != "" && password != "") {
                    // Invoke waits for the delegate to finish, so loading is set before any later
                    // branch hides it.
                    Loading loading = null;
                    this.Parent.Invoke(new Action(() => {
                        loading = new Loading();
                        this.Parent.Controls.Add(loading);
                        loading.Dock = DockStyle.Fill;
                        loading.BringToFront();
                        loading.Show();
                    }));


                    UserClient cl = new UserClient();



                    // The probe blocks only this worker thread, so the overlay stays responsive
                    // meanwhile.
                    if (CheckForInternetConnection()) {
                        int result = cl.Login(userName,password);
                        if (result == 1) {
                            Settings.Default.UsernameBox = userName;
                            // The password is kept for the next start only when the user asks
                            // to be remembered.
                            Settings.Default.PasswordBox = remember ? password : "";
                            Settings.Default.RememberMe = remember;
                            Settings.Default.IsLogined = true;
                            Settings.Default.Save();
                            // The session's OpenVPN credentials file (--auth-user-pass).
                            StreamWriter sw = new StreamWriter(Application.UserAppDataPath + @"\data\acc.tmp");
                            sw.WriteLine(Settings.Default.UsernameBox);
                            sw.WriteLine(password);
                            sw.Close();
                            this.Invoke(new Action(() => {
                                // Util.listUserControls is cleared before Main is added.
                                Util.listUserControls.Clear();
                                Util.Add(this,new Main(),null);
                            }));
                        }
                        if (result == 0)
                        {
                            this.Invoke(new Action(() => { loading.Hide(); loading.SendToBack(); }));
                            this.Invoke(new Action(() => { NotificationManager.Show(par, Properties.Resources.WrongInfo, Color.Red, 3000); }));
                        }
                        if (result == -1)
                        {
                            this.Invoke(new Action(() => { loading.Hide(); loading.SendToBack(); }));
                            this.Invoke(new Action(() => { NotificationManager.Show(par, Properties.Resources.TryAgain, Color.Red, 3000); }));

                        }
                        if (result == 2)
                        {
                            this.Invoke(new Action(() => { loading.Hide(); loading.SendToBack(); }));
                            this.Invoke(new Action(() => { NotificationManager.Show(par, Properties.Resources.NotConfirmed, Color.Red, 3000); }));

                        }
                        if (result == 3)
                        {
                            this.Invoke(new Action(() => { loading.Hide(); loading.SendToBack(); }));
                            this.Invoke(new Action(() => { NotificationManager.Show(par, Properties.Resources.IsPending, Color.Red, 3000); }));

                        }
                        if (result == 4)
                        {
                            this.Invoke(new Action(() => { loading.Hide(); loading.SendToBack(); }));
                            this.Invoke(new Action(() => { NotificationManager.Show(par, Properties.Resources.IsSuspended, Color.Red, 3000); }));

                        }
                        if (result == 5)
                        {
                            this.Invoke(new Action(() => { loading.Hide(); loading.SendToBack(); }));
                            this.Invoke(new Action(() => { NotificationManager.Show(par, Properties.Resources.IsTerminated, Color.Red, 3000); }));
                            return;
                        }

                    } else {
                        this.Invoke(new Action(() => { loading.Hide(); loading.SendToBack(); }));
                        this.Invoke(new Action(() => { NotificationManager.Show(par, Properties.Resources.CeckCon, Color.Red, 3000); }));

                    }


                }
            }));
            // A background thread does not keep the process alive if the window closes mid-login.
            thrd.IsBackground = true;
            thrd.Start();
            
        }


        /// <summary>
        /// Succeeds once the response stream opens; any exception (DNS, timeout, HTTP error) yields
        /// false. The call is synchronous.
        /// </summary>
        public static bool CheckForInternetConnection() {
            try {
                using(WebClient client = new WebClient()) {
                    using(client.OpenRead("http://www.google.com")) {
                        return true;
                    }
                }
            } catch {
                return false;
            }
        }

        /// <summary>
        /// Both text boxes use this handler, so Enter in either one triggers login. LogInLbl_Click
        /// ignores its arguments, so passing nulls is fine; empty fields instead show FillInfo on
        /// Parent for four seconds.
        /// </summary>
        private void UserNameTxt_KeyPress(object sender, KeyPressEventArgs e) {
            if (e.KeyChar=='\r') {
                if (UserNameTxt.Text!="" && PassWrdTxt.Text!="") {
                    LogInLbl_Click(null,null);
                } else {
                    NotificationManager.Show(this.Parent,Properties.Resources.FillInfo,Color.Red,4000);
                }
            }
        }
    }
}
