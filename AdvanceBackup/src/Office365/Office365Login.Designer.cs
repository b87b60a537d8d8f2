namespace AdvanceBackup.Office365
{
    partial class Office365Login
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public event System.EventHandler<IDComponent.Utility.Util.StatusEventArgs> StopServicePolling;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lnkImpersonationHelp = new System.Windows.Forms.LinkLabel();
            this.pictLoginClose = new System.Windows.Forms.PictureBox();
            this.lblTitleOffice365 = new System.Windows.Forms.Label();
            this.LBLPASSWORD = new System.Windows.Forms.Label();
            this.lblMessage = new System.Windows.Forms.Label();
            this.LBLUSERNAME = new System.Windows.Forms.Label();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.pnlConnecting = new System.Windows.Forms.FlowLayoutPanel();
            this.lblConnecting_Lgn = new System.Windows.Forms.Label();
            this.pictConnecting = new System.Windows.Forms.PictureBox();
            this.btnOffice365Login = new UserControls.CustomButton();
            this.lblExample = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictLoginClose)).BeginInit();
            this.pnlConnecting.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictConnecting)).BeginInit();
            this.SuspendLayout();
            // 
            // lnkImpersonationHelp
            // 
            this.lnkImpersonationHelp.AutoSize = true;
            this.lnkImpersonationHelp.BackColor = System.Drawing.Color.Transparent;
            this.lnkImpersonationHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lnkImpersonationHelp.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.lnkImpersonationHelp.Location = new System.Drawing.Point(17, 208);
            this.lnkImpersonationHelp.Name = "lnkImpersonationHelp";
            this.lnkImpersonationHelp.Size = new System.Drawing.Size(200, 15);
            this.lnkImpersonationHelp.TabIndex = 3;
            this.lnkImpersonationHelp.TabStop = true;
            this.lnkImpersonationHelp.Text = "How to grant impersonation rights?";
            this.lnkImpersonationHelp.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lnkImpersonationHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkImpersonationHelp_LinkClicked);
            // 
            // pictLoginClose
            // 
            this.pictLoginClose.Image = global::AdvanceBackup.Properties.Resources.ide_pic_Close;
            this.pictLoginClose.Location = new System.Drawing.Point(348, 12);
            this.pictLoginClose.Name = "pictLoginClose";
            this.pictLoginClose.Size = new System.Drawing.Size(9, 11);
            this.pictLoginClose.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictLoginClose.TabIndex = 112;
            this.pictLoginClose.TabStop = false;
            this.pictLoginClose.Click += new System.EventHandler(this.pictLoginClose_Click);
            // 
            // lblTitleOffice365
            // 
            this.lblTitleOffice365.AutoSize = true;
            this.lblTitleOffice365.BackColor = System.Drawing.Color.Transparent;
            this.lblTitleOffice365.Font = new System.Drawing.Font("Arial", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblTitleOffice365.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.lblTitleOffice365.Location = new System.Drawing.Point(17, 15);
            this.lblTitleOffice365.Name = "lblTitleOffice365";
            this.lblTitleOffice365.Size = new System.Drawing.Size(132, 19);
            this.lblTitleOffice365.TabIndex = 110;
            this.lblTitleOffice365.Text = "Office 365 Login";
            // 
            // LBLPASSWORD
            // 
            this.LBLPASSWORD.AutoSize = true;
            this.LBLPASSWORD.BackColor = System.Drawing.Color.Transparent;
            this.LBLPASSWORD.Location = new System.Drawing.Point(17, 172);
            this.LBLPASSWORD.Name = "LBLPASSWORD";
            this.LBLPASSWORD.Size = new System.Drawing.Size(63, 15);
            this.LBLPASSWORD.TabIndex = 113;
            this.LBLPASSWORD.Text = "Password";
            // 
            // lblMessage
            // 
            this.lblMessage.BackColor = System.Drawing.Color.Transparent;
            this.lblMessage.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblMessage.Location = new System.Drawing.Point(17, 66);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(310, 36);
            this.lblMessage.TabIndex = 114;
            this.lblMessage.Text = "Enter global administrator username and password with impersonation rights";
            // 
            // LBLUSERNAME
            // 
            this.LBLUSERNAME.AutoSize = true;
            this.LBLUSERNAME.BackColor = System.Drawing.Color.Transparent;
            this.LBLUSERNAME.Location = new System.Drawing.Point(17, 142);
            this.LBLUSERNAME.Name = "LBLUSERNAME";
            this.LBLUSERNAME.Size = new System.Drawing.Size(66, 15);
            this.LBLUSERNAME.TabIndex = 115;
            this.LBLUSERNAME.Text = "Username";
            // 
            // txtUserName
            // 
            this.txtUserName.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.txtUserName.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.txtUserName.Location = new System.Drawing.Point(91, 139);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new System.Drawing.Size(258, 21);
            this.txtUserName.TabIndex = 1;
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(90, 169);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(259, 21);
            this.txtPassword.TabIndex = 2;
            // 
            // pnlConnecting
            // 
            this.pnlConnecting.BackColor = System.Drawing.Color.Transparent;
            this.pnlConnecting.Controls.Add(this.lblConnecting_Lgn);
            this.pnlConnecting.Controls.Add(this.pictConnecting);
            this.pnlConnecting.Location = new System.Drawing.Point(8, 250);
            this.pnlConnecting.Name = "pnlConnecting";
            this.pnlConnecting.Size = new System.Drawing.Size(160, 24);
            this.pnlConnecting.TabIndex = 116;
            this.pnlConnecting.Visible = false;
            // 
            // lblConnecting_Lgn
            // 
            this.lblConnecting_Lgn.AutoSize = true;
            this.lblConnecting_Lgn.BackColor = System.Drawing.Color.Transparent;
            this.lblConnecting_Lgn.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblConnecting_Lgn.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.lblConnecting_Lgn.Location = new System.Drawing.Point(4, 4);
            this.lblConnecting_Lgn.Margin = new System.Windows.Forms.Padding(4);
            this.lblConnecting_Lgn.Name = "lblConnecting_Lgn";
            this.lblConnecting_Lgn.Size = new System.Drawing.Size(77, 16);
            this.lblConnecting_Lgn.TabIndex = 96;
            this.lblConnecting_Lgn.Text = "Connecting ";
            // 
            // pictConnecting
            // 
            this.pictConnecting.Image = global::AdvanceBackup.Properties.Resources.ide_connecting2;
            this.pictConnecting.Location = new System.Drawing.Point(87, 10);
            this.pictConnecting.Margin = new System.Windows.Forms.Padding(2, 10, 2, 3);
            this.pictConnecting.Name = "pictConnecting";
            this.pictConnecting.Size = new System.Drawing.Size(23, 5);
            this.pictConnecting.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictConnecting.TabIndex = 97;
            this.pictConnecting.TabStop = false;
            // 
            // btnOffice365Login
            // 
            this.btnOffice365Login.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnOffice365Login.BackColor = System.Drawing.Color.Transparent;
            this.btnOffice365Login.BorderThicknes = 0;
            this.btnOffice365Login.CornerRadius.All = 0;
            this.btnOffice365Login.CornerRadius.BottomLeft = 0;
            this.btnOffice365Login.CornerRadius.BottomRight = 0;
            this.btnOffice365Login.CornerRadius.TopLeft = 0;
            this.btnOffice365Login.CornerRadius.TopRight = 0;
            this.btnOffice365Login.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnOffice365Login.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnOffice365Login.CustomStyle.ClickColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnOffice365Login.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnOffice365Login.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnOffice365Login.CustomStyle.EndPoint1 = 0;
            this.btnOffice365Login.CustomStyle.EndPoint2 = 0;
            this.btnOffice365Login.CustomStyle.HasMultiColor = false;
            this.btnOffice365Login.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnOffice365Login.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(134)))), ((int)(((byte)(198)))));
            this.btnOffice365Login.CustomStyle.NormalColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnOffice365Login.CustomStyle.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnOffice365Login.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(230)))), ((int)(((byte)(241)))));
            this.btnOffice365Login.FlatAppearance.BorderSize = 0;
            this.btnOffice365Login.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnOffice365Login.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnOffice365Login.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOffice365Login.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.btnOffice365Login.ForeColor = System.Drawing.SystemColors.Window;
            this.btnOffice365Login.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnOffice365Login.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnOffice365Login.ImageStyle.ShowImage = false;
            this.btnOffice365Login.Location = new System.Drawing.Point(239, 246);
            this.btnOffice365Login.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnOffice365Login.Name = "btnOffice365Login";
            this.btnOffice365Login.Size = new System.Drawing.Size(110, 28);
            this.btnOffice365Login.TabIndex = 4;
            this.btnOffice365Login.Text = "Login";
            this.btnOffice365Login.UseVisualStyleBackColor = false;
            this.btnOffice365Login.Click += new System.EventHandler(this.btnOffice365Login_Click);
            // 
            // lblExample
            // 
            this.lblExample.AutoSize = true;
            this.lblExample.BackColor = System.Drawing.Color.Transparent;
            this.lblExample.ForeColor = System.Drawing.Color.Gray;
            this.lblExample.Location = new System.Drawing.Point(18, 109);
            this.lblExample.Name = "lblExample";
            this.lblExample.Size = new System.Drawing.Size(188, 15);
            this.lblExample.TabIndex = 118;
            this.lblExample.Text = "Example: administrator@domain";
            // 
            // Office365Login
            // 
            this.AcceptButton = this.btnOffice365Login;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(366, 295);
            this.Controls.Add(this.lblExample);
            this.Controls.Add(this.lnkImpersonationHelp);
            this.Controls.Add(this.pictLoginClose);
            this.Controls.Add(this.lblTitleOffice365);
            this.Controls.Add(this.LBLPASSWORD);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.LBLUSERNAME);
            this.Controls.Add(this.txtUserName);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.pnlConnecting);
            this.Controls.Add(this.btnOffice365Login);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.Name = "Office365Login";
            this.Text = "Office365Login";
            this.Load += new System.EventHandler(this.Office365Login_Load);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Office365Login_MouseDown);
            ((System.ComponentModel.ISupportInitialize)(this.pictLoginClose)).EndInit();
            this.pnlConnecting.ResumeLayout(false);
            this.pnlConnecting.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictConnecting)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.LinkLabel lnkImpersonationHelp;
        private System.Windows.Forms.PictureBox pictLoginClose;
        private System.Windows.Forms.Label lblTitleOffice365;
        private System.Windows.Forms.Label LBLPASSWORD;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.Label LBLUSERNAME;
        private System.Windows.Forms.TextBox txtUserName;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.FlowLayoutPanel pnlConnecting;
        private System.Windows.Forms.Label lblConnecting_Lgn;
        private System.Windows.Forms.PictureBox pictConnecting;
        private UserControls.CustomButton btnOffice365Login;
        private System.Windows.Forms.Label lblExample;
    }
}
