using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using NortaNia.Properties;

namespace NortaNia
{
    /// <summary>
    /// A message shown in a coloured bar along the top of a control, removed after its time.
    /// </summary>
    public static class NotificationManager
    {
        public static void Show(Control parent, string message, Color color, int ms)
        {
            if (parent == null)
                return;
            if (parent.InvokeRequired)
            {
                parent.Invoke(new Action(() => Show(parent, message, color, ms)));
                return;
            }
            var bar = new Label
            {
                Name = "notification",
                Text = message,
                BackColor = color,
                ForeColor = Color.White,
                Dock = DockStyle.Top,
                Height = 40,
                TextAlign = ContentAlignment.MiddleCenter
            };
            parent.Controls.Add(bar);
            bar.BringToFront();
            var timer = new Timer { Interval = Math.Max(1, ms) };
            timer.Tick += (s, e) =>
            {
                timer.Dispose();
                parent.Controls.Remove(bar);
                bar.Dispose();
            };
            timer.Start();
        }
    }

    /// <summary>
    /// Covers a control with a blurred picture of itself, and takes the cover away again.
    /// </summary>
    public static class Screenshot
    {
        public static void Blur(Control control, Panel cover, int radius)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(new Action(() => Blur(control, cover, radius)));
                return;
            }
            var shot = new Bitmap(Math.Max(1, control.Width), Math.Max(1, control.Height));
            control.DrawToBitmap(shot, new Rectangle(Point.Empty, shot.Size));
            // Drawing it down and up again by the radius blurs it.
            var factor = Math.Max(2, radius * 2);
            var small = new Bitmap(Math.Max(1, shot.Width / factor), Math.Max(1, shot.Height / factor));
            using (var g = Graphics.FromImage(small))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBilinear;
                g.DrawImage(shot, new Rectangle(Point.Empty, small.Size));
            }
            using (var g = Graphics.FromImage(shot))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBilinear;
                g.DrawImage(small, new Rectangle(Point.Empty, shot.Size));
            }
            small.Dispose();
            foreach (Control child in cover.Controls)
                child.BackColor = Color.Transparent;
            cover.BackgroundImage = shot;
            cover.Bounds = new Rectangle(Point.Empty, control.Size);
            if (cover.Parent != control)
                control.Controls.Add(cover);
            cover.BringToFront();
        }

        public static void UnBlur(Panel cover)
        {
            if (cover == null || cover.Parent == null)
                return;
            var parent = cover.Parent;
            if (parent.InvokeRequired)
                parent.Invoke(new Action(() => parent.Controls.Remove(cover)));
            else
                parent.Controls.Remove(cover);
        }
    }
}

namespace NortaNia.Controls
{
    /// <summary>
    /// The waiting screen shown while a sign-in runs.
    /// </summary>
    public class Loading : UserControl
    {
        public Loading()
        {
            BackColor = Color.FromArgb(25, 118, 210);
            BackgroundImage = Resources.loading;
            BackgroundImageLayout = ImageLayout.Center;
            Controls.Add(new Label
            {
                Text = "Please wait...",
                ForeColor = Color.White,
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter
            });
        }
    }

    /// <summary>
    /// One row of the server list: flag, name, arrow to the cities, load bars, and the lock of a
    /// location that needs a paid plan.
    /// </summary>
    public class ListItem : UserControl
    {
        public PictureBox FlagPicture = new PictureBox { Location = new Point(6, 5), Size = new Size(32, 24), SizeMode = PictureBoxSizeMode.Zoom };
        public Label CountryNameLbl = new Label { Location = new Point(44, 0), Size = new Size(200, 34), TextAlign = ContentAlignment.MiddleLeft, Cursor = Cursors.Hand };
        public Label ArrowLbl = new Label { Location = new Point(296, 0), Size = new Size(30, 34), Text = ">", TextAlign = ContentAlignment.MiddleCenter, Visible = false };
        public Panel greenpnl = new Panel { Location = new Point(250, 20), Size = new Size(6, 8), BackColor = Color.Silver, Visible = false };
        public Panel limepnl = new Panel { Location = new Point(258, 16), Size = new Size(6, 12), BackColor = Color.Silver };
        public Panel yellowpnl = new Panel { Location = new Point(266, 12), Size = new Size(6, 16), BackColor = Color.Silver };
        public Panel redpnl = new Panel { Location = new Point(274, 8), Size = new Size(6, 20), BackColor = Color.Silver };
        public Panel ProPnl = new Panel { Location = new Point(250, 8), Size = new Size(36, 18), BackColor = Color.FromArgb(255, 160, 0), Visible = false };
        public PictureBox pictureBox1 = new PictureBox { Location = new Point(296, 5), Size = new Size(24, 24), Visible = false };

        public ListItem()
        {
            Size = new Size(326, 34);
            ProPnl.Controls.Add(new Label { Text = "PRO", Dock = DockStyle.Fill, ForeColor = Color.White, TextAlign = ContentAlignment.MiddleCenter });
            Controls.AddRange(new Control[] { FlagPicture, CountryNameLbl, ArrowLbl, greenpnl, limepnl, yellowpnl, redpnl, ProPnl, pictureBox1 });
        }
    }
}
