/*
 * Holds the shared pieces of the tray's Preferences form that its other partial files use. These
 * include the user32 imports, the controls built by InitializeComponent, the paths and flags of
 * the tray, and the windows it opens. The constructor builds the controls and reads file names
 * from the resource table. It resolves the local and app-data paths, falling back to the program's
 * folder. It creates the timers and child windows and starts CreateClient on a background thread.
 * The handlers here show the quota balloon, relabel the tray menu and open the Service Control
 * Manager.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using IDComponent.AppResource;
using IDComponent.Localization;
using IDComponent.Utility;
using UserControls;
using UserControls.Utility;

namespace BackupTray
{
    /// <summary>
    /// The members the other parts of Preferences use: its constructor, the controls that
    /// InitializeComponent builds, the state of the tray, the user32 calls and the three handlers
    /// the other parts wire up.
    /// </summary>
    public partial class Preferences : Form
    {
        #region Windows declarations

        /// <summary>
        /// GWL_WNDPROC is the SetWindowLong index that replaces a window's message procedure.
        /// CallWindowProc can then pass messages on to the procedure that was replaced.
        /// </summary>
        private const int GWL_WNDPROC = -4;
        /// <summary>
        /// WM_COPYDATA carries a block of data from one window to another; the field dt_struct has
        /// the matching COPYDATASTRUCT type.
        /// </summary>
        private const int WM_COPYDATA = 0x4A;

        /// <summary>
        /// FindWindow returns 0 when no window has the given class or title.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(int hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(int hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        private static extern int CallWindowProc(int lpPrevWndFunc, int hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool ReleaseCapture();

        [DllImport("user32.dll")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        /// <summary>
        /// keybd_event synthesises a single key press or release. A press needs a matching call
        /// with the key-up flag to release the key.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

        #endregion

        #region Controls

        private System.Windows.Forms.Panel pnl_TopRight;
        private System.Windows.Forms.PictureBox pic_Close;
        private System.Windows.Forms.PictureBox pic_Minimize;
        private System.Windows.Forms.Label lbl_BlueStrip;
        private System.Windows.Forms.Label lblTitleProxySettings;
        private System.Windows.Forms.Label lblAppUsername;
        private System.Windows.Forms.Label lblChangePswd;
        private System.Windows.Forms.NotifyIcon notifyIconTray;
        private System.Windows.Forms.ContextMenuStrip mnuTray;
        private System.Windows.Forms.ToolStripMenuItem mnuQuotaUpgrade;
        private System.Windows.Forms.ToolStripMenuItem mnuReferral;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem mnuLaunchBriveDor;
        private System.Windows.Forms.ToolStripMenuItem mnuBriveDorWebsite;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem mnuCheckForUpdate;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem mnuProxySettings;
        private System.Windows.Forms.ToolStripMenuItem mnuSettings;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem mnuStatus;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem mnu_ViewProgress_1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem mnuScheduler;
        private System.Windows.Forms.ToolStripMenuItem mnuManageAllSchJob;
        private System.Windows.Forms.ToolStripMenuItem mnu_ViewProgress;
        private System.Windows.Forms.ToolStripMenuItem mnuPauseBackup;
        private System.Windows.Forms.ToolStripMenuItem mnuStopSchBackup;
        private System.Windows.Forms.ToolStripMenuItem mnuDisableBackupSch;
        private System.Windows.Forms.ToolStripMenuItem mnuBackupNow;
        private System.Windows.Forms.ToolStripMenuItem mnuEditScheduler;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem mnuCDP;
        private System.Windows.Forms.ToolStripMenuItem mnuWebManagement;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem mnuBriveDorSync;
        private System.Windows.Forms.ToolStripMenuItem mnuViewLogs_TrayCMItem;
        private System.Windows.Forms.ToolStripMenuItem mnuSendErrReport;
        private System.Windows.Forms.ToolStripMenuItem mnuHelp;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem mnuQuit;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.PictureBox pic_TopSeparator;
        private System.Windows.Forms.ToolTip toolTips;
        private System.Windows.Forms.PictureBox pictHelp;
        private System.Windows.Forms.Timer timer_NotificMsg;
        private System.Windows.Forms.ImageList imglstTrayIcons;
        private System.Windows.Forms.Timer timer_ReadSchData;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private UserControls.CustomButton btnUpgrade;
        private System.Windows.Forms.ComboBox cmbChooseLanguages;
        private System.Windows.Forms.Label lblChooseLang;
        private System.Windows.Forms.Label lbl_TabControlPatch;
        private System.Windows.Forms.Panel panelNetwork;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel9;
        private System.Windows.Forms.TextBox txtProxyPassword;
        private System.Windows.Forms.Label lblProxyPassword;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel8;
        private System.Windows.Forms.TextBox txtProxyUsername;
        private System.Windows.Forms.Label lblProxyUsername;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel10;
        private System.Windows.Forms.Label lblServer;
        private System.Windows.Forms.TextBox txtProxyServer;
        private System.Windows.Forms.Label lblPort;
        private System.Windows.Forms.TextBox txtProxyPort;
        private System.Windows.Forms.CheckBox chkProxyAuthenticate;
        private System.Windows.Forms.PictureBox pictProxy;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
        private System.Windows.Forms.RadioButton rbNoProxy;
        private System.Windows.Forms.RadioButton rbAuto;
        private System.Windows.Forms.RadioButton rbManual;
        private System.Windows.Forms.Panel pnl_Title;
        private System.Windows.Forms.PictureBox picClose;
        private System.Windows.Forms.Label lblTitleProxy;
        private System.Windows.Forms.PictureBox pictBoxLogo;
        private System.Windows.Forms.Label lblTitleMessage;
        private UserControls.CustomButton btnProxyOk;
        private UserControls.BufferedFlowLayoutPanel updateFlowPanel;
        private System.Windows.Forms.PictureBox pict_Logo;
        private System.Windows.Forms.Label lbl_Version_Pref;
        private UserControls.CustomButton btnCheckUpdate;

        #endregion

        #region State

        // Folders and file names, from the resource table (see the constructor).
        private string LOCALPATH = string.Empty;
        /// <summary>
        /// LOCALPATH and FILEPATHNAME are the two paths from GetLocalandAppDataPath. When the
        /// constructor falls back to the program's folder, they end with a backslash.
        /// </summary>
        private string FILEPATHNAME = string.Empty;
        private string IBCOMMON = string.Empty;
        private string IBWINIDRIVEINI = string.Empty;
        private string IBWINSERVERINI = string.Empty;
        private string ELMERAIDRIVE = string.Empty;
        private string IBACKUPIDRIVE = string.Empty;
        private string SCHDATAFILE = string.Empty;
        private string SCH_TERM_FILE = string.Empty;
        private string SCH_RESTORE_TERM_FILE = string.Empty;
        private string OPENFILEPATH = string.Empty;
        private string RESTORE_SET = string.Empty;
        private string SUPPORT_FILE = string.Empty;
        private string BRIVEDOR_GUI_EXE_NAME = string.Empty;
        /// <summary>
        /// strPortable holds the product name itself for one product and the StrPortable resource
        /// for all others; the constructor decides which.
        /// </summary>
        private string strPortable = string.Empty;
        /// <summary>
        /// This is the language part of the chosen culture, for example en from en-US.
        /// </summary>
        private string strCurLanguageCode = string.Empty;
        private string AppID = string.Empty;
        /// <summary>
        /// This is the Id resource parsed as a short.
        /// </summary>
        private int IDRIVEAPPLICATION;

        // The start option (args[0]) and the mutex Program holds for this profile.
        private string m_Options = string.Empty;
        /// <summary>
        /// The mutex is not created here; the constructor only keeps the one it is given.
        /// </summary>
        private Mutex m_AppMutex;

        private Util objUtil;
        private ResourceManager resourceManager;

        // Account and tray texts.
        private string sUserName = string.Empty;
        private string displayusername = string.Empty;
        private string brivedorTrayToolTipText = string.Empty;
        private string strBalloonTipText = string.Empty;
        private string strNextTrfValue = string.Empty;
        private string wifiDetails = string.Empty;

        // Filled by GetImmediateSchedulerData.
        private string sSchedulerDateTime = string.Empty;
        private string sSmallDate = string.Empty;
        private string sBackupsetname = string.Empty;
        private string sDesktopName = string.Empty;

        // Schedule status "2" is timed from the first time it is seen.
        private string sDTPrvStatus = string.Empty;
        private DateTime dtPrvStatus = DateTime.Now;
        private DateTime ProcessRestartTimer = DateTime.Now;

        private short optype;
        private int nCount;
        private int nPauseCount;
        /// <summary>
        /// It is typed int to match SetWindowLong's return and CallWindowProc's lpPrevWndFunc.
        /// </summary>
        private int lpPrevWndProc;
        private COPYDATASTRUCT dt_struct;
        private Win32WndProc newWndProc;

        // Settings cached from the INI files and the service's commands.
        private Dictionary<string, string> IniParams;
        // Users that reported progress, and the ACTIVETEST stamps still waiting for a reply.
        private List<string> UserList;
        private List<string> serveractivecalls;

        /// <summary>
        /// System.Timers timers raise Elapsed on a thread-pool thread. That is why
        /// quotatimer_Elapsed goes through BeginInvoke before touching the tray icon.
        /// </summary>
        private System.Timers.Timer quotatimer;
        private System.Timers.Timer servicetestertimer;
        private System.Timers.Timer waittimer;

        /// <summary>
        /// The service counts as stopped from the start, before anything has been heard from it.
        /// </summary>
        private bool ServiceStopped = true;
        private bool bCallfromThread;
        private bool bShowBallon = true;
        private bool bBallonVisible;
        private bool bLoadCalled;
        private bool m_WindowMaximized;
        private bool IsLoadComplete;
        private bool bIsRSyncUser;
        private bool bFromMainUI;
        private bool bNoSchEvent;
        private bool bEmptySch;
        private bool bShowDesktopNotification = true;
        private bool bpReceiveCall;
        private bool IsSettingsCall;
        private bool isChangeLanguageLoading;

        private Image m_BriveDorLogo;
        private Image MyBitmap;
        private Icon trayIcon;
        private Icon trayIcon_dis;

        // The windows the tray opens.
        private BackupProgress frmProgress;
        private ManageScheduler frm_ManageSch;
        private UserControls.ViewLogs frmViewLogs;
        private SendErrorReport frmSendReport;
        /// <summary>
        /// These are two separate DesktopNotify instances, so each keeps its own stored user name,
        /// error text and caption.
        /// </summary>
        private DesktopNotify frmStatusNotify;
        private DesktopNotify frmNotifyBackupStatus;
        private NotificationArea frmNotifyArea;

        /// <summary>Set by Program when the second argument is "remote".</summary>
        public bool LaunchedFromRemote { get; set; }

        #endregion

        /// <summary>
        /// strOptions is the first argument (min, mini, mininstall or one with senderr keep the
        /// window hidden); appMutex is the per-profile mutex Program holds, released on quit.
        /// </summary>
        public Preferences(string strOptions, Mutex appMutex)
        {
            try
            {
                // The controls are built first, because the constructor reads notifyIconTray.Icon
                // further down.
                InitializeComponent();

                // A null option becomes empty, so later checks of m_Options never see null.
                m_Options = strOptions ?? string.Empty;
                m_AppMutex = appMutex;
                resourceManager = global::BackupTray.Properties.Resources.ResourceManager;

                IBWINSERVERINI = ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
                IBWINIDRIVEINI = ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
                ELMERAIDRIVE = ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
                IBACKUPIDRIVE = ResourceDictionary.Resources.GetResource("IBACKUPIDRIVE");
                IBCOMMON = ResourceDictionary.Resources.GetResource("IBCOMMON");
                SCHDATAFILE = ResourceDictionary.Resources.GetResource("schDataFile");
                OPENFILEPATH = ResourceDictionary.Resources.GetResource("openfilepath");
                BRIVEDOR_GUI_EXE_NAME = ResourceDictionary.Resources.GetResource("GUI_EXE_NAME");
                SCH_TERM_FILE = ResourceDictionary.Resources.GetResource("SchTermFile");
                SCH_RESTORE_TERM_FILE = ResourceDictionary.Resources.GetResource("SchRestoreTermFile");
                RESTORE_SET = ResourceDictionary.Resources.GetResource("RestoreSetName");
                SUPPORT_FILE = ResourceDictionary.Resources.GetResource("SupportFile");
                AppID = ResourceDictionary.Resources.GetResource("Id");
                // short.Parse throws if Id isn't a whole number from -32768 to 32767. The rest of
                // the constructor then skips to the catch.
                IDRIVEAPPLICATION = short.Parse(AppID);

                // The product name is compared with its spaces removed and in lower case, so
                // variants in case or spacing still match.
                if (Util.ProductName.Trim().Replace(" ", "").ToLowerInvariant().Equals("evnoniabackup"))
                {
                    strPortable = Util.ProductName;
                }
                else
                {
                    strPortable = ResourceDictionary.Resources.GetResource("StrPortable");
                }

                FileReadWrite objFileReadWrite = new FileReadWrite();
                // Both paths come back through ref. If either is left empty, it falls back to the
                // folder of the running program, with a trailing backslash.
                objFileReadWrite.GetLocalandAppDataPath(ref LOCALPATH, ref FILEPATHNAME);
                if (string.IsNullOrEmpty(LOCALPATH))
                {
                    LOCALPATH = Path.GetDirectoryName(Application.ExecutablePath) + @"\";
                }
                if (string.IsNullOrEmpty(FILEPATHNAME))
                {
                    FILEPATHNAME = Path.GetDirectoryName(Application.ExecutablePath) + @"\";
                }
                // objUtil is created only once both paths are final. From here on, the catch below
                // can write to the trace.
                objUtil = new Util(LOCALPATH, FILEPATHNAME);

                // The web links take the language part of the chosen culture, e.g. "en".
                strCurLanguageCode = LocalizationResourceManager.Instance.UserChosenLanguage.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries)[0];

                // The dictionary and lists exist only from this point. quotatimer_Elapsed reads
                // IniParams without a null check.
                IniParams = new Dictionary<string, string>();
                UserList = new List<string>();
                serveractivecalls = new List<string>();

                // The designer's icon is kept beside the disabled icon from the resources, giving
                // the tray icon's two states.
                trayIcon = notifyIconTray.Icon;
                trayIcon_dis = global::BackupTray.Properties.Resources.tray_icon_disabled;

                // The progress window is created once, here. Its closing handler only hides it, so
                // the same instance stays alive.
                frmProgress = new BackupProgress();
                frmSendReport = new SendErrorReport(string.Empty);

                // The quota balloon repeats every 30 minutes while the quota is exceeded. The
                // service is probed every 30 seconds and has 10 seconds to answer.
                quotatimer = new System.Timers.Timer(30 * 60 * 1000);
                servicetestertimer = new System.Timers.Timer(30 * 1000);
                waittimer = new System.Timers.Timer(10 * 1000);

                // CreateClient waits before it subscribes, so it runs off the UI thread.
                (new Thread(new ThreadStart(this.CreateClient)) { IsBackground = true }).Start();
            }
            catch (Exception ex)
            {
                // objUtil is still null if the failure came before it was created, and then the
                // error is not traced.
                if (objUtil != null)
                {
                    objUtil.Write_Trace("Error in Preferences constructor: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Repeats the quota balloon while the service reports the quota as exceeded.
        /// </summary>
        private void quotatimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // ContainsKey covers a setting that hasn't been cached yet. Only the exact value
                // "1" counts as an exceeded quota.
                if (IniParams.ContainsKey("QUOTALIMIT") && IniParams["QUOTALIMIT"] == "1")
                {
                    // The icon is changed on the UI thread through BeginInvoke. That call needs
                    // the form's window handle to exist; without it, it throws into the catch
                    // below.
                    this.BeginInvoke(new MethodInvoker(() =>
                    {
                        notifyIconTray.BalloonTipTitle = Util.ProductName;
                        notifyIconTray.BalloonTipText = LocalizationUtility.GetLocalizedMessage("MSG_QUOTA_EXCEEDED");
                        // 20000 ms is the requested display time; Windows may apply its own limits
                        // to how long balloons stay.
                        notifyIconTray.ShowBalloonTip(20000);
                    }));
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.quotatimer_Elapsed: " + ex.Message);
            }
        }

        /// <summary>
        /// Gives the tray menu the texts of the chosen language: each item whose name is a key of
        /// the localization table, sub-menus included.
        /// </summary>
        private void RefreshContextMenuStrips()
        {
            try
            {
                // A stack walks the whole menu tree without recursion. Items come out in reverse
                // order, which does no harm because each one is relabelled on its own.
                Stack<ToolStripItem> items = new Stack<ToolStripItem>();
                foreach (ToolStripItem item in mnuTray.Items)
                {
                    items.Push(item);
                }
                while (items.Count > 0)
                {
                    ToolStripItem item = items.Pop();
                    // The item's Name is the lookup key, so mnuQuit is looked up as "mnuQuit". An
                    // item with no entry keeps its current text.
                    string text = LocalizationUtility.GetLocalizationString(item.Name);
                    if (!string.IsNullOrEmpty(text))
                    {
                        item.Text = text;
                    }
                    // Separators and other items that are not menu items get a lookup too, but
                    // they have no drop-down to descend into.
                    ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                    if (menuItem != null)
                    {
                        foreach (ToolStripItem subItem in menuItem.DropDownItems)
                        {
                            items.Push(subItem);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.RefreshContextMenuStrips: " + ex.Message);
            }
        }

        /// <summary>
        /// The "Click here" link of the service-stopped message: opens the Service Control
        /// Manager, where the service can be started.
        /// </summary>
        private void RunDialogHandler(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // services.msc is opened through the shell. If it can't be started, the error is
                // only traced.
                System.Diagnostics.Process.Start("services.msc");
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.RunDialogHandler: " + ex.Message);
            }
        }
    }
}
