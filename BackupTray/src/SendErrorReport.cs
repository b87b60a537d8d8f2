/*
 * Collects a support report from a borderless WinForms dialog and posts it to a server. The
 * constructor resolves resource names and local data paths, creates the shared Util helper and the
 * common folder, and wires a BackgroundWorker. Load then fills the username, e-mail, phone and
 * auto-complete lists from profile and INI files. On Send, btnSend_Click validates the input and
 * passes a four-string array to DoWork, which builds the report from GetSystemSettings, every log
 * file that exists and the regional details, posts it through SendReport and stores the outcome in
 * bSuccess. RunWorkerCompleted then updates AutoComp.ini and shows the result. Fields such as
 * LOCALPATH, IBCOMMON and strUserName are shared by all of these steps, so the constructor and
 * Load have to run before a send.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using System.Windows.Forms;
using System.Diagnostics;
using System.Resources;
using IDComponent;
using IDComponent.AppResource;
using IDComponent.Connect;
using IDComponent.Utility;
using UserControls;
using UserControls.Utility;

namespace BackupTray
{
    /// <summary>
    /// Borderless dialog whose fields hold resource names and paths resolved once in the
    /// constructor and Load and then reused by every handler and by the worker thread.
    /// </summary>
    public class SendErrorReport : Form
    {
        /// <summary>
        /// Root folder for the common data folder. Most paths append IBCOMMON directly, as in
        /// LOCALPATH + IBCOMMON + "\", so the value is expected to end with a separator, as the
        /// executable-folder fallback does.
        /// </summary>
        string LOCALPATH = string.Empty;
        /// <summary>
        /// Second root folder, passed to Util with LOCALPATH. DoWork reads the IBShp, DiskImage and
        /// VSS_exchange trace files under it rather than under LOCALPATH.
        /// </summary>
        string FILEPATHNAME = string.Empty;
        /// <summary>
        /// Prefix of the report subject that btnSend_Click builds. It is either the product name or
        /// the "StrPortable" resource, as chosen in the constructor.
        /// </summary>
        string strPortable = string.Empty;
        string strPortablePath = string.Empty;
        /// <summary>
        /// Name of the common subfolder under LOCALPATH that holds AutoComp.ini, the trace files
        /// and the per-user folders.
        /// </summary>
        string IBCOMMON = string.Empty;
        /// <summary>
        /// Profile file read and written inside the per-user folder LOCALPATH + IBCOMMON +
        /// strUserName for quota, sync and saved contact values.
        /// </summary>
        string IBWINSERVERINI = string.Empty;
        /// <summary>
        /// Profile file read from the common folder itself, for the username, the login e-mail and
        /// the session file path.
        /// </summary>
        string IBWINIDRIVEINI = string.Empty;
        /// <summary>
        /// Passed to every ReadUserProfile and WriteUserProfile call in the same position where the
        /// sync lookup passes "Sync".
        /// </summary>
        string ELMERAIDRIVE = string.Empty;
        string SCHDATAFILE = string.Empty; //Name of the Schedule data file
        /// <summary>
        /// Parsed from the "Id" resource. It stays 0 if the constructor fails before the parse, and
        /// in that case DoWork never attaches the schedule file.
        /// </summary>
        int IDRIVEAPPLICATION;
        /// <summary>
        /// While this is empty, per-user paths collapse to the common folder. For example,
        /// LOCALPATH + IBCOMMON + "\" + "" + "\Log\log.txt" resolves to a Log folder directly under
        /// IBCOMMON.
        /// </summary>
        string strUserName = string.Empty;
        /// <summary>
        /// One worker instance is reused for every send. Its DoWork and RunWorkerCompleted handlers
        /// are attached once in the constructor.
        /// </summary>
        System.ComponentModel.BackgroundWorker bgSendErrorReport;
        /// <summary>
        /// Every catch block in the form traces through this helper. DoWork recreates it if it is
        /// still null.
        /// </summary>
        IDComponent.Utility.Util objUtil;

        /// <summary>
        /// Used with WM_NCLBUTTONDOWN and HT_CAPTION to make the window treat a click on the form
        /// body as a click on a title bar.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd,
                                 int Msg, int wParam, int lParam);
        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        #region *** Windows Constants ***
        /// <summary>
        /// Non-client left-button-down message. It is sent with HT_CAPTION so the window starts a
        /// normal title-bar drag.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;
        #endregion

        /// <summary>
        /// Returns the system language ID that GetSystemRegionalInfo uses for the "CodePage" block.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern ushort GetSystemDefaultLangID();

        /// <summary>
        /// Returns the user locale that GetSystemRegionalInfo uses for every block other than
        /// "CodePage".
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern ushort GetUserDefaultLCID();

        /// <summary>
        /// Writes the requested locale field into lpLCData and returns the number of characters
        /// written including the terminating null, or 0 on failure.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetLocaleInfo(uint Locale, uint LCType, [Out] StringBuilder lpLCData, int cchData);

        private const uint LOCALE_SYSTEM_DEFAULT = 0x400;
        /// <summary>
        /// Decimal-separator field, read by GetSystemRegionalInfo together with the int constants
        /// below, which convert to uint implicitly because they are constants within range.
        /// </summary>
        private const uint LOCALE_SDECIMAL = 0x0E;
        /// <summary>
        /// Of this group, GetSystemRegionalInfo reads ILANGUAGE, SLANGUAGE, STHOUSAND, STIMEFORMAT,
        /// SSHORTDATE, SCOUNTRY and SABBREVCTRYNAME.
        /// </summary>
        public const int LOCALE_ILANGUAGE = 0x00000001;
        public const int LOCALE_SLANGUAGE = 0x00000002;
        public const int LOCALE_SENGLANGUAGE = 0x00001001;
        public const int LOCALE_SABBREVLANGNAME = 0x00000003;
        public const int LOCALE_SNATIVELANGNAME = 0x00000004;
        public const int LOCALE_STHOUSAND = 0x0000000F;
        public const int LOCALE_SDATE = 0x0000001D;
        public const int LOCALE_STIME = 0x0000001E;
        public const int LOCALE_SSHORTDATE = 0x0000001F;
        public const int LOCALE_SLONGDATE = 0x00000020;
        public const int LOCALE_STIMEFORMAT = 0x00001003;
        public const int LOCALE_ICOUNTRY = 0x00000005;
        public const int LOCALE_SCOUNTRY = 0x00000006;
        public const int LOCALE_SENGCOUNTRY = 0x00001002;
        public const int LOCALE_SABBREVCTRYNAME = 0x00000007;
        public const int LOCALE_SNATIVECTRYNAME = 0x00000008;
        public const int LOCALE_IGEOID = 0x0000005B;

        /// <summary>
        /// Compared case-insensitively with "FromMain" in Load. That value centers the form, and
        /// any other value places it at the bottom right of the work area.
        /// </summary>
        string g_strFrmTrayOrMain;
        bool bSuccess; //Check Mail status if true, no errors other wise

        System.Resources.ResourceManager resourceManager = Properties.Resources.ResourceManager;

        /// <summary>
        /// Container for the components that need disposal, here the empty context menu and the
        /// tooltip. Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Shared by validation errors, the "sending" status text and the send failure message, so
        /// each step overwrites whatever the previous one showed.
        /// </summary>
        private System.Windows.Forms.Label lblErrorMessage;
        private System.Windows.Forms.Label lblMessage_ser;
        private System.Windows.Forms.Label lblTicketNo;
        private System.Windows.Forms.Label lblContactNo;
        private System.Windows.Forms.TextBox textBox_EmailId;
        private System.Windows.Forms.Label lblEmailId;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.TextBox textBox_Message;
        private System.Windows.Forms.TextBox textBox_TicketNo;
        private System.Windows.Forms.TextBox textBox_ContactNo;
        private System.Windows.Forms.TextBox textBox_UserName;
        private System.Windows.Forms.ToolTip toolTips;
        /// <summary>
        /// Set as the ContextMenuStrip of every text box. Because it has no items, right-clicking
        /// shows nothing instead of the standard edit menu.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip Menu_Empty;
        private System.Windows.Forms.PictureBox pictHelp;
        /// <summary>
        /// Disabled by btnSend_Click before the worker starts, and enabled again only in
        /// RunWorkerCompleted.
        /// </summary>
        private UserControls.CustomButton btnSend;
        /// <summary>
        /// Its MouseDown is wired to the same drag handler as the form, so the form can be moved by
        /// its title area.
        /// </summary>
        private System.Windows.Forms.Panel pnl_Title;
        private System.Windows.Forms.PictureBox pic_Close;
        private System.Windows.Forms.Label lblTitleSendErrReport;
        private System.Windows.Forms.PictureBox pictBoxLogo;

        /// <summary>
        /// strFrmTrayOrMain chooses where the form is placed in Load. Any exception during setup is
        /// swallowed, which can leave paths and objUtil unset, and later handlers rely on objUtil.
        /// </summary>
        public SendErrorReport(string strFrmTrayOrMain)
        {
            try
            {
                // The controls have to be created before anything below sets text, icons or
                // tooltips on them.
                InitializeComponent();

                // Replaces the icon that InitializeComponent loaded from the form's own resources.
                this.Icon = Properties.Resources.form_icon;

                // Reduces flicker from the custom background that OnPaintBackground paints on
                // every repaint.
                this.DoubleBuffered = true;

                // Each resource name is looked up once here and then joined into paths in Load,
                // DoWork and GetSystemSettings.
                IBWINSERVERINI = ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
                IBWINIDRIVEINI = ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
                ELMERAIDRIVE = ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
                IBCOMMON = ResourceDictionary.Resources.GetResource("IBCOMMON");
                // short.Parse throws on a non-numeric id, and the empty catch below then stops the
                // rest of the setup.
                IDRIVEAPPLICATION = short.Parse(ResourceDictionary.Resources.GetResource("Id")); //Set appl id 
                // The schedule file name is joined with the common folder in DoWork.
                this.SCHDATAFILE = ResourceDictionary.Resources.GetResource("schDataFile");

                // The product name is trimmed, its spaces are removed and it is lowercased before
                // the comparison, so " A b " and "ab" compare the same. A match makes the product
                // name itself the subject prefix.
                if (Util.ProductName.Trim().Replace(" ", "").ToLowerInvariant().Equals("evnoniabackup"))
                {
                    strPortable = Util.ProductName;
                }
                else
                {
                    // For any other product, the prefix comes from the "StrPortable" resource.
                    strPortable = ResourceDictionary.Resources.GetResource("StrPortable");
                }

                strPortablePath = ResourceDictionary.Resources.GetResource("StrPortablePath");

                // The paths are reset before they are passed by ref, so the fallback below applies
                // whenever the lookup leaves them empty.
                LOCALPATH = FILEPATHNAME = string.Empty;

                FileReadWrite objFileReadWrite = new FileReadWrite();
                // Both paths are filled by reference, and either may come back empty, which the
                // checks below handle.
                objFileReadWrite.GetLocalandAppDataPath(ref LOCALPATH, ref FILEPATHNAME);
                //********* if empty , then use exe path
                if (string.IsNullOrEmpty(LOCALPATH))
                {
                    // For example, an executable at C:\App\bin\app.exe gives "C:\App\bin\", so the
                    // value keeps its trailing separator for the joins elsewhere.
                    LOCALPATH = Path.GetDirectoryName(Application.ExecutablePath) + @"\";
                }

                if (string.IsNullOrEmpty(FILEPATHNAME))
                {
                    FILEPATHNAME = Path.GetDirectoryName(Application.ExecutablePath) + @"\";
                }

                // The helper is created only after both paths are final, because it is constructed
                // with them.
                objUtil = new Util(LOCALPATH, FILEPATHNAME);
                // Kept for Load, which runs later and places the window according to this value.
                g_strFrmTrayOrMain = strFrmTrayOrMain;
                // The common folder is created here because AutoComp.ini and the profile files are
                // written inside it.
                if (!Directory.Exists(LOCALPATH + IBCOMMON + @"\"))
                    Directory.CreateDirectory(LOCALPATH + IBCOMMON + @"\");


                // The handlers are attached once. DoWork runs on a pool thread and must not be
                // given control work beyond what it already reads.
                bgSendErrorReport = new System.ComponentModel.BackgroundWorker();
                bgSendErrorReport.DoWork += new System.ComponentModel.DoWorkEventHandler(bgSendErrorReport_DoWork);
                bgSendErrorReport.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bgSendErrorReport_RunWorkerCompleted);

                // This must run after InitializeComponent, because it sets tooltips and localized
                // text on controls that only exist afterwards.
                RerenderWindow();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Public so that callers can refresh the localized text and tooltip after construction,
        /// for example after a language change.
        /// </summary>
        public void RerenderWindow()
        {
            toolTips.SetToolTip(pictHelp, ToolTips.GetLocalizationString("MSG_ONLINE_HELP"));
            // Hides any message left from an earlier validation or send whenever the form is
            // re-rendered.
            lblErrorMessage.Hide();
            // Applies localized text to the form and its child controls.
            LocalizationUtility.RenderControls(this);
        }

        /// <summary>
        /// Shrinks the bounds by the pen width, rounded up, so the stroke stays inside the
        /// rectangle. For example, a 1.0 pen on (-1,-1,598,487) gives (0,0,596,485). CornerRadius
        /// is used as the size of each corner arc.
        /// </summary>
        void DrawRoundedRectangle(Graphics gfx, Rectangle Bounds, int CornerRadius, Pen DrawPen, Color FillColor)
        {
            try
            {
                // Rounds up fractional widths. For example, a 1.5 pen gives an inset of 2 pixels
                // on every side.
                int strokeOffset = Convert.ToInt32(Math.Ceiling(DrawPen.Width));
                Bounds = Rectangle.Inflate(Bounds, -strokeOffset, -strokeOffset);

                // Round caps soften the joins where the arcs meet the straight edges.
                DrawPen.StartCap = DrawPen.EndCap = System.Drawing.Drawing2D.LineCap.Round;

                GraphicsPath gfxPath = new GraphicsPath();
                // The four arcs run clockwise from the top-left corner with start angles 180, 270,
                // 0 and 90, each sweeping 90 degrees.
                gfxPath.AddArc(Bounds.X, Bounds.Y, CornerRadius, CornerRadius, 180, 90);
                gfxPath.AddArc(Bounds.X + Bounds.Width - CornerRadius, Bounds.Y, CornerRadius, CornerRadius, 270, 90);
                gfxPath.AddArc(Bounds.X + Bounds.Width - CornerRadius, Bounds.Y + Bounds.Height - CornerRadius, CornerRadius, CornerRadius, 0, 90);
                gfxPath.AddArc(Bounds.X, Bounds.Y + Bounds.Height - CornerRadius, CornerRadius, CornerRadius, 90, 90);
                // Closing the figure joins the arcs with straight lines, which form the four
                // edges.
                gfxPath.CloseAllFigures();

                // The fill is done before the stroke so the border is drawn on top of it.
                gfx.FillPath(new SolidBrush(FillColor), gfxPath);
                gfx.DrawPath(DrawPen, gfxPath);
            }
            catch (Exception objException)
            {
                // Drawing failures are traced only, so a failed paint never raises an exception to
                // the UI.
                objUtil.Write_Trace("Error in SendErrorReport.DrawRoundedRectangle: " + objException.Message);
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            try
            {
                // Covers the whole client area. Because the form has no border, that is the whole
                // window.
                Rectangle panelClientRect = new Rectangle(0, 0, ClientRectangle.Width, ClientRectangle.Height);
                Rectangle bottomRectangle = new Rectangle(0, Height - 1, Width, 1);
                Rectangle leftRectangle = new Rectangle(0, 0, 1, Height);
                Rectangle topRectangle = new Rectangle(0, 0, Width, 1);
                Rectangle rightRectangle = new Rectangle(Width - 1, 0, 1, Height);
                // Skips the fill when the client area has no size, for example while the window is
                // being created.
                if (panelClientRect.Width > 0 && panelClientRect.Height > 0)
                {
                    // Near-white background painted under all the controls.
                    SolidBrush solidBrush = new SolidBrush(Color.FromArgb(251, 253, 254));
                    e.Graphics.FillRectangle(solidBrush, panelClientRect);
                }

                Graphics graphicFroBackGround = e.Graphics;
                // The rectangle starts at -1 so that, after the 1-pixel inset in
                // DrawRoundedRectangle, the border lands on the form's edge.
                Rectangle BGClientRectangle = new Rectangle(-1, -1, this.Width + 1, this.Height + 1);
                // Border color for the outline drawn around the form's edge.
                Pen penBGStroke = new Pen(Color.FromArgb(120, 150, 166));
                Graphics grfx = this.CreateGraphics();
                // With CornerRadius 1 the corners are effectively square, and the transparent fill
                // leaves the background painted above visible.
                DrawRoundedRectangle(graphicFroBackGround, BGClientRectangle, 1, penBGStroke, Color.Transparent);
                BGClientRectangle = new Rectangle(-1, 60, this.Width + 1, 6);
                penBGStroke = new Pen(Color.Transparent);
                DrawRoundedRectangle(graphicFroBackGround, BGClientRectangle, 1, penBGStroke, Color.Transparent);

                penBGStroke.Dispose();
                grfx.Dispose();
            }
            catch (Exception objException)
            {
                objUtil.Write_Trace("Error in SendErrorReport.OnPaintBackground: " + objException.Message);
            }
        }

        /// <summary>
        /// Releasing capture and sending a caption click to the window lets the borderless form be
        /// dragged from its body or its title panel.
        /// </summary>
        private void SendErrorReport_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                // The control that received the button press holds mouse capture. Capture is
                // released so the window can start the move loop.
                ReleaseCapture();
                // The window then behaves as if its title bar was pressed and follows the mouse
                // until the button is released.
                SendMessage(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
            catch (Exception objException)
            {
                objUtil.Write_Trace("Error in SendErrorReport.SendErrorReport_MouseDown: " + objException.Message);
            }
        }

        private void textBox_ContactNo_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                // Allows only digits, control keys and the characters ( ) - + / \. For example,
                // typing 'a' is blocked while Backspace still works.
                if (((char.IsDigit(e.KeyChar)) || (char.IsControl(e.KeyChar)) || e.KeyChar == '(' || e.KeyChar == ')' || e.KeyChar == '-' || e.KeyChar == '+' || e.KeyChar == '/' || e.KeyChar == '\\') == false)
                {
                    // Marking the key as handled stops the character from reaching the text box.
                    e.Handled = true;
                }
            }
            catch (Exception objException)
            {
                objUtil.Write_Trace("Error in SendErrorReport.textBox_ContactNo_KeyPress: " + objException.Message);
            }
        }

        /// <summary>
        /// A light structural check, not full address validation. It requires exactly one '@' that
        /// is not the first character, a non-empty domain that does not start with '.' and contains
        /// at least one '.', and no comma, colon, semicolon, quote or space.
        /// </summary>
        private bool ValidateMailId(string strMailId)
        {
            // Position of the first '@'. It is -1 when there is none, and the first check below
            // rejects that.
            int iIndexAt = 0;
            string strErrMsg = string.Empty;

            // Trimmed again so the checks below see no outer whitespace even if a caller passes
            // raw text.
            strMailId = strMailId.Trim();
            try
            {
                iIndexAt = strMailId.IndexOf('@');
                if (iIndexAt <= 0 || strMailId.Contains(",") || strMailId.Contains(":") || strMailId.Contains(";") || strMailId.Contains("\"") || strMailId.Contains(" "))
                    return false;
                else if (strMailId.Split('@').Length > 2)
                    return false;
                else if ((iIndexAt + 1) == strMailId.Length)
                    return false;
                else if (strMailId.Substring(iIndexAt + 1, 1) == ".")
                    return false;
                else if (!strMailId.Substring(iIndexAt + 1).Contains("."))
                    return false;

                return true;
            }
            catch (Exception objException)
            {
                objUtil.Write_Trace("Error in SendErrorReport.ValidateMailId: " + objException.Message);
                // Any unexpected exception counts as an invalid address.
                return false;
            }
        }

        /// <summary>
        /// Rules are checked in the order empty e-mail, invalid e-mail, empty message. Only the
        /// first failure is shown, and focus moves to the field that failed.
        /// </summary>
        private bool ValidateLogMail()
        {
            try
            {
                // Whitespace-only input counts as empty because of the Trim.
                if (string.IsNullOrEmpty(textBox_EmailId.Text.Trim()))
                {
                    lblErrorMessage.Text = LocalizationUtility.GetLocalizationString("MSG_ENTER_EMAIL");
                    lblErrorMessage.Visible = true;
                    textBox_EmailId.Focus();

                    return false;
                }

                else if (!ValidateMailId(textBox_EmailId.Text.Trim()))
                {
                    lblErrorMessage.Text = LocalizationUtility.GetLocalizationString("MSG_VALID_EMAIL");
                    lblErrorMessage.Visible = true;
                    textBox_EmailId.Focus();

                    return false;
                }

                else if (string.IsNullOrEmpty(textBox_Message.Text.Trim()))
                {
                    lblErrorMessage.Text = LocalizationUtility.GetLocalizationString("MSG_ENTER_FEED_BACK");
                    lblErrorMessage.Visible = true;
                    // Focus moves to the message box so the user can type the missing text at
                    // once.
                    textBox_Message.Focus();
                    return false;
                }

                // All three checks passed. The contact number and ticket number are optional.
                return true;
            }
            catch (Exception objException)
            {
                objUtil.Write_Trace("Error in SendErrorReport.ValidateLogMail: " + objException.Message);
                return false;
            }

        }

        /// <summary>
        /// Posts the report as a form-urlencoded body. Every field is URL-encoded so that '&amp;'
        /// and '=' inside the log text cannot split the parameters. It returns false on a failed
        /// post or on any exception.
        /// </summary>
        private bool SendReport(string strToEmailId, string strFromEmailId, string strSubject, string strContent)
        {
            string strParameter = string.Empty;
            string strResponse = string.Empty;
            string strURL = string.Empty;
            // This value is overwritten on the next line, so the servlet path is always the fixed
            // notify path.
            string strNotifyServlet = ResourceDictionary.Resources.GetResource("Id");
            // The request path ends with '?'. The form-encoded body built below is sent separately
            // from it.
            strNotifyServlet = "/cgi-bin/Notify_unicode?";

            try
            {
                // Recipients may be separated by ';', but they are sent comma-separated.
                strToEmailId = strToEmailId.Replace(";", ",");
                // Parameter names are EMAIL, SUBJECT, CONTENT and user_email. UrlEncode turns "a
                // b&c" into "a+b%26c".
                strParameter = "EMAIL=" + HttpUtility.UrlEncode(strToEmailId);
                strParameter += "&SUBJECT=" + HttpUtility.UrlEncode(strSubject);
                strParameter += "&CONTENT=" + HttpUtility.UrlEncode(strContent);
                strParameter += "&user_email=" + HttpUtility.UrlEncode(strFromEmailId);
                // The host comes from the "ServerName" resource, while GetPublicIP uses the
                // "Server" resource.
                strURL = ResourceDictionary.Resources.GetResource("ServerName");

                HttpConnect objConnect = new HttpConnect(LOCALPATH, LOCALPATH);

                // Only the boolean result matters. strResponse is filled by the call and then
                // discarded.
                if (objConnect.ExecutePost(strURL, strNotifyServlet, strParameter, false, "POST", out strResponse, "application/x-www-form-urlencoded"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception objException)
            {
                // Any exception while building or posting the request is traced and reported as a
                // failed send.
                objUtil.Write_Trace("Error in SendErrorReport.SendEmail: " + objException.Message);
                return false;
            }
        }

        /// <summary>
        /// Runs on the UI thread after DoWork finishes. It merges the values just entered into
        /// AutoComp.ini for auto-complete, re-enables Send, and then either hides the form after a
        /// success or shows the failure text in lblErrorMessage.
        /// </summary>
        private void bgSendErrorReport_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                string strReadMail = string.Empty;

                // The stored value is a comma-separated list under section SendErrReport, key
                // EmailId.
                objUtil.ReadFromIni(LOCALPATH + IBCOMMON + @"\", "AutoComp.ini", "SendErrReport", "EmailId", ref strReadMail);
                // Converted to a list only for the Contains test. New entries are appended to the
                // raw string.
                List<string> emailidList = new List<string>(strReadMail.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));
                // The text has passed ValidateMailId, which rejects ',' and ';', so unless it was
                // edited during the send the loop sees a single address.
                foreach (string splitstr in textBox_EmailId.Text.Replace(';', ',').Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (!emailidList.Contains(splitstr))
                        strReadMail += "," + splitstr;
                }

                // The list is written back even when nothing was added, with leading and trailing
                // commas trimmed.
                objUtil.WriteIntoIni(LOCALPATH + IBCOMMON + @"\", "AutoComp.ini", "SendErrReport", "EmailId", strReadMail.Trim(','));
                // Forces a repaint of the box after its stored list changes.
                textBox_EmailId.Invalidate();
                if (!string.IsNullOrEmpty(strReadMail.Trim(',')))
                {
                    string[] arrstrReadMail = strReadMail.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    AutoCompleteStringCollection mailstrings = new AutoCompleteStringCollection();
                    mailstrings.AddRange(arrstrReadMail);
                    // Replacing the custom source lets the address just sent appear as a
                    // suggestion right away, without reopening the form.
                    textBox_EmailId.AutoCompleteCustomSource = mailstrings;
                }
                // The same string and list variables are reused for the contact and ticket keys,
                // so they are cleared first.
                emailidList.Clear();
                strReadMail = string.Empty;

                objUtil.ReadFromIni(LOCALPATH + IBCOMMON + @"\", "AutoComp.ini", "SendErrReport", "ContactNo", ref strReadMail);
                emailidList = new List<string>(strReadMail.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));
                // The contact number is stored as one whole entry without splitting. An empty box
                // is not in the list, so it appends "," and that empty entry is trimmed or dropped
                // by RemoveEmptyEntries.
                if (!emailidList.Contains(textBox_ContactNo.Text))
                {
                    strReadMail += "," + textBox_ContactNo.Text;
                    // Unlike the e-mail key, these keys are written only when a new value is
                    // appended.
                    objUtil.WriteIntoIni(LOCALPATH + IBCOMMON + @"\", "AutoComp.ini", "SendErrReport", "ContactNo", strReadMail.Trim(','));
                }
                textBox_ContactNo.Invalidate();
                if (!string.IsNullOrEmpty(strReadMail.Trim(',')))
                {
                    string[] arrstrReadMail = strReadMail.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    AutoCompleteStringCollection contactnostrings = new AutoCompleteStringCollection();
                    contactnostrings.AddRange(arrstrReadMail);
                    // Rebuilt from the raw string, so an empty entry added for an empty box is
                    // dropped by RemoveEmptyEntries.
                    textBox_ContactNo.AutoCompleteCustomSource = contactnostrings;
                }
                emailidList.Clear();
                strReadMail = string.Empty;

                objUtil.ReadFromIni(LOCALPATH + IBCOMMON + @"\", "AutoComp.ini", "SendErrReport", "TicketNo", ref strReadMail);
                emailidList = new List<string>(strReadMail.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));
                // Tickets follow the same rule as the contact number: the text is added as a
                // single entry only when it is not already stored.
                if (!emailidList.Contains(textBox_TicketNo.Text))
                {
                    strReadMail += "," + textBox_TicketNo.Text;
                    objUtil.WriteIntoIni(LOCALPATH + IBCOMMON + @"\", "AutoComp.ini", "SendErrReport", "TicketNo", strReadMail.Trim(','));
                }
                textBox_TicketNo.Invalidate();
                if (!string.IsNullOrEmpty(strReadMail.Trim(',')))
                {
                    string[] arrstrReadMail = strReadMail.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    AutoCompleteStringCollection ticketnostrings = new AutoCompleteStringCollection();
                    ticketnostrings.AddRange(arrstrReadMail);
                    textBox_TicketNo.AutoCompleteCustomSource = ticketnostrings;
                }
                emailidList.Clear();

                // The wait cursor set in btnSend_Click is restored whatever the outcome.
                this.Cursor = Cursors.Default;

                // Allows another send, since the worker is no longer busy.
                this.btnSend.Enabled = true;
                string strMessage = string.Empty;

                // On success the form is hidden but not closed, so the same instance keeps its
                // handle and stays alive after the message box returns.
                if (bSuccess == true)
                {
                    // Hidden before the message box, so only the confirmation stays on screen.
                    this.Hide();

                    strMessage = "Report sent successfully.";

                    MessageBoxForm objMessageForm = new MessageBoxForm();
                    objMessageForm.SetMessage(strMessage, "Ok");
                    // Shown modally with this form as owner, so the handler waits here until the
                    // box is dismissed.
                    objMessageForm.ShowDialog(this);
                    objMessageForm = null;
                }
                else
                {
                    strMessage = " Unable to send feedback, Try again.";

                    // On failure the form stays open with its fields intact, so the user can press
                    // Send again.
                    lblErrorMessage.Text = strMessage;
                    lblErrorMessage.Visible = true;
                }

                // Repaints the label at once instead of waiting for the next paint cycle.
                lblErrorMessage.Update();
            }
            catch (Exception objException)
            {
                objUtil.Write_Trace("Error in SendErrorReport.bgSendErrorReport_RunWorkerCompleted: " + objException.Message.ToString());
                // Only the cursor is reset here. Send is re-enabled only on the normal path above.
                this.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Runs on a worker thread. It builds the report body, then records the outcome in
        /// bSuccess, which RunWorkerCompleted reads on the UI thread. e.Argument must be a string
        /// array in the order e-mail, contact number, subject, message.
        /// </summary>
        private void bgSendErrorReport_DoWork(object sender, DoWorkEventArgs e)
        {
            // This is reset first so that an exception anywhere below leaves the report marked as
            // failed rather than keeping the result of an earlier send.
            bSuccess = false; //Set false before proceeing
            string strFromEMail = string.Empty;
            string strContactNo = string.Empty;
            string strSubject = string.Empty;
            string strContent = string.Empty;
            string strProductVersionInfo = string.Empty;
            string strRegionalInfo = string.Empty;
            string strSessionFile = string.Empty;
            string syncInfo = string.Empty;
            try
            {
                // btnSend_Click passes exactly this string array. Any other argument type throws
                // here and is caught below.
                string[] strMailSub_Msg = (string[])e.Argument;
                if (objUtil == null)
                {
                    // Covers the case where the constructor stopped before it created the helper,
                    // because the lookups below depend on it.
                    objUtil = new Util(LOCALPATH, FILEPATHNAME);
                }
                // Slot 0 is the e-mail, 1 the contact number, 2 the subject and 3 the message,
                // matching the array built in btnSend_Click.
                strFromEMail = strMailSub_Msg[0];
                strContactNo = strMailSub_Msg[1];
                strSubject = strMailSub_Msg[2];
                strContent = strMailSub_Msg[3];

                // GetSystemSettings returns a template with {0} and {1} placeholders for the
                // e-mail and phone, so it must be run through string.Format here. Any literal
                // brace in the settings text (a profile name, a username or a browser version, for
                // example) makes Format throw, and the catch below then drops the whole report.
                strProductVersionInfo = string.Format(GetSystemSettings(), strFromEMail, strContactNo) + "\n" + strContent;

                //read user profile
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + @"\", IBWINIDRIVEINI, ELMERAIDRIVE, "SessionFile", ref strSessionFile);
                if (File.Exists(strSessionFile))
                {
                    // Each log section is added only when its file exists. ReadLogFile is given a
                    // 20 * 1024 limit, about 20 KB, for every file.
                    strProductVersionInfo = string.Format("{0}\n\n----------{1}LogFile----------------", strProductVersionInfo, Util.ProductName);
                    // Each section is written as a dashed header line followed by the text that
                    // ReadLogFile returns.
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(strSessionFile, '\n', 20 * 1024, 2);
                }
                // The path adds "\" after LOCALPATH. When LOCALPATH already ends with a separator,
                // the doubled separator is accepted by Windows path handling.
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + "TraceFile.txt"))
                {
                    strProductVersionInfo = string.Format("{0}\n\n----------{1}TraceFile1--------------", strProductVersionInfo, Util.ProductName);
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + @"\" + IBCOMMON + @"\" + "TraceFile.txt", '\n', 20 * 1024, 2);
                }
                //Profile trace file
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + Util.GetCurrentProfilename().Trim() + @"\TraceFile.txt"))
                {
                    strProductVersionInfo = string.Format("{0}\n\n----------{1}TraceFile2--------------", strProductVersionInfo, Util.ProductName);
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + @"\" + IBCOMMON + @"\" + Util.GetCurrentProfilename().Trim() + @"\TraceFile.txt", '\n', 20 * 1024, 2);
                }
                //Remote notification Trace File
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + "Remote_Trace.txt"))
                {
                    // The header has no {1}, so string.Format ignores the product name argument
                    // here.
                    strProductVersionInfo = string.Format("{0}\n\n----------RemoteTraceFile--------------", strProductVersionInfo, Util.ProductName);
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + @"\" + IBCOMMON + @"\" + "Remote_Trace.txt", '\n', 20 * 1024, 2);
                }
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + this.SCHDATAFILE))
                {
                    // The schedule data file is attached only when the application id is 1 or 4.
                    // That file is read whole with no size limit.
                    if (this.IDRIVEAPPLICATION == 1 || this.IDRIVEAPPLICATION == 4)//right now BrivedorBackup service running. ISharePrep uses no data file .. IsperScheduleData.xml file is not found in Preparations folder
                    {
                        strProductVersionInfo += "\n\n----------ScheduleDataFile--------------";
                        // ReadAllText loads the entire file, so its size is bounded only by the
                        // file itself.
                        strProductVersionInfo = strProductVersionInfo + "\n" + File.ReadAllText(LOCALPATH + @"\" + IBCOMMON + @"\" + this.SCHDATAFILE);
                    }
                }
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + "VSSTraceFile.txt"))
                {
                    strProductVersionInfo += "\n\n----------Open file Backup Trace--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + @"\" + IBCOMMON + @"\" + "VSSTraceFile.txt", '\n', 20 * 1024, 1);
                }
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + "TraceLdb.txt"))
                {
                    strProductVersionInfo += "\n\n----------Listing Trace--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + @"\" + IBCOMMON + @"\" + "TraceLdb.txt", '\n', 20 * 1024, 1);
                }
                // Joined without the extra separator, and the file name comes from the
                // "ServiceTraceFileName" resource.
                if (File.Exists(LOCALPATH + IBCOMMON + @"\" + IDComponent.AppResource.ResourceDictionary.Resources.GetResource("ServiceTraceFileName")))
                {
                    strProductVersionInfo += "\n\n----------Service Trace--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + IBCOMMON + @"\" + IDComponent.AppResource.ResourceDictionary.Resources.GetResource("ServiceTraceFileName"), '\n', 20 * 1024, 1);

                }
                // The following logs live in a Log folder inside the per-user folder named by
                // strUserName, which Load sets.
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + strUserName + @"\Log\" + "log.txt"))
                {
                    strProductVersionInfo += "\n\n----------Sync - Log--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + @"\" + IBCOMMON + @"\" + strUserName + @"\Log\" + "log.txt", '\n', 20 * 1024, 2);
                }
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + strUserName + @"\Log\" + "AutoSync_Log.txt"))
                {
                    strProductVersionInfo += "\n\n----------Sync - AutoSync Log--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + @"\" + IBCOMMON + @"\" + strUserName + @"\Log\" + "AutoSync_Log.txt", '\n', 20 * 1024, 2);
                }
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + strUserName + @"\Log\" + "TrayTrace.txt"))
                {
                    strProductVersionInfo += "\n\n----------Sync - Tray Trace--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + @"\" + IBCOMMON + @"\" + strUserName + @"\Log\" + "TrayTrace.txt", '\n', 20 * 1024, 1);
                }
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + strUserName + @"\Log\" + "WinEvtSeqLog.txt"))
                {
                    strProductVersionInfo += "\n\n----------Sync - WinEvtSeqLog--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + @"\" + IBCOMMON + @"\" + strUserName + @"\Log\" + "WinEvtSeqLog.txt", '\n', 20 * 1024, 2);
                }
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + strUserName + @"\Log\" + "EventsSequenceLog.txt"))
                {
                    strProductVersionInfo += "\n\n----------Sync - EventsSequenceLog--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + @"\" + IBCOMMON + @"\" + strUserName + @"\Log\" + "EventsSequenceLog.txt", '\n', 20 * 1024, 2);
                }
                //Web Service Communication details
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + strUserName + @"\Log\" + "HttpConnection_Log.txt"))
                {
                    strProductVersionInfo += "\n\n----------Sync - HttpConnection_Log--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + @"\" + IBCOMMON + @"\" + strUserName + @"\Log\" + "HttpConnection_Log.txt", '\n', 20 * 1024, 2);

                }
                // Sections are appended in this fixed order. A missing file drops only its own
                // section.
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + "clusterMailTrace.txt"))
                {
                    strProductVersionInfo += "\n\n----------Cluster Mail Trace--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + @"\" + IBCOMMON + @"\" + "clusterMailTrace.txt", '\n', 20 * 1024, 2);
                }
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + "SystemBkpTrace.txt"))
                {
                    strProductVersionInfo += "\n\n----------Entire Machine Backup Trace--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + @"\" + IBCOMMON + @"\" + "SystemBkpTrace.txt", '\n', 20 * 1024, 3);
                }
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + "SystemBackupAcltrace.txt"))
                {
                    strProductVersionInfo += "\n\n----------Entire Machine Backup ACL Trace--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + @"\" + IBCOMMON + @"\" + "SystemBackupAcltrace.txt", '\n', 20 * 1024, 2);
                }
                string syncEnabled1 = string.Empty;
                syncInfo = string.Empty;
                // Read from the "Sync" section of the per-user profile file.
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + @"\" + strUserName + @"\", IBWINSERVERINI, "Sync", "SyncEnabled", ref syncEnabled1);
                // Any value other than "1", including a missing one, is reported as Disabled.
                if (syncEnabled1 == "1")
                {
                    syncInfo = "\n\nSync Status: Enabled\n";
                }
                else
                {
                    syncInfo = "\n\nSync Status: Disabled\n";
                }
                strProductVersionInfo += syncInfo;
                // The remaining product traces follow the sync status line in the report, in the
                // order of the checks below.
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + "ExchangeVSS_Trace.txt"))
                {
                    strProductVersionInfo += "\n\n----------ExchangeVSSTrace--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + @"\" + IBCOMMON + @"\" + "ExchangeVSS_Trace.txt", '\n', 20 * 1024, 1);
                }
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + "ExchBackupTrace.txt"))
                {
                    strProductVersionInfo += "\n\n----------ExchangeVSSTrace--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + @"\" + IBCOMMON + @"\" + "ExchBackupTrace.txt", '\n', 20 * 1024, 1);
                }
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + "SQLBackupTraceFile.txt"))
                {
                    strProductVersionInfo += "\n\n----------SQLBackupTraceFile--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + @"\" + IBCOMMON + @"\" + "SQLBackupTraceFile.txt", '\n', 20 * 1024, 1);
                }
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + "SQLtrace.txt"))
                {
                    strProductVersionInfo += "\n\n----------SQLTraceFile--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + @"\" + IBCOMMON + @"\" + "SQLtrace.txt", '\n', 20 * 1024, 1);
                }
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + "SQLErrorBackupFile.txt"))
                {
                    strProductVersionInfo += "\n\n----------SQLBackupErrorFile--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + @"\" + IBCOMMON + @"\" + "SQLErrorBackupFile.txt", '\n', 20 * 1024, 1);
                }
                //IBORACLE log
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + @"IBOracle\LOGS\" + "backup_log.txt"))
                {
                    strProductVersionInfo += "\n\n----------OracleBackupLog--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + @"\" + IBCOMMON + @"\" + @"IBOracle\LOGS\" + "backup_log.txt", '\n', 20 * 1024, 1);
                }
                //HyperVbkp trace file
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + "Hypervbkptrace.txt"))
                {
                    strProductVersionInfo += "\n\n----------HyperVTrace1--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + @"\" + IBCOMMON + @"\" + "Hypervbkptrace.txt", '\n', 20 * 1024, 1);
                }
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + "hypervbkp.txt"))
                {
                    strProductVersionInfo += "\n\n----------HyperVTrace2--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + @"\" + IBCOMMON + @"\" + "hypervbkp.txt", '\n', 20 * 1024, 1);
                }
                //SystemBackup trace file
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + "sysbkptracefile.txt"))
                {
                    strProductVersionInfo += "\n\n----------SystemStateBackupTrace--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + @"\" + IBCOMMON + @"\" + "sysbkptracefile.txt", '\n', 20 * 1024, 1);
                }
                //DiskImageBackup trace file
                if (File.Exists(FILEPATHNAME + @"\" + IBCOMMON + @"\" + "IBShpTrace.txt"))
                {
                    strProductVersionInfo += "\n\n----------SystemStateBackupTrace--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(FILEPATHNAME + @"\" + IBCOMMON + @"\" + "IBShpTrace.txt", '\n', 20 * 1024, 1);
                }

                if (File.Exists(FILEPATHNAME + @"\" + IBCOMMON + @"\" + "DiskImageTrace.txt"))
                {
                    strProductVersionInfo += "\n\n----------DiskImageTrace--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(FILEPATHNAME + @"\" + IBCOMMON + @"\" + "DiskImageTrace.txt", '\n', 20 * 1024, 1);
                }
                //DiskImageRestore file
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + "Disk_trace.txt"))
                {
                    strProductVersionInfo += "\n\n----------DiskTrace--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + @"\" + IBCOMMON + @"\" + "Disk_trace.txt", '\n', 20 * 1024, 1);
                }
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + "DiskImageRstCmds.txt"))
                {
                    strProductVersionInfo += "\n\n----------DiskRestoreCommandsTrace--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + @"\" + IBCOMMON + @"\" + "DiskImageRstCmds.txt", '\n', 20 * 1024, 1);
                }
                //IDoffice365 trace file
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + "IDoffice365trace.txt"))
                {
                    strProductVersionInfo += "\n\n----------Office365Trace--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + @"\" + IBCOMMON + @"\" + "IDoffice365trace.txt", '\n', 20 * 1024, 1);
                }
                if (File.Exists(LOCALPATH + @"\" + IBCOMMON + @"\" + @"IBORACLE\LOGS\" + "backup_log.txt"))
                {
                    strProductVersionInfo += "\n\n----------OracleTrace--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(LOCALPATH + @"\" + IBCOMMON + @"\" + @"IBORACLE\LOGS\" + "backup_log.txt", '\n', 20 * 1024, 1);
                }
                // The VMware traces are read from the bin and "bin 6.5" folders under the
                // application startup folder, not from the data folders.
                if (File.Exists(System.Windows.Forms.Application.StartupPath + @"\bin\" + "vmwarebkptrace.txt"))
                {
                    strProductVersionInfo += "\n\n----------VMwareBackupTrace--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(System.Windows.Forms.Application.StartupPath + @"\bin\" + "vmwarebkptrace.txt", '\n', 20 * 1024, 1);
                }
                if (File.Exists(System.Windows.Forms.Application.StartupPath + @"\bin 6.5\" + "vmwarebkptrace6.5.txt"))
                {
                    strProductVersionInfo += "\n\n----------VMware6.5BackupTrace--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(System.Windows.Forms.Application.StartupPath + @"\bin 6.5\" + "vmwarebkptrace6.5.txt", '\n', 20 * 1024, 1);
                }
                //+++++++++++++++++++++++++VMware Restore++++++++++++++++++++++++
                if (File.Exists(System.Windows.Forms.Application.StartupPath + @"\bin\" + "vmwrestoretrace.txt"))
                {
                    strProductVersionInfo += "\n\n----------VMwareRestoreTrace--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(System.Windows.Forms.Application.StartupPath + @"\bin\" + "vmwrestoretrace.txt", '\n', 20 * 1024, 1);
                }
                if (File.Exists(System.Windows.Forms.Application.StartupPath + @"\bin 6.5\" + "vmwrestoretrace6.5.txt"))
                {
                    strProductVersionInfo += "\n\n----------VMware6.5RestoreTrace--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(System.Windows.Forms.Application.StartupPath + @"\bin 6.5\" + "vmwrestoretrace6.5.txt", '\n', 20 * 1024, 1);
                }
                //+++++++++++++++++++++++VSS_Exchange++++++++++++++++++++++
                if (File.Exists(FILEPATHNAME + @"\" + IBCOMMON + @"\" + "VSS_exchangetrace.txt"))
                {
                    strProductVersionInfo += "\n\n----------VSS_ExchangeTrace--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(FILEPATHNAME + @"\" + IBCOMMON + @"\" + "VSS_exchangetrace.txt", '\n', 20 * 1024, 1);
                }
                if (File.Exists(FILEPATHNAME + @"\" + IBCOMMON + @"\" + "VSS_exchangeerrortrace.txt"))
                {
                    strProductVersionInfo += "\n\n----------VSS_ExchangeErrorTrace--------------";
                    strProductVersionInfo = strProductVersionInfo + "\n" + objUtil.ReadLogFile(FILEPATHNAME + @"\" + IBCOMMON + @"\" + "VSS_exchangeerrortrace.txt", '\n', 20 * 1024, 1);
                }
                // This heading is always added. The details after it are added only when
                // GetSystemRegionalInfo returns non-blank text.
                strProductVersionInfo += "\nStandards and format details:";
                // "Regional" reads the user default locale.
                strRegionalInfo = GetSystemRegionalInfo("Regional");
                if (!string.IsNullOrEmpty(strRegionalInfo.Trim()))
                {
                    strProductVersionInfo = strProductVersionInfo + "\n" + strRegionalInfo;
                }
                strProductVersionInfo += "\n\nLanguage for non-Unicode programs:";
                // "CodePage" reads the system default language.
                strRegionalInfo = GetSystemRegionalInfo("CodePage");
                if (!string.IsNullOrEmpty(strRegionalInfo.Trim()))
                {
                    strProductVersionInfo = strProductVersionInfo + "\n" + strRegionalInfo;
                }

                // The release date is the last line of the body that SendReport posts.
                strProductVersionInfo += "\n\n\nRelease Date : " + Util.GetReleaseDate();
                // This is the only place bSuccess can become true. Because every log section is
                // appended before this call, a failure while reading any of them skips the send
                // entirely.
                bSuccess = SendReport("support@vendor.example", this.textBox_EmailId.Text.Trim(), strSubject, strProductVersionInfo);
            }
            catch (Exception objException)
            {
                // The exception is traced, bSuccess stays false, and RunWorkerCompleted shows the
                // failure message.
                objUtil.Write_Trace("Error in SendErrorReport.bgSendErrorReport_DoWork: " + objException.Message.ToString());
            }
        }

        /// <summary>
        /// Validates the input, builds the subject, saves the e-mail and phone to the user profile,
        /// and then starts the background send. Send stays disabled until RunWorkerCompleted runs,
        /// which stops a second RunWorkerAsync from throwing while the worker is busy.
        /// </summary>
        private void btnSend_Click(object sender, EventArgs e)
        {
            try
            {
                // Becomes the subject. For example, a prefix of "X" and ticket "123" give "X
                // Windows error report [#123]", and an empty ticket gives "X Windows error
                // report".
                string strMessage = string.Empty;

                // Clears any earlier message before validation decides what to show.
                lblErrorMessage.Visible = false;
                // ValidateLogMail shows its own message and sets focus, so this only returns.
                if (!ValidateLogMail())
                    return;

                else if (string.IsNullOrEmpty(textBox_TicketNo.Text.Trim()))
                    strMessage = strPortable + " Windows error report";
                else
                    strMessage = strPortable + " Windows error report [#" + textBox_TicketNo.Text.Trim() + "]";

                // Concatenating with "" keeps each slot a non-null string. DoWork reads the slots
                // by position, so their order must not change.
                string[] strArrMailSub_Msg = { textBox_EmailId.Text.Trim() + "", textBox_ContactNo.Text.Trim() + "", strMessage, textBox_Message.Text.Trim() + "" };

                // The wait cursor stays until RunWorkerCompleted or the catch below resets it.
                this.Cursor = Cursors.WaitCursor;
                // The error label doubles as a status line while the send runs.
                lblErrorMessage.Text = LocalizationUtility.GetLocalizationString("MSG_SEND_FEDBK_RPT");
                lblErrorMessage.Visible = true;
                this.btnSend.Enabled = false;
                //write email to login email string
                objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + @"\" + strUserName + @"\", IBWINSERVERINI, ELMERAIDRIVE, "EmailSendErrRep", this.textBox_EmailId.Text.Trim());
                objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + @"\" + strUserName + @"\", IBWINSERVERINI, ELMERAIDRIVE, "ContactNoSendErrRep", this.textBox_ContactNo.Text.Trim());
                // Profile writes happen before the worker starts, so the entered e-mail and phone
                // are kept even if the send later fails.
                bgSendErrorReport.RunWorkerAsync(strArrMailSub_Msg);
            }
            catch (Exception objException)
            {
                // If the worker never started, the cursor is reset here.
                objUtil.Write_Trace("Error in SendErrorReport.btnSend_Click: " + objException.Message.ToString());
                this.Cursor = Cursors.Default;
            }

        }

        /// <summary>
        /// "CodePage" (compared case-insensitively) uses the system default language ID. Any other
        /// value uses the user default LCID. Fields whose lookup returns 0 are left out.
        /// </summary>
        private string GetSystemRegionalInfo(string sInfoType)
        {
            try
            {
                ushort wLCID = 0;
                string strResult = string.Empty;
                // Both sides are lowercased, so "codepage" and "CODEPAGE" also select the system
                // language.
                if (sInfoType.ToLowerInvariant() == "CodePage".ToLowerInvariant())
                    wLCID = GetSystemDefaultLangID();
                else
                    wLCID = GetUserDefaultLCID();

                // One 256-character buffer is reused for every field. Each result is cut to that
                // call's own length, so longer text left from an earlier field never leaks into a
                // later one.
                StringBuilder lcLanguage = new StringBuilder(256);
                // GetLocaleInfo returns a count that includes the terminating null, so iReturn - 1
                // is the visible length. For example, a return of 5 gives 4 characters.
                int iReturn = GetLocaleInfo(wLCID, LOCALE_ILANGUAGE, lcLanguage, lcLanguage.Capacity);
                if (iReturn > 0)
                    strResult += "Locale ID: " + lcLanguage.ToString().Substring(0, iReturn - 1) + "\n";
                iReturn = GetLocaleInfo(wLCID, LOCALE_SCOUNTRY, lcLanguage, lcLanguage.Capacity);
                if (iReturn > 0)
                    strResult += "Country: " + lcLanguage.ToString().Substring(0, iReturn - 1) + "  ";
                iReturn = GetLocaleInfo(wLCID, LOCALE_SABBREVCTRYNAME, lcLanguage, lcLanguage.Capacity);
                if (iReturn > 0)
                    strResult += "(" + lcLanguage.ToString().Substring(0, iReturn - 1) + ")" + "\n";

                iReturn = GetLocaleInfo(wLCID, LOCALE_SLANGUAGE, lcLanguage, lcLanguage.Capacity);
                if (iReturn > 0)
                    strResult += "Language: " + lcLanguage.ToString().Substring(0, iReturn - 1) + "\n";

                iReturn = GetLocaleInfo(wLCID, LOCALE_SDECIMAL, lcLanguage, lcLanguage.Capacity);
                if (iReturn > 0)
                    strResult += "Decimal: " + lcLanguage.ToString().Substring(0, iReturn - 1) + "\n";

                iReturn = GetLocaleInfo(wLCID, LOCALE_STHOUSAND, lcLanguage, lcLanguage.Capacity);
                if (iReturn > 0)
                    strResult += "Thousands: " + lcLanguage.ToString().Substring(0, iReturn - 1) + "\n";

                iReturn = GetLocaleInfo(wLCID, LOCALE_STIMEFORMAT, lcLanguage, lcLanguage.Capacity);
                if (iReturn > 0)
                    strResult += "Time Format: " + lcLanguage.ToString().Substring(0, iReturn - 1) + "\n";

                iReturn = GetLocaleInfo(wLCID, LOCALE_SSHORTDATE, lcLanguage, lcLanguage.Capacity);
                if (iReturn > 0)
                    strResult += "Short Date: " + lcLanguage.ToString().Substring(0, iReturn - 1);

                return strResult;
            }
            catch (Exception objException)
            {
                objUtil.Write_Trace("Error in SendErrorReport.GetSystemRegionalInfo: " + objException.Message);
                // An empty result makes DoWork skip the details for this block but keep its
                // heading.
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds the header block. An empty quota defaults to "0" before it is formatted. A
        /// non-numeric quota makes Convert.ToInt64 throw, and the method then returns an empty
        /// string, so the report loses this whole block.
        /// </summary>
        private string GetSystemSettings()
        {
            string BrowserVersion = string.Empty;

            string OS = string.Empty;
            string OSArch = string.Empty;
            string OSVersion = string.Empty;
            string strTotalQuota = string.Empty;
            string strDownloadQuota = string.Empty;
            string strReturn = string.Empty;
            string strProfileName = string.Empty;
            string strSubAccount = string.Empty;
            object objResult = null;
            string strProductVersionInfo = string.Empty;
            string strProxyStatus = string.Empty;

            try
            {
                // The version goes into the first header line built below.
                strProductVersionInfo = Util.GetAppVersion();
                // The browser version is read from HKLM first and from HKCU only when HKLM has no
                // value. It stays empty if neither has one.
                objResult = Util.ReadFromRegistry("HKEY_LOCAL_MACHINE", @"SOFTWARE\Microsoft\Internet Explorer", "Version");
                if (objResult != null)
                {
                    BrowserVersion = objResult.ToString();
                }
                else
                {
                    objResult = Util.ReadFromRegistry("HKEY_CURRENT_USER", @"SOFTWARE\Microsoft\Internet Explorer", "Version");
                    if (objResult != null)
                    {
                        BrowserVersion = objResult.ToString();
                    }
                }

                OS = Util.GetOperatingSystem();
                // The architecture value is converted to text and followed by " Bit", for example
                // "64 Bit".
                OSArch = Convert.ToString(Util.getOSArchitecture()).Trim() + " Bit";
                // Taken from Environment.OSVersion, for example "10.0.19045.0".
                OSVersion = Environment.OSVersion.Version.ToString().Trim();
                // Quota, used space and the sub-account flag come from the per-user profile file.
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + @"\" + strUserName + @"\", IBWINSERVERINI, ELMERAIDRIVE, "TQUOTA", ref strTotalQuota);
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + @"\" + strUserName + @"\", IBWINSERVERINI, ELMERAIDRIVE, "USPACEBYTES", ref strDownloadQuota);
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + @"\" + strUserName + @"\", IBWINSERVERINI, ELMERAIDRIVE, "SUBACC", ref strSubAccount);


                if (string.IsNullOrEmpty(strTotalQuota))
                {
                    strTotalQuota = "0";
                }
                // Converts a byte count into readable text through Util.FormatSize. A missing
                // value shows as the size of 0 bytes.
                strTotalQuota = Util.FormatSize(Convert.ToInt64(strTotalQuota));
                if (string.IsNullOrEmpty(strDownloadQuota))
                {
                    strDownloadQuota = "0";
                }
                strDownloadQuota = Util.FormatSize(Convert.ToInt64(strDownloadQuota));
                // First header line, in the form "<<< Feedback from Product - version: V>>>".
                strReturn = "<<< Feedback from " + Util.ProductName + " - version: " + strProductVersionInfo + ">>>" + "\n";
                strReturn = strReturn + "Operating system:  " + OS + " " + OSArch + " - version: " + OSVersion + "\n";
                // A failure to detect the .NET version drops only that line instead of the whole
                // header.
                try
                {
                    strReturn = strReturn + ".Net version Installed:  " + Util.GeDotNetVersion() + "\n";
                }
                catch
                {
                }
                strReturn = strReturn + "Browser: Internet Explorer version  " + BrowserVersion + "\n";
                // The computer name is looked up with strUserName.
                strReturn = strReturn + "Computer Name: " + objUtil.GetCompName(strUserName) + "\n";

                //Change the profilename, where user selected as a default profile
                strProfileName = Util.CurrentUser(LOCALPATH);
                // The profile name falls back in order: current user, then the current profile
                // name, then the Windows user name.
                if (string.IsNullOrEmpty(strProfileName))
                {
                    strProfileName = Util.GetCurrentProfilename();
                    if (string.IsNullOrEmpty(strProfileName))
                        strProfileName = Environment.UserName;
                }

                // Shown as "Yes" or "No" depending on the proxy status from Util.
                strProxyStatus = (objUtil.GetProxyStatus()) ? "Yes" : "No";
                strReturn = strReturn + "Profile Name: " + strProfileName + "\n";
                strReturn = strReturn + "Proxy server: " + strProxyStatus + "\n";
                // GetSystemSettings runs inside DoWork, so this network call happens on the worker
                // thread.
                strReturn = strReturn + "Gateway IP: " + GetPublicIP() + "\n";

                // The username line gets a "[D]" suffix when either the username or this machine
                // is reported as dedup.
                if (IDComponent.Utility.UtilDedup.Instance.IsDedupServerUser(textBox_UserName.Text.Trim()) || IDComponent.Utility.UtilDedup.Instance.IsDedupServer)
                    strReturn = strReturn + string.Format("{0} Username", Util.ProductName) + ": " + textBox_UserName.Text.Trim() + "[D]" + "\n";
                else
                    strReturn = strReturn + string.Format("{0} Username", Util.ProductName) + ": " + textBox_UserName.Text.Trim() + "\n";
                // Written as a percentage, for example "CPU Throttle : 50%".
                strReturn = strReturn + string.Format("CPU Throttle : {0}%", objUtil.GetCPUThrottleValue()) + "\n";
                // Accounts whose SUBACC is "true" do not include the total quota line.
                if (strSubAccount.ToLowerInvariant() != "true")
                {
                    strReturn = strReturn + "Total Quota: " + strTotalQuota + "\n";
                }
                strReturn = strReturn + "Used space: " + strDownloadQuota + "\n";
                // These lines are placeholders filled by string.Format in DoWork, with the e-mail
                // as {0} and the phone as {1}.
                strReturn = strReturn + "E-mail address: {0}" + "\n";
                strReturn = strReturn + "Contact phone number: {1}" + "\n";
                // The header ends with a blank line. DoWork adds a newline and then the user's
                // message.
                strReturn = strReturn + "Technical issues/comments/suggestions:" + "\n" + "\n";
                return strReturn;
            }
            catch (Exception objException)
            {
                objUtil.Write_Trace("Error in SendErrorReport.GetSystemSettings: " + objException.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Asks the server for the caller's address and returns the remoteIp attribute from the
        /// JSON reply. It returns an empty string on failure, so the report still goes out.
        /// </summary>
        private string GetPublicIP()
        {
            string strResponseXML = string.Empty;
            try
            {
                // Uses the "Server" resource, which is separate from the "ServerName" host used
                // for the report itself.
                string strServerName = ResourceDictionary.Resources.GetResource("Server");
                HttpConnect objConnect = new HttpConnect(LOCALPATH, LOCALPATH);
                // A POST with an empty body. The reply is expected to be JSON containing remoteIp.
                if (objConnect.ExecutePost(strServerName, "/brivedor/app/getRemoteIP", string.Empty, false, "POST", out strResponseXML, "application/x-www-form-urlencoded"))
                {
                    // The full reply is written to the trace before the attribute is extracted.
                    objUtil.Write_Trace("Gateway: " + strResponseXML);
                    return Util.GetJsonAttribValue("remoteIp", strResponseXML);

                }
                // A failed request leaves the Gateway IP line empty.
                return string.Empty;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("GetPublicIP: " + ex.Message);
                return string.Empty;
            }
        }

        private void pic_Close_Click(object sender, EventArgs e)
        {
            try
            {
                // Closes the form, unlike the success path, which only hides it.
                this.Close();
            }
            catch (Exception objException)
            {
                objUtil.Write_Trace("Error in SendErrorReport.pic_Close_Click: " + objException.Message);
            }

        }

        private void SendErrorReport_Load(object sender, EventArgs e)
        {
            string strReadUserData = string.Empty;

            try
            {
                // The localized label text is a format string that receives the product name.
                this.lblUserName.Text = string.Format(LocalizationUtility.GetLocalizationString("MSG_IB_USRNAME"), Util.ProductName);
                this.lblTitleSendErrReport.Text = LocalizationUtility.GetLocalizationString("LBLMESSAGETITLE");
                this.pictBoxLogo.Image = Properties.Resources.popup_logo;

                //fitting into center if invited from main window.
                if (this.g_strFrmTrayOrMain.Trim().ToLowerInvariant() == "FromMain".ToLowerInvariant())
                {
                    // Centers the form in the work area. For example, a 1920x1040 area and a
                    // 597x486 form give Left 661 and Top 277.
                    this.Left = (Screen.PrimaryScreen.WorkingArea.Width - this.Width) / 2;
                    this.Top = (Screen.PrimaryScreen.WorkingArea.Height - this.Height) / 2;
                    // Processes pending messages so the new position is applied before Load
                    // continues.
                    Application.DoEvents();
                }
                else
                {
                    // Places the form 10 pixels from the bottom-right corner. For example, with a
                    // right edge of 1920 and a bottom of 1040, Left is 1313 and Top is 544.
                    this.Left = Screen.PrimaryScreen.WorkingArea.Right - this.Width - 10;
                    this.Top = Screen.PrimaryScreen.WorkingArea.Bottom - this.Height - 10;
                }
                // strUserName is set only here. DoWork and GetSystemSettings build per-user paths
                // from it, so they assume Load has already run.
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + @"\", IBWINIDRIVEINI, ELMERAIDRIVE, "UserName", ref strUserName);
                // The username box shows the loaded value, and textBox_UserName_KeyDown blocks
                // editing when it is not empty.
                this.textBox_UserName.Text = strUserName;

                strReadUserData = string.Empty;

                // The login e-mail is read from the common profile file, not from the per-user
                // one.
                objUtil.ReadUserProfile(LOCALPATH + @"\" + IBCOMMON + @"\", IBWINIDRIVEINI, ELMERAIDRIVE, "EmailUserName", ref strReadUserData);
                // A login e-mail that contains '@' wins. Only when there is none are the e-mail
                // and phone saved on the last send used instead.
                if (!string.IsNullOrEmpty(strReadUserData) && strReadUserData.Contains("@"))
                {
                    this.textBox_EmailId.Text = strReadUserData;
                }
                else
                {
                    strReadUserData = string.Empty;
                    // The values saved by btnSend_Click are read from the per-user profile file.
                    objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + @"\" + strUserName + @"\", IBWINSERVERINI, ELMERAIDRIVE, "EmailSendErrRep", ref strReadUserData);
                    if (!string.IsNullOrEmpty(strReadUserData))
                    {
                        this.textBox_EmailId.Text = strReadUserData;
                    }
                    strReadUserData = string.Empty;
                    objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + @"\" + strUserName + @"\", IBWINSERVERINI, ELMERAIDRIVE, "ContactNoSendErrRep", ref strReadUserData);
                    if (!string.IsNullOrEmpty(strReadUserData))
                    {
                        this.textBox_ContactNo.Text = strReadUserData;
                    }
                }

                string strReadMail = string.Empty;

                objUtil.ReadFromIni(LOCALPATH + IBCOMMON + @"\", "AutoComp.ini", "SendErrReport", "EmailId", ref strReadMail);
                // Unlike RunWorkerCompleted, this checks the raw value without trimming commas.
                // Empty pieces are still dropped by RemoveEmptyEntries.
                if (!string.IsNullOrEmpty(strReadMail))
                {
                    string[] arrstrReadMail = strReadMail.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    AutoCompleteStringCollection mailstrings = new AutoCompleteStringCollection();
                    mailstrings.AddRange(arrstrReadMail);
                    // Takes effect because InitializeComponent set AutoCompleteSource to
                    // CustomSource with SuggestAppend mode.
                    this.textBox_EmailId.AutoCompleteCustomSource = mailstrings;
                }

                strReadMail = string.Empty;
                objUtil.ReadFromIni(LOCALPATH + IBCOMMON + @"\", "AutoComp.ini", "SendErrReport", "ContactNo", ref strReadMail);
                if (!string.IsNullOrEmpty(strReadMail))
                {
                    string[] arrstrReadMail = strReadMail.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    AutoCompleteStringCollection contactnostrings = new AutoCompleteStringCollection();
                    contactnostrings.AddRange(arrstrReadMail);
                    this.textBox_ContactNo.AutoCompleteCustomSource = contactnostrings;
                }

                strReadMail = string.Empty;
                // Ticket numbers saved by earlier sends become suggestions for this box.
                objUtil.ReadFromIni(LOCALPATH + IBCOMMON + @"\", "AutoComp.ini", "SendErrReport", "TicketNo", ref strReadMail);
                if (!string.IsNullOrEmpty(strReadMail))
                {
                    string[] arrstrReadMail = strReadMail.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    AutoCompleteStringCollection ticketnostrings = new AutoCompleteStringCollection();
                    ticketnostrings.AddRange(arrstrReadMail);
                    this.textBox_TicketNo.AutoCompleteCustomSource = ticketnostrings;
                }
            }
            catch (Exception objException)
            {
                // Any failure leaves the fields that were already filled and skips the rest.
                objUtil.Write_Trace("Error in SendErrorReport.SendErrorReport_Load: " + objException.Message);
            }
        }

        private void textBox_UserName_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Once a username has been loaded, the field ignores typed keys. When none was
                // loaded, the user can type one.
                if (!string.IsNullOrEmpty(strUserName))
                    e.SuppressKeyPress = true;
            }
            catch (Exception objException)
            {
                // Only traces. The key then passes through as usual.
                objUtil.Write_Trace("Error in SendErrorReport.textBox_UserName_KeyDown: " + objException.Message);
            }
        }

        private void pic_Close_MouseHover(object sender, EventArgs e)
        {
            try
            {
                // The localized tooltip is set again each time the pointer hovers over the close
                // icon.
                this.toolTips.SetToolTip(this.pic_Close, ToolTips.GetLocalizationString("TT_CLOSE"));
            }
            catch (Exception objException)
            {
                objUtil.Write_Trace("Error in SendErrorReport.pic_Close_MouseHover: " + objException.Message);
            }

        }

        private void SendErrorReport_Move(object sender, EventArgs e)
        {
            try
            {
                // Pumps pending messages on every move, for example during a drag started by
                // SendErrorReport_MouseDown.
                Application.DoEvents();
            }
            catch (Exception objException)
            {
                objUtil.Write_Trace("Error in SendErrorReport.SendErrorReport_Move: " + objException.Message);
            }
        }

        private void pictHelp_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens help only when both the base URL and the page resource are non-empty.
                if (!string.IsNullOrEmpty(ResourceDictionary.Resources.GetResource("SendErrorReportHelpLink")) && !string.IsNullOrEmpty(Util.HelpURL))
                {
                    // The page is opened through the shell with the base URL and the page resource
                    // joined directly.
                    Process.Start(IDComponent.Utility.Util.HelpURL + ResourceDictionary.Resources.GetResource("SendErrorReportHelpLink"));
                }
            }
            catch (Exception objException)
            {
                objUtil.Write_Trace("Error in SendErrorReport.pictHelp_Click: " + objException.Message);
            }
        }

        private void pictHelp_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                // Both press and release set the same help icon image.
                pictHelp.Image = Properties.Resources.send_error_report_help_icon;
            }
            catch { }
        }

        private void pictHelp_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                pictHelp.Image = Properties.Resources.send_error_report_help_icon;
            }
            catch { }
        }

        private void pictHelp_MouseHover(object sender, EventArgs e)
        {
            try
            {
                // Changes the cursor of the whole form, not just the help icon, until MouseLeave
                // restores the arrow.
                this.Cursor = Cursors.Hand;
            }
            catch { }
        }

        private void pictHelp_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.Arrow;
            }
            catch { }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the container holding the empty menu and the tooltip before the base form
            // disposes itself.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires the events: KeyPress on the contact box, KeyDown on the
        /// username box, clicks, drags on the form and title panel, Load and Move. StartPosition is
        /// Manual so Load's Left and Top apply. MaxLength is 64 for the e-mail, contact and ticket
        /// boxes and 255 for the username.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SendErrorReport));
            this.lblErrorMessage = new System.Windows.Forms.Label();
            this.lblMessage_ser = new System.Windows.Forms.Label();
            this.lblTicketNo = new System.Windows.Forms.Label();
            this.lblContactNo = new System.Windows.Forms.Label();
            this.textBox_EmailId = new System.Windows.Forms.TextBox();
            this.Menu_Empty = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.lblEmailId = new System.Windows.Forms.Label();
            this.lblUserName = new System.Windows.Forms.Label();
            this.textBox_Message = new System.Windows.Forms.TextBox();
            this.textBox_TicketNo = new System.Windows.Forms.TextBox();
            this.textBox_ContactNo = new System.Windows.Forms.TextBox();
            this.textBox_UserName = new System.Windows.Forms.TextBox();
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            this.pictHelp = new System.Windows.Forms.PictureBox();
            this.pnl_Title = new System.Windows.Forms.Panel();
            this.pic_Close = new System.Windows.Forms.PictureBox();
            this.lblTitleSendErrReport = new System.Windows.Forms.Label();
            this.pictBoxLogo = new System.Windows.Forms.PictureBox();
            this.btnSend = new UserControls.CustomButton();
            ((System.ComponentModel.ISupportInitialize)(this.pictHelp)).BeginInit();
            this.pnl_Title.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic_Close)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictBoxLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // lblErrorMessage
            // 
            this.lblErrorMessage.AutoSize = true;
            this.lblErrorMessage.BackColor = System.Drawing.Color.Transparent;
            this.lblErrorMessage.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblErrorMessage.ForeColor = System.Drawing.Color.Red;
            this.lblErrorMessage.Location = new System.Drawing.Point(30, 453);
            this.lblErrorMessage.Name = "lblErrorMessage";
            this.lblErrorMessage.Size = new System.Drawing.Size(62, 15);
            this.lblErrorMessage.TabIndex = 72;
            this.lblErrorMessage.Text = "Sending...";
            this.lblErrorMessage.Visible = false;
            // 
            // lblMessage_ser
            // 
            this.lblMessage_ser.AutoSize = true;
            this.lblMessage_ser.BackColor = System.Drawing.Color.Transparent;
            this.lblMessage_ser.Location = new System.Drawing.Point(31, 300);
            this.lblMessage_ser.Name = "lblMessage_ser";
            this.lblMessage_ser.Size = new System.Drawing.Size(58, 15);
            this.lblMessage_ser.TabIndex = 71;
            this.lblMessage_ser.Text = "Message";
            // 
            // lblTicketNo
            // 
            this.lblTicketNo.AutoSize = true;
            this.lblTicketNo.BackColor = System.Drawing.Color.Transparent;
            this.lblTicketNo.Location = new System.Drawing.Point(31, 247);
            this.lblTicketNo.Name = "lblTicketNo";
            this.lblTicketNo.Size = new System.Drawing.Size(230, 15);
            this.lblTicketNo.TabIndex = 70;
            this.lblTicketNo.Text = "Trouble ticket number (if created already)";
            // 
            // lblContactNo
            // 
            this.lblContactNo.AutoSize = true;
            this.lblContactNo.BackColor = System.Drawing.Color.Transparent;
            this.lblContactNo.Location = new System.Drawing.Point(31, 194);
            this.lblContactNo.Name = "lblContactNo";
            this.lblContactNo.Size = new System.Drawing.Size(68, 15);
            this.lblContactNo.TabIndex = 69;
            this.lblContactNo.Text = "Contact No";
            // 
            // textBox_EmailId
            // 
            this.textBox_EmailId.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.textBox_EmailId.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.textBox_EmailId.ContextMenuStrip = this.Menu_Empty;
            this.textBox_EmailId.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.textBox_EmailId.Location = new System.Drawing.Point(33, 160);
            this.textBox_EmailId.MaxLength = 64;
            this.textBox_EmailId.Name = "textBox_EmailId";
            this.textBox_EmailId.Size = new System.Drawing.Size(534, 21);
            this.textBox_EmailId.TabIndex = 60;
            // 
            // Menu_Empty
            // 
            this.Menu_Empty.Name = "Menu_Empty";
            this.Menu_Empty.Size = new System.Drawing.Size(61, 4);
            // 
            // lblEmailId
            // 
            this.lblEmailId.AutoSize = true;
            this.lblEmailId.BackColor = System.Drawing.Color.Transparent;
            this.lblEmailId.Location = new System.Drawing.Point(31, 141);
            this.lblEmailId.Name = "lblEmailId";
            this.lblEmailId.Size = new System.Drawing.Size(88, 15);
            this.lblEmailId.TabIndex = 68;
            this.lblEmailId.Text = "Email address";
            // 
            // lblUserName
            // 
            this.lblUserName.AutoSize = true;
            this.lblUserName.BackColor = System.Drawing.Color.Transparent;
            this.lblUserName.Location = new System.Drawing.Point(31, 88);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(111, 15);
            this.lblUserName.TabIndex = 67;
            this.lblUserName.Text = "ElmeRa username";
            // 
            // textBox_Message
            // 
            this.textBox_Message.ContextMenuStrip = this.Menu_Empty;
            this.textBox_Message.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.textBox_Message.Location = new System.Drawing.Point(33, 319);
            this.textBox_Message.Multiline = true;
            this.textBox_Message.Name = "textBox_Message";
            this.textBox_Message.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBox_Message.Size = new System.Drawing.Size(534, 116);
            this.textBox_Message.TabIndex = 63;
            // 
            // textBox_TicketNo
            // 
            this.textBox_TicketNo.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.textBox_TicketNo.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.textBox_TicketNo.ContextMenuStrip = this.Menu_Empty;
            this.textBox_TicketNo.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.textBox_TicketNo.Location = new System.Drawing.Point(33, 266);
            this.textBox_TicketNo.MaxLength = 64;
            this.textBox_TicketNo.Name = "textBox_TicketNo";
            this.textBox_TicketNo.Size = new System.Drawing.Size(534, 21);
            this.textBox_TicketNo.TabIndex = 62;
            // 
            // textBox_ContactNo
            // 
            this.textBox_ContactNo.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.textBox_ContactNo.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.textBox_ContactNo.ContextMenuStrip = this.Menu_Empty;
            this.textBox_ContactNo.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.textBox_ContactNo.Location = new System.Drawing.Point(33, 213);
            this.textBox_ContactNo.MaxLength = 64;
            this.textBox_ContactNo.Name = "textBox_ContactNo";
            this.textBox_ContactNo.Size = new System.Drawing.Size(534, 21);
            this.textBox_ContactNo.TabIndex = 61;
            this.textBox_ContactNo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_ContactNo_KeyPress);
            // 
            // textBox_UserName
            // 
            this.textBox_UserName.ContextMenuStrip = this.Menu_Empty;
            this.textBox_UserName.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.textBox_UserName.Location = new System.Drawing.Point(33, 107);
            this.textBox_UserName.MaxLength = 255;
            this.textBox_UserName.Name = "textBox_UserName";
            this.textBox_UserName.Size = new System.Drawing.Size(534, 21);
            this.textBox_UserName.TabIndex = 59;
            this.textBox_UserName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_UserName_KeyDown);
            // 
            // toolTips
            // 
            this.toolTips.ShowAlways = true;
            // 
            // pictHelp
            // 
            this.pictHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictHelp.BackColor = System.Drawing.Color.Transparent;
            this.pictHelp.Cursor = System.Windows.Forms.Cursors.Default;
            this.pictHelp.Image = Properties.Resources.disk_img_bckp_help_icon1;
            this.pictHelp.InitialImage = null;
            this.pictHelp.Location = new System.Drawing.Point(558, 6);
            this.pictHelp.Name = "pictHelp";
            this.pictHelp.Size = new System.Drawing.Size(13, 13);
            this.pictHelp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictHelp.TabIndex = 74;
            this.pictHelp.TabStop = false;
            this.pictHelp.Click += new System.EventHandler(this.pictHelp_Click);
            this.pictHelp.MouseLeave += new System.EventHandler(this.pictHelp_MouseLeave);
            this.pictHelp.MouseHover += new System.EventHandler(this.pictHelp_MouseHover);
            // 
            // pnl_Title
            // 
            this.pnl_Title.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(241)))), ((int)(((byte)(247)))));
            this.pnl_Title.Controls.Add(this.pic_Close);
            this.pnl_Title.Controls.Add(this.lblTitleSendErrReport);
            this.pnl_Title.Controls.Add(this.pictHelp);
            this.pnl_Title.Controls.Add(this.pictBoxLogo);
            this.pnl_Title.Location = new System.Drawing.Point(1, 1);
            this.pnl_Title.Name = "pnl_Title";
            this.pnl_Title.Size = new System.Drawing.Size(595, 50);
            this.pnl_Title.TabIndex = 132;
            this.pnl_Title.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SendErrorReport_MouseDown);
            // 
            // pic_Close
            // 
            this.pic_Close.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pic_Close.BackColor = System.Drawing.Color.Transparent;
            this.pic_Close.Image = ((System.Drawing.Image)(resources.GetObject("pic_Close.Image")));
            this.pic_Close.Location = new System.Drawing.Point(579, 7);
            this.pic_Close.Name = "pic_Close";
            this.pic_Close.Size = new System.Drawing.Size(9, 10);
            this.pic_Close.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pic_Close.TabIndex = 133;
            this.pic_Close.TabStop = false;
            this.pic_Close.Click += new System.EventHandler(this.pic_Close_Click);
            this.pic_Close.MouseHover += new System.EventHandler(this.pic_Close_MouseHover);
            // 
            // lblTitleSendErrReport
            // 
            this.lblTitleSendErrReport.AutoSize = true;
            this.lblTitleSendErrReport.Font = new System.Drawing.Font("Arial", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblTitleSendErrReport.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.lblTitleSendErrReport.Location = new System.Drawing.Point(43, 15);
            this.lblTitleSendErrReport.Name = "lblTitleSendErrReport";
            this.lblTitleSendErrReport.Size = new System.Drawing.Size(148, 19);
            this.lblTitleSendErrReport.TabIndex = 132;
            this.lblTitleSendErrReport.Text = "Send Error Report";
            // 
            // pictBoxLogo
            // 
            this.pictBoxLogo.Image = ((System.Drawing.Image)(resources.GetObject("pictBoxLogo.Image")));
            this.pictBoxLogo.Location = new System.Drawing.Point(10, 7);
            this.pictBoxLogo.Name = "pictBoxLogo";
            this.pictBoxLogo.Size = new System.Drawing.Size(29, 37);
            this.pictBoxLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictBoxLogo.TabIndex = 130;
            this.pictBoxLogo.TabStop = false;
            // 
            // btnSend
            // 
            this.btnSend.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnSend.BackColor = System.Drawing.Color.Transparent;
            this.btnSend.BorderThicknes = 0;
            this.btnSend.CornerRadius.All = 0;
            this.btnSend.CornerRadius.BottomLeft = 0;
            this.btnSend.CornerRadius.BottomRight = 0;
            this.btnSend.CornerRadius.TopLeft = 0;
            this.btnSend.CornerRadius.TopRight = 0;
            this.btnSend.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSend.CustomStyle.BorderColor = System.Drawing.Color.Empty;
            this.btnSend.CustomStyle.ClickBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnSend.CustomStyle.ClickColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(73)))), ((int)(((byte)(122)))));
            this.btnSend.CustomStyle.Color1 = System.Drawing.Color.Empty;
            this.btnSend.CustomStyle.Color2 = System.Drawing.Color.Empty;
            this.btnSend.CustomStyle.EndPoint1 = 0;
            this.btnSend.CustomStyle.EndPoint2 = 0;
            this.btnSend.CustomStyle.HasMultiColor = false;
            this.btnSend.CustomStyle.MouseHoverBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(53)))), ((int)(((byte)(96)))));
            this.btnSend.CustomStyle.MouseHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(134)))), ((int)(((byte)(198)))));
            this.btnSend.CustomStyle.NormalColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(113)))), ((int)(((byte)(188)))));
            this.btnSend.CustomStyle.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(134)))), ((int)(((byte)(198)))));
            this.btnSend.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(213)))), ((int)(((byte)(228)))), ((int)(((byte)(239)))));
            this.btnSend.FlatAppearance.BorderSize = 0;
            this.btnSend.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnSend.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnSend.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSend.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.btnSend.ForeColor = System.Drawing.SystemColors.Window;
            this.btnSend.ImageStyle.ImageSize = new System.Drawing.Size(0, 0);
            this.btnSend.ImageStyle.Padding = new System.Windows.Forms.Padding(0);
            this.btnSend.ImageStyle.ShowImage = false;
            this.btnSend.Location = new System.Drawing.Point(485, 446);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(80, 27);
            this.btnSend.TabIndex = 64;
            this.btnSend.Text = "&Send";
            this.btnSend.UseVisualStyleBackColor = false;
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            // 
            // SendErrorReport
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(597, 486);
            this.ControlBox = false;
            this.Controls.Add(this.pnl_Title);
            this.Controls.Add(this.lblErrorMessage);
            this.Controls.Add(this.lblMessage_ser);
            this.Controls.Add(this.lblTicketNo);
            this.Controls.Add(this.lblContactNo);
            this.Controls.Add(this.lblEmailId);
            this.Controls.Add(this.lblUserName);
            this.Controls.Add(this.btnSend);
            this.Controls.Add(this.textBox_Message);
            this.Controls.Add(this.textBox_TicketNo);
            this.Controls.Add(this.textBox_ContactNo);
            this.Controls.Add(this.textBox_UserName);
            this.Controls.Add(this.textBox_EmailId);
            this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SendErrorReport";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "SendErrorReport";
            this.Load += new System.EventHandler(this.SendErrorReport_Load);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SendErrorReport_MouseDown);
            this.Move += new System.EventHandler(this.SendErrorReport_Move);
            ((System.ComponentModel.ISupportInitialize)(this.pictHelp)).EndInit();
            this.pnl_Title.ResumeLayout(false);
            this.pnl_Title.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic_Close)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictBoxLogo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
