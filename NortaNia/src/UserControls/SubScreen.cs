using System.Drawing;
using System.Windows.Forms;

namespace NortaNia.UserControls
{
    /// <summary>
    /// A screen of the main window with a title and a back button to the screen before it.
    /// </summary>
    public class SubScreen : UserControl
    {
        public SubScreen(string title)
        {
            Size = new Size(376, 600);
            BackColor = Color.FromArgb(237, 237, 237);
            var back = new Button { Text = "<", Location = new Point(8, 8), Size = new Size(40, 40), FlatStyle = FlatStyle.Flat };
            back.Click += (s, e) => Util.BackV2(this);
            Controls.Add(back);
            Controls.Add(new Label { Text = title, Location = new Point(60, 14), Size = new Size(280, 28), Font = new Font(Font.FontFamily, 14), ForeColor = Color.FromArgb(10, 142, 220) });
        }
    }
}
