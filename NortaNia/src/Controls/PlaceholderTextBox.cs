using System;
using System.Drawing;
using System.Windows.Forms;

namespace RenroNor
{
    /// <summary>
    /// A text box that shows PlaceholderText, in PlaceHolderColor, while it is empty.
    /// </summary>
    public class PlaceholderTextBox : TextBox
    {
        private readonly Label _placeholder = new Label { AutoSize = false, Dock = DockStyle.Fill, BackColor = Color.Transparent };

        public PlaceholderTextBox()
        {
            Controls.Add(_placeholder);
            _placeholder.Click += (s, e) => Focus();
        }

        public string PlaceholderText
        {
            get { return _placeholder.Text; }
            set { _placeholder.Text = value; }
        }

        public Color PlaceHolderColor
        {
            get { return _placeholder.ForeColor; }
            set { _placeholder.ForeColor = value; }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            _placeholder.Visible = TextLength == 0;
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            _placeholder.Font = Font;
        }
    }
}
