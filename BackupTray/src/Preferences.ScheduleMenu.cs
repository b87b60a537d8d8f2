/*
 * Drives the tray icon's context menu and the notification text for scheduled backup and restore
 * jobs. Most state is kept as keys in INI-style profile files read and written through objUtil,
 * and a click handler persists its change there, records it with AddToIniParams and sends a
 * TCPClientWrapper command. mnuTray_Opening rebuilds item labels, images and enabled flags from
 * those keys each time the menu opens. The click handlers then toggle based on the state that was
 * last shown. BackupNotificaiton builds the balloon text from profile counters and scheduler
 * fields. The launch methods either start the GUI executable or bring its running window forward.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;

using UserControls;
using UserControls.Utility;


using System.Resources;
using System.Globalization;
using IDComponent.Utility;
using IDComponent.TCP;
using System.Linq;
   
                    

namespace BackupTray
{
    public partial class Preferences : System.Windows.Forms.Form
    {
        // Actual backup, restore, auto and scheduled backup, restore & auto restore methods are defined in Utility.BackupComponent class

        public bool BackupNotificaiton(bool bUseCurrentLoginUser, out long nTotCnt, out long nTotSyncCnt, out long nTotErrCnt, out long nTotBkdCnt, out string strNextTransferTime)
        {

            string sUserName = "";
            string sPassWord = "";
            string strBalloonTipMsg = "";
            string strrBackupTypeTip = string.Empty;
            try
            {
                // C# requires every out parameter to be assigned before any return, so all of them
                // start at zero or empty here, and the catch block sets them again.
                nTotCnt = 0;
                nTotSyncCnt = 0;
                nTotErrCnt = 0;
                nTotBkdCnt = 0;
                strNextTransferTime = "";
                if (true)
                {

                    string sTotCnt = "";
                    string sTotSynCnt = "";
                    string sTotErrCnt = "";
                    string sTotBkdCnt = "";

                    //read considered count
                    sTotCnt = "";
                    objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "CONSIDERCNT", ref sTotCnt);
                    if (sTotCnt != "")
                    {
                        nTotCnt = System.Int64.Parse(IDComponent.Utility.Util.ConvertToType("Int64", sTotCnt));
                    }
                    else
                    {
                        nTotCnt = 0;
                    }

                    //read synced count
                    sTotSynCnt = "";
                    objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "SYNCCNT", ref sTotSynCnt);
                    if (sTotSynCnt != "")
                    {
                        nTotSyncCnt = System.Int64.Parse(IDComponent.Utility.Util.ConvertToType("Int64", sTotSynCnt));
                    }
                    else
                    {
                        nTotSyncCnt = 0;
                    }

                    //read error count
                    sTotErrCnt = "";
                    objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "ERRORCNT", ref sTotErrCnt);
                    if (sTotErrCnt == "")
                    {
                        nTotErrCnt = 0;
                    }
                    if (sTotErrCnt != "")
                    {
                        nTotErrCnt = System.Int64.Parse(IDComponent.Utility.Util.ConvertToType("Int64", sTotErrCnt));
                    }
                    //read backedup count
                    sTotBkdCnt = "";
                    objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "BACKEDUPCNT", ref sTotBkdCnt);
                    if (sTotBkdCnt != "")
                    {
                        nTotBkdCnt = System.Int64.Parse(IDComponent.Utility.Util.ConvertToType("Int64", sTotBkdCnt));
                    }
                    else
                    {
                        nTotBkdCnt = 0;
                    }


                    // When bUseCurrentLoginUser is true, sUserName is still "" at this point, so
                    // the check below always falls through to the UserName key.
                    if (bUseCurrentLoginUser == false)
                    {
                        objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "CURRBACC", ref sUserName);
                    }
                    // The value "0" in CURRBACC is treated the same as no account, so the default
                    // UserName entry is used instead.
                    if ((string.IsNullOrEmpty(sUserName)) || (sUserName.Trim() == "0"))
                    {
                        objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "UserName", ref sUserName);
                    }
                    // The per-user folder and file are both named after the trimmed user name, so
                    // a user "bob" is read from LOCALPATH + IBCOMMON + "\bob\bob.txt".
                    objUtil.Read_File(LOCALPATH + IBCOMMON + "\\" + sUserName.Trim() + "\\", sUserName.Trim() + ".txt", ref sPassWord);
                    sPassWord = IDComponent.Utility.Util.DecryptPwd(sPassWord);
                    // The branches below read sBackupsetname, sSchedulerDateTime and sSmallDate
                    // right after this call for the chosen user.
                    GetImmediateSchedulerData(sUserName); //check for backupset-Next sch-event
                    // The set name is compared case-insensitively, so any casing of RESTORE_SET
                    // selects the restore wording and caption.
                    if (sBackupsetname.ToLowerInvariant() == RESTORE_SET.ToLowerInvariant())
                    {
                        strrBackupTypeTip = LocalizationUtility.GetLocalizedMessage("MSG_OPTIT_REST");
                        // frmStatusNotify is used with ?. so the caption update is skipped when
                        // that form has not been created.
                        frmStatusNotify?.SetSyncCaption(LocalizationUtility.GetLocalizedMessage("MSG_FILES_PRESENT_LOC"));
                    }
                    else
                    {
                        strrBackupTypeTip = LocalizationUtility.GetLocalizedMessage("MSG_OPTIT_BKP");
                        frmStatusNotify?.SetSyncCaption(LocalizationUtility.GetLocalizedMessage("MSG_FILES_PRESENT_ACC"));
                       
                        string sLastScBackupSetName = string.Empty;
                        // For backups, the last scheduled set decides whether the caption uses the
                        // device wording instead of the account wording.
                        objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "LastSchBkpset", ref sLastScBackupSetName);
                        if (!string.IsNullOrEmpty(sLastScBackupSetName))
                        {
                            var type = objUtil.GetBackupsetType(sLastScBackupSetName, sUserName);
                            // Either test is enough: a set whose type is LocalBackup, or one whose
                            // name ends in "[local]" in any casing, such as "Photos [Local]".
                            if (type == BackupSetType.LocalBackup || sLastScBackupSetName.ToLowerInvariant().EndsWith("[local]"))
                            {
                                frmStatusNotify?.SetSyncCaption(LocalizationUtility.GetLocalizedMessage("MSG_FILES_PRESENT_DEVC"));
                            }
                        }
                    }


                    // A dated message is built only when a date string exists, sSmallDate is
                    // neither of the two sentinel strings, and a user name is known. Otherwise the
                    // else branch picks the immediate-start or no-jobs text.
                    if ((sSchedulerDateTime != "") && (sSmallDate != "000000010000") && (sSmallDate != "000000000000") && (!string.IsNullOrEmpty(sUserName)))
                    {
                        // A sSmallDate shorter than 12 characters passes the test above but builds
                        // no message, so strBalloonTipMsg stays empty.
                        if (sSmallDate.Length >= 12)
                        {
                            try
                            {
                                // The scheduler date must match "MM-dd-yyyy H:mm:ss" exactly under
                                // the invariant culture. It is then reformatted with the current
                                // culture's default DateTime format.
                                strBalloonTipMsg = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_YOUR_NXT_SCHED"), strrBackupTypeTip, LocalizationUtility.GetLocalizedMessage("MSG_START_ON"), DateTime.ParseExact(sSchedulerDateTime, "MM-dd-yyyy H:mm:ss", System.Globalization.CultureInfo.InvariantCulture).ToString());
                            }
                            catch
                            {
                                // If ParseExact throws, the raw scheduler string is placed into
                                // the same message template unchanged.
                                strBalloonTipMsg = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_YOUR_NXT_SCHED"), strrBackupTypeTip, LocalizationUtility.GetLocalizedMessage("MSG_START_ON"), sSchedulerDateTime);
                            }

                        }
                    }
                    else
                    {
                        // strNextTrfValue takes the raw scheduler string only on this branch, and
                        // the dated branch above leaves it untouched.
                        strNextTrfValue = sSchedulerDateTime;
                        // Only the exact value "000000010000" selects the immediate-start message.
                        // Any other value reaching here, including "000000000000" or an empty
                        // date, gives the no-scheduled-jobs message.
                        if (sSmallDate == "000000010000")
                        {
                            strBalloonTipMsg = LocalizationUtility.GetLocalizedMessage("MSG_NEXT") + strrBackupTypeTip + LocalizationUtility.GetLocalizedMessage("MSG_OP_START_IMDTLY");
                        }
                        else
                        {
                            strBalloonTipMsg = LocalizationUtility.GetLocalizedMessage("MSG_YOUR_NXT_SCH_EVENT_NO_SCHJOBS");
                        }
                    }

                    // While a scheduled job is running, the schedule text may be replaced. When no
                    // job is running, the progress window is hidden instead.
                    if (CheckforSchduleBackupStatus())
                    {
                        try
                        {
                            // The ManageScheduler form is created lazily and reused on later
                            // calls, and ReadSchData reloads its data each time.
                            if (frm_ManageSch == null)
                            {
                                frm_ManageSch = new ManageScheduler();
                            }
                            frm_ManageSch.ManageSch.ReadSchData(false, false);
                            // The in-progress message is used only when the running schedule
                            // belongs to this user, so another user's job leaves the schedule text
                            // as it was.
                            if (frm_ManageSch.ManageSch.IsSchForCurrentUser(sUserName))
                            {
                                strBalloonTipMsg = LocalizationUtility.GetLocalizedMessage("MSG_SCHJOB_PRGS");
                            }
                            string sPauseStatus = string.Empty;
                            objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "PAUSEBACKUP_SCH", ref sPauseStatus);
                            // The pause check comes last, so a paused schedule shows the pause
                            // message even when the in-progress message was set just above.
                            if (sPauseStatus == "1")
                            {
                                strBalloonTipMsg = LocalizationUtility.GetLocalizedMessage("MSG_BKP_PAUSE");
                            }
                        }
                        catch { }

                    }
                    else
                    {
                        // Visible and Hide must run on the thread that owns frmProgress, so calls
                        // from another thread are marshalled through Invoke.
                        if (frmProgress.InvokeRequired)
                        {
                            frmProgress.Invoke(new MethodInvoker(delegate
                            {
                                if (frmProgress.Visible)
                                {
                                    frmProgress.Hide();
                                }
                            }));
                        }
                        else
                        {
                            if (frmProgress.Visible)
                            {
                                frmProgress.Hide();
                            }
                        }

                    }
                }
                // The balloon text is returned through strNextTransferTime, and it may be empty
                // when no branch above set it.
                strNextTransferTime = strBalloonTipMsg;
                return true;
            }
            catch (Exception ex)
            {
                nTotCnt = 0;
                nTotSyncCnt = 0;
                nTotErrCnt = 0;
                nTotBkdCnt = 0;
                strNextTransferTime = "";
                objUtil.Write_Trace("Error in Preferences.BackupNotificaiton: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns whether the quota alert applies for the user's PLAN value, read from the
        /// per-user server INI. The value is trimmed and compared case-insensitively. BUSINESS,
        /// Paid and Unpaid always return true. Personal returns true only when bQuotaExceeded is
        /// false, so Personal with an exceeded quota returns false. Any other or empty plan, or an
        /// exception, returns false.
        /// </summary>
        private bool getQuotaExceedMessageStatus(string strUsrName, bool bQuotaExceeded)
        {

            string Plantype = "";
            bool isQuotaLessthnFullBackupsizeAlert = false;
            try
            {
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + strUsrName.Trim() + "\\", IBWINSERVERINI, ELMERAIDRIVE, "PLAN", ref Plantype);

                if (Plantype.Trim().ToLowerInvariant() == ("BUSINESS".ToLowerInvariant()))
                {
                    isQuotaLessthnFullBackupsizeAlert = true;
                }
                else if ((Plantype.Trim().ToLowerInvariant() == ("Personal".ToLowerInvariant()) || Plantype.Trim().ToLowerInvariant() == ("Paid".ToLowerInvariant())))
                {
                    if (!bQuotaExceeded)
                    {
                        isQuotaLessthnFullBackupsizeAlert = true;
                    }
                    else if (Plantype.Trim().ToLowerInvariant() == ("Paid".ToLowerInvariant()) && bQuotaExceeded)
                    {
                        isQuotaLessthnFullBackupsizeAlert = true;
                    }
                }
                else if (Plantype.Trim().ToLowerInvariant() == ("Unpaid".ToLowerInvariant()))
                {
                    isQuotaLessthnFullBackupsizeAlert = true;
                }

                return isQuotaLessthnFullBackupsizeAlert;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.getQuotaExceedMessageStatus: " + ex.Message);
                return false;
            }

        }

        private void notifyIconTray_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Double-clicking the tray icon follows the same launch-or-focus path as the menu
            // command.
            LaunchBriveDor();
        }

        /// <summary>
        /// Starts the GUI executable, or brings its existing window forward. The executable is
        /// started when no window titled strPortable exists or when the process is not running from
        /// the current profile.
        /// </summary>
        private void LaunchBriveDor()
        {    
            string sLoad = string.Empty;
            try
            {
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "MAINUI_LOADING", ref sLoad);
                // While MAINUI_LOADING is "1", nothing is done, so repeated double-clicks during
                // loading do not start more instances.
                if (sLoad == "1") return;

                int iBriveDor = FindWindow(null, strPortable);

                // Both checks must pass to reuse the window: a window with the title strPortable,
                // and the executable running under the current profile. Otherwise a new process is
                // started.
                if (iBriveDor == 0 || !IDComponent.Utility.Util.IsProcessRunningFromCurrentProfile(BRIVEDOR_GUI_EXE_NAME))
                {
                    // When the executable file is missing, the method does nothing and logs
                    // nothing.
                    if (File.Exists(FILEPATHNAME + BRIVEDOR_GUI_EXE_NAME))
                    {
                        if (IsSettingsCall)
                        {
                            Process.Start(FILEPATHNAME + BRIVEDOR_GUI_EXE_NAME, "settings");
                            // IsSettingsCall is a one-shot flag. It is cleared after one launch,
                            // so the next launch opens the GUI without the "settings" argument.
                            IsSettingsCall = false;
                        }
                        else
                        {
                            Process.Start(FILEPATHNAME + BRIVEDOR_GUI_EXE_NAME);
                        }
                        // After a launch, the load-complete marker is reset to "0" in the profile
                        // and in m_MainUILoadComplete, so both record that the new GUI has not
                        // finished loading.
                        objUtil.WriteUserProfile(
                            LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "WM_MAINUI_LOADCOMPLETE", "0");

                        m_MainUILoadComplete = false;

                    }
                }
                else
                {
                    // A value of 1 in ShowWindow is the Win32 show-normal command, which restores
                    // a minimised window before it is brought to the foreground.
                    ShowWindow(iBriveDor, 1);
                    SetForegroundWindow(iBriveDor);
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.LaunchBriveDor: " + ex.Message);
            }
        }
        /// <summary>
        /// Starts the GUI executable when it is not running from the current profile. Unlike
        /// LaunchBriveDor, it checks no loading flag and resets no load-complete marker.
        /// </summary>
        private void LaunchBriveDorViews()
        {
            try
            {
                // Unlike LaunchBriveDor, a running instance gets a TCP request to open product
                // details instead of being brought forward by its window handle.
                if(!IDComponent.Utility.Util.IsProcessRunningFromCurrentProfile(BRIVEDOR_GUI_EXE_NAME))
                { 
                    if (File.Exists(FILEPATHNAME + BRIVEDOR_GUI_EXE_NAME))
                    {
                        if (IsSettingsCall)
                        {
                            Process.Start(FILEPATHNAME + BRIVEDOR_GUI_EXE_NAME, "settings");

                            IsSettingsCall = false;
                        }
                        else
                        {
                            Process.Start(FILEPATHNAME + BRIVEDOR_GUI_EXE_NAME);
                        }
                       
                    }
                }
                else
                {                    
                    // The command carries an empty payload, and handling it is left to the running
                    // GUI.
                    TCPClientWrapper.Instance.SendMessage(new TCPCommand(IDComponent.TCP.Commands.OpenProductDetails, string.Empty));
                }
                
                
            }
            catch(Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.LaunchBriveDor: " + ex.Message);
            }
        }

        //This function will not accept null values in both parameters.
        private bool WriteFirstBit(string sFileName, string sBitInfo)
        {
            //read the bit (1/2 bit) which is empty
            string sBitInWideCharFormat = "";
            // If the file exists but is empty, sBitInWideCharFormat stays "" and only the new
            // bit text is written below.
            string sReadBitInfo = "";
            System.IO.FileStream fs = null;
            byte[] sAscChar = null;
            try
            {
                if (System.IO.File.Exists(LOCALPATH + IBCOMMON + "\\" + sFileName))
                {

                    // FileShare.ReadWrite lets the file be opened even while other handles have it
                    // open for reading or writing.
                    fs = System.IO.File.Open(LOCALPATH + IBCOMMON + "\\" + sFileName, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);

                    // The whole file is read as raw bytes and then decoded as UTF-16, matching the
                    // Unicode encoding used when writing it back.
                    sAscChar = (new BinaryReader(fs)).ReadBytes((int)(fs.Length));

                    if (sAscChar.Length != 0)
                    {
                        sBitInWideCharFormat = System.Text.Encoding.Unicode.GetString(sAscChar);
                    }
                    if (sBitInWideCharFormat == "")
                    {
                        sBitInfo = sBitInfo + "\r\n";
                    }
                    if (fs != null)
                    {
                        fs.Close();
                        fs.Dispose();

                    }
                }
                else
                {
                    sBitInfo = sBitInfo + "\r\n";
                }

                // Old content shorter than two characters is dropped completely. Only the text
                // from index 2 onward is kept after the new bit text.
                sReadBitInfo = sBitInfo + (sBitInWideCharFormat.Length >= 2 ? sBitInWideCharFormat.Substring(2) : "");
                // The file is written back in UTF-16 (Encoding.Unicode) through objUtil.WriteFile.
                objUtil.WriteFile(LOCALPATH + "\\" + IBCOMMON + "\\", sFileName, sReadBitInfo, System.Text.Encoding.Unicode);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs each time the tray menu opens and recomputes every item's label, image, enabled and
        /// visible state from the profile INI files and the scheduler data file. Several items are
        /// set more than once, and the last assignment wins: the scheduler-file checks decide
        /// mnuManageAllSchJob and mnuDisableBackupSch. Any exception is only traced, so the items
        /// keep whatever state they had reached.
        /// </summary>
        private void mnuTray_Opening(object sender, CancelEventArgs e)
        {
            string sIsPause = "";
            try
            {

                //write current-logged in profile
                if (IDComponent.Utility.Util.CurrentUser(LOCALPATH) != IDComponent.Utility.Util.GetCurrentProfilename ())
                {
                    objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "AppProfileUser", IDComponent.Utility.Util.GetCurrentProfilename());
                }

                // While a scheduled job runs, Stop and Pause are enabled. View Progress is enabled
                // only when the GUI executable is not already running for this profile.
                if (CheckforSchduleBackupStatus())
                {
                    mnuStopSchBackup.Enabled = true;
                    mnuPauseBackup.Enabled = true;
                    if (!IDComponent.Utility.Util.IsExeRunning(BRIVEDOR_GUI_EXE_NAME, IDComponent.Utility.Util.GetCurrentProfilename()))
                        mnu_ViewProgress_1.Enabled = true;
                    else
                        mnu_ViewProgress_1.Enabled = false;
                                        
                    // When IDRIVEAPPLICATION is 4, Pause is disabled during a manual restore or
                    // when the current scheduled set is the restore set.
                    if (IDRIVEAPPLICATION == 4)
                    {                       
                        if ((int)dt_struct.dwData == (int)Misc.restore_operation.MANUAL_RESTORE)
                        {
                            mnuPauseBackup.Enabled = false;
                        }
                        else if (objUtil.GetCurrentScheduledBackupSetName().ToLowerInvariant().Equals(RESTORE_SET.ToLowerInvariant()))
                        {
                            mnuPauseBackup.Enabled = false;
                        }
                        else
                        {
                            mnuPauseBackup.Enabled = true;
                        }

                    }
                    // The Pause item shows Resume wording and image when PAUSEBACKUP_SCH is "1",
                    // and Pause wording otherwise. mnuPauseBackup_Click relies on this exact text
                    // to decide which way to toggle.
                    objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "PAUSEBACKUP_SCH", ref sIsPause);
                    if (sIsPause == "1")
                    {
                        mnuPauseBackup.Image = (Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_RESUME"));
                        mnuPauseBackup.Text = LocalizationUtility.GetLocalizedMessage("TT_RESUMESCHBACKUP");
                    }
                    else
                    {
                        mnuPauseBackup.Image = (Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_PAUSE"));
                        mnuPauseBackup.Text = LocalizationUtility.GetLocalizedMessage("TT_PAUSESCHBACKUP");
                    }

                }
                else
                {
                    // The same label logic runs when no job is running, so the item's text is
                    // always one of the two localized strings that the click handler compares
                    // against.
                    objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "PAUSEBACKUP_SCH", ref sIsPause);
                    if (sIsPause == "1")
                    {
                        mnuPauseBackup.Image = (Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_RESUME"));
                        mnuPauseBackup.Text = LocalizationUtility.GetLocalizedMessage("TT_RESUMESCHBACKUP");
                    }
                    else
                    {
                        mnuPauseBackup.Image = (Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_PAUSE"));
                        mnuPauseBackup.Text = LocalizationUtility.GetLocalizedMessage("TT_PAUSESCHBACKUP");
                    }

                    mnuPauseBackup.Enabled = false;
                    mnuStopSchBackup.Enabled = false;
                    // With no scheduled job, View Progress is enabled only when IniParams has
                    // InteractiveRunning set to "1" and the GUI executable is not running for this
                    // profile.
                    if (IniParams.ContainsKey("InteractiveRunning") && IniParams["InteractiveRunning"] == "1" 
                        && !IDComponent.Utility.Util.IsExeRunning(BRIVEDOR_GUI_EXE_NAME, IDComponent.Utility.Util.GetCurrentProfilename()))
                        mnu_ViewProgress_1.Enabled = true;
                    else
                        mnu_ViewProgress_1.Enabled = false;
                }
                string sDisableStatus = "";
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "DisableAllSchdulers", ref sDisableStatus);
                // When all schedulers are disabled, the item offers the enable action and Manage
                // All is disabled. The scheduler-file check further down may still re-enable
                // Manage All.
                if (sDisableStatus.Trim() == "1")
                {
                    // Disable BackupSchedulers Menu_begin
                    mnuDisableBackupSch.Text = LocalizationUtility.GetLocalizedMessage("MSG_ENBLE");
                    mnuDisableBackupSch.Image = (Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_ENABLE"));
                    mnuDisableBackupSch.Text = LocalizationUtility.GetLocalizedMessage("MSG_ENBLE_JOBS");
                    mnuDisableBackupSch.Image = (Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_ENABLE"));

                    // Disable BackupSchedulers Menu_end

                    // Enable/Disable ManageScheduler Menu_begin
                    mnuManageAllSchJob.Enabled = false;
                    // Enable/Disable ManageScheduler Menu_end
                }
                else
                {
                    // Disable BackupSchedulers Menu_begin
                    mnuDisableBackupSch.Text = LocalizationUtility.GetLocalizedMessage("MSG_DISABLE");
                    mnuDisableBackupSch.Image = (Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_DISABLE"));
                    mnuDisableBackupSch.Text = LocalizationUtility.GetLocalizedMessage("MSG_DISABLE_JOBS");
                    mnuDisableBackupSch.Image = (Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_DISABLE"));

                    // Disable BackupSchedulers Menu_end

                    // Enable/Disable ManageScheduler Menu_begin
                    mnuManageAllSchJob.Enabled = true;
                    // Enable/Disable ManageScheduler Menu_end
                }

                string cdpchecked = "";
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "CDPCHECKED", ref cdpchecked);

                string sUserName = "";
                string sPassWord = "";
                string sWSSVal = "";
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "UserName", ref sUserName);
                // WSSENABLED is read from the per-user server INI of the stored UserName. A value
                // of "1" hides both mnuWebManagement and toolStripMenuItem1.
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + sUserName + "\\", IBWINSERVERINI, ELMERAIDRIVE, "WSSENABLED", ref sWSSVal);
                if (!string.IsNullOrEmpty(sWSSVal) && sWSSVal == "1")
                {
                    mnuWebManagement.Visible = toolStripMenuItem1.Visible = false;
                }
                else
                {
                    mnuWebManagement.Visible = toolStripMenuItem1.Visible = true;
                }
                if (sUserName != "")
                {

                    // The password file is read only for a non-empty user name, so an empty name
                    // leaves sPassWord empty and takes the disabled branch below.
                    objUtil.Read_File(LOCALPATH + IBCOMMON + "\\" + sUserName.Trim() + "\\", sUserName.Trim() + ".txt", ref sPassWord);
                    sPassWord = IDComponent.Utility.Util.DecryptPwd(sPassWord);

                }
                // With no user name or no stored password, the account-dependent items are
                // disabled. mnuDisableBackupSch may still be re-enabled by the status check
                // further down.
                if ((sUserName == "") || (sPassWord == ""))
                {
                    mnuWebManagement.Enabled = false;
                    mnuCDP.Enabled = false;
                    mnuStatus.Enabled = false;
                    mnuDisableBackupSch.Enabled = false;
                }
                else
                {
                    mnuWebManagement.Enabled = true;
                    string sRemoteManagement = "";
                    objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + sUserName.Trim() + "\\", IBWINSERVERINI, ELMERAIDRIVE, "RemoteManage", ref sRemoteManagement);
                    // A missing RemoteManage key counts as enabled, the same as "1", so the item
                    // is shown checked.
                    if (String.IsNullOrEmpty(sRemoteManagement) || (sRemoteManagement.Trim() == "1"))
                    {
                        mnuWebManagement.Checked = true;
                        mnuWebManagement.Image = (Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_REMOTEMNG_CLK"));
                        // The label depends on bIsRSyncUser: for that kind of user it is a fixed
                        // label, otherwise it names the action that clicking would perform.
                        if (bIsRSyncUser == false)
                        {
                            mnuWebManagement.Text = LocalizationUtility.GetLocalizedMessage("MSG_MNUWEBMANAGEMENT_DISABLE");
                        }
                        else
                        {
                            mnuWebManagement.Text = LocalizationUtility.GetLocalizedMessage("MNUWEBMANAGEMENT");
                        }
                        
                    }
                    else
                    {
                        mnuWebManagement.Checked = false;
                        mnuWebManagement.Image = (Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_REMOTEMNG_CLK"));
                        if (bIsRSyncUser == false)
                        {
                            mnuWebManagement.Text = LocalizationUtility.GetLocalizedMessage("MSG_MNUWEBMANAGEMENT_ENABLE");
                        }
                        else
                        {
                            mnuWebManagement.Text = LocalizationUtility.GetLocalizedMessage("MNUWEBMANAGEMENT");
                        }
                    }
                    // mnuCDP is disabled in both credential branches, and below it is also hidden
                    // for bIsRSyncUser or when IDRIVEAPPLICATION is 2 or 3.
                    mnuStatus.Enabled = true;
                    mnuDisableBackupSch.Enabled = true;
                    mnuCDP.Enabled = false;

                }

                string sSchStatus = "";
                // mnuScheduler is enabled only when SCHDATAFILE can be read and holds more than 10
                // characters. In that case mnuManageAllSchJob is enabled only when the text
                // contains "bksetname=" in any casing, overriding the choice made earlier from
                // DisableAllSchdulers.
                if (objUtil.Read_File(LOCALPATH + IBCOMMON + "\\", SCHDATAFILE, ref sSchStatus) == true)
                {
                    mnuScheduler.Enabled = true;

                    if (sSchStatus.Length > 10)
                    {
                        if (sSchStatus.ToLowerInvariant().Contains("bksetname="))
                        {
                            mnuManageAllSchJob.Enabled = true;
                        }
                        else
                        {
                            mnuManageAllSchJob.Enabled = false;
                        }
                    }
                    else
                    {
                        mnuScheduler.Enabled = false;
                    }
                }
                else
                {
                    mnuScheduler.Enabled = false;
                }

                // This status check comes after the credential check, so it alone decides whether
                // mnuDisableBackupSch is enabled. A status value of "1" disables the item.
                if (objUtil.CustomXMLReadTagValue(LOCALPATH + "\\" + IBCOMMON + "\\", SCHDATAFILE, "status") == "1")
                {
                    mnuDisableBackupSch.Enabled = false;
                }
                else
                {
                    mnuDisableBackupSch.Enabled = true;
                }


                if (bIsRSyncUser == true)
                {
                    mnuCDP.Visible = false;
                }

                else
                {
                    if(IDRIVEAPPLICATION == 2 || IDRIVEAPPLICATION == 3)
                    {
                        mnuCDP.Visible = false;
                    }

                    // DoEvents lets pending window messages run before the menu is shown. It is
                    // reached only for users who are not bIsRSyncUser.
                    Application.DoEvents();

                }

            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in mnuTray_Opening, reason: " + ex.Message);
            }
        }
        /// <summary>
        /// Toggles the scheduled-backup pause by comparing the item's current text with the
        /// localized pause label set by mnuTray_Opening. Each direction updates the label and
        /// image, writes PAUSEBACKUP_SCH, records PauseStatus in IniParams, sends a PauseCommand
        /// and updates the progress form.
        /// </summary>
        private void mnuPauseBackup_Click(object sender, EventArgs e)
        {
            try
            {
                if (mnuPauseBackup.Text == LocalizationUtility.GetLocalizedMessage("TT_PAUSESCHBACKUP"))
                {
                    mnuPauseBackup.Text = LocalizationUtility.GetLocalizedMessage("TT_RESUMESCHBACKUP");
                    mnuPauseBackup.Image = (Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_RESUME"));
                    objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "PAUSEBACKUP_SCH", "1");
                    AddToIniParams("PauseStatus", "1");

                    // The pause type depends on optype: RSync backups get RSyncBackupPause and
                    // every other operation gets SchBackupPause. The command carries the
                    // class-level sUserName.
                    if (optype == (int)Misc.RSync_Operation.RSYNC_BACKUP)
                        TCPClientWrapper.Instance.SendMessage(new PauseCommand(PauseType.RSyncBackupPause, sUserName, "1"));
                    else
                        TCPClientWrapper.Instance.SendMessage(new PauseCommand(PauseType.SchBackupPause, sUserName, "1"));

                    frmProgress.SetRestPauseStatus(true);                    
                }
                else
                {
                    mnuPauseBackup.Text = LocalizationUtility.GetLocalizedMessage("TT_PAUSESCHBACKUP");
                    mnuPauseBackup.Image = (Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_PAUSE"));
                    objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "PAUSEBACKUP_SCH", "0");
                    // Resuming also sets PAUSEBACKUP to "0" in the per-user server INI of
                    // sUserName, a step that pausing does not mirror.
                    objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\" + sUserName + "\\", IBWINSERVERINI, ELMERAIDRIVE, "PAUSEBACKUP", "0");
                    AddToIniParams("PauseStatus", "0");

                    if (optype == (int)Misc.RSync_Operation.RSYNC_BACKUP)
                        TCPClientWrapper.Instance.SendMessage(new PauseCommand(PauseType.RSyncBackupPause, sUserName, "0"));
                    else
                        TCPClientWrapper.Instance.SendMessage(new PauseCommand(PauseType.SchBackupPause, sUserName, "0"));

                    frmProgress.SetRestPauseStatus(false);                    
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in mnuPauseBackup_Click, reason: " + ex.Message);
            }
        }
        /// <summary>
        /// Flips DisableAllSchdulers between "0" and "1" based on the stored value, so any value
        /// other than "1" (after trimming) counts as enabled and becomes "1". The new value is
        /// saved to the profile, recorded in IniParams and sent with IsProfileSpecific false.
        /// Manage All is enabled in both directions, and the next menu opening recomputes it.
        /// </summary>
        private void mnuDisableBackupSch_Click(object sender, EventArgs e)
        {
            string s = "";
            try
            {
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "DisableAllSchdulers", ref s);
                if (s.Trim() == "1")
                {
                    objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "DisableAllSchdulers", "0");

                    AddToIniParams("DisableAllSchdulers", "0");
                    TCPClientWrapper.Instance.SendMessage(new TCPCommand(Commands.DisableAllSchedule, "0") { IsProfileSpecific = false });

                    //Disable BackupSchedulers Menu_begin
                    mnuDisableBackupSch.Text = LocalizationUtility.GetLocalizedMessage("MSG_DISABLE_JOBS");
                    mnuDisableBackupSch.Image = (Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_DISABLE"));

                    //Disable BackupSchedulers Menu_end

                    // Enable/Disable ManageScheduler Menu_begin
                    this.mnuManageAllSchJob.Enabled = true;
                    // Enable/Disable ManageScheduler Menu_end
                }
                else
                {
                    objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "DisableAllSchdulers", "1");

                    AddToIniParams("DisableAllSchdulers", "1");
                    TCPClientWrapper.Instance.SendMessage(new TCPCommand(Commands.DisableAllSchedule, "1") { IsProfileSpecific = false });

                    //Disable BackupSchedulers Menu_begin
                    mnuDisableBackupSch.Text = LocalizationUtility.GetLocalizedMessage("MSG_ENBLE_JOBS");
                    mnuDisableBackupSch.Image = (Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_ENABLE"));

                    //Disable BackupSchedulers Menu_end

                    // Enable/Disable ManageScheduler Menu_begin
                    this.mnuManageAllSchJob.Enabled = true;
                    // Enable/Disable ManageScheduler Menu_end
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in mnuDisableBackupSch_Click, reason: " + ex.Message);
            }

        }
        /// <summary>
        /// Stops the scheduled job by updating the scheduler data through ChangeSchFileData and
        /// writing "3" into both the backup and the restore termination files. It then clears
        /// strBalloonTipText. This handler has no try/catch, so a failed write propagates out of
        /// the click event.
        /// </summary>
        private void mnuStopSchBackup_Click(object sender, EventArgs e)
        {
            objUtil.ChangeSchFileData("0", "");
            objUtil.WriteintoUTF8file(LOCALPATH, SCH_TERM_FILE, "3", true);
            objUtil.WriteintoUTF8file(LOCALPATH, SCH_RESTORE_TERM_FILE, "3", true);

            strBalloonTipText = "";
        }
        /// <summary>
        /// Opens the GUI on its scheduler tab by starting it with the "schtab" argument. If it is
        /// already running with a window titled ELMERAIDRIVE, that window is restored and brought
        /// forward instead, without passing the argument.
        /// </summary>
        private void mnuEditScheduler_Click(object sender, EventArgs e)
        {
            try
            {

                // Here the window is found by ELMERAIDRIVE and the process check passes false,
                // unlike the lookup in LaunchBriveDor.
                int iBrivedor = FindWindow(null, ELMERAIDRIVE);
              
                bool isBriveDorGUIworking = IDComponent.Utility.Util.IsExeRunning(BRIVEDOR_GUI_EXE_NAME, false);
                if (iBrivedor == 0 || !isBriveDorGUIworking)
                {
                    if (File.Exists(FILEPATHNAME + BRIVEDOR_GUI_EXE_NAME))
                    {                        
                        // When the executable file is missing, nothing is started and nothing is
                        // logged.
                        Process.Start(FILEPATHNAME + BRIVEDOR_GUI_EXE_NAME, "schtab");
                    }
                }
                else
                {
                    ShowWindow(iBrivedor, 1);
                    SetForegroundWindow(iBrivedor);   
                    // DoEvents processes pending messages right after the window is shown and
                    // brought to the foreground.
                    Application.DoEvents();
                }


            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in mnuEditScheduler_Click, reason: " + ex.Message);
            }
        }

    }
}
