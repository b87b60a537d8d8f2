/*
 * Builds the tray and preferences form when it loads and turns backup progress messages into
 * progress-form and tray-balloon updates. Preferences_Load reads the stored user name and account
 * flags from INI profiles, sets menu text and the upgrade controls, opens a tab, and once per form
 * starts the notify thread and installs fWindowProc. It then calls LoadIniDetails, which caches
 * settings in IniParams through AddToIniParams and sets bEmptySch and bNoSchEvent. fWindowProc
 * passes each WM_COPYDATA message to pReceiveMsg, which parses XML progress into frmProgress and
 * strBalloonTipText and sets SCHJOBSTARTED, the key CheckforSchduleBackupStatus reads first.
 * sUserName must be read before the per-user checks and LoadIniDetails, which build their INI
 * paths from it.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;
using Microsoft.Win32;
using IDComponent;
using IDComponent.Utility;
using System.Net.NetworkInformation;
using System.IO;
using System.Globalization;
using System.Resources;
using BackupTray.Classes;

namespace BackupTray
{
    public partial class Preferences : System.Windows.Forms.Form
    {
        #region Private Methods
        /// <summary>
        /// This only sets the application-kind field to 1. Preferences_Load calls it before testing
        /// that field, so the 1-or-4 and 2-or-3 branches later in Load see this value unless a call
        /// in between changes it.
        /// </summary>
        private void AlignControlsByApplication()
        {
            IDRIVEAPPLICATION = 1;
        }

        /// <summary>
        /// Places the proxy picture 310 pixels right of the proxy title label's right edge and 10
        /// pixels above its top; for example, a label at X=20, Y=50 with width 100 gives Left=430
        /// and Top=40.
        /// </summary>
        private void AlignCommonControls()
        {
            pictProxy.Left = lblTitleProxy.Location.X + lblTitleProxy.Width + 310;
            pictProxy.Top = lblTitleProxy.Location.Y - 10;
        }

        /// <summary>
        /// A single try covers every step, so an exception at any point is only traced and all the
        /// steps after it are skipped for this load.
        /// </summary>
        private void Preferences_Load(object sender, System.EventArgs e)
        {
            try
            {
                // Pins the title panel one pixel inside the form's top-left corner.
                pnl_Title.Location = new Point(1, 1);
                pictBoxLogo.Image = BackupTray.Properties.Resources.popup_logo;

                lblTitleProxy.Text = UserControls.Utility.LocalizationUtility.GetLocalizationString("LBLPROXYDETAILS");
                lblTitleMessage.Text = UserControls.Utility.LocalizationUtility.GetLocalizationString("PROXYHEADER");
                btnProxyOk.Text = UserControls.Utility.LocalizationUtility.GetLocalizationString("OK");

                // bShow decides later whether a tab is opened. The options are compared after
                // trimming and lowercasing, so " MIN " or "MinInstall" hide the form, and
                // "senderr" matches anywhere in the text in any case, for example "xSendErrLog".
                bool bShow = true;
                if (m_Options.Trim().ToLowerInvariant() == "min" || m_Options.Trim().ToLowerInvariant() == "mini" || m_Options.Trim().ToLowerInvariant() == "mininstall" || m_Options.Trim().IndexOf("senderr", StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    bShow = false;
                    this.Hide();
                }

                // ApplicationClose is called when the "tray" write-permission check returns false.
                if (objUtil.CheckUserWritePermission("tray") == false)
                {
                    ApplicationClose();
                }


                // Gives text such as "v" + version + two spaces + release date.
                lbl_Version_Pref.Text = "v" + Util.GetAppVersion() + "  " + Util.GetReleaseDate();

                string strTitle = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("Title");

                AlignControlsByApplication();

                // MSG_START is used as a format string whose placeholder takes strPortable, while
                // the quit text joins MSG_QUIT, strPortable and MSG_TRAY end to end.
                mnuLaunchBriveDor.Text = string.Format(UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_START"), strPortable);

                mnuQuit.Text = UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_QUIT") + strPortable + UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_TRAY");

                mnuCheckForUpdate.ToolTipText = UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_UPGRADE_LATEST") + strPortable;

                AlignCommonControls();
                AlignUpdateControls();

                // Masks the proxy password box with the system password character.
                txtProxyPassword.UseSystemPasswordChar = true;

                m_BriveDorLogo = BackupTray.Properties.Resources.ide_pref_logo;
                
                // Cleared before the read so that if the UserName key yields nothing the label,
                // progress form and later per-user paths get an empty name.
                sUserName = String.Empty;

                // UserName comes from the common INI under LOCALPATH + IBCOMMON, and is then
                // passed with the "NotifyUsers" key to SetRestLdbIniUploadListing.
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "UserName", ref sUserName);
                objUtil.SetRestLdbIniUploadListing("NotifyUsers", sUserName, false);
                // The label gets the trimmed name, while frmProgress gets the name exactly as
                // read.
                this.lblAppUsername.Text = sUserName.Trim();
                this.frmProgress.UserName = sUserName;

                
                this.ShowNotificMsg();
                
                string sAccType = string.Empty;
                
                // ACCTYPE is read from the per-user server INI in a folder named by the trimmed
                // user name. Only an exact, case-sensitive "IBWIN" sets bIsRSyncUser; any other
                // value, including empty, clears it.
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + sUserName.Trim() + "\\", IBWINSERVERINI, ELMERAIDRIVE, "ACCTYPE", ref sAccType);
                
                if (sAccType == "IBWIN")
                {
                    bIsRSyncUser = true;
                }
                else
                {
                    bIsRSyncUser = false;
                }

                // For a sub-account the upgrade button and the quota, referral and
                // toolStripMenuItem5 menu items are hidden.
                if (CheckforSubAccount(sUserName.Trim()) == true)
                {
                    btnUpgrade.Visible = false;
                    // With the button hidden, the label's right edge is put where the button's
                    // right edge was; for example, button Right=500 and label Width=120 give
                    // Left=380.
                    lblChangePswd.Left = btnUpgrade.Right - lblChangePswd.Width;
                    mnuQuotaUpgrade.Visible = false;
                    mnuReferral.Visible = false;
                    toolStripMenuItem5.Visible = false;
                }
                else
                {
                    // getQuotaExceedMessageStatus receives the user and the QUOTALIMIT flag from
                    // CheckforQuotaExceed. In its true branch the upgrade button is made visible
                    // only when AppID is neither "2" nor "3".
                    if (getQuotaExceedMessageStatus(sUserName.Trim(), CheckforQuotaExceed(sUserName.Trim())))
                    {
                        if ((AppID != "2") && (AppID != "3"))
                            btnUpgrade.Visible = true;

                        // The label goes 10 pixels left of the button whether or not the button is
                        // visible; button Left=400 and label Width=120 give Left=270.
                        lblChangePswd.Left = btnUpgrade.Left - lblChangePswd.Width - 10;
                        mnuQuotaUpgrade.Visible = true;
                        mnuQuotaUpgrade.Enabled = true;
                    }
                    else
                    {
                        //quota not exceeded
                        btnUpgrade.Visible = true;

                        // Same placement as the other branch: button Left minus label width minus
                        // 10.
                        lblChangePswd.Left = btnUpgrade.Left - lblChangePswd.Width - 10;
                        btnUpgrade.Visible = true;

                        mnuQuotaUpgrade.Visible = true;
                        mnuQuotaUpgrade.Enabled = true;
                    }




                }
                
                // Set the flag to indicate multiple pc backup
                objUtil.WriteUserProfile (LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "MultiPC", "1");

                // Read the wifi ssid details which was created from client manager
                wifiDetails = objUtil.GetWifiDetails();

                // The tab is picked only when the form is not in one of the hidden modes: Loggedin
                // "1" opens General, and any other value, including a missing key, opens the Proxy
                // tab.
                if (bShow == true)
                {
                    string sLoggedin = "";
                    objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "Loggedin", ref sLoggedin);
                    
                    if (sLoggedin == "1")
                    {
                        OpenSelectedTab((int)PrefTabOption.General);
                    }
                    else
                    {
                        OpenSelectedTab((int)PrefTabOption.Proxy);
                    }
                }

                // Sets the tray menu icons each time the form loads.
                this.LoadTrayImages();

                // bLoadCalled makes this block run on the first load only, so a later load starts
                // no second notify thread and installs no second window procedure.
                if (bLoadCalled == false)
                {
                    bLoadCalled = true;
                    if (IDRIVEAPPLICATION == 1 || IDRIVEAPPLICATION == 4)
                    {
                        // The language name comes from the user's chosen language; an unknown name
                        // makes the CultureInfo constructor throw, and the catch below then skips
                        // every remaining step.
                        System.Globalization.CultureInfo userCulture = new System.Globalization.CultureInfo(
                                IDComponent.Localization.LocalizationResourceManager.Instance.UserChosenLanguage);

                        Thread _notifyMethodThread = new Thread(ThreadNotifyMethod);
                        // Giving the thread this UI culture makes resource lookups on that thread
                        // use the user's language instead of the system one.
                        _notifyMethodThread.CurrentUICulture = userCulture;
                        _notifyMethodThread.Start();
                        Thread.Sleep(10);
                    }
                    else
                    {
                        // In the other application kinds the tray tooltip shows strPortable and no
                        // notify thread is started.
                        notifyIconTray.Text = strPortable;
                       
                    }

                    // Holding the delegate in a field keeps it alive as long as the form lives,
                    // which a window-procedure delegate used from native code needs; pHook is
                    // called only after it is set.
                    newWndProc = new Win32WndProc(fWindowProc);
                    pHook();
                }

                // Runs after sUserName is set because LoadIniDetails builds the per-user server
                // INI path and the TCP requests from it.
                LoadIniDetails();

                // For application kinds 2 and 3 the tray text is strPortable and the
                // change-password label, website item and CDP item are hidden.
                if ((IDRIVEAPPLICATION == 2) || (IDRIVEAPPLICATION == 3))
                {
                    notifyIconTray.Text = strPortable;

                    lblChangePswd.Visible = false;
                    mnuBriveDorWebsite.Visible = false;
                    mnuCDP.Visible = false;
                }

                // Binding languages is the last step, so it is skipped whenever an earlier step
                // throws.
                BindLanguages();
              
            }
            
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in preference load : " + ex.Message);
            }

        }

        /// <summary>
        /// Fills the IniParams cache for other methods. NotifyUsers and QUOTALIMIT are added even
        /// when empty, but the schedule status, scheduler and pause values are added only when
        /// non-empty, so an empty read leaves any earlier cached value for those keys.
        /// </summary>
        private void LoadIniDetails()
        {
            try
            {
                string strNotifyUsers = "";
                string sQuotaLimit = "";
                string sStatus = "";
                string sSchStatus = "";
                string sPauseStatus = "";
                string sSchData = "";
                
                // NotifyUsers comes from the common INI, while QUOTALIMIT below comes from the
                // user's own server INI folder.
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "NotifyUsers", ref strNotifyUsers);
                AddToIniParams("NotifyUsers", strNotifyUsers);

                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + sUserName + "\\", IBWINSERVERINI, ELMERAIDRIVE, "QUOTALIMIT", ref sQuotaLimit);
                AddToIniParams("QUOTALIMIT", sQuotaLimit);
                
                // Load Show Desktop notifications
                this.ShowDesktopNotification();

                // Runs after the desktop notification setting is loaded and before the schedule
                // values are read.
                ShowBackupNotification();
               // Read the schedule job status from the file
                sStatus = objUtil.CustomXMLReadTagValue(LOCALPATH + "\\" + IBCOMMON + "\\", SCHDATAFILE, "status");
                
                // SCHJOBSTARTED is cached only when the status tag has text;
                // CheckforSchduleBackupStatus reads the file itself only when this key is absent
                // from the cache.
                if (!string.IsNullOrEmpty(sStatus))
                {
                    AddToIniParams("SCHJOBSTARTED", sStatus);
                }

                // Read the disable all schduler option
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "DisableAllSchdulers", ref sSchStatus);
                
                if (!string.IsNullOrEmpty(sSchStatus))
                {
                    AddToIniParams("DisableAllSchdulers", sSchStatus);
                    
                    // "1" sets bNoSchEvent and any other non-empty value clears it; an empty read
                    // leaves bNoSchEvent as it was.
                    if (sSchStatus == "1")
                    {
                        bNoSchEvent = true;
                    }
                    else
                    {
                        bNoSchEvent = false;
                    }
                }

                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "PAUSEBACKUP_SCH", ref sPauseStatus);
                
                if (!string.IsNullOrEmpty(sPauseStatus))
                {
                    // The value read from PAUSEBACKUP_SCH is stored under the cache key
                    // "PauseStatus".
                    AddToIniParams("PauseStatus", sPauseStatus);
                }

                if (!string.IsNullOrEmpty(sUserName))
                {
                    // Sends LASTBACKUP and then SENDCACHE, each with the user name, through the
                    // shared TCP client instance; nothing is sent when no user name was read.
                    IDComponent.TCP.TCPClientWrapper.Instance.SendMessage(new IDComponent.TCP.TCPCommand(IDComponent.TCP.Commands.LASTBACKUP, sUserName));
                    IDComponent.TCP.TCPClientWrapper.Instance.SendMessage(new IDComponent.TCP.TCPCommand(IDComponent.TCP.Commands.SENDCACHE, sUserName));
                }

                //Read schedulebackup file to check schedule job is empty
                if (File.Exists(LOCALPATH + IBCOMMON + "\\" + SCHDATAFILE))
                {
                    // When the schedule file is missing, sSchData stays empty and the else branch
                    // below marks the schedule empty.
                    objUtil.Read_File(LOCALPATH + IBCOMMON + "\\", SCHDATAFILE, ref sSchData);
                }
                // Each line is one schedule entry. The first line with a backup set name, user
                // name and day all non-empty sets ScheduleEmpty "0" and stops the scan, while
                // incomplete lines set "1" and the scan goes on, so lines [incomplete, complete]
                // end as "0". No user match is made here.
                if (sSchData.Trim() != "")
                {
                    // Only '\n' splits lines; the empty piece after a final newline ("a\n" gives
                    // "a" and "") is skipped by the test below, and text of only blank lines
                    // changes neither ScheduleEmpty nor bEmptySch.
                    string[] splitSchData = sSchData.Split('\n');
                    if (splitSchData.Length > 0)
                    {
                        for (int iCount = 0; iCount < splitSchData.Length; iCount++)
                        {
                            if (splitSchData[iCount] != "")
                            {
                                IDComponent.Utility.GlobalType.Scheduledval Schedule = new IDComponent.Utility.GlobalType.Scheduledval();
                                // The struct is filled from the line by LoadToSchedulerStruct
                                // before its three fields are tested.
                                objUtil.LoadToSchedulerStruct(splitSchData[iCount], ref Schedule);
                                
                                // Assigning to check whether available or not....

                                if (!string.IsNullOrEmpty(Schedule.BackupsetName) && !string.IsNullOrEmpty(Schedule.username) && !string.IsNullOrEmpty(Schedule.ScheduledForDay))
                                {
                                    AddToIniParams("ScheduleEmpty", "0");
                                    bEmptySch = false;
                                    break;
                                }
                                else
                                {
                                    AddToIniParams("ScheduleEmpty", "1");
                                    bEmptySch= true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Blank or missing schedule data marks the schedule empty in both the cache
                    // and bEmptySch.
                    AddToIniParams("ScheduleEmpty", "1");
                    bEmptySch = true;
                }
            }
            
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in LoadIniDetails: " + ex.Message);
            }
        }

        /// <summary>
        /// Each item's image is found in two steps: a key name is mapped through the resource
        /// dictionary, and that name is then fetched from resourceManager and cast to Image. One
        /// try covers all the items, so an exception on one item leaves the items after it without
        /// images.
        /// </summary>
        private void LoadTrayImages()
        {
            // Adding tray menu image
            try {

                mnuQuotaUpgrade.Image = (System.Drawing.Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_UPGRADE"));
                mnuReferral.Image = (System.Drawing.Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_REFER"));
                mnuLaunchBriveDor.Image = (System.Drawing.Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_STARTAPP"));
                mnuBriveDorWebsite.Image = (System.Drawing.Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_WEB"));
                mnuCheckForUpdate.Image = (System.Drawing.Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_VER"));
                mnuSettings.Image = (System.Drawing.Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_PREF"));
                mnuProxySettings.Image = (System.Drawing.Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_PROXYSETTINGS"));
                mnuStatus.Image = (System.Drawing.Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_STATUS"));
                mnuScheduler.Image = (System.Drawing.Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_MNGSCH"));
                mnuCDP.Image = (System.Drawing.Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_CDP_NOR"));
                mnuWebManagement.Image = (System.Drawing.Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_REMOTEMNG_NOR"));
                mnuViewLogs_TrayCMItem.Image = (System.Drawing.Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_LOGS"));
                mnuSendErrReport.Image = (System.Drawing.Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_ERRORRPT"));
                mnuHelp.Image = (System.Drawing.Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_HELP"));
                mnuQuit.Image = (System.Drawing.Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_QUIT"));
                // This uses the same image key as the scheduler item above.
                mnuManageAllSchJob.Image = (System.Drawing.Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_MNGSCH"));
                mnuPauseBackup.Image = (System.Drawing.Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_PAUSE"));
                mnuStopSchBackup.Image = (System.Drawing.Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_STOP"));
                mnuDisableBackupSch.Image = (System.Drawing.Image)resourceManager.GetObject(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IMG_TRAYMNU_DISABLE"));

            }
            catch(Exception ex)
            {
                objUtil.Write_Trace("Error in LoadTrayImages: " + ex.Message);
            }
        }

        /// <summary>
        /// Handles progress from two sources: a WM_COPYDATA message whose lparam points to a
        /// COPYDATASTRUCT (bCallfromThread false), or the SchProgress.txt file when called from a
        /// thread. strData and dt_struct are form fields that are reset on every call.
        /// </summary>
        private void pReceiveMsg(IntPtr lparam, bool bCallfromThread)
        {
            strData = "";
            Parser objParser = new Parser();
            dt_struct = new COPYDATASTRUCT();
            AttributeDetails atr = new AttributeDetails();
            string sBackupType = string.Empty;
            try
            {
                System.Threading.Thread.Sleep(1);

                if (bCallfromThread == false)
                {
                    // Copies the native structure at lparam into a managed struct; dwData then
                    // picks the meaning: 1, 2 and 5 are progress with the titles below, 15 is
                    // passed to SetBWValue, and any other value is ignored.
                    dt_struct = (COPYDATASTRUCT)System.Runtime.InteropServices.Marshal.PtrToStructure(lparam, typeof(COPYDATASTRUCT));
                    
                    if ((int)dt_struct.dwData == 1 || (int)dt_struct.dwData == 2 || (int)dt_struct.dwData == 5)
                    {
                        if ((int)dt_struct.dwData == 1)
                        {
                            sBackupType = "Backup";
                        }
                        else if ((int)dt_struct.dwData == 2)
                        {
                            sBackupType = "Restore";
                        }
                        else if ((int)dt_struct.dwData == 5)
                        {
                            sBackupType = "Local Backup";
                        }

                      frmProgress.SetTitle(sBackupType);
                        // lpData is read as a null-terminated UTF-16 string.
                        strData = System.Runtime.InteropServices.Marshal.PtrToStringUni(dt_struct.lpData);

                        // A "?stop" anywhere in the data, in any case, clears the tray text and
                        // balloon, sets SCHJOBSTARTED to "0", resets and hides the progress form,
                        // and returns before any parsing.
                        if (strData.ToLowerInvariant().IndexOf("?stop") >= 0)
                        {
                            // To notify that the scheduled backup stopped

                            bBallonVisible = false;
                            notifyIconTray.Text = "";
                            strBalloonTipText = "";
                            notifyIconTray.BalloonTipText = "";

                            AddToIniParams("SCHJOBSTARTED", "0");

                            frmProgress.SetProgressBarValue(0);
                            frmProgress.Hide();
                            
                            atr.fBkupstart = "";
                            return;
                        }

                        // Any other progress message sets SCHJOBSTARTED to "1" before parsing, so
                        // CheckforSchduleBackupStatus reports a running job from the cache.
                        AddToIniParams("SCHJOBSTARTED", "1");
                        objParser.XMLParser(strData, ref atr);

                        // Setting the error message to the progress form

                        if (!String.IsNullOrEmpty(atr.fUserName))
                        {
                            frmProgress.UserName = atr.fUserName;
                        }

                        
                        // The branches are tried in order: a running item with a file name drives
                        // the progress bar; otherwise a description goes to the label; otherwise a
                        // start flag of "1" shows the name and hides the form; otherwise
                        // everything is cleared. For example, fBkupstart "0" with an empty name
                        // and fDesc "Scanning" shows "Scanning".
                        if (atr.fBkupstart == "0" && atr.fName != null && atr.fName != "")
                        {
                            // A percentage of "0" or empty gives only the click-for-details text;
                            // Backup at "42" gives "Backup" + MSG_STAT + "42%" + MSG_COMPL +
                            // MSG_CLICK_DETAILS.
                            if (!String.IsNullOrEmpty(atr.fTotpercentage)  && atr.fTotpercentage!="0")
                            {
                                strBalloonTipText = sBackupType + UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_STAT") + atr.fTotpercentage + "%" + UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_COMPL") + UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_CLICK_DETAILS");
                            }
                            else
                            {
                                strBalloonTipText = UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_CLICK_DETAILS");
                            }
                          
                            frmProgress.SetResetBkpProgressctl(true);
                            // dwData is passed along so the progress form gets the message kind.
                            frmProgress.UpdateProgressBar(atr, (int)dt_struct.dwData);
                        }
                        else if (!String.IsNullOrEmpty(atr.fDesc))
                        {
                            frmProgress.SetLablebox(atr.fDesc);
                            frmProgress.SetResetBkpProgressctl(false);
                        }
                        else if (atr.fBkupstart == "1")
                        {
                            frmProgress.SetLablebox(atr.fName);
                            frmProgress.SetResetBkpProgressctl(false);
                            strBalloonTipText = atr.fName;
                            frmProgress.Hide();
                        }
                        else
                        {
                            frmProgress.SetLablebox("");
                            frmProgress.SetResetBkpProgressctl(false);
                            strBalloonTipText = "";
                        }
                    }
                    else if ((int)dt_struct.dwData == 15)
                    {
                        // For kind 15 the text is passed to SetBWValue only when it is not empty.
                        strData = System.Runtime.InteropServices.Marshal.PtrToStringUni(dt_struct.lpData);
                        if (strData != "")
                        {
                            frmProgress.SetBWValue(strData);
                        }
                    }

                }
                else if (bCallfromThread == true)
                {
                    // This path uses a new Util instance rather than the shared objUtil to read
                    // the whole SchProgress.txt file into strData.
                    Util objutil = new Util(LOCALPATH, FILEPATHNAME);
                    objutil.ReadUTF8file(LOCALPATH + IBCOMMON + "\\", "SchProgress.txt", ref strData, -1);

                    if (strData.Trim() != "")
                    {
                        // The stop handling here matches the message path but does not change
                        // SCHJOBSTARTED.
                        if (strData.ToLowerInvariant().IndexOf("?stop") >= 0)
                        {
                            // To notify that the scheduled backup stopped
                            
                            bBallonVisible = false;
                            notifyIconTray.Text = "";
                            strBalloonTipText = "";
                            notifyIconTray.BalloonTipText = "";

                            frmProgress.SetProgressBarValue(0);
                            frmProgress.Hide();
                            
                            atr.fBkupstart = "";
                            return;
                        }

                        objParser.XMLParser(strData, ref atr);
                        // The test differs from the message path: here any non-empty percentage
                        // counts when the start flag is not "0". sBackupType is still empty on
                        // this path, so the balloon text starts with MSG_STAT, and dt_struct is
                        // freshly created, so its default dwData of zero is passed.
                        if (!String.IsNullOrEmpty(atr.fTotpercentage) && atr.fBkupstart != "0")
                        {
                            strBalloonTipText = sBackupType + UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_STAT") + atr.fTotpercentage + "%" + UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_COMPL") + UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_CLICK_DETAILS");
                            frmProgress.SetResetBkpProgressctl(true);
                            frmProgress.UpdateProgressBar(atr, (int)dt_struct.dwData);
                        }
                        else if (atr.fBkupstart == "1")
                        {
                            frmProgress.SetLablebox(atr.fName);
                            frmProgress.SetResetBkpProgressctl(false);
                            strBalloonTipText = atr.fName;
                            frmProgress.Hide();
                        }
                        else
                        {
                            frmProgress.SetLablebox("");
                            frmProgress.SetResetBkpProgressctl(false);
                            strBalloonTipText = "";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.pReceiveMsg: " + ex.Message);
            }
        }

        /// <summary>
        /// The window procedure put in place by pHook. bpReceiveCall is set and WM_COPYDATA is
        /// handled before the message goes on to lpPrevWndProc, so the window's normal handling
        /// still runs; if an exception is thrown the message is only traced and 0 is returned
        /// without forwarding it.
        /// </summary>
        private int fWindowProc(int hWnd, int msg, IntPtr Wparam, IntPtr lparam)
        {
            try
            {
                if (msg == WM_COPYDATA)
                {
                    bpReceiveCall = true;
                    pReceiveMsg(lparam, false);
                }

                return CallWindowProc(this.lpPrevWndProc, hWnd, msg, Wparam, lparam);
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.fWindowProc: " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// SUBACC from the user's server INI is trimmed and lowercased, so " TRUE " gives true; a
        /// missing key, "1", or an exception gives false.
        /// </summary>
        private bool CheckforSubAccount(string strUserName)
        {
            string sResult = String.Empty;
            try
            {
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + strUserName + "\\", IBWINSERVERINI, ELMERAIDRIVE, "SUBACC", ref sResult);
                if (sResult.Trim().ToLowerInvariant() == "true")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.CheckforSubAccount: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Only QUOTALIMIT equal to "1" after trimming gives true; any other value, a missing key
        /// or an exception gives false. LoadIniDetails caches the same key.
        /// </summary>
        private bool CheckforQuotaExceed(string strUserName)
        {
            string sResult = String.Empty;
            try
            {
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + strUserName + "\\", IBWINSERVERINI, ELMERAIDRIVE, "QUOTALIMIT", ref sResult);
                if (sResult.Trim() == "1")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.CheckforQuotaExceed: " + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Reads "LastBackupMonitor-" plus the user name from the common INI and turns it into a
        /// localized "ago" sentence. Empty text or fewer than six fields give "", and any parse or
        /// date exception is traced and also gives "".
        /// </summary>
        private string GetLastBackup(string strUserName)
        {
            string sContents = "";
            string[] strContents = null;

            string sStatus = "";
            DateTime dtpresTime;

            string strContent = "";
            try
            {

                strContent = string.Empty;
                sStatus = string.Empty;

                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "LastBackupMonitor-" + strUserName, ref sContents);
                if (sContents.Trim() != "")
                {
                    strContents = sContents.Split('/');
                    if (strContents.Length >= 6)
                    {
                        // The seventh field is optional; when it is absent the status is empty and
                        // the no-backup-attempt message is used.
                        sStatus = strContents.Length > 6 ? strContents[6] : string.Empty;
                        dtpresTime = new DateTime(int.Parse(Util.ConvertToType("Int32", strContents[2])), int.Parse(Util.ConvertToType("Int32", strContents[0])), int.Parse(Util.ConvertToType("Int32", strContents[1])), int.Parse(Util.ConvertToType("Int32", strContents[3])), int.Parse(Util.ConvertToType("Int32", strContents[4])), int.Parse(Util.ConvertToType("Int32", strContents[5])));
                        // The stored text is month/day/year/hour/minute/second, separated by '/',
                        // then "1" when the backup backed up files. At least six fields are needed.
                        // A bad number or an invalid date throws and returns "".
                        TimeSpan noofsecs = DateTime.Now.Subtract(dtpresTime);
                        string sTimeInt = string.Empty;

                        // At most two units are shown: the largest non-zero unit and the next
                        // smaller one if it is non-zero. A gap of 26 h 5 min has Days 1 and Hours
                        // 2, giving the day and hour texts with the minutes dropped; a gap of 5
                        // min 0 s gives minutes only.
                        if (noofsecs.Days > 0)
                        {
                            sTimeInt = string.Format(UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_DAYS"), noofsecs.Days.ToString ());
                            if (noofsecs.Hours > 0)
                            {
                                sTimeInt = sTimeInt + " " + string.Format(UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_HR"), noofsecs.Hours.ToString ());
                            }
                        }
                        else if (noofsecs.Hours > 0)
                        {
                            sTimeInt = string.Format(UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_HR"), noofsecs.Hours.ToString ());
                            if (noofsecs.Minutes > 0)
                            {
                                sTimeInt = sTimeInt + " " +  string.Format(UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_MN"), noofsecs.Minutes.ToString ());
                            }
                        }
                        else if (noofsecs.Minutes > 0)
                        {
                           sTimeInt = string.Format (UserControls.Utility.LocalizationUtility.GetLocalizedMessage ("MSG_MN"), noofsecs.Minutes.ToString ());
                            if (noofsecs.Seconds > 0)
                            {
                              sTimeInt = sTimeInt + " " + string.Format(UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_S"), noofsecs.Seconds.ToString());
                            }
                        }
                        else if (noofsecs.Seconds > 0)
                        {
                            // A zero or negative gap, such as a stamp later than now, matches no
                            // branch, so sTimeInt stays empty and is placed into the message as
                            // empty text.
                            sTimeInt = string.Format(UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_S"), noofsecs.Seconds.ToString());
                        }
                        
                       
                        
                        
                        // Status "1" selects the files-backed-up text, and any other status
                        // selects the no-backup-attempt text; both take sTimeInt as their
                        // placeholder.
                        if (sStatus.Equals("1"))
                        {
                            strContent = string.Format(UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_FILES_BKPD_AGO"), sTimeInt);
                        }
                        else
                        {
                            strContent = string.Format(UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_THERE_NOBKP_ATMPT"), sTimeInt);
                        }
                    }
                }

                return strContent;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.GetLastBackup: " + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Replaces the shared objUtil, then takes the cached SCHJOBSTARTED (set by LoadIniDetails
        /// and pReceiveMsg) or, when no key is cached, the file's status tag. Only "1" returns
        /// true.
        /// </summary>
        private bool CheckforSchduleBackupStatus()
        {
            string strStatus = "";
            try
            {
                objUtil = new Util(LOCALPATH, FILEPATHNAME);
                if (this.IniParams.ContainsKey("SCHJOBSTARTED"))
                {
                    strStatus = this.IniParams["SCHJOBSTARTED"];
                }
                else
                {
                    strStatus = objUtil.CustomXMLReadTagValue(LOCALPATH + "\\" + IBCOMMON + "\\", SCHDATAFILE, "status");
                }
                    
                    
               
                if (Util.StripNull(strStatus, false).Trim() == "1")
                {
                    dtPrvStatus = DateTime.Now;

                    return true;
                }
                else if (Util.StripNull(strStatus, false).Trim() == "2")
                {
                    // When status "2" is first seen, the time is saved and sDTPrvStatus is marked
                    // so it is not saved again on later calls.
                    if (sDTPrvStatus == "")
                    {
                        dtPrvStatus = DateTime.Now;
                        sDTPrvStatus = DateTime.Now.ToString();
                    }
                    TimeSpan noofsecs = DateTime.Now.Subtract(dtPrvStatus);
                    // Minutes is the minutes component of the gap, not the total, so first seen at
                    // 10:00:00 and checked at 10:02:05 resets the schedule data with
                    // ChangeSchFileData("0", "") and restarts the timer, but a gap of 1 h 1 min
                    // does not.
                    if (noofsecs.Minutes >= 2)
                    {
                        objUtil.ChangeSchFileData("0", "");

                        dtPrvStatus = DateTime.Now;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.CheckforSchduleBackupStatus: " + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// used to check is empty scheduler job
        /// </summary>
        /// <param name="sUserName">current user</param>
        /// <returns>yes/no</returns>
        private bool CheckforEmptySchJob(string sUserName)
        {
            // Starts as "not empty". A complete entry for sUserName returns false at once;
            // schedule text with no such entry, a zero-length file, or a missing file returns
            // true.
            bool bflag = false;
            string sSchData = string.Empty;
            try
            {
                //Read schedulebackup file to check schedule job is empty
                if (File.Exists(LOCALPATH + IBCOMMON + "\\" + SCHDATAFILE))
                {
                    objUtil.Read_File(LOCALPATH + IBCOMMON + "\\", SCHDATAFILE, ref sSchData);
                    // An existing file with no content counts as empty but, unlike a missing file,
                    // does not touch the cache or bEmptySch.
                    if (!string.IsNullOrEmpty(sSchData))
                    {
                        string[] splitSchData = sSchData.Split('\n');
                        if (splitSchData.Length > 0)
                        {
                            for (int iCount = 0; iCount < splitSchData.Length; iCount++)
                            {
                                // The user name must match exactly and case-sensitively, so a file
                                // with complete entries only for "bob" is reported empty when
                                // asked about "alice".
                                if (splitSchData[iCount] != "")
                                {
                                    IDComponent.Utility.GlobalType.Scheduledval Schedule = new IDComponent.Utility.GlobalType.Scheduledval();
                                    objUtil.LoadToSchedulerStruct(splitSchData[iCount], ref Schedule);
                                    // Assigning to check whether available or not....

                                    if (!string.IsNullOrEmpty(Schedule.BackupsetName) && !string.IsNullOrEmpty(Schedule.username) && Schedule.username == sUserName && !string.IsNullOrEmpty(Schedule.ScheduledForDay))
                                    {
                                        bflag = false;
                                        break;
                                    }
                                    else
                                    {
                                        bflag = true;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        bflag = true;
                    }
                }
                else
                {
                    // Only the missing-file case also stores ScheduleEmpty "1" and sets bEmptySch.
                    AddToIniParams("ScheduleEmpty", "1");
                    bEmptySch = true;
                    bflag = true;

                }
                return bflag;
            }
            catch (Exception)
            {
                // Any exception reports the schedule as not empty and is not traced.
                return false;
            }
        }
        #endregion
    }
}
