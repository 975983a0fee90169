using System.Drawing;
using System.Windows.Forms;

namespace NortaNia.Forms
{
    public static class MetroMessageBox
    {
        /// <summary>
        /// Asks the question in a message box over the owner; height and the last flag only styled
        /// the original themed box.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string text, string title, MessageBoxButtons buttons,
            MessageBoxIcon icon, int height, bool useStyle)
        {
            return MessageBox.Show(owner, text, title, buttons, icon);
        }
    }

    /// <summary>
    /// Tells that the kill switch stopped the traffic after the tunnel dropped.
    /// </summary>
    public class KillSwitchFrm : Form
    {
        public KillSwitchFrm(string title, string message, Main main)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(340, 140);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(250, 100), Size = new Size(80, 28) };
            Controls.Add(new Label { Text = message, Location = new Point(12, 12), Size = new Size(316, 80) });
            Controls.Add(ok);
            AcceptButton = ok;
            Owner = main.FindForm();
        }
    }
}
