/*
 * Handles the tray menu and preferences-window events of the Preferences form. These turn
 * continuous data protection (CDP) and remote or web management on and off, open the error-report
 * and status windows, bring the scheduled-backup progress window forward, and open account web
 * pages such as password change. Most handlers read and write settings with
 * objUtil.ReadUserProfile/WriteUserProfile in INI files under LOCALPATH + IBCOMMON, some in a
 * subfolder named after the stored user name, and then notify the background service through
 * TCPClientWrapper.Instance. Each menu item's Checked state and image are set in the same branch
 * that writes the matching INI value. Handlers catch their own exceptions, so INI writes made
 * before a failure are not undone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Resources;
using System.Globalization;
using IDComponent.Utility;
using IDComponent.Connect;
using IDComponent.AppResource;
using IDComponent.Localization;
using System.Threading;
using IDComponent.TCP;
using IDComponent.Scheduler;
using System.Web;
using System.Linq;
using IDComponent;
using UserControls.Utility;
using UserControls;
namespace BackupTray
{
    public partial class Preferences : System.Windows.Forms.Form
    {
        /// <summary>
        /// Enabling CDP needs ProceedWithOperation to pass and a Yes answer. Disabling needs only
        /// Yes. Whatever the user answers, the RemoteManageSettingsCommand at the end is still
        /// sent.
        /// </summary>
        private void mnuCDP_Click(object sender, EventArgs e)
        {
            try
            {
                if (mnuCDP.Checked == false)
                {
                    if (ProceedWithOperation())
                    {

                        // Util.GetMsg builds the prompt from the localized message and the
                        // CDPLimit resource value.
                        if (MessageBoxForm.Show(Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_ENABLECDPOPTION"), ResourceDictionary.Resources.GetResource("CDPLimit")), "", MessageBoxFormButtons.YesNo) == DialogResult.Yes)
                        {
                            mnuCDP.Checked = true;
                            //Load Check image
                            mnuCDP.Image = (Image)resourceManager.GetObject(ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_CDP_CLK"));
                            // CDPCHECKED and CDPFREQ are written to the shared INI, not the
                            // per-user folder. dllstat in WatcherStatus.ini is reset to 0, and all
                            // three writes finish before CDP_Status "1" reaches the service.
                            objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "CDPCHECKED", "1");
                            objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "CDPFREQ", "Real-time");
                            objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", "WatcherStatus.ini", "CDP", "dllstat", "0");
                            TCPClientWrapper.Instance.SendMessage(new TCPCommand(Commands.CDP_Status, "1"));
                        }
                    }
                }
                else if (mnuCDP.Checked == true)
                {
                    if (MessageBoxForm.Show(LocalizationUtility.GetLocalizedMessage("MSG_DISABLECDPOPTION"), "", MessageBoxFormButtons.YesNo) == DialogResult.Yes)
                    {
                        mnuCDP.Checked = false;
                        //Load unCheck image
                        mnuCDP.Image = (Image)resourceManager.GetObject(ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_CDP_NOR"));
                        // Disabling keeps the CDPFREQ key but sets it to an empty string.
                        objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "CDPCHECKED", "0");
                        objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "CDPFREQ", "");
                        TCPClientWrapper.Instance.SendMessage(new TCPCommand(Commands.CDP_Status, "0"));
                    }
                }
                // This runs after either branch, even when a dialog was declined, so every click
                // resends the current settings. ProfileName is set to the Windows user name, not
                // the value read from the INI.
                TCPClientWrapper.Instance.SendMessage(new RemoteManageSettingsCommand(sUserName, Util.GetCurrentProfilename(), string.Empty, string.Empty, string.Empty, false) { ProfileName = System.Environment.UserName });
            }
            catch (Exception x)
            {
                objUtil.Write_Trace("Error in mnuCDP_Click, Reason: " + x.Message);
            }
        }
        /// <summary>
        /// The ACCTYPE read from the per-user server INI picks the path. Any type other than
        /// "ibwin" (compared case-insensitively) toggles RemoteManage and tells the service.
        /// "ibwin" with AppID "4" toggles WebManage and runs the WEBEXE helper. "ibwin" with any
        /// other AppID does nothing. Both paths first need a stored user name and a non-empty
        /// decrypted password file.
        /// </summary>
        private void mnuWebManagement_Click(object sender, EventArgs e)
        {
            string sUsernameFromFile = "";            
            try
            {
                string sAcctType = string.Empty;

                // The account type is read from sUserName's folder. The rest of this method uses
                // the user name read from the shared INI.
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + sUserName.Trim() + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "ACCTYPE", ref sAcctType);
                if (sAcctType.ToLower(CultureInfo.InvariantCulture) != "ibwin")
                {
                    objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "UserName", ref sUsernameFromFile);
                    string sOutPut = "";
                    objUtil.Read_File(LOCALPATH + IBCOMMON + "\\" + sUsernameFromFile + "\\", sUsernameFromFile + ".txt", ref sOutPut);
                    sOutPut = Util.DecryptPwd(sOutPut);
                    // If the user name is stored but its password file is empty or missing, the
                    // decrypted value is empty, so the login prompt is shown and nothing is
                    // toggled.
                    if (sUsernameFromFile == "" || sOutPut == "")
                    {
                        MessageBoxForm.Show(string.Format(LocalizationUtility.GetLocalizedMessage("MSG_LOGINTOIDRIVE"), Util.ProductName), "", MessageBoxFormButtons.OK);
                        return;
                    }
                    if (mnuWebManagement.Checked == false)
                    {
                        if (ProceedWithOperation())
                        {
                            string sLogoutValue = string.Empty ;
                            // AdoptLogout = "1" blocks enabling and shows the same login prompt as
                            // a missing credential.
                            objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + sUsernameFromFile + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "AdoptLogout", ref sLogoutValue);
                            if (sLogoutValue == "1")
                            {
                                //CR: This already logged out from is briveDor web application
                                MessageBoxForm.Show(string.Format(LocalizationUtility.GetLocalizedMessage("MSG_LOGINTOIDRIVE"), Util.ProductName), "", MessageBoxFormButtons.OK);
                                return;
                            }
                            mnuWebManagement.Checked = true;
                            //Load Check image
                            mnuWebManagement.Image = (Image)resourceManager.GetObject(ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_REMOTEMNG_CLK"));
                            // The INI gets RemoteManage = "1" while the status command carries
                            // "0". On disable the INI gets "0" and the command "1", so the command
                            // value is always the opposite of the INI flag.
                            objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\" + sUsernameFromFile + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "RemoteManage", "1");
                            TCPClientWrapper.Instance.SendMessage(new RemoteManageStatusCommand(sUsernameFromFile, "0"));
                        }
                    }
                    else if (mnuWebManagement.Checked == true)
                    {
                        string sLogoutValue = string.Empty ;
                        // Disabling checks RemoteLogout, a different key from the AdoptLogout
                        // checked when enabling, and shows its own message.
                        objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + sUsernameFromFile + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "RemoteLogout", ref sLogoutValue);
                        if (sLogoutValue == "1")
                        {
                            //CR: This already logged out from is briveDor web application
                            MessageBoxForm.Show(LocalizationUtility.GetLocalizedMessage("MSG_REMOTEMANAGE_LOGIN"), "", MessageBoxFormButtons.OK);
                            return;
                        }

                        if (MessageBoxForm.Show(LocalizationUtility.GetLocalizedMessage("MSG_REMOTEMANAGE"), "", MessageBoxFormButtons.YesNo) == DialogResult.Yes)
                        {
                            objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\" + sUsernameFromFile + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "RemoteManage", "0");
                            mnuWebManagement.Checked = false;
                            //Load unCheck image
                            mnuWebManagement.Image = (Image)resourceManager.GetObject(ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_REMOTEMNG_NOR"));
                            TCPClientWrapper.Instance.SendMessage(new RemoteManageStatusCommand(sUsernameFromFile, "1"));
                        }
                    }
                }
                else if (AppID == "4")
                {
                    objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "UserName", ref sUsernameFromFile);
                    string sOutPut = "";
                    objUtil.Read_File(LOCALPATH + IBCOMMON + "\\" + sUsernameFromFile + "\\", sUsernameFromFile + ".txt", ref sOutPut);
                    sOutPut = Util.DecryptPwd(sOutPut);
                    if (sUsernameFromFile == "" || sOutPut == "")
                    {
                        MessageBoxForm.Show(string.Format(LocalizationUtility.GetLocalizedMessage("MSG_LOGINTOIDRIVE"), Util.ProductName), "", MessageBoxFormButtons.OK);
                        return;
                    }
                    if (mnuWebManagement.Checked == false)
                    {
                        if (ProceedWithOperation())
                        {
                            mnuWebManagement.Checked = true;
                            //Load Check image
                            mnuWebManagement.Image = (Image)resourceManager.GetObject(ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_REMOTEMNG_CLK"));
                            // ErrVal in the OLWA section is reset to "0" before the helper starts.
                            // A non-zero value read back below can therefore come only from this
                            // launch.
                            objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, "OLWA", "ErrVal", "0");
                            objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\" + sUsernameFromFile + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "WebManage", "1");
                            // The same IsExeRunning(..., true) call is made here before launching
                            // WEBEXE and again on every path below that turns web management off.
                            Util.IsExeRunning(ResourceDictionary.Resources.GetResource("WEBEXE"), true);
                            // Waits 100 ms and pumps pending window messages so the tray menu
                            // stays responsive while the helper is handled.
                            Thread.Sleep(100);
                            Application.DoEvents();
                            // The helper runs hidden with AppID as its only argument, and only if
                            // the file exists under FILEPATHNAME. If the file is missing, no error
                            // is shown and ErrVal stays "0", so the item remains checked.
                            ProcessStartInfo ps = new ProcessStartInfo();
                            ps.FileName = FILEPATHNAME + ResourceDictionary.Resources.GetResource("WEBEXE");
                            ps.Arguments = AppID;
                            ps.CreateNoWindow = true;
                            ps.UseShellExecute = false;
                            ps.WindowStyle = ProcessWindowStyle.Hidden;
                            if (File.Exists(ps.FileName) == true)
                            {
                                Process.Start(ps);
                            }
                            // The helper is not waited on beyond about 100 ms. An ErrVal it writes
                            // after this read is not seen, and the item stays checked.
                            Thread.Sleep(100);
                            Application.DoEvents();
                            string sOLWAError = "";
                            objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, "OLWA", "ErrVal", ref sOLWAError);
                            // "-1" shows an authentication message and "-2" an account-cancelled
                            // message. "-3" reverts silently. All three write WebManage = "0",
                            // repeat the IsExeRunning call and uncheck the item. Any other value,
                            // including "0", leaves web management on.
                            if (sOLWAError == "-1")
                            {
                                MessageBoxForm.Show(string.Format(LocalizationUtility.GetLocalizedMessage("MSG_AUTHENTICATIONFAILED"), Util.ProductName), "", MessageBoxFormButtons.OK);
                                objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\" + sUsernameFromFile + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "WebManage", "0");
                                Util.IsExeRunning(ResourceDictionary.Resources.GetResource("WEBEXE"), true);
                                mnuWebManagement.Checked = false;
                                mnuWebManagement.Image = (Image)resourceManager.GetObject(ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_REMOTEMNG_NOR"));
                            }
                            else if (sOLWAError == "-2")
                            {
                                MessageBoxForm.Show(LocalizationUtility.GetLocalizedMessage("MSG_ACCOUNTCANCELED"), "", MessageBoxFormButtons.OK);
                                objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\" + sUsernameFromFile + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "WebManage", "0");
                                Util.IsExeRunning(ResourceDictionary.Resources.GetResource("WEBEXE"), true);
                                mnuWebManagement.Checked = false;
                                mnuWebManagement.Image = (Image)resourceManager.GetObject(ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_REMOTEMNG_NOR"));
                            }
                            else if (sOLWAError == "-3")
                            {
                                objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\" + sUsernameFromFile + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "WebManage", "0");
                                Util.IsExeRunning(ResourceDictionary.Resources.GetResource("WEBEXE"), true);
                                mnuWebManagement.Checked = false;
                                mnuWebManagement.Image = (Image)resourceManager.GetObject(ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_REMOTEMNG_NOR"));
                            }
                        }
                        else
                        {
                            // If ProceedWithOperation returns false, the item is forced off and
                            // WebManage is written as "0", even though it was already unchecked.
                            objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\" + sUsernameFromFile + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "WebManage", "0");
                            Util.IsExeRunning(ResourceDictionary.Resources.GetResource("WEBEXE"), true);
                            mnuWebManagement.Checked = false;
                            mnuWebManagement.Image = (Image)resourceManager.GetObject(ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_REMOTEMNG_NOR"));
                        }
                    }
                    else if (mnuWebManagement.Checked == true)
                    {
                        //Load unCheck image
                        mnuWebManagement.Checked = false;
                        // The item is unchecked before the question is asked. Answering No
                        // re-checks it and writes WebManage = "1" again, so the INI still matches
                        // the menu.
                        mnuWebManagement.Image = (Image)resourceManager.GetObject(ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_REMOTEMNG_NOR"));
                        if (MessageBoxForm.Show(LocalizationUtility.GetLocalizedMessage("MSG_REMOTEMANAGE"), "", MessageBoxFormButtons.YesNo) == DialogResult.Yes)
                        {
                            objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\" + sUsernameFromFile + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "WebManage", "0");
                            Util.IsExeRunning(ResourceDictionary.Resources.GetResource("WEBEXE"), true);
                            mnuWebManagement.Checked = false;
                            mnuWebManagement.Image = (Image)resourceManager.GetObject(ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_REMOTEMNG_NOR"));
                        }
                        else
                        {
                            //Load Check image
                            mnuWebManagement.Image = (Image)resourceManager.GetObject(ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_REMOTEMNG_CLK"));
                            mnuWebManagement.Checked = true;
                            objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\" + sUsernameFromFile + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "WebManage", "1");
                        }
                    }
                }
            }
            catch (Exception x)
            {
                objUtil.Write_Trace("Error in mnuWebManagement_Click, Reason: " + x.Message);
            }
        }

        #region Private Members
        /// <summary>
        /// Shows the report form, activates it and passes its handle, as an int, to
        /// SetForegroundWindow so it comes in front of other applications. Any exception is
        /// ignored.
        /// </summary>
        private void OpenSendErrReport()
        {
            try
            {
                this.frmSendReport.Show();
                this.frmSendReport.Activate();
                SetForegroundWindow(this.frmSendReport.Handle.ToInt32());
            }
            catch (Exception ex) 
            { }
        }
        #endregion

        /// <summary>
        /// frmSendReport must already hold a form, because Dispose is called on it with no null
        /// check. A new SendErrorReport is built and localized on each click, so the window always
        /// opens fresh.
        /// </summary>
        private void mnuSendErrReport_Click(object sender, EventArgs e)
        {
            this.frmSendReport.Dispose();

            this.frmSendReport = new SendErrorReport(string.Empty);
            LocalizationUtility.RenderControls(frmSendReport);

            OpenSendErrReport();
        }

        /// <summary>
        /// Builds the localized "next scheduled event" text for a user from
        /// Scheduler.GetImmediateSchedulerData. It returns the start-immediately text, the start-on
        /// text with a date, or the no-jobs text. It returns "" after any exception.
        /// </summary>
        private string GetNextImmediateSchedulerData(string sUsername)
        {
            string sNextScheduledDate = string.Empty;
            string sStartDate = string.Empty;
            string sLastUpdated = string.Empty;
            string sSchJobName = string.Empty;
            bool bIsSchJobImdtly = false;

            Scheduler scheduler = new Scheduler(LOCALPATH);
            Util obj = new Util(LOCALPATH, FILEPATHNAME);

            try
            {
                scheduler.GetImmediateSchedulerData(sUsername,obj,IBCOMMON, ref sNextScheduledDate, ref sStartDate, ref sLastUpdated, ref sSchJobName, ref bIsSchJobImdtly);

                if (!string.IsNullOrEmpty(sNextScheduledDate))
                {
                    // The stored date must match MM-dd-yyyy H:mm:ss exactly. H allows a one- or
                    // two-digit hour. The parsed value is then reformatted with the current
                    // culture's default DateTime format. Any other layout throws FormatException,
                    // and the catch returns "".
                    sNextScheduledDate = DateTime.ParseExact(sNextScheduledDate, "MM-dd-yyyy H:mm:ss", CultureInfo.InvariantCulture).ToString();
                }

                // bIsSchJobImdtly is checked only when a date exists. With no date the no-jobs
                // text is returned even if the flag is true.
                if (!string.IsNullOrEmpty(sNextScheduledDate))
                {
                    if (bIsSchJobImdtly)
                    {
                        return LocalizationUtility.GetLocalizedMessage("MSG_NXT_SCHD_JOB_START_IMDTLY");
                    }
                    else
                    {
                        return LocalizationUtility.GetLocalizedMessage("MSG_NXT_SCHD_JOB_START_ON") + " " + sNextScheduledDate;
                    }
                }
                else
                {
                    return LocalizationUtility.GetLocalizedMessage("MSG_YOUR_NXT_SCH_EVENT_NO_SCHJOBS");
                }

            }
            catch (Exception ex)
            {
                // The raw date string is included so the trace shows which value failed to parse.
                obj.Write_Trace("Error in Preferences.GetNextImmediateSchedulerData: (" + sNextScheduledDate + ")" + ex.Message);
                return "";
            }
        }

        private void mnuCheckForUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                // Failures inside CheckForUpdates are only written to the trace, not shown to the
                // user.
                CheckForUpdates();
            }
            catch (Exception x)
            {
                objUtil.Write_Trace("Error in Preferences.mnuCheckForUpdate_Click: " + x.Message);
            }
        }

        /// <summary>
        /// On every tab switch this loads resources once per process, clears toolTip1, realigns
        /// controls, and corrects an empty manual proxy. If Manual is selected with both server and
        /// port blank, No proxy is selected instead.
        /// </summary>
        private void tab_PrefTabCntrl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Inside this method, this local hides the form's sUserName field.
            string sUserName = "";
            try
            {
                // Program.bLoadResource is set only after LoadResources returns. If loading
                // throws, the next tab change tries again.
                if (!Program.bLoadResource)
                {
                    ResourceDictionary.Resources.LoadResources(Program.appId);
                    Program.bLoadResource = true;
                }
                
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "UserName", ref sUserName);
                string sPassword = "";
                toolTip1.RemoveAll();

                if (sUserName != "")
                {
                    objUtil.Read_File(LOCALPATH + IBCOMMON + "\\" + sUserName.Trim() + "\\", sUserName.Trim() + ".txt", ref sPassword);
                    sPassword = Util.DecryptPwd(sPassword);
                }

                AlignCtrlDefault();
                if(rbManual.Checked && String.IsNullOrEmpty(txtProxyServer.Text.Trim()) && String.IsNullOrEmpty(txtProxyPort.Text.Trim()))
                {rbNoProxy.Checked = true;}

            }
            catch (Exception x)
            {
                objUtil.Write_Trace("Error in tab_PrefTabCntrl_SelectedIndexChanged, Reason: " + x.Message);
            }
        }

        private void notifyIconTray_BalloonTipClosed(object sender, EventArgs e)
        {
            try
            {
                // Resets the flag that records a visible balloon tip.
                bBallonVisible = false;
            }
            catch (Exception x)
            {
                objUtil.Write_Trace("Error in notifyIconTray_BalloonTipClosed, Reason: " + x.Message);
            }
        }

        private void notifyIconTray_MouseUp(object sender, MouseEventArgs e)
        {
            string strCurrentProcess = string.Empty;
            string sSchedulerOption = string.Empty;
            try
            {
                int hwnd = 0;

                // Only a left click made while CheckforSchduleBackupStatus returns true does
                // anything. Right clicks fall through.
                if (e.Button == MouseButtons.Left && CheckforSchduleBackupStatus())
                {
                    objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "SchBackupMode", ref sSchedulerOption);
                    List<string> procOwners = Util.GetProcessOwners(BRIVEDOR_GUI_EXE_NAME);
                    // The progress window is skipped only when the GUI exe already runs under the
                    // current profile and frmProgress belongs to this user. For example, if the
                    // GUI is owned by another profile, or frmProgress.UserName differs, the window
                    // is shown.
                    if (!(procOwners.Contains(Util.GetCurrentProfilename()) && frmProgress.UserName == sUserName))
                    {
                        if (frmProgress.Visible == false)
                        {
                            this.ShowSchProgress();
                        }

                        hwnd = 0;
                        // The window is found by the exact title "Backup - Progress". Any other
                        // title returns 0 and no foreground switch happens.
                        hwnd = Preferences.FindWindow(null, "Backup - Progress");
                        if (hwnd != 0)
                        {
                            Preferences.SetForegroundWindow(hwnd);
                        }
                    }
                }
            }
            catch (Exception x)
            {
                objUtil.Write_Trace("Error in notifyIconTray_MouseUp, Reason: " + x.Message);
            }
        }

        #region Native Browse

        /// <summary>
        /// Gathers backup figures with BackupNotificaiton(true), then shows the status notification
        /// panel. The panel is created on first use and reused afterwards.
        /// </summary>
        private void mnuStatus_Click(object sender, EventArgs e)
        {
            try
            {
                long lSize = 0;
                long lFiles = 0;
                long lDeleted = 0;
                long lUpdated = 0;
                string sSpeed = string.Empty;
                string sUsername = string.Empty;

                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "UserName", ref sUsername);

                BackupNotificaiton(true, out lSize, out lFiles, out lDeleted, out lUpdated, out sSpeed);

                if (frmStatusNotify == null)
                {
                    frmStatusNotify = new DesktopNotify();
                }

                // Controls are localized again on every open, so a language change made since the
                // last open is picked up.
                LocalizationUtility.RenderControls(this.frmStatusNotify);

                this.frmStatusNotify.SetUserName(sUsername);
                // The panel opens in "status" mode with the four counters passed as 0. Only the
                // speed, upgrade availability and this user's quota state come from current data.
                this.frmStatusNotify.InitialPanelSettings("status", 0, 0, 0, 0, sSpeed, IsShowUpgrade(), CheckforQuotaExceed(sUsername));
                this.frmStatusNotify.Show();
                this.frmStatusNotify.BringToFront();
            }
            catch (Exception x)
            {
                
            }
        }
        
        #endregion

        private void pic_Minimize_MouseMove(object sender, MouseEventArgs e)
        {
            // The tooltip text is set again on every mouse move over the minimize picture.
            toolTips.SetToolTip(pic_Minimize, ToolTips.GetLocalizationString("TT_MINIMIZE"));
        }

        /// <summary>
        /// Returns true only when ProxyName and ProxyPort in the Proxy section of the shared INI
        /// are both non-empty. For example, a name with an empty port gives false, and any read
        /// error also gives false. It uses its own Util instance rather than objUtil.
        /// </summary>
        public bool GetProxyStatus()
        {
            Util util = new Util(LOCALPATH, FILEPATHNAME);
            string strName = "", strPort = "";

            try
            {
                util.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, "Proxy", "ProxyName", ref strName);
                util.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, "Proxy", "ProxyPort", ref strPort);
                if (strName != "" && strPort != "")
                    return true;
                return false;
            }
            catch
            {
                return false;
            }
        }

        private void Click_ChangePassword()
        {
            try
            {
                // RSync users get op_type "pwd_change" and all others "pwd_chng". Both use the
                // form's sUserName, so an empty value makes CallBriveDorWebLinks fall back to the
                // stored name.
                if (bIsRSyncUser)
                    CallBriveDorWebLinks("pwd_change", sUserName);
                else
                    CallBriveDorWebLinks("pwd_chng", sUserName);
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.Click_ChangePassword: " + ex.ToString());
            }
        }

        /// <summary>
        /// Posts the stored user name and password to a server chosen by IDRIVEAPPLICATION and
        /// account type. On a SUCCESS reply it opens the returned link in the default browser.
        /// Missing data, a failed post or any other reply opens the HomeLink page instead, when
        /// that resource is set.
        /// </summary>
        public void CallBriveDorWebLinks(string sType, string strUserName)
        {
            string strPassword = "", sURL = "", strAcctType = "", m_strOutput = "";
            bool bProxy = false;
            try
            {
                // A null or empty argument is replaced by the UserName stored in the shared INI.
                if (string.IsNullOrEmpty(strUserName))
                    objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "UserName", ref strUserName);
                if (strUserName != "")
                {
                    objUtil.Read_File(LOCALPATH + IBCOMMON + "\\" + strUserName.Trim() + "\\", strUserName.Trim() + ".txt", ref strPassword);
                    strPassword = Util.DecryptPwd(strPassword);
                }
                // With no credentials, HomeLink is opened with strCurLanguageCode inserted. If
                // HomeLink is empty, execution goes on with blank values.
                if (strUserName == "" || strPassword == "")
                {
                    if (ResourceDictionary.Resources.GetResource("HomeLink").Length > 0)
                    {
                        Process.Start(string.Format(ResourceDictionary.Resources.GetResource("HomeLink"), strCurLanguageCode));
                        return;
                    }
                }
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + strUserName + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "ACCTYPE", ref strAcctType);

                string strParams = string.Empty; string strTomCatServer = string.Empty; string server_url = string.Empty;

                // Values 1 and 2 take the server from the TomcatServerName resource. Values 3 and
                // 4 derive it from the per-user SERVERNAME and the account type. Any other value
                // leaves the server empty.
                if (IDRIVEAPPLICATION == 1 || IDRIVEAPPLICATION == 2)
                {
                    if (ResourceDictionary.Resources.GetResource("TomcatServerName").Length > 0)
                        strTomCatServer = ResourceDictionary.Resources.GetResource("TomcatServerName");
                }
                else if (IDRIVEAPPLICATION == 3 || IDRIVEAPPLICATION == 4)
                {
                    objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + strUserName + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "SERVERNAME", ref server_url);
                    if (!string.IsNullOrEmpty(server_url))
                    {
                        // IBSYNC uses SERVERNAME as-is unless it names the one host that is
                        // swapped for a fixed alternate. IBWIN always uses the fixed host. Any
                        // other type leaves the server empty.
                        if (!string.IsNullOrEmpty(strAcctType) && strAcctType == "IBSYNC")
                        {
                            // ToLowerInvariant makes this host match case-insensitive. The
                            // account-type checks around it are exact-case.
                            if (server_url.ToLowerInvariant() == "www.storagehost.example")
                            {
                                strTomCatServer = "www5.storagehost.example";
                            }
                            else
                            {
                                strTomCatServer = server_url;
                            }
                        }
                        else if (!string.IsNullOrEmpty(strAcctType) && strAcctType == "IBWIN")
                        {
                            strTomCatServer = "www5.storagehost.example";
                        }
                    }
                    else
                    {
                        // Without a SERVERNAME there is no host to post to, so the home page opens
                        // instead.
                        if (ResourceDictionary.Resources.GetResource("HomeLink").Length > 0)
                        {
                            Process.Start(string.Format(ResourceDictionary.Resources.GetResource("HomeLink"), strCurLanguageCode));
                            return;
                        }
                    }
                }

                // Parameters are built only when ServerParameters is set. IBWIN accounts use the
                // ServerParametersrsync prefix instead. The name and password are URL-encoded, so
                // "a b" becomes "a+b", but sType is appended as-is.
                if (ResourceDictionary.Resources.GetResource("ServerParameters").Length > 0)
                {
                    if (!string.IsNullOrEmpty(strAcctType) && strAcctType == "IBWIN")
                        strParams = ResourceDictionary.Resources.GetResource("ServerParametersrsync") + HttpUtility.UrlEncode(strUserName) + "&pwd=" + HttpUtility.UrlEncode(strPassword) + "&op_type=" + sType;
                    else
                        strParams = ResourceDictionary.Resources.GetResource("ServerParameters") + HttpUtility.UrlEncode(strUserName) + "&pwd=" + HttpUtility.UrlEncode(strPassword) + "&op_type=" + sType;
                }

                // The proxy is used only when both a proxy name and port are stored.
                bProxy = GetProxyStatus();

                HttpConnect objHttp = new HttpConnect(LOCALPATH,FILEPATHNAME);

                // Sent as a form-encoded POST. The boolean result decides between reading the
                // reply and falling back to the home page.
                if (objHttp.ExecutePost(strTomCatServer, strParams, "", bProxy, "POST", out m_strOutput, "application/x-www-form-urlencoded"))
                {
                    // Only leading and trailing CR and LF characters are removed. Spaces stay.
                    m_strOutput = m_strOutput.Trim(new char[] { '\n', '\r' });
                    // The check uses Contains, not a prefix match. Replace then removes every
                    // "SUCCESS:" occurrence, and the rest becomes the link suffix.
                    if (m_strOutput.Contains("SUCCESS:"))
                    {
                        m_strOutput = m_strOutput.Replace("SUCCESS:", "");
                        // These checks compare with ToUpper, unlike the exact-case checks above.
                        // For example, "ibsync" would not pick a server earlier but does match
                        // here.
                        if (!string.IsNullOrEmpty(strAcctType) && strAcctType.ToUpper() == "IBSYNC")
                        {
                            if (ResourceDictionary.Resources.GetResource("SuccessLink").Length > 0)
                            {
                                if (IDRIVEAPPLICATION == 3 || IDRIVEAPPLICATION == 4)
                                    Process.Start("https://" + strTomCatServer + ResourceDictionary.Resources.GetResource("SuccessLink") + m_strOutput);
                                else if (IDRIVEAPPLICATION == 1 || IDRIVEAPPLICATION == 2)
                                    Process.Start(string.Format(ResourceDictionary.Resources.GetResource("SuccessLink"), m_strOutput, LocalizationResourceManager.Instance.UserChosenLanguage.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries)[0]));
                            }
                        }
                        else if (!string.IsNullOrEmpty(strAcctType) && strAcctType.ToUpper() == "IBWIN")
                        {
                            if (ResourceDictionary.Resources.GetResource("SuccessLinkrsync").Length > 0)
                                Process.Start(ResourceDictionary.Resources.GetResource("SuccessLinkrsync") + m_strOutput);
                        }
                    }
                    else
                    {
                        // A reply without SUCCESS opens the home page, or does nothing if HomeLink
                        // is empty.
                        if (ResourceDictionary.Resources.GetResource("HomeLink").Length <= 0) return;
                        Process.Start(string.Format(ResourceDictionary.Resources.GetResource("HomeLink"), strCurLanguageCode));
                    }
                }
                else
                {
                    // A failed post is handled the same way as a reply without SUCCESS.
                    if (ResourceDictionary.Resources.GetResource("HomeLink").Length <= 0) return;
                    Process.Start(string.Format(ResourceDictionary.Resources.GetResource("HomeLink"), strCurLanguageCode));
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.CallBriveDorWebLinks: " + ex.ToString());
            }
        }

        private void lblChangePswd_Click(object sender, EventArgs e)
        {
            try
            {
                // Without an application login the home page opens instead of the password flow.
                if (!CheckforAppLogin())
                {
                    if (ResourceDictionary.Resources.GetResource("HomeLink").Length <= 0) return;
                    Process.Start(string.Format(ResourceDictionary.Resources.GetResource("HomeLink"), strCurLanguageCode));
                    return;
                }
                Click_ChangePassword();
            }
            catch (Exception ex)
            {
            }
        }
        #region Proxy Information
        private void pictProxy_Click(object sender, EventArgs e)
        {
            // The tooltip is assigned on click, not on hover, so it only appears after the first
            // click.
            toolTip1.SetToolTip(this.pictProxy, TextMessages.ToolTipMessage("Preferences.pictProxy"));
        }
        private void pictProxy_MouseHover(object sender, EventArgs e)
        {
            // The cursor is changed on the whole form, not just the picture, and restored to the
            // arrow on leave.
            this.Cursor = Cursors.Hand;
        }

        private void pictProxy_MouseLeave(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }
        #endregion
        #region Clear Balloon tip on "Protect" and "Restore" buttons Click event
        /// <summary>
        /// This method has been added for clear the "BackUp Started." and "Restore started" Tool Tip message 
        /// while we minimize window and click on "Protect" and "Restore" buttons.
        /// </summary>
        public void NullifyBallon()
        {
            try
            {
                // Only the stored text is cleared. A balloon already on screen is not closed here.
                strBalloonTipText = "";
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in NullifyBallon, Reason: "+ex.ToString());
            }

        }
        #endregion
    }
}
