/*
 * Builds the account screen when created: three labels for user, e-mail and plan, stacked 30
 * pixels apart from y 70 and filled once from UserClient's static fields.
 */
using System.Drawing;
using System.Windows.Forms;
using NortaNia.Classes;

namespace NortaNia.UserControls
{
    /// <summary>
    /// Shows the signed-in user and plan.
    /// </summary>
    public class Account : SubScreen
    {
        public Account()
            : base("Account")
        {
            var product = UserClient.product;
            var plan = string.IsNullOrEmpty(product.Name)
                ? "Free"
                : string.Format("{0} ({1:d} to {2:d})", product.Name, product.StartDate, product.EndDate);
            var top = 70;
            foreach (var line in new[] { "User: " + UserClient.Username, "E-mail: " + UserClient.Email, "Plan: " + plan })
            {
                // Each label's Name is its text up to the first colon: User, E-mail or Plan.
                Controls.Add(new Label { Name = line.Split(':')[0], Text = line, Location = new Point(20, top), Size = new Size(336, 24) });
                top += 30;
            }
        }
    }
}
