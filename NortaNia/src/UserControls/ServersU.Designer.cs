using NortaNia.Controls;

namespace NortaNia.UserControls
{
    partial class ServersU
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServersU));
            this.BackBtn = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.CityLabel = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.LoadPanel = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.CountryPanel = new MetroPanel();
            this.CityPanel = new MetroPanel();
            this.LoadPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // BackBtn
            // 
            this.BackBtn.BackColor = System.Drawing.Color.Transparent;
            this.BackBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BackBtn.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.BackBtn.FlatAppearance.BorderSize = 0;
            this.BackBtn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.BackBtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.BackBtn, "BackBtn");
            this.BackBtn.Name = "BackBtn";
            this.BackBtn.UseVisualStyleBackColor = false;
            this.BackBtn.Click += new System.EventHandler(this.BackBtn_Click);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(10)))), ((int)(((byte)(142)))), ((int)(((byte)(220)))));
            this.label1.Name = "label1";
            // 
            // CityLabel
            // 
            this.CityLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.CityLabel, "CityLabel");
            this.CityLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(10)))), ((int)(((byte)(142)))), ((int)(((byte)(220)))));
            this.CityLabel.Name = "CityLabel";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(22)))), ((int)(((byte)(101)))), ((int)(((byte)(163)))));
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // LoadPanel
            // 
            this.LoadPanel.BackgroundImage = global::NortaNia.Properties.Resources.loading;
            this.LoadPanel.Controls.Add(this.label2);
            resources.ApplyResources(this.LoadPanel, "LoadPanel");
            this.LoadPanel.Name = "LoadPanel";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Name = "label2";
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 10;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // CountryPanel
            // 
            resources.ApplyResources(this.CountryPanel, "CountryPanel");
            this.CountryPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(237)))), ((int)(((byte)(237)))));
            this.CountryPanel.HorizontalScrollbar = true;
            this.CountryPanel.HorizontalScrollbarBarColor = false;
            this.CountryPanel.HorizontalScrollbarHighlightOnWheel = false;
            this.CountryPanel.HorizontalScrollbarSize = 10;
            this.CountryPanel.Name = "CountryPanel";
            this.CountryPanel.Style = NortaNia.Controls.MetroColorStyle.Blue;
            this.CountryPanel.UseCustomBackColor = true;
            this.CountryPanel.VerticalScrollbar = true;
            this.CountryPanel.VerticalScrollbarBarColor = true;
            this.CountryPanel.VerticalScrollbarHighlightOnWheel = true;
            this.CountryPanel.VerticalScrollbarSize = 10;
            // 
            // CityPanel
            // 
            resources.ApplyResources(this.CityPanel, "CityPanel");
            this.CityPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(237)))), ((int)(((byte)(237)))));
            this.CityPanel.HorizontalScrollbar = true;
            this.CityPanel.HorizontalScrollbarBarColor = false;
            this.CityPanel.HorizontalScrollbarHighlightOnWheel = false;
            this.CityPanel.HorizontalScrollbarSize = 10;
            this.CityPanel.Name = "CityPanel";
            this.CityPanel.Style = NortaNia.Controls.MetroColorStyle.Blue;
            this.CityPanel.UseCustomBackColor = true;
            this.CityPanel.VerticalScrollbar = true;
            this.CityPanel.VerticalScrollbarBarColor = true;
            this.CityPanel.VerticalScrollbarHighlightOnWheel = true;
            this.CityPanel.VerticalScrollbarSize = 10;
            // 
            // ServersU
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(237)))), ((int)(((byte)(237)))));
            this.BackgroundImage = global::NortaNia.Properties.Resources.servers;
            this.Controls.Add(this.LoadPanel);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.CityLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.CountryPanel);
            this.Controls.Add(this.BackBtn);
            this.Controls.Add(this.CityPanel);
            this.DoubleBuffered = true;
            this.Name = "ServersU";
            this.Load += new System.EventHandler(this.ServersU_Load);
            this.LoadPanel.ResumeLayout(false);
            this.LoadPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button BackBtn;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label CityLabel;
        private MetroPanel CountryPanel;
        private System.Windows.Forms.Panel panel1;
        private MetroPanel CityPanel;
        private System.Windows.Forms.Panel LoadPanel;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label label2;
    }
}
