/*
 * Provides shared WinForms helpers: window animation through the Win32 AnimateWindow call, screen
 * switching inside a panel named "panel2", per-user settings storage and encryption, and loading
 * flag images into picture boxes. Add and BackV2 share the static pnlUI, _previousPanelContent and
 * listUserControls, so Add must run before BackV2 can restore a screen. The panel is looked up
 * once and then cached in pnlUI unless Add is given a form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace NortaNia
{
    public static class Util
    {
        /// <summary>
        /// Eight direction bit sets, one per 45-degree sector of the angle passed to Animate.
        /// </summary>
        private static int[] dirmap = new int[] { 1, 5, 4, 6, 2, 10, 8, 9 };
        /// <summary>
        /// Indexed by the ordinal of Effect, so the order of the Effect members must match these
        /// entries.
        /// </summary>
        private static int[] effmap = new int[] { 0, 1 << 18, 1 << 4, 8 << 16 };

        public static List<UserControl> listUserControls = new List<UserControl>();

        public static UserControl _previousPanelContent;

        public enum Effect
        {
            Roll,
            Slide,
            Center,
            Blend
        }

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool AnimateWindow(IntPtr handle, int msec, int flags);

        public static void Animate(Control ctl, Effect effect, int msec, int angle)
        {
            // Flags are built by OR-ing the effect bits, a show or hide bit, and one direction
            // entry. A shown control is being hidden, so its angle is turned by 180. For example,
            // angle 90 on a shown control becomes 270, giving index 6 and the entry 8.
            int flags = effmap[(int)effect];
            if (ctl.Visible) { flags |= 1 << 16; angle += 180; }
            else
            {
                // Blend is accepted for a hidden control only when it is its own top-level window;
                // otherwise ArgumentException is thrown before any animation.
                if (ctl.TopLevelControl == ctl) flags |= 1 << 17;
                else if (effect == Effect.Blend) throw new ArgumentException();
            }
            // A negative angle keeps its sign under %, so it gives a negative index and throws
            // IndexOutOfRangeException.
            flags |= dirmap[(angle % 360) / 45];
            bool ok = AnimateWindow(ctl.Handle, msec, flags);
            if (!ok) throw new Exception("Animation failed");
            // Visible is flipped only after a successful animation, so it matches what the call
            // drew.
            ctl.Visible = !ctl.Visible;
        }

        private static Control pnlUI = null;

        public static void Back(UserControl ctrl)
        {
            ctrl.Hide();
            // Searches from the grandparent for "panel2", and [0] throws if none is found. The
            // screen to restore is whatever was stored in its Tag.
            var p = ctrl.Parent.Parent.Controls.Find("panel2", true)[0];
            if(p.Tag != null)
            {
                p.Controls.Add((UserControl)p.Tag);
                ((UserControl)p.Tag).Show();
            }
            
        }

        public static void BackV2(UserControl ctrl)
        {
            ctrl.Hide();

            if (pnlUI == null)
                pnlUI = ctrl.Parent.Controls.Find("panel2", true)[0];
            pnlUI.SuspendLayout();
            pnlUI.Controls.Clear();
            if (_previousPanelContent != null)
            {
                pnlUI.Controls.Add(_previousPanelContent);
                _previousPanelContent.Show();

                // Removes duplicate entries by Name, keeping the first of each group, since Add
                // appends every shown control.
                listUserControls = listUserControls
                                                .GroupBy(x => x.Name)
                                                .Select(y => y.FirstOrDefault())
                                                .ToList();
                listUserControls.Remove(ctrl);
                // The stored previous screen becomes the first control still listed, or else the
                // screen just restored, so repeated Back calls return there.
                _previousPanelContent = listUserControls.FirstOrDefault() ?? _previousPanelContent;
            }
            pnlUI.ResumeLayout(false);
        }

        public static void Add(UserControl ctrl, UserControl usr, Form frm = null)
        {
            // The whole change of screen runs on the UI thread that owns the window.
            Control owner = (Control)frm ?? ctrl;
            if (owner.InvokeRequired)
            {
                owner.Invoke(new Action(() => Add(ctrl, usr, frm)));
                return;
            }
            // Without a form, the panel found from ctrl's parent is cached. With a form, it is
            // looked up again each time, which replaces the cache.
            if (frm == null)
            {
                ctrl.Hide();

                if (pnlUI == null)
                    pnlUI = ctrl.Parent.Controls.Find("panel2", true)[0];
            }
            else
            {
                pnlUI = frm.Controls.Find("panel2", true)[0];
            }

            pnlUI.SuspendLayout();

            if (pnlUI.Controls.Count > 0)
            {
                // The first UserControl already in the panel is kept as the screen BackV2 will
                // restore. With an empty panel, the calling control is kept instead.
                _previousPanelContent = pnlUI.Controls.OfType<UserControl>().ToList()[0];
                pnlUI.Controls.Clear();
            }
            else
            {
                _previousPanelContent = ctrl;
                pnlUI.Controls.Clear();
            }
            // Appends even if usr is already listed; BackV2 removes duplicates later.
            listUserControls.Add(usr);
            if (pnlUI.InvokeRequired)
            {
                pnlUI.Invoke(new Action(
                    delegate
                    {
                        pnlUI.Controls.Add(usr);
                    }));
            }
            else
            {
                pnlUI.Controls.Add(usr);
            }


            pnlUI.ResumeLayout(false);
        }

        private static void SetConfigValue(string key, string value)
        {
            // Uses the per-user roaming and local configuration file, not the application's own
            // config.
            var configuration = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.PerUserRoamingAndLocal);

            if (configuration.AppSettings.Settings[key] == null)
            {
                configuration.AppSettings.Settings.Add(key, value);
            }
            else
            {
                configuration.AppSettings.Settings[key].Value = value;
            }
            configuration.Save(System.Configuration.ConfigurationSaveMode.Modified);
            // Refreshing drops the cached appSettings, so later reads see the saved value.
            System.Configuration.ConfigurationManager.RefreshSection("appSettings");
        }

        private static string GetConfigValue(string key)
        {
            System.Configuration.Configuration configuration = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.PerUserRoamingAndLocal);
            if (configuration.AppSettings.Settings[key] == null)
            {
                // A missing key returns an empty string instead of null.
                return "";
            }
            return configuration.AppSettings.Settings[key].Value;
        }

        public static void EncryptConfigSection(string sectionKey)
        {
            var configuration = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.PerUserRoamingAndLocal);


            System.Configuration.ConfigurationSection section = configuration.GetSection(sectionKey);

            // Skips missing, already protected and locked sections, so calling this twice does no
            // harm.
            if (section != null &&
                !section.SectionInformation.IsProtected &&
                !section.ElementInformation.IsLocked)
            {
                // This provider uses Windows DPAPI, so the file decrypts only under the same user
                // or machine.
                section.SectionInformation.ProtectSection("DataProtectionConfigurationProvider");
                // ForceSave makes the section be written even though no setting changed.
                section.SectionInformation.ForceSave = true;
                configuration.Save(System.Configuration.ConfigurationSaveMode.Full);

            }
        }

        public static void loadImage(string path, PictureBox pictureBox1)
        {
            using (var file = System.IO.File.OpenRead(path))
            using (var bmpTemp = new Bitmap(file))
            {
                // The image is stretched to the picture box size without keeping its aspect ratio.
                // It is copied into a new bitmap so the file and source bitmap can be closed.
                var scaled = new Bitmap(pictureBox1.Width, pictureBox1.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                using (var gr = Graphics.FromImage(scaled))
                    gr.DrawImage(bmpTemp, new Rectangle(Point.Empty, scaled.Size));
                pictureBox1.Image = scaled;
            }
        }
        public static string[] GetFileNames(string path)
        {
            string[] fileEntries = System.IO.Directory.GetFiles(path);
            for (int filters = 0; filters < fileEntries.Length; filters++)
            {
                // Overwrites each full path in place with its file name.
                fileEntries[filters] = System.IO.Path.GetFileName(fileEntries[filters]);
            }
            return fileEntries;
        }

        /// <summary>
        /// Built once, when the class is first used.
        /// </summary>
        public static string FlagsPath = BrivaTia.Helpers.HelperFunctions.AppPath + "\\flags";

        public static void InsertFlagIntoPB(string countrycode, PictureBox pb)
        {
            string[] filesFullPath = GetFileNames(FlagsPath);
            foreach (var item in filesFullPath)
            {
                // Comparison ignores case and uses the full file name, so countrycode must include
                // the extension. The load uses countrycode as given.
                if (item.ToLower() == countrycode.ToLower())
                {
                    Util.loadImage(FlagsPath + "\\" + countrycode, pb);
                    return;
                }
                // This check runs inside the loop, so an empty code loads the fallback only when
                // the folder has at least one file. With no match, the picture box is left
                // unchanged.
                if (countrycode.ToLower() == "")
                {
                    Util.loadImage(FlagsPath + "\\unkown.png", pb);
                    return;
                }
            }
            return;
        }
    }
}
