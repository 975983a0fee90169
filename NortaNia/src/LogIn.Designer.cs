namespace NortaNia {
    partial class LogIn {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogIn));
            this.ForgotPwdLbl = new System.Windows.Forms.Label();
            this.SignUpLbl = new System.Windows.Forms.Label();
            this.LogInLbl = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.RememberChb = new NortaNia.Controls.MetroCheckBox();
            this.PassWrdTxt = new RenroNor.PlaceholderTextBox();
            this.UserNameTxt = new RenroNor.PlaceholderTextBox();
            this.SuspendLayout();
            // 
            // ForgotPwdLbl
            // 
            resources.ApplyResources(this.ForgotPwdLbl, "ForgotPwdLbl");
            this.ForgotPwdLbl.BackColor = System.Drawing.Color.Transparent;
            this.ForgotPwdLbl.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ForgotPwdLbl.ForeColor = System.Drawing.Color.White;
            this.ForgotPwdLbl.Name = "ForgotPwdLbl";
            this.ForgotPwdLbl.Click += new System.EventHandler(this.ForgotPwdLbl_Click);
            this.ForgotPwdLbl.MouseEnter += new System.EventHandler(this.label1_MouseEnter);
            this.ForgotPwdLbl.MouseLeave += new System.EventHandler(this.label1_MouseLeave);
            // 
            // SignUpLbl
            // 
            resources.ApplyResources(this.SignUpLbl, "SignUpLbl");
            this.SignUpLbl.BackColor = System.Drawing.Color.Transparent;
            this.SignUpLbl.Cursor = System.Windows.Forms.Cursors.Hand;
            this.SignUpLbl.ForeColor = System.Drawing.Color.White;
            this.SignUpLbl.Name = "SignUpLbl";
            this.SignUpLbl.Click += new System.EventHandler(this.SignUpLbl_Click);
            this.SignUpLbl.MouseEnter += new System.EventHandler(this.label1_MouseEnter);
            this.SignUpLbl.MouseLeave += new System.EventHandler(this.label1_MouseLeave);
            // 
            // LogInLbl
            // 
            resources.ApplyResources(this.LogInLbl, "LogInLbl");
            this.LogInLbl.BackColor = System.Drawing.Color.Transparent;
            this.LogInLbl.Cursor = System.Windows.Forms.Cursors.Hand;
            this.LogInLbl.ForeColor = System.Drawing.Color.White;
            this.LogInLbl.Name = "LogInLbl";
            this.LogInLbl.Click += new System.EventHandler(this.LogInLbl_Click);
            this.LogInLbl.MouseEnter += new System.EventHandler(this.LogInLbl_MouseEnter);
            this.LogInLbl.MouseLeave += new System.EventHandler(this.LogInLbl_MouseLeave);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Name = "label1";
            // 
            // RememberChb
            // 
            resources.ApplyResources(this.RememberChb, "RememberChb");
            this.RememberChb.BackColor = System.Drawing.Color.Transparent;
            this.RememberChb.FillColor = System.Drawing.Color.FromArgb(101, 180, 39);
            this.RememberChb.ForeColor = System.Drawing.Color.White;
            this.RememberChb.IsRight = false;
            this.RememberChb.Name = "RememberChb";
            this.RememberChb.Theme = NortaNia.Controls.MetroThemeStyle.Dark;
            this.RememberChb.UseCustomBackColor = true;
            this.RememberChb.UseCustomForeColor = true;
            this.RememberChb.UseSelectable = true;
            this.RememberChb.UseVisualStyleBackColor = false;
            // 
            // PassWrdTxt
            // 
            this.PassWrdTxt.AcceptsReturn = true;
            this.PassWrdTxt.AcceptsTab = true;
            resources.ApplyResources(this.PassWrdTxt, "PassWrdTxt");
            this.PassWrdTxt.BackColor = System.Drawing.Color.FromArgb(25, 118, 210);
            this.PassWrdTxt.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.PassWrdTxt.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.PassWrdTxt.ForeColor = System.Drawing.Color.White;
            this.PassWrdTxt.Name = "PassWrdTxt";
            this.PassWrdTxt.PlaceHolderColor = System.Drawing.Color.White;
            this.PassWrdTxt.PlaceholderText = "Password";
            this.PassWrdTxt.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.UserNameTxt_KeyPress);
            // 
            // UserNameTxt
            // 
            this.UserNameTxt.AcceptsReturn = true;
            this.UserNameTxt.AcceptsTab = true;
            resources.ApplyResources(this.UserNameTxt, "UserNameTxt");
            this.UserNameTxt.BackColor = System.Drawing.Color.FromArgb(25, 118, 210);
            this.UserNameTxt.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.UserNameTxt.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.UserNameTxt.ForeColor = System.Drawing.Color.White;
            this.UserNameTxt.Name = "UserNameTxt";
            this.UserNameTxt.PlaceHolderColor = System.Drawing.Color.White;
            this.UserNameTxt.PlaceholderText = "Username";
            this.UserNameTxt.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.UserNameTxt_KeyPress);
            // 
            // LogIn
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = NortaNia.Properties.Resources.login;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.RememberChb);
            this.Controls.Add(this.LogInLbl);
            this.Controls.Add(this.SignUpLbl);
            this.Controls.Add(this.ForgotPwdLbl);
            this.Controls.Add(this.PassWrdTxt);
            this.Controls.Add(this.UserNameTxt);
            this.Name = "LogIn";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private RenroNor.PlaceholderTextBox UserNameTxt;
        private RenroNor.PlaceholderTextBox PassWrdTxt;
        private System.Windows.Forms.Label ForgotPwdLbl;
        private System.Windows.Forms.Label SignUpLbl;
        private System.Windows.Forms.Label LogInLbl;
        private NortaNia.Controls.MetroCheckBox RememberChb;
        private System.Windows.Forms.Label label1;
    }
}
