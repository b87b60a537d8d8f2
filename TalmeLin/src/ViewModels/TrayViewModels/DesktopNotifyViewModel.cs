/*
 * Backs the tray's desktop notification popup. The constructor connects the tray TCP client,
 * creates the profile reader and loads the user name, then reads the pending error code from the
 * shared profile INI. With no error code it builds a file-count summary plus the next scheduled
 * run. With an error code it picks a localized message and clears the stored code. It then asks
 * the quota helper for quota values. Commands let the view refresh quota, close the popup through
 * CloseAppEvent, and start an account upgrade on a background thread that a lock guards against
 * overlapping clicks.
 */
using IDComponent.TCP;
using TalmeLin.BaseViewModels;
using TalmeLin.Commands;
using TalmeLin.EVSOperations;
using TalmeLin.TCP;
using TalmeLin.Utility;
using TalmeLin.Utility.TrayUtility;
using TalmeLin.ViewModels.RestoreViewModels;
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace TalmeLin.ViewModels.TrayViewModels
{
    public class DesktopNotifyViewModel :BaseViewModel
    {
        /// <summary>
        /// Signature of the handler the owner subscribes to so that the popup can ask to be closed.
        /// </summary>
        public delegate void CloseApp();
        /// <summary>
        /// Raised directly by ClosePopUpCommand, so the owner must subscribe before the close
        /// command is used.
        /// </summary>
        public event CloseApp CloseAppEvent;

        #region Private Member variables
        /// <summary>
        /// Profile and trace helper that reads and writes the INI values. It is created in
        /// SetUserName, so every method that reads the profile depends on SetUserName having run
        /// first.
        /// </summary>
        private IDComponent.Utility.Util objUtil;
        /// <summary>
        /// Taken from the owning TrayViewModel in the constructor and given this view model when
        /// quota values are requested.
        /// </summary>
        QuotaHelper qutaHelper;
        /// <summary>
        /// Scheduler helper from the tray view model; the constructor uses it to get the next
        /// scheduled run text.
        /// </summary>
        SchedulerTrayHelper scheduler;
        /// <summary>
        /// Last file counts read by SetNotificationVariableCounts. SetErrorMessage tests them to
        /// choose between the two error-message builders.
        /// </summary>
        long nTotCnt = 0;
        long nTotSyncCnt = 0;
        long nTotErrCnt = 0;
        long nTotBkdCnt = 0;
        private RelayCommand updateQuota;
        private RelayCommand closePopUp;
        private RelayCommand upgardeSpace;
        private string userProfile = "";
        private string scheduledTime;
        private string errorMessage;
        /// <summary>
        /// Resource-file values looked up once in the constructor. They form the INI folder name,
        /// INI file name and section name used in every profile read and write.
        /// </summary>
        public string IBCOMMON { get; private set; }
        public string IBWINIDRIVEINI { get;private set; }
        public string ELMERAIDRIVE { get; private set; }
        public string SCHDATAFILE { get; private set; }
        /// <summary>
        /// Backing fields for the quota values the view binds to.
        /// </summary>
        private string quotaUsed;
        private string totalQuota;
        private bool quotaExceeded;
        /// <summary>
        /// Owning tray view model; it supplies the quota and scheduler helpers and opens the
        /// upgrade web link.
        /// </summary>
        TrayViewModel trayViewModel;
        /// <summary>
        /// Starts empty rather than null, so a binding reads an empty string before any status is
        /// set.
        /// </summary>
        private string syncUpdateStatus = "";

        #endregion
        #region BindingCommands
        /// <summary>
        /// Lazily created on first get and cached, so the view always binds to the same command
        /// instance. The setter can replace it.
        /// </summary>
        public RelayCommand UpdateQuota
        {
            get
            {
                if (updateQuota == null)
                {
                    updateQuota = new RelayCommand(UpdateQuotaCommand);
                }
                return updateQuota;
            }
            set
            {
                updateQuota = value;
            }
        }

        /// <summary>
        /// Same lazy, cached pattern as UpdateQuota, wired to ClosePopUpCommand.
        /// </summary>
        public RelayCommand ClosePopUp
        {
            get
            {
                if (closePopUp == null)
                {
                    closePopUp = new RelayCommand(ClosePopUpCommand);
                }
                return closePopUp;
            }
            set
            {
                closePopUp = value;
            }
        }

        /// <summary>
        /// Same lazy, cached pattern, wired to UpgardeSpaceCommand, which moves the upgrade work
        /// off the UI thread.
        /// </summary>
        public RelayCommand UpgardeSpace
        {
            get
            {
                if (upgardeSpace == null)
                {
                    upgardeSpace = new RelayCommand(UpgardeSpaceCommand);
                }
                return upgardeSpace;
            }
            set
            {
                upgardeSpace = value;
            }
        }
        #endregion

        #region Public Propreties
        /// <summary>
        /// Holds the user name read in SetUserName. Raising PropertyChanged with the property's own
        /// name lets bindings refresh. The other bindable properties below follow the same pattern.
        /// </summary>
        public string UserProfile
        {
            get
            {
                return userProfile;
            }
            set
            {
                userProfile = value;
                RaisePropertyChanged("UserProfile");
            }
        }

        /// <summary>
        /// Holds the multi-line summary text built in the constructor: file counts followed by the
        /// next scheduled run.
        /// </summary>
        public string ScheduledTime
        {
            get
            {
                return scheduledTime;
            }
            set
            {
                scheduledTime = value;
                RaisePropertyChanged("ScheduledTime");
            }
        }

        /// <summary>
        /// Static, so every instance shares it, and it holds whatever the most recently constructed
        /// instance read from the resources. It names the per-user server INI read in
        /// SetErrorMessageForMiddleOperations.
        /// </summary>
        public static string IBWINSERVERINI { get; private set; }

        /// <summary>
        /// Localized error text shown instead of the summary. The constructor sets it to empty when
        /// no error code is stored.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return errorMessage;
            }
            set
            {
                errorMessage = value;
                RaisePropertyChanged("ErrorMessage");
            }
        }

        public string QuotaUsed
        {
            get
            {
                return quotaUsed;
            }
            set
            {
                quotaUsed = value;
                RaisePropertyChanged("QuotaUsed");
            }
        }

        public string TotalQuota
        {
            get
            {
                return totalQuota;
            }
            set
            {
                totalQuota = value;
                RaisePropertyChanged("TotalQuota");
            }
        }

        /// <summary>
        /// Bindable flag for the quota-exceeded state; nothing in this class sets it apart from the
        /// setter itself.
        /// </summary>
        public bool QuotaExceeded
        {
            get
            {
                return quotaExceeded;
            }
            set
            {
                quotaExceeded = value;
                RaisePropertyChanged("QuotaExceeded");
            }
        }

        public string SyncUpdateStatus
        {
            get
            {
                return syncUpdateStatus;
            }
            set
            {
                syncUpdateStatus = value;
                RaisePropertyChanged("SyncUpdateStatus");
            }
        }
        #endregion
        #region Private Member variables

        private string sSchedulerDateTime = "";
        private string sSmallDate = "";
        private string sBackupsetname = "";
        private string sDesktopName = "";

        #endregion Private Member variables

        #region Constructor/destructor
        /// <summary>
        /// Initializes the desktop notification view model
        /// </summary>
        public DesktopNotifyViewModel(TrayViewModel trayViewModel)
        {
            // Order matters here. The helpers and resource names must be set before SetUserName
            // and GetErrorInfo build INI paths from them, and SetUserName must run before any
            // profile read because it creates objUtil.
            this.trayViewModel = trayViewModel;
            qutaHelper = trayViewModel.QutaHelper;
            scheduler = trayViewModel.scheduler;
            // Resource keys are resolved once here and reused for every INI path built later.
            IBCOMMON= IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBCOMMON");
            SCHDATAFILE = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("schDataFile");
            IBWINIDRIVEINI = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
            ELMERAIDRIVE = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
            IBWINSERVERINI = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
            // CONNECT TO BACKUP SERWER
            TcpOperations();
            SetUserName();
            // An empty ErrMsg value means no pending error, so the popup shows the summary branch.
            string strErrString = GetErrorInfo();
            if (string.IsNullOrEmpty(strErrString))
            {
                ErrorMessage = string.Empty;
                string strScheduleDateTime = string.Empty;
                // Returns the next run as text. An empty result produces the "No Job Scheduled"
                // wording below.
                strScheduleDateTime = scheduler.SetSchedulerTime(UserProfile, this);
                // These counts are locals used only to build the summary text. The fields with the
                // same names are filled separately by SetNotificationVariableCounts on the error
                // path.
                long nTotCnt = 0;
                long nTotSyncCnt = 0;
                long nTotErrCnt = 0;
                long nTotBkdCnt = 0;
                string lpszReturn = "";
                // Each counter is read as text from the drive INI section. An empty value gives
                // zero; otherwise the text is converted to Int64 and parsed. There is no try block
                // here, so a parse failure leaves the constructor with an exception.
                objUtil.ReadUserProfile(TrayHelper.LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI,
                                        ELMERAIDRIVE, "CONSIDERCNT", ref lpszReturn);
                if (lpszReturn != "")
                    nTotCnt = long.Parse(IDComponent.Utility.Util.ConvertToType("Int64", lpszReturn));
                else
                    nTotCnt = 0;
                // Reset before each read so a missing key cannot reuse the previous counter's
                // text.
                lpszReturn = "";
                objUtil.ReadUserProfile(TrayHelper.LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI,
                                        ELMERAIDRIVE, "SYNCCNT", ref lpszReturn);
                if (lpszReturn != "")
                    nTotSyncCnt = long.Parse(IDComponent.Utility.Util.ConvertToType("Int64", lpszReturn));
                else
                    nTotSyncCnt = 0;
                lpszReturn = "";
                objUtil.ReadUserProfile(TrayHelper.LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI,
                                        ELMERAIDRIVE, "ERRORCNT", ref lpszReturn);
                if (lpszReturn == "")
                    nTotErrCnt = 0;
                if (lpszReturn != "")
                    nTotErrCnt = long.Parse(IDComponent.Utility.Util.ConvertToType("Int64", lpszReturn));
                lpszReturn = "";
                objUtil.ReadUserProfile(TrayHelper.LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI,
                       ELMERAIDRIVE, "BACKEDUPCNT", ref lpszReturn);
                if (lpszReturn != "")
                    nTotBkdCnt = long.Parse(IDComponent.Utility.Util.ConvertToType("Int64", lpszReturn));
                else
                    nTotBkdCnt = 0;
                // Example: CONSIDERCNT 10, SYNCCNT 4, ERRORCNT 0 and BACKEDUPCNT 6 give lines
                // reading 10, 4 and 6. The failed line is left out because it is added only when
                // the error count is non-zero.
                string sTemp = "";
                sTemp = "\nFiles Considered For Backup:" + nTotCnt.ToString();
                sTemp = sTemp + "\n\nFiles already present in your account:" + nTotSyncCnt.ToString();
                if (nTotErrCnt != 0)
                    sTemp = sTemp + "\n\nFiles failed to Backup:" + nTotErrCnt;
                sTemp = sTemp + "\n\nFiles backedup now:" + nTotBkdCnt;
                {
                    // A non-empty schedule string is appended as is; otherwise a fixed "No Job
                    // Scheduled" text is used.
                    if (!string.IsNullOrEmpty(strScheduleDateTime))
                        ScheduledTime = sTemp + "\n\nYour next scheduled event will start on:" + strScheduleDateTime;
                    else
                        ScheduledTime = sTemp + "\n\nYour next scheduled event will start on:No Job Scheduled";
                }
            }
            else
            {
                // Error path: no summary is built, and ScheduledTime keeps its default value.
                SetErrorMessage(strErrString);
            }
            //show quota
            qutaHelper.GetQuotaValue(UserProfile, this);
            UpdateSyncStatus();
        }

        public void UpdateSyncStatus()
        {

        }
        #endregion
        #region Command Binding Methods
        /// <summary>
        /// Runs the upgrade on a new thread so the one-second hold in UpgradeAccount and the
        /// web-link call do not block the UI.
        /// </summary>
        private void UpgardeSpaceCommand(object obj)
        {
            Thread upgardeThread = new Thread(new ThreadStart(UpgradeAccount));
            upgardeThread.Start();
        }

        /// <summary>
        /// This will kick off upgarde process
        /// </summary>
        private void UpgradeAccount()
        {
            // TryEnter does not wait. If an upgrade is already running, a second click is dropped
            // instead of queued.
            if (System.Threading.Monitor.TryEnter(this.lockUpgradeButton))
            {
                var userName = "";
                try
                {
                    // Prefers the already loaded user name and falls back to the UserName INI
                    // value when the profile is empty.
                    if (!string.IsNullOrEmpty(this.UserProfile))
                        userName = this.UserProfile;
                    else
                        objUtil.ReadUserProfile(TrayHelper.LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "UserName", ref userName);
                   
                    // Hands the "upgrade" action and the user name to the tray view model, which
                    // opens the link.
                    this.trayViewModel.CallBriveDorWebLinks("upgrade", userName);
                }
                catch (Exception ex)
                {
                    // Any failure is only traced, and execution continues so the lock below is
                    // still released.
                    this.objUtil.Write_Trace("Error in DesktopNotify.btnUpgradeNow_Click: " + ex.Message);
                }
                // The lock is held one more second after the call, so clicks within that second
                // are also ignored.
                Thread.Sleep(1000);
                System.Threading.Monitor.Exit(this.lockUpgradeButton);
            }
        }
        
        /// <summary>
        /// Creates a fresh Quota operation on each click and awaits its fetch without blocking the
        /// UI thread.
        /// </summary>
        private async void UpdateQuotaCommand(object obj)
        {
            EVSOperations.Quota quota = new Quota();
            await quota.GetQuota(false);          
        }

        /// <summary>
        /// Raising the event asks the subscriber to close the popup.
        /// </summary>
        private void ClosePopUpCommand(object obj)
        {
            CloseAppEvent();
        }
        #endregion

        /// <summary>
        /// This function shows error content depending on Error passed to this function
        /// This function will fill the error message in the form.
        /// </summary>
        /// <param name="strErrString">Contains error string</param>
        private void SetErrorMessage(string strErrString)
        {
            // Classifies the failed job and dispatches to one of two message builders. Any
            // exception is traced and leaves ErrorMessage unchanged.
            try
            {
                bool result = false;
                string opType = string.Empty;
                // Reads the operation type from the per-profile job-name file. The profile name
                // has special characters stripped before it goes into the file name.
                objUtil.Read_File_ASCII(TrayHelper.LOCALPATH + @"\" + IBCOMMON + @"\", @"ibwincurjobname_" + IDComponent.Utility.Util.StripSpecialChars(IDComponent.Utility.Util.GetCurrentProfilename()) + ".txt", ref opType);

                string lastsUsedBkpset = string.Empty;
                objUtil.ReadUserProfile(TrayHelper.LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI,
                                        ELMERAIDRIVE, "LastSchBkpset", ref lastsUsedBkpset);
                // An empty operation type defaults to "Backup" for the {0} placeholders in later
                // messages.
                if (string.IsNullOrEmpty(opType))
                {
                    opType = "Backup";
                }
                // A job counts as local when its backup set type is LocalBackupset or its name
                // ends in "[local]" in any letter case. For example, "Docs [Local]" gives true
                // even if the type lookup returns null.
                IDComponent.Utility.BackupSetType? bkpSetType = objUtil.GetBackupsetType(lastsUsedBkpset, UserProfile.Trim());
                if ((bkpSetType != null && bkpSetType == IDComponent.Utility.BackupSetType.LocalBackupset) || lastsUsedBkpset.ToLowerInvariant().EndsWith("[local]"))
                {
                    result = true;
                }
                // Refreshes the count fields, which decide the branch below.
                SetNotificationVariableCounts();

                // When all four counts are zero, no file activity was recorded and the first
                // builder is used. When any count is non-zero, the builder for operations
                // interrupted partway is used instead.
                if (nTotCnt == 0 && nTotSyncCnt == 0 && nTotErrCnt == 0 && nTotBkdCnt == 0)
                {
                    SetErrorMessageIfOperationFailed(strErrString, result, opType);
                }
                else
                {
                    SetErrorMessageForMiddleOperations(strErrString, result, opType);
                }
            }
            catch (Exception objError)
            {
                this.objUtil.Write_Trace("Error in DesktopNotifyViewModel.SetErrorMessage: " + objError.ToString());
            }
        }

        /// <summary>
        /// Maps an error code to a localized message. Comparisons upper-case the code first, so
        /// "oprcancel" matches "OPRCANCEL". Codes with no branch, and codes whose branch is empty,
        /// leave ErrorMessage as it was.
        /// </summary>
        private void SetErrorMessageIfOperationFailed(string strErrString, bool IsLocalBackup, string OpType)
        {
            try
            {
                // Backup codes format their template with operation type 16 for a local backup set
                // and type 1 otherwise. Restore codes use a fixed restore message.
                if (strErrString.ToUpper() == "NOBACUPSETDATA")
                {
                    if (IsLocalBackup)
                        ErrorMessage = IDComponent.Utility.Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_BKP_ERR_NO_FILES"),
                            LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_16"));
                    else
                        ErrorMessage = IDComponent.Utility.Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_BKP_ERR_NO_FILES"),
                            LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_1"));
                }
                else if (strErrString.ToUpper() == "NORESTORESETDATA")
                {
                    ErrorMessage = LocalizationUtility.GetLocalizedMessage("MSG_RST_ERR_NO_FILES");
                }

                else if (strErrString.ToUpper() == "PVTKEYMISMATCH" || strErrString.ToUpper() == "PVTKEYMISMATCH_RST")
                {
                    if (strErrString.ToUpper() == "PVTKEYMISMATCH")
                    {
                        if (IsLocalBackup)
                            ErrorMessage = IDComponent.Utility.Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_PVTENC_FAIL"),
                                LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_16"));
                        else
                            ErrorMessage = IDComponent.Utility.Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_PVTENC_FAIL"),
                                LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_1"));
                    }
                    else if (strErrString.ToUpper() == "PVTKEYMISMATCH_RST")
                    {
                        ErrorMessage = LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_RESTOP_REASON_PVTENC_FAIL");
                    }
                }
                else if (strErrString.ToUpper() == "OPRCANCEL" || strErrString.ToUpper() == "OPRCANCEL_RST")
                {
                    if (strErrString.ToUpper() == "OPRCANCEL")
                    {
                        if (IsLocalBackup)
                            ErrorMessage = IDComponent.Utility.Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_OP_CANCEL"),
                                LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_16"));
                        else
                            ErrorMessage = IDComponent.Utility.Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_OP_CANCEL"),
                                LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_1"));
                    }
                    else if (strErrString.ToUpper() == "OPRCANCEL_RST")
                    {
                        ErrorMessage = LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_RESTOP_REASON_OP_CANCEL");
                    }
                }
                else if (strErrString.ToUpper() == "UNAMEPSWMISMATCH" || strErrString.ToUpper() == "UNAMEPSWMISMATCH_RST")
                {
                    if (strErrString.ToUpper() == "UNAMEPSWMISMATCH")
                    {
                        if (IsLocalBackup)
                            ErrorMessage = IDComponent.Utility.Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_UIDPWD_MISMATCH"),
                                LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_16"));
                        else
                            ErrorMessage = IDComponent.Utility.Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_UIDPWD_MISMATCH"),
                                LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_1"));
                    }
                    else if (strErrString.ToUpper() == "UNAMEPSWMISMATCH_RST")
                    {
                        ErrorMessage = LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_RESTOP_REASON_UIDPWD_MISMATCH");
                    }
                }
                else if (strErrString.ToUpper() == "LOGINFAILED_CANCEL")
                {
                    // The login-failure templates take the lower-cased operation type as {0}, for
                    // example "backup".
                    ErrorMessage = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_SCHBKPRST_ERR_ACC_CANC"), OpType.ToLowerInvariant());
                }
                else if (strErrString.ToUpper() == "LOGINFAILED_MAINTENANCE")
                {
                    ErrorMessage = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_SCHBKPRST_ERR_ACC_MNTC"), OpType.ToLowerInvariant());
                }
                else if (strErrString.ToUpper() == "LOGINFAILED_BLOCKED")
                {
                    ErrorMessage = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_SCHBKPRST_ERR_ACC_BLOCKED"), OpType.ToLowerInvariant());
                }
                else if (strErrString.ToUpper() == "LOGINFAILED_PWD_RESET")
                {
                    // Three localized pieces, the two notes separated by blank lines, are joined
                    // into one format string, and the operation type fills its placeholder.
                    ErrorMessage = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_CON") + LocalizationUtility.GetLocalizedMessage("MSG_EVS_LOGIN_ERR_USER_PWD_RESET") + Environment.NewLine + Environment.NewLine + LocalizationUtility.GetLocalizedMessage("MSG_EVS_LOGIN_ERR_USER_PWD_RESET_NOTE"), OpType.ToLowerInvariant());
                }
                else if (strErrString.ToUpper() == "LOGINFAILED_EXPIRE")
                {
                    ErrorMessage = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_SCHBKPRST_ERR_ACC_EXP"), OpType.ToLowerInvariant());
                }
                else if (strErrString.ToUpper() == "LOGINFAILED")
                {
                    // Joins the formatted scheduler error prefix with a generic login-failure
                    // sentence and ends it with a period.
                    string str = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_SCHBKP_ERR"), OpType.ToLowerInvariant()) + LocalizationUtility.GetLocalizedMessage("MSG_SCH_LOGIN_FAILED_GENERIC_MSG") + ".";
                    ErrorMessage = str;
                }
                else if (strErrString.ToUpper() == "SCH_DISABLED")
                {
                    ErrorMessage = IDComponent.Utility.Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_DISABLE_SCH_JOB"), OpType.ToLowerInvariant());
                }
                else if (strErrString.ToUpper() == "LOCALPERMISSIONDENIED")
                {
                    string portableDevice = string.Empty;
                    // The drive letter comes from the profile. For example, PortableDrive "E"
                    // gives a path reading "E:\" followed by the StrPortablePath resource and a
                    // closing quote and period.
                    objUtil.ReadUserProfile(TrayHelper.LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI,
                                        ELMERAIDRIVE, "PortableDrive", ref portableDevice);
                    ErrorMessage = LocalizationUtility.GetLocalizedMessage("MSG_SCHBKP_ERR_PERM") + portableDevice + ":\\" + IDComponent.AppResource.ResourceDictionary.Resources.GetResource("StrPortablePath") + "\\'.";
                }
                else if (strErrString.ToUpper() == "DRIVENOTCONNECTED")
                {
                    string portableDevice = string.Empty;
                    objUtil.ReadUserProfile(TrayHelper.LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI,
                                        ELMERAIDRIVE, "PortableDrive", ref portableDevice);
                    string str = LocalizationUtility.GetLocalizedMessage("MSG_DRIVE_NOT_CONNECTED");
                    // The template gets two arguments: the "unable to continue" text and the drive
                    // root, such as "E:\".
                    str = string.Format(str, LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_TO_CONTINUE_SCH"), portableDevice + ":" + "\\");
                    ErrorMessage = str;
                }
                else if (strErrString.ToUpper() == "DEVICENOTCONNECTED")
                {
                    string portableDevice = string.Empty;
                    objUtil.ReadUserProfile(TrayHelper.LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI,
                                        ELMERAIDRIVE, "PortableNameAndType", ref portableDevice);
                    // The stored value is split on a fixed separator character with empty parts
                    // dropped. The first part is used as the device name only when at least two
                    // parts remain; otherwise the name stays empty.
                    string[] arrDrive = portableDevice.Split(new char[] { (char)8 }, StringSplitOptions.RemoveEmptyEntries);
                    string deviceName = string.Empty;
                    if (arrDrive.Length > 1)
                        deviceName = arrDrive[0];
                    string str = LocalizationUtility.GetLocalizedMessage("MSG_DEVICE_NOT_CONNECTED");
                    str = string.Format(str, LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_TO_CONTINUE_SCH"), deviceName);
                    ErrorMessage = str;
                }
                else if (strErrString.ToUpper() == "MOBILEONLY")
                {
                    ErrorMessage = LocalizationUtility.GetLocalizedMessage("MSG_SCHBKP_ERR") + LocalizationUtility.GetLocalizedMessage("MSG_ACCT_MOBILE_ONLY");
                }
                else if (strErrString.ToUpper() == "MISSEDBACKUP")
                {

                }
                else if (strErrString.ToUpper() == "SERVICENOTRUNNING")
                {
                    // The service-stopped template is formatted with the product name, then
                    // restart steps are appended that name the service's display name from the
                    // resources.
                    ErrorMessage = LocalizationUtility.GetLocalizedMessage("MSG_SCHBKP_ERR") + string.Format(LocalizationUtility.GetLocalizedMessage("MSG_SERVICE_STOPPED"), IDComponent.Utility.Util.ProductName)
                        + "\n\nTo restart, follow the steps:" + "\n\n" + string.Format("1. Open the Service Control Manager (SCM) \n2. Locate '{0}' in SCM \n3. Right-click and choose 'Start'", IDComponent.AppResource.ResourceDictionary.Resources.GetResource("ServiceDisplayName"));
                }
                else if (strErrString.ToUpper() == "EVS_ERR_DEVICEID_INVALID")
                {
                    ErrorMessage = LocalizationUtility.GetLocalizedMessage("MSG_SCHBKP_ERR") + "failed to get the device information";
                }
                else if (strErrString.ToUpper() == "DRIVE_NOT_CONNECTED")
                {
                    ErrorMessage = "Note: Files / folders may not be considered for backup if the selected drives are disconnected";
                }
                else if (strErrString.ToUpper() == "EVS_LOGIN_ERR_UNAUTH_USER")
                { }
                else if (strErrString.ToUpper() == "EVS_ERR_DEVICEID_NOT_FOUND")
                {
                }
                // Clears the stored error code so the same error is not shown again on the next
                // construction. This is skipped if an exception occurs earlier in the try block.
                objUtil.WriteUserProfile(TrayHelper.LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "ErrMsg", "");
            }
            catch (Exception objError)
            {
                this.objUtil.Write_Trace("Error in DesktopNotifyViewModel.SetErrorMessageIfOperationFailed: " + objError.ToString());
            }
        }

        /// <summary>
        /// Builds the message when some files were counted before the job stopped. It mirrors the
        /// failed-operation builder but adds the verify, exclude-list, force-restart and device-id
        /// cancel codes, and always uses operation type 1 for those.
        /// </summary>
        private void SetErrorMessageForMiddleOperations(string strErrString, bool IsLocalBackup, string OpType)
        {
            try
            {
                string abortReason = string.Empty;
                objUtil.ReadUserProfile(TrayHelper.LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI,
                                      ELMERAIDRIVE, "ABORT_REASON_sch", ref abortReason);

                if (!string.IsNullOrEmpty(abortReason) && abortReason == "1")
                {
                    string abortCutofftime = "";
                    objUtil.ReadUserProfile(TrayHelper.LOCALPATH + IBCOMMON + "\\" + UserProfile + "\\", IBWINSERVERINI, ELMERAIDRIVE,
                                "CUTOFFTIME_ABORT", ref abortCutofftime);

                    string cutOfftimeStr = LocalizationUtility.GetLocalizedMessage("MSG_CUTOFFTIME_LOG") + abortCutofftime + Environment.NewLine;
                }

                // An unexpected error is always worded as a backup operation (type 1), with no
                // local check.
                if (strErrString.ToUpper() == "UNEXPECTEDERR")
                {
                    ErrorMessage = IDComponent.Utility.Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_LOG_BKP_UNEXP_ERR"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_1"));
                }

                else if (strErrString.ToUpper() == "PVTKEYMISMATCH" || strErrString.ToUpper() == "PVTKEYMISMATCH_RST")
                {
                    if (strErrString.ToUpper() == "PVTKEYMISMATCH")
                    {
                        if (IsLocalBackup)
                            ErrorMessage = IDComponent.Utility.Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_PVTENC_FAIL"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_16"));
                        else
                            ErrorMessage = IDComponent.Utility.Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_PVTENC_FAIL"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_1"));
                    }
                    else if (strErrString.ToUpper() == "PVTKEYMISMATCH_RST")
                    {
                        ErrorMessage = LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_RESTOP_REASON_PVTENC_FAIL");
                    }
                }

                else if (strErrString == "OPRCANCEL" || strErrString == "OPRCANCEL_RST")
                {
                    if (strErrString == "OPRCANCEL")
                    {
                        if (IsLocalBackup)
                            ErrorMessage = IDComponent.Utility.Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_OP_CANCEL"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_16"));
                        else
                            ErrorMessage = IDComponent.Utility.Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_OP_CANCEL"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_1"));
                    }
                    else if (strErrString == "OPRCANCEL_RST")
                    {
                        ErrorMessage = LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_RESTOP_REASON_OP_CANCEL");
                    }
                }

                else if (strErrString.ToUpper() == "OPRCANCEL_VERIFYBACKUPSETNOW")
                {
                    ErrorMessage = IDComponent.Utility.Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_BACKUPSETVERIFYNOWCLICKED"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_1"));
                }
                else if (strErrString.ToUpper() == "OPRCANCEL_EXCLUDELISTCHANGED")
                {
                    ErrorMessage = IDComponent.Utility.Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_EXCLUDELISTCHANGED"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_1"));
                }
                else if (strErrString.ToUpper() == "OPRCANCEL_FORCERESTART")
                {
                    ErrorMessage = IDComponent.Utility.Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_OP_FORCERESTART"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_1"));
                }
                else if (strErrString.ToUpper() == "OPRCANCEL_DEVICEID_NOT_FOUND")
                {
                    ErrorMessage = IDComponent.Utility.Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_OP_DEVICEID_NOT_FOUND"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_1"));
                }
                else if (strErrString == "UNAMEPSWMISMATCH" || strErrString == "UNAMEPSWMISMATCH_RST")
                {
                    if (strErrString == "UNAMEPSWMISMATCH")
                    {
                        if (IsLocalBackup)
                            ErrorMessage = IDComponent.Utility.Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_UIDPWD_MISMATCH"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_16"));
                        else
                            ErrorMessage = IDComponent.Utility.Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_UIDPWD_MISMATCH"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_1"));
                    }
                    else if (strErrString == "UNAMEPSWMISMATCH_RST")
                    {
                        ErrorMessage = LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_RESTOP_REASON_UIDPWD_MISMATCH");
                    }
                }

                else if (strErrString.ToUpper() == "LOGINFAILED_CANCEL")
                {
                    ErrorMessage = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_SCHBKPRST_ERR_ACC_CANC"), OpType.ToLowerInvariant());
                }
                else if (strErrString.ToUpper() == "LOGINFAILED_MAINTENANCE")
                {
                    ErrorMessage = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_SCHBKPRST_ERR_ACC_MNTC"), OpType.ToLowerInvariant());
                }
                else if (strErrString.ToUpper() == "LOGINFAILED_EXPIRE")
                {
                    ErrorMessage = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_SCHBKPRST_ERR_ACC_EXP"), OpType.ToLowerInvariant());
                }
                else if (strErrString.ToUpper() == "LOGINFAILED_BLOCKED")
                {
                    ErrorMessage = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_SCHBKPRST_ERR_ACC_BLOCKED"), OpType.ToLowerInvariant());
                }
                else if (strErrString.ToUpper() == "LOGINFAILED_PWD_RESET")
                {
                    ErrorMessage = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_CON") + LocalizationUtility.GetLocalizedMessage("MSG_EVS_LOGIN_ERR_USER_PWD_RESET") + Environment.NewLine + Environment.NewLine + LocalizationUtility.GetLocalizedMessage("MSG_EVS_LOGIN_ERR_USER_PWD_RESET_NOTE"), OpType.ToLowerInvariant());
                }

                else if (strErrString.ToUpper() == "SERVICENOTRUNNING")
                {
                    ErrorMessage = TalmeLin.Utility.LocalizationUtility.GetLocalizedMessage("MSG_SCHBKP_ERR") + string.Format(TalmeLin.Utility.LocalizationUtility.GetLocalizedMessage("MSG_SERVICE_STOPPED"), IDComponent.Utility.Util.ProductName)
                        + "\n\nTo restart, follow the steps:" + "\n\n" + string.Format("1. Open the Service Control Manager (SCM) \n2. Locate '{0}' in SCM \n3. Right-click and choose 'Start'", IDComponent.AppResource.ResourceDictionary.Resources.GetResource("ServiceDisplayName"));
                }
                else if (strErrString.ToUpper() == "DRIVE_NOT_CONNECTED")
                {
                    ErrorMessage = "Note: Files / folders may not be considered for backup if the selected drives are disconnected";
                }
                else if (strErrString.ToUpper() == "EVS_LOGIN_ERR_UNAUTH_USER")
                { }
                else if (strErrString.ToUpper() == "EVS_ERR_DEVICEID_NOT_FOUND")
                {
                }

                // As in the failed-operation builder, the stored error code is cleared once a
                // message has been chosen.
                objUtil.WriteUserProfile(TrayHelper.LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "ErrMsg", "");
            }
            catch (Exception objError)
            {
                this.objUtil.Write_Trace("Error in DesktopNotifyViewModel.SetErrorMessageForMiddleOperations: " + objError.ToString());
            }
        }

        /// <summary>
        ///Get Backup/Restore error message
        /// </summary>
        /// <returns>error message</returns>
        private string GetErrorInfo()
        {
            // Starts empty, so a missing ErrMsg value that the read leaves untouched counts as no
            // error.
            string lpszReturn = "";
            objUtil.ReadUserProfile(TrayHelper.LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI,
                                  ELMERAIDRIVE, "ErrMsg", ref lpszReturn);
            return lpszReturn;
        }

        /// <summary>
        /// Fills the count fields from the drive INI. All four are zeroed first, so if one parse
        /// throws, that counter and the ones after it stay zero and the failure is only traced.
        /// </summary>
        private void SetNotificationVariableCounts()
        {
            string lpszReturn = "";
            try
            {
                nTotCnt = 0;
                nTotSyncCnt = 0;
                nTotErrCnt = 0;
                nTotBkdCnt = 0;

                lpszReturn = "";
                objUtil.ReadUserProfile(TrayHelper.LOCALPATH + IBCOMMON + @"\", IBWINIDRIVEINI,
                                        ELMERAIDRIVE, "CONSIDERCNT", ref lpszReturn);
                if (lpszReturn != "")
                    nTotCnt = long.Parse(IDComponent.Utility.Util.ConvertToType("Int64", lpszReturn));
                else
                    nTotCnt = 0;
                lpszReturn = "";
                objUtil.ReadUserProfile(TrayHelper.LOCALPATH + IBCOMMON + @"\", IBWINIDRIVEINI,
                                        ELMERAIDRIVE, "SYNCCNT", ref lpszReturn);
                if (lpszReturn != "")
                    nTotSyncCnt = long.Parse(IDComponent.Utility.Util.ConvertToType("Int64", lpszReturn));
                else
                    nTotSyncCnt = 0;
                lpszReturn = "";
                objUtil.ReadUserProfile(TrayHelper.LOCALPATH + IBCOMMON + @"\", IBWINIDRIVEINI,
                                        ELMERAIDRIVE, "ERRORCNT", ref lpszReturn);
                // Two separate tests cover the empty and non-empty cases and give the same result
                // as the if/else used for the other counters.
                if (lpszReturn == "")
                    nTotErrCnt = 0;
                if (lpszReturn != "")
                    nTotErrCnt = long.Parse(IDComponent.Utility.Util.ConvertToType("Int64", lpszReturn));
                lpszReturn = "";
                objUtil.ReadUserProfile(TrayHelper.LOCALPATH + IBCOMMON + @"\", IBWINIDRIVEINI,
                       ELMERAIDRIVE, "BACKEDUPCNT", ref lpszReturn);
                if (lpszReturn != "")
                    nTotBkdCnt = long.Parse(IDComponent.Utility.Util.ConvertToType("Int64", lpszReturn));
                else
                    nTotBkdCnt = 0;
            }
            catch (Exception objError)
            {
                this.objUtil.Write_Trace("Error in DesktopNotifyViewModel.SetNotificationVariableCounts: " + objError.ToString());
            }
        }
        /// <summary>
        /// This function sets User name
        /// </summary>
        private void SetUserName()
        {
            // Creates objUtil before reading the UserName value into UserProfile. Every later
            // profile read in this class relies on this assignment.
            try
            {
                string lpszUserName = string.Empty;
                objUtil = new IDComponent.Utility.Util(TrayHelper.LOCALPATH, TrayHelper.FILEPATHNAME);
                objUtil.ReadUserProfile(TrayHelper.LOCALPATH + IBCOMMON + @"\", IBWINIDRIVEINI,
                                        ELMERAIDRIVE, "UserName", ref lpszUserName);
                UserProfile = lpszUserName;
            }
            catch (Exception objError)
            {
                this.objUtil.Write_Trace("Error in DesktopNotifyViewModel.SetUserName: " + objError.ToString());
            }
        }

        #region TCP communication with service
        /// <summary>
        /// Creates the client on the shared tray TCP singleton and subscribes this instance's
        /// progress handler to its progress event.
        /// </summary>
        private void TcpOperations()
        {
            TCPTrayClientOperations.Instance.CreateClient();
            TCPTrayClientOperations.Instance.BackupProgressResponseReceived += BackupProgressResponseReceived;
        }

        /// <summary>
        /// Shows a job-finished notification only once per job-name file. The file is read and
        /// deleted, and a notification is shown only if the file is confirmed gone. If the file
        /// cannot be removed, nothing is shown, so an existing file is never reported twice.
        /// </summary>
        private void Instance_DesktopNotificationEventRecieved()
        {
            try
            {
                string strSchUserName = "";
                strSchUserName = this.UserProfile;
                bool bQuotaExceededMessage = false;
                bool localNotificationCreated = false;
                if (File.Exists(TrayHelper.LOCALPATH + @"\" + IBCOMMON + @"\ibwincurjobname_" + IDComponent.Utility.Util.StripSpecialChars(IDComponent.Utility.Util.GetCurrentProfilename()) + ".txt"))
                {
                    long nTotCnt = 0;
                    long nTotSyncCnt = 0;
                    long nTotErrCnt = 0;
                    long nTotBkdCnt = 0;
                    string tempFile = "";
                    string MspAlertDisable = string.Empty;
                    // Reads the per-user block flag from the server INI under the user's own
                    // folder.
                    this.objUtil.ReadUserProfile(TrayHelper.LOCALPATH + IBCOMMON + @"\" + strSchUserName + @"\", IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBWINSERVERINI"),
                                    IDComponent.AppResource.ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"),
                                    "MSPALERTBLOCK", ref MspAlertDisable);
                    // A value of "1" consumes the job file without notifying and traces the block,
                    // so the notification is suppressed rather than deferred.
                    if (MspAlertDisable == "1")
                    {
                        // Internal DD ADMIN Alert
                        IDComponent.Utility.Util.Delete(false, TrayHelper.LOCALPATH + @"\" + IBCOMMON + @"\ibwincurjobname_" + IDComponent.Utility.Util.StripSpecialChars(IDComponent.Utility.Util.GetCurrentProfilename()) + ".txt");
                        this.objUtil.Write_Trace("Desktop notification is blocked by Admin for " + strSchUserName);
                        return;
                    }

                    if (File.Exists(TrayHelper.LOCALPATH + @"\" + IBCOMMON + @"\ibwincurjobname_" + IDComponent.Utility.Util.StripSpecialChars(IDComponent.Utility.Util.GetCurrentProfilename()) + ".txt"))
                    {
                        string optypestring = string.Empty;
                        try
                        {
                            // Reads the operation type first, because the delete that follows
                            // removes the only copy.
                            objUtil.Read_File_ASCII(TrayHelper.LOCALPATH + @"\" + IBCOMMON + @"\", @"ibwincurjobname_" + IDComponent.Utility.Util.StripSpecialChars(IDComponent.Utility.Util.GetCurrentProfilename()) + ".txt", ref optypestring);
                            IDComponent.Utility.Util.Delete(false, TrayHelper.LOCALPATH + @"\" + IBCOMMON + @"\ibwincurjobname_" + IDComponent.Utility.Util.StripSpecialChars(IDComponent.Utility.Util.GetCurrentProfilename()) + ".txt");
                            // Short pause before checking that the delete took effect.
                            Thread.Sleep(100);
                            if (File.Exists(TrayHelper.LOCALPATH + @"\" + IBCOMMON + @"\ibwincurjobname_" + IDComponent.Utility.Util.StripSpecialChars(IDComponent.Utility.Util.GetCurrentProfilename()) + ".txt"))
                                localNotificationCreated = false;
                            else
                                localNotificationCreated = true; ;
                        }
                        catch (Exception objError)
                        {
                            this.objUtil.Write_Trace("Error in DesktopNotifyViewModel.Instance_DesktopNotificationEventRecieved: " + objError.ToString());
                            localNotificationCreated = false; ;
                        }

                        if (localNotificationCreated)
                        {
                            // Prefers the CURRBACC account name and falls back to the profile user
                            // name when it is blank or whitespace.
                            string currentAccount = string.Empty;
                            objUtil.ReadUserProfile(TrayHelper.LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI,
                                       ELMERAIDRIVE, "CURRBACC", ref currentAccount);

                            if (currentAccount.Trim() == "")
                            {
                                currentAccount = strSchUserName;
                            }

                            // An empty job file is treated as a backup operation.
                            if (string.IsNullOrEmpty(optypestring))
                            {
                                optypestring = "Backup";
                            }

                            ShowBackupNotificationScreen(currentAccount, nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, tempFile, optypestring, bQuotaExceededMessage);
                        }
                        localNotificationCreated = true;
                    }
                }
            }
            catch (Exception objError)
            {
                this.objUtil.Write_Trace("Error in DesktopNotifyViewModel.Instance_DesktopNotificationEventRecieved: " + objError.ToString());
            }
        }

        private void ShowBackupNotificationScreen(string strSchUserName, long nTotCnt, long nTotSyncCnt, long nTotErrCnt, long nTotBkdCnt, string strNextTransferTime, string sOpType, bool bQuotaExceededMessage)
        {
        }

        /// <summary>
        /// Guards UpgradeAccount so only one upgrade runs at a time; it is used with TryEnter, not
        /// a blocking wait.
        /// </summary>
        private object lockUpgradeButton = new object();

        private void BackupProgressResponseReceived(object sender, ProgressResponse e)
        {

        }
        #endregion
    }
}
