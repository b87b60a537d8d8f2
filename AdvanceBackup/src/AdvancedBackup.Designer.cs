namespace AdvanceBackup
{
    partial class AdvancedBackup
    {
        UserControls.BufferedPanel pnlHomeScreen;
        private System.Windows.Forms.TableLayoutPanel tbl_AdvBkpPnls;
        UserControls.BufferedPanel pnlSQLServer;
        UserControls.BufferedPanel pnlExchBrick;
        UserControls.BufferedPanel pnlExchServer;
        UserControls.BufferedPanel pnlSharePtServer;
        UserControls.BufferedPanel pnlOracleServer;
        UserControls.BufferedPanel pnlSysState;
        UserControls.BufferedPanel pnlHyperV;
        UserControls.BufferedPanel pnlVMWare;
        UserControls.BufferedPanel pnlOffice365;
        private Office365.Office365Control office365Control1;
        private VMWare.VMwareControl vMwareControl1;
        private HyperV.HyperVControl hyperVControl1;
        private SystemState.SystemStateControl systemStateControl1;
        private SharePoint.SharePointControl sharePointControl1;
        private Exchange.ExchBrickControl exchBrickControl1;
        private Exchange.ExchangeServerControl exchangeServerControl;
        private Oracle.OracleServerControl oracleServerControl1;
        private SQLServer.SQLServerControl sqlServerControl;
        UserControls.BufferedPanel Office365BufPanel;
        System.Windows.Forms.Label lblOffice365Title;
        System.Windows.Forms.Label lblOffice365Desc2;
        System.Windows.Forms.Label lblOffice365Desc1;
        UserControls.CustomButton btnOffice365Restore_AdvBkpfrm;
        UserControls.CustomButton btnOffice365Backup_AdvBkpfrm;
        UserControls.BufferedPanel VMWareBufPanel;
        System.Windows.Forms.Label lblVMWareTitle;
        System.Windows.Forms.Label lblVMWareDesc2;
        System.Windows.Forms.Label lblVMWareDesc1;
        UserControls.CustomButton btnVMWareRestore_AdvBkpfrm;
        UserControls.CustomButton btnVMWareBackup_AdvBkpfrm;
        UserControls.BufferedPanel HyperVBufPanel;
        System.Windows.Forms.Label lblHyperVTitle;
        System.Windows.Forms.Label lblHyperVDesc2;
        System.Windows.Forms.Label lblHyperVDesc1;
        UserControls.CustomButton btnHyperVRestore_AdvBkpfrm;
        UserControls.CustomButton btnHyperVBackup_AdvBkpfrm;
        UserControls.BufferedPanel SysStateBufPanel;
        System.Windows.Forms.Label lblSyaStateTitle;
        System.Windows.Forms.Label lblSysState;
        UserControls.CustomButton btnSysStateRestore_AdvBkpfrm;
        UserControls.CustomButton btnSysStateBackup_AdvBkpfrm;
        UserControls.BufferedPanel OracleServerBufPanel;
        System.Windows.Forms.Label lblOracleTitle;
        System.Windows.Forms.Label lblOracleDesc2;
        System.Windows.Forms.Label lblOracleDesc1;
        UserControls.CustomButton btnOraclekRestore_AdvBkpfrm;
        UserControls.CustomButton btnOraclekBackup_AdvBkpfrm;
        UserControls.BufferedPanel SqlServerBufPanel;
        System.Windows.Forms.Label lblSQLTitle;
        System.Windows.Forms.Label lblSQLDesc2;
        System.Windows.Forms.Label lblSQLDesc1;
        UserControls.CustomButton btnSQLRestore_AdvBkpfrm;
        UserControls.CustomButton btnSQLBackup_AdvBkpfrm;
        UserControls.BufferedPanel ExchBrickBufPanel;
        System.Windows.Forms.Label lblBrickTitle;
        System.Windows.Forms.Label lblBrickDesc2;
        System.Windows.Forms.Label lblBrickDesc1;
        UserControls.CustomButton btnExchBrickRestore_AdvBkpfrm;
        UserControls.CustomButton btnExchBrickBackup_AdvBkpfrm;
        UserControls.BufferedPanel ExchServerBufPanel;
        System.Windows.Forms.Label lblExchTitle;
        System.Windows.Forms.Label lblExchDesc2;
        System.Windows.Forms.Label lblExchDesc1;
        UserControls.CustomButton btnExchRestore_AdvBkpfrm;
        UserControls.CustomButton btnExchBackup_AdvBkpfrm;
        UserControls.BufferedPanel SharePtBufPanel;
        System.Windows.Forms.Label lblSharePtTitle;
        System.Windows.Forms.Label lblSharePtDesc2;
        System.Windows.Forms.Label lblSharePtDesc1;
        UserControls.CustomButton btnSharePtRestore_AdvBkpfrm;
        UserControls.CustomButton btnSharePtBackup_AdvBkpfrm;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlHomeScreen = new UserControls.BufferedPanel();
            this.tbl_AdvBkpPnls = new System.Windows.Forms.TableLayoutPanel();
            this.pnlOffice365 = new UserControls.BufferedPanel();
            this.Office365BufPanel = new UserControls.BufferedPanel();
            this.lblOffice365Title = new System.Windows.Forms.Label();
            this.lblOffice365Desc2 = new System.Windows.Forms.Label();
            this.lblOffice365Desc1 = new System.Windows.Forms.Label();
            this.btnOffice365Restore_AdvBkpfrm = new UserControls.CustomButton();
            this.btnOffice365Backup_AdvBkpfrm = new UserControls.CustomButton();
            this.pnlVMWare = new UserControls.BufferedPanel();
            this.VMWareBufPanel = new UserControls.BufferedPanel();
            this.lblVMWareTitle = new System.Windows.Forms.Label();
            this.lblVMWareDesc2 = new System.Windows.Forms.Label();
            this.lblVMWareDesc1 = new System.Windows.Forms.Label();
            this.btnVMWareRestore_AdvBkpfrm = new UserControls.CustomButton();
            this.btnVMWareBackup_AdvBkpfrm = new UserControls.CustomButton();
            this.pnlHyperV = new UserControls.BufferedPanel();
            this.HyperVBufPanel = new UserControls.BufferedPanel();
            this.lblHyperVTitle = new System.Windows.Forms.Label();
            this.lblHyperVDesc2 = new System.Windows.Forms.Label();
            this.lblHyperVDesc1 = new System.Windows.Forms.Label();
            this.btnHyperVRestore_AdvBkpfrm = new UserControls.CustomButton();
            this.btnHyperVBackup_AdvBkpfrm = new UserControls.CustomButton();
            this.pnlSysState = new UserControls.BufferedPanel();
            this.SysStateBufPanel = new UserControls.BufferedPanel();
            this.lblSyaStateTitle = new System.Windows.Forms.Label();
            this.lblSysState = new System.Windows.Forms.Label();
            this.btnSysStateRestore_AdvBkpfrm = new UserControls.CustomButton();
            this.btnSysStateBackup_AdvBkpfrm = new UserControls.CustomButton();
            this.pnlOracleServer = new UserControls.BufferedPanel();
            this.OracleServerBufPanel = new UserControls.BufferedPanel();
            this.lblOracleTitle = new System.Windows.Forms.Label();
            this.lblOracleDesc2 = new System.Windows.Forms.Label();
            this.lblOracleDesc1 = new System.Windows.Forms.Label();
            this.btnOraclekRestore_AdvBkpfrm = new UserControls.CustomButton();
            this.btnOraclekBackup_AdvBkpfrm = new UserControls.CustomButton();
            this.pnlSQLServer = new UserControls.BufferedPanel();
            this.SqlServerBufPanel = new UserControls.BufferedPanel();
            this.lblSQLTitle = new System.Windows.Forms.Label();
            this.lblSQLDesc2 = new System.Windows.Forms.Label();
            this.lblSQLDesc1 = new System.Windows.Forms.Label();
            this.btnSQLRestore_AdvBkpfrm = new UserControls.CustomButton();
            this.btnSQLBackup_AdvBkpfrm = new UserControls.CustomButton();
            this.pnlExchBrick = new UserControls.BufferedPanel();
            this.ExchBrickBufPanel = new UserControls.BufferedPanel();
            this.lblBrickTitle = new System.Windows.Forms.Label();
            this.lblBrickDesc2 = new System.Windows.Forms.Label();
            this.lblBrickDesc1 = new System.Windows.Forms.Label();
            this.btnExchBrickRestore_AdvBkpfrm = new UserControls.CustomButton();
            this.btnExchBrickBackup_AdvBkpfrm = new UserControls.CustomButton();
            this.pnlExchServer = new UserControls.BufferedPanel();
            this.ExchServerBufPanel = new UserControls.BufferedPanel();
            this.lblExchTitle = new System.Windows.Forms.Label();
            this.lblExchDesc2 = new System.Windows.Forms.Label();
            this.lblExchDesc1 = new System.Windows.Forms.Label();
            this.btnExchRestore_AdvBkpfrm = new UserControls.CustomButton();
            this.btnExchBackup_AdvBkpfrm = new UserControls.CustomButton();
            this.pnlSharePtServer = new UserControls.BufferedPanel();
            this.SharePtBufPanel = new UserControls.BufferedPanel();
            this.lblSharePtTitle = new System.Windows.Forms.Label();
            this.lblSharePtDesc2 = new System.Windows.Forms.Label();
            this.lblSharePtDesc1 = new System.Windows.Forms.Label();
            this.btnSharePtRestore_AdvBkpfrm = new UserControls.CustomButton();
            this.btnSharePtBackup_AdvBkpfrm = new UserControls.CustomButton();
            this.sqlServerControl = new AdvanceBackup.SQLServer.SQLServerControl();
            this.oracleServerControl1 = new AdvanceBackup.Oracle.OracleServerControl();
            this.exchangeServerControl = new AdvanceBackup.Exchange.ExchangeServerControl();
            this.exchBrickControl1 = new AdvanceBackup.Exchange.ExchBrickControl();
            this.sharePointControl1 = new AdvanceBackup.SharePoint.SharePointControl();
            this.systemStateControl1 = new AdvanceBackup.SystemState.SystemStateControl();
            this.hyperVControl1 = new AdvanceBackup.HyperV.HyperVControl();
            this.vMwareControl1 = new AdvanceBackup.VMWare.VMwareControl();
            this.office365Control1 = new AdvanceBackup.Office365.Office365Control();
            this.pnlHomeScreen.SuspendLayout();
            this.tbl_AdvBkpPnls.SuspendLayout();
            this.pnlOffice365.SuspendLayout();
            this.Office365BufPanel.SuspendLayout();
            this.pnlVMWare.SuspendLayout();
            this.VMWareBufPanel.SuspendLayout();
            this.pnlHyperV.SuspendLayout();
            this.HyperVBufPanel.SuspendLayout();
            this.pnlSysState.SuspendLayout();
            this.SysStateBufPanel.SuspendLayout();
            this.pnlOracleServer.SuspendLayout();
            this.OracleServerBufPanel.SuspendLayout();
            this.pnlSQLServer.SuspendLayout();
            this.SqlServerBufPanel.SuspendLayout();
            this.pnlExchBrick.SuspendLayout();
            this.ExchBrickBufPanel.SuspendLayout();
            this.pnlExchServer.SuspendLayout();
            this.ExchServerBufPanel.SuspendLayout();
            this.pnlSharePtServer.SuspendLayout();
            this.SharePtBufPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlHomeScreen
            // 
            this.pnlHomeScreen.BackColor = System.Drawing.Color.Transparent;
            this.pnlHomeScreen.Controls.Add(this.tbl_AdvBkpPnls);
            this.pnlHomeScreen.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlHomeScreen.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.pnlHomeScreen.Location = new System.Drawing.Point(0, 0);
            this.pnlHomeScreen.Name = "pnlHomeScreen";
            this.pnlHomeScreen.Size = new System.Drawing.Size(763, 497);
            this.pnlHomeScreen.TabIndex = 17;
            this.pnlHomeScreen.MouseHover += new System.EventHandler(this.pnlAdvBackupMouseHover);
            // 
            // tbl_AdvBkpPnls
            // 
            this.tbl_AdvBkpPnls.BackColor = System.Drawing.Color.Transparent;
            this.tbl_AdvBkpPnls.ColumnCount = 5;
            this.tbl_AdvBkpPnls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 2F));
            this.tbl_AdvBkpPnls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 47F));
            this.tbl_AdvBkpPnls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 2F));
            this.tbl_AdvBkpPnls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 47F));
            this.tbl_AdvBkpPnls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 2F));
            this.tbl_AdvBkpPnls.Controls.Add(this.pnlOffice365, 1, 9);
            this.tbl_AdvBkpPnls.Controls.Add(this.pnlVMWare, 3, 7);
            this.tbl_AdvBkpPnls.Controls.Add(this.pnlHyperV, 1, 7);
            this.tbl_AdvBkpPnls.Controls.Add(this.pnlSysState, 3, 5);
            this.tbl_AdvBkpPnls.Controls.Add(this.pnlOracleServer, 1, 5);
            this.tbl_AdvBkpPnls.Controls.Add(this.pnlSQLServer, 1, 1);
            this.tbl_AdvBkpPnls.Controls.Add(this.pnlExchBrick, 1, 3);
            this.tbl_AdvBkpPnls.Controls.Add(this.pnlExchServer, 3, 1);
            this.tbl_AdvBkpPnls.Controls.Add(this.pnlSharePtServer, 3, 3);
            this.tbl_AdvBkpPnls.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbl_AdvBkpPnls.Location = new System.Drawing.Point(0, 0);
            this.tbl_AdvBkpPnls.Name = "tbl_AdvBkpPnls";
            this.tbl_AdvBkpPnls.RowCount = 11;
            this.tbl_AdvBkpPnls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 1.27046F));
            this.tbl_AdvBkpPnls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 19.49368F));
            this.tbl_AdvBkpPnls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 2F));
            this.tbl_AdvBkpPnls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 19.49135F));
            this.tbl_AdvBkpPnls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 2F));
            this.tbl_AdvBkpPnls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 19.49135F));
            this.tbl_AdvBkpPnls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 2F));
            this.tbl_AdvBkpPnls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 19.49135F));
            this.tbl_AdvBkpPnls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 2F));
            this.tbl_AdvBkpPnls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 19.49135F));
            this.tbl_AdvBkpPnls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 1.27046F));
            this.tbl_AdvBkpPnls.Size = new System.Drawing.Size(763, 497);
            this.tbl_AdvBkpPnls.TabIndex = 18;
            this.tbl_AdvBkpPnls.MouseLeave += new System.EventHandler(this.tbl_AdvBkpPnls_MouseLeave);
            this.tbl_AdvBkpPnls.Resize += new System.EventHandler(this.tbl_AdvBkpPnls_Resize);
            // 
            // pnlOffice365
            // 
            this.pnlOffice365.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(248)))), ((int)(((byte)(250)))));
            this.pnlOffice365.Controls.Add(this.Office365BufPanel);
            this.pnlOffice365.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlOffice365.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.pnlOffice365.Location = new System.Drawing.Point(18, 397);
            this.pnlOffice365.Name = "pnlOffice365";
            this.pnlOffice365.Size = new System.Drawing.Size(352, 89);
            this.pnlOffice365.TabIndex = 25;
            this.pnlOffice365.Scroll += new System.Windows.Forms.ScrollEventHandler(this.AllPanels_Scroll);
            this.pnlOffice365.Click += new System.EventHandler(this.pnlAdvBackupMouseHover);
            this.pnlOffice365.Paint += new System.Windows.Forms.PaintEventHandler(this.AllPanels_Paint);
            this.pnlOffice365.MouseHover += new System.EventHandler(this.pnlAdvBackupMouseHover);
            this.pnlOffice365.Resize += new System.EventHandler(this.ResizeAllPanels);
            // 
            // Office365BufPanel
            // 
            this.Office365BufPanel.AutoScroll = true;
            this.Office365BufPanel.Controls.Add(this.lblOffice365Title);
            this.Office365BufPanel.Controls.Add(this.lblOffice365Desc2);
            this.Office365BufPanel.Controls.Add(this.lblOffice365Desc1);
            this.Office365BufPanel.Controls.Add(this.btnOffice365Restore_AdvBkpfrm);
            this.Office365BufPanel.Controls.Add(this.btnOffice365Backup_AdvBkpfrm);
            this.Office365BufPanel.Location = new System.Drawing.Point(1, 1);
            this.Office365BufPanel.Name = "Office365BufPanel";
            this.Office365BufPanel.Size = new System.Drawing.Size(350, 80);
            this.Office365BufPanel.TabIndex = 50;
            this.Office365BufPanel.Scroll += new System.Windows.Forms.ScrollEventHandler(this.AllPanels_Scroll);
            this.Office365BufPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.AllPanels_Paint);
            this.Office365BufPanel.MouseHover += new System.EventHandler(this.pnlAdvBackupMouseHover);
            // 
            // lblOffice365Title
            // 
            this.lblOffice365Title.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblOffice365Title.AutoSize = true;
            this.lblOffice365Title.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(9)))), ((int)(((byte)(115)))), ((int)(((byte)(186)))));
            this.lblOffice365Title.Location = new System.Drawing.Point(9, 3);
            this.lblOffice365Title.Name = "lblOffice365Title";
            this.lblOffice365Title.Size = new System.Drawing.Size(85, 15);
            this.lblOffice365Title.TabIndex = 49;
            this.lblOffice365Title.Text = "Office365 Title";
            // 
            // lblOffice365Desc2
            // 
            this.lblOffice365Desc2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblOffice365Desc2.AutoSize = true;
            this.lblOffice365Desc2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(248)))), ((int)(((byte)(250)))));
            this.lblOffice365Desc2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(49)))), ((int)(((byte)(81)))), ((int)(((byte)(102)))));
            this.lblOffice365Desc2.Location = new System.Drawing.Point(19, 44);
            this.lblOffice365Desc2.MaximumSize = new System.Drawing.Size(290, 40);
            this.lblOffice365Desc2.Name = "lblOffice365Desc2";
            this.lblOffice365Desc2.Size = new System.Drawing.Size(98, 15);
            this.lblOffice365Desc2.TabIndex = 48;
            this.lblOffice365Desc2.Text = "Office365 Desc2";
            this.lblOffice365Desc2.Paint += new System.Windows.Forms.PaintEventHandler(this.Label_Paint);
            this.lblOffice365Desc2.MouseHover += new System.EventHandler(this.lblDesc_MouseHover);
            // 
            // lblOffice365Desc1
            // 
            this.lblOffice365Desc1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblOffice365Desc1.AutoSize = true;
            this.lblOffice365Desc1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(49)))), ((int)(((byte)(81)))), ((int)(((byte)(102)))));
            this.lblOffice365Desc1.Location = new System.Drawing.Point(19, 22);
            this.lblOffice365Desc1.MaximumSize = new System.Drawing.Size(290, 40);
            this.lblOffice365Desc1.Name = "lblOffice365Desc1";
            this.lblOffice365Desc1.Size = new System.Drawing.Size(98, 15);
            this.lblOffice365Desc1.TabIndex = 47;
            this.lblOffice365Desc1.Text = "Office365 Desc1";
            this.lblOffice365Desc1.Paint += new System.Windows.Forms.PaintEventHandler(this.Label_Paint);
            this.lblOffice365Desc1.MouseHover += new System.EventHandler(this.lblDesc_MouseHover);
            // 
            // btnOffice365Restore_AdvBkpfrm
            // 
            this.btnOffice365Restore_AdvBkpfrm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOffice365Restore_AdvBkpfrm.AutoSize = true;
            this.btnOffice365Restore_AdvBkpfrm.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnOffice365Restore_AdvBkpfrm.BackColor = System.Drawing.Color.Transparent;
            this.btnOffice365Restore_AdvBkpfrm.BorderThicknes = 0;
            this.btnOffice365Restore_AdvBkpfrm.CornerRadius.All = 0;
            this.btnOffice365Restore_AdvBkpfrm.CornerRadius.BottomLeft = 0;
            this.btnOffice365Restore_AdvBkpfrm.CornerRadius.BottomRight = 0;
            this.btnOffice365Restore_AdvBkpfrm.CornerRadius.TopLeft = 0;
            this.btnOffice365Restore_AdvBkpfrm.CornerRadius.TopRight = 0;
            this.btnOffice365Restore_AdvBkpfrm.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnOffice365Restore_AdvBkpfrm.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnOffice365Restore_AdvBkpfrm.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnOffice365Restore_AdvBkpfrm.CustomStyle.ClickColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnOffice365Restore_AdvBkpfrm.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnOffice365Restore_AdvBkpfrm.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnOffice365Restore_AdvBkpfrm.CustomStyle.EndPoint1 = 0;
            this.btnOffice365Restore_AdvBkpfrm.CustomStyle.EndPoint2 = 0;
            this.btnOffice365Restore_AdvBkpfrm.CustomStyle.HasMultiColor = false;
            this.btnOffice365Restore_AdvBkpfrm.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnOffice365Restore_AdvBkpfrm.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(134)))), ((int)(((byte)(198)))));
            this.btnOffice365Restore_AdvBkpfrm.CustomStyle.NormalColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnOffice365Restore_AdvBkpfrm.CustomStyle.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnOffice365Restore_AdvBkpfrm.FlatAppearance.BorderSize = 0;
            this.btnOffice365Restore_AdvBkpfrm.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnOffice365Restore_AdvBkpfrm.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnOffice365Restore_AdvBkpfrm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOffice365Restore_AdvBkpfrm.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.btnOffice365Restore_AdvBkpfrm.ForeColor = System.Drawing.SystemColors.Window;
            this.btnOffice365Restore_AdvBkpfrm.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnOffice365Restore_AdvBkpfrm.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnOffice365Restore_AdvBkpfrm.ImageStyle.ShowImage = false;
            this.btnOffice365Restore_AdvBkpfrm.Location = new System.Drawing.Point(208, -3);
            this.btnOffice365Restore_AdvBkpfrm.MinimumSize = new System.Drawing.Size(85, 30);
            this.btnOffice365Restore_AdvBkpfrm.Name = "btnOffice365Restore_AdvBkpfrm";
            this.btnOffice365Restore_AdvBkpfrm.Size = new System.Drawing.Size(85, 30);
            this.btnOffice365Restore_AdvBkpfrm.TabIndex = 44;
            this.btnOffice365Restore_AdvBkpfrm.Text = "&Restore";
            this.btnOffice365Restore_AdvBkpfrm.UseVisualStyleBackColor = false;
            this.btnOffice365Restore_AdvBkpfrm.Visible = false;
            this.btnOffice365Restore_AdvBkpfrm.Click += new System.EventHandler(this.btnOffice365BackupRestore_Click);
            // 
            // btnOffice365Backup_AdvBkpfrm
            // 
            this.btnOffice365Backup_AdvBkpfrm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOffice365Backup_AdvBkpfrm.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnOffice365Backup_AdvBkpfrm.BackColor = System.Drawing.Color.Transparent;
            this.btnOffice365Backup_AdvBkpfrm.BorderThicknes = 0;
            this.btnOffice365Backup_AdvBkpfrm.CornerRadius.All = 0;
            this.btnOffice365Backup_AdvBkpfrm.CornerRadius.BottomLeft = 0;
            this.btnOffice365Backup_AdvBkpfrm.CornerRadius.BottomRight = 0;
            this.btnOffice365Backup_AdvBkpfrm.CornerRadius.TopLeft = 0;
            this.btnOffice365Backup_AdvBkpfrm.CornerRadius.TopRight = 0;
            this.btnOffice365Backup_AdvBkpfrm.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnOffice365Backup_AdvBkpfrm.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnOffice365Backup_AdvBkpfrm.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnOffice365Backup_AdvBkpfrm.CustomStyle.ClickColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnOffice365Backup_AdvBkpfrm.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnOffice365Backup_AdvBkpfrm.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnOffice365Backup_AdvBkpfrm.CustomStyle.EndPoint1 = 0;
            this.btnOffice365Backup_AdvBkpfrm.CustomStyle.EndPoint2 = 0;
            this.btnOffice365Backup_AdvBkpfrm.CustomStyle.HasMultiColor = false;
            this.btnOffice365Backup_AdvBkpfrm.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnOffice365Backup_AdvBkpfrm.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(134)))), ((int)(((byte)(198)))));
            this.btnOffice365Backup_AdvBkpfrm.CustomStyle.NormalColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnOffice365Backup_AdvBkpfrm.CustomStyle.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnOffice365Backup_AdvBkpfrm.FlatAppearance.BorderSize = 0;
            this.btnOffice365Backup_AdvBkpfrm.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnOffice365Backup_AdvBkpfrm.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnOffice365Backup_AdvBkpfrm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOffice365Backup_AdvBkpfrm.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.btnOffice365Backup_AdvBkpfrm.ForeColor = System.Drawing.SystemColors.Window;
            this.btnOffice365Backup_AdvBkpfrm.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnOffice365Backup_AdvBkpfrm.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnOffice365Backup_AdvBkpfrm.ImageStyle.ShowImage = false;
            this.btnOffice365Backup_AdvBkpfrm.Location = new System.Drawing.Point(118, -6);
            this.btnOffice365Backup_AdvBkpfrm.Name = "btnOffice365Backup_AdvBkpfrm";
            this.btnOffice365Backup_AdvBkpfrm.Size = new System.Drawing.Size(85, 30);
            this.btnOffice365Backup_AdvBkpfrm.TabIndex = 43;
            this.btnOffice365Backup_AdvBkpfrm.Text = "&Backup";
            this.btnOffice365Backup_AdvBkpfrm.UseVisualStyleBackColor = false;
            this.btnOffice365Backup_AdvBkpfrm.Visible = false;
            this.btnOffice365Backup_AdvBkpfrm.Click += new System.EventHandler(this.btnOffice365BackupRestore_Click);
            // 
            // pnlVMWare
            // 
            this.pnlVMWare.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(248)))), ((int)(((byte)(250)))));
            this.pnlVMWare.Controls.Add(this.VMWareBufPanel);
            this.pnlVMWare.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlVMWare.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.pnlVMWare.Location = new System.Drawing.Point(391, 300);
            this.pnlVMWare.Name = "pnlVMWare";
            this.pnlVMWare.Size = new System.Drawing.Size(352, 89);
            this.pnlVMWare.TabIndex = 24;
            this.pnlVMWare.Scroll += new System.Windows.Forms.ScrollEventHandler(this.AllPanels_Scroll);
            this.pnlVMWare.Click += new System.EventHandler(this.pnlAdvBackupMouseHover);
            this.pnlVMWare.Paint += new System.Windows.Forms.PaintEventHandler(this.AllPanels_Paint);
            this.pnlVMWare.MouseHover += new System.EventHandler(this.pnlAdvBackupMouseHover);
            // 
            // VMWareBufPanel
            // 
            this.VMWareBufPanel.AutoScroll = true;
            this.VMWareBufPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.VMWareBufPanel.Controls.Add(this.lblVMWareTitle);
            this.VMWareBufPanel.Controls.Add(this.lblVMWareDesc2);
            this.VMWareBufPanel.Controls.Add(this.lblVMWareDesc1);
            this.VMWareBufPanel.Controls.Add(this.btnVMWareRestore_AdvBkpfrm);
            this.VMWareBufPanel.Controls.Add(this.btnVMWareBackup_AdvBkpfrm);
            this.VMWareBufPanel.Location = new System.Drawing.Point(1, 1);
            this.VMWareBufPanel.Name = "VMWareBufPanel";
            this.VMWareBufPanel.Size = new System.Drawing.Size(350, 80);
            this.VMWareBufPanel.TabIndex = 50;
            this.VMWareBufPanel.Scroll += new System.Windows.Forms.ScrollEventHandler(this.AllPanels_Scroll);
            this.VMWareBufPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.AllPanels_Paint);
            this.VMWareBufPanel.MouseHover += new System.EventHandler(this.pnlAdvBackupMouseHover);
            // 
            // lblVMWareTitle
            // 
            this.lblVMWareTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblVMWareTitle.AutoSize = true;
            this.lblVMWareTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(9)))), ((int)(((byte)(115)))), ((int)(((byte)(186)))));
            this.lblVMWareTitle.Location = new System.Drawing.Point(10, 2);
            this.lblVMWareTitle.Name = "lblVMWareTitle";
            this.lblVMWareTitle.Size = new System.Drawing.Size(78, 15);
            this.lblVMWareTitle.TabIndex = 49;
            this.lblVMWareTitle.Text = "VMWare Title";
            // 
            // lblVMWareDesc2
            // 
            this.lblVMWareDesc2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblVMWareDesc2.AutoSize = true;
            this.lblVMWareDesc2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(49)))), ((int)(((byte)(81)))), ((int)(((byte)(102)))));
            this.lblVMWareDesc2.Location = new System.Drawing.Point(20, 43);
            this.lblVMWareDesc2.MaximumSize = new System.Drawing.Size(290, 40);
            this.lblVMWareDesc2.Name = "lblVMWareDesc2";
            this.lblVMWareDesc2.Size = new System.Drawing.Size(91, 15);
            this.lblVMWareDesc2.TabIndex = 48;
            this.lblVMWareDesc2.Text = "VMWare Desc2";
            this.lblVMWareDesc2.Paint += new System.Windows.Forms.PaintEventHandler(this.Label_Paint);
            this.lblVMWareDesc2.MouseHover += new System.EventHandler(this.lblDesc_MouseHover);
            // 
            // lblVMWareDesc1
            // 
            this.lblVMWareDesc1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblVMWareDesc1.AutoSize = true;
            this.lblVMWareDesc1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(49)))), ((int)(((byte)(81)))), ((int)(((byte)(102)))));
            this.lblVMWareDesc1.Location = new System.Drawing.Point(20, 21);
            this.lblVMWareDesc1.MaximumSize = new System.Drawing.Size(290, 40);
            this.lblVMWareDesc1.Name = "lblVMWareDesc1";
            this.lblVMWareDesc1.Size = new System.Drawing.Size(91, 15);
            this.lblVMWareDesc1.TabIndex = 47;
            this.lblVMWareDesc1.Text = "VMWare Desc1";
            this.lblVMWareDesc1.Paint += new System.Windows.Forms.PaintEventHandler(this.Label_Paint);
            this.lblVMWareDesc1.MouseHover += new System.EventHandler(this.lblDesc_MouseHover);
            // 
            // btnVMWareRestore_AdvBkpfrm
            // 
            this.btnVMWareRestore_AdvBkpfrm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnVMWareRestore_AdvBkpfrm.AutoSize = true;
            this.btnVMWareRestore_AdvBkpfrm.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnVMWareRestore_AdvBkpfrm.BackColor = System.Drawing.Color.Transparent;
            this.btnVMWareRestore_AdvBkpfrm.BorderThicknes = 0;
            this.btnVMWareRestore_AdvBkpfrm.CornerRadius.All = 0;
            this.btnVMWareRestore_AdvBkpfrm.CornerRadius.BottomLeft = 0;
            this.btnVMWareRestore_AdvBkpfrm.CornerRadius.BottomRight = 0;
            this.btnVMWareRestore_AdvBkpfrm.CornerRadius.TopLeft = 0;
            this.btnVMWareRestore_AdvBkpfrm.CornerRadius.TopRight = 0;
            this.btnVMWareRestore_AdvBkpfrm.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnVMWareRestore_AdvBkpfrm.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnVMWareRestore_AdvBkpfrm.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnVMWareRestore_AdvBkpfrm.CustomStyle.ClickColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnVMWareRestore_AdvBkpfrm.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnVMWareRestore_AdvBkpfrm.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnVMWareRestore_AdvBkpfrm.CustomStyle.EndPoint1 = 0;
            this.btnVMWareRestore_AdvBkpfrm.CustomStyle.EndPoint2 = 0;
            this.btnVMWareRestore_AdvBkpfrm.CustomStyle.HasMultiColor = false;
            this.btnVMWareRestore_AdvBkpfrm.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnVMWareRestore_AdvBkpfrm.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(134)))), ((int)(((byte)(198)))));
            this.btnVMWareRestore_AdvBkpfrm.CustomStyle.NormalColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnVMWareRestore_AdvBkpfrm.CustomStyle.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnVMWareRestore_AdvBkpfrm.FlatAppearance.BorderSize = 0;
            this.btnVMWareRestore_AdvBkpfrm.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnVMWareRestore_AdvBkpfrm.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnVMWareRestore_AdvBkpfrm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnVMWareRestore_AdvBkpfrm.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.btnVMWareRestore_AdvBkpfrm.ForeColor = System.Drawing.SystemColors.Window;
            this.btnVMWareRestore_AdvBkpfrm.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnVMWareRestore_AdvBkpfrm.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnVMWareRestore_AdvBkpfrm.ImageStyle.ShowImage = false;
            this.btnVMWareRestore_AdvBkpfrm.Location = new System.Drawing.Point(207, 5);
            this.btnVMWareRestore_AdvBkpfrm.MinimumSize = new System.Drawing.Size(85, 30);
            this.btnVMWareRestore_AdvBkpfrm.Name = "btnVMWareRestore_AdvBkpfrm";
            this.btnVMWareRestore_AdvBkpfrm.Size = new System.Drawing.Size(85, 30);
            this.btnVMWareRestore_AdvBkpfrm.TabIndex = 44;
            this.btnVMWareRestore_AdvBkpfrm.Text = "&Restore";
            this.btnVMWareRestore_AdvBkpfrm.UseVisualStyleBackColor = false;
            this.btnVMWareRestore_AdvBkpfrm.Visible = false;
            this.btnVMWareRestore_AdvBkpfrm.Click += new System.EventHandler(this.btnVMWareBackupRestore_Click);
            // 
            // btnVMWareBackup_AdvBkpfrm
            // 
            this.btnVMWareBackup_AdvBkpfrm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnVMWareBackup_AdvBkpfrm.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnVMWareBackup_AdvBkpfrm.BackColor = System.Drawing.Color.Transparent;
            this.btnVMWareBackup_AdvBkpfrm.BorderThicknes = 0;
            this.btnVMWareBackup_AdvBkpfrm.CornerRadius.All = 0;
            this.btnVMWareBackup_AdvBkpfrm.CornerRadius.BottomLeft = 0;
            this.btnVMWareBackup_AdvBkpfrm.CornerRadius.BottomRight = 0;
            this.btnVMWareBackup_AdvBkpfrm.CornerRadius.TopLeft = 0;
            this.btnVMWareBackup_AdvBkpfrm.CornerRadius.TopRight = 0;
            this.btnVMWareBackup_AdvBkpfrm.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnVMWareBackup_AdvBkpfrm.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnVMWareBackup_AdvBkpfrm.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnVMWareBackup_AdvBkpfrm.CustomStyle.ClickColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnVMWareBackup_AdvBkpfrm.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnVMWareBackup_AdvBkpfrm.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnVMWareBackup_AdvBkpfrm.CustomStyle.EndPoint1 = 0;
            this.btnVMWareBackup_AdvBkpfrm.CustomStyle.EndPoint2 = 0;
            this.btnVMWareBackup_AdvBkpfrm.CustomStyle.HasMultiColor = false;
            this.btnVMWareBackup_AdvBkpfrm.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnVMWareBackup_AdvBkpfrm.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(134)))), ((int)(((byte)(198)))));
            this.btnVMWareBackup_AdvBkpfrm.CustomStyle.NormalColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnVMWareBackup_AdvBkpfrm.CustomStyle.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnVMWareBackup_AdvBkpfrm.FlatAppearance.BorderSize = 0;
            this.btnVMWareBackup_AdvBkpfrm.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnVMWareBackup_AdvBkpfrm.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnVMWareBackup_AdvBkpfrm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnVMWareBackup_AdvBkpfrm.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.btnVMWareBackup_AdvBkpfrm.ForeColor = System.Drawing.SystemColors.Window;
            this.btnVMWareBackup_AdvBkpfrm.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnVMWareBackup_AdvBkpfrm.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnVMWareBackup_AdvBkpfrm.ImageStyle.ShowImage = false;
            this.btnVMWareBackup_AdvBkpfrm.Location = new System.Drawing.Point(117, 5);
            this.btnVMWareBackup_AdvBkpfrm.Name = "btnVMWareBackup_AdvBkpfrm";
            this.btnVMWareBackup_AdvBkpfrm.Size = new System.Drawing.Size(85, 30);
            this.btnVMWareBackup_AdvBkpfrm.TabIndex = 43;
            this.btnVMWareBackup_AdvBkpfrm.Text = "&Backup";
            this.btnVMWareBackup_AdvBkpfrm.UseVisualStyleBackColor = false;
            this.btnVMWareBackup_AdvBkpfrm.Visible = false;
            this.btnVMWareBackup_AdvBkpfrm.Click += new System.EventHandler(this.btnVMWareBackupRestore_Click);
            // 
            // pnlHyperV
            // 
            this.pnlHyperV.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(248)))), ((int)(((byte)(250)))));
            this.pnlHyperV.Controls.Add(this.HyperVBufPanel);
            this.pnlHyperV.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlHyperV.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.pnlHyperV.Location = new System.Drawing.Point(18, 300);
            this.pnlHyperV.Name = "pnlHyperV";
            this.pnlHyperV.Size = new System.Drawing.Size(352, 89);
            this.pnlHyperV.TabIndex = 22;
            this.pnlHyperV.Scroll += new System.Windows.Forms.ScrollEventHandler(this.AllPanels_Scroll);
            this.pnlHyperV.Click += new System.EventHandler(this.pnlAdvBackupMouseHover);
            this.pnlHyperV.Paint += new System.Windows.Forms.PaintEventHandler(this.AllPanels_Paint);
            this.pnlHyperV.MouseHover += new System.EventHandler(this.pnlAdvBackupMouseHover);
            // 
            // HyperVBufPanel
            // 
            this.HyperVBufPanel.AutoScroll = true;
            this.HyperVBufPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.HyperVBufPanel.Controls.Add(this.lblHyperVTitle);
            this.HyperVBufPanel.Controls.Add(this.lblHyperVDesc2);
            this.HyperVBufPanel.Controls.Add(this.lblHyperVDesc1);
            this.HyperVBufPanel.Controls.Add(this.btnHyperVRestore_AdvBkpfrm);
            this.HyperVBufPanel.Controls.Add(this.btnHyperVBackup_AdvBkpfrm);
            this.HyperVBufPanel.Location = new System.Drawing.Point(1, 1);
            this.HyperVBufPanel.Name = "HyperVBufPanel";
            this.HyperVBufPanel.Size = new System.Drawing.Size(350, 80);
            this.HyperVBufPanel.TabIndex = 50;
            this.HyperVBufPanel.Scroll += new System.Windows.Forms.ScrollEventHandler(this.AllPanels_Scroll);
            this.HyperVBufPanel.Click += new System.EventHandler(this.pnlAdvBackupMouseHover);
            this.HyperVBufPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.AllPanels_Paint);
            this.HyperVBufPanel.MouseHover += new System.EventHandler(this.pnlAdvBackupMouseHover);
            // 
            // lblHyperVTitle
            // 
            this.lblHyperVTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblHyperVTitle.AutoSize = true;
            this.lblHyperVTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(9)))), ((int)(((byte)(115)))), ((int)(((byte)(186)))));
            this.lblHyperVTitle.Location = new System.Drawing.Point(12, 5);
            this.lblHyperVTitle.Name = "lblHyperVTitle";
            this.lblHyperVTitle.Size = new System.Drawing.Size(72, 15);
            this.lblHyperVTitle.TabIndex = 49;
            this.lblHyperVTitle.Text = "HyperV Title";
            // 
            // lblHyperVDesc2
            // 
            this.lblHyperVDesc2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblHyperVDesc2.AutoSize = true;
            this.lblHyperVDesc2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(49)))), ((int)(((byte)(81)))), ((int)(((byte)(102)))));
            this.lblHyperVDesc2.Location = new System.Drawing.Point(22, 46);
            this.lblHyperVDesc2.Name = "lblHyperVDesc2";
            this.lblHyperVDesc2.Size = new System.Drawing.Size(85, 15);
            this.lblHyperVDesc2.TabIndex = 48;
            this.lblHyperVDesc2.Text = "HyperV Desc2";
            this.lblHyperVDesc2.Paint += new System.Windows.Forms.PaintEventHandler(this.Label_Paint);
            this.lblHyperVDesc2.MouseHover += new System.EventHandler(this.lblDesc_MouseHover);
            // 
            // lblHyperVDesc1
            // 
            this.lblHyperVDesc1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblHyperVDesc1.AutoSize = true;
            this.lblHyperVDesc1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(49)))), ((int)(((byte)(81)))), ((int)(((byte)(102)))));
            this.lblHyperVDesc1.Location = new System.Drawing.Point(22, 24);
            this.lblHyperVDesc1.MaximumSize = new System.Drawing.Size(280, 40);
            this.lblHyperVDesc1.Name = "lblHyperVDesc1";
            this.lblHyperVDesc1.Size = new System.Drawing.Size(85, 15);
            this.lblHyperVDesc1.TabIndex = 47;
            this.lblHyperVDesc1.Text = "HyperV Desc1";
            this.lblHyperVDesc1.Paint += new System.Windows.Forms.PaintEventHandler(this.Label_Paint);
            this.lblHyperVDesc1.MouseHover += new System.EventHandler(this.lblDesc_MouseHover);
            // 
            // btnHyperVRestore_AdvBkpfrm
            // 
            this.btnHyperVRestore_AdvBkpfrm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnHyperVRestore_AdvBkpfrm.AutoSize = true;
            this.btnHyperVRestore_AdvBkpfrm.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnHyperVRestore_AdvBkpfrm.BackColor = System.Drawing.Color.Transparent;
            this.btnHyperVRestore_AdvBkpfrm.BorderThicknes = 0;
            this.btnHyperVRestore_AdvBkpfrm.CornerRadius.All = 0;
            this.btnHyperVRestore_AdvBkpfrm.CornerRadius.BottomLeft = 0;
            this.btnHyperVRestore_AdvBkpfrm.CornerRadius.BottomRight = 0;
            this.btnHyperVRestore_AdvBkpfrm.CornerRadius.TopLeft = 0;
            this.btnHyperVRestore_AdvBkpfrm.CornerRadius.TopRight = 0;
            this.btnHyperVRestore_AdvBkpfrm.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnHyperVRestore_AdvBkpfrm.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnHyperVRestore_AdvBkpfrm.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnHyperVRestore_AdvBkpfrm.CustomStyle.ClickColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnHyperVRestore_AdvBkpfrm.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnHyperVRestore_AdvBkpfrm.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnHyperVRestore_AdvBkpfrm.CustomStyle.EndPoint1 = 0;
            this.btnHyperVRestore_AdvBkpfrm.CustomStyle.EndPoint2 = 0;
            this.btnHyperVRestore_AdvBkpfrm.CustomStyle.HasMultiColor = false;
            this.btnHyperVRestore_AdvBkpfrm.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnHyperVRestore_AdvBkpfrm.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(134)))), ((int)(((byte)(198)))));
            this.btnHyperVRestore_AdvBkpfrm.CustomStyle.NormalColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnHyperVRestore_AdvBkpfrm.CustomStyle.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnHyperVRestore_AdvBkpfrm.FlatAppearance.BorderSize = 0;
            this.btnHyperVRestore_AdvBkpfrm.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnHyperVRestore_AdvBkpfrm.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnHyperVRestore_AdvBkpfrm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnHyperVRestore_AdvBkpfrm.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.btnHyperVRestore_AdvBkpfrm.ForeColor = System.Drawing.SystemColors.Window;
            this.btnHyperVRestore_AdvBkpfrm.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnHyperVRestore_AdvBkpfrm.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnHyperVRestore_AdvBkpfrm.ImageStyle.ShowImage = false;
            this.btnHyperVRestore_AdvBkpfrm.Location = new System.Drawing.Point(205, 2);
            this.btnHyperVRestore_AdvBkpfrm.MinimumSize = new System.Drawing.Size(85, 30);
            this.btnHyperVRestore_AdvBkpfrm.Name = "btnHyperVRestore_AdvBkpfrm";
            this.btnHyperVRestore_AdvBkpfrm.Size = new System.Drawing.Size(85, 30);
            this.btnHyperVRestore_AdvBkpfrm.TabIndex = 44;
            this.btnHyperVRestore_AdvBkpfrm.Text = "&Restore";
            this.btnHyperVRestore_AdvBkpfrm.UseVisualStyleBackColor = false;
            this.btnHyperVRestore_AdvBkpfrm.Visible = false;
            this.btnHyperVRestore_AdvBkpfrm.Click += new System.EventHandler(this.btnHyperVBackupRestore_Click);
            // 
            // btnHyperVBackup_AdvBkpfrm
            // 
            this.btnHyperVBackup_AdvBkpfrm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnHyperVBackup_AdvBkpfrm.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnHyperVBackup_AdvBkpfrm.BackColor = System.Drawing.Color.Transparent;
            this.btnHyperVBackup_AdvBkpfrm.BorderThicknes = 0;
            this.btnHyperVBackup_AdvBkpfrm.CornerRadius.All = 0;
            this.btnHyperVBackup_AdvBkpfrm.CornerRadius.BottomLeft = 0;
            this.btnHyperVBackup_AdvBkpfrm.CornerRadius.BottomRight = 0;
            this.btnHyperVBackup_AdvBkpfrm.CornerRadius.TopLeft = 0;
            this.btnHyperVBackup_AdvBkpfrm.CornerRadius.TopRight = 0;
            this.btnHyperVBackup_AdvBkpfrm.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnHyperVBackup_AdvBkpfrm.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnHyperVBackup_AdvBkpfrm.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnHyperVBackup_AdvBkpfrm.CustomStyle.ClickColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnHyperVBackup_AdvBkpfrm.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnHyperVBackup_AdvBkpfrm.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnHyperVBackup_AdvBkpfrm.CustomStyle.EndPoint1 = 0;
            this.btnHyperVBackup_AdvBkpfrm.CustomStyle.EndPoint2 = 0;
            this.btnHyperVBackup_AdvBkpfrm.CustomStyle.HasMultiColor = false;
            this.btnHyperVBackup_AdvBkpfrm.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnHyperVBackup_AdvBkpfrm.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(134)))), ((int)(((byte)(198)))));
            this.btnHyperVBackup_AdvBkpfrm.CustomStyle.NormalColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnHyperVBackup_AdvBkpfrm.CustomStyle.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnHyperVBackup_AdvBkpfrm.FlatAppearance.BorderSize = 0;
            this.btnHyperVBackup_AdvBkpfrm.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnHyperVBackup_AdvBkpfrm.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnHyperVBackup_AdvBkpfrm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnHyperVBackup_AdvBkpfrm.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.btnHyperVBackup_AdvBkpfrm.ForeColor = System.Drawing.SystemColors.Window;
            this.btnHyperVBackup_AdvBkpfrm.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnHyperVBackup_AdvBkpfrm.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnHyperVBackup_AdvBkpfrm.ImageStyle.ShowImage = false;
            this.btnHyperVBackup_AdvBkpfrm.Location = new System.Drawing.Point(115, -1);
            this.btnHyperVBackup_AdvBkpfrm.Name = "btnHyperVBackup_AdvBkpfrm";
            this.btnHyperVBackup_AdvBkpfrm.Size = new System.Drawing.Size(85, 30);
            this.btnHyperVBackup_AdvBkpfrm.TabIndex = 43;
            this.btnHyperVBackup_AdvBkpfrm.Text = "&Backup";
            this.btnHyperVBackup_AdvBkpfrm.UseVisualStyleBackColor = false;
            this.btnHyperVBackup_AdvBkpfrm.Visible = false;
            this.btnHyperVBackup_AdvBkpfrm.Click += new System.EventHandler(this.btnHyperVBackupRestore_Click);
            // 
            // pnlSysState
            // 
            this.pnlSysState.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(248)))), ((int)(((byte)(250)))));
            this.pnlSysState.Controls.Add(this.SysStateBufPanel);
            this.pnlSysState.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlSysState.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.pnlSysState.Location = new System.Drawing.Point(391, 203);
            this.pnlSysState.Name = "pnlSysState";
            this.pnlSysState.Size = new System.Drawing.Size(352, 89);
            this.pnlSysState.TabIndex = 21;
            this.pnlSysState.Scroll += new System.Windows.Forms.ScrollEventHandler(this.AllPanels_Scroll);
            this.pnlSysState.Click += new System.EventHandler(this.pnlAdvBackupMouseHover);
            this.pnlSysState.Paint += new System.Windows.Forms.PaintEventHandler(this.AllPanels_Paint);
            this.pnlSysState.MouseHover += new System.EventHandler(this.pnlAdvBackupMouseHover);
            // 
            // SysStateBufPanel
            // 
            this.SysStateBufPanel.AutoScroll = true;
            this.SysStateBufPanel.Controls.Add(this.lblSyaStateTitle);
            this.SysStateBufPanel.Controls.Add(this.lblSysState);
            this.SysStateBufPanel.Controls.Add(this.btnSysStateRestore_AdvBkpfrm);
            this.SysStateBufPanel.Controls.Add(this.btnSysStateBackup_AdvBkpfrm);
            this.SysStateBufPanel.Location = new System.Drawing.Point(1, 1);
            this.SysStateBufPanel.Name = "SysStateBufPanel";
            this.SysStateBufPanel.Size = new System.Drawing.Size(350, 80);
            this.SysStateBufPanel.TabIndex = 49;
            this.SysStateBufPanel.Scroll += new System.Windows.Forms.ScrollEventHandler(this.AllPanels_Scroll);
            this.SysStateBufPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.AllPanels_Paint);
            this.SysStateBufPanel.MouseHover += new System.EventHandler(this.pnlAdvBackupMouseHover);
            // 
            // lblSyaStateTitle
            // 
            this.lblSyaStateTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSyaStateTitle.AutoSize = true;
            this.lblSyaStateTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(9)))), ((int)(((byte)(115)))), ((int)(((byte)(186)))));
            this.lblSyaStateTitle.Location = new System.Drawing.Point(11, 0);
            this.lblSyaStateTitle.Name = "lblSyaStateTitle";
            this.lblSyaStateTitle.Size = new System.Drawing.Size(102, 15);
            this.lblSyaStateTitle.TabIndex = 48;
            this.lblSyaStateTitle.Text = "SystemState Title";
            // 
            // lblSysState
            // 
            this.lblSysState.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSysState.AutoSize = true;
            this.lblSysState.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(49)))), ((int)(((byte)(81)))), ((int)(((byte)(102)))));
            this.lblSysState.Location = new System.Drawing.Point(21, 19);
            this.lblSysState.MaximumSize = new System.Drawing.Size(290, 40);
            this.lblSysState.Name = "lblSysState";
            this.lblSysState.Size = new System.Drawing.Size(118, 15);
            this.lblSysState.TabIndex = 47;
            this.lblSysState.Text = "System State Desc1";
            this.lblSysState.Paint += new System.Windows.Forms.PaintEventHandler(this.Label_Paint);
            this.lblSysState.MouseHover += new System.EventHandler(this.lblDesc_MouseHover);
            // 
            // btnSysStateRestore_AdvBkpfrm
            // 
            this.btnSysStateRestore_AdvBkpfrm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSysStateRestore_AdvBkpfrm.AutoSize = true;
            this.btnSysStateRestore_AdvBkpfrm.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnSysStateRestore_AdvBkpfrm.BackColor = System.Drawing.Color.Transparent;
            this.btnSysStateRestore_AdvBkpfrm.BorderThicknes = 0;
            this.btnSysStateRestore_AdvBkpfrm.CornerRadius.All = 0;
            this.btnSysStateRestore_AdvBkpfrm.CornerRadius.BottomLeft = 0;
            this.btnSysStateRestore_AdvBkpfrm.CornerRadius.BottomRight = 0;
            this.btnSysStateRestore_AdvBkpfrm.CornerRadius.TopLeft = 0;
            this.btnSysStateRestore_AdvBkpfrm.CornerRadius.TopRight = 0;
            this.btnSysStateRestore_AdvBkpfrm.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSysStateRestore_AdvBkpfrm.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnSysStateRestore_AdvBkpfrm.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnSysStateRestore_AdvBkpfrm.CustomStyle.ClickColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnSysStateRestore_AdvBkpfrm.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnSysStateRestore_AdvBkpfrm.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnSysStateRestore_AdvBkpfrm.CustomStyle.EndPoint1 = 0;
            this.btnSysStateRestore_AdvBkpfrm.CustomStyle.EndPoint2 = 0;
            this.btnSysStateRestore_AdvBkpfrm.CustomStyle.HasMultiColor = false;
            this.btnSysStateRestore_AdvBkpfrm.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnSysStateRestore_AdvBkpfrm.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(134)))), ((int)(((byte)(198)))));
            this.btnSysStateRestore_AdvBkpfrm.CustomStyle.NormalColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnSysStateRestore_AdvBkpfrm.CustomStyle.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnSysStateRestore_AdvBkpfrm.FlatAppearance.BorderSize = 0;
            this.btnSysStateRestore_AdvBkpfrm.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnSysStateRestore_AdvBkpfrm.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnSysStateRestore_AdvBkpfrm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSysStateRestore_AdvBkpfrm.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.btnSysStateRestore_AdvBkpfrm.ForeColor = System.Drawing.SystemColors.Window;
            this.btnSysStateRestore_AdvBkpfrm.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnSysStateRestore_AdvBkpfrm.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnSysStateRestore_AdvBkpfrm.ImageStyle.ShowImage = false;
            this.btnSysStateRestore_AdvBkpfrm.Location = new System.Drawing.Point(207, 5);
            this.btnSysStateRestore_AdvBkpfrm.MinimumSize = new System.Drawing.Size(85, 30);
            this.btnSysStateRestore_AdvBkpfrm.Name = "btnSysStateRestore_AdvBkpfrm";
            this.btnSysStateRestore_AdvBkpfrm.Size = new System.Drawing.Size(85, 30);
            this.btnSysStateRestore_AdvBkpfrm.TabIndex = 44;
            this.btnSysStateRestore_AdvBkpfrm.Text = "&Restore";
            this.btnSysStateRestore_AdvBkpfrm.UseVisualStyleBackColor = false;
            this.btnSysStateRestore_AdvBkpfrm.Visible = false;
            this.btnSysStateRestore_AdvBkpfrm.Click += new System.EventHandler(this.btnSysStateBackupRestore_Click);
            // 
            // btnSysStateBackup_AdvBkpfrm
            // 
            this.btnSysStateBackup_AdvBkpfrm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSysStateBackup_AdvBkpfrm.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnSysStateBackup_AdvBkpfrm.BackColor = System.Drawing.Color.Transparent;
            this.btnSysStateBackup_AdvBkpfrm.BorderThicknes = 0;
            this.btnSysStateBackup_AdvBkpfrm.CornerRadius.All = 0;
            this.btnSysStateBackup_AdvBkpfrm.CornerRadius.BottomLeft = 0;
            this.btnSysStateBackup_AdvBkpfrm.CornerRadius.BottomRight = 0;
            this.btnSysStateBackup_AdvBkpfrm.CornerRadius.TopLeft = 0;
            this.btnSysStateBackup_AdvBkpfrm.CornerRadius.TopRight = 0;
            this.btnSysStateBackup_AdvBkpfrm.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSysStateBackup_AdvBkpfrm.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnSysStateBackup_AdvBkpfrm.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnSysStateBackup_AdvBkpfrm.CustomStyle.ClickColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnSysStateBackup_AdvBkpfrm.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnSysStateBackup_AdvBkpfrm.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnSysStateBackup_AdvBkpfrm.CustomStyle.EndPoint1 = 0;
            this.btnSysStateBackup_AdvBkpfrm.CustomStyle.EndPoint2 = 0;
            this.btnSysStateBackup_AdvBkpfrm.CustomStyle.HasMultiColor = false;
            this.btnSysStateBackup_AdvBkpfrm.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnSysStateBackup_AdvBkpfrm.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(134)))), ((int)(((byte)(198)))));
            this.btnSysStateBackup_AdvBkpfrm.CustomStyle.NormalColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnSysStateBackup_AdvBkpfrm.CustomStyle.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnSysStateBackup_AdvBkpfrm.FlatAppearance.BorderSize = 0;
            this.btnSysStateBackup_AdvBkpfrm.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnSysStateBackup_AdvBkpfrm.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnSysStateBackup_AdvBkpfrm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSysStateBackup_AdvBkpfrm.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.btnSysStateBackup_AdvBkpfrm.ForeColor = System.Drawing.SystemColors.Window;
            this.btnSysStateBackup_AdvBkpfrm.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnSysStateBackup_AdvBkpfrm.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnSysStateBackup_AdvBkpfrm.ImageStyle.ShowImage = false;
            this.btnSysStateBackup_AdvBkpfrm.Location = new System.Drawing.Point(117, 5);
            this.btnSysStateBackup_AdvBkpfrm.Name = "btnSysStateBackup_AdvBkpfrm";
            this.btnSysStateBackup_AdvBkpfrm.Size = new System.Drawing.Size(85, 30);
            this.btnSysStateBackup_AdvBkpfrm.TabIndex = 43;
            this.btnSysStateBackup_AdvBkpfrm.Text = "&Backup";
            this.btnSysStateBackup_AdvBkpfrm.UseVisualStyleBackColor = false;
            this.btnSysStateBackup_AdvBkpfrm.Visible = false;
            this.btnSysStateBackup_AdvBkpfrm.Click += new System.EventHandler(this.btnSysStateBackupRestore_Click);
            // 
            // pnlOracleServer
            // 
            this.pnlOracleServer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(248)))), ((int)(((byte)(250)))));
            this.pnlOracleServer.Controls.Add(this.OracleServerBufPanel);
            this.pnlOracleServer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlOracleServer.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.pnlOracleServer.Location = new System.Drawing.Point(18, 203);
            this.pnlOracleServer.Name = "pnlOracleServer";
            this.pnlOracleServer.Size = new System.Drawing.Size(352, 89);
            this.pnlOracleServer.TabIndex = 20;
            this.pnlOracleServer.Scroll += new System.Windows.Forms.ScrollEventHandler(this.AllPanels_Scroll);
            this.pnlOracleServer.Click += new System.EventHandler(this.pnlAdvBackupMouseHover);
            this.pnlOracleServer.Paint += new System.Windows.Forms.PaintEventHandler(this.AllPanels_Paint);
            this.pnlOracleServer.MouseHover += new System.EventHandler(this.pnlAdvBackupMouseHover);
            // 
            // OracleServerBufPanel
            // 
            this.OracleServerBufPanel.AutoScroll = true;
            this.OracleServerBufPanel.Controls.Add(this.lblOracleTitle);
            this.OracleServerBufPanel.Controls.Add(this.lblOracleDesc2);
            this.OracleServerBufPanel.Controls.Add(this.lblOracleDesc1);
            this.OracleServerBufPanel.Controls.Add(this.btnOraclekRestore_AdvBkpfrm);
            this.OracleServerBufPanel.Controls.Add(this.btnOraclekBackup_AdvBkpfrm);
            this.OracleServerBufPanel.Location = new System.Drawing.Point(1, 1);
            this.OracleServerBufPanel.Name = "OracleServerBufPanel";
            this.OracleServerBufPanel.Size = new System.Drawing.Size(350, 80);
            this.OracleServerBufPanel.TabIndex = 50;
            this.OracleServerBufPanel.Scroll += new System.Windows.Forms.ScrollEventHandler(this.AllPanels_Scroll);
            this.OracleServerBufPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.AllPanels_Paint);
            this.OracleServerBufPanel.MouseHover += new System.EventHandler(this.pnlAdvBackupMouseHover);
            // 
            // lblOracleTitle
            // 
            this.lblOracleTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblOracleTitle.AutoSize = true;
            this.lblOracleTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(9)))), ((int)(((byte)(115)))), ((int)(((byte)(186)))));
            this.lblOracleTitle.Location = new System.Drawing.Point(9, 0);
            this.lblOracleTitle.Name = "lblOracleTitle";
            this.lblOracleTitle.Size = new System.Drawing.Size(69, 15);
            this.lblOracleTitle.TabIndex = 49;
            this.lblOracleTitle.Text = "Oracle Title";
            // 
            // lblOracleDesc2
            // 
            this.lblOracleDesc2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblOracleDesc2.AutoSize = true;
            this.lblOracleDesc2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(49)))), ((int)(((byte)(81)))), ((int)(((byte)(102)))));
            this.lblOracleDesc2.Location = new System.Drawing.Point(19, 41);
            this.lblOracleDesc2.MaximumSize = new System.Drawing.Size(320, 40);
            this.lblOracleDesc2.Name = "lblOracleDesc2";
            this.lblOracleDesc2.Size = new System.Drawing.Size(82, 15);
            this.lblOracleDesc2.TabIndex = 48;
            this.lblOracleDesc2.Text = "Oracle Desc2";
            this.lblOracleDesc2.Paint += new System.Windows.Forms.PaintEventHandler(this.Label_Paint);
            this.lblOracleDesc2.MouseHover += new System.EventHandler(this.lblDesc_MouseHover);
            // 
            // lblOracleDesc1
            // 
            this.lblOracleDesc1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblOracleDesc1.AutoSize = true;
            this.lblOracleDesc1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(49)))), ((int)(((byte)(81)))), ((int)(((byte)(102)))));
            this.lblOracleDesc1.Location = new System.Drawing.Point(19, 19);
            this.lblOracleDesc1.MaximumSize = new System.Drawing.Size(280, 40);
            this.lblOracleDesc1.Name = "lblOracleDesc1";
            this.lblOracleDesc1.Size = new System.Drawing.Size(82, 15);
            this.lblOracleDesc1.TabIndex = 47;
            this.lblOracleDesc1.Text = "Oracle Desc1";
            this.lblOracleDesc1.Paint += new System.Windows.Forms.PaintEventHandler(this.Label_Paint);
            this.lblOracleDesc1.MouseHover += new System.EventHandler(this.lblDesc_MouseHover);
            // 
            // btnOraclekRestore_AdvBkpfrm
            // 
            this.btnOraclekRestore_AdvBkpfrm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOraclekRestore_AdvBkpfrm.AutoSize = true;
            this.btnOraclekRestore_AdvBkpfrm.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnOraclekRestore_AdvBkpfrm.BackColor = System.Drawing.Color.Transparent;
            this.btnOraclekRestore_AdvBkpfrm.BorderThicknes = 0;
            this.btnOraclekRestore_AdvBkpfrm.CornerRadius.All = 0;
            this.btnOraclekRestore_AdvBkpfrm.CornerRadius.BottomLeft = 0;
            this.btnOraclekRestore_AdvBkpfrm.CornerRadius.BottomRight = 0;
            this.btnOraclekRestore_AdvBkpfrm.CornerRadius.TopLeft = 0;
            this.btnOraclekRestore_AdvBkpfrm.CornerRadius.TopRight = 0;
            this.btnOraclekRestore_AdvBkpfrm.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnOraclekRestore_AdvBkpfrm.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnOraclekRestore_AdvBkpfrm.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnOraclekRestore_AdvBkpfrm.CustomStyle.ClickColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnOraclekRestore_AdvBkpfrm.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnOraclekRestore_AdvBkpfrm.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnOraclekRestore_AdvBkpfrm.CustomStyle.EndPoint1 = 0;
            this.btnOraclekRestore_AdvBkpfrm.CustomStyle.EndPoint2 = 0;
            this.btnOraclekRestore_AdvBkpfrm.CustomStyle.HasMultiColor = false;
            this.btnOraclekRestore_AdvBkpfrm.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnOraclekRestore_AdvBkpfrm.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(134)))), ((int)(((byte)(198)))));
            this.btnOraclekRestore_AdvBkpfrm.CustomStyle.NormalColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnOraclekRestore_AdvBkpfrm.CustomStyle.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnOraclekRestore_AdvBkpfrm.FlatAppearance.BorderSize = 0;
            this.btnOraclekRestore_AdvBkpfrm.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnOraclekRestore_AdvBkpfrm.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnOraclekRestore_AdvBkpfrm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOraclekRestore_AdvBkpfrm.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.btnOraclekRestore_AdvBkpfrm.ForeColor = System.Drawing.SystemColors.Window;
            this.btnOraclekRestore_AdvBkpfrm.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnOraclekRestore_AdvBkpfrm.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnOraclekRestore_AdvBkpfrm.ImageStyle.ShowImage = false;
            this.btnOraclekRestore_AdvBkpfrm.Location = new System.Drawing.Point(208, -3);
            this.btnOraclekRestore_AdvBkpfrm.MinimumSize = new System.Drawing.Size(85, 30);
            this.btnOraclekRestore_AdvBkpfrm.Name = "btnOraclekRestore_AdvBkpfrm";
            this.btnOraclekRestore_AdvBkpfrm.Size = new System.Drawing.Size(85, 30);
            this.btnOraclekRestore_AdvBkpfrm.TabIndex = 44;
            this.btnOraclekRestore_AdvBkpfrm.Text = "&Restore";
            this.btnOraclekRestore_AdvBkpfrm.UseVisualStyleBackColor = false;
            this.btnOraclekRestore_AdvBkpfrm.Visible = false;
            this.btnOraclekRestore_AdvBkpfrm.Click += new System.EventHandler(this.btnOraclekBackup_Click);
            // 
            // btnOraclekBackup_AdvBkpfrm
            // 
            this.btnOraclekBackup_AdvBkpfrm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOraclekBackup_AdvBkpfrm.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnOraclekBackup_AdvBkpfrm.BackColor = System.Drawing.Color.Transparent;
            this.btnOraclekBackup_AdvBkpfrm.BorderThicknes = 0;
            this.btnOraclekBackup_AdvBkpfrm.CornerRadius.All = 0;
            this.btnOraclekBackup_AdvBkpfrm.CornerRadius.BottomLeft = 0;
            this.btnOraclekBackup_AdvBkpfrm.CornerRadius.BottomRight = 0;
            this.btnOraclekBackup_AdvBkpfrm.CornerRadius.TopLeft = 0;
            this.btnOraclekBackup_AdvBkpfrm.CornerRadius.TopRight = 0;
            this.btnOraclekBackup_AdvBkpfrm.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnOraclekBackup_AdvBkpfrm.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnOraclekBackup_AdvBkpfrm.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnOraclekBackup_AdvBkpfrm.CustomStyle.ClickColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnOraclekBackup_AdvBkpfrm.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnOraclekBackup_AdvBkpfrm.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnOraclekBackup_AdvBkpfrm.CustomStyle.EndPoint1 = 0;
            this.btnOraclekBackup_AdvBkpfrm.CustomStyle.EndPoint2 = 0;
            this.btnOraclekBackup_AdvBkpfrm.CustomStyle.HasMultiColor = false;
            this.btnOraclekBackup_AdvBkpfrm.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnOraclekBackup_AdvBkpfrm.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(134)))), ((int)(((byte)(198)))));
            this.btnOraclekBackup_AdvBkpfrm.CustomStyle.NormalColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnOraclekBackup_AdvBkpfrm.CustomStyle.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnOraclekBackup_AdvBkpfrm.FlatAppearance.BorderSize = 0;
            this.btnOraclekBackup_AdvBkpfrm.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnOraclekBackup_AdvBkpfrm.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnOraclekBackup_AdvBkpfrm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOraclekBackup_AdvBkpfrm.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.btnOraclekBackup_AdvBkpfrm.ForeColor = System.Drawing.SystemColors.Window;
            this.btnOraclekBackup_AdvBkpfrm.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnOraclekBackup_AdvBkpfrm.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnOraclekBackup_AdvBkpfrm.ImageStyle.ShowImage = false;
            this.btnOraclekBackup_AdvBkpfrm.Location = new System.Drawing.Point(118, -3);
            this.btnOraclekBackup_AdvBkpfrm.Name = "btnOraclekBackup_AdvBkpfrm";
            this.btnOraclekBackup_AdvBkpfrm.Size = new System.Drawing.Size(85, 30);
            this.btnOraclekBackup_AdvBkpfrm.TabIndex = 43;
            this.btnOraclekBackup_AdvBkpfrm.Text = "&Backup";
            this.btnOraclekBackup_AdvBkpfrm.UseVisualStyleBackColor = false;
            this.btnOraclekBackup_AdvBkpfrm.Visible = false;
            this.btnOraclekBackup_AdvBkpfrm.Click += new System.EventHandler(this.btnOraclekBackup_Click);
            // 
            // pnlSQLServer
            // 
            this.pnlSQLServer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(248)))), ((int)(((byte)(250)))));
            this.pnlSQLServer.Controls.Add(this.SqlServerBufPanel);
            this.pnlSQLServer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlSQLServer.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.pnlSQLServer.Location = new System.Drawing.Point(18, 9);
            this.pnlSQLServer.Name = "pnlSQLServer";
            this.pnlSQLServer.Size = new System.Drawing.Size(352, 89);
            this.pnlSQLServer.TabIndex = 18;
            this.pnlSQLServer.Scroll += new System.Windows.Forms.ScrollEventHandler(this.AllPanels_Scroll);
            this.pnlSQLServer.Click += new System.EventHandler(this.pnlAdvBackupMouseHover);
            this.pnlSQLServer.Paint += new System.Windows.Forms.PaintEventHandler(this.AllPanels_Paint);
            this.pnlSQLServer.MouseHover += new System.EventHandler(this.pnlAdvBackupMouseHover);
            // 
            // SqlServerBufPanel
            // 
            this.SqlServerBufPanel.AutoScroll = true;
            this.SqlServerBufPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.SqlServerBufPanel.Controls.Add(this.lblSQLTitle);
            this.SqlServerBufPanel.Controls.Add(this.lblSQLDesc2);
            this.SqlServerBufPanel.Controls.Add(this.lblSQLDesc1);
            this.SqlServerBufPanel.Controls.Add(this.btnSQLRestore_AdvBkpfrm);
            this.SqlServerBufPanel.Controls.Add(this.btnSQLBackup_AdvBkpfrm);
            this.SqlServerBufPanel.Location = new System.Drawing.Point(1, 1);
            this.SqlServerBufPanel.Name = "SqlServerBufPanel";
            this.SqlServerBufPanel.Size = new System.Drawing.Size(350, 80);
            this.SqlServerBufPanel.TabIndex = 46;
            this.SqlServerBufPanel.Scroll += new System.Windows.Forms.ScrollEventHandler(this.AllPanels_Scroll);
            this.SqlServerBufPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.AllPanels_Paint);
            this.SqlServerBufPanel.MouseHover += new System.EventHandler(this.pnlAdvBackupMouseHover);
            // 
            // lblSQLTitle
            // 
            this.lblSQLTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSQLTitle.AutoSize = true;
            this.lblSQLTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblSQLTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(9)))), ((int)(((byte)(115)))), ((int)(((byte)(186)))));
            this.lblSQLTitle.Location = new System.Drawing.Point(11, 2);
            this.lblSQLTitle.Name = "lblSQLTitle";
            this.lblSQLTitle.Size = new System.Drawing.Size(57, 15);
            this.lblSQLTitle.TabIndex = 45;
            this.lblSQLTitle.Text = "SQL Title";
            // 
            // lblSQLDesc2
            // 
            this.lblSQLDesc2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSQLDesc2.AutoSize = true;
            this.lblSQLDesc2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblSQLDesc2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(49)))), ((int)(((byte)(81)))), ((int)(((byte)(102)))));
            this.lblSQLDesc2.Location = new System.Drawing.Point(21, 43);
            this.lblSQLDesc2.MaximumSize = new System.Drawing.Size(290, 40);
            this.lblSQLDesc2.Name = "lblSQLDesc2";
            this.lblSQLDesc2.Size = new System.Drawing.Size(70, 15);
            this.lblSQLDesc2.TabIndex = 44;
            this.lblSQLDesc2.Text = "SQL Desc2";
            this.lblSQLDesc2.Paint += new System.Windows.Forms.PaintEventHandler(this.Label_Paint);
            this.lblSQLDesc2.MouseHover += new System.EventHandler(this.lblDesc_MouseHover);
            // 
            // lblSQLDesc1
            // 
            this.lblSQLDesc1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSQLDesc1.AutoSize = true;
            this.lblSQLDesc1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblSQLDesc1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(49)))), ((int)(((byte)(81)))), ((int)(((byte)(102)))));
            this.lblSQLDesc1.Location = new System.Drawing.Point(21, 21);
            this.lblSQLDesc1.MaximumSize = new System.Drawing.Size(280, 40);
            this.lblSQLDesc1.Name = "lblSQLDesc1";
            this.lblSQLDesc1.Size = new System.Drawing.Size(70, 15);
            this.lblSQLDesc1.TabIndex = 43;
            this.lblSQLDesc1.Text = "SQL Desc1";
            this.lblSQLDesc1.Paint += new System.Windows.Forms.PaintEventHandler(this.Label_Paint);
            this.lblSQLDesc1.MouseHover += new System.EventHandler(this.lblDesc_MouseHover);
            // 
            // btnSQLRestore_AdvBkpfrm
            // 
            this.btnSQLRestore_AdvBkpfrm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSQLRestore_AdvBkpfrm.AutoSize = true;
            this.btnSQLRestore_AdvBkpfrm.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnSQLRestore_AdvBkpfrm.BackColor = System.Drawing.Color.Transparent;
            this.btnSQLRestore_AdvBkpfrm.BorderThicknes = 0;
            this.btnSQLRestore_AdvBkpfrm.CornerRadius.All = 0;
            this.btnSQLRestore_AdvBkpfrm.CornerRadius.BottomLeft = 0;
            this.btnSQLRestore_AdvBkpfrm.CornerRadius.BottomRight = 0;
            this.btnSQLRestore_AdvBkpfrm.CornerRadius.TopLeft = 0;
            this.btnSQLRestore_AdvBkpfrm.CornerRadius.TopRight = 0;
            this.btnSQLRestore_AdvBkpfrm.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSQLRestore_AdvBkpfrm.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnSQLRestore_AdvBkpfrm.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnSQLRestore_AdvBkpfrm.CustomStyle.ClickColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnSQLRestore_AdvBkpfrm.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnSQLRestore_AdvBkpfrm.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnSQLRestore_AdvBkpfrm.CustomStyle.EndPoint1 = 0;
            this.btnSQLRestore_AdvBkpfrm.CustomStyle.EndPoint2 = 0;
            this.btnSQLRestore_AdvBkpfrm.CustomStyle.HasMultiColor = false;
            this.btnSQLRestore_AdvBkpfrm.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnSQLRestore_AdvBkpfrm.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(134)))), ((int)(((byte)(198)))));
            this.btnSQLRestore_AdvBkpfrm.CustomStyle.NormalColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnSQLRestore_AdvBkpfrm.CustomStyle.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnSQLRestore_AdvBkpfrm.FlatAppearance.BorderSize = 0;
            this.btnSQLRestore_AdvBkpfrm.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnSQLRestore_AdvBkpfrm.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnSQLRestore_AdvBkpfrm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSQLRestore_AdvBkpfrm.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.btnSQLRestore_AdvBkpfrm.ForeColor = System.Drawing.SystemColors.Window;
            this.btnSQLRestore_AdvBkpfrm.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnSQLRestore_AdvBkpfrm.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnSQLRestore_AdvBkpfrm.ImageStyle.ShowImage = false;
            this.btnSQLRestore_AdvBkpfrm.Location = new System.Drawing.Point(205, 2);
            this.btnSQLRestore_AdvBkpfrm.MinimumSize = new System.Drawing.Size(85, 30);
            this.btnSQLRestore_AdvBkpfrm.Name = "btnSQLRestore_AdvBkpfrm";
            this.btnSQLRestore_AdvBkpfrm.Size = new System.Drawing.Size(85, 30);
            this.btnSQLRestore_AdvBkpfrm.TabIndex = 42;
            this.btnSQLRestore_AdvBkpfrm.Text = "&Restore";
            this.btnSQLRestore_AdvBkpfrm.UseVisualStyleBackColor = false;
            this.btnSQLRestore_AdvBkpfrm.Visible = false;
            this.btnSQLRestore_AdvBkpfrm.Click += new System.EventHandler(this.btnSqlBackup_Click);
            // 
            // btnSQLBackup_AdvBkpfrm
            // 
            this.btnSQLBackup_AdvBkpfrm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSQLBackup_AdvBkpfrm.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnSQLBackup_AdvBkpfrm.BackColor = System.Drawing.Color.Transparent;
            this.btnSQLBackup_AdvBkpfrm.BorderThicknes = 0;
            this.btnSQLBackup_AdvBkpfrm.CornerRadius.All = 0;
            this.btnSQLBackup_AdvBkpfrm.CornerRadius.BottomLeft = 0;
            this.btnSQLBackup_AdvBkpfrm.CornerRadius.BottomRight = 0;
            this.btnSQLBackup_AdvBkpfrm.CornerRadius.TopLeft = 0;
            this.btnSQLBackup_AdvBkpfrm.CornerRadius.TopRight = 0;
            this.btnSQLBackup_AdvBkpfrm.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSQLBackup_AdvBkpfrm.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnSQLBackup_AdvBkpfrm.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnSQLBackup_AdvBkpfrm.CustomStyle.ClickColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnSQLBackup_AdvBkpfrm.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnSQLBackup_AdvBkpfrm.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnSQLBackup_AdvBkpfrm.CustomStyle.EndPoint1 = 0;
            this.btnSQLBackup_AdvBkpfrm.CustomStyle.EndPoint2 = 0;
            this.btnSQLBackup_AdvBkpfrm.CustomStyle.HasMultiColor = false;
            this.btnSQLBackup_AdvBkpfrm.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnSQLBackup_AdvBkpfrm.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(134)))), ((int)(((byte)(198)))));
            this.btnSQLBackup_AdvBkpfrm.CustomStyle.NormalColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnSQLBackup_AdvBkpfrm.CustomStyle.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnSQLBackup_AdvBkpfrm.FlatAppearance.BorderSize = 0;
            this.btnSQLBackup_AdvBkpfrm.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnSQLBackup_AdvBkpfrm.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnSQLBackup_AdvBkpfrm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSQLBackup_AdvBkpfrm.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.btnSQLBackup_AdvBkpfrm.ForeColor = System.Drawing.SystemColors.Window;
            this.btnSQLBackup_AdvBkpfrm.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnSQLBackup_AdvBkpfrm.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnSQLBackup_AdvBkpfrm.ImageStyle.ShowImage = false;
            this.btnSQLBackup_AdvBkpfrm.Location = new System.Drawing.Point(115, 2);
            this.btnSQLBackup_AdvBkpfrm.Name = "btnSQLBackup_AdvBkpfrm";
            this.btnSQLBackup_AdvBkpfrm.Size = new System.Drawing.Size(85, 30);
            this.btnSQLBackup_AdvBkpfrm.TabIndex = 41;
            this.btnSQLBackup_AdvBkpfrm.Text = "&Backup";
            this.btnSQLBackup_AdvBkpfrm.UseVisualStyleBackColor = false;
            this.btnSQLBackup_AdvBkpfrm.Visible = false;
            this.btnSQLBackup_AdvBkpfrm.Click += new System.EventHandler(this.btnSqlBackup_Click);
            // 
            // pnlExchBrick
            // 
            this.pnlExchBrick.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(248)))), ((int)(((byte)(250)))));
            this.pnlExchBrick.Controls.Add(this.ExchBrickBufPanel);
            this.pnlExchBrick.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlExchBrick.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.pnlExchBrick.Location = new System.Drawing.Point(18, 106);
            this.pnlExchBrick.Name = "pnlExchBrick";
            this.pnlExchBrick.Size = new System.Drawing.Size(352, 89);
            this.pnlExchBrick.TabIndex = 19;
            this.pnlExchBrick.Scroll += new System.Windows.Forms.ScrollEventHandler(this.AllPanels_Scroll);
            this.pnlExchBrick.Click += new System.EventHandler(this.pnlAdvBackupMouseHover);
            this.pnlExchBrick.Paint += new System.Windows.Forms.PaintEventHandler(this.AllPanels_Paint);
            this.pnlExchBrick.MouseHover += new System.EventHandler(this.pnlAdvBackupMouseHover);
            // 
            // ExchBrickBufPanel
            // 
            this.ExchBrickBufPanel.AutoScroll = true;
            this.ExchBrickBufPanel.Controls.Add(this.lblBrickTitle);
            this.ExchBrickBufPanel.Controls.Add(this.lblBrickDesc2);
            this.ExchBrickBufPanel.Controls.Add(this.lblBrickDesc1);
            this.ExchBrickBufPanel.Controls.Add(this.btnExchBrickRestore_AdvBkpfrm);
            this.ExchBrickBufPanel.Controls.Add(this.btnExchBrickBackup_AdvBkpfrm);
            this.ExchBrickBufPanel.Location = new System.Drawing.Point(1, 1);
            this.ExchBrickBufPanel.Name = "ExchBrickBufPanel";
            this.ExchBrickBufPanel.Size = new System.Drawing.Size(347, 84);
            this.ExchBrickBufPanel.TabIndex = 48;
            this.ExchBrickBufPanel.Scroll += new System.Windows.Forms.ScrollEventHandler(this.AllPanels_Scroll);
            this.ExchBrickBufPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.AllPanels_Paint);
            this.ExchBrickBufPanel.MouseHover += new System.EventHandler(this.pnlAdvBackupMouseHover);
            // 
            // lblBrickTitle
            // 
            this.lblBrickTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblBrickTitle.AutoSize = true;
            this.lblBrickTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(9)))), ((int)(((byte)(115)))), ((int)(((byte)(186)))));
            this.lblBrickTitle.Location = new System.Drawing.Point(9, 1);
            this.lblBrickTitle.Name = "lblBrickTitle";
            this.lblBrickTitle.Size = new System.Drawing.Size(60, 15);
            this.lblBrickTitle.TabIndex = 47;
            this.lblBrickTitle.Text = "Brick Title";
            // 
            // lblBrickDesc2
            // 
            this.lblBrickDesc2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblBrickDesc2.AutoSize = true;
            this.lblBrickDesc2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(49)))), ((int)(((byte)(81)))), ((int)(((byte)(102)))));
            this.lblBrickDesc2.Location = new System.Drawing.Point(19, 42);
            this.lblBrickDesc2.MaximumSize = new System.Drawing.Size(290, 40);
            this.lblBrickDesc2.Name = "lblBrickDesc2";
            this.lblBrickDesc2.Size = new System.Drawing.Size(73, 15);
            this.lblBrickDesc2.TabIndex = 46;
            this.lblBrickDesc2.Text = "Brick Desc2";
            this.lblBrickDesc2.Paint += new System.Windows.Forms.PaintEventHandler(this.Label_Paint);
            this.lblBrickDesc2.MouseHover += new System.EventHandler(this.lblDesc_MouseHover);
            // 
            // lblBrickDesc1
            // 
            this.lblBrickDesc1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblBrickDesc1.AutoSize = true;
            this.lblBrickDesc1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(49)))), ((int)(((byte)(81)))), ((int)(((byte)(102)))));
            this.lblBrickDesc1.Location = new System.Drawing.Point(19, 20);
            this.lblBrickDesc1.MaximumSize = new System.Drawing.Size(290, 40);
            this.lblBrickDesc1.Name = "lblBrickDesc1";
            this.lblBrickDesc1.Size = new System.Drawing.Size(73, 15);
            this.lblBrickDesc1.TabIndex = 45;
            this.lblBrickDesc1.Text = "Brick Desc1";
            this.lblBrickDesc1.Paint += new System.Windows.Forms.PaintEventHandler(this.Label_Paint);
            this.lblBrickDesc1.MouseHover += new System.EventHandler(this.lblDesc_MouseHover);
            // 
            // btnExchBrickRestore_AdvBkpfrm
            // 
            this.btnExchBrickRestore_AdvBkpfrm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExchBrickRestore_AdvBkpfrm.AutoSize = true;
            this.btnExchBrickRestore_AdvBkpfrm.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnExchBrickRestore_AdvBkpfrm.BackColor = System.Drawing.Color.Transparent;
            this.btnExchBrickRestore_AdvBkpfrm.BorderThicknes = 0;
            this.btnExchBrickRestore_AdvBkpfrm.CornerRadius.All = 0;
            this.btnExchBrickRestore_AdvBkpfrm.CornerRadius.BottomLeft = 0;
            this.btnExchBrickRestore_AdvBkpfrm.CornerRadius.BottomRight = 0;
            this.btnExchBrickRestore_AdvBkpfrm.CornerRadius.TopLeft = 0;
            this.btnExchBrickRestore_AdvBkpfrm.CornerRadius.TopRight = 0;
            this.btnExchBrickRestore_AdvBkpfrm.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnExchBrickRestore_AdvBkpfrm.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnExchBrickRestore_AdvBkpfrm.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnExchBrickRestore_AdvBkpfrm.CustomStyle.ClickColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnExchBrickRestore_AdvBkpfrm.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnExchBrickRestore_AdvBkpfrm.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnExchBrickRestore_AdvBkpfrm.CustomStyle.EndPoint1 = 0;
            this.btnExchBrickRestore_AdvBkpfrm.CustomStyle.EndPoint2 = 0;
            this.btnExchBrickRestore_AdvBkpfrm.CustomStyle.HasMultiColor = false;
            this.btnExchBrickRestore_AdvBkpfrm.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnExchBrickRestore_AdvBkpfrm.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(134)))), ((int)(((byte)(198)))));
            this.btnExchBrickRestore_AdvBkpfrm.CustomStyle.NormalColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnExchBrickRestore_AdvBkpfrm.CustomStyle.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnExchBrickRestore_AdvBkpfrm.FlatAppearance.BorderSize = 0;
            this.btnExchBrickRestore_AdvBkpfrm.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnExchBrickRestore_AdvBkpfrm.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnExchBrickRestore_AdvBkpfrm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnExchBrickRestore_AdvBkpfrm.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.btnExchBrickRestore_AdvBkpfrm.ForeColor = System.Drawing.SystemColors.Window;
            this.btnExchBrickRestore_AdvBkpfrm.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnExchBrickRestore_AdvBkpfrm.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnExchBrickRestore_AdvBkpfrm.ImageStyle.ShowImage = false;
            this.btnExchBrickRestore_AdvBkpfrm.Location = new System.Drawing.Point(202, 1);
            this.btnExchBrickRestore_AdvBkpfrm.MinimumSize = new System.Drawing.Size(85, 30);
            this.btnExchBrickRestore_AdvBkpfrm.Name = "btnExchBrickRestore_AdvBkpfrm";
            this.btnExchBrickRestore_AdvBkpfrm.Size = new System.Drawing.Size(85, 30);
            this.btnExchBrickRestore_AdvBkpfrm.TabIndex = 44;
            this.btnExchBrickRestore_AdvBkpfrm.Text = "&Restore";
            this.btnExchBrickRestore_AdvBkpfrm.UseVisualStyleBackColor = false;
            this.btnExchBrickRestore_AdvBkpfrm.Visible = false;
            this.btnExchBrickRestore_AdvBkpfrm.Click += new System.EventHandler(this.btnExchBrickBackupRestore_Click);
            // 
            // btnExchBrickBackup_AdvBkpfrm
            // 
            this.btnExchBrickBackup_AdvBkpfrm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExchBrickBackup_AdvBkpfrm.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnExchBrickBackup_AdvBkpfrm.BackColor = System.Drawing.Color.Transparent;
            this.btnExchBrickBackup_AdvBkpfrm.BorderThicknes = 0;
            this.btnExchBrickBackup_AdvBkpfrm.CornerRadius.All = 0;
            this.btnExchBrickBackup_AdvBkpfrm.CornerRadius.BottomLeft = 0;
            this.btnExchBrickBackup_AdvBkpfrm.CornerRadius.BottomRight = 0;
            this.btnExchBrickBackup_AdvBkpfrm.CornerRadius.TopLeft = 0;
            this.btnExchBrickBackup_AdvBkpfrm.CornerRadius.TopRight = 0;
            this.btnExchBrickBackup_AdvBkpfrm.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnExchBrickBackup_AdvBkpfrm.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnExchBrickBackup_AdvBkpfrm.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnExchBrickBackup_AdvBkpfrm.CustomStyle.ClickColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnExchBrickBackup_AdvBkpfrm.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnExchBrickBackup_AdvBkpfrm.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnExchBrickBackup_AdvBkpfrm.CustomStyle.EndPoint1 = 0;
            this.btnExchBrickBackup_AdvBkpfrm.CustomStyle.EndPoint2 = 0;
            this.btnExchBrickBackup_AdvBkpfrm.CustomStyle.HasMultiColor = false;
            this.btnExchBrickBackup_AdvBkpfrm.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnExchBrickBackup_AdvBkpfrm.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(134)))), ((int)(((byte)(198)))));
            this.btnExchBrickBackup_AdvBkpfrm.CustomStyle.NormalColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnExchBrickBackup_AdvBkpfrm.CustomStyle.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnExchBrickBackup_AdvBkpfrm.FlatAppearance.BorderSize = 0;
            this.btnExchBrickBackup_AdvBkpfrm.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnExchBrickBackup_AdvBkpfrm.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnExchBrickBackup_AdvBkpfrm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnExchBrickBackup_AdvBkpfrm.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.btnExchBrickBackup_AdvBkpfrm.ForeColor = System.Drawing.SystemColors.Window;
            this.btnExchBrickBackup_AdvBkpfrm.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnExchBrickBackup_AdvBkpfrm.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnExchBrickBackup_AdvBkpfrm.ImageStyle.ShowImage = false;
            this.btnExchBrickBackup_AdvBkpfrm.Location = new System.Drawing.Point(112, 1);
            this.btnExchBrickBackup_AdvBkpfrm.Name = "btnExchBrickBackup_AdvBkpfrm";
            this.btnExchBrickBackup_AdvBkpfrm.Size = new System.Drawing.Size(85, 30);
            this.btnExchBrickBackup_AdvBkpfrm.TabIndex = 43;
            this.btnExchBrickBackup_AdvBkpfrm.Text = "&Backup";
            this.btnExchBrickBackup_AdvBkpfrm.UseVisualStyleBackColor = false;
            this.btnExchBrickBackup_AdvBkpfrm.Visible = false;
            this.btnExchBrickBackup_AdvBkpfrm.Click += new System.EventHandler(this.btnExchBrickBackupRestore_Click);
            // 
            // pnlExchServer
            // 
            this.pnlExchServer.AutoScroll = true;
            this.pnlExchServer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(248)))), ((int)(((byte)(250)))));
            this.pnlExchServer.Controls.Add(this.ExchServerBufPanel);
            this.pnlExchServer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlExchServer.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.pnlExchServer.Location = new System.Drawing.Point(391, 9);
            this.pnlExchServer.Name = "pnlExchServer";
            this.pnlExchServer.Size = new System.Drawing.Size(352, 89);
            this.pnlExchServer.TabIndex = 17;
            this.pnlExchServer.Scroll += new System.Windows.Forms.ScrollEventHandler(this.AllPanels_Scroll);
            this.pnlExchServer.Click += new System.EventHandler(this.pnlAdvBackupMouseHover);
            this.pnlExchServer.Paint += new System.Windows.Forms.PaintEventHandler(this.AllPanels_Paint);
            this.pnlExchServer.MouseHover += new System.EventHandler(this.pnlAdvBackupMouseHover);
            // 
            // ExchServerBufPanel
            // 
            this.ExchServerBufPanel.AutoScroll = true;
            this.ExchServerBufPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ExchServerBufPanel.Controls.Add(this.lblExchTitle);
            this.ExchServerBufPanel.Controls.Add(this.lblExchDesc2);
            this.ExchServerBufPanel.Controls.Add(this.lblExchDesc1);
            this.ExchServerBufPanel.Controls.Add(this.btnExchRestore_AdvBkpfrm);
            this.ExchServerBufPanel.Controls.Add(this.btnExchBackup_AdvBkpfrm);
            this.ExchServerBufPanel.Location = new System.Drawing.Point(1, 1);
            this.ExchServerBufPanel.Name = "ExchServerBufPanel";
            this.ExchServerBufPanel.Size = new System.Drawing.Size(350, 80);
            this.ExchServerBufPanel.TabIndex = 50;
            this.ExchServerBufPanel.Scroll += new System.Windows.Forms.ScrollEventHandler(this.AllPanels_Scroll);
            this.ExchServerBufPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.AllPanels_Paint);
            this.ExchServerBufPanel.MouseHover += new System.EventHandler(this.pnlAdvBackupMouseHover);
            // 
            // lblExchTitle
            // 
            this.lblExchTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblExchTitle.AutoSize = true;
            this.lblExchTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(9)))), ((int)(((byte)(115)))), ((int)(((byte)(186)))));
            this.lblExchTitle.Location = new System.Drawing.Point(11, 3);
            this.lblExchTitle.Name = "lblExchTitle";
            this.lblExchTitle.Size = new System.Drawing.Size(59, 15);
            this.lblExchTitle.TabIndex = 49;
            this.lblExchTitle.Text = "Exch Title";
            // 
            // lblExchDesc2
            // 
            this.lblExchDesc2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblExchDesc2.AutoSize = true;
            this.lblExchDesc2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(49)))), ((int)(((byte)(81)))), ((int)(((byte)(102)))));
            this.lblExchDesc2.Location = new System.Drawing.Point(21, 44);
            this.lblExchDesc2.MaximumSize = new System.Drawing.Size(290, 40);
            this.lblExchDesc2.Name = "lblExchDesc2";
            this.lblExchDesc2.Size = new System.Drawing.Size(72, 15);
            this.lblExchDesc2.TabIndex = 48;
            this.lblExchDesc2.Text = "Exch Desc2";
            this.lblExchDesc2.Paint += new System.Windows.Forms.PaintEventHandler(this.Label_Paint);
            this.lblExchDesc2.MouseHover += new System.EventHandler(this.lblDesc_MouseHover);
            // 
            // lblExchDesc1
            // 
            this.lblExchDesc1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblExchDesc1.AutoSize = true;
            this.lblExchDesc1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(49)))), ((int)(((byte)(81)))), ((int)(((byte)(102)))));
            this.lblExchDesc1.Location = new System.Drawing.Point(21, 22);
            this.lblExchDesc1.MaximumSize = new System.Drawing.Size(290, 40);
            this.lblExchDesc1.Name = "lblExchDesc1";
            this.lblExchDesc1.Size = new System.Drawing.Size(72, 15);
            this.lblExchDesc1.TabIndex = 47;
            this.lblExchDesc1.Text = "Exch Desc1";
            this.lblExchDesc1.Paint += new System.Windows.Forms.PaintEventHandler(this.Label_Paint);
            this.lblExchDesc1.MouseHover += new System.EventHandler(this.lblDesc_MouseHover);
            // 
            // btnExchRestore_AdvBkpfrm
            // 
            this.btnExchRestore_AdvBkpfrm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExchRestore_AdvBkpfrm.AutoSize = true;
            this.btnExchRestore_AdvBkpfrm.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnExchRestore_AdvBkpfrm.BackColor = System.Drawing.Color.Transparent;
            this.btnExchRestore_AdvBkpfrm.BorderThicknes = 0;
            this.btnExchRestore_AdvBkpfrm.CornerRadius.All = 0;
            this.btnExchRestore_AdvBkpfrm.CornerRadius.BottomLeft = 0;
            this.btnExchRestore_AdvBkpfrm.CornerRadius.BottomRight = 0;
            this.btnExchRestore_AdvBkpfrm.CornerRadius.TopLeft = 0;
            this.btnExchRestore_AdvBkpfrm.CornerRadius.TopRight = 0;
            this.btnExchRestore_AdvBkpfrm.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnExchRestore_AdvBkpfrm.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnExchRestore_AdvBkpfrm.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnExchRestore_AdvBkpfrm.CustomStyle.ClickColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnExchRestore_AdvBkpfrm.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnExchRestore_AdvBkpfrm.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnExchRestore_AdvBkpfrm.CustomStyle.EndPoint1 = 0;
            this.btnExchRestore_AdvBkpfrm.CustomStyle.EndPoint2 = 0;
            this.btnExchRestore_AdvBkpfrm.CustomStyle.HasMultiColor = false;
            this.btnExchRestore_AdvBkpfrm.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnExchRestore_AdvBkpfrm.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(134)))), ((int)(((byte)(198)))));
            this.btnExchRestore_AdvBkpfrm.CustomStyle.NormalColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnExchRestore_AdvBkpfrm.CustomStyle.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnExchRestore_AdvBkpfrm.FlatAppearance.BorderSize = 0;
            this.btnExchRestore_AdvBkpfrm.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnExchRestore_AdvBkpfrm.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnExchRestore_AdvBkpfrm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnExchRestore_AdvBkpfrm.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.btnExchRestore_AdvBkpfrm.ForeColor = System.Drawing.SystemColors.Window;
            this.btnExchRestore_AdvBkpfrm.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnExchRestore_AdvBkpfrm.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnExchRestore_AdvBkpfrm.ImageStyle.ShowImage = false;
            this.btnExchRestore_AdvBkpfrm.Location = new System.Drawing.Point(204, -3);
            this.btnExchRestore_AdvBkpfrm.MinimumSize = new System.Drawing.Size(85, 30);
            this.btnExchRestore_AdvBkpfrm.Name = "btnExchRestore_AdvBkpfrm";
            this.btnExchRestore_AdvBkpfrm.Size = new System.Drawing.Size(85, 30);
            this.btnExchRestore_AdvBkpfrm.TabIndex = 44;
            this.btnExchRestore_AdvBkpfrm.Text = "&Restore";
            this.btnExchRestore_AdvBkpfrm.UseVisualStyleBackColor = false;
            this.btnExchRestore_AdvBkpfrm.Visible = false;
            this.btnExchRestore_AdvBkpfrm.Click += new System.EventHandler(this.btnExchBackup_Click);
            // 
            // btnExchBackup_AdvBkpfrm
            // 
            this.btnExchBackup_AdvBkpfrm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExchBackup_AdvBkpfrm.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnExchBackup_AdvBkpfrm.BackColor = System.Drawing.Color.Transparent;
            this.btnExchBackup_AdvBkpfrm.BorderThicknes = 0;
            this.btnExchBackup_AdvBkpfrm.CornerRadius.All = 0;
            this.btnExchBackup_AdvBkpfrm.CornerRadius.BottomLeft = 0;
            this.btnExchBackup_AdvBkpfrm.CornerRadius.BottomRight = 0;
            this.btnExchBackup_AdvBkpfrm.CornerRadius.TopLeft = 0;
            this.btnExchBackup_AdvBkpfrm.CornerRadius.TopRight = 0;
            this.btnExchBackup_AdvBkpfrm.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnExchBackup_AdvBkpfrm.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnExchBackup_AdvBkpfrm.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnExchBackup_AdvBkpfrm.CustomStyle.ClickColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnExchBackup_AdvBkpfrm.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnExchBackup_AdvBkpfrm.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnExchBackup_AdvBkpfrm.CustomStyle.EndPoint1 = 0;
            this.btnExchBackup_AdvBkpfrm.CustomStyle.EndPoint2 = 0;
            this.btnExchBackup_AdvBkpfrm.CustomStyle.HasMultiColor = false;
            this.btnExchBackup_AdvBkpfrm.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnExchBackup_AdvBkpfrm.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(134)))), ((int)(((byte)(198)))));
            this.btnExchBackup_AdvBkpfrm.CustomStyle.NormalColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnExchBackup_AdvBkpfrm.CustomStyle.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnExchBackup_AdvBkpfrm.FlatAppearance.BorderSize = 0;
            this.btnExchBackup_AdvBkpfrm.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnExchBackup_AdvBkpfrm.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnExchBackup_AdvBkpfrm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnExchBackup_AdvBkpfrm.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.btnExchBackup_AdvBkpfrm.ForeColor = System.Drawing.SystemColors.Window;
            this.btnExchBackup_AdvBkpfrm.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnExchBackup_AdvBkpfrm.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnExchBackup_AdvBkpfrm.ImageStyle.ShowImage = false;
            this.btnExchBackup_AdvBkpfrm.Location = new System.Drawing.Point(114, -3);
            this.btnExchBackup_AdvBkpfrm.Name = "btnExchBackup_AdvBkpfrm";
            this.btnExchBackup_AdvBkpfrm.Size = new System.Drawing.Size(85, 30);
            this.btnExchBackup_AdvBkpfrm.TabIndex = 43;
            this.btnExchBackup_AdvBkpfrm.Text = "&Backup";
            this.btnExchBackup_AdvBkpfrm.UseVisualStyleBackColor = false;
            this.btnExchBackup_AdvBkpfrm.Visible = false;
            this.btnExchBackup_AdvBkpfrm.Click += new System.EventHandler(this.btnExchBackup_Click);
            // 
            // pnlSharePtServer
            // 
            this.pnlSharePtServer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(248)))), ((int)(((byte)(250)))));
            this.pnlSharePtServer.Controls.Add(this.SharePtBufPanel);
            this.pnlSharePtServer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlSharePtServer.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.pnlSharePtServer.Location = new System.Drawing.Point(391, 106);
            this.pnlSharePtServer.Name = "pnlSharePtServer";
            this.pnlSharePtServer.Size = new System.Drawing.Size(352, 89);
            this.pnlSharePtServer.TabIndex = 17;
            this.pnlSharePtServer.Scroll += new System.Windows.Forms.ScrollEventHandler(this.AllPanels_Scroll);
            this.pnlSharePtServer.Click += new System.EventHandler(this.pnlAdvBackupMouseHover);
            this.pnlSharePtServer.Paint += new System.Windows.Forms.PaintEventHandler(this.AllPanels_Paint);
            this.pnlSharePtServer.MouseHover += new System.EventHandler(this.pnlAdvBackupMouseHover);
            // 
            // SharePtBufPanel
            // 
            this.SharePtBufPanel.AutoScroll = true;
            this.SharePtBufPanel.Controls.Add(this.lblSharePtTitle);
            this.SharePtBufPanel.Controls.Add(this.lblSharePtDesc2);
            this.SharePtBufPanel.Controls.Add(this.lblSharePtDesc1);
            this.SharePtBufPanel.Controls.Add(this.btnSharePtRestore_AdvBkpfrm);
            this.SharePtBufPanel.Controls.Add(this.btnSharePtBackup_AdvBkpfrm);
            this.SharePtBufPanel.Location = new System.Drawing.Point(1, 1);
            this.SharePtBufPanel.Name = "SharePtBufPanel";
            this.SharePtBufPanel.Size = new System.Drawing.Size(348, 82);
            this.SharePtBufPanel.TabIndex = 50;
            this.SharePtBufPanel.Scroll += new System.Windows.Forms.ScrollEventHandler(this.AllPanels_Scroll);
            this.SharePtBufPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.AllPanels_Paint);
            this.SharePtBufPanel.MouseHover += new System.EventHandler(this.pnlAdvBackupMouseHover);
            // 
            // lblSharePtTitle
            // 
            this.lblSharePtTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSharePtTitle.AutoSize = true;
            this.lblSharePtTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(9)))), ((int)(((byte)(115)))), ((int)(((byte)(186)))));
            this.lblSharePtTitle.Location = new System.Drawing.Point(10, 3);
            this.lblSharePtTitle.Name = "lblSharePtTitle";
            this.lblSharePtTitle.Size = new System.Drawing.Size(94, 15);
            this.lblSharePtTitle.TabIndex = 49;
            this.lblSharePtTitle.Text = "SharePoint Title";
            // 
            // lblSharePtDesc2
            // 
            this.lblSharePtDesc2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSharePtDesc2.AutoSize = true;
            this.lblSharePtDesc2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(49)))), ((int)(((byte)(81)))), ((int)(((byte)(102)))));
            this.lblSharePtDesc2.Location = new System.Drawing.Point(20, 44);
            this.lblSharePtDesc2.MaximumSize = new System.Drawing.Size(290, 40);
            this.lblSharePtDesc2.Name = "lblSharePtDesc2";
            this.lblSharePtDesc2.Size = new System.Drawing.Size(107, 15);
            this.lblSharePtDesc2.TabIndex = 48;
            this.lblSharePtDesc2.Text = "SharePoint Desc2";
            this.lblSharePtDesc2.Paint += new System.Windows.Forms.PaintEventHandler(this.Label_Paint);
            this.lblSharePtDesc2.MouseHover += new System.EventHandler(this.lblDesc_MouseHover);
            // 
            // lblSharePtDesc1
            // 
            this.lblSharePtDesc1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSharePtDesc1.AutoSize = true;
            this.lblSharePtDesc1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(49)))), ((int)(((byte)(81)))), ((int)(((byte)(102)))));
            this.lblSharePtDesc1.Location = new System.Drawing.Point(20, 22);
            this.lblSharePtDesc1.MaximumSize = new System.Drawing.Size(290, 40);
            this.lblSharePtDesc1.Name = "lblSharePtDesc1";
            this.lblSharePtDesc1.Size = new System.Drawing.Size(107, 15);
            this.lblSharePtDesc1.TabIndex = 47;
            this.lblSharePtDesc1.Text = "SharePoint Desc1";
            this.lblSharePtDesc1.Paint += new System.Windows.Forms.PaintEventHandler(this.Label_Paint);
            this.lblSharePtDesc1.MouseHover += new System.EventHandler(this.lblDesc_MouseHover);
            // 
            // btnSharePtRestore_AdvBkpfrm
            // 
            this.btnSharePtRestore_AdvBkpfrm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSharePtRestore_AdvBkpfrm.AutoSize = true;
            this.btnSharePtRestore_AdvBkpfrm.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnSharePtRestore_AdvBkpfrm.BackColor = System.Drawing.Color.Transparent;
            this.btnSharePtRestore_AdvBkpfrm.BorderThicknes = 0;
            this.btnSharePtRestore_AdvBkpfrm.CornerRadius.All = 0;
            this.btnSharePtRestore_AdvBkpfrm.CornerRadius.BottomLeft = 0;
            this.btnSharePtRestore_AdvBkpfrm.CornerRadius.BottomRight = 0;
            this.btnSharePtRestore_AdvBkpfrm.CornerRadius.TopLeft = 0;
            this.btnSharePtRestore_AdvBkpfrm.CornerRadius.TopRight = 0;
            this.btnSharePtRestore_AdvBkpfrm.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSharePtRestore_AdvBkpfrm.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnSharePtRestore_AdvBkpfrm.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnSharePtRestore_AdvBkpfrm.CustomStyle.ClickColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnSharePtRestore_AdvBkpfrm.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnSharePtRestore_AdvBkpfrm.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnSharePtRestore_AdvBkpfrm.CustomStyle.EndPoint1 = 0;
            this.btnSharePtRestore_AdvBkpfrm.CustomStyle.EndPoint2 = 0;
            this.btnSharePtRestore_AdvBkpfrm.CustomStyle.HasMultiColor = false;
            this.btnSharePtRestore_AdvBkpfrm.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnSharePtRestore_AdvBkpfrm.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(134)))), ((int)(((byte)(198)))));
            this.btnSharePtRestore_AdvBkpfrm.CustomStyle.NormalColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnSharePtRestore_AdvBkpfrm.CustomStyle.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnSharePtRestore_AdvBkpfrm.FlatAppearance.BorderSize = 0;
            this.btnSharePtRestore_AdvBkpfrm.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnSharePtRestore_AdvBkpfrm.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnSharePtRestore_AdvBkpfrm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSharePtRestore_AdvBkpfrm.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.btnSharePtRestore_AdvBkpfrm.ForeColor = System.Drawing.SystemColors.Window;
            this.btnSharePtRestore_AdvBkpfrm.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnSharePtRestore_AdvBkpfrm.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnSharePtRestore_AdvBkpfrm.ImageStyle.ShowImage = false;
            this.btnSharePtRestore_AdvBkpfrm.Location = new System.Drawing.Point(203, 3);
            this.btnSharePtRestore_AdvBkpfrm.MinimumSize = new System.Drawing.Size(85, 30);
            this.btnSharePtRestore_AdvBkpfrm.Name = "btnSharePtRestore_AdvBkpfrm";
            this.btnSharePtRestore_AdvBkpfrm.Size = new System.Drawing.Size(85, 30);
            this.btnSharePtRestore_AdvBkpfrm.TabIndex = 44;
            this.btnSharePtRestore_AdvBkpfrm.Text = "&Restore";
            this.btnSharePtRestore_AdvBkpfrm.UseVisualStyleBackColor = false;
            this.btnSharePtRestore_AdvBkpfrm.Visible = false;
            this.btnSharePtRestore_AdvBkpfrm.Click += new System.EventHandler(this.btnSharePtBackupRestore_Click);
            // 
            // btnSharePtBackup_AdvBkpfrm
            // 
            this.btnSharePtBackup_AdvBkpfrm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSharePtBackup_AdvBkpfrm.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnSharePtBackup_AdvBkpfrm.BackColor = System.Drawing.Color.Transparent;
            this.btnSharePtBackup_AdvBkpfrm.BorderThicknes = 0;
            this.btnSharePtBackup_AdvBkpfrm.CornerRadius.All = 0;
            this.btnSharePtBackup_AdvBkpfrm.CornerRadius.BottomLeft = 0;
            this.btnSharePtBackup_AdvBkpfrm.CornerRadius.BottomRight = 0;
            this.btnSharePtBackup_AdvBkpfrm.CornerRadius.TopLeft = 0;
            this.btnSharePtBackup_AdvBkpfrm.CornerRadius.TopRight = 0;
            this.btnSharePtBackup_AdvBkpfrm.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSharePtBackup_AdvBkpfrm.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnSharePtBackup_AdvBkpfrm.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnSharePtBackup_AdvBkpfrm.CustomStyle.ClickColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnSharePtBackup_AdvBkpfrm.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnSharePtBackup_AdvBkpfrm.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnSharePtBackup_AdvBkpfrm.CustomStyle.EndPoint1 = 0;
            this.btnSharePtBackup_AdvBkpfrm.CustomStyle.EndPoint2 = 0;
            this.btnSharePtBackup_AdvBkpfrm.CustomStyle.HasMultiColor = false;
            this.btnSharePtBackup_AdvBkpfrm.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnSharePtBackup_AdvBkpfrm.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(134)))), ((int)(((byte)(198)))));
            this.btnSharePtBackup_AdvBkpfrm.CustomStyle.NormalColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnSharePtBackup_AdvBkpfrm.CustomStyle.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnSharePtBackup_AdvBkpfrm.FlatAppearance.BorderSize = 0;
            this.btnSharePtBackup_AdvBkpfrm.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnSharePtBackup_AdvBkpfrm.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnSharePtBackup_AdvBkpfrm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSharePtBackup_AdvBkpfrm.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.btnSharePtBackup_AdvBkpfrm.ForeColor = System.Drawing.SystemColors.Window;
            this.btnSharePtBackup_AdvBkpfrm.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnSharePtBackup_AdvBkpfrm.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnSharePtBackup_AdvBkpfrm.ImageStyle.ShowImage = false;
            this.btnSharePtBackup_AdvBkpfrm.Location = new System.Drawing.Point(113, 3);
            this.btnSharePtBackup_AdvBkpfrm.Name = "btnSharePtBackup_AdvBkpfrm";
            this.btnSharePtBackup_AdvBkpfrm.Size = new System.Drawing.Size(85, 30);
            this.btnSharePtBackup_AdvBkpfrm.TabIndex = 43;
            this.btnSharePtBackup_AdvBkpfrm.Text = "&Backup";
            this.btnSharePtBackup_AdvBkpfrm.UseVisualStyleBackColor = false;
            this.btnSharePtBackup_AdvBkpfrm.Visible = false;
            this.btnSharePtBackup_AdvBkpfrm.Click += new System.EventHandler(this.btnSharePtBackupRestore_Click);
            // 
            // sqlServerControl
            // 
            this.sqlServerControl.ApplicationDetails = null;
            this.sqlServerControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sqlServerControl.IsRestoreInProgress = false;
            this.sqlServerControl.Location = new System.Drawing.Point(0, 0);
            this.sqlServerControl.Name = "sqlServerControl";
            this.sqlServerControl.Size = new System.Drawing.Size(763, 497);
            this.sqlServerControl.TabIndex = 2;
            // 
            // oracleServerControl1
            // 
            this.oracleServerControl1.ApplicationDetails = null;
            this.oracleServerControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.oracleServerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.oracleServerControl1.IsRestoreInProgress = false;
            this.oracleServerControl1.Location = new System.Drawing.Point(0, 0);
            this.oracleServerControl1.Name = "oracleServerControl1";
            this.oracleServerControl1.Size = new System.Drawing.Size(763, 497);
            this.oracleServerControl1.TabIndex = 18;
            // 
            // exchangeServerControl
            // 
            this.exchangeServerControl.ApplicationDetails = null;
            this.exchangeServerControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.exchangeServerControl.IsRestoreInProgress = false;
            this.exchangeServerControl.Location = new System.Drawing.Point(0, 0);
            this.exchangeServerControl.Name = "exchangeServerControl";
            this.exchangeServerControl.Size = new System.Drawing.Size(763, 497);
            this.exchangeServerControl.TabIndex = 2;
            // 
            // exchBrickControl1
            // 
            this.exchBrickControl1.ApplicationDetails = null;
            this.exchBrickControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.exchBrickControl1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.exchBrickControl1.IsRestoreInProgress = false;
            this.exchBrickControl1.Location = new System.Drawing.Point(0, 0);
            this.exchBrickControl1.Margin = new System.Windows.Forms.Padding(4);
            this.exchBrickControl1.Name = "exchBrickControl1";
            this.exchBrickControl1.Size = new System.Drawing.Size(763, 497);
            this.exchBrickControl1.TabIndex = 19;
            // 
            // sharePointControl1
            // 
            this.sharePointControl1.ApplicationDetails = null;
            this.sharePointControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sharePointControl1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.sharePointControl1.IsRestoreInProgress = false;
            this.sharePointControl1.Location = new System.Drawing.Point(0, 0);
            this.sharePointControl1.Name = "sharePointControl1";
            this.sharePointControl1.Size = new System.Drawing.Size(763, 497);
            this.sharePointControl1.TabIndex = 20;
            // 
            // systemStateControl1
            // 
            this.systemStateControl1.ApplicationDetails = null;
            this.systemStateControl1.AutoSize = true;
            this.systemStateControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.systemStateControl1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.systemStateControl1.IsRestoreInProgress = false;
            this.systemStateControl1.Location = new System.Drawing.Point(0, 0);
            this.systemStateControl1.Name = "systemStateControl1";
            this.systemStateControl1.Size = new System.Drawing.Size(763, 497);
            this.systemStateControl1.TabIndex = 19;
            // 
            // hyperVControl1
            // 
            this.hyperVControl1.ApplicationDetails = null;
            this.hyperVControl1.bRestoreSuccess = false;
            this.hyperVControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.hyperVControl1.IsRestoreInProgress = false;
            this.hyperVControl1.Location = new System.Drawing.Point(0, 0);
            this.hyperVControl1.Name = "hyperVControl1";
            this.hyperVControl1.sConfig = null;
            this.hyperVControl1.Size = new System.Drawing.Size(763, 497);
            this.hyperVControl1.strRestoreErrorMsg = null;
            this.hyperVControl1.TabIndex = 20;
            // 
            // vMwareControl1
            // 
            this.vMwareControl1.AnyOneRestoreFail = false;
            this.vMwareControl1.ApplicationDetails = null;
            this.vMwareControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.vMwareControl1.BackColor = System.Drawing.Color.Transparent;
            this.vMwareControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.vMwareControl1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.vMwareControl1.IsRestoreInProgress = false;
            this.vMwareControl1.Location = new System.Drawing.Point(0, 0);
            this.vMwareControl1.Name = "vMwareControl1";
            this.vMwareControl1.Size = new System.Drawing.Size(763, 497);
            this.vMwareControl1.strRestoreFolder = null;
            this.vMwareControl1.TabIndex = 21;
            // 
            // office365Control1
            // 
            this.office365Control1.ApplicationDetails = null;
            this.office365Control1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.office365Control1.BackColor = System.Drawing.Color.Transparent;
            this.office365Control1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.office365Control1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.office365Control1.IsRestoreInProgress = false;
            this.office365Control1.Location = new System.Drawing.Point(0, 0);
            this.office365Control1.Name = "office365Control1";
            this.office365Control1.Size = new System.Drawing.Size(763, 497);
            this.office365Control1.TabIndex = 22;
            // 
            // AdvancedBackup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(251)))), ((int)(((byte)(253)))), ((int)(((byte)(254)))));
            this.Controls.Add(this.pnlHomeScreen);
            this.Controls.Add(this.sqlServerControl);
            this.Controls.Add(this.oracleServerControl1);
            this.Controls.Add(this.exchangeServerControl);
            this.Controls.Add(this.exchBrickControl1);
            this.Controls.Add(this.sharePointControl1);
            this.Controls.Add(this.systemStateControl1);
            this.Controls.Add(this.hyperVControl1);
            this.Controls.Add(this.vMwareControl1);
            this.Controls.Add(this.office365Control1);
            this.Name = "AdvancedBackup";
            this.Size = new System.Drawing.Size(763, 497);
            this.Load += new System.EventHandler(this.AdvancedBackup_Load);
            this.pnlHomeScreen.ResumeLayout(false);
            this.tbl_AdvBkpPnls.ResumeLayout(false);
            this.pnlOffice365.ResumeLayout(false);
            this.Office365BufPanel.ResumeLayout(false);
            this.Office365BufPanel.PerformLayout();
            this.pnlVMWare.ResumeLayout(false);
            this.VMWareBufPanel.ResumeLayout(false);
            this.VMWareBufPanel.PerformLayout();
            this.pnlHyperV.ResumeLayout(false);
            this.HyperVBufPanel.ResumeLayout(false);
            this.HyperVBufPanel.PerformLayout();
            this.pnlSysState.ResumeLayout(false);
            this.SysStateBufPanel.ResumeLayout(false);
            this.SysStateBufPanel.PerformLayout();
            this.pnlOracleServer.ResumeLayout(false);
            this.OracleServerBufPanel.ResumeLayout(false);
            this.OracleServerBufPanel.PerformLayout();
            this.pnlSQLServer.ResumeLayout(false);
            this.SqlServerBufPanel.ResumeLayout(false);
            this.SqlServerBufPanel.PerformLayout();
            this.pnlExchBrick.ResumeLayout(false);
            this.ExchBrickBufPanel.ResumeLayout(false);
            this.ExchBrickBufPanel.PerformLayout();
            this.pnlExchServer.ResumeLayout(false);
            this.ExchServerBufPanel.ResumeLayout(false);
            this.ExchServerBufPanel.PerformLayout();
            this.pnlSharePtServer.ResumeLayout(false);
            this.SharePtBufPanel.ResumeLayout(false);
            this.SharePtBufPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
