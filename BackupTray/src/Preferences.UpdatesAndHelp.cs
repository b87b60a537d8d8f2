/*
 * Handles the Preferences form's actions for logs, proxy settings, upgrade offers, help links,
 * update checks, daily notifications and keeping the helper processes running. Settings are read
 * and written through objUtil's profile calls on INI files under LOCALPATH + IBCOMMON:
 * IBWINIDRIVEINI in the shared folder and IBWINSERVERINI in each user's subfolder. The manual path
 * (CheckForUpdates) and the automatic path (AutoUpdateCall) both rely on CheckForNewVersion, which
 * posts the app name to a web endpoint and compares the returned version with the installed one.
 * ShowNotificMsg sets the notification timer's first delay from a stored tick count. Each
 * timer_NotificMsg_Tick then re-arms the timer for a day and shows the notification panel.
 */
using BackupTray.Classes;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using BackupTray.Classes;
using BackupTray.Properties;
using IDComponent;
using IDComponent.AppResource;
using IDComponent.Connect;
using IDComponent.Localization;
using IDComponent.TCP;
using IDComponent.Utility;
using UserControls;
using UserControls.Utility;
using Util = IDComponent.Utility.Util;

namespace BackupTray
{
    public partial class Preferences : System.Windows.Forms.Form
    {
        /// <summary>
        /// Searches all top-level windows for one titled exactly "ViewLogs". A result of 0 means
        /// none was found, so the form held in frmViewLogs is shown and brought forward. Otherwise
        /// the window that was found is brought to the foreground and frmViewLogs is not touched.
        /// frmViewLogs must already be non-null, which mnuViewLogs_Click ensures before calling
        /// this. Errors are only traced.
        /// </summary>
        private void OpenViewLogs()
        {
            try
            {
                int hWindow = FindWindow(null, "ViewLogs");
                if (hWindow == 0)
                {
                    frmViewLogs.Show();
                    frmViewLogs.Activate();
                    // The form's handle is cast to int to fit the int-typed SetForegroundWindow
                    // call used in this class. Show and Activate run first so the window exists
                    // and is visible when this call runs.
                    SetForegroundWindow((int)frmViewLogs.Handle);
                }
                else
                {
                    SetForegroundWindow(hWindow);
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Tray - Error in OpenSendErrReport, Reason: " + ex.Message);
            }
        }

        /// <summary>
        /// Creates a new ViewLogs form when none exists or the earlier one was closed and disposed,
        /// so reopening after a close works.
        /// </summary>
        private void mnuViewLogs_Click(object sender, EventArgs e)
        {
            if (frmViewLogs == null || frmViewLogs.IsDisposed)
            {
                // Pumps pending UI messages before the form is built.
                Application.DoEvents();
                frmViewLogs = new UserControls.ViewLogs(this.LOCALPATH, this.FILEPATHNAME);
                frmViewLogs.StartPosition = FormStartPosition.CenterScreen;
            }
            // These steps run on every click, not only on creation, so language changes and the
            // current user name reach a form that was kept from an earlier open.
            LocalizationUtility.RenderControls(frmViewLogs);
            frmViewLogs.UserName = sUserName;
            OpenViewLogs();
        }

        /// <summary>
        /// Each text change writes the whole field to the Proxy section of the shared INI straight
        /// away, so the file always matches the box. No validation is done, and any exception is
        /// swallowed so typing never raises an error.
        /// </summary>
        private void txtProxyServer_TextChanged(object sender, EventArgs e)
        {
            try
            {
                objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, "Proxy", "ProxyName", txtProxyServer.Text);
                SaveProxyDetailsForSync();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The port is stored as the raw text in the box. Nothing checks that it is numeric or in
        /// range, so an empty or partial value is saved as typed.
        /// </summary>
        private void txtProxyPort_TextChanged(object sender, EventArgs e)
        {
            try
            {
                objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, "Proxy", "ProxyPort", txtProxyPort.Text);
                SaveProxyDetailsForSync();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the proxy user name to the shared INI on each text change, in the same way as the
        /// server and port boxes.
        /// </summary>
        private void txtProxyUsername_TextChanged(object sender, EventArgs e)
        {
            try
            {
                objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, "Proxy", "ProxyUser", txtProxyUsername.Text);
                SaveProxyDetailsForSync();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The proxy password never goes into the INI. A non-empty value is encrypted with
        /// Util.EncryptPwd and written in Unicode to the file ibpwtemptxt in the common folder. The
        /// old file is deleted first so the new content replaces it rather than adding to it. An
        /// empty box deletes the file, so no stored password means the file is absent.
        /// </summary>
        private void txtProxyPassword_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (txtProxyPassword.Text != "")
                {
                    string sProxyPwd = txtProxyPassword.Text;
                    sProxyPwd = Util.EncryptPwd(sProxyPwd);
                    Util.Delete(false, LOCALPATH + IBCOMMON + "\\ibpwtemptxt");
                    objUtil.WriteFile(LOCALPATH + IBCOMMON + "\\", "ibpwtemptxt", sProxyPwd, Encoding.Unicode);
                }
                else
                {
                    Util.Delete(false, LOCALPATH + IBCOMMON + "\\ibpwtemptxt");
                }
                SaveProxyDetailsForSync();
            }
            catch (Exception)
            {
            }
        }

        private void SaveProxyDetailsForSync()
        {
        }

        /// <summary>
        /// Returns whether an upgrade should be offered to strUserName. An empty name gives true. A
        /// user whose SUBACC entry is "true" gives false, without touching the buttons. Otherwise
        /// the result depends on PLAN: BUSINESS gives false. Personal or Paid give false unless the
        /// quota is exceeded. Unpaid and any other value, including an empty one, keep the default
        /// true. For example, PLAN " paid " with the quota exceeded trims and lower-cases to
        /// "paid", takes the exceeded branch and returns true.
        /// </summary>
        private bool IsShowUpgrade(string strUserName, bool bUpdateMainScreen)
        {
            string _Plan = "";
            string _SubAcc = "";
            bool bCheckExceed = false;
            bool bRetVal = true;
            try
            {
                if (strUserName == "")
                {
                    return true;
                }
                strUserName = strUserName.Trim();
                // Per-user settings are read from the user's own subfolder, named by the trimmed
                // user name.
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + strUserName + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "SUBACC", ref _SubAcc);
                if (_SubAcc.Trim().ToLowerInvariant() == "true".ToLowerInvariant())
                {
                    return false;
                }
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + strUserName + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "PLAN", ref _Plan);

                // The quota check runs before the plan is tested, so it runs even for plans whose
                // result ignores it.
                bCheckExceed = CheckforQuotaExceed(strUserName);

                if (_Plan.Trim().ToLowerInvariant() == "BUSINESS".ToLowerInvariant())
                {
                    bRetVal = false;
                }
                else if (_Plan.Trim().ToLowerInvariant() == "Personal".ToLowerInvariant() || _Plan.Trim().ToLowerInvariant() == "Paid".ToLowerInvariant())
                {
                    if (bCheckExceed == false)
                    {
                        bRetVal = false;
                    }
                    else
                    {
                        // A Personal plan with the quota exceeded reaches this else as well. It
                        // does not match here, but it still returns true because bRetVal starts as
                        // true.
                        if (_Plan.Trim().ToLowerInvariant() == "Paid".ToLowerInvariant() && bCheckExceed != false)
                        {
                            bRetVal = true;
                        }
                    }
                }
                else if (_Plan.Trim().ToLowerInvariant() == "Unpaid".ToLowerInvariant())
                {
                    bRetVal = true;
                }

                // When asked, both upgrade controls are enabled whatever the decision. Only the
                // return value carries the decision itself.
                if (bUpdateMainScreen)
                {
                    mnuQuotaUpgrade.Enabled = true;
                    btnUpgrade.Enabled = true;
                }
                return bRetVal;

            }
            catch (Exception)
            {
                // Any failure enables the controls even if bUpdateMainScreen was false, and falls
                // back to offering the upgrade.
                mnuQuotaUpgrade.Enabled = true;
                btnUpgrade.Enabled = true;
                return true;
            }
        }

        /// <summary>
        /// The four pictHelp_Mouse* handlers below cast sender to PictureBox. If one is attached to
        /// any other control type, the cast gives null and the image assignment throws.
        /// </summary>
        private void pictHelp_MouseHover(object sender, EventArgs e)
        {
            (sender as System.Windows.Forms.PictureBox).Image = Resources.ide_ico_help_ovr;
        }

        private void pictHelp_MouseLeave(object sender, EventArgs e)
        {
            (sender as System.Windows.Forms.PictureBox).Image = Resources.ide_ico_help_nor;
        }

        private void pictHelp_MouseDown(object sender, MouseEventArgs e)
        {
            (sender as System.Windows.Forms.PictureBox).Image = Resources.ide_ico_help_clk;
        }

        private void pictHelp_MouseUp(object sender, MouseEventArgs e)
        {
            (sender as System.Windows.Forms.PictureBox).Image = Resources.ide_ico_help_nor;
        }

        /// <summary>
        /// The form is hidden before the FAQ page is opened with the system's default handler. Any
        /// failure to launch is silently ignored.
        /// </summary>
        private void mnuHelp_Click(object sender, EventArgs e)
        {
            try
            {
                Application.DoEvents();
                this.Hide();
                Application.DoEvents();
                System.Diagnostics.Process.Start("https://www.backupvendor.example/basicclient-faq");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Looks for SUPPORT_FILE in four places: the install folder, its IBCOMMON subfolder,
        /// LOCALPATH and LOCALPATH's IBCOMMON subfolder. If any copy exists, the user sees a Yes/No
        /// warning and only Yes lets the operation go on. With no file it returns true without
        /// asking. An exception is traced and also returns true, so a failed check never blocks the
        /// caller.
        /// </summary>
        private bool ProceedWithOperation()
        {
            try
            {
                if (File.Exists(FILEPATHNAME + SUPPORT_FILE) || File.Exists(FILEPATHNAME + IBCOMMON + "\\" + SUPPORT_FILE)
                    || File.Exists(LOCALPATH + SUPPORT_FILE) || File.Exists(LOCALPATH + IBCOMMON + "\\" + SUPPORT_FILE))
                {
                    if (MessageBoxForm.Show(LocalizationUtility.GetLocalizedMessage("MSG_WARNINGINTRNLSUPPORT"),
                            "", MessageBoxFormButtons.YesNo) != System.Windows.Forms.DialogResult.Yes)
                        return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in CheckforSupportFile, Reason: " + ex.ToString());
                return true;
            }
        }

        /// <summary>
        /// A logged-in user gets the referral page through CallBriveDorWebLinks. Otherwise the
        /// default help link opens, but only when that resource is non-empty. If neither applies,
        /// the click does nothing.
        /// </summary>
        private void mnuReferral_Click(object sender, EventArgs e)
        {
            try
            {
                if (CheckforAppLogin())
                {
                    CallBriveDorWebLinks("referral", sUserName);
                }
                else if (ResourceDictionary.Resources.GetResource("HelpDefaultLink").Length > 0)
                {
                    Process.Start(ResourceDictionary.Resources.GetResource("HelpDefaultLink"));
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.mnuReferral_Click: " + ex.Message);
            }   
        }

        /// <summary>
        /// Returns true once at least one whole day has passed since dtPTimer, because
        /// TimeSpan.Days counts only full days. For example, 23h59m gives Days 0 and false, while
        /// 24h gives true. A dtPTimer in the future gives a negative span and false.
        /// </summary>
        private bool CalculateTimeDifference(DateTime dtPTimer)
        {
            try
            {
                TimeSpan ts = DateTime.Now.Subtract(dtPTimer);
                if (ts.Days >= 1)
                {
                    return true;
                }
                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// Runs up to four checks in order. First, a once-a-day restart step for the web
        /// executable. Then it starts the background executable, the web executable and the Windows
        /// service if any of them is not running. Each start depends on its own condition, so one
        /// missing process does not trigger the others.
        /// </summary>
        private void CheckandStartServices()
        {
            string sMutexName = string.Empty;
            // The fixed name is later prefixed with "Global\" and suffixed with AppID and the
            // current user. This gives one name per app and user that is visible across Windows
            // sessions.
            sMutexName = "B0A4A961E2D04df5AEFEACC8909F8321";
            try
            {
                if (CalculateTimeDifference(ProcessRestartTimer))
                {
                    // While a scheduled backup is running, the daily step is put off by moving the
                    // timestamp one hour later. For example, a timer that is 24h10m old becomes
                    // 23h10m old, so the step runs again about 50 minutes later. A timer several
                    // days old stays over a day old and is retried on the next call.
                    if (!CheckforSchduleBackupStatus())
                    {
                        ProcessRestartTimer = DateTime.Now;
                        Util.IsExeRunning(ResourceDictionary.Resources.GetResource("WEBEXE"), true);
                    }
                    else
                    {
                        ProcessRestartTimer = ProcessRestartTimer.AddHours(1);
                    }
                    Thread.Sleep(100);
                }
                // The background executable is started only when its process is not found and the
                // named global object does not exist. Both checks must fail before a second copy
                // is launched. After the start, SCHJOBSTARTED is set to "0".
                if ((!Util.IsExeRunning(ResourceDictionary.Resources.GetResource("BackgroundExe"), false)) && (!objUtil.IsBackGroundRunning(@"Global\" + sMutexName + AppID + "_" + Util.CurrentUser(LOCALPATH))))
                {
                    Util.CreateProcess(FILEPATHNAME + ResourceDictionary.Resources.GetResource("BackgroundExe"));
                    AddToIniParams("SCHJOBSTARTED", "0");
                }
                // The web executable starts only when it is not running, no support file exists
                // (the bool overload returns false), and the web management menu item is checked.
                // It also needs the user's ACCTYPE to equal the literal below. The conditions
                // short-circuit left to right, so the file checks run only when the process is
                // absent.
                if ((!Util.IsExeRunning(ResourceDictionary.Resources.GetResource("WEBEXE"), false))
                    && (!ProceedWithOperation(true))
                    && mnuWebManagement.Checked)
                {
                    string acctType = string.Empty;
                    objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + sUserName.Trim() + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "ACCTYPE", ref acctType);
                    if (acctType.ToLowerInvariant() == "ibwin")
                    {
                        Util.StartProcess(FILEPATHNAME + ResourceDictionary.Resources.GetResource("WEBEXE"), AppID);
                    }
                }
                // The install helper runs before the start helper, with a 200 ms gap, so the
                // service is registered before it is started.
                if (!Util.IsExeRunning(ResourceDictionary.Resources.GetResource("SERVICEEXE"), false))
                {
                    Util.StartProcess(FILEPATHNAME + ResourceDictionary.Resources.GetResource("INSTALLSERVICE"), "");
                    Thread.Sleep(200);
                    Util.StartProcess(FILEPATHNAME + ResourceDictionary.Resources.GetResource("STARTSERVICE"), "");
                }
            }
            catch (Exception ex)
            {
                // On failure the daily timer is reset to now, so the restart step in the first
                // block waits another full day.
                ProcessRestartTimer = DateTime.Now;
                objUtil.Write_Trace("Tray - Error in CheckandStartServices, Reason: " + ex.ToString());
            }
        }

        /// <summary>
        /// This overload never prompts. It checks the same four locations as the parameterless
        /// version and returns true when a support file exists, which is the opposite sense of that
        /// version's "may proceed". An exception also returns true, which keeps
        /// CheckandStartServices from starting the web executable.
        /// </summary>
        private bool ProceedWithOperation(bool bNoMessage)
        {
            try
            {
                if (File.Exists(FILEPATHNAME + SUPPORT_FILE) || File.Exists(FILEPATHNAME + IBCOMMON + "\\" + SUPPORT_FILE)
                    || File.Exists(LOCALPATH + SUPPORT_FILE) || File.Exists(LOCALPATH + IBCOMMON + "\\" + SUPPORT_FILE))
                    return true;
                return false;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in ProceedWithOperation(bool), Reason: " + ex.ToString());
                return true;
            }
        }

        /// <summary>
        /// The help page opens only when both the base URL and the Networklink suffix are
        /// non-empty. The full address is their plain concatenation.
        /// </summary>
        private void pictHelp_Click(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(ResourceDictionary.Resources.GetResource("Networklink")) && !string.IsNullOrEmpty(Util.HelpURL))
                    Process.Start(Util.HelpURL + ResourceDictionary.Resources.GetResource("Networklink"));
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.pictHelp_Click: " + ex.Message);
            }
        }

        /// <summary>
        /// The *_1 handlers set the small help icon's images through the pictHelp field, not
        /// through sender. They work no matter which control raised the event.
        /// </summary>
        private void pictHelp_MouseDown_1(object sender, MouseEventArgs e)
        {
            try
            {
                pictHelp.Image = Resources.ide_ico_helpsm_clk;
            }
            catch { }
        }

        private void pictHelp_MouseUp_1(object sender, MouseEventArgs e)
        {
            try
            {
                pictHelp.Image = Resources.ide_ico_helpsm_nor;
            }
            catch { }
        }

        private void pictHelp_MouseHover_1(object sender, EventArgs e)
        {
            try
            {
                pictHelp.Image = Resources.ide_ico_helpsm_ovr;
            }
            catch { }
        }

        private void pictHelp_MouseLeave_1(object sender, EventArgs e)
        {
            try
            {
                pictHelp.Image = Resources.ide_ico_helpsm_nor;
            }
            catch { }
        }

        /// <summary>
        /// Adds the Location of each ancestor up to, but not including, the first Form. This gives
        /// ctrl's position relative to that form's client area. For example, a button at (10,5)
        /// inside a panel at (100,40) that sits directly on the form gives (110,45). ctrl must have
        /// a Form ancestor. Otherwise the loop reaches a null parent and throws.
        /// </summary>
        public Point GetPositionInForm(Control ctrl)
        {
            Point p = ctrl.Location;
            for (var parent = ctrl.Parent; !(parent is Form); parent = parent.Parent)
            {
                p.Offset(parent.Location.X, parent.Location.Y);
            }
            return p;
        }

        /// <summary>
        /// IsLoadComplete is set first so other code can tell the form has finished its first
        /// display.
        /// </summary>
        private void Preferences_Shown(object sender, EventArgs e)
        {
            try
            {
                IsLoadComplete = true;
                // Launch options "min", "mini" or "mininstall", after trimming and ignoring case,
                // or any option containing "senderr", keep the form hidden after it first appears.
                // m_Options is cleared so later Shown events do not hide it again.
                if (m_Options.Trim().ToLowerInvariant() == "min" || m_Options.Trim().ToLowerInvariant() == "mini" || m_Options.Trim().ToLowerInvariant() == "mininstall" || m_Options.Trim().IndexOf("senderr", StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    this.Hide();
                    m_Options=string.Empty;
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Preferences_Shown: " + ex.Message);
            }
        }

        /// <summary>
        /// Shows the localized service-stopped help text with the service's display name filled in.
        /// It offers a "Click here" action that is handled by RunDialogHandler.
        /// </summary>
        private void ShowServiceStartHelp(LinkLabelLinkClickedEventArgs e)
        {
            MessageBoxForm.Show(
                string.Format(LocalizationUtility.GetLocalizedMessage("MSG_SERVICE_STOP_HELP"), 
                    ResourceDictionary.Resources.GetResource("ServiceDisplayName")),
                "Click here", 
                true, 
                RunDialogHandler);
        }

        /// <summary>
        /// An async void click handler: the awaits free the UI thread, and the final catch swallows
        /// every exception so none escapes to the message loop. A stopped service only produces a
        /// help message. While an interactive backup runs, the GUI is launched and ShowProgress is
        /// sent over TCP once the current profile owns a GUI process. Otherwise ShowProgress is
        /// sent only when the GUI runs for this profile, the progress form's user matches sUserName
        /// ignoring case, and Loggedin is "1".
        /// </summary>
        private async void mnu_ViewProgress_Click(object sender, EventArgs e)
        {
            try
            {
                if (Util.IsServiceStopped())
                {
                    MessageBoxForm.Show(
                        string.Format(LocalizationUtility.GetLocalizedMessage("MSG_SERVICE_STOPPED"), Util.ProductName) + "\n\n" +
                        string.Format(LocalizationUtility.GetLocalizedMessage("MSG_SERVICE_STOP_HELP"), ResourceDictionary.Resources.GetResource("ServiceDisplayName")),
                        "Click here",
                        true,
                        RunDialogHandler);
                    return;
                }

                // The owners of the GUI process are read once before branching. Both branches test
                // whether the current profile name is in this list.
                var users = Util.GetProcessOwners(BRIVEDOR_GUI_EXE_NAME);
                var loggedin = "";
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "Loggedin", ref loggedin);

                if (IniParams.ContainsKey("InteractiveRunning") &&
                    IniParams["InteractiveRunning"] == "1")
                {
                    IsSettingsCall = false;
                    LaunchBriveDor();

                    // Polls once a second without blocking the UI thread and ends only when a GUI
                    // process owned by the current profile appears.
                    while (!users.Contains(Util.GetCurrentProfilename())) // wait till GUI exe starts.
                    {
                        users.Clear();
                        users = Util.GetProcessOwners(BRIVEDOR_GUI_EXE_NAME);
                        await Task.Delay(1000);
                    }
                    // After the GUI process appears there is a fixed extra pause of 3 seconds
                    // before the ShowProgress command is sent.
                    await Task.Delay(3000);
                    TCPClientWrapper.Instance.SendMessage(new TCPCommand(Commands.ShowProgress, "ShowProgress"));
                }
                else
                {
                    if (users.Contains(Util.GetCurrentProfilename()) &&
                        frmProgress.UserName.ToLowerInvariant() == this.sUserName.ToLowerInvariant() &&
                        loggedin == "1")
                    {
                        TCPClientWrapper.Instance.SendMessage(new TCPCommand(Commands.ShowProgress, "ShowProgress"));
                    }
                    else if (frmProgress != null)
                    {
                        // SchBackupMode is read from the shared INI, and ShowSchProgress is called
                        // whatever value it holds.
                        string schMode = string.Empty;
                        objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "SchBackupMode", ref schMode);
                        if (!string.IsNullOrEmpty(schMode))
                        {
                            if (schMode.ToLowerInvariant() == "service")
                            {
                                ShowSchProgress();
                            }
                            else
                            {
                                ShowSchProgress();
                            }
                        }
                        else
                        {
                            ShowSchProgress();
                        }
                    }
                    // This call runs in every non-interactive case, after whichever branch above
                    // was taken.
                    ShowSchProgress();
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Draws the tooltip owner-drawn: the default background and border, then the text in
        /// 12-pixel Arial in black, offset one pixel from the top-left corner.
        /// </summary>
        private void toolTips_Draw(object sender, DrawToolTipEventArgs e)
        {
            try
            {
                Font f = new Font("Arial", 12f, GraphicsUnit.Pixel);
                e.DrawBackground();
                e.DrawBorder();
                e.Graphics.DrawString(e.ToolTipText, f, Brushes.Black, new PointF(1, 1));
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("toolTips_Draw: " + ex.Message);
            }
        }

        /// <summary>
        /// Arms the notification timer from the time last recorded for the user named in the shared
        /// INI. With no stored time, the first tick comes after 2 minutes. A stored time at least a
        /// full day in the future gives a one-day delay. A day or more in the past gives 2 minutes.
        /// Otherwise the delay is the rest of the day plus 2 minutes. A stored value that is not a
        /// number makes Convert throw, so the error is traced and the timer is not started.
        /// </summary>
        private void ShowNotificMsg()
        {
            try
            {
                string sTmpUsername = string.Empty;
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "UserName", ref sTmpUsername);

                string ticksDateTime = string.Empty;
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + sTmpUsername.Trim() + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "NotificMsgTime", ref ticksDateTime);

                if (string.IsNullOrEmpty(ticksDateTime))
                {
                    timer_NotificMsg.Interval = (1000 * 120);
                }
                else
                {
                    DateTime dtNow = DateTime.Now;
                    // The stored value is DateTime ticks, as written by timer_NotificMsg_Tick, so
                    // it converts straight back to a local DateTime.
                    long lTicks = Convert.ToInt64(ticksDateTime);
                    DateTime dtTmp = new DateTime(lTicks);
                    TimeSpan ts = dtNow.Subtract(dtTmp);
                    if (ts.Days < 0)
                        timer_NotificMsg.Interval = 1000 * 60 * 60 * 24; //1 day
                    else if (ts.Days >= 1)
                        timer_NotificMsg.Interval = (1000 * 120);
                    else
                    {
                        // For example, a message shown 20 hours ago leaves 14,400,000 ms of the
                        // day. Adding 120,000 gives an interval of 14,520,000 ms. A time one hour
                        // in the future has Days 0 and reaches this branch too, giving 86,400,000
                        // + 3,600,000 + 120,000 = 90,120,000 ms.
                        double dMilliSeconds = ts.TotalMilliseconds;
                        if ((1000 * 60 * 60 * 24) - dMilliSeconds > 0)
                            timer_NotificMsg.Interval = (1000 * 120) + (int)((1000 * 60 * 60 * 24) - ts.TotalMilliseconds);
                        else
                            timer_NotificMsg.Interval = 1000 * 60 * 60 * 24;
                    }
                }
                timer_NotificMsg.Start();
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.ShowNotificMsg: " + ex.Message);
            }
        }

        /// <summary>
        /// The interval is reset to one day before anything else, so later ticks are daily even
        /// when this one returns early. The current time is saved before the password check, so the
        /// next ShowNotificMsg counts from this tick even when nothing is shown.
        /// </summary>
        private void timer_NotificMsg_Tick(object sender, EventArgs e)
        {
            try
            {
                timer_NotificMsg.Interval = 1000 * 60 * 60 * 24; //1 day
                string sTmpUsername = string.Empty;
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "UserName", ref sTmpUsername);
                if (string.IsNullOrEmpty(sTmpUsername))
                {
                    return;
                }
                DateTime dtNow = DateTime.Now;
                string ticks = dtNow.Ticks.ToString();
                objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\" + sTmpUsername.Trim() + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "NotificMsgTime", ticks);
                string sTmpPassword = string.Empty;
                // The encrypted password is read from "<user>.txt" in the user's subfolder and
                // decrypted. An empty result ends the tick before any UI or network work.
                objUtil.Read_File(LOCALPATH + IBCOMMON + "\\" + sTmpUsername.Trim() + "\\", sTmpUsername.Trim() + ".txt", ref sTmpPassword);
                sTmpPassword = Util.DecryptPwd(sTmpPassword);
                if (string.IsNullOrEmpty(sTmpPassword))
                {
                    return;
                }
                // The panel is recreated only if it was never made or has been disposed. It is
                // shown only when InitialPanelSettings accepts the credentials.
                if (frmNotifyArea == null || frmNotifyArea.IsDisposed)
                {
                    frmNotifyArea = new BackupTray.NotificationArea();
                }
                if (frmNotifyArea.InitialPanelSettings(sTmpUsername, sTmpPassword))
                {
                    frmNotifyArea.Show();
                }

                // For AppID "1" or "4", the activation and OS-info calls run on a separate thread
                // so the UI thread is not held. The lambda captures the local user name and
                // password values.
                if (AppID == "1" || AppID == "4")
                {
                    Thread trdScriptCall = new Thread(() => ScriptCalls(sTmpUsername, sTmpPassword));
                    trdScriptCall.Start();
                }
                Thread.Sleep(10);
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.timer_NotificMsg_Tick: " + ex.ToString());
            }
        }

        /// <summary>
        /// The manual update path. When no newer version is found, the user gets the "latest
        /// version" message. CheckForNewVersion also returns false on any error, so a failed check
        /// shows the same message. When a newer version exists, the user confirms with Yes/No. The
        /// download link is then chosen from the resolved app name: the co-brand link plus the
        /// server's setup name, a fixed installer link, or CheckForUpdateLink formatted with a
        /// name.
        /// </summary>
        private void CheckForUpdates()
        {
            try
            {
                string strAppName = string.Empty;
                if (!CheckForNewVersion(false, ref strAppName))
                {
                    MessageBoxForm.Show(Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_LATESTVERSION"), strPortable), "", MessageBoxFormButtons.OK);
                }
                else
                {
                    string sAppName = string.Empty;
                    // The SAppName resource is the default. For co-brand builds it is replaced by
                    // the product name with spaces removed, or by a fixed name when that product
                    // name lower-cases to the literal checked.
                    if (ResourceDictionary.Resources.GetResource("SAppName").Length > 0)
                    {
                        sAppName = ResourceDictionary.Resources.GetResource("SAppName");
                    }
                    if (Util.IsCoBrandProduct)
                    {
                        sAppName = Util.ProductName.Replace(" ", "").ToLowerInvariant() == "brivedor" ? "BriveDorWinBasicHP" : Util.ProductName.Replace(" ", "");
                    }

                    if (MessageBoxForm.Show(Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UPGRADETOLATEST"), strPortable), "", MessageBoxFormButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                    {
                        if (Util.IsCoBrandProduct && sAppName.ToLowerInvariant() != "idrivewinbasichp")
                        {
                            if (ResourceDictionary.Resources.GetResource("CheckForUpdateLinkCoBrand").Length > 0)
                            {
                                System.Diagnostics.Process.Start(ResourceDictionary.Resources.GetResource("CheckForUpdateLinkCoBrand") + strAppName);
                            }
                        }
                        else if (ResourceDictionary.Resources.GetResource("CheckForUpdateLink").Length > 0)
                        {
                            bool bCustomBuild = Util.IsCustomBuildSetup;
                            if (sAppName.ToLowerInvariant() == "idriveforwinevs")
                            {
                                string sLink = string.Format(ResourceDictionary.Resources.GetResource("CheckForUpdateLink"), "BriveDorWin");
                                // A GUID with its hyphens removed gives 32 hex characters. It is
                                // added as "v" so each launched URL is different.
                                string sRandomStr = Guid.NewGuid().ToString();
                                sRandomStr = sRandomStr.Replace("-", "");
                                System.Diagnostics.Process.Start(sLink + "?v=" + sRandomStr);
                            }
                            else if (sAppName.ToLowerInvariant() == "idrivewinbasichp")
                            {
                                string sLink = "https://downloads.backupvendor.example/basic/hp/BriveDorWinBasicHPSetup.exe";
                                string sRandomStr = Guid.NewGuid().ToString();
                                sRandomStr = sRandomStr.Replace("-", "");
                                System.Diagnostics.Process.Start(sLink + "?v=" + sRandomStr);
                            }
                            else if (sAppName.ToLowerInvariant() == "idrivewinbasic")
                            {
                                System.Diagnostics.Process.Start("https://downloads.backupvendor.example/basic/BriveDorWinBasicSetup.exe");
                            }
                            else if (sAppName.ToLowerInvariant() == "ibwin")
                            {
                                // Util.IsCustomBuildSetup is read for every non-co-brand path but
                                // only used here, to choose between the custom link and the
                                // formatted standard link.
                                if (bCustomBuild)
                                {
                                    System.Diagnostics.Process.Start(ResourceDictionary.Resources.GetResource("CheckForUpdateLinkCustom"));
                                }
                                else
                                {                                    
                                    System.Diagnostics.Process.Start(string.Format(ResourceDictionary.Resources.GetResource("CheckForUpdateLink"), "IBackup"));
                                }
                            }
                            else if (sAppName.ToLowerInvariant() == "idriveexpresswin")
                            {
                                System.Diagnostics.Process.Start(string.Format(ResourceDictionary.Resources.GetResource("CheckForUpdateLink"), "BriveDorExpress"));
                            }
                            else
                            {
                                // Any other app name is put into the {0} placeholder of
                                // CheckForUpdateLink as is.
                                System.Diagnostics.Process.Start(string.Format(ResourceDictionary.Resources.GetResource("CheckForUpdateLink"), sAppName));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.UpdateInstalClick: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Resolves the app name the same way as CheckForUpdates. It posts it form-encoded to the
        /// version endpoint through HttpConnect, using a proxy when GetProxyStatus says so. The
        /// response's "setupname" is written to strSetupName before any version test, so the caller
        /// receives it even when the result is false. Any exception, including a malformed version
        /// string rejected by System.Version, is traced and gives false.
        /// </summary>
        private bool CheckForNewVersion(bool IsAutoUpdateCall, ref string strSetupName)
        {
            try
            {
                string sAppName = string.Empty, sContent = string.Empty, sVersion = string.Empty;
                bool IsProxy = GetProxyStatus();
                HttpConnect objHttpConnect = new HttpConnect(LOCALPATH, FILEPATHNAME);

                if (!Util.IsCoBrandProduct)
                {
                    sAppName = ResourceDictionary.Resources.GetResource("SAppName");
                }
                else
                {
                    sAppName = Util.ProductName.Replace(" ", "").ToLowerInvariant() == "brivedor" ? "BriveDorWinBasicHP" : Util.ProductName.Replace(" ", "");
                }
                objHttpConnect.ExecutePost("www.backupvendor.example", "/brivedor/app/getAppVersionAndSetup?", "appname=" + HttpUtility.UrlEncode(sAppName), IsProxy, "POST", out sContent, "application/x-www-form-urlencoded");
                sContent = sContent.Trim();
                objUtil.Write_Trace("CheckForNewVersion call: " + sContent.Trim());
                strSetupName = IDComponent.Utility.Util.GetJsonAttribValue("setupname", sContent);
                sVersion = IDComponent.Utility.Util.GetJsonAttribValue("version", sContent);

                // An empty version, or a version field holding one of the server's error texts,
                // means no update is reported.
                if (!string.IsNullOrEmpty(sVersion.Trim())
                    && !sVersion.ToLowerInvariant().Contains("enter application name") && !sVersion.ToLowerInvariant().Contains("no application with the given name"))
                {
                    string sCurrAppVer = Util.GetAppVersion();
                    // An installed version that is empty or ends in "00" never reports an update.
                    if (string.IsNullOrEmpty(sCurrAppVer) || sCurrAppVer.EndsWith("00"))
                    {
                        return false;
                    }
                    Version Ver1 = new Version(sCurrAppVer);
                    Version Ver2 = new Version(sVersion);

                    if (IsAutoUpdateCall && !Util.IsCoBrandProduct)
                    {
                        if (Ver1.CompareTo(Ver2) == -1)
                        {
                            if (Ver1.Major < Ver2.Major || Ver1.Minor < Ver2.Minor || Ver1.Build < Ver2.Build)
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        if (Ver1.CompareTo(Ver2) == -1)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.CheckForUpdates: " + ex.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// Runs the automatic update check only for the profile recorded as AppProfileUser. That
        /// name must equal the current Windows profile name after StripSpecialChars, ignoring case.
        /// An AutoUpdateStatus of "0" turns the check off.
        /// </summary>
        private void AutoUpdateCall()
        {
            try
            {
                string sAutoUpdateDate = string.Empty, sAutoUpdateStatus = string.Empty, sTmpProfile = string.Empty;
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "AppProfileUser", ref sTmpProfile);
                if (string.IsNullOrEmpty(sTmpProfile) || sTmpProfile.ToLowerInvariant() != Util.StripSpecialChars(Util.GetCurrentProfilename()).ToLowerInvariant())
                {
                    return;
                }
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "AutoUpdateStatus", ref sAutoUpdateStatus);
                if (!string.IsNullOrEmpty(sAutoUpdateStatus) && sAutoUpdateStatus == "0")
                {
                    return;
                }
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "AutoUpdateDate", ref sAutoUpdateDate);
                if (!string.IsNullOrEmpty(sAutoUpdateDate))
                {
                    // AutoUpdateDate must be in dd-MM-yyyy form. A date later than now postpones
                    // the check. A value that does not parse throws, so the error is traced and no
                    // check happens.
                    DateTime dtPreviousDate = DateTime.ParseExact(sAutoUpdateDate, "dd-MM-yyyy", CultureInfo.InvariantCulture);
                    TimeSpan ts = DateTime.Now.Subtract(dtPreviousDate);
                    if (ts.TotalDays < 0)
                        return;
                }
                string strSetupName = string.Empty;
                if (CheckForNewVersion(true, ref strSetupName))
                {
                    // When an update exists, a topmost UpdateNotification window shows the
                    // server's setup name, passed both to its constructor and to its strSetupName
                    // field.
                    BackupTray.Forms.UpdateNotification frmUpdateNotification = new BackupTray.Forms.UpdateNotification(string.Empty, strSetupName);
                    frmUpdateNotification.strSetupName = strSetupName;
                    frmUpdateNotification.TopMost = true;
                    frmUpdateNotification.Show();
                    Application.DoEvents();
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.AutoUpdateCall: " + ex.Message.ToString());
            }
        }

        /// Task Description: Call Activate/OS Info script automaticcaly from Background
        private void ScriptCalls(string sTmpUsername, string sTmpPassword)
        {
            // Sends the activation call before the OS-info call, both for the given user's
            // computer name. A failure in the first call skips the second, and the error is
            // traced. Called on a worker thread from timer_NotificMsg_Tick.
            try
            {
                objUtil.ActivateLocalScripCall(sTmpUsername, sTmpPassword, objUtil.GetCompName(sTmpUsername), true);
                objUtil.SendOSInfoScriptCall(sTmpUsername, sTmpPassword, objUtil.GetCompName(sTmpUsername), true, false);
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("ScriptCalls: " + ex.ToString());
            }
        }

        /// <summary>
        /// Returns false only while IniParams has InteractiveRunning equal to "1". A missing key or
        /// any other value counts as completed. An exception is traced and returns false.
        /// </summary>
        private bool IsInteractiveBackupCompleted()
        {
            try
            {
                if (IniParams.ContainsKey("InteractiveRunning") &&
                    IniParams["InteractiveRunning"] == "1")
                {
                    return false;
                }
                else return true;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("IsInteractiveBackupCompleted: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Logged-in users go through mnuUpgradeAccount_Click with null sender and event arguments,
        /// so that handler must not use them. Otherwise the UpgradeLink resource opens, but only
        /// when it is non-empty.
        /// </summary>
        private void btnUpgrade_Click(object sender, EventArgs e)
        {
            try
            {
                if (CheckforAppLogin())
                {
                    this.mnuUpgradeAccount_Click(null, null);
                }
                else if (ResourceDictionary.Resources.GetResource("UpgradeLink").Length > 0)
                {
                    System.Diagnostics.Process.Start(ResourceDictionary.Resources.GetResource("UpgradeLink"));
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.btnUpgrade_Click: " + ex.Message);
            }
        }

        private void btnUpgrade_MouseHover(object sender, EventArgs e)
        {
            try
            {
                // The tooltip text is set again on each hover, so it follows the current
                // localization.
                toolTips.SetToolTip(btnUpgrade, ToolTips.GetLocalizationString("TT_UPGRADEHIGHSTORAGE"));
            }
            catch { }
        }

        private void btnCheckUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                // CheckForUpdates catches its own errors. This outer catch only covers anything
                // that escapes it.
                CheckForUpdates();
            }
            catch { }
        }

        private void btnCheckUpdate_MouseHover(object sender, EventArgs e)
        {
            try
            {
                // The localized update tooltip is formatted with strPortable in place of its
                // placeholder.
                toolTips.SetToolTip(btnCheckUpdate, string.Format(ToolTips.GetLocalizationString("TT_CHECKLATEST"), strPortable));
            }
            catch { }
        }

        /// <summary>
        /// isChangeLanguageLoading is true while the combo box is bound. Assigning DataSource and
        /// SelectedValue can raise its selection events, and the flag lets code tell binding apart
        /// from a user's choice.
        /// </summary>
        private void BindLanguages()
        {
            isChangeLanguageLoading = true;
         
            // A BindingSource over the language dictionary exposes KeyValuePair items. Value is
            // the display text and Key is the selected value, which is then set to the user's
            // chosen language.
            this.cmbChooseLanguages.DataSource = new BindingSource(LocalizationLanguages.dictLanguages, null);
            this.cmbChooseLanguages.DisplayMember = "Value";
            this.cmbChooseLanguages.ValueMember = "Key";
            this.cmbChooseLanguages.SelectedValue = LocalizationResourceManager.Instance.UserChosenLanguage;
            isChangeLanguageLoading = false;
        }
    }
}
