namespace BackupTray
{
    partial class Preferences
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Preferences));
            this.pnl_TopRight = new System.Windows.Forms.Panel();
            this.pic_Close = new System.Windows.Forms.PictureBox();
            this.pic_Minimize = new System.Windows.Forms.PictureBox();
            this.lbl_BlueStrip = new System.Windows.Forms.Label();
            this.lblTitleProxySettings = new System.Windows.Forms.Label();
            this.lblAppUsername = new System.Windows.Forms.Label();
            this.lblChangePswd = new System.Windows.Forms.Label();
            this.notifyIconTray = new System.Windows.Forms.NotifyIcon(this.components);
            this.mnuTray = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuQuotaUpgrade = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuReferral = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuLaunchBriveDor = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuBriveDorWebsite = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuCheckForUpdate = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuProxySettings = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuStatus = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnu_ViewProgress_1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuScheduler = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuManageAllSchJob = new System.Windows.Forms.ToolStripMenuItem();
            this.mnu_ViewProgress = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuPauseBackup = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuStopSchBackup = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDisableBackupSch = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuBackupNow = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuEditScheduler = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuCDP = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuWebManagement = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuBriveDorSync = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewLogs_TrayCMItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSendErrReport = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuQuit = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.pic_TopSeparator = new System.Windows.Forms.PictureBox();
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            this.pictHelp = new System.Windows.Forms.PictureBox();
            this.timer_NotificMsg = new System.Windows.Forms.Timer(this.components);
            this.imglstTrayIcons = new System.Windows.Forms.ImageList(this.components);
            this.timer_ReadSchData = new System.Windows.Forms.Timer(this.components);
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.btnUpgrade = new UserControls.CustomButton();
            this.cmbChooseLanguages = new System.Windows.Forms.ComboBox();
            this.lblChooseLang = new System.Windows.Forms.Label();
            this.lbl_TabControlPatch = new System.Windows.Forms.Label();
            this.panelNetwork = new System.Windows.Forms.Panel();
            this.flowLayoutPanel9 = new System.Windows.Forms.FlowLayoutPanel();
            this.txtProxyPassword = new System.Windows.Forms.TextBox();
            this.lblProxyPassword = new System.Windows.Forms.Label();
            this.flowLayoutPanel8 = new System.Windows.Forms.FlowLayoutPanel();
            this.txtProxyUsername = new System.Windows.Forms.TextBox();
            this.lblProxyUsername = new System.Windows.Forms.Label();
            this.flowLayoutPanel10 = new System.Windows.Forms.FlowLayoutPanel();
            this.lblServer = new System.Windows.Forms.Label();
            this.txtProxyServer = new System.Windows.Forms.TextBox();
            this.lblPort = new System.Windows.Forms.Label();
            this.txtProxyPort = new System.Windows.Forms.TextBox();
            this.chkProxyAuthenticate = new System.Windows.Forms.CheckBox();
            this.pictProxy = new System.Windows.Forms.PictureBox();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.rbNoProxy = new System.Windows.Forms.RadioButton();
            this.rbAuto = new System.Windows.Forms.RadioButton();
            this.rbManual = new System.Windows.Forms.RadioButton();
            this.pnl_Title = new System.Windows.Forms.Panel();
            this.picClose = new System.Windows.Forms.PictureBox();
            this.lblTitleProxy = new System.Windows.Forms.Label();
            this.pictBoxLogo = new System.Windows.Forms.PictureBox();
            this.lblTitleMessage = new System.Windows.Forms.Label();
            this.btnProxyOk = new UserControls.CustomButton();
            this.updateFlowPanel = new UserControls.BufferedFlowLayoutPanel();
            this.pict_Logo = new System.Windows.Forms.PictureBox();
            this.lbl_Version_Pref = new System.Windows.Forms.Label();
            this.btnCheckUpdate = new UserControls.CustomButton();
            this.pnl_TopRight.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic_Close)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_Minimize)).BeginInit();
            this.mnuTray.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic_TopSeparator)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictHelp)).BeginInit();
            this.flowLayoutPanel1.SuspendLayout();
            this.panelNetwork.SuspendLayout();
            this.flowLayoutPanel9.SuspendLayout();
            this.flowLayoutPanel8.SuspendLayout();
            this.flowLayoutPanel10.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictProxy)).BeginInit();
            this.flowLayoutPanel2.SuspendLayout();
            this.pnl_Title.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picClose)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictBoxLogo)).BeginInit();
            this.updateFlowPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pict_Logo)).BeginInit();
            this.SuspendLayout();
            // 
            // pnl_TopRight
            // 
            this.pnl_TopRight.AutoSize = true;
            this.pnl_TopRight.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnl_TopRight.BackColor = System.Drawing.Color.Transparent;
            this.pnl_TopRight.Controls.Add(this.pic_Close);
            this.pnl_TopRight.Controls.Add(this.pic_Minimize);
            this.pnl_TopRight.Location = new System.Drawing.Point(412, 5);
            this.pnl_TopRight.Name = "pnl_TopRight";
            this.pnl_TopRight.Size = new System.Drawing.Size(66, 17);
            this.pnl_TopRight.TabIndex = 2;
            // 
            // pic_Close
            // 
            this.pic_Close.Image = global::BackupTray.Properties.Resources.ide_pic_Close;
            this.pic_Close.Location = new System.Drawing.Point(54, 4);
            this.pic_Close.Name = "pic_Close";
            this.pic_Close.Size = new System.Drawing.Size(9, 10);
            this.pic_Close.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pic_Close.TabIndex = 2;
            this.pic_Close.TabStop = false;
            this.pic_Close.MouseHover += new System.EventHandler(this.pic_Close_MouseHover);
            this.pic_Close.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pic_Close_MouseUp);
            // 
            // pic_Minimize
            // 
            this.pic_Minimize.Image = ((System.Drawing.Image)(resources.GetObject("pic_Minimize.Image")));
            this.pic_Minimize.Location = new System.Drawing.Point(34, 4);
            this.pic_Minimize.Name = "pic_Minimize";
            this.pic_Minimize.Size = new System.Drawing.Size(9, 10);
            this.pic_Minimize.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pic_Minimize.TabIndex = 0;
            this.pic_Minimize.TabStop = false;
            this.pic_Minimize.Visible = false;
            this.pic_Minimize.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pic_Minimize_MouseMove);
            this.pic_Minimize.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pic_Minimize_MouseUp);
            // 
            // lbl_BlueStrip
            // 
            this.lbl_BlueStrip.BackColor = System.Drawing.Color.Transparent;
            this.lbl_BlueStrip.Font = new System.Drawing.Font("Arial", 2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_BlueStrip.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.lbl_BlueStrip.Location = new System.Drawing.Point(1, 35);
            this.lbl_BlueStrip.Name = "lbl_BlueStrip";
            this.lbl_BlueStrip.Size = new System.Drawing.Size(566, 2);
            this.lbl_BlueStrip.TabIndex = 3;
            this.lbl_BlueStrip.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lbl_BlueStrip.Visible = false;
            this.lbl_BlueStrip.Paint += new System.Windows.Forms.PaintEventHandler(this.lbl_BlueStrip_Paint);
            // 
            // lblTitleProxySettings
            // 
            this.lblTitleProxySettings.AutoSize = true;
            this.lblTitleProxySettings.BackColor = System.Drawing.Color.Transparent;
            this.lblTitleProxySettings.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitleProxySettings.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.lblTitleProxySettings.Location = new System.Drawing.Point(255, 5);
            this.lblTitleProxySettings.Name = "lblTitleProxySettings";
            this.lblTitleProxySettings.Size = new System.Drawing.Size(50, 16);
            this.lblTitleProxySettings.TabIndex = 24;
            this.lblTitleProxySettings.Text = "BriveDor";
            this.lblTitleProxySettings.Visible = false;
            // 
            // lblAppUsername
            // 
            this.lblAppUsername.BackColor = System.Drawing.Color.Transparent;
            this.lblAppUsername.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblAppUsername.Location = new System.Drawing.Point(164, 6);
            this.lblAppUsername.Name = "lblAppUsername";
            this.lblAppUsername.Size = new System.Drawing.Size(295, 17);
            this.lblAppUsername.TabIndex = 2;
            this.lblAppUsername.Text = "jdoe@mail.example";
            this.lblAppUsername.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblAppUsername.Visible = false;
            this.lblAppUsername.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Preferences_MouseDown);
            // 
            // lblChangePswd
            // 
            this.lblChangePswd.AutoSize = true;
            this.lblChangePswd.BackColor = System.Drawing.Color.Transparent;
            this.lblChangePswd.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblChangePswd.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(129)))), ((int)(((byte)(195)))));
            this.lblChangePswd.Location = new System.Drawing.Point(308, 10);
            this.lblChangePswd.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.lblChangePswd.Name = "lblChangePswd";
            this.lblChangePswd.Size = new System.Drawing.Size(110, 15);
            this.lblChangePswd.TabIndex = 26;
            this.lblChangePswd.Text = "Change Password";
            this.lblChangePswd.Click += new System.EventHandler(this.lblChangePswd_Click);
            this.lblChangePswd.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblChangePswd_MouseMove);
            // 
            // notifyIconTray
            // 
            this.notifyIconTray.ContextMenuStrip = this.mnuTray;
            this.notifyIconTray.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIconTray.Icon")));
            this.notifyIconTray.Visible = true;
            this.notifyIconTray.BalloonTipClicked += new System.EventHandler(this.notifyIconTray_BalloonTipClicked);
            this.notifyIconTray.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIconTray_MouseDoubleClick);
            this.notifyIconTray.MouseMove += new System.Windows.Forms.MouseEventHandler(this.notifyIconTray_MouseMove);
            this.notifyIconTray.MouseUp += new System.Windows.Forms.MouseEventHandler(this.notifyIconTray_MouseUp);
            // 
            // mnuTray
            // 
            this.mnuTray.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.mnuTray.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuQuotaUpgrade,
            this.mnuReferral,
            this.toolStripMenuItem5,
            this.mnuLaunchBriveDor,
            this.mnuBriveDorWebsite,
            this.toolStripMenuItem4,
            this.mnuCheckForUpdate,
            this.toolStripSeparator2,
            this.mnuProxySettings,
            this.mnuSettings,
            this.toolStripMenuItem6,
            this.mnuStatus,
            this.toolStripSeparator1,
            this.mnu_ViewProgress_1,
            this.toolStripSeparator4,
            this.mnuScheduler,
            this.mnuCDP,
            this.mnuWebManagement,
            this.toolStripSeparator3,
            this.mnuBriveDorSync,
            this.mnuViewLogs_TrayCMItem,
            this.mnuSendErrReport,
            this.mnuHelp,
            this.toolStripMenuItem3,
            this.mnuQuit});
            this.mnuTray.Name = "mnuTray";
            this.mnuTray.Size = new System.Drawing.Size(209, 454);
            this.mnuTray.Opening += new System.ComponentModel.CancelEventHandler(this.mnuTray_Opening);
            // 
            // mnuQuotaUpgrade
            // 
            this.mnuQuotaUpgrade.Image = ((System.Drawing.Image)(resources.GetObject("mnuQuotaUpgrade.Image")));
            this.mnuQuotaUpgrade.Name = "mnuQuotaUpgrade";
            this.mnuQuotaUpgrade.Size = new System.Drawing.Size(208, 22);
            this.mnuQuotaUpgrade.Text = "Upgrade Storage";
            this.mnuQuotaUpgrade.ToolTipText = "Upgrade to a higher storage plan";
            this.mnuQuotaUpgrade.Click += new System.EventHandler(this.mnuUpgradeAccount_Click);
            // 
            // mnuReferral
            // 
            this.mnuReferral.Image = ((System.Drawing.Image)(resources.GetObject("mnuReferral.Image")));
            this.mnuReferral.Name = "mnuReferral";
            this.mnuReferral.Size = new System.Drawing.Size(208, 22);
            this.mnuReferral.Text = "Refer Friends / Earn Credits";
            this.mnuReferral.Visible = false;
            this.mnuReferral.Click += new System.EventHandler(this.mnuReferral_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(205, 6);
            // 
            // mnuLaunchBriveDor
            // 
            this.mnuLaunchBriveDor.Image = ((System.Drawing.Image)(resources.GetObject("mnuLaunchBriveDor.Image")));
            this.mnuLaunchBriveDor.Name = "mnuLaunchBriveDor";
            this.mnuLaunchBriveDor.Size = new System.Drawing.Size(208, 22);
            this.mnuLaunchBriveDor.Text = "Start BriveDor";
            this.mnuLaunchBriveDor.Click += new System.EventHandler(this.mnuLaunchBriveDor_Click);
            // 
            // mnuBriveDorWebsite
            // 
            this.mnuBriveDorWebsite.Image = ((System.Drawing.Image)(resources.GetObject("mnuBriveDorWebsite.Image")));
            this.mnuBriveDorWebsite.Name = "mnuBriveDorWebsite";
            this.mnuBriveDorWebsite.Size = new System.Drawing.Size(208, 22);
            this.mnuBriveDorWebsite.Text = "Access BriveDor Web";
            this.mnuBriveDorWebsite.ToolTipText = "Access, Restore, Share files / folders, etc via Web";
            this.mnuBriveDorWebsite.Click += new System.EventHandler(this.mnuBriveDorWebsite_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(205, 6);
            // 
            // mnuCheckForUpdate
            // 
            this.mnuCheckForUpdate.Image = ((System.Drawing.Image)(resources.GetObject("mnuCheckForUpdate.Image")));
            this.mnuCheckForUpdate.Name = "mnuCheckForUpdate";
            this.mnuCheckForUpdate.Size = new System.Drawing.Size(208, 22);
            this.mnuCheckForUpdate.Text = "Check for Latest Version";
            this.mnuCheckForUpdate.ToolTipText = "Upgrade to latest version of BriveDor";
            this.mnuCheckForUpdate.Click += new System.EventHandler(this.mnuCheckForUpdate_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(205, 6);
            // 
            // mnuProxySettings
            // 
            this.mnuProxySettings.Image = ((System.Drawing.Image)(resources.GetObject("mnuProxySettings.Image")));
            this.mnuProxySettings.Name = "mnuProxySettings";
            this.mnuProxySettings.Size = new System.Drawing.Size(208, 22);
            this.mnuProxySettings.Text = "Proxy Settings";
            this.mnuProxySettings.ToolTipText = "Customize network settings";
            this.mnuProxySettings.Click += new System.EventHandler(this.mnuProxySettings_Click);
            // 
            // mnuSettings
            // 
            this.mnuSettings.Image = ((System.Drawing.Image)(resources.GetObject("mnuSettings.Image")));
            this.mnuSettings.Name = "mnuSettings";
            this.mnuSettings.Size = new System.Drawing.Size(208, 22);
            this.mnuSettings.Text = "Settings";
            this.mnuSettings.Click += new System.EventHandler(this.mnuSettings_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Size = new System.Drawing.Size(205, 6);
            // 
            // mnuStatus
            // 
            this.mnuStatus.Image = ((System.Drawing.Image)(resources.GetObject("mnuStatus.Image")));
            this.mnuStatus.Name = "mnuStatus";
            this.mnuStatus.Size = new System.Drawing.Size(208, 22);
            this.mnuStatus.Text = "Status";
            this.mnuStatus.Click += new System.EventHandler(this.mnuStatus_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(205, 6);
            this.toolStripSeparator1.Visible = false;
            // 
            // mnu_ViewProgress_1
            // 
            this.mnu_ViewProgress_1.Image = global::BackupTray.Properties.Resources.show_progress;
            this.mnu_ViewProgress_1.Name = "mnu_ViewProgress_1";
            this.mnu_ViewProgress_1.Size = new System.Drawing.Size(208, 22);
            this.mnu_ViewProgress_1.Text = "Show Progress";
            this.mnu_ViewProgress_1.Visible = false;
            this.mnu_ViewProgress_1.Click += new System.EventHandler(this.mnu_ViewProgress_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(205, 6);
            this.toolStripSeparator4.Visible = false;
            // 
            // mnuScheduler
            // 
            this.mnuScheduler.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuManageAllSchJob,
            this.mnu_ViewProgress,
            this.mnuPauseBackup,
            this.mnuStopSchBackup,
            this.mnuDisableBackupSch,
            this.mnuBackupNow,
            this.mnuEditScheduler});
            this.mnuScheduler.Image = ((System.Drawing.Image)(resources.GetObject("mnuScheduler.Image")));
            this.mnuScheduler.Name = "mnuScheduler";
            this.mnuScheduler.Size = new System.Drawing.Size(208, 22);
            this.mnuScheduler.Text = "Scheduler";
            this.mnuScheduler.Visible = false;
            // 
            // mnuManageAllSchJob
            // 
            this.mnuManageAllSchJob.Image = ((System.Drawing.Image)(resources.GetObject("mnuManageAllSchJob.Image")));
            this.mnuManageAllSchJob.Name = "mnuManageAllSchJob";
            this.mnuManageAllSchJob.Size = new System.Drawing.Size(218, 22);
            this.mnuManageAllSchJob.Text = "Manage all the scheduled jobs";
            this.mnuManageAllSchJob.Visible = false;
            this.mnuManageAllSchJob.Click += new System.EventHandler(this.mnuManageAllSchJob_Click);
            // 
            // mnu_ViewProgress
            // 
            this.mnu_ViewProgress.Image = global::BackupTray.Properties.Resources.show_progress;
            this.mnu_ViewProgress.Name = "mnu_ViewProgress";
            this.mnu_ViewProgress.Size = new System.Drawing.Size(218, 22);
            this.mnu_ViewProgress.Text = "Show progress";
            this.mnu_ViewProgress.Visible = false;
            this.mnu_ViewProgress.Click += new System.EventHandler(this.mnu_ViewProgress_Click);
            // 
            // mnuPauseBackup
            // 
            this.mnuPauseBackup.Image = ((System.Drawing.Image)(resources.GetObject("mnuPauseBackup.Image")));
            this.mnuPauseBackup.Name = "mnuPauseBackup";
            this.mnuPauseBackup.Size = new System.Drawing.Size(218, 22);
            this.mnuPauseBackup.Text = "Pause the scheduled job";
            this.mnuPauseBackup.Click += new System.EventHandler(this.mnuPauseBackup_Click);
            // 
            // mnuStopSchBackup
            // 
            this.mnuStopSchBackup.Image = ((System.Drawing.Image)(resources.GetObject("mnuStopSchBackup.Image")));
            this.mnuStopSchBackup.Name = "mnuStopSchBackup";
            this.mnuStopSchBackup.Size = new System.Drawing.Size(218, 22);
            this.mnuStopSchBackup.Text = "Stop the scheduled job";
            this.mnuStopSchBackup.Click += new System.EventHandler(this.mnuStopSchBackup_Click);
            // 
            // mnuDisableBackupSch
            // 
            this.mnuDisableBackupSch.Image = ((System.Drawing.Image)(resources.GetObject("mnuDisableBackupSch.Image")));
            this.mnuDisableBackupSch.Name = "mnuDisableBackupSch";
            this.mnuDisableBackupSch.Size = new System.Drawing.Size(218, 22);
            this.mnuDisableBackupSch.Text = "Disable all the scheduled jobs";
            this.mnuDisableBackupSch.Click += new System.EventHandler(this.mnuDisableBackupSch_Click);
            // 
            // mnuBackupNow
            // 
            this.mnuBackupNow.Image = ((System.Drawing.Image)(resources.GetObject("mnuBackupNow.Image")));
            this.mnuBackupNow.Name = "mnuBackupNow";
            this.mnuBackupNow.Size = new System.Drawing.Size(218, 22);
            this.mnuBackupNow.Text = "Backup Now";
            this.mnuBackupNow.Visible = false;
            // 
            // mnuEditScheduler
            // 
            this.mnuEditScheduler.Image = ((System.Drawing.Image)(resources.GetObject("mnuEditScheduler.Image")));
            this.mnuEditScheduler.Name = "mnuEditScheduler";
            this.mnuEditScheduler.Size = new System.Drawing.Size(218, 22);
            this.mnuEditScheduler.Text = "Edit";
            this.mnuEditScheduler.Visible = false;
            this.mnuEditScheduler.Click += new System.EventHandler(this.mnuEditScheduler_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(205, 6);
            this.toolStripMenuItem1.Visible = false;
            // 
            // mnuCDP
            // 
            this.mnuCDP.Enabled = false;
            this.mnuCDP.Name = "mnuCDP";
            this.mnuCDP.Size = new System.Drawing.Size(208, 22);
            this.mnuCDP.Text = "Continuous Data Protection";
            this.mnuCDP.Visible = false;
            this.mnuCDP.Click += new System.EventHandler(this.mnuCDP_Click);
            // 
            // mnuWebManagement
            // 
            this.mnuWebManagement.Image = ((System.Drawing.Image)(resources.GetObject("mnuWebManagement.Image")));
            this.mnuWebManagement.Name = "mnuWebManagement";
            this.mnuWebManagement.Size = new System.Drawing.Size(208, 22);
            this.mnuWebManagement.Text = "Remote Manage";
            this.mnuWebManagement.ToolTipText = "Manage backup set, Schedule backup, etc via Web";
            this.mnuWebManagement.Click += new System.EventHandler(this.mnuWebManagement_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(205, 6);
            this.toolStripSeparator3.Visible = false;
            // 
            // mnuBriveDorSync
            // 
            this.mnuBriveDorSync.Image = global::BackupTray.Properties.Resources.ids_syncIcon;
            this.mnuBriveDorSync.Name = "mnuBriveDorSync";
            this.mnuBriveDorSync.Size = new System.Drawing.Size(208, 22);
            this.mnuBriveDorSync.Text = "Sync";
            this.mnuBriveDorSync.Visible = false;
            // 
            // mnuViewLogs_TrayCMItem
            // 
            this.mnuViewLogs_TrayCMItem.Image = ((System.Drawing.Image)(resources.GetObject("mnuViewLogs_TrayCMItem.Image")));
            this.mnuViewLogs_TrayCMItem.Name = "mnuViewLogs_TrayCMItem";
            this.mnuViewLogs_TrayCMItem.Size = new System.Drawing.Size(208, 22);
            this.mnuViewLogs_TrayCMItem.Text = "View Logs";
            this.mnuViewLogs_TrayCMItem.Click += new System.EventHandler(this.mnuViewLogs_Click);
            // 
            // mnuSendErrReport
            // 
            this.mnuSendErrReport.Image = ((System.Drawing.Image)(resources.GetObject("mnuSendErrReport.Image")));
            this.mnuSendErrReport.Name = "mnuSendErrReport";
            this.mnuSendErrReport.Size = new System.Drawing.Size(208, 22);
            this.mnuSendErrReport.Text = "Send Error Report";
            this.mnuSendErrReport.Click += new System.EventHandler(this.mnuSendErrReport_Click);
            // 
            // mnuHelp
            // 
            this.mnuHelp.Image = ((System.Drawing.Image)(resources.GetObject("mnuHelp.Image")));
            this.mnuHelp.Name = "mnuHelp";
            this.mnuHelp.ShowShortcutKeys = false;
            this.mnuHelp.Size = new System.Drawing.Size(208, 22);
            this.mnuHelp.Text = "Online Help";
            this.mnuHelp.Click += new System.EventHandler(this.mnuHelp_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(205, 6);
            // 
            // mnuQuit
            // 
            this.mnuQuit.Image = ((System.Drawing.Image)(resources.GetObject("mnuQuit.Image")));
            this.mnuQuit.Name = "mnuQuit";
            this.mnuQuit.Size = new System.Drawing.Size(208, 22);
            this.mnuQuit.Text = "Quit BriveDor Tray";
            this.mnuQuit.Click += new System.EventHandler(this.mnuShutdownIndicator_Click);
            // 
            // toolTip1
            // 
            this.toolTip1.AutomaticDelay = 3000;
            this.toolTip1.AutoPopDelay = 30000;
            this.toolTip1.InitialDelay = 200;
            this.toolTip1.IsBalloon = true;
            this.toolTip1.ReshowDelay = 200;
            this.toolTip1.ShowAlways = true;
            // 
            // pic_TopSeparator
            // 
            this.pic_TopSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.pic_TopSeparator.BackColor = System.Drawing.Color.Transparent;
            this.pic_TopSeparator.Image = ((System.Drawing.Image)(resources.GetObject("pic_TopSeparator.Image")));
            this.pic_TopSeparator.Location = new System.Drawing.Point(163, 28);
            this.pic_TopSeparator.Name = "pic_TopSeparator";
            this.pic_TopSeparator.Size = new System.Drawing.Size(378, 2);
            this.pic_TopSeparator.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pic_TopSeparator.TabIndex = 9;
            this.pic_TopSeparator.TabStop = false;
            // 
            // toolTips
            // 
            this.toolTips.ShowAlways = true;
            this.toolTips.UseAnimation = false;
            // 
            // pictHelp
            // 
            this.pictHelp.BackColor = System.Drawing.Color.Transparent;
            this.pictHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictHelp.Image = ((System.Drawing.Image)(resources.GetObject("pictHelp.Image")));
            this.pictHelp.Location = new System.Drawing.Point(512, 8);
            this.pictHelp.Margin = new System.Windows.Forms.Padding(3, 8, 3, 3);
            this.pictHelp.Name = "pictHelp";
            this.pictHelp.Size = new System.Drawing.Size(16, 16);
            this.pictHelp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictHelp.TabIndex = 75;
            this.pictHelp.TabStop = false;
            this.pictHelp.Click += new System.EventHandler(this.pictHelp_Click);
            this.pictHelp.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictHelp_MouseDown_1);
            this.pictHelp.MouseLeave += new System.EventHandler(this.pictHelp_MouseLeave_1);
            this.pictHelp.MouseHover += new System.EventHandler(this.pictHelp_MouseHover_1);
            this.pictHelp.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictHelp_MouseUp_1);
            // 
            // timer_NotificMsg
            // 
            this.timer_NotificMsg.Enabled = true;
            this.timer_NotificMsg.Interval = 86400000;
            this.timer_NotificMsg.Tick += new System.EventHandler(this.timer_NotificMsg_Tick);
            // 
            // imglstTrayIcons
            // 
            this.imglstTrayIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imglstTrayIcons.ImageStream")));
            this.imglstTrayIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.imglstTrayIcons.Images.SetKeyName(0, "brivedor_sync_tray01.ico");
            this.imglstTrayIcons.Images.SetKeyName(1, "brivedor_sync_tray05.ico");
            this.imglstTrayIcons.Images.SetKeyName(2, "brivedor_sync_tray04.ico");
            this.imglstTrayIcons.Images.SetKeyName(3, "brivedor_sync_tray03.ico");
            this.imglstTrayIcons.Images.SetKeyName(4, "brivedor_sync_tray02.ico");
            // 
            // timer_ReadSchData
            // 
            this.timer_ReadSchData.Interval = 300000;
            this.timer_ReadSchData.Tick += new System.EventHandler(this.timer_ReadSchData_Tick);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            this.flowLayoutPanel1.Controls.Add(this.pictHelp);
            this.flowLayoutPanel1.Controls.Add(this.btnUpgrade);
            this.flowLayoutPanel1.Controls.Add(this.lblChangePswd);
            this.flowLayoutPanel1.Controls.Add(this.cmbChooseLanguages);
            this.flowLayoutPanel1.Controls.Add(this.lblChooseLang);
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(14, 41);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(531, 34);
            this.flowLayoutPanel1.TabIndex = 79;
            this.flowLayoutPanel1.WrapContents = false;
            // 
            // btnUpgrade
            // 
            this.btnUpgrade.AutoSize = true;
            this.btnUpgrade.BackColor = System.Drawing.Color.Transparent;
            this.btnUpgrade.BorderThicknes = 0;
            this.btnUpgrade.CornerRadius.All = 0;
            this.btnUpgrade.CornerRadius.BottomLeft = 0;
            this.btnUpgrade.CornerRadius.BottomRight = 0;
            this.btnUpgrade.CornerRadius.TopLeft = 0;
            this.btnUpgrade.CornerRadius.TopRight = 0;
            this.btnUpgrade.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnUpgrade.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(219)))), ((int)(((byte)(208)))), ((int)(((byte)(121)))));
            this.btnUpgrade.CustomStyle.ClickColor = System.Drawing.Color.FromArgb(((int)(((byte)(214)))), ((int)(((byte)(76)))), ((int)(((byte)(73)))));
            this.btnUpgrade.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnUpgrade.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnUpgrade.CustomStyle.EndPoint1 = 0;
            this.btnUpgrade.CustomStyle.EndPoint2 = 0;
            this.btnUpgrade.CustomStyle.HasMultiColor = false;
            this.btnUpgrade.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(183)))), ((int)(((byte)(28)))));
            this.btnUpgrade.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(134)))), ((int)(((byte)(198)))));
            this.btnUpgrade.CustomStyle.NormalColor = System.Drawing.Color.FromArgb(((int)(((byte)(243)))), ((int)(((byte)(95)))), ((int)(((byte)(92)))));
            this.btnUpgrade.CustomStyle.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(243)))), ((int)(((byte)(95)))), ((int)(((byte)(92)))));
            this.btnUpgrade.FlatAppearance.BorderSize = 0;
            this.btnUpgrade.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnUpgrade.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnUpgrade.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnUpgrade.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.btnUpgrade.ForeColor = System.Drawing.Color.White;
            this.btnUpgrade.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnUpgrade.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnUpgrade.ImageStyle.ShowImage = false;
            this.btnUpgrade.Location = new System.Drawing.Point(424, 3);
            this.btnUpgrade.Name = "btnUpgrade";
            this.btnUpgrade.Size = new System.Drawing.Size(82, 26);
            this.btnUpgrade.TabIndex = 77;
            this.btnUpgrade.Text = "&Upgrade";
            this.btnUpgrade.UseVisualStyleBackColor = false;
            this.btnUpgrade.Click += new System.EventHandler(this.btnUpgrade_Click);
            this.btnUpgrade.MouseHover += new System.EventHandler(this.btnUpgrade_MouseHover);
            // 
            // cmbChooseLanguages
            // 
            this.cmbChooseLanguages.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbChooseLanguages.FormattingEnabled = true;
            this.cmbChooseLanguages.Location = new System.Drawing.Point(205, 7);
            this.cmbChooseLanguages.Margin = new System.Windows.Forms.Padding(3, 7, 10, 3);
            this.cmbChooseLanguages.Name = "cmbChooseLanguages";
            this.cmbChooseLanguages.Size = new System.Drawing.Size(90, 21);
            this.cmbChooseLanguages.TabIndex = 124;
            this.cmbChooseLanguages.SelectedIndexChanged += new System.EventHandler(this.cmbChooseLanguages_SelectedIndexChanged);
            // 
            // lblChooseLang
            // 
            this.lblChooseLang.AutoSize = true;
            this.lblChooseLang.BackColor = System.Drawing.Color.Transparent;
            this.lblChooseLang.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblChooseLang.Location = new System.Drawing.Point(90, 10);
            this.lblChooseLang.Margin = new System.Windows.Forms.Padding(2, 10, 2, 0);
            this.lblChooseLang.MaximumSize = new System.Drawing.Size(300, 0);
            this.lblChooseLang.Name = "lblChooseLang";
            this.lblChooseLang.Size = new System.Drawing.Size(110, 15);
            this.lblChooseLang.TabIndex = 125;
            this.lblChooseLang.Text = "Choose Language";
            // 
            // lbl_TabControlPatch
            // 
            this.lbl_TabControlPatch.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(251)))), ((int)(((byte)(251)))), ((int)(((byte)(251)))));
            this.lbl_TabControlPatch.Location = new System.Drawing.Point(209, 116);
            this.lbl_TabControlPatch.Name = "lbl_TabControlPatch";
            this.lbl_TabControlPatch.Size = new System.Drawing.Size(79, 8);
            this.lbl_TabControlPatch.TabIndex = 20;
            this.lbl_TabControlPatch.Paint += new System.Windows.Forms.PaintEventHandler(this.lbl_TabControlPatch_Paint);
            // 
            // panelNetwork
            // 
            this.panelNetwork.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(239)))), ((int)(((byte)(246)))));
            this.panelNetwork.Controls.Add(this.flowLayoutPanel9);
            this.panelNetwork.Controls.Add(this.flowLayoutPanel8);
            this.panelNetwork.Controls.Add(this.flowLayoutPanel10);
            this.panelNetwork.Controls.Add(this.chkProxyAuthenticate);
            this.panelNetwork.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.panelNetwork.Location = new System.Drawing.Point(138, 104);
            this.panelNetwork.Name = "panelNetwork";
            this.panelNetwork.Size = new System.Drawing.Size(347, 174);
            this.panelNetwork.TabIndex = 17;
            this.panelNetwork.Paint += new System.Windows.Forms.PaintEventHandler(this.panelNetwork_Paint);
            this.panelNetwork.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Panel_MouseMove);
            // 
            // flowLayoutPanel9
            // 
            this.flowLayoutPanel9.BackColor = System.Drawing.Color.Transparent;
            this.flowLayoutPanel9.Controls.Add(this.txtProxyPassword);
            this.flowLayoutPanel9.Controls.Add(this.lblProxyPassword);
            this.flowLayoutPanel9.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flowLayoutPanel9.Location = new System.Drawing.Point(0, 126);
            this.flowLayoutPanel9.Name = "flowLayoutPanel9";
            this.flowLayoutPanel9.Size = new System.Drawing.Size(312, 26);
            this.flowLayoutPanel9.TabIndex = 51;
            // 
            // txtProxyPassword
            // 
            this.txtProxyPassword.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtProxyPassword.Enabled = false;
            this.txtProxyPassword.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.txtProxyPassword.Location = new System.Drawing.Point(135, 3);
            this.txtProxyPassword.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.txtProxyPassword.MaxLength = 128;
            this.txtProxyPassword.Name = "txtProxyPassword";
            this.txtProxyPassword.PasswordChar = '*';
            this.txtProxyPassword.Size = new System.Drawing.Size(174, 21);
            this.txtProxyPassword.TabIndex = 8;
            this.txtProxyPassword.TextChanged += new System.EventHandler(this.txtProxyPassword_TextChanged);
            // 
            // lblProxyPassword
            // 
            this.lblProxyPassword.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblProxyPassword.AutoSize = true;
            this.lblProxyPassword.BackColor = System.Drawing.Color.Transparent;
            this.lblProxyPassword.Enabled = false;
            this.lblProxyPassword.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblProxyPassword.Location = new System.Drawing.Point(70, 6);
            this.lblProxyPassword.Margin = new System.Windows.Forms.Padding(3, 6, 0, 0);
            this.lblProxyPassword.Name = "lblProxyPassword";
            this.lblProxyPassword.Size = new System.Drawing.Size(65, 16);
            this.lblProxyPassword.TabIndex = 34;
            this.lblProxyPassword.Text = "Password";
            // 
            // flowLayoutPanel8
            // 
            this.flowLayoutPanel8.BackColor = System.Drawing.Color.Transparent;
            this.flowLayoutPanel8.Controls.Add(this.txtProxyUsername);
            this.flowLayoutPanel8.Controls.Add(this.lblProxyUsername);
            this.flowLayoutPanel8.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flowLayoutPanel8.Location = new System.Drawing.Point(0, 90);
            this.flowLayoutPanel8.Name = "flowLayoutPanel8";
            this.flowLayoutPanel8.Size = new System.Drawing.Size(312, 26);
            this.flowLayoutPanel8.TabIndex = 50;
            // 
            // txtProxyUsername
            // 
            this.txtProxyUsername.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtProxyUsername.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.txtProxyUsername.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.txtProxyUsername.Enabled = false;
            this.txtProxyUsername.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.txtProxyUsername.Location = new System.Drawing.Point(135, 3);
            this.txtProxyUsername.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.txtProxyUsername.MaxLength = 128;
            this.txtProxyUsername.Name = "txtProxyUsername";
            this.txtProxyUsername.Size = new System.Drawing.Size(174, 21);
            this.txtProxyUsername.TabIndex = 7;
            this.txtProxyUsername.TextChanged += new System.EventHandler(this.txtProxyUsername_TextChanged);
            // 
            // lblProxyUsername
            // 
            this.lblProxyUsername.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblProxyUsername.AutoSize = true;
            this.lblProxyUsername.BackColor = System.Drawing.Color.Transparent;
            this.lblProxyUsername.Enabled = false;
            this.lblProxyUsername.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblProxyUsername.Location = new System.Drawing.Point(68, 6);
            this.lblProxyUsername.Margin = new System.Windows.Forms.Padding(3, 6, 0, 0);
            this.lblProxyUsername.Name = "lblProxyUsername";
            this.lblProxyUsername.Size = new System.Drawing.Size(67, 16);
            this.lblProxyUsername.TabIndex = 33;
            this.lblProxyUsername.Text = "Username";
            // 
            // flowLayoutPanel10
            // 
            this.flowLayoutPanel10.BackColor = System.Drawing.Color.Transparent;
            this.flowLayoutPanel10.Controls.Add(this.lblServer);
            this.flowLayoutPanel10.Controls.Add(this.txtProxyServer);
            this.flowLayoutPanel10.Controls.Add(this.lblPort);
            this.flowLayoutPanel10.Controls.Add(this.txtProxyPort);
            this.flowLayoutPanel10.Location = new System.Drawing.Point(43, 20);
            this.flowLayoutPanel10.Name = "flowLayoutPanel10";
            this.flowLayoutPanel10.Size = new System.Drawing.Size(299, 28);
            this.flowLayoutPanel10.TabIndex = 52;
            // 
            // lblServer
            // 
            this.lblServer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblServer.AutoSize = true;
            this.lblServer.BackColor = System.Drawing.Color.Transparent;
            this.lblServer.Enabled = false;
            this.lblServer.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblServer.Location = new System.Drawing.Point(3, 6);
            this.lblServer.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.lblServer.Name = "lblServer";
            this.lblServer.Size = new System.Drawing.Size(44, 16);
            this.lblServer.TabIndex = 29;
            this.lblServer.Text = "Server";
            // 
            // txtProxyServer
            // 
            this.txtProxyServer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtProxyServer.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.txtProxyServer.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.txtProxyServer.Enabled = false;
            this.txtProxyServer.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.txtProxyServer.Location = new System.Drawing.Point(53, 3);
            this.txtProxyServer.MaxLength = 128;
            this.txtProxyServer.Name = "txtProxyServer";
            this.txtProxyServer.Size = new System.Drawing.Size(115, 21);
            this.txtProxyServer.TabIndex = 4;
            this.txtProxyServer.TextChanged += new System.EventHandler(this.txtProxyServer_TextChanged);
            // 
            // lblPort
            // 
            this.lblPort.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblPort.AutoSize = true;
            this.lblPort.BackColor = System.Drawing.Color.Transparent;
            this.lblPort.Enabled = false;
            this.lblPort.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblPort.Location = new System.Drawing.Point(174, 6);
            this.lblPort.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new System.Drawing.Size(32, 16);
            this.lblPort.TabIndex = 30;
            this.lblPort.Text = "Port";
            // 
            // txtProxyPort
            // 
            this.txtProxyPort.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtProxyPort.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.txtProxyPort.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.txtProxyPort.Enabled = false;
            this.txtProxyPort.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.txtProxyPort.Location = new System.Drawing.Point(212, 3);
            this.txtProxyPort.MaxLength = 128;
            this.txtProxyPort.Name = "txtProxyPort";
            this.txtProxyPort.Size = new System.Drawing.Size(55, 21);
            this.txtProxyPort.TabIndex = 5;
            this.txtProxyPort.TextChanged += new System.EventHandler(this.txtProxyPort_TextChanged);
            this.txtProxyPort.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtProxyPort_KeyPress);
            // 
            // chkProxyAuthenticate
            // 
            this.chkProxyAuthenticate.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.chkProxyAuthenticate.AutoSize = true;
            this.chkProxyAuthenticate.BackColor = System.Drawing.Color.Transparent;
            this.chkProxyAuthenticate.Enabled = false;
            this.chkProxyAuthenticate.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.chkProxyAuthenticate.Location = new System.Drawing.Point(70, 65);
            this.chkProxyAuthenticate.Name = "chkProxyAuthenticate";
            this.chkProxyAuthenticate.Size = new System.Drawing.Size(208, 20);
            this.chkProxyAuthenticate.TabIndex = 6;
            this.chkProxyAuthenticate.Text = "Proxy server requires password";
            this.chkProxyAuthenticate.UseVisualStyleBackColor = false;
            this.chkProxyAuthenticate.Click += new System.EventHandler(this.chkProxyAuthenticate_Click);
            this.chkProxyAuthenticate.MouseUp += new System.Windows.Forms.MouseEventHandler(this.chkProxyAuthenticate_MouseUp);
            // 
            // pictProxy
            // 
            this.pictProxy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictProxy.BackColor = System.Drawing.Color.Transparent;
            this.pictProxy.Image = global::BackupTray.Properties.Resources.disk_img_bckp_help_icon1;
            this.pictProxy.InitialImage = null;
            this.pictProxy.Location = new System.Drawing.Point(258, 5);
            this.pictProxy.Name = "pictProxy";
            this.pictProxy.Size = new System.Drawing.Size(13, 13);
            this.pictProxy.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictProxy.TabIndex = 47;
            this.pictProxy.TabStop = false;
            this.pictProxy.Click += new System.EventHandler(this.pictProxy_Click);
            this.pictProxy.MouseLeave += new System.EventHandler(this.pictProxy_MouseLeave);
            this.pictProxy.MouseHover += new System.EventHandler(this.pictProxy_MouseHover);
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.BackColor = System.Drawing.Color.Transparent;
            this.flowLayoutPanel2.Controls.Add(this.rbNoProxy);
            this.flowLayoutPanel2.Controls.Add(this.rbAuto);
            this.flowLayoutPanel2.Controls.Add(this.rbManual);
            this.flowLayoutPanel2.Location = new System.Drawing.Point(14, 110);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new System.Drawing.Size(115, 115);
            this.flowLayoutPanel2.TabIndex = 53;
            // 
            // rbNoProxy
            // 
            this.rbNoProxy.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.rbNoProxy.AutoSize = true;
            this.rbNoProxy.BackColor = System.Drawing.Color.Transparent;
            this.rbNoProxy.Checked = true;
            this.rbNoProxy.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.rbNoProxy.Location = new System.Drawing.Point(3, 3);
            this.rbNoProxy.Name = "rbNoProxy";
            this.rbNoProxy.Size = new System.Drawing.Size(80, 20);
            this.rbNoProxy.TabIndex = 1;
            this.rbNoProxy.TabStop = true;
            this.rbNoProxy.Text = "No Proxy";
            this.rbNoProxy.UseVisualStyleBackColor = false;
            this.rbNoProxy.CheckedChanged += new System.EventHandler(this.rbNoProxy_CheckedChanged);
            // 
            // rbAuto
            // 
            this.rbAuto.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.rbAuto.AutoSize = true;
            this.rbAuto.BackColor = System.Drawing.Color.Transparent;
            this.rbAuto.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.rbAuto.Location = new System.Drawing.Point(3, 29);
            this.rbAuto.Name = "rbAuto";
            this.rbAuto.Size = new System.Drawing.Size(93, 20);
            this.rbAuto.TabIndex = 2;
            this.rbAuto.TabStop = true;
            this.rbAuto.Text = "Auto-detect";
            this.rbAuto.UseVisualStyleBackColor = false;
            this.rbAuto.Click += new System.EventHandler(this.rbAuto_Click);
            this.rbAuto.MouseUp += new System.Windows.Forms.MouseEventHandler(this.rbAuto_MouseUp);
            // 
            // rbManual
            // 
            this.rbManual.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.rbManual.AutoSize = true;
            this.rbManual.BackColor = System.Drawing.Color.Transparent;
            this.rbManual.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.rbManual.Location = new System.Drawing.Point(3, 55);
            this.rbManual.Name = "rbManual";
            this.rbManual.Size = new System.Drawing.Size(68, 20);
            this.rbManual.TabIndex = 3;
            this.rbManual.TabStop = true;
            this.rbManual.Text = "Manual";
            this.rbManual.UseVisualStyleBackColor = false;
            this.rbManual.CheckedChanged += new System.EventHandler(this.rbManual_CheckedChanged);
            this.rbManual.MouseUp += new System.Windows.Forms.MouseEventHandler(this.rbManual_MouseUp);
            // 
            // pnl_Title
            // 
            this.pnl_Title.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(241)))), ((int)(((byte)(247)))));
            this.pnl_Title.Controls.Add(this.picClose);
            this.pnl_Title.Controls.Add(this.lblTitleProxy);
            this.pnl_Title.Controls.Add(this.pictBoxLogo);
            this.pnl_Title.Controls.Add(this.pictProxy);
            this.pnl_Title.Location = new System.Drawing.Point(57, 271);
            this.pnl_Title.Name = "pnl_Title";
            this.pnl_Title.Size = new System.Drawing.Size(290, 50);
            this.pnl_Title.TabIndex = 131;
            this.pnl_Title.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Preferences_MouseDown);
            // 
            // picClose
            // 
            this.picClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.picClose.BackColor = System.Drawing.Color.Transparent;
            this.picClose.Image = global::BackupTray.Properties.Resources.pic_Close_Image;
            this.picClose.Location = new System.Drawing.Point(274, 6);
            this.picClose.Name = "picClose";
            this.picClose.Size = new System.Drawing.Size(9, 10);
            this.picClose.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picClose.TabIndex = 133;
            this.picClose.TabStop = false;
            this.picClose.MouseHover += new System.EventHandler(this.pic_Close_MouseHover);
            this.picClose.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pic_Close_MouseUp);
            // 
            // lblTitleProxy
            // 
            this.lblTitleProxy.AutoSize = true;
            this.lblTitleProxy.Font = new System.Drawing.Font("Arial", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblTitleProxy.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.lblTitleProxy.Location = new System.Drawing.Point(43, 15);
            this.lblTitleProxy.Name = "lblTitleProxy";
            this.lblTitleProxy.Size = new System.Drawing.Size(121, 19);
            this.lblTitleProxy.TabIndex = 132;
            this.lblTitleProxy.Text = "Proxy Settings";
            // 
            // pictBoxLogo
            // 
            this.pictBoxLogo.Image = global::BackupTray.Properties.Resources.pictBoxLogo_Image;
            this.pictBoxLogo.InitialImage = global::BackupTray.Properties.Resources.popup_screen_logo1;
            this.pictBoxLogo.Location = new System.Drawing.Point(10, 7);
            this.pictBoxLogo.Name = "pictBoxLogo";
            this.pictBoxLogo.Size = new System.Drawing.Size(29, 37);
            this.pictBoxLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictBoxLogo.TabIndex = 130;
            this.pictBoxLogo.TabStop = false;
            // 
            // lblTitleMessage
            // 
            this.lblTitleMessage.AutoSize = true;
            this.lblTitleMessage.MaximumSize = new System.Drawing.Size(420, 0);
            this.lblTitleMessage.BackColor = System.Drawing.Color.Transparent;
            this.lblTitleMessage.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblTitleMessage.Location = new System.Drawing.Point(14, 70);
            this.lblTitleMessage.Name = "lblTitleMessage";
            this.lblTitleMessage.TabIndex = 132;
            this.lblTitleMessage.Text = "Set application to work if your computer connects through a proxy";
            // 
            // btnProxyOk
            // 
            this.btnProxyOk.BackColor = System.Drawing.Color.Transparent;
            this.btnProxyOk.BorderThicknes = 0;
            this.btnProxyOk.CornerRadius.All = 0;
            this.btnProxyOk.CornerRadius.BottomLeft = 0;
            this.btnProxyOk.CornerRadius.BottomRight = 0;
            this.btnProxyOk.CornerRadius.TopLeft = 0;
            this.btnProxyOk.CornerRadius.TopRight = 0;
            this.btnProxyOk.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnProxyOk.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnProxyOk.CustomStyle.ClickColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnProxyOk.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnProxyOk.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnProxyOk.CustomStyle.EndPoint1 = 0;
            this.btnProxyOk.CustomStyle.EndPoint2 = 0;
            this.btnProxyOk.CustomStyle.HasMultiColor = false;
            this.btnProxyOk.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(53)))), ((int)(((byte)(96)))));
            this.btnProxyOk.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(134)))), ((int)(((byte)(198)))));
            this.btnProxyOk.CustomStyle.NormalColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnProxyOk.CustomStyle.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(134)))), ((int)(((byte)(198)))));
            this.btnProxyOk.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(230)))), ((int)(((byte)(241)))));
            this.btnProxyOk.FlatAppearance.BorderSize = 0;
            this.btnProxyOk.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnProxyOk.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnProxyOk.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnProxyOk.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.btnProxyOk.ForeColor = System.Drawing.SystemColors.Window;
            this.btnProxyOk.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnProxyOk.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnProxyOk.ImageStyle.ShowImage = false;
            this.btnProxyOk.Location = new System.Drawing.Point(412, 291);
            this.btnProxyOk.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnProxyOk.Name = "btnProxyOk";
            this.btnProxyOk.Size = new System.Drawing.Size(75, 27);
            this.btnProxyOk.TabIndex = 133;
            this.btnProxyOk.Text = "&Ok";
            this.btnProxyOk.UseVisualStyleBackColor = true;
            this.btnProxyOk.Click += new System.EventHandler(this.btnProxyOk_Click);
            // 
            // updateFlowPanel
            // 
            this.updateFlowPanel.BackColor = System.Drawing.Color.Transparent;
            this.updateFlowPanel.Controls.Add(this.pict_Logo);
            this.updateFlowPanel.Controls.Add(this.lbl_Version_Pref);
            this.updateFlowPanel.Controls.Add(this.btnCheckUpdate);
            this.updateFlowPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.updateFlowPanel.Location = new System.Drawing.Point(11, 416);
            this.updateFlowPanel.Name = "updateFlowPanel";
            this.updateFlowPanel.Size = new System.Drawing.Size(145, 125);
            this.updateFlowPanel.TabIndex = 14;
            this.updateFlowPanel.Visible = false;
            // 
            // pict_Logo
            // 
            this.pict_Logo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pict_Logo.BackColor = System.Drawing.Color.Transparent;
            this.pict_Logo.Image = ((System.Drawing.Image)(resources.GetObject("pict_Logo.Image")));
            this.pict_Logo.Location = new System.Drawing.Point(3, 3);
            this.pict_Logo.Name = "pict_Logo";
            this.pict_Logo.Size = new System.Drawing.Size(91, 36);
            this.pict_Logo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pict_Logo.TabIndex = 22;
            this.pict_Logo.TabStop = false;
            // 
            // lbl_Version_Pref
            // 
            this.lbl_Version_Pref.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lbl_Version_Pref.AutoSize = true;
            this.lbl_Version_Pref.BackColor = System.Drawing.Color.Transparent;
            this.lbl_Version_Pref.Font = new System.Drawing.Font("Arial", 8.9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lbl_Version_Pref.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(137)))), ((int)(((byte)(137)))), ((int)(((byte)(137)))));
            this.lbl_Version_Pref.Location = new System.Drawing.Point(3, 42);
            this.lbl_Version_Pref.Name = "lbl_Version_Pref";
            this.lbl_Version_Pref.Size = new System.Drawing.Size(122, 12);
            this.lbl_Version_Pref.TabIndex = 12;
            this.lbl_Version_Pref.Text = "v10.0.0.16 Date 05/10/2013";
            this.lbl_Version_Pref.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnCheckUpdate
            // 
            this.btnCheckUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCheckUpdate.AutoSize = true;
            this.btnCheckUpdate.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnCheckUpdate.BackColor = System.Drawing.Color.Transparent;
            this.btnCheckUpdate.BorderThicknes = 0;
            this.btnCheckUpdate.CornerRadius.All = 0;
            this.btnCheckUpdate.CornerRadius.BottomLeft = 0;
            this.btnCheckUpdate.CornerRadius.BottomRight = 0;
            this.btnCheckUpdate.CornerRadius.TopLeft = 0;
            this.btnCheckUpdate.CornerRadius.TopRight = 0;
            this.btnCheckUpdate.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnCheckUpdate.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(219)))), ((int)(((byte)(208)))), ((int)(((byte)(121)))));
            this.btnCheckUpdate.CustomStyle.ClickColor = System.Drawing.Color.FromArgb(((int)(((byte)(9)))), ((int)(((byte)(114)))), ((int)(((byte)(159)))));
            this.btnCheckUpdate.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnCheckUpdate.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnCheckUpdate.CustomStyle.EndPoint1 = 0;
            this.btnCheckUpdate.CustomStyle.EndPoint2 = 0;
            this.btnCheckUpdate.CustomStyle.HasMultiColor = false;
            this.btnCheckUpdate.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(183)))), ((int)(((byte)(28)))));
            this.btnCheckUpdate.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(134)))), ((int)(((byte)(198)))));
            this.btnCheckUpdate.CustomStyle.NormalColor = System.Drawing.Color.FromArgb(((int)(((byte)(22)))), ((int)(((byte)(144)))), ((int)(((byte)(196)))));
            this.btnCheckUpdate.CustomStyle.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(161)))), ((int)(((byte)(217)))));
            this.btnCheckUpdate.FlatAppearance.BorderSize = 0;
            this.btnCheckUpdate.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnCheckUpdate.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnCheckUpdate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCheckUpdate.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.btnCheckUpdate.ForeColor = System.Drawing.Color.White;
            this.btnCheckUpdate.HasToolTip = true;
            this.btnCheckUpdate.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnCheckUpdate.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnCheckUpdate.ImageStyle.ShowImage = false;
            this.btnCheckUpdate.Location = new System.Drawing.Point(3, 57);
            this.btnCheckUpdate.MaximumSize = new System.Drawing.Size(136, 34);
            this.btnCheckUpdate.MinimumSize = new System.Drawing.Size(0, 30);
            this.btnCheckUpdate.Name = "btnCheckUpdate";
            this.btnCheckUpdate.Size = new System.Drawing.Size(122, 30);
            this.btnCheckUpdate.TabIndex = 78;
            this.btnCheckUpdate.Text = "&Check for Updates";
            this.btnCheckUpdate.UseVisualStyleBackColor = false;
            this.btnCheckUpdate.Click += new System.EventHandler(this.btnCheckUpdate_Click);
            this.btnCheckUpdate.MouseHover += new System.EventHandler(this.btnCheckUpdate_MouseHover);
            // 
            // Preferences
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(510, 330);
            this.ControlBox = false;
            this.Controls.Add(this.btnProxyOk);
            this.Controls.Add(this.lblTitleMessage);
            this.Controls.Add(this.pnl_Title);
            this.Controls.Add(this.panelNetwork);
            this.Controls.Add(this.flowLayoutPanel2);
            this.Controls.Add(this.lblTitleProxySettings);
            this.Controls.Add(this.updateFlowPanel);
            this.Controls.Add(this.lbl_TabControlPatch);
            this.Controls.Add(this.pic_TopSeparator);
            this.Controls.Add(this.lbl_BlueStrip);
            this.Controls.Add(this.pnl_TopRight);
            this.Controls.Add(this.lblAppUsername);
            this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(510, 330);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(510, 330);
            this.Name = "Preferences";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "ElmeRa Preferences";
            this.Load += new System.EventHandler(this.Preferences_Load);
            this.Shown += new System.EventHandler(this.Preferences_Shown);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Preferences_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Preferences_MouseMove);
            this.Resize += new System.EventHandler(this.Preferences_Resize);
            this.pnl_TopRight.ResumeLayout(false);
            this.pnl_TopRight.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic_Close)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_Minimize)).EndInit();
            this.mnuTray.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pic_TopSeparator)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictHelp)).EndInit();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.panelNetwork.ResumeLayout(false);
            this.panelNetwork.PerformLayout();
            this.flowLayoutPanel9.ResumeLayout(false);
            this.flowLayoutPanel9.PerformLayout();
            this.flowLayoutPanel8.ResumeLayout(false);
            this.flowLayoutPanel8.PerformLayout();
            this.flowLayoutPanel10.ResumeLayout(false);
            this.flowLayoutPanel10.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictProxy)).EndInit();
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel2.PerformLayout();
            this.pnl_Title.ResumeLayout(false);
            this.pnl_Title.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picClose)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictBoxLogo)).EndInit();
            this.updateFlowPanel.ResumeLayout(false);
            this.updateFlowPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pict_Logo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
