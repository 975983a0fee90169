using System.Drawing;
using System.Windows.Forms;
using NortaNia.Classes;

namespace NortaNia.UserControls
{
    /// <summary>
    /// Shows the signed-in user and plan.
    /// </summary>
    public class Account : UserControl
    {
        public Account()
        {
            Size = new Size(376, 600);
            BackColor = Color.FromArgb(237, 237, 237);
            var back = new Button { Text = "<", Location = new Point(8, 8), Size = new Size(40, 40), FlatStyle = FlatStyle.Flat };
            back.Click += (s, e) => Util.BackV2(this);
            Controls.Add(back);
            Controls.Add(new Label { Text = "Account", Location = new Point(60, 14), Size = new Size(280, 28), Font = new Font(Font.FontFamily, 14), ForeColor = Color.FromArgb(10, 142, 220) });

            var product = UserClient.product;
            var plan = string.IsNullOrEmpty(product.Name)
                ? "Free"
                : string.Format("{0} ({1:d} to {2:d})", product.Name, product.StartDate, product.EndDate);
            var top = 70;
            foreach (var line in new[] { "User: " + UserClient.Username, "E-mail: " + UserClient.Email, "Plan: " + plan })
            {
                Controls.Add(new Label { Name = line.Split(':')[0], Text = line, Location = new Point(20, top), Size = new Size(336, 24) });
                top += 30;
            }
        }
    }
}
