using System.Drawing;
using System.Windows.Forms;

namespace NortaNia
{
    /// <summary>
    /// The menu Main opens from its menu button; it offers log out.
    /// </summary>
    public class Menu : UserControl
    {
        public Panel LogOutPnl = new Panel { Dock = DockStyle.Top, Height = 40, Cursor = Cursors.Hand };
        public Label label4 = new Label { Text = "Log out", Dock = DockStyle.Fill, ForeColor = Color.White, TextAlign = ContentAlignment.MiddleLeft };

        public Menu()
        {
            BackColor = Color.FromArgb(38, 50, 56);
            Dock = DockStyle.Fill;
            LogOutPnl.Controls.Add(label4);
            Controls.Add(LogOutPnl);
        }
    }
}
