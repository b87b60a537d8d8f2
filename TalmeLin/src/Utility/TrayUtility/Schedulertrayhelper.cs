/*
 * Reads scheduler state and turns it into tray tooltip text and menu states. Sources are the
 * scheduler data file under LOCALPATH plus IBCOMMON, and entries read with ReadUserProfile.
 * LoadIniDetais caches the job status, disable-all flag, pause flag and an empty-schedule flag in
 * the inherited IniParams dictionary. CheckforSchduleBackupStatus and GetSchedulejobStatus read
 * that cache, while the other methods read files on each call. Instance fields carry state between
 * calls: dtPrvStatus times how long the status stays at "2", and the s* strings keep the last
 * next-job data. LoadIniDetais also asks the service over TCP for the running backup set details.
 */
using IDComponent;
using IDComponent.Scheduler;
using IDComponent.TCP;
using IDComponent.Utility;
using TalmeLin.TCP;
using TalmeLin.ViewModels.TrayViewModels;
using System;
using System.Globalization;
using System.IO;

namespace TalmeLin.Utility.TrayUtility
{
    public class SchedulerTrayHelper : TrayHelper
    {
        /// <summary>
        /// Start time for the "2" status wait in CheckforSchduleBackupStatus; it is reset whenever
        /// the status is "1" or the wait ends.
        /// </summary>
        private DateTime dtPrvStatus;
        private TrayViewModel trayViewModel;
        /// <summary>
        /// Set from the DisableAllSchdulers profile entry in LoadIniDetais: true on "1", false on
        /// any other non-empty value, left as it was when the entry is empty.
        /// </summary>
        private bool bNoSchEvent;
        /// <summary>
        /// Mirrors the ScheduleEmpty entry that LoadIniDetais writes into IniParams.
        /// </summary>
        private bool bEmptySch;
        /// <summary>
        /// Chooses between the two web-access menu layouts in ShowHideSchedulerMenuItems.
        /// </summary>
        private bool bIsRSyncUser;

        /// <summary>
        /// Folder name under LOCALPATH that holds the scheduler data file, the profile file and the
        /// per-user subfolders.
        /// </summary>
        public string IBCOMMON { get; private set; }
        /// <summary>
        /// IBWINIDRIVEINI and IBACKUPIDRIVE are always passed together as the second and third
        /// arguments of ReadUserProfile for the shared profile.
        /// </summary>
        public string IBWINIDRIVEINI { get; private set; }
        public string IBACKUPIDRIVE { get; private set; }
        public string SCHDATAFILE { get; private set; }
        /// <summary>
        /// Used in place of IBWINIDRIVEINI when ReadUserProfile reads the RemoteManage entry from a
        /// user's own subfolder.
        /// </summary>
        public string IBWINSERVERINI { get; private set; }
        /// <summary>
        /// Stays "" until the first "2" status is seen, so dtPrvStatus is initialised only once per
        /// instance.
        /// </summary>
        private string sDTPrvStatus = "";
        /// <summary>
        /// These four fields are filled by reference in SetSchedulerTime and keep the last values
        /// between calls.
        /// </summary>
        string sSchedulerDateTime = "";
        string sSmallDate = "";
        string sBackupsetname = "";
        string sDesktopName = "";

        /// <summary>
        /// Resolves the resource names once. Every path in this class is built from them and the
        /// static LOCALPATH, which stays "" until TrayHelper.SetLocalPath fills it.
        /// </summary>
        public SchedulerTrayHelper(TrayViewModel trayViewModel)
        {
            this.trayViewModel = trayViewModel;
            IBCOMMON = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBCOMMON");
            SCHDATAFILE = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("schDataFile");
            IBWINIDRIVEINI = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
            IBACKUPIDRIVE = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBACKUPIDRIVE");
            IBWINSERVERINI = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
        }

        public bool CheckforSchduleBackupStatus()
        {
            string strValue = "";

            try
            {
                // Replaces the shared objUtil field on every call. ShowHideSchedulerMenuItems
                // calls this method before using objUtil itself.
                objUtil = new IDComponent.Utility.Util(LOCALPATH, FILEPATHNAME);

                // Prefers the status that LoadIniDetais cached. That cache is written only from a
                // non-empty read, so once it is set the file is not consulted here until the cache
                // changes.
                if (IniParams.ContainsKey("SCHJOBSTARTED"))
                {
                    strValue = IniParams["SCHJOBSTARTED"];
                }
                else
                {
                    strValue = objUtil.CustomXMLReadTagValue(LOCALPATH + "\\" + IBCOMMON + "\\", SCHDATAFILE, "status");
                }

                // A status of "1" returns true, and ShowHideSchedulerMenuItems treats that as a
                // scheduled job in progress. The wait baseline is also refreshed, so a later "2"
                // is timed from this check.
                if (Util.StripNull(strValue, false).Trim() == "1")
                {
                    dtPrvStatus = DateTime.Now;
                    return true;
                }
                else if (Util.StripNull(strValue, false).Trim() == "2")
                {
                    // The first "2" ever seen starts the wait clock.
                    if (sDTPrvStatus == "")
                    {
                        dtPrvStatus = DateTime.Now;
                        sDTPrvStatus = DateTime.Now.ToString();
                    }

                    TimeSpan ts = DateTime.Now.Subtract(dtPrvStatus);
                    // Uses only the minutes component of the elapsed span. For example, a baseline
                    // at 10:00:00 and a check at 10:02:05 gives m = 2, which triggers the reset.
                    int m = ts.Minutes;

                    if (m >= 2)
                    {
                        // After the wait, the scheduler data is rewritten with "0", and the clock
                        // restarts so the next rewrite needs another two minutes.
                        objUtil.ChangeSchFileData("0", string.Empty);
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

        public string GetSchedulejobStatus()
        {
            string strToolTipText = string.Empty;

            try
            {
                // Depends on LoadIniDetais having cached DisableAllSchdulers. It returns "" when
                // the key is absent or holds anything but "1".
                if (IniParams.ContainsKey("DisableAllSchdulers") && IniParams["DisableAllSchdulers"] == "1")
                {
                    strToolTipText = LocalizationUtility.GetLocalizedMessage("MSG_DISABLEDALLSCHJOBS");
                }
                return strToolTipText;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in GetSchedulejobStatus, Reason: " + ex.ToString());
                return "";
            }
        }

        public string GetNextImmediateSchedulerData(string sUsername)
        {
            string strST = string.Empty;
            string strToday = string.Empty;
            string SmallDate = string.Empty;
            string sBackupsetName = string.Empty;
            bool scheddisabled = false;

            IDComponent.Scheduler.Scheduler objScheduler = new IDComponent.Scheduler.Scheduler(LOCALPATH);
            // This local Util shadows the inherited objUtil field, so the catch below traces
            // through this instance rather than the shared one.
            Util objUtil = new Util(LOCALPATH, FILEPATHNAME);

            try
            {
                // Fills the start time and the disabled flag by reference; strToday, SmallDate and
                // sBackupsetName are not used afterwards.
                objScheduler.GetImmediateSchedulerData(sUsername, objUtil, IBCOMMON, ref strST, ref strToday, ref SmallDate, ref sBackupsetName, ref scheddisabled);

                if (!string.IsNullOrEmpty(strST))
                {
                    // Converts the invariant "MM-dd-yyyy H:mm:ss" text into the current culture's
                    // default DateTime text. "H" accepts a one-digit hour such as 9:07:00. Text
                    // that does not match throws, and the catch returns "".
                    strST = DateTime.ParseExact(strST, "MM-dd-yyyy H:mm:ss", CultureInfo.InvariantCulture).ToString();
                }

                // strST is non-empty here only when the parse succeeded, so no unparsed value
                // reaches the tooltip.
                if (!string.IsNullOrEmpty(strST))
                {
                    // When the schedule is flagged as disabled, the "start immediately" message is
                    // shown instead of the time.
                    if (scheddisabled)
                    {
                        return LocalizationUtility.GetLocalizedMessage("MSG_NXT_SCHD_JOB_START_IMDTLY");
                    }
                    else
                    {
                        return LocalizationUtility.GetLocalizedMessage("MSG_NXT_SCHD_JOB_START_ON") + " " + strST;
                    }
                }
                else
                {
                    // An empty start time means no upcoming job, so the "no scheduled jobs"
                    // message is returned.
                    return LocalizationUtility.GetLocalizedMessage("MSG_YOUR_NXT_SCH_EVENT_NO_SCHJOBS");
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.GetNextImmediateSchedulerData: (" + strST + ")" + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Builds the "last backup N ago" tooltip from the LastBackupMonitor-&lt;user&gt; entry, a
        /// '/'-separated month/day/year/hour/minute/second value, then "1" when the backup backed up
        /// files. Returns "" if the entry is empty or short.
        /// </summary>
        public string GetLastBackup(string strUserName)
        {
            string sLbkup = "";
            string[] strLbkup = null;
            string strLastBackupStatus = "";
            DateTime dtlbkp;
            string strToolTipText = "";

            try
            {
                strToolTipText = string.Empty;
                strLastBackupStatus = string.Empty;
                // The entry is read from the shared profile, with the user name appended to the
                // key.
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "LastBackupMonitor-" + strUserName, ref sLbkup);
                if (sLbkup.Trim() != "")
                {
                    // Fields map by index as 0 month, 1 day, 2 year, 3 hour, 4 minute, 5 second
                    // and 6 status.
                    strLbkup = sLbkup.Split('/');

                    if (strLbkup.Length >= 5)
                    {
                        // The status field exists only when there are at least seven fields. A
                        // missing status counts as not "1".
                        strLastBackupStatus = strLbkup.Length > 6 ? strLbkup[6] : string.Empty;
                        dtlbkp = new DateTime(int.Parse(Util.ConvertToType("Int32", strLbkup[2])),
                           int.Parse(Util.ConvertToType("Int32", strLbkup[0])),
                           int.Parse(Util.ConvertToType("Int32", strLbkup[1])),
                           int.Parse(Util.ConvertToType("Int32", strLbkup[3])),
                           int.Parse(Util.ConvertToType("Int32", strLbkup[4])),
                           int.Parse(Util.ConvertToType("Int32", strLbkup[5])));

                        // The elapsed time from that moment to now drives the "ago" text.
                        TimeSpan ts = DateTime.Now.Subtract(dtlbkp);

                        string TotalVal = string.Empty;

                        // At most two units are shown, starting with the largest non-zero one. For
                        // example, 1 day 3 h 20 min gives days and hours only, and 0 h 5 min 0 s
                        // gives minutes only. If all parts are zero or negative (a future time),
                        // TotalVal stays "" but a message is still formatted.
                        if (ts.Days > 0)
                        {
                            TotalVal = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_DAYS"), ts.Days.ToString());

                            if (ts.Hours > 0)
                            {
                                TotalVal = TotalVal + " " + string.Format(LocalizationUtility.GetLocalizedMessage("MSG_HR"), ts.Hours.ToString());
                            }
                        }
                        else if (ts.Hours > 0)
                        {
                            TotalVal = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_HR"), ts.Hours.ToString());
                            if (ts.Minutes > 0)
                            {
                                TotalVal = TotalVal + " " + string.Format(LocalizationUtility.GetLocalizedMessage("MSG_MN"), ts.Minutes.ToString());
                            }
                        }
                        else if (ts.Minutes > 0)
                        {
                            TotalVal = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_MN"), ts.Minutes.ToString());
                            if (ts.Seconds > 0)
                            {
                                TotalVal = TotalVal + " " + string.Format(LocalizationUtility.GetLocalizedMessage("MSG_S"), ts.Seconds.ToString());
                            }
                        }
                        else if (ts.Seconds > 0)
                        {
                            TotalVal = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_S"), ts.Seconds.ToString());
                        }
                        // Only a status of exactly "1" picks the files-backed-up message; any
                        // other value, or none, picks the no-backup-attempt message.
                        if (strLastBackupStatus.Equals("1"))
                        {
                            strToolTipText = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_FILES_BKPD_AGO"), TotalVal);
                        }
                        else
                        {
                            strToolTipText = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_THERE_NOBKP_ATMPT"), TotalVal);

                        }
                    }

                }
                return strToolTipText;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in SchedulerTrayHelper.GetLastBackup: " + ex.Message);
                return "";
            }
        }

        internal void LoadIniDetais(string sUserName)
        {
            try
            {
                string strValue = "";
                string sDisableAllSchedulers = "";
                string tmpPauseValue = "";
                string strSchJob = "";

                // Caches the data file's status tag only when it is non-empty, so an earlier
                // cached value survives an empty read.
                strValue = objUtil.CustomXMLReadTagValue(LOCALPATH + "\\" + IBCOMMON + "\\", SCHDATAFILE, "status");
                if (!string.IsNullOrEmpty(strValue))
                {
                    AddToIniParams("SCHJOBSTARTED", strValue);
                }

                // DisableAllSchdulers is both cached for GetSchedulejobStatus and mirrored into
                // bNoSchEvent.
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "DisableAllSchdulers", ref sDisableAllSchedulers);

                if (!string.IsNullOrEmpty(sDisableAllSchedulers))
                {
                    AddToIniParams("DisableAllSchdulers", sDisableAllSchedulers);

                    if (sDisableAllSchedulers == "1")
                    {
                        bNoSchEvent = true;
                    }
                    else
                    {
                        bNoSchEvent = false;
                    }
                }

                // The PAUSEBACKUP_SCH profile entry is stored under the differently named key
                // PauseStatus.
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "PAUSEBACKUP_SCH", ref tmpPauseValue);

                if (!string.IsNullOrEmpty(tmpPauseValue))
                {
                    AddToIniParams("PauseStatus", tmpPauseValue);
                }

                if (!string.IsNullOrEmpty(sUserName))
                {
                    //Send TCP to service to check for any running scheduleJob(s)
                    TCPTrayClientOperations.Instance.SendMessage(new TCPCommand(IDComponent.TCP.Commands.RunningBackupsetName, sUserName));
                    // Both requests are sent only when a user name is given; their replies are not
                    // handled in this method.
                    TCPTrayClientOperations.Instance.SendMessage(new TCPCommand(IDComponent.TCP.Commands.RunningBackupsetVersionInfo, sUserName));
                }

                // A missing data file, an empty file or a file with no complete line all set
                // ScheduleEmpty to "1".
                if (File.Exists(LOCALPATH + IBCOMMON + "\\" + SCHDATAFILE))
                {
                    objUtil.Read_File(LOCALPATH + IBCOMMON + "\\", SCHDATAFILE, ref strSchJob);

                    if (strSchJob.Trim() != "")
                    {
                        // Splitting on '\n' alone leaves any '\r' on each line for
                        // LoadToSchedulerStruct to handle. Lines that are exactly "" are skipped.
                        string[] sSchedulerin = strSchJob.Split('\n');
                        if (sSchedulerin.Length > 0)
                        {
                            // The first complete line marks the schedule as not empty.
                            for (int index = 0; index < sSchedulerin.Length; index++)
                            {
                                if (sSchedulerin[index] != "")
                                {
                                    GlobalType.Scheduledval structScheduledJob = new GlobalType.Scheduledval();
                                    objUtil.LoadToSchedulerStruct(sSchedulerin[index], ref structScheduledJob);
                                    // A line counts as complete when the backup set name, user
                                    // name and scheduled day are all non-empty. Incomplete lines
                                    // set "1" only until a complete line is found.
                                    if (!string.IsNullOrEmpty(structScheduledJob.BackupsetName) && !string.IsNullOrEmpty(structScheduledJob.username) && !string.IsNullOrEmpty(structScheduledJob.ScheduledForDay))
                                    {
                                        AddToIniParams("ScheduleEmpty", "0");
                                        bEmptySch = false;
                                        break;
                                    }
                                    else
                                    {
                                        AddToIniParams("ScheduleEmpty", "1");
                                        bEmptySch = true;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        AddToIniParams("ScheduleEmpty", "1");
                        bEmptySch = true;
                    }
                }
                else
                {
                    AddToIniParams("ScheduleEmpty", "1");
                    bEmptySch = true;
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in SchedulerTrayHelper.LoadIniDetais: " + ex.Message);
            }
        }

        public string SetSchedulerTime(string UserProfile, DesktopNotifyViewModel vm)
        {
            bool schdisabled = false;
            string CurrentSchedulerFor = string.Empty;
            string date = "";
            try
            {

                IDComponent.Scheduler.Scheduler objScheduler = new IDComponent.Scheduler.Scheduler(LOCALPATH);

                // The results are written into instance fields, so the next-job data from the last
                // call stays available between calls.
                objScheduler.GetImmediateSchedulerData(UserProfile,
                                                        objUtil,
                                                        IBCOMMON,
                                                        ref sSchedulerDateTime,
                                                        ref sSmallDate,
                                                        ref sBackupsetname,
                                                        ref sDesktopName,
                                                        ref schdisabled);

                // Compares without regard to case by lowercasing both sides with the invariant
                // culture.
                if (sBackupsetname.ToLowerInvariant() == "Restore ItemSet".ToLowerInvariant())
                {
                    CurrentSchedulerFor = LocalizationUtility.GetLocalizedMessage("MSG_OPTIT_REST");
                }
                else
                {
                    CurrentSchedulerFor = LocalizationUtility.GetLocalizedMessage("MSG_OPTIT_BKP");

                    string sCurrentSchedBackup = string.Empty;
                    // For backup jobs, the LastSchBkpset profile entry is passed to
                    // GetBackupsetType with the profile, but only when the entry is non-empty.
                    objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "LastSchBkpset", ref sCurrentSchedBackup);
                    if (!string.IsNullOrEmpty(sCurrentSchedBackup))
                    {
                        objUtil.GetBackupsetType(sCurrentSchedBackup, UserProfile);
                    }
                }

                // The two twelve-character sentinel values and an empty profile skip the time
                // display. "000000010000" alone selects the "start immediately" text below; the
                // other cases clear the field.
                if (sSchedulerDateTime != "" && sSmallDate != "000000010000" && sSmallDate != "000000000000" && UserProfile != "")
                {
                    // When the time is set but sSmallDate is shorter than twelve characters,
                    // vm.ScheduledTime is left unchanged.
                    if (sSmallDate.Length >= 12)
                    {
                        try
                        {
                            // The time is shown in the current culture's format; if the text does
                            // not parse, the catch shows the raw stored string instead.
                            vm.ScheduledTime = string.Format(DateTime.ParseExact(sSchedulerDateTime, "MM-dd-yyyy H:mm:ss", CultureInfo.InvariantCulture).ToString(), new object[0]);
                        }
                        catch { vm.ScheduledTime = string.Format(sSchedulerDateTime, new object[0]); }
                    }
                }
                else
                {
                    if (sSmallDate == "000000010000")
                    {
                        vm.ScheduledTime = LocalizationUtility.GetLocalizedMessage("MSG_NEXT") + CurrentSchedulerFor + LocalizationUtility.GetLocalizedMessage("MSG_OP_START_IMDTLY");
                    }
                    else
                    {
                        vm.ScheduledTime = string.Empty;
                    }
                }
                // Returns the raw stored time, not the reformatted one, or "" if an exception
                // occurred before this line.
                date = sSchedulerDateTime;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in SchedulerTrayHelper.SetSchedulerTime: " + ex.Message);
            }
            return date;
        }

        public string ShowHideSchedulerMenuItems(string strsch)
        {
            try
            {
                string sGuiexe = string.Empty;

                // sGuiexe stays "" when the resource is empty; it is passed to IsExeRunning
                // together with the current profile name.
                if (IDComponent.AppResource.ResourceDictionary.Resources.GetResource("GUI_EXE_NAME").Length > 0)
                {
                    sGuiexe = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("GUI_EXE_NAME");
                }

                // This call also refreshes objUtil, which every later step uses.
                if (CheckforSchduleBackupStatus())
                {
                    trayViewModel.ScheduledStatus = true;
                    trayViewModel.SchPauseEnable = true;
                    // The progress item is enabled only while the GUI executable is not running
                    // for the current profile.
                    if (!Util.IsExeRunning(sGuiexe, Util.GetCurrentProfilename()))
                    {
                        trayViewModel.ShowProgressEnable = true;
                    }
                    else
                    {
                        trayViewModel.ShowProgressEnable = false;
                    }
                    // strsch is refilled from PAUSEBACKUP_SCH and returned at the end. The pause
                    // check mark follows it exactly while a job is in progress.
                    objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "PAUSEBACKUP_SCH", ref strsch);
                    if (strsch == "1")
                        trayViewModel.ScheduledPause = true;
                    else
                        trayViewModel.ScheduledPause = false;

                }
                else
                {
                    // When no job is in progress, ScheduledPause is set on "1" but otherwise keeps
                    // its previous value.
                    objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "PAUSEBACKUP_SCH", ref strsch);
                    if (strsch == "1")
                        trayViewModel.ScheduledPause = true;
                    trayViewModel.SchPauseEnable = false;
                    trayViewModel.ScheduledStatus = false;

                    // Progress is offered only for a cached interactive run while the GUI
                    // executable is not running.
                    if (IniParams.ContainsKey("InteractiveRunning") && IniParams["InteractiveRunning"] == "1" && !Util.IsExeRunning(sGuiexe, Util.GetCurrentProfilename()))
                    {
                        trayViewModel.ShowProgressEnable = true;
                    }
                    else
                    {
                        trayViewModel.ShowProgressEnable = false;
                    }
                }

                string strValue = "";
                string strUserName = "";
                string strEncryptedPass = "";

                // DisableAllSchIsEnable and ManageAllSchJobs set here are provisional: the steps
                // below overwrite them.
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "DisableAllSchdulers", ref strValue);

                if (strValue.Trim() == "1")
                {
                    trayViewModel.DisableAllSchIsEnable = false;
                    trayViewModel.ManageAllSchJobs = false;

                }
                else
                {
                    trayViewModel.DisableAllSchIsEnable = true;
                    trayViewModel.ManageAllSchJobs = true;
                }

                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "CDPCHECKED", ref strValue);

                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "UserName", ref strUserName);
                if (strUserName != "")
                {
                    // Reads the user's .txt file in the user's own subfolder and decrypts it; only
                    // a non-empty result counts as a stored password.
                    objUtil.Read_File(LOCALPATH + IBCOMMON + "\\" + strUserName.Trim() + "\\", strUserName.Trim() + ".txt", ref strEncryptedPass);
                    strEncryptedPass = Util.DecryptPwd(strEncryptedPass);

                }


                // Without both a user name and a password, remote management, status and
                // disable-all are switched off.
                if (strUserName == "" || strEncryptedPass == "")
                {
                    trayViewModel.RemoteManageEnabled = false;
                    trayViewModel.StatusEnabled = false;
                    trayViewModel.DisableAllSchIsEnable = false;
                }
                else
                {
                    trayViewModel.RemoteManageEnabled = true;

                    string sRemoteManage = "";
                    objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + strUserName.Trim() + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "RemoteManage", ref sRemoteManage);

                    // A missing RemoteManage value or "1" selects the first layout. Without
                    // bIsRSyncUser, "1" or missing offers Disable Web Access and any other value
                    // offers Enable Web Access; with it, both are off and the remote-manage item
                    // is shown.
                    if (string.IsNullOrEmpty(sRemoteManage) || sRemoteManage.Trim() == "1")
                    {
                        if (!bIsRSyncUser)
                        {
                            trayViewModel.DisableWebAccess = true;
                            trayViewModel.EnableWebAccess = false;
                            trayViewModel.RemoteManageVisibility = false;
                        }
                        else
                        {
                            trayViewModel.DisableWebAccess = false;
                            trayViewModel.EnableWebAccess = false;
                            trayViewModel.RemoteManageVisibility = true;
                        }
                    }
                    else
                    {
                        if (!bIsRSyncUser)
                        {
                            trayViewModel.DisableWebAccess = false;
                            trayViewModel.EnableWebAccess = true;
                            trayViewModel.RemoteManageVisibility = false;
                        }
                        else
                        {
                            trayViewModel.DisableWebAccess = false;
                            trayViewModel.EnableWebAccess = false;
                            trayViewModel.RemoteManageVisibility = true;
                        }
                    }
                    trayViewModel.StatusEnabled = true;
                    trayViewModel.DisableAllSchIsEnable = true;
                }

                string strSchInfo = "";
                // Read_File's result decides whether the scheduler menu is available at all; a
                // file of ten characters or fewer also disables it.
                if (objUtil.Read_File(LOCALPATH + IBCOMMON + "\\", SCHDATAFILE, ref strSchInfo))
                {
                    trayViewModel.SchedulerEnabled = true;
                    if (strSchInfo.Length > 10)
                    {
                        // "bksetname=" anywhere in the file, in any case, enables managing all
                        // jobs, overriding the value set from DisableAllSchdulers.
                        if (strSchInfo.ToLowerInvariant().Contains("bksetname="))
                        {
                            trayViewModel.ManageAllSchJobs = true;
                        }
                        else
                        {
                            trayViewModel.ManageAllSchJobs = false;
                        }
                    }
                    else
                    {
                        trayViewModel.SchedulerEnabled = false;
                    }
                }
                else
                {
                    trayViewModel.SchedulerEnabled = false;
                }
                // This check decides the final DisableAllSchIsEnable, replacing the earlier
                // assignments: it is disabled while the status tag reads "1".
                if (objUtil.CustomXMLReadTagValue(LOCALPATH + "\\" + IBCOMMON + "\\", SCHDATAFILE, "status") == "1")
                {
                    trayViewModel.DisableAllSchIsEnable = false;
                }
                else
                {
                    trayViewModel.DisableAllSchIsEnable = true;
                }
                return strsch;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in SchedulerTrayHelper.ShowHideSchedulerMenuItems: " + ex.Message);
                return string.Empty;
            }
        }
    }
}
