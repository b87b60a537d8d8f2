namespace BackupTray.Forms
{
    using System;
    using System.Drawing;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Windows.Forms;
    using IDComponent.AppResource;
    using IDComponent.Utility;
    using System.Collections.Generic;
    using System.Text;
    using UserControls.Utility;
    public class UpdateNotification : System.Windows.Forms.Form
    {
        #region Constant
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;
        #endregion

        #region DLL IMPORT
        [System.Runtime.InteropServices.DllImportAttribute("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        [System.Runtime.InteropServices.DllImportAttribute("user32.dll", EntryPoint = "ReleaseCapture")]
        public static extern bool ReleaseCapture();
        #endregion

        #region Private member variables
        private string LOCALPATH = string.Empty;
        private string FILEPATHNAME = string.Empty;
        private string IBCOMMON = string.Empty;
        private string IBWINIDRIVEINI = string.Empty;
        private string ELMERAIDRIVE = string.Empty;
        private string strUpdateLink = string.Empty;
        private string strTempFile = string.Empty;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox pic_Close;
        private System.Windows.Forms.PictureBox pict_Logo;
        private System.Windows.Forms.Timer timer_CloseForm;
        private System.Windows.Forms.Panel pnl_AutoUpdate;
        private System.Windows.Forms.FlowLayoutPanel pnlProgress;
        private System.Windows.Forms.Label lblDownloadPerc;
        private System.Windows.Forms.Label lblDownloading;
        private UserControls.CustomButton btnInstallUpdate;
        private System.Windows.Forms.Label lblRemindMe;
        private System.Windows.Forms.ComboBox cmbRemindMeFreq;
        private System.Windows.Forms.Label lblMessage_UPD;
        private UserControls.CustomButton btnClose;
        private UserControls.CustomButton btnCancel;
        private System.Windows.Forms.Panel pnlStopMsg;
        private UserControls.CustomButton btnNo;
        private UserControls.CustomButton btnYes;
        private System.Windows.Forms.Label LBLSTOPMSG;
        private System.Windows.Forms.FlowLayoutPanel pnlRemindMe;
        private System.Windows.Forms.Label lblBriveDorWin;
        private System.Windows.Forms.FlowLayoutPanel flowUpdateCloseBtn;
        private IDComponent.Utility.Util objUtil;
        System.Net.WebClient webClient = null;
        private Dictionary<int, string> dictAutoUpdateFrequencyItems;
        #endregion

        #region Constructor
        public UpdateNotification(string sVersionNumber, string sSetupName)
        {
            InitializeComponent();
            
            strSetupName = sSetupName;
            strUpdateLink = GetUpdateLink();
            string sProductName = IDComponent.Utility.Util.ProductName.Trim();

            LocalizationUtility.RenderControls(this);

            if (IDComponent.Utility.Util.IsCoBrandProduct)
            {
                this.lblBriveDorWin.Text = string.Format("{0} " + LocalizationUtility.GetLocalizedMessage("LBLIDRIVEWIN"), sProductName);
                this.lblBriveDorWin.Left = this.pnl_AutoUpdate.Left;
                this.pict_Logo.Hide();
            }
            else
            {
                this.pict_Logo.Image = global::BackupTray.Properties.Resources.preference_logo;
                this.lblBriveDorWin.Text = " " + LocalizationUtility.GetLocalizedMessage("LBLIDRIVEWIN");
                this.lblBriveDorWin.Left = this.pict_Logo.Right + 5;
            }
            this.lblMessage_UPD.Text = string.Format(LocalizationUtility.GetLocalizedMessage("LBLMESSAGE_UPD"), sProductName);
            this.cmbRemindMeFreq.Text = this.cmbRemindMeFreq.Items[0].ToString();

            FileReadWrite isAccess = new FileReadWrite();
            isAccess.GetLocalandAppDataPath(ref LOCALPATH, ref FILEPATHNAME);
            if (LOCALPATH == "")
            {
                LOCALPATH = System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\";
            }

            IBWINIDRIVEINI = ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
            ELMERAIDRIVE = ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
            IBCOMMON = ResourceDictionary.Resources.GetResource("IBCOMMON");
            objUtil = new IDComponent.Utility.Util(LOCALPATH, FILEPATHNAME);
            this.Icon = global::BackupTray.Properties.Resources.form_icon;
            this.Left = Screen.PrimaryScreen.WorkingArea.Right - this.Width - 10;
            this.Top = Screen.PrimaryScreen.WorkingArea.Bottom - this.Height - 10;
            LoadAutoUpdateFrequencyComboItems();
        }

        private void LoadAutoUpdateFrequencyComboItems()
        {
            dictAutoUpdateFrequencyItems = new Dictionary<int, string>();
            string sMultipleDaysItem = LocalizationUtility.GetLocalizationString("CMB_AUTOUPDATE_FREQ_DAYS");
            dictAutoUpdateFrequencyItems.Add(1, string.Format(LocalizationUtility.GetLocalizationString("CMB_AUTOUPDATE_FREQ_DAY"), 1));
            dictAutoUpdateFrequencyItems.Add(2, string.Format(sMultipleDaysItem, 2));
            dictAutoUpdateFrequencyItems.Add(4, string.Format(sMultipleDaysItem, 4));
            dictAutoUpdateFrequencyItems.Add(5, string.Format(sMultipleDaysItem, 5));
            dictAutoUpdateFrequencyItems.Add(10, string.Format(sMultipleDaysItem, 10));
            dictAutoUpdateFrequencyItems.Add(15, string.Format(sMultipleDaysItem, 15));
            this.cmbRemindMeFreq.DataSource = new BindingSource(dictAutoUpdateFrequencyItems, null);
            this.cmbRemindMeFreq.DisplayMember = "Value";
            this.cmbRemindMeFreq.ValueMember = "Key";
        }

        private void webClient_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            string sArguments = "/silent /dir=\"" + this.FILEPATHNAME + "\" autoupdate";

            try
            {
                if (e.Cancelled)
                {
                    return;
                }
                if (e.Error != null)
                {
                    this.objUtil.Write_Trace("Auto Update : " + e.Error);
                    this.lblDownloading.Text = LocalizationUtility.GetLocalizedMessage("MSG_UPDATE_DOWNLOAD_FAILED");
                    this.lblDownloadPerc.Visible = false;
                }
                else if (e.UserState != null && !string.IsNullOrEmpty(e.UserState.ToString()))
                {
                    this.strTempFile = e.UserState.ToString();
                    System.Diagnostics.Process process = new System.Diagnostics.Process();
                    System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                    startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                    startInfo.FileName = e.UserState.ToString();
                    startInfo.Arguments = sArguments;
                    process.StartInfo = startInfo;
                    try
                    {
                        process.Start();
                    }
                    catch (Exception ex)
                    {
                        this.objUtil.Write_Trace("webClient_DownloadFileCompleted Process start: " + ex.Message);
                    }
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                this.objUtil.Write_Trace("webClient_DownloadFileCompleted: " + ex.Message);
            }
        }
        #endregion

        #region Get UpdateLink
        private string GetUpdateLink()
        {
            string Downlink = ResourceDictionary.Resources.GetResource("CheckForUpdateLink");
            string applicationName = ResourceDictionary.Resources.GetResource("SAppName");

            if (IDComponent.Utility.Util.IsCoBrandProduct)
            {
                applicationName = IDComponent.Utility.Util.ProductName.Replace(" ", "");
            }    

            try
            {
                if (!string.IsNullOrEmpty(Downlink) && !string.IsNullOrEmpty(applicationName))
                {
                    bool bIsCustomBuildSetup = IDComponent.Utility.Util.IsCustomBuildSetup;
                    if (applicationName.ToLowerInvariant() == "idriveforwinevs")
                    {
                        Downlink = string.Format(Downlink, "BriveDorWin");
                    }
                    else if (applicationName.ToLowerInvariant() == "ibwin")
                    {
                        if (bIsCustomBuildSetup)
                        {
                            Downlink = ResourceDictionary.Resources.GetResource("CheckForUpdateLinkCustom");
                        }
                        else
                        {
                            Downlink = string.Format(Downlink, "ElmeRa");
                        }
                    }
                    else if (applicationName.ToLowerInvariant() == "idriveexpresswin")
                    {
                        Downlink = string.Format(Downlink, "BriveDorExpress");
                    }
                    else
                    {
                        Downlink = string.Format(Downlink, applicationName);
                    }

                    if (IDComponent.Utility.Util.IsCoBrandProduct && ResourceDictionary.Resources.GetResource("CheckForUpdateLinkCoBrand").Length > 0)
                    {
                        Downlink = ResourceDictionary.Resources.GetResource("CheckForUpdateLinkCoBrand") + strSetupName;
                    }
                }
            }
            catch (Exception)
            {
            }
            return Downlink;
        }
        public string strSetupName { get; set; }
        #endregion

        #region Form Events
        private void UpdateNotification_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                ReleaseCapture();
                SendMessage(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
            catch
            { }
        }

        private void pic_Close_Click(object sender, EventArgs e)
        {
            try
            {
                if (webClient != null && webClient.IsBusy)
                {
                    if (UserControls.MessageBoxForm.Show(string.Format(LocalizationUtility.GetLocalizedMessage("MSG_PROD_UPDATE_UNDERWAY"), IDComponent.Utility.Util.ProductName), UserControls.MessageBoxFormButtons.YesNo) == DialogResult.No)
                    {
                        return;
                    }
                    webClient.CancelAsync();
                }
                this.Close();
            }
            catch
            { }
        }

        private void btnInstallUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                SaveAutoUpdateFrequency();
                this.flowUpdateCloseBtn.Visible = false;
                this.pnlRemindMe.Hide();
                this.pnlProgress.Location = new System.Drawing.Point((this.pnl_AutoUpdate.Width - this.pnlProgress.Width) / 2, this.pnlRemindMe.Top);
                this.pnlProgress.Show();
                this.timer_CloseForm.Enabled = false;
                webClient = new System.Net.WebClient();
                webClient.DownloadFileCompleted += webClient_DownloadFileCompleted;
                webClient.DownloadProgressChanged += webClient_DownloadProgressChanged;

                string Setupname = strUpdateLink.Substring(strUpdateLink.LastIndexOf("/") + 1);
                string TempPath = Environment.GetEnvironmentVariable("temp", EnvironmentVariableTarget.Machine);
                
                if (!string.IsNullOrEmpty(TempPath))
                {
                    TempPath = TempPath + "\\" + ELMERAIDRIVE;
                }
                objUtil.Write_Trace("[TEMPPATH] Before downloading temppath : " + TempPath);
                if (!objUtil.ChkforWriteAccess_File(TempPath + "\\" + Setupname, Encoding.ASCII))
                {
                    TempPath = TempPath = LOCALPATH + "\\" + IBCOMMON + "\\" + ELMERAIDRIVE;
                    objUtil.Write_Trace("[TEMPPATH] Before downloading temppath, temppath is changed, new one is : " + TempPath);
                    if ( !objUtil.ChkforWriteAccess_Folder(TempPath))
                    {
                        objUtil.Write_Trace("btnInstallUpdate_Click Access: " + TempPath);
                        this.Close();
                        return;
                    }
                }
                string strDownlink = GetUpdateLink();

                if (System.IO.File.Exists(String.Format("{0}\\{1}", TempPath, Setupname)))
                {
                    System.IO.File.Delete(String.Format("{0}\\{1}", TempPath, Setupname));
                }

                webClient.DownloadFileAsync(new Uri(strDownlink), string.Format("{0}\\{1}", TempPath, Setupname), string.Format("{0}\\{1}", TempPath, Setupname));
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("btnInstallUpdate_Click: " + ex.Message);
            }
        }

        private void webClient_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            try
            {
                lblDownloadPerc.Text = e.ProgressPercentage + "%";
            }
            catch
            { }
        }

        private void UpdateNotification_Shown(object sender, EventArgs e)
        {
            try
            {
                DateTime tomorrowDate = DateTime.Now.AddDays(1);
                this.objUtil.WriteUserProfile(this.LOCALPATH + this.IBCOMMON + "\\", this.IBWINIDRIVEINI, this.ELMERAIDRIVE, "AutoUpdateDate", tomorrowDate.ToString("dd-MM-yyyy").Trim());
            }
            catch
            { }
        }

        private void timer_CloseForm_Tick(object sender, EventArgs e)
        {
            try
            {
                this.Close();
            }
            catch
            { }
        }

        private void DrawRoundedRectangle(Graphics gfx, Rectangle Bounds, int CornerRadius, Pen DrawPen, Color FillColor)
        {
            try
            {
                int strokeOffset = Convert.ToInt32(Math.Ceiling(DrawPen.Width));
                Bounds = Rectangle.Inflate(Bounds, -strokeOffset, -strokeOffset);
                DrawPen.EndCap = DrawPen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                System.Drawing.Drawing2D.GraphicsPath graphicsPath = new System.Drawing.Drawing2D.GraphicsPath();
                graphicsPath.AddArc(Bounds.X, Bounds.Y, CornerRadius, CornerRadius, 180, 90);
                graphicsPath.AddArc(Bounds.X + Bounds.Width - CornerRadius, Bounds.Y, CornerRadius, CornerRadius, 270, 90);
                graphicsPath.AddArc(Bounds.X + Bounds.Width - CornerRadius, Bounds.Y + Bounds.Height - CornerRadius, CornerRadius, CornerRadius, 0, 90);
                graphicsPath.AddArc(Bounds.X, Bounds.Y + Bounds.Height - CornerRadius, CornerRadius, CornerRadius, 90, 90);
                graphicsPath.CloseAllFigures();
                gfx.FillPath(new SolidBrush(FillColor), graphicsPath);
                gfx.DrawPath(DrawPen, graphicsPath);
            }
            catch
            { }
        }

        private void pnl_AutoUpdate_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Pen p = new Pen(System.Drawing.Color.FromArgb(197, 212, 221));
            p.Dispose();
            Rectangle r1 = new Rectangle(-1, -1, this.pnl_AutoUpdate.Width + 1, this.pnl_AutoUpdate.Height + 1);
            p = new Pen(System.Drawing.Color.FromArgb(132, 190, 231));
            DrawRoundedRectangle(g, r1, 1, p, System.Drawing.Color.Transparent);
            p.Dispose();
        }

        private void UpdateNotification_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Pen p = new Pen(System.Drawing.Color.FromArgb(197, 212, 221));
            Graphics f = this.CreateGraphics();
            p.Dispose();
            Rectangle r1 = new Rectangle(-1, -1, this.Width + 1, this.Height + 1);
            p = new Pen(System.Drawing.Color.FromArgb(132, 190, 231));
            Graphics g1 = this.CreateGraphics();
            DrawRoundedRectangle(g, r1, 1, p, System.Drawing.Color.Transparent);
            p.Dispose();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            SaveAutoUpdateFrequency();
            this.Close();
        }

        private void SaveAutoUpdateFrequency()
        {
            try
            {
                int intRemindDays = (int)cmbRemindMeFreq.SelectedValue;
                if(intRemindDays != 1)
                {
                    DateTime remindDate = DateTime.Now.AddDays(intRemindDays);
                    this.objUtil.WriteUserProfile(this.LOCALPATH + this.IBCOMMON + "\\", this.IBWINIDRIVEINI, this.ELMERAIDRIVE, "AutoUpdateDate", remindDate.ToString("dd-MM-yyyy").Trim());
                }
                
            }
            catch
            { }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                if (webClient != null && webClient.IsBusy)
                {
                    this.pnlStopMsg.Location = this.pnlProgress.Location;
                    this.pnlProgress.Hide();
                    this.pnlStopMsg.Show();
                }
                else
                {
                    this.Close();
                }
            }
            catch
            { }
        }

        private void btnYes_Click(object sender, EventArgs e)
        {
            if (webClient != null && webClient.IsBusy)
            {
                webClient.CancelAsync();
            }
            this.Close();
        }

        private void btnNo_Click(object sender, EventArgs e)
        {
            this.pnlProgress.Show();
            this.pnlStopMsg.Hide();
        }
        #endregion

        #region Windows Form Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateNotification));
            this.pic_Close = new System.Windows.Forms.PictureBox();
            this.pict_Logo = new System.Windows.Forms.PictureBox();
            this.timer_CloseForm = new System.Windows.Forms.Timer(this.components);
            this.pnl_AutoUpdate = new System.Windows.Forms.Panel();
            this.flowUpdateCloseBtn = new System.Windows.Forms.FlowLayoutPanel();
            this.btnInstallUpdate = new UserControls.CustomButton();
            this.btnClose = new UserControls.CustomButton();
            this.pnlRemindMe = new System.Windows.Forms.FlowLayoutPanel();
            this.lblRemindMe = new System.Windows.Forms.Label();
            this.cmbRemindMeFreq = new System.Windows.Forms.ComboBox();
            this.pnlStopMsg = new System.Windows.Forms.Panel();
            this.btnNo = new UserControls.CustomButton();
            this.btnYes = new UserControls.CustomButton();
            this.LBLSTOPMSG = new System.Windows.Forms.Label();
            this.pnlProgress = new System.Windows.Forms.FlowLayoutPanel();
            this.lblDownloadPerc = new System.Windows.Forms.Label();
            this.lblDownloading = new System.Windows.Forms.Label();
            this.btnCancel = new UserControls.CustomButton();
            this.lblMessage_UPD = new System.Windows.Forms.Label();
            this.lblBriveDorWin = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pic_Close)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pict_Logo)).BeginInit();
            this.pnl_AutoUpdate.SuspendLayout();
            this.flowUpdateCloseBtn.SuspendLayout();
            this.pnlRemindMe.SuspendLayout();
            this.pnlStopMsg.SuspendLayout();
            this.pnlProgress.SuspendLayout();
            this.SuspendLayout();
            // 
            // pic_Close
            // 
            this.pic_Close.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.pic_Close.BackColor = System.Drawing.Color.Transparent;
            this.pic_Close.Image = ((System.Drawing.Image)(resources.GetObject("pic_Close.Image")));
            this.pic_Close.Location = new System.Drawing.Point(437, 7);
            this.pic_Close.Name = "pic_Close";
            this.pic_Close.Size = new System.Drawing.Size(9, 10);
            this.pic_Close.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pic_Close.TabIndex = 129;
            this.pic_Close.TabStop = false;
            this.pic_Close.Visible = false;
            this.pic_Close.Click += new System.EventHandler(this.pic_Close_Click);
            // 
            // pict_Logo
            // 
            this.pict_Logo.BackColor = System.Drawing.Color.Transparent;
            this.pict_Logo.Image = global::BackupTray.Properties.Resources.ide_pref_logo;
            this.pict_Logo.Location = new System.Drawing.Point(12, 7);
            this.pict_Logo.Name = "pict_Logo";
            this.pict_Logo.Size = new System.Drawing.Size(91, 36);
            this.pict_Logo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pict_Logo.TabIndex = 130;
            this.pict_Logo.TabStop = false;
            // 
            // timer_CloseForm
            // 
            this.timer_CloseForm.Enabled = true;
            this.timer_CloseForm.Interval = 36000000;
            this.timer_CloseForm.Tick += new System.EventHandler(this.timer_CloseForm_Tick);
            // 
            // pnl_AutoUpdate
            // 
            this.pnl_AutoUpdate.BackColor = System.Drawing.Color.FromArgb(218, 230, 240);
            this.pnl_AutoUpdate.Controls.Add(this.flowUpdateCloseBtn);
            this.pnl_AutoUpdate.Controls.Add(this.pnlRemindMe);
            this.pnl_AutoUpdate.Controls.Add(this.pnlStopMsg);
            this.pnl_AutoUpdate.Controls.Add(this.pnlProgress);
            this.pnl_AutoUpdate.Controls.Add(this.lblMessage_UPD);
            this.pnl_AutoUpdate.Location = new System.Drawing.Point(20, 61);
            this.pnl_AutoUpdate.Name = "pnl_AutoUpdate";
            this.pnl_AutoUpdate.Size = new System.Drawing.Size(414, 149);
            this.pnl_AutoUpdate.TabIndex = 136;
            this.pnl_AutoUpdate.Paint += new System.Windows.Forms.PaintEventHandler(this.pnl_AutoUpdate_Paint);
            // 
            // flowUpdateCloseBtn
            // 
            this.flowUpdateCloseBtn.Controls.Add(this.btnInstallUpdate);
            this.flowUpdateCloseBtn.Controls.Add(this.btnClose);
            this.flowUpdateCloseBtn.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flowUpdateCloseBtn.Location = new System.Drawing.Point(35, 102);
            this.flowUpdateCloseBtn.Name = "flowUpdateCloseBtn";
            this.flowUpdateCloseBtn.Size = new System.Drawing.Size(376, 37);
            this.flowUpdateCloseBtn.TabIndex = 141;
            // 
            // btnInstallUpdate
            // 
            this.btnInstallUpdate.AutoSize = true;
            this.btnInstallUpdate.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnInstallUpdate.BackColor = System.Drawing.Color.Transparent;
            this.btnInstallUpdate.BorderThicknes = 0;
            this.btnInstallUpdate.CornerRadius.All = 0;
            this.btnInstallUpdate.CornerRadius.BottomLeft = 0;
            this.btnInstallUpdate.CornerRadius.BottomRight = 0;
            this.btnInstallUpdate.CornerRadius.TopLeft = 0;
            this.btnInstallUpdate.CornerRadius.TopRight = 0;
            this.btnInstallUpdate.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnInstallUpdate.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnInstallUpdate.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(0, 73, 122);
            this.btnInstallUpdate.CustomStyle.ClickColor = System.Drawing.Color.FromArgb(0, 73, 122);
            this.btnInstallUpdate.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnInstallUpdate.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnInstallUpdate.CustomStyle.EndPoint1 = 0;
            this.btnInstallUpdate.CustomStyle.EndPoint2 = 0;
            this.btnInstallUpdate.CustomStyle.HasMultiColor = false;
            this.btnInstallUpdate.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(0, 53, 96);
            this.btnInstallUpdate.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(38, 134, 198);
            this.btnInstallUpdate.CustomStyle.NormalColor = System.Drawing.Color.FromArgb(0, 113, 188);
            this.btnInstallUpdate.CustomStyle.SelectionColor = System.Drawing.Color.FromArgb(38, 134, 198);
            this.btnInstallUpdate.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(213, 228, 239);
            this.btnInstallUpdate.FlatAppearance.BorderSize = 0;
            this.btnInstallUpdate.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnInstallUpdate.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnInstallUpdate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnInstallUpdate.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.btnInstallUpdate.ForeColor = System.Drawing.SystemColors.Window;
            this.btnInstallUpdate.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnInstallUpdate.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnInstallUpdate.ImageStyle.ShowImage = false;
            this.btnInstallUpdate.Location = new System.Drawing.Point(246, 3);
            this.btnInstallUpdate.Margin = new System.Windows.Forms.Padding(5, 3, 35, 3);
            this.btnInstallUpdate.MinimumSize = new System.Drawing.Size(0, 30);
            this.btnInstallUpdate.Name = "btnInstallUpdate";
            this.btnInstallUpdate.Size = new System.Drawing.Size(95, 30);
            this.btnInstallUpdate.TabIndex = 137;
            this.btnInstallUpdate.Text = "Update Now";
            this.btnInstallUpdate.UseVisualStyleBackColor = false;
            this.btnInstallUpdate.Click += new System.EventHandler(this.btnInstallUpdate_Click);
            // 
            // btnClose
            // 
            this.btnClose.AutoSize = true;
            this.btnClose.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnClose.BackColor = System.Drawing.Color.Transparent;
            this.btnClose.BorderThicknes = 0;
            this.btnClose.CornerRadius.All = 0;
            this.btnClose.CornerRadius.BottomLeft = 0;
            this.btnClose.CornerRadius.BottomRight = 0;
            this.btnClose.CornerRadius.TopLeft = 0;
            this.btnClose.CornerRadius.TopRight = 0;
            this.btnClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnClose.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnClose.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(0, 73, 122);
            this.btnClose.CustomStyle.ClickColor = System.Drawing.Color.FromArgb(169, 214, 244);
            this.btnClose.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnClose.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnClose.CustomStyle.EndPoint1 = 0;
            this.btnClose.CustomStyle.EndPoint2 = 0;
            this.btnClose.CustomStyle.HasMultiColor = false;
            this.btnClose.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(0, 73, 122);
            this.btnClose.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(220, 241, 255);
            this.btnClose.CustomStyle.NormalColor = System.Drawing.Color.White;
            this.btnClose.CustomStyle.SelectionColor = System.Drawing.Color.FromArgb(220, 241, 255);
            this.btnClose.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(213, 228, 239);
            this.btnClose.FlatAppearance.BorderSize = 0;
            this.btnClose.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnClose.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClose.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.btnClose.ForeColor = System.Drawing.Color.FromArgb(0, 113, 188);
            this.btnClose.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnClose.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnClose.ImageStyle.ShowImage = false;
            this.btnClose.Location = new System.Drawing.Point(185, 3);
            this.btnClose.MinimumSize = new System.Drawing.Size(0, 30);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(53, 30);
            this.btnClose.TabIndex = 139;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // pnlRemindMe
            // 
            this.pnlRemindMe.AutoSize = true;
            this.pnlRemindMe.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlRemindMe.BackColor = System.Drawing.Color.Transparent;
            this.pnlRemindMe.Controls.Add(this.lblRemindMe);
            this.pnlRemindMe.Controls.Add(this.cmbRemindMeFreq);
            this.pnlRemindMe.Location = new System.Drawing.Point(22, 77);
            this.pnlRemindMe.Name = "pnlRemindMe";
            this.pnlRemindMe.Size = new System.Drawing.Size(175, 23);
            this.pnlRemindMe.TabIndex = 136;
            // 
            // lblRemindMe
            // 
            this.lblRemindMe.AutoSize = true;
            this.lblRemindMe.BackColor = System.Drawing.Color.Transparent;
            this.lblRemindMe.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblRemindMe.ForeColor = System.Drawing.Color.FromArgb(45, 80, 104);
            this.lblRemindMe.Location = new System.Drawing.Point(3, 3);
            this.lblRemindMe.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.lblRemindMe.Name = "lblRemindMe";
            this.lblRemindMe.Size = new System.Drawing.Size(103, 16);
            this.lblRemindMe.TabIndex = 134;
            this.lblRemindMe.Text = "Remind me after";
            // 
            // cmbRemindMeFreq
            // 
            this.cmbRemindMeFreq.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRemindMeFreq.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.cmbRemindMeFreq.FormattingEnabled = true;
            this.cmbRemindMeFreq.Items.AddRange(new object[] {
            "1 day",
            "2 days",
            "3 days",
            "4 days",
            "5 days",
            "10 days",
            "15 days"});
            this.cmbRemindMeFreq.Location = new System.Drawing.Point(109, 0);
            this.cmbRemindMeFreq.Margin = new System.Windows.Forms.Padding(0);
            this.cmbRemindMeFreq.Name = "cmbRemindMeFreq";
            this.cmbRemindMeFreq.Size = new System.Drawing.Size(66, 23);
            this.cmbRemindMeFreq.TabIndex = 133;
            // 
            // pnlStopMsg
            // 
            this.pnlStopMsg.AutoSize = true;
            this.pnlStopMsg.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlStopMsg.BackColor = System.Drawing.Color.Transparent;
            this.pnlStopMsg.Controls.Add(this.btnNo);
            this.pnlStopMsg.Controls.Add(this.btnYes);
            this.pnlStopMsg.Controls.Add(this.LBLSTOPMSG);
            this.pnlStopMsg.Location = new System.Drawing.Point(89, 59);
            this.pnlStopMsg.Name = "pnlStopMsg";
            this.pnlStopMsg.Size = new System.Drawing.Size(231, 43);
            this.pnlStopMsg.TabIndex = 140;
            this.pnlStopMsg.Visible = false;
            // 
            // btnNo
            // 
            this.btnNo.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnNo.BackColor = System.Drawing.Color.Transparent;
            this.btnNo.BorderThicknes = 0;
            this.btnNo.CornerRadius.All = 4;
            this.btnNo.CornerRadius.BottomLeft = 4;
            this.btnNo.CornerRadius.BottomRight = 4;
            this.btnNo.CornerRadius.TopLeft = 4;
            this.btnNo.CornerRadius.TopRight = 4;
            this.btnNo.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnNo.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnNo.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(219, 208, 121);
            this.btnNo.CustomStyle.ClickColor = System.Drawing.Color.FromArgb(9, 114, 159);
            this.btnNo.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnNo.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnNo.CustomStyle.EndPoint1 = 0;
            this.btnNo.CustomStyle.EndPoint2 = 0;
            this.btnNo.CustomStyle.HasMultiColor = false;
            this.btnNo.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(234, 183, 28);
            this.btnNo.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(38, 134, 198);
            this.btnNo.CustomStyle.NormalColor = System.Drawing.Color.FromArgb(22, 144, 196);
            this.btnNo.CustomStyle.SelectionColor = System.Drawing.Color.FromArgb(15, 119, 177);
            this.btnNo.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(213, 228, 239);
            this.btnNo.FlatAppearance.BorderSize = 0;
            this.btnNo.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnNo.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnNo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnNo.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.btnNo.ForeColor = System.Drawing.SystemColors.Window;
            this.btnNo.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnNo.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnNo.ImageStyle.ShowImage = false;
            this.btnNo.Location = new System.Drawing.Point(77, 19);
            this.btnNo.Name = "btnNo";
            this.btnNo.Size = new System.Drawing.Size(33, 21);
            this.btnNo.TabIndex = 141;
            this.btnNo.Text = "No";
            this.btnNo.UseVisualStyleBackColor = false;
            this.btnNo.Click += new System.EventHandler(this.btnNo_Click);
            // 
            // btnYes
            // 
            this.btnYes.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnYes.BackColor = System.Drawing.Color.Transparent;
            this.btnYes.BorderThicknes = 0;
            this.btnYes.CornerRadius.All = 0;
            this.btnYes.CornerRadius.BottomLeft = 0;
            this.btnYes.CornerRadius.BottomRight = 0;
            this.btnYes.CornerRadius.TopLeft = 0;
            this.btnYes.CornerRadius.TopRight = 0;
            this.btnYes.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnYes.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnYes.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(0, 73, 122);
            this.btnYes.CustomStyle.ClickColor = System.Drawing.Color.FromArgb(0, 73, 122);
            this.btnYes.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnYes.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnYes.CustomStyle.EndPoint1 = 0;
            this.btnYes.CustomStyle.EndPoint2 = 0;
            this.btnYes.CustomStyle.HasMultiColor = false;
            this.btnYes.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(0, 53, 96);
            this.btnYes.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(38, 134, 198);
            this.btnYes.CustomStyle.NormalColor = System.Drawing.Color.FromArgb(0, 113, 188);
            this.btnYes.CustomStyle.SelectionColor = System.Drawing.Color.FromArgb(38, 134, 198);
            this.btnYes.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(213, 228, 239);
            this.btnYes.FlatAppearance.BorderSize = 0;
            this.btnYes.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnYes.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnYes.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnYes.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.btnYes.ForeColor = System.Drawing.SystemColors.Window;
            this.btnYes.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnYes.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnYes.ImageStyle.ShowImage = false;
            this.btnYes.Location = new System.Drawing.Point(109, 19);
            this.btnYes.Name = "btnYes";
            this.btnYes.Size = new System.Drawing.Size(40, 21);
            this.btnYes.TabIndex = 140;
            this.btnYes.Text = "Yes";
            this.btnYes.UseVisualStyleBackColor = false;
            this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
            // 
            // LBLSTOPMSG
            // 
            this.LBLSTOPMSG.AutoSize = true;
            this.LBLSTOPMSG.BackColor = System.Drawing.Color.Transparent;
            this.LBLSTOPMSG.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.LBLSTOPMSG.ForeColor = System.Drawing.Color.FromArgb(45, 80, 104);
            this.LBLSTOPMSG.Location = new System.Drawing.Point(4, 2);
            this.LBLSTOPMSG.Name = "LBLSTOPMSG";
            this.LBLSTOPMSG.Size = new System.Drawing.Size(224, 16);
            this.LBLSTOPMSG.TabIndex = 135;
            this.LBLSTOPMSG.Text = "Would you like to stop the operation?";
            // 
            // pnlProgress
            // 
            this.pnlProgress.AutoSize = true;
            this.pnlProgress.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlProgress.BackColor = System.Drawing.Color.Transparent;
            this.pnlProgress.Controls.Add(this.lblDownloadPerc);
            this.pnlProgress.Controls.Add(this.lblDownloading);
            this.pnlProgress.Controls.Add(this.btnCancel);
            this.pnlProgress.Location = new System.Drawing.Point(13, 117);
            this.pnlProgress.Name = "pnlProgress";
            this.pnlProgress.Size = new System.Drawing.Size(188, 30);
            this.pnlProgress.TabIndex = 138;
            this.pnlProgress.Visible = false;
            // 
            // lblDownloadPerc
            // 
            this.lblDownloadPerc.AutoSize = true;
            this.lblDownloadPerc.BackColor = System.Drawing.Color.Transparent;
            this.lblDownloadPerc.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblDownloadPerc.ForeColor = System.Drawing.Color.FromArgb(45, 80, 104);
            this.lblDownloadPerc.Location = new System.Drawing.Point(3, 6);
            this.lblDownloadPerc.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.lblDownloadPerc.Name = "lblDownloadPerc";
            this.lblDownloadPerc.Size = new System.Drawing.Size(27, 16);
            this.lblDownloadPerc.TabIndex = 134;
            this.lblDownloadPerc.Text = "0%";
            // 
            // lblDownloading
            // 
            this.lblDownloading.AutoSize = true;
            this.lblDownloading.BackColor = System.Drawing.Color.Transparent;
            this.lblDownloading.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblDownloading.ForeColor = System.Drawing.Color.FromArgb(45, 80, 104);
            this.lblDownloading.Location = new System.Drawing.Point(36, 6);
            this.lblDownloading.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.lblDownloading.Name = "lblDownloading";
            this.lblDownloading.Size = new System.Drawing.Size(101, 16);
            this.lblDownloading.TabIndex = 135;
            this.lblDownloading.Text = "Downloading ... ";
            // 
            // btnCancel
            // 
            this.btnCancel.AutoSize = true;
            this.btnCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnCancel.BackColor = System.Drawing.Color.Transparent;
            this.btnCancel.BorderThicknes = 0;
            this.btnCancel.CornerRadius.All = 0;
            this.btnCancel.CornerRadius.BottomLeft = 0;
            this.btnCancel.CornerRadius.BottomRight = 0;
            this.btnCancel.CornerRadius.TopLeft = 0;
            this.btnCancel.CornerRadius.TopRight = 0;
            this.btnCancel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnCancel.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnCancel.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(219, 208, 121);
            this.btnCancel.CustomStyle.ClickColor = System.Drawing.Color.White;
            this.btnCancel.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnCancel.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnCancel.CustomStyle.EndPoint1 = 0;
            this.btnCancel.CustomStyle.EndPoint2 = 0;
            this.btnCancel.CustomStyle.HasMultiColor = false;
            this.btnCancel.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(0, 113, 188);
            this.btnCancel.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(38, 134, 198);
            this.btnCancel.CustomStyle.NormalColor = System.Drawing.Color.White;
            this.btnCancel.CustomStyle.SelectionColor = System.Drawing.Color.White;
            this.btnCancel.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(213, 228, 239);
            this.btnCancel.FlatAppearance.BorderSize = 0;
            this.btnCancel.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnCancel.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancel.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.btnCancel.ForeColor = System.Drawing.SystemColors.Window;
            this.btnCancel.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnCancel.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnCancel.ImageStyle.ShowImage = false;
            this.btnCancel.Location = new System.Drawing.Point(143, 3);
            this.btnCancel.MinimumSize = new System.Drawing.Size(0, 21);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(42, 24);
            this.btnCancel.TabIndex = 140;
            this.btnCancel.Text = "Stop";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblMessage_UPD
            // 
            this.lblMessage_UPD.AutoSize = true;
            this.lblMessage_UPD.BackColor = System.Drawing.Color.Transparent;
            this.lblMessage_UPD.Font = new System.Drawing.Font("Arial", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblMessage_UPD.ForeColor = System.Drawing.Color.FromArgb(45, 80, 104);
            this.lblMessage_UPD.Location = new System.Drawing.Point(32, 22);
            this.lblMessage_UPD.MaximumSize = new System.Drawing.Size(360, 0);
            this.lblMessage_UPD.Name = "lblMessage_UPD";
            this.lblMessage_UPD.Size = new System.Drawing.Size(344, 34);
            this.lblMessage_UPD.TabIndex = 7;
            this.lblMessage_UPD.Text = "A newer version of the BriveDor application is available. It's time for you to update it!";
            this.lblMessage_UPD.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblBriveDorWin
            // 
            this.lblBriveDorWin.AutoSize = true;
            this.lblBriveDorWin.BackColor = System.Drawing.Color.Transparent;
            this.lblBriveDorWin.Font = new System.Drawing.Font("Arial", 20F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.lblBriveDorWin.ForeColor = System.Drawing.Color.FromArgb(0, 113, 188);
            this.lblBriveDorWin.Location = new System.Drawing.Point(105, 15);
            this.lblBriveDorWin.Name = "lblBriveDorWin";
            this.lblBriveDorWin.Size = new System.Drawing.Size(88, 24);
            this.lblBriveDorWin.TabIndex = 78;
            this.lblBriveDorWin.Text = "Updates";
            // 
            // UpdateNotification
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.FromArgb(251, 253, 254);
            this.ClientSize = new System.Drawing.Size(453, 229);
            this.Controls.Add(this.pnl_AutoUpdate);
            this.Controls.Add(this.pict_Logo);
            this.Controls.Add(this.pic_Close);
            this.Controls.Add(this.lblBriveDorWin);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateNotification";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "UpdateNotification";
            this.Shown += new System.EventHandler(this.UpdateNotification_Shown);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.UpdateNotification_Paint);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.UpdateNotification_MouseDown);
            ((System.ComponentModel.ISupportInitialize)(this.pic_Close)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pict_Logo)).EndInit();
            this.pnl_AutoUpdate.ResumeLayout(false);
            this.pnl_AutoUpdate.PerformLayout();
            this.flowUpdateCloseBtn.ResumeLayout(false);
            this.flowUpdateCloseBtn.PerformLayout();
            this.pnlRemindMe.ResumeLayout(false);
            this.pnlRemindMe.PerformLayout();
            this.pnlStopMsg.ResumeLayout(false);
            this.pnlStopMsg.PerformLayout();
            this.pnlProgress.ResumeLayout(false);
            this.pnlProgress.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
