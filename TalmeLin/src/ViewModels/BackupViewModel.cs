/*
 * Drives the backup screen: it shows the computer name, the chosen backup type, totals, the last
 * backup result, the next scheduled time and live progress, and it starts, pauses, resumes and
 * stops backups. The stored BackupSet profile key decides the backup type; the constructor and
 * most command handlers read it again and map it to display text, while saves write it back
 * together with schedule data and the file/folder list. A successful login sets up the rest: TCP
 * subscriptions, both backup sets, the default schedule, any saved pause state and a 30-second
 * refresh timer. Progress and completion arrive as TCP events, and the ViewModelService singleton
 * shares in-progress flags with other views. The constructor must run on the UI thread, because
 * the captured uiContext is later used to marshal popups, localized text and view events.
 */
using BriveDorMessageBox;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Serialization;
using System.Windows.Input;
using IDComponent;
using GlobalType = IDComponent.Utility.GlobalType;
using MFTEnumeration = IDComponent.MFTEnumeration;
using TalmeLin.Commands;
using TalmeLin.TCP;
using TalmeLin.Utility;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TalmeLin.ViewModelServices;
using Client.Utility;
using Client.ClientEVSOperations;
using TalmeLin.BaseViewModels;
using TCPStructures = IDComponent.TCP;

namespace TalmeLin.ViewModels
{
    /// <summary>
    /// View model for the backup screen. Stored profile keys are the source of truth for which
    /// backup type is chosen; most handlers read them again instead of trusting the view state.
    /// </summary>
    public class BackupViewModel : BaseViewModel
    {

        #region Variables

        /// <summary>
        /// Static, so one delegate is shared by every instance of this view model rather than
        /// belonging to a single screen.
        /// </summary>
        public static EventHandler TreeViewSelectionChanged;
        /// <summary>
        /// Stored values of the BackupSet profile key. Most reads lowercase the stored text before
        /// comparing with these, so "FILE_FOLDER" and "file_folder" both match in those handlers,
        /// and these exact lowercase values are what the save paths write back.
        /// </summary>
        private const string BACKUP_ENTIRE_COMPUTER = "entire_computer";
        private const string BACKUP_FILE_FOLDER = "file_folder";
        /// <summary>
        /// Localized display text for the file/folder choice, filled in the constructor from
        /// BTN_FILEFOLDER; BackupType shows this text, never the stored key, so it cannot be
        /// compared with BACKUP_FILE_FOLDER.
        /// </summary>
        private string FILE_FOLDER_BACKUP;
        /// <summary>
        /// Matched, ignoring case, against the radio-button command parameter in
        /// BackupsetChangeCommandExecute; ENTIRE_COMPUTER_BACKUP1 below holds the localized text
        /// that the screen actually shows.
        /// </summary>
        private const string ENTIRE_COMPUTER_BACKUP = "Entire Computer";
        private string ENTIRE_COMPUTER_BACKUP1;
        /// <summary>
        /// Day list shared by CreateDefaultSchedulerData, which builds the next run date from it,
        /// and Sch_Filldata, which stores it in the schedule record.
        /// </summary>
        private const string mode = "1,2,3,4,5,6,7";

        private bool isbackupInProgress;
        /// <summary>
        /// Starts true, so a progress area shown before the first progress message reads as
        /// "preparing" rather than showing empty numbers.
        /// </summary>
        private bool isPreparingFileList = true;
        private bool isBackupPaused;
        private string backupProgressPercentage;
        private double backupProgressValue;
        private string backupProgressCurrentFile;
        private string backupProgressTimeElapsed;
        private string backupProgressEstimatedTimeLeft;
        private string backupProgressCompletedFiles;
        private string backupProgressRemainingFiles;
        private string entireComputerDrives;
        /// <summary>
        /// Default only; the constructor replaces it right away from the stored key and the admin
        /// check.
        /// </summary>
        private bool isEntireComputerBackup = true;
        private bool isCurrentUserisAdmin;
        private string backuptype;
        /// <summary>
        /// Starts as an empty list, so the Count calls in BackupsetStatsReceived work before any
        /// backup set has been loaded.
        /// </summary>
        private ExtendedList<string> fileFolderBackupset = new ExtendedList<string>();
        private string totalStats;
        private string lastBackupTime;
        private bool isprotected;
        private string computerName;
        private string nextScheduleTime;
        private bool modifyvisible;
        private bool homevisible;
        /// <summary>
        /// Kept in a field so the timer stays reachable; a System.Threading.Timer with no live
        /// reference can be collected and then stops firing.
        /// </summary>
        private System.Threading.Timer nextScheduleTimer;
        private object _obj = new object();
        /// <summary>
        /// True for a real Save click, which then navigates back to the "Default" tab; the login
        /// handler clears it around its own call to SaveBackupsetCommandExecute so that automatic
        /// save does not move the user.
        /// </summary>
        private bool _isSaveButtonCommand = true;
        private IDComponent.Utility.Util objUtil;
        /// <summary>
        /// Profile file and section names looked up from the resource dictionary in the
        /// constructor; together with APPDATA_PATH they build most ReadUserProfile and
        /// WriteUserProfile paths below. IBWINIDRIVEINI sits directly under the common folder,
        /// while IBWINSERVERINI sits in a per-user subfolder of it.
        /// </summary>
        private string IBWINSERVERINI;
        private string IBWINIDRIVEINI;
        private string IBACKUPIDRIVE;
        private string IBCOMMON;
        private string APPDATA_PATH;
        private string EXE_PATH;
        /// <summary>
        /// Readonly names of the schedule data file and the backup-location file, each read from
        /// resources once in the constructor and used by the scheduler helpers.
        /// </summary>
        private readonly string SCHDATAFILE;
        private readonly string BACKUP_LOCATION;
        /// <summary>
        /// Filled from the UserName key of the common profile and passed to GetCompName to look up
        /// the computer name shown on screen.
        /// </summary>
        private string UserName;
        /// <summary>
        /// Field copy of the stored BackupSet value, used by the constructor and
        /// ModifyBackupSetViewModel_OnClickingBack; several command handlers declare a local of the
        /// same name that hides this field.
        /// </summary>
        private string temp_backupset;
        /// <summary>
        /// Set only by StartBackupcmdExecute for a file/folder run, and cleared after the summary
        /// popup, so runs this view did not start end without a summary.
        /// </summary>
        private bool displayBackupSummary;
        /// <summary>
        /// Captured in the constructor and used with Send to run popups, localized lookups and the
        /// folder-view event on the UI thread from TCP and timer callbacks.
        /// </summary>
        private SynchronizationContext uiContext;
        private ViewModelService vmService;
        private bool _backupErrorMessageVisible;
        private string _backupErrorMessage;
        private string tempcompname;
        /// <summary>
        /// Returns the window handle as an int, with 0 when no window with the given title exists;
        /// BackupCompletedMessageReceived depends on that 0 to decide whether to open a new log
        /// window.
        /// </summary>
        [DllImport("User32.dll", SetLastError = false)]
        public static extern int FindWindow(string lpClassName, string lpWindowName);
        /// <summary>
        /// Brings an already open window to the front by its handle; here it raises an existing
        /// "ViewLogs" window.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        static extern bool SetForegroundWindow(int hWnd);
        #endregion Variables

        #region Events
        /// <summary>
        /// Raised after a backup summary when the user picks the log option in the popup and no
        /// "ViewLogs" window is open yet.
        /// </summary>
        public delegate void IsViewLogClick();
        public event IsViewLogClick IsViewLogClickRaised;
        /// <summary>
        /// These static events connect this view model to other views; each is raised with
        /// ?.Invoke, so nothing happens while no view has subscribed.
        /// </summary>
        public static event ModifyBackupSetOpen OnOpenBackupSet;
        public static event SchedulerOpen OnEditSchedOpen;
        public static event ShowBckTree OnCheckingFolderView;
        public static event HideBackTree OnCheckingEntireComputer;
        public static event ShowExcludeTree OnSetExcludeView;
        public static event SaveTreeContents OnSavingTree;
        public static event DeleteSchModel Ondeleteschmodel;
        public static event LoadTree OnLoadTree;
        /// <summary>
        /// The home and modify panels are switched together in
        /// ModifyBackupSetViewModel_OnClickingBack: home on, modify off.
        /// </summary>
        public bool HomeVisibile
        {
            get { return homevisible; }
            set { homevisible = value; RaisePropertyChanged("HomeVisibile"); }
        }
        public bool ModifyVisible
        {
            get { return modifyvisible; }
            set { modifyvisible = value; RaisePropertyChanged("ModifyVisible"); }
        }

        #endregion Events

        #region Properties
        /// <summary>
        /// Setters that compare first raise PropertyChanged only on a real change; the plainer
        /// setters in this class raise it on every assignment, even when the value is the same.
        /// </summary>
        public bool BackupErrorMessageVisible
        {
            get { return _backupErrorMessageVisible; }
            set
            {
                if (_backupErrorMessageVisible != value)
                {
                    _backupErrorMessageVisible = value;
                    RaisePropertyChanged("BackupErrorMessageVisible");
                }
            }
        }
        public string BackupErrorMessage
        {
            get { return _backupErrorMessage; }
            set
            {
                if (_backupErrorMessage != value)
                {
                    _backupErrorMessage = value;
                    RaisePropertyChanged("BackupErrorMessage");
                }
            }
        }
        /// <summary>
        /// Full computer name; ComputerName holds the shortened form that the screen shows.
        /// </summary>
        public string TempCompName
        {
            get { return tempcompname; }
            set { tempcompname = value; RaisePropertyChanged("TempCompName"); }
        }
        /// <summary>
        /// View-level flag only; ViewModelService.Instance.IsBackupInProgress is a separate shared
        /// flag, and the handlers below set the two side by side.
        /// </summary>
        public bool IsBackupInProgress
        {
            get { return isbackupInProgress; }
            set { isbackupInProgress = value; RaisePropertyChanged("IsBackupInProgress"); }
        }
        public bool IsBackupPaused
        {
            get { return isBackupPaused; }
            set { isBackupPaused = value; RaisePropertyChanged("IsBackupPaused"); }
        }
        public bool IsPreparingFileList
        {
            get { return isPreparingFileList; }
            set
            {
                isPreparingFileList = value;
                RaisePropertyChanged("IsPreparingFileList");
            }
        }
        public string BackupProgressPercentage
        {
            get { return backupProgressPercentage; }
            set
            {
                if (backupProgressPercentage != value)
                {
                    backupProgressPercentage = value;
                    RaisePropertyChanged("BackupProgressPercentage");
                }
            }
        }
        /// <summary>
        /// Numeric form of the percentage for the progress bar; FillProgressDetails parses it from
        /// the same text as BackupProgressPercentage, and ResetProgressValues sets it to 0.
        /// </summary>
        public double BackupProgressValue
        {
            get { return backupProgressValue; }
            set
            {
                if (backupProgressValue != value)
                {
                    backupProgressValue = value;
                    RaisePropertyChanged("BackupProgressValue");
                }
            }
        }
        public string BackupProgressCurrentFile
        {
            get { return backupProgressCurrentFile; }
            set
            {
                if (backupProgressCurrentFile != value)
                {
                    backupProgressCurrentFile = value;
                    RaisePropertyChanged("BackupProgressCurrentFile");
                }
            }
        }
        public string BackupProgressTimeElapsed
        {
            get { return backupProgressTimeElapsed; }
            set
            {
                if (backupProgressTimeElapsed != value)
                {
                    backupProgressTimeElapsed = value;
                    RaisePropertyChanged("BackupProgressTimeElapsed");
                }
            }

        }
        public string BackupProgressEstimatedTimeLeft
        {
            get { return backupProgressEstimatedTimeLeft; }
            set
            {
                if (backupProgressEstimatedTimeLeft != value)
                {
                    backupProgressEstimatedTimeLeft = value;
                    RaisePropertyChanged("BackupProgressEstimatedTimeLeft");
                }
            }
        }
        public string BackupProgressCompletedFiles
        {
            get { return backupProgressCompletedFiles; }
            set
            {
                if (backupProgressCompletedFiles != value)
                {
                    backupProgressCompletedFiles = value;
                    RaisePropertyChanged("BackupProgressCompletedFiles");
                }
            }
        }
        public string BackupProgressRemainingFiles
        {
            get { return backupProgressRemainingFiles; }
            set
            {
                if (backupProgressRemainingFiles != value)
                {
                    backupProgressRemainingFiles = value;
                    RaisePropertyChanged("BackupProgressRemainingFiles");
                }
            }
        }
        public string EntireComputerDrives
        {
            get { return entireComputerDrives; }
            set
            {
                if (entireComputerDrives != value)
                {
                    entireComputerDrives = value;
                    RaisePropertyChanged("EntireComputerDrives");
                }
            }
        }
        public bool IsCurrentUserisAdmin
        {
            get { return isCurrentUserisAdmin; }
            set
            {
                isCurrentUserisAdmin = value;
                RaisePropertyChanged("IsCurrentUserisAdmin");
            }
        }
        public bool IsEntireComputerBackup
        {
            get { return isEntireComputerBackup; }
            set
            {
                isEntireComputerBackup = value;
                RaisePropertyChanged("IsEntireComputerBackup");
            }
        }

        /// <summary>
        /// Replacing the whole list raises a change notice; adding or removing items in place does
        /// not pass through this setter and raises nothing here.
        /// </summary>
        public ExtendedList<string> FileFolderBackupSet
        {
            get { return fileFolderBackupset; }
            set
            {
                fileFolderBackupset = value;
                var count = fileFolderBackupset.Count();
                RaisePropertyChanged("FileFolderBackupSet");
            }
        }
        /// <summary>
        /// Holds display text, not the stored key: one of the two localized names, or the
        /// entire-computer name with " [Incremental]" appended during an incremental image backup.
        /// </summary>
        public string BackupType
        {
            get { return backuptype; }
            set
            {
                backuptype = value;                
                RaisePropertyChanged("BackupType");             
            }
        }
        /// <summary>
        /// Text such as "3 files / &lt;size&gt;", "Size: &lt;size&gt;", "0 files / 0 KB" or
        /// "Calculating. . .", set by the statistics handlers below.
        /// </summary>
        public string TotalStats
        {
            get { return totalStats; }
            set
            {
                totalStats = value;
                RaisePropertyChanged("TotalStats");
            }
        }
        public string LastBackupTime
        {
            get { return lastBackupTime; }
            set
            {
                lastBackupTime = value;
                RaisePropertyChanged("LastBackupTime");

            }
        }

        public string NextScheduleTime
        {
            get { return nextScheduleTime; }
            set
            {
                nextScheduleTime = value;
                RaisePropertyChanged("NextScheduleTime");

            }
        }
        /// <summary>
        /// Starts true through CheckProtection; SetLastBackupStatus sets it false only when the
        /// stored last result is "f".
        /// </summary>
        public bool IsProtected
        {
            get { return isprotected; }
            set { isprotected = value; RaisePropertyChanged("IsProtected"); }
        }

        public string ComputerName
        {
            get { return computerName; }
            set { computerName = value; RaisePropertyChanged("ComputerName"); }
        }


        /// <summary>
        /// Every command below is built with a CanExecute that always returns true, so enabling and
        /// disabling buttons is left to the view, not to these commands.
        /// </summary>
        public RelayCommand StopProgressCommand { get; set; }
        public RelayCommand StartBackupcmd { get; set; }
        public RelayCommand ChangeBackupcmd { get; set; }
        public RelayCommand EditCmd { get; set; }
        public RelayCommand PauseCmd { get; set; }
        public RelayCommand BackupsetSelectionChangeCommand { get; set; }
        public RelayCommand BackButtonCommand { get; set; }
        public RelayCommand SaveBackupsetCommand { get; set; }
        public RelayCommand CancelCommand { get; set; }
        public RelayCommand PauseOrResumeBackuProgressCommand { get; set; }


        #endregion Properties

        #region Constructor
        public BackupViewModel()
        {
            // objUtil carries the application, executable and profile paths, and serves most
            // profile reads, writes and trace lines in this class.
            objUtil = new IDComponent.Utility.Util(CurrentUserData.AppPath, CurrentUserData.ExePath, CurrentUserData.ProfileName);
            IBWINSERVERINI = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
            IBWINIDRIVEINI = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
            IBACKUPIDRIVE = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBACKUPIDRIVE");
            IBCOMMON = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBCOMMON");
            APPDATA_PATH = CurrentUserData.AppPath;
            EXE_PATH = CurrentUserData.ExePath;
            this.SCHDATAFILE = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("schDataFile");
            this.BACKUP_LOCATION = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("BackupLocation");
            // The user name must be read first: GetCompName below needs it to look up the computer
            // name.
            objUtil.ReadUserProfile(APPDATA_PATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "UserName", ref UserName);
            this.FILE_FOLDER_BACKUP = LocalizationUtility.GetLocalizedMessage("BTN_FILEFOLDER");
            this.ENTIRE_COMPUTER_BACKUP1 = LocalizationUtility.GetLocalizedMessage("BTN_ENTIRECOMP");
            this.StartBackupcmd = new RelayCommand(o => this.StartBackupcmdExecute(o), o => true);
            this.ChangeBackupcmd = new RelayCommand(o => this.ChangeBackupcmdExecute(o), o => true);
            this.EditCmd = new RelayCommand(o => this.EditCmdExecute(o), o => true);
            BackupsetSelectionChangeCommand = new RelayCommand(o => this.BackupsetChangeCommandExecute(o), o => true);
            this.BackButtonCommand = new RelayCommand(o => this.BackButtonCommandExecute(o), o => true);
            this.SaveBackupsetCommand = new RelayCommand(o => this.SaveBackupsetCommandExecute(o), o => true);
            this.CancelCommand = new RelayCommand(o => CancelCommandExecute(o), o => true);
            this.StopProgressCommand = new RelayCommand(o => StopProgressCommandExecute(o), o => true);
            this.PauseOrResumeBackuProgressCommand = new RelayCommand(o => PauseOrResumeBackupProgressCommandExecute(o), o => true);
            BackupErrorMessageVisible = false;
            BackupErrorMessage = string.Empty;
            TempCompName = objUtil.GetCompName(UserName);
            // Computer names longer than 20 characters are cut to the first 20 and followed by
            // "...".
            if(TempCompName.Length > 20)
            {
                ComputerName = TempCompName.Substring(0, 20) + "...";
            }
            else
            {
                ComputerName = TempCompName;
            }
            NextScheduleTime = GetNextScheduleTime();
            // Sets IsCurrentUserisAdmin, which the backup-type choice just below reads; for
            // non-admins it has already cleared IsEntireComputerBackup as well.
            checkUserisAdmin();
            objUtil.ReadUserProfile(APPDATA_PATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "BackupSet", ref temp_backupset);
            // Users who are not admins are forced to file/folder even when entire-computer is
            // stored; this relies on checkUserisAdmin having run just before.
            if ((!string.IsNullOrEmpty(temp_backupset) && temp_backupset.ToLowerInvariant() == BACKUP_FILE_FOLDER) || (IsCurrentUserisAdmin == false))
            {
                BackupType = FILE_FOLDER_BACKUP;
                IsEntireComputerBackup = false;
            }
            else
            {
                BackupType = ENTIRE_COMPUTER_BACKUP1;
                IsEntireComputerBackup = true;
            }
            // Starts the screen as protected; SetLastBackupStatus, run after login, may turn it
            // off.
            CheckProtection();
            // Drive list shown for an entire-computer backup, such as "C:, D:", or an empty string
            // when the lookup fails.
            EntireComputerDrives = GetEntireComputerDrives();
            // uiContext is captured here, so this constructor must run on the UI thread.
            // GetNextScheduleTime, called earlier in this constructor, uses uiContext while it is
            // still null; the null reference is caught and swallowed there.
            uiContext = SynchronizationContext.Current;
            vmService = ViewModelService.Instance;
            // These three handlers are added once per instance, here, unlike the ones the login
            // handler adds on each successful login.
            vmService.BackupUserChanged += VmService_BackupUserChanged;
            vmService.LoginStatusReceived += VmService_LoginStatusReceived;
            ViewModelService.Instance.BackupVerifyNowEvent += VmService_BackupRestartEvent;
        }
        /// <summary>
        /// Starts the tree load on a thread-pool task and returns at once; the task is not kept, so
        /// the value returned by the OnLoadTree handler is discarded.
        /// </summary>
        public void LoadTreeView()
        {
            var t = Task.Run(() =>
            {
                var p = OnLoadTree?.Invoke();
                return p;
            });
        }
        #endregion Constructor

        #region Methods        
        /// <summary>
        /// async void, as event handlers are; the try also covers the code after the await, so a
        /// failure at any step is written to the trace and ends the rest of the setup.
        /// </summary>
        private async void VmService_LoginStatusReceived(bool status)
        {
            string newDefault = string.Empty, type = string.Empty;

            try
            {
                if (status)
                {
                    objUtil.Write_Trace("Login Success.Create TCP Client for Backup Viemodel");
                    // LoadTreeView starts its own Task.Run, so this await finishes without waiting
                    // for the tree load to complete.
                    await Task.Run(() => LoadTreeView());
                    this.IsBackupInProgress = false;
                    // Besides clearing the progress text, this reads the stored type again and
                    // sets BackupType to match it.
                    this.ResetProgressValues();
                    // Until this runs, progress and completion messages from the service do not
                    // reach this view.
                    this.SubscribeToTCPMessages();
                    this.SetLastBackupStatus();
                    // Loads the file/folder list, falling back to the built-in default set when no
                    // Backupset.xml exists; the entire-computer set is written on the next line.
                    this.LoadReloadBackupset();
                    this.CreateEntireComputerBackupSet();
                    objUtil.ReadUserProfile(APPDATA_PATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "BackupSet", ref type);
                    // Users without admin rights always get the file/folder set, whatever is
                    // stored.
                    if ((!string.IsNullOrEmpty(type) && type.ToLowerInvariant() == BACKUP_FILE_FOLDER)||(IsCurrentUserisAdmin == false))
                    {
                        newDefault = ViewModelUtility.DefaultBackupSetName;
                        BackupType = FILE_FOLDER_BACKUP;
                        IsEntireComputerBackup = false;
                    }
                    else
                    {
                        newDefault = ViewModelUtility.EntireComputerBackupSetName;
                        BackupType = ENTIRE_COMPUTER_BACKUP1;
                    }
                    // Points the default schedule at the set just chosen; the schedule is left
                    // alone when it already names that set.
                    CreateAndUpdateDefaultSchedulerData(newDefault);
                    // The save is run without a button press; clearing _isSaveButtonCommand keeps
                    // it from switching tabs, and the flag is set back right after.
                    this._isSaveButtonCommand = false;
                    this.SaveBackupsetCommandExecute(null);
                    this._isSaveButtonCommand = true;
                    // Fills TotalStats from stored statistics, or "Calculating. . ." when none are
                    // stored yet or they cannot be read.
                    ReadTotalStatistics();
                    // These handlers are added on every successful login, so logging in more than
                    // once adds them again and each event then runs its handler more than once.
                    ViewModelService.Instance.SchedulerChanged += Instance_SchedulerChanged;
                    ViewModelService.Instance.ExcludelistchangedBackupRestartEvent += VmService_ExcludelistchangedBackupRestartEvent;
                    ViewModelService.Instance.BackupTabOnFocus += VmService_BackupTabOnFocus;
                    ViewModelService.Instance.ComputerNameChanged += Instance_ComputerNameChanged;
                    // Starts the 30-second refresh of the next scheduled time; because it is
                    // called here, the refresh begins only after a successful login.
                    this.StartNextScheduleTimer();
                    string pausedFlag = string.Empty;
                    string pausedFlag2 = string.Empty;
                    // The manual-pause flag lives in the per-user server profile and the
                    // scheduled-pause flag in the common profile; only the exact value "1" counts
                    // as paused.
                    objUtil.ReadUserProfile(APPDATA_PATH + IBCOMMON + @"\" + CurrentUserData.Username +  @"\", IBWINSERVERINI, IBACKUPIDRIVE, "PAUSEBACKUP", ref pausedFlag);
                    objUtil.ReadUserProfile(APPDATA_PATH + IBCOMMON + @"\", IBWINIDRIVEINI, IBACKUPIDRIVE, "PAUSEBACKUP_SCH", ref pausedFlag2);
                    // A pause flag left by an earlier session means a backup was paused. The view
                    // comes back up paused and tells the service, once for the manual pause and
                    // once for the scheduled one.
                    if (pausedFlag == "1")
                    {
                        IsBackupPaused = true;
                        IsBackupInProgress = true;
                        // The field is set directly here, so no change notification is raised for
                        // IsPreparingFileList.
                        isPreparingFileList = true;
                        ViewModelService.Instance.IsBackupInProgress = true;                     
                        TCPStructures.TCPClientWrapper.Instance.SendMessage(new TCPStructures.TCPCommand(TCPStructures.Commands.TASK_PAUSED, CurrentUserData.Username.ToLowerInvariant()));
                    }
                    if(pausedFlag2=="1")
                    {
                        IsBackupPaused = true;
                        IsBackupInProgress = true;
                        isPreparingFileList = true;
                        ViewModelService.Instance.IsBackupInProgress = true;
                        TCPStructures.TCPClientWrapper.Instance.SendMessage(new TCPStructures.TCPCommand(TCPStructures.Commands.TASK_PAUSED_SCH, CurrentUserData.Username.ToLowerInvariant()));
                    }
                }
                else
                {
                    // A failed login leaves subscriptions, backup sets, schedule and timer
                    // untouched; only the trace line is written.
                    objUtil.Write_Trace("Login Failed.Hence,Not creating TCP Client.");
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in BackupViewModel.VmService_LoginStatusReceived: " + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Runs the same shortening as the constructor: a 25-character name becomes its first 20
        /// characters plus "...", 23 in all, while a name of 20 characters or fewer is shown
        /// unchanged.
        /// </summary>
        private void Instance_ComputerNameChanged()
        {
            try
            {
                TempCompName = objUtil.GetCompName(UserName);
                if(TempCompName.Length > 20)
                {
                    ComputerName = TempCompName.Substring(0, 20) + "...";
                }
                else
                {
                    ComputerName = TempCompName;
                }
            }
            catch(Exception ex)
            {
                objUtil.Write_Trace("Error in BackupViewModel.Computername changed: " + ex.Message.ToString());
            }
        }

        private void VmService_ExcludelistchangedBackupRestartEvent()
        {
            if (this.IsBackupInProgress)
            {
                // "101" is stored as the abort reason. The in-progress flags are then set back on,
                // so the screen keeps showing a preparing backup while it restarts.
                this.StopBackup("101");
                this.IsBackupInProgress = true;
                this.IsPreparingFileList = true;
            }
        }
        /// <summary>
        /// Both steps run together so NextScheduleTime reflects the schedule just written;
        /// CreateDefaultSchedulerData traces its own failures, so the time is still refreshed when
        /// the schedule could not be written.
        /// </summary>
        private void CreateAndUpdateDefaultSchedulerData(string backupsetName)
        {
            try
            {
                this.CreateDefaultSchedulerData(backupsetName);
                this.NextScheduleTime = this.GetNextScheduleTime();
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in creating default scheduler data for backupset : " + backupsetName + " : " + ex.Message);
            }
        }


        /// <summary>
        /// Runs when the backup tab gains focus and resyncs only the radio state from the stored
        /// key; an empty or unknown value selects entire computer, and BackupType is left as it
        /// was.
        /// </summary>
        private void VmService_BackupTabOnFocus()
        {
            try
            {
                string backupsetType = string.Empty;
                objUtil.ReadUserProfile(APPDATA_PATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "BackupSet", ref backupsetType);
                if (!string.IsNullOrEmpty(backupsetType) && backupsetType.ToLowerInvariant() == BACKUP_FILE_FOLDER)
                {
                    this.IsEntireComputerBackup = false;
                }
                else
                {
                    this.IsEntireComputerBackup = true;
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in BackupViewModel.CancelCommandExecute: " + ex.Message.ToString());
            }
        }

        private void VmService_BackupUserChanged()
        {
            try
            {
                IsBackupInProgress = false;
                objUtil.Write_Trace("Stopping backup for previous user as user changed");
                // The view flag is cleared first, but StopBackup acts on the shared service flag;
                // the stored type is then set back to entire computer for the next user.
                StopBackup();                
                objUtil.WriteUserProfile(APPDATA_PATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "BackupSet", BACKUP_ENTIRE_COMPUTER);
            }
            catch (Exception ex)
            {
                 // The progress text is still cleared when the stop or the profile write fails.
                 objUtil.Write_Trace("Exception in stopping backup " + ex.Message);
                 this.ResetProgressValues();
            }
        }
        /// <summary>
        /// Handles the verify-now request: it may end a running online backup after asking the
        /// user, then asks the service to rescan the default file/folder set.
        /// </summary>
        void VmService_BackupRestartEvent()
        {
            if (this.IsBackupInProgress)
            {
                var currentJobInprogress = string.Empty;
                // BACKUPTYPE names the kind of job running now; this path is built from the
                // literal folder name "IBCOMMON" and the ClientConstants names rather than from
                // the fields.
                objUtil.ReadUserProfile(APPDATA_PATH + @"IBCOMMON\" + CurrentUserData.Username +  @"\", ClientConstants.IBWINSERVERINI, ClientConstants.IBACKUPIDRIVE, @"BACKUPTYPE", ref currentJobInprogress);
                // The restart prompt appears only while an online manual or scheduled backup is
                // running; other running types fall straight through to the content update.
                if (currentJobInprogress == "ONLINE_INT" || currentJobInprogress == "ONLINE_SCH")
                {
                    var actionResult = BriveDorMessageBoxForm.Show("Backup is in Progress. Click on 'Ok' if you wish to restart the ongoing backup. Click 'Cancel' otherwise.",
                                        PopupType.InfoOKAndCancel,
                                        WindowType.Modal);
                    if (actionResult)
                    {
                        // Payload of the kill request: an XML element carrying the user name and
                        // the optype "backup".
                        string jsonString = string.Format("<item username=\"{0}\" optype=\"{1}\"/>", CurrentUserData.Username, "backup");
                        // The running backup is ended by a kill request, and after a one-second
                        // pause the stop is recorded with reason "98".
                        TCPStructures.ApplicationCommand commandObj = new TCPStructures.ApplicationCommand("MAINUI", TCPStructures.ApplicationCommands.KILL_APP, jsonString, Process.GetCurrentProcess().Id, "Default BackupSet_" + Environment.UserName);
                        TalmeLin.TCP.TCPClientOperations.Instance.SendMessage(commandObj);
                        System.Threading.Thread.Sleep(1000);
                        StopBackup("98");                            
                    }
                    else
                    {
                        // Declining leaves the running backup alone and sends no content update,
                        // so the verify flag below stays unchanged.
                        return;
                    }
                }
            }
            else
            {
                var createBackup = BriveDorMessageBoxForm.Show("Your file/folder backupset will be scanned and the files in the backupset will be updated for backup.",
                PopupType.Information,
                WindowType.Modal);
                if (!createBackup)
                {
                    // A false result from the scan notice ends the handler here too, with nothing
                    // sent to the service.
                    return;
                }
            }
            List<string> backupSetContent = new List<string>();
            // The set name is built from the profile name with special characters stripped, e.g. a
            // profile "Work" gives "Default BackupSet_Work"; the same stripped name goes into
            // ProfileName of the message.
            string profileName = IDComponent.Utility.Util.StripSpecialChars(IDComponent.Utility.Util.GetCurrentProfilename());
            string backupSetName = "Default BackupSet_" + profileName;
            objUtil.GetBackupSetContent(backupSetName, CurrentUserData.Username, ref backupSetContent);
            // The service is told that the default set's content changed, which makes it scan and
            // update the set for backup.
            TalmeLin.TCP.TCPClientOperations.Instance.SendMessage(new TCPStructures.BackupSetContentChanged(CurrentUserData.Username, backupSetName, false, MFTEnumeration.BackupSetChangeType.CONTENT_UPDATED, backupSetContent, string.Empty, MFTEnumeration.EnumRequestSource.CONSOLE) { ProfileName = profileName });
            // Set only after the content message has been sent; both early returns above leave it
            // unchanged.
            ViewModelService.Instance.IsVerifyBackupRestartDone = true;
        }

        /// <summary>
        /// Failures are swallowed, so a schedule change that cannot be read leaves the old time on
        /// screen.
        /// </summary>
        private void Instance_SchedulerChanged()
        {
            try
            {
                this.NextScheduleTime = this.GetNextScheduleTime();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles the end of every run reported over TCP, successful or not: progress is cleared
        /// first, an optional summary popup follows, then the shared flags, next scheduled time and
        /// last status are refreshed.
        /// </summary>
        private void BackupCompletedMessageReceived(object sender, TCPStructures.BackupRestoreResult backupRestoreResult)
        {
            try
            {
                // Clearing progress also re-reads the stored type, which drops any "
                // [Incremental]" suffix from BackupType.
                ResetProgressValues();
                IsBackupInProgress = false;

                // The summary popup appears only for a successful run that this view started as a
                // file/folder backup (displayBackupSummary); the flag is cleared once the popup
                // has been shown.
                if (backupRestoreResult.Result && displayBackupSummary)
                {
                    // The session file named in the result is resolved under the current profile;
                    // a missing file skips the popup but not the cleanup after it.
                    string sessionFile = ViewModelUtility.IdComponentUtility.GetBackupSessionFilePath(CurrentUserData.AppPath, CurrentUserData.ProfileName, backupRestoreResult.SessionFile);
                    if (File.Exists(sessionFile))
                    {
                        var backupSummary = IDComponent.Log.LogManager.Instance.GetLogSummarySection(sessionFile);
                        // The summary is cleaned in steps: square brackets removed, the text
                        // passed through StripNull, then leading and trailing CR, LF and NUL
                        // trimmed, so "[Files: 3]\r\n" becomes "Files: 3".
                        backupSummary = backupSummary.Replace("[", string.Empty).Replace("]", string.Empty);
                        backupSummary = IDComponent.Utility.Util.StripNull(backupSummary, true);
                        backupSummary = backupSummary.Trim(new char[] { '\r', '\n', '\0' });
                        // Any text from "note:" onward is removed from the summary. A "note:" at
                        // position 0 is kept, because only positions above 0 are cut.
                        if ((backupSummary.ToLowerInvariant().Contains("update retained")) || (backupSummary.ToLowerInvariant().Contains("note:")))
                        {
                            int position = backupSummary.ToLowerInvariant().IndexOf("note:");
                            if (position > 0)
                            {
                                backupSummary = backupSummary.Remove(position);
                            }
                        }
                        if (!string.IsNullOrEmpty(backupSummary))
                        {
                            if (backupRestoreResult.Result)
                            {
                                BriveDorMessageBox.PopupResult viewLogResult = BriveDorMessageBox.PopupResult.None;
                                // The popup must be created on the UI thread; Send blocks until
                                // the user closes it, so viewLogResult is set before it is read.
                                uiContext.Send((x) =>
                                {
                                    viewLogResult = BriveDorMessageBoxForm.ShowRestoreSummary(backupSummary,
                                                                                            PopupType.Success,
                                                                                            WindowType.Modal,
                                                                                            true);
                                }, null);
                                // Only CustomOption1 leads to the log window; any other popup
                                // result skips this block.
                                if (viewLogResult == PopupResult.CustomOption1)
                                {
                                    // When a "ViewLogs" window is already open, it is brought to
                                    // the front instead of opening a second one.
                                    int handle = FindWindow(null, "ViewLogs");
                                    if (handle != 0)
                                    {
                                        SetForegroundWindow(handle);
                                    }
                                    else
                                    {
                                        this.IsViewLogClickRaised?.Invoke();
                                    }
                                }
                                // Cleared only when a non-empty summary was shown; a missing
                                // session file or an empty summary leaves it set until a later
                                // completion shows one.
                                displayBackupSummary = false;
                            }
                        }
                    }
                }
                // The shared in-progress flags are cleared for every completed run.
                ViewModelService.Instance.OnGoingBackupProcess = string.Empty;
                ViewModelService.Instance.IsBackupInProgress = false;
                // After any completion, the next scheduled time and the last backup status are
                // read again from disk.
                this.NextScheduleTime = this.GetNextScheduleTime();
                this.SetLastBackupStatus();
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in BackupViewModel.BackupCompletedMessageReceived: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Any progress message marks both flags busy, so a run reported by the service shows as
        /// running here even when this view did not start it.
        /// </summary>
        private void BackupProgressResponseReceived(object sender, TCPStructures.ProgressResponse e)
        {
            try
            {
                this.IsBackupInProgress = true;
                ViewModelService.Instance.IsBackupInProgress = true;
                this.ParseProgressMessage(e);
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in BackupViewModel.BackupProgressResponseReceived: " + ex.Message.ToString());
            }
        }

        private void BackupsetStatsReceived(object sender, TCPStructures.BackupEnumerationStats e)
        {
            try
            {
                // A file count below 1 always shows zero. Otherwise the totals update only when
                // the local set is not empty and the stats are for the default file/folder set.
                if (e.FileCount < 1)
                {
                    this.TotalStats = "0 files / 0 KB";
                }
                else if (e.FileCount > 0 && this.FileFolderBackupSet.Count() > 0)
                {
                    // Stats for any set other than the default leave TotalStats unchanged, and so
                    // do positive counts that arrive while the local file/folder list is still
                    // empty.
                    string backupsetSize = IDComponent.Utility.Util.FormatSize(e.FileSize);
                    if (e.Contents == ViewModelUtility.DefaultBackupSetName)
                    {
                        // Only dedup servers show a file count; other servers show the size alone.
                        if (IDComponent.Utility.UtilDedup.Instance.IsDedupServer)
                        {
                            this.TotalStats = e.FileCount + (e.FileCount == 1 ? " file / " : " files / ") + backupsetSize;
                        }
                        else
                        {
                            this.TotalStats = "Size: " + IDComponent.Utility.Util.FormatSize(e.FileSize);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in BackupViewModel.BackupsetStatsReceived: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Subscribed in SubscribeToTCPMessages; its body is empty, so enumeration stats have no
        /// effect on this view.
        /// </summary>
        private void EnumerationStatsReceived(object sender, UpdateStatsToMainUIEventArgs e)
        {
        }

        private void ModifyBackupSetViewModel_OnClickingBack()
        {
            try
            {
                objUtil.ReadUserProfile(APPDATA_PATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "BackupSet", ref temp_backupset);
                // This matches only the exact uppercase "FILE_FOLDER", unlike the other reads,
                // which compare in lowercase with "file_folder".
                if (temp_backupset == "FILE_FOLDER")
                {
                    BackupType = FILE_FOLDER_BACKUP;
                }
                else
                {
                    BackupType = ENTIRE_COMPUTER_BACKUP1;
                }
                // Returns from the modify screen to the home panel.
                this.HomeVisibile = true;
                this.ModifyVisible = false;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in BackupViewModel.ModifyBackupSetViewModel_OnClickingBack: " + ex.Message.ToString());
            }
        }
        #endregion Methods

        #region RelayCommands
        private void StartBackupcmdExecute(object obj)
        {
            try
            {
                // The service check comes before any state change, so a stopped service leaves the
                // screen idle with only the error popup shown.
                if (IDComponent.Utility.Util.IsServiceStopped())
                {
                    BriveDorMessageBoxForm.ShowServiceStopmessage(BriveDorMessageBox.PopupType.Error, BriveDorMessageBox.WindowType.Modal);
                    return;
                }
                // Flags are raised before the profile read, so the screen switches to "preparing"
                // at once.
                this.IsBackupInProgress = true;
                this.IsPreparingFileList = true;
                string temp_backupset = string.Empty;
                objUtil.ReadUserProfile(APPDATA_PATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "BackupSet", ref temp_backupset);
                // temp_backupset is assumed not to be null here; ReadUserProfile is expected to
                // leave it as the empty string it starts as.
                if (temp_backupset.ToLowerInvariant() == BACKUP_ENTIRE_COMPUTER)
                {

                    BackupType = ENTIRE_COMPUTER_BACKUP1;
                }
                else
                {
                    BackupType = FILE_FOLDER_BACKUP;
                }
                objUtil.Write_Trace("Starting Immediate backup for: " + BackupType);
                // OnGoingBackupProcess holds the display text, such as the localized file/folder
                // name, on the shared service object.
                ViewModelService.Instance.OnGoingBackupProcess = BackupType;
                ViewModelService.Instance.IsBackupInProgress = true;
                // Only file/folder backups are started from this view. For entire computer, the
                // flags are set but nothing is launched here.
                if (!string.IsNullOrEmpty(temp_backupset) && temp_backupset.ToLowerInvariant() != BACKUP_ENTIRE_COMPUTER)
                {
                    displayBackupSummary = true;
                    objUtil.Write_Trace(string.Format("Display Backup Summary :{0}", displayBackupSummary));
                    this.StartFileFolderBackup();
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in BackupViewModel.StartBackupcmdExecute: " + ex.Message.ToString());
            }
        }
        private void ChangeBackupcmdExecute(object obj)
        {
            try
            {
                // The modify view is opened first; the radio state and, for file/folder, the list
                // are then synced from the stored key.
                OnOpenBackupSet?.Invoke();
                string temp_backupset = string.Empty;
                objUtil.ReadUserProfile(APPDATA_PATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "BackupSet", ref temp_backupset);
                // && binds tighter than ||, so this is true either for a stored file/folder type
                // or for any non-admin user.
                if (!string.IsNullOrEmpty(temp_backupset) && temp_backupset.ToLowerInvariant() == BACKUP_FILE_FOLDER || (IsCurrentUserisAdmin == false))
                {
                    IsEntireComputerBackup = false;
                    LoadReloadBackupset();
                }
                else
                {
                    IsEntireComputerBackup = true;
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in BackupViewModel.ChangeBackupcmdExecute: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Opening the schedule editor is left to whichever view subscribed to OnEditSchedOpen.
        /// </summary>
        private void EditCmdExecute(object obj)
        {
            OnEditSchedOpen?.Invoke();
        }
        private void BackupsetChangeCommandExecute(object o)
        {
            try
            {
                var option = o as string;
                // The command parameter must be a string; null throws and is caught. The
                // comparison ignores case.
                this.IsEntireComputerBackup = option.ToLowerInvariant() == ENTIRE_COMPUTER_BACKUP.ToLowerInvariant();
                objUtil.Write_Trace("Radio button selection changed .IsEntireComputerBackup :" + IsEntireComputerBackup.ToString());
                // Choosing file/folder reloads the list from disk and raises the folder-view
                // event; choosing entire computer only changes the flag, and nothing is saved
                // until the save command runs.
                if (!this.IsEntireComputerBackup)
                {
                    this.LoadReloadBackupset();
                    objUtil.GetBackupsetFilename(ViewModelUtility.DefaultBackupSetName, CurrentUserData.Username, false);
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in BackupViewModel.BackupsetChangeCommandExecute: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Back drops any unsaved radio choice by resyncing both BackupType and the radio state
        /// from the stored key before leaving for the "Default" tab.
        /// </summary>
        private void BackButtonCommandExecute(object o)
        {
            try
            {
                string temp_backupset = string.Empty;
                objUtil.ReadUserProfile(APPDATA_PATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "BackupSet", ref temp_backupset);
                if (!string.IsNullOrEmpty(temp_backupset) && temp_backupset.ToLowerInvariant() == BACKUP_FILE_FOLDER)
                {
                    BackupType = FILE_FOLDER_BACKUP;
                    this.IsEntireComputerBackup = false;
                }
                else
                {
                    BackupType = ENTIRE_COMPUTER_BACKUP1;
                    this.IsEntireComputerBackup = true;
                }
                ViewModelService.Instance.GoToPreviousTab("Default");
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in BackupViewModel.BackButtonCommandExecute: " + ex.Message.ToString());
            }
        }

        private void SaveBackupsetCommandExecute(object o)
        {
            try
            {
                string temp_backupset = string.Empty;
                objUtil.ReadUserProfile(APPDATA_PATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "BackupSet", ref temp_backupset);
                // Saving goes by the radio state, not by BackupType; temp_backupset holds the
                // previously stored type so a switch between types can be detected.
                if (this.IsEntireComputerBackup)
                {
                    // The stored schedule files are cleared only when the backup type really
                    // changes, and only when both files exist.
                    if (temp_backupset != "" && temp_backupset.ToLowerInvariant() == BACKUP_FILE_FOLDER)
                    {
                        if (IDComponent.Utility.Util.FileExists(CurrentUserData.AppPath + @"\IBCOMMON\schedule.xml") && IDComponent.Utility.Util.FileExists(CurrentUserData.AppPath + @"\IBCOMMON\schedule.json"))
                        {
                            File.WriteAllText(CurrentUserData.AppPath + @"\IBCOMMON\schedule.xml", "");
                            File.WriteAllText(CurrentUserData.AppPath + @"\IBCOMMON\schedule.json", "");
                            Ondeleteschmodel?.Invoke();
                        }
                    }
                    // Written after any schedule cleanup, so on this branch the stored type always
                    // ends as entire computer.
                    objUtil.WriteUserProfile(APPDATA_PATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "BackupSet", BACKUP_ENTIRE_COMPUTER);
                    BackupType = ENTIRE_COMPUTER_BACKUP1;
                }
                else
                {
                    // An empty stored value counts as a switch, so a first save of a file/folder
                    // set also clears the schedule files when both exist.
                    if ((temp_backupset == "") || (temp_backupset.ToLowerInvariant() == BACKUP_ENTIRE_COMPUTER))
                    {
                        if (IDComponent.Utility.Util.FileExists(CurrentUserData.AppPath + @"\IBCOMMON\schedule.xml") && IDComponent.Utility.Util.FileExists(CurrentUserData.AppPath + @"\IBCOMMON\schedule.json"))
                        {
                            File.WriteAllText(CurrentUserData.AppPath + @"\IBCOMMON\schedule.xml", "");
                            File.WriteAllText(CurrentUserData.AppPath + @"\IBCOMMON\schedule.json", "");
                            Ondeleteschmodel?.Invoke();
                        }
                    }
                    string backupsettype = string.Empty;
                    backupsettype = BACKUP_FILE_FOLDER;
                    this.BackupType = FILE_FOLDER_BACKUP;
                    objUtil.WriteUserProfile(APPDATA_PATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "BackupSet", backupsettype);                    
					// Writes the list and tells the service the default set changed; this happens
					// on every file/folder save, with or without a type switch.
					WriteBackupSetToXml(FileFolderBackupSet);
                }
                // The default schedule is always linked to the set chosen now, so
                // CreateDefaultSchedulerData rebuilds it if it named the other set.
                string backupsetName = this.IsEntireComputerBackup ? ViewModelUtility.EntireComputerBackupSetName : ViewModelUtility.DefaultBackupSetName;
                CreateAndUpdateDefaultSchedulerData(backupsetName);
                // False only while the login handler runs this save, so that automatic save stays
                // on the current tab.
                if (this._isSaveButtonCommand)
                {
                    ViewModelService.Instance.GoToPreviousTab("Default");
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in BackupViewModel.SaveBackupsetCommandExecute: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Cancel behaves like Back: the stored type wins over any unsaved choice.
        /// </summary>
        private void CancelCommandExecute(object o)
        {
            try
            {
                string temp_backupset = string.Empty;
                objUtil.ReadUserProfile(APPDATA_PATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "BackupSet", ref temp_backupset);
                if (!string.IsNullOrEmpty(temp_backupset) && temp_backupset.ToLowerInvariant() == BACKUP_FILE_FOLDER)
                {
                    BackupType = FILE_FOLDER_BACKUP;
                    this.IsEntireComputerBackup = false;
                }
                else
                {
                    BackupType = ENTIRE_COMPUTER_BACKUP1;
                    this.IsEntireComputerBackup = true;
                }
                ViewModelService.Instance.GoToPreviousTab("Default");
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in BackupViewModel.CancelCommandExecute: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// The view flag is cleared here, but no abort reason is written, because this overload of
        /// StopBackup skips that step.
        /// </summary>
        private void StopProgressCommandExecute(object o)
        {
            this.IsBackupInProgress = false;
            this.StopBackup();
        }

        private void PauseOrResumeBackupProgressCommandExecute(object o)
        {
            try
            {
                // The pause state flips first, and the matching pause or resume files are then
                // written for whichever run is active.
                this.IsBackupPaused = !this.IsBackupPaused;
                if (this.IsBackupPaused)
                {
                    ViewModelUtility.IdComponentUtility.UpdateFilesForPauseBackup(CurrentUserData.AppPath, IsSchBackupRunning);
                }
                else
                {
                    ViewModelUtility.IdComponentUtility.UpdateFilesForResumeBackup(CurrentUserData.AppPath, IsSchBackupRunning);
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in BackupViewModel.PauseOrResumeBackupProgressCommandExecute: " + ex.Message.ToString());
            }
        }

        #endregion RelayCommands

        #region User created functions

        /// <summary>
        /// Admin rights are checked for the Windows account name in lowercase. If the check throws,
        /// IsCurrentUserisAdmin keeps its previous value, which during the constructor is false, so
        /// the user is treated as a non-admin and gets file/folder.
        /// </summary>
        private void checkUserisAdmin()
        {
            try
            {
                IDComponent.Permission.PermissionInfo permInfo = new IDComponent.Permission.PermissionInfo(Environment.UserName.ToLower());
                if (permInfo.HasAdminRights())
                {
                    IsCurrentUserisAdmin = true;
                }
                else
                {
                    IsCurrentUserisAdmin = false;
                    // Non-admins lose the entire-computer option right here.
                    IsEntireComputerBackup = false;
                }
            }
            catch (Exception e)
            {
                Log(e.Message, "checkUserisAdmin");
            }
        }

        /// <summary>
        /// Builds a daily schedule for the given set and writes it; when the stored schedule
        /// already names that set nothing is done, and when it names another set its file is
        /// deleted and a fresh record is built.
        /// </summary>
        public void CreateDefaultSchedulerData(string backupsetName)
        {
            string data1 = string.Empty;
            try
            {
                string NextSch;

                //if backup set name is same for the default backupset , consider no need to change
                if ((File.Exists(APPDATA_PATH + @IBCOMMON + @"\" + SCHDATAFILE)) && (objUtil.Read_File(APPDATA_PATH + @IBCOMMON + @"\", SCHDATAFILE, ref data1)) && (data1.Length > 10) && (data1.ToLowerInvariant().Contains("bksetname=")))
                {
                    // Names compare in lowercase, so "default backupset" on disk matches "Default
                    // BackupSet"; the length check above skips stored files of 10 characters or
                    // fewer.
                    if ((objUtil.CustomXMLReadTagValue(data1, "bksetname").ToLowerInvariant()) == (backupsetName.ToLowerInvariant()))
                    {
                        return;
                    }
                    else
                    {
                        File.Delete(APPDATA_PATH + @IBCOMMON + @"\" + SCHDATAFILE);
                    }
                }
                // Two SchUtil objects are used: the one on the executable path builds the date and
                // the record number, the one on the app-data path supplies the recommended time.
                IDComponent.Scheduler.SchUtil objSchUtil = new IDComponent.Scheduler.SchUtil(EXE_PATH);
                IDComponent.Scheduler.SchUtil schUtilObj = new IDComponent.Scheduler.SchUtil(APPDATA_PATH);
                System.DateTime dtRecommended = schUtilObj.RecommendedTimeDefault();
                // mode lists days 1 to 7, so the default schedule runs every day at the
                // recommended time.
                NextSch = objSchUtil.pSch_Build_Date(mode, DateTime.Now, dtRecommended);

                GlobalType.Scheduledval schstruct;
                schstruct = new GlobalType.Scheduledval();
                // The new record number comes from the common folder and is stored as a string;
                // Sch_Filldata falls back to "1" only when it is empty.
                schstruct.recordno = objSchUtil.GetNewSchRecordNo(IBCOMMON).ToString();
                // A failure inside Sch_Filldata is traced there, so WriteSchdulerData still runs
                // with whatever fields were filled before it.
                this.Sch_Filldata(NextSch, ref schstruct, backupsetName);
                this.WriteSchdulerData(schstruct);
                ObjUtil.Write_Trace("Default scheduled data created");
            }
            catch (Exception e1)
            {
                ObjUtil.Write_Trace("CreateDefaultSchedulerData: " + e1.Message);
            }
        }

        /// <summary>
        /// Fills the schedule record: user, set name, mail and cutoff defaults, next and actual
        /// times, days, mirroring and destination, encryption option, portable drive and profile
        /// user.
        /// </summary>
        private void Sch_Filldata(string NextSch, ref GlobalType.Scheduledval schstruct, string backupSetName)
        {
            string data = string.Empty;
            string result = string.Empty;
            try
            {
                // A missing record number falls back to "1".
                schstruct.recordno = (string.IsNullOrEmpty(schstruct.recordno)) ? "1" : schstruct.recordno;
                schstruct.username = CurrentUserData.Username;

                if (((schstruct.BackupsetName) == "") || ((schstruct.BackupsetName) == null)) { schstruct.BackupsetName = backupSetName; }
                // Mail notification is off with no recipient, and no cutoff time is set.
                schstruct.Mailto = "";
                schstruct.mailnoti = "0";
                schstruct.CuttOffTime = "";
                // When no next time was built, "now" is written in the same "MM-dd-yyyy H:mm:ss"
                // format that GetNextScheduleTime parses.
                string nextSchTime = (NextSch == "") ? System.DateTime.Now.ToString("MM-dd-yyyy H:mm:ss") : NextSch;
                try { schstruct.Nexttransfer = nextSchTime; }
                catch (Exception ex) { objUtil.Write_Trace("Sch_Filldata nextSchTime: " + nextSchTime + ": " + ex.Message); }
                // "1,2,3,4,5,6,7" is stored with the commas removed, giving "1234567".
                schstruct.ScheduledForDay = (mode.Replace(",", ""));
                // Actualtransfer uses the current culture's default date format, unlike the fixed
                // "MM-dd-yyyy H:mm:ss" format used for Nexttransfer.
                schstruct.Actualtransfer = System.DateTime.Now.ToString();
                objUtil.ReadUserProfile(APPDATA_PATH + IBCOMMON + @"\" + CurrentUserData.Username + @"\", IBWINSERVERINI, IBACKUPIDRIVE, "MIRROR", ref data);
                var bksTypeValType = objUtil.GetBackupsetType(schstruct.BackupsetName, CurrentUserData.Username);
                // Only a MIRROR value of exactly "0" turns mirroring off, and only for sets that
                // are not DESTINATION and whose name does not end in "[local]". Every other case
                // mirrors to "/".
                if (data == "0")
                {
                    if (bksTypeValType != IDComponent.Utility.BackupSetType.DESTINATION && !(schstruct.BackupsetName.ToLowerInvariant().EndsWith("[local]")))
                    {
                        schstruct.Mirroring = "0";
                        string s = "";
                        objUtil.Read_File_Line(APPDATA_PATH + IBCOMMON + @"\" + CurrentUserData.Username + @"\", BACKUP_LOCATION, ref s);
                        // When the backup-location file is empty, the destination becomes
                        // "//<computer name>//".
                        if (s != "")
                        {
                            schstruct.destination = s;
                        }
                        else
                        {
                            schstruct.destination = "//" + ObjUtil.GetCompName(CurrentUserData.Username) + "//";
                        }
                    }
                    else
                    {
                        schstruct.Mirroring = "1";
                        schstruct.destination = "/";
                    }
                }
                else
                {
                    schstruct.Mirroring = "1";
                    schstruct.destination = "/";
                }
                // The encryption option is always written as "0" for this schedule record.
                schstruct.EncOption = "0";

                result = string.Empty;
                // PortableDrive is copied with whitespace trimmed; an empty or missing value
                // stores an empty drive.
                objUtil.ReadUserProfile(APPDATA_PATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "PortableDrive", ref result);
                if (!string.IsNullOrEmpty(result))
                {
                    schstruct.Drive = result.Trim();
                }
                else
                {
                    schstruct.Drive = "";
                }
                schstruct.ProfileUser = IDComponent.Utility.Util.CurrentUser(APPDATA_PATH);

            }
            catch (Exception e)
            {
                string estr1 = e.Message;
                objUtil.Write_Trace("Sch_Filldata(string)  " + estr1);
            }
        }

        /// <summary>
        /// Writes the record for its own user through SchBackup; on failure, the next and actual
        /// transfer times are appended to the trace line.
        /// </summary>
        private void WriteSchdulerData(GlobalType.Scheduledval wizsch)
        {
            IDComponent.Scheduler.SchBackup SchOpObj = new IDComponent.Scheduler.SchBackup(APPDATA_PATH, EXE_PATH);
            try
            {
                SchOpObj.WriteSchData(wizsch, wizsch.username, false, false, false);
            }
            catch (Exception e)
            {
                string estr1 = e.Message;
                estr1 = estr1 + "        Nexttransfer= " + wizsch.Nexttransfer + "        Actualtransfer= " + wizsch.Actualtransfer;
                objUtil.Write_Trace("WriteSchData  " + estr1);
            }
        }

        /// <summary>
        /// Used when something changes under a running backup: the exclude-list handler passes
        /// "101" and the verify-now handler passes "98".
        /// </summary>
        public void StopBackup(string abortValue)
        {
            GlobalOperation GlobalObj = new GlobalOperation();
            // The abort reason is written only while the service-level flag shows a backup
            // running; otherwise nothing is stopped.
            if (ViewModelService.Instance.IsBackupInProgress)
            {
                // Scheduled and manual backups each keep their own abort-reason key, so the
                // service can tell which run was stopped.
                if (ViewModelService.Instance.IsSchedulerBackupInProgress)
                {
                    objUtil.WriteUserProfile(GlobalObj.sAppPath + @"IBCOMMON\", ClientConstants.IBWINIDRIVEINI, ClientConstants.IBACKUPIDRIVE, @"ABORT_REASON_sch", abortValue);
                }
                else
                {
                    objUtil.WriteUserProfile(GlobalObj.sAppPath + @"IBCOMMON\", ClientConstants.IBWINIDRIVEINI, ClientConstants.IBACKUPIDRIVE, @"ABORT_REASON_backup", abortValue);
                }
                objUtil.Write_Trace("BackupSet is changed.Terminating the Backup Process");
                StopBackup();
            }
        }

        private string GetEntireComputerDrives()
        {
            try
            {
                BriveDor.DiskImageBackup.RestoreUtil restoreUtilObj = new BriveDor.DiskImageBackup.RestoreUtil(CurrentUserData.Username, CurrentUserData.ProfileName);
                // Drives come only from the internal disks reported by RestoreUtil.
                List<string> driveStringList = restoreUtilObj.get_Alldrives(restoreUtilObj.GetInternalDisks());
                string drives = string.Empty;
                foreach (string drive in driveStringList)
                {
                    drives = drives + drive + @", ";
                }
                // Every drive is followed by ", ". Trim removes the trailing space and TrimEnd
                // removes the last comma; for example "C:, D:, " becomes "C:, D:".
                drives = drives.Trim().TrimEnd(new char[] { ',' });
                return drives;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in BackupViewModel.GetEntireComputerDrives: " + ex.Message.ToString());
                return string.Empty;
            }
        }

        private void StopBackup()
        {
            try
            {
                // The shared service flags are cleared before the local state, so other views stop
                // treating a backup as active even if a later step throws.
                ViewModelService.Instance.IsBackupInProgress = false;
                ViewModelService.Instance.OnGoingBackupProcess = string.Empty;
                IsBackupInProgress = false;
                // Pause is cleared too, so the screen leaves both the busy and the paused state.
                IsBackupPaused = false;
                ResetProgressValues();
                ViewModelUtility.IdComponentUtility.UpdateFilesForStopBackup(true, CurrentUserData.ProfileName, CurrentUserData.AppPath);
                // The stop command goes to the service only after the local stop files are
                // updated.
                TCPStructures.TCPClientWrapper.Instance.SendMessage(new TCPStructures.BkpRestStopCommand(CurrentUserData.Username, true, "1"));
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in BackupViewModel.StopBackup: " + ex.Message.ToString());
            }
        }
        private void StartFileFolderBackup()
        {
            try
            {
                // The terminate file is reset to "0" before the run, so a stop request left over
                // from an earlier backup does not end this one at once.
                ViewModelUtility.IdComponentUtility.WriteintoUTF8file(APPDATA_PATH, "backup_term_" + CurrentUserData.Username + ".txt", "0", true);
                // This path always runs the default file/folder set.
                this.BackupNow(ViewModelUtility.DefaultBackupSetName);
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in BackupViewModel.StartFileFolderBackup: " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Builds the parameters, registers the runner and starts it asynchronously; the method
        /// returns once the run has been started, not when it ends.
        /// </summary>
        private void BackupNow(string BackupSetName)
        {
            try
            {
                string sSessionFile = "";
                // GetDefaultBackupParameters creates its own session file, and this one overwrites
                // it on the returned object.
                IDComponent.Utility.Util.CreateTimeStampFile(ref sSessionFile);

                ExecuteThread ExecuteObj = new ExecuteThread();
                GlobalOperation GlobalObj = new GlobalOperation();
                GlobalType.SearchMethods searchStruct;
                searchStruct = new GlobalType.SearchMethods();

                GlobalType.RenameDetail renamedDetail;
                renamedDetail = new GlobalType.RenameDetail();

                GlobalObj = GetDefaultBackupParameters();
                GlobalObj.sSessionFile = sSessionFile;
                // The runner is stored under OperationType.Backup in CurrentUserData before it
                // starts.
                CurrentUserData.SetDictionary(OperationType.Backup, ExecuteObj);

                // searchStruct and renamedDetail are passed as newly created, empty structs.
                ExecuteObj.ThreadInterfaceAsync(GlobalObj, searchStruct, renamedDetail, false, null);
            }
            catch (Exception er)
            {
                objUtil.Write_Trace("Error in BackupViewModel.BackupNow: " + er.Message.ToString());
            }
        }

        /// <summary>
        /// Fills a GlobalOperation for a manual backup of the default set: fixed file names, paths,
        /// retry count, destination, VSS temp path, device id and the multi-engine setting.
        /// </summary>
        private GlobalOperation GetDefaultBackupParameters()
        {
            try
            {
                string sSessionFile = "";
                string tempVSS = "";
                string CompName = "";
                IDComponent.Utility.Util.CreateTimeStampFile(ref sSessionFile);

                GlobalOperation GlobalObj = new GlobalOperation();
                // Argument, output and error files use fixed names, and the source path is "/".
                GlobalObj.sArgsFile = "BackupArgs.txt";
                GlobalObj.OpType = "Backup";
                GlobalObj.OpName = "backup";
                GlobalObj.sOutputLog = "OutputFile_Backup.txt";
                GlobalObj.sErrorLog = "ErrorFile_Backup.txt";
                GlobalObj.sSourcePath = "/";
                GlobalObj.nTotRetryCount = 100;
                // This is true only when BackupType reads "MAPPED" in uppercase; the two backup
                // types this class sets never match that.
                GlobalObj.IsMappedDriveBackup = (BackupType.ToUpper() == "MAPPED");
                // The terminate and bandwidth file names use GlobalObj.sUsername, which
                // GlobalOperation fills itself; this method does not set it.
                GlobalObj.sTerminateFile = "backup_term_" + GlobalObj.sUsername + ".txt";
                GlobalObj.sBWfile = "Backup_BW_" + GlobalObj.sUsername + ".txt";
                GlobalObj.sLocalTemp = IDComponent.Utility.Util.CurrentUser(GlobalObj.sLogPath) + @"\BackupTemp";
                GlobalObj.pWinProcess = Process.GetCurrentProcess();
                GlobalObj.sSessionFile = sSessionFile;
                // The set file path is "<app path>IBCOMMON\<user>\<set file name>.txt", with the
                // file name from GetBackupsetFilename.
                GlobalObj.sBkpsetFile = GlobalObj.sAppPath + @"IBCOMMON\" + GlobalObj.sUsername + @"\" + objUtil.GetBackupsetFilename(ViewModelUtility.DefaultBackupSetName, GlobalObj.sUsername, false) + ".txt"; ;
                // The no-mirror path, "/" or empty, is passed on to BuildBackupDestination below.
                if (GlobalObj.bNoMirrorPath) GlobalObj.sNoMirrorPath = "/";
                else GlobalObj.sNoMirrorPath = "";
                tempVSS = ViewModelUtility.GetVSSTempPath(objUtil, GlobalObj);
                // An empty VSS temp path falls back to the application path.
                if (tempVSS == "") { tempVSS = GlobalObj.sAppPath; }
                GlobalObj.sVSSTempPath = tempVSS;
                GlobalObj.deviceID = objUtil.GetDeviceInfo(GlobalObj.sUsername).DeviceID;
                CompName = objUtil.GetCompName(GlobalObj.sUsername);
                string multiEngine = string.Empty;
                objUtil.ReadUserProfile(GlobalObj.sAppPath + "IBCOMMON\\", ClientConstants.IBWINIDRIVEINI, ClientConstants.IBACKUPIDRIVE, "MULTIENGINE", ref multiEngine);
                // A missing MULTIENGINE value counts as on; only a value other than empty or "1"
                // turns multi-engine off.
                if (string.IsNullOrEmpty(multiEngine) || multiEngine == "1")
                {
                    GlobalObj.IsMultiEngineBackup = true;                    
                }
                else
                {
                    GlobalObj.IsMultiEngineBackup = false;
                }

                string encType = "";
                // encType is passed by ref to BuildBackupDestination, which can change it.
                objUtil.ReadUserProfile(GlobalObj.sAppPath + "IBCOMMON\\" + GlobalObj.sUsername + "\\", ClientConstants.IBWINSERVERINI, ClientConstants.IBACKUPIDRIVE, "ENCON", ref encType);

                GlobalObj.sDestPath = objUtil.BuildBackupDestination(CurrentUserData.Username, UserDetails.GetUserDetailsObj().bIsRsyncUser, ref encType, CompName, GlobalObj.sNoMirrorPath);

                if (UserDetails.IDRIVEAPPLICATION == 4 && UserDetails.GetUserDetailsObj().bIsRsyncUser)
                {

                    string nSvrEncCNVal = string.Empty;
                    // ENCON is read again here, after BuildBackupDestination has run.
                    objUtil.ReadUserProfile(GlobalObj.sAppPath + "IBCOMMON\\" + GlobalObj.sUsername + "\\", ClientConstants.IBWINSERVERINI, ClientConstants.IBACKUPIDRIVE, "ENCON", ref nSvrEncCNVal);
                    // With ENCON set to "1", the key file must exist; when it is missing, ENCON is
                    // written back to "0".
                    if (nSvrEncCNVal == "1")
                    {
                        if (File.Exists(GlobalObj.sAppPath + "IBCOMMON\\" + GlobalObj.sUsername + "\\ibwtemptxt"))
                        {
                            if (!File.Exists(GlobalObj.sLogPath + "IBCOMMON\\" + GlobalObj.sUsername + "\\ibwtempenctxt"))
                            {
                                IDComponent.Utility.EVSEncode Encode = new IDComponent.Utility.EVSEncode(GlobalObj.sUsername, "stringencodekey", objUtil, UserDetails.IDRIVEAPPLICATION, true);
                                Encode.cont_EVSEncode();
                            }
                        }
                        else
                        {
                            objUtil.WriteUserProfile(GlobalObj.sAppPath + "IBCOMMON\\" + GlobalObj.sUsername + "\\", ClientConstants.IBWINSERVERINI, ClientConstants.IBACKUPIDRIVE, "ENCON", @"0");
                        }
                    }
                }
                return GlobalObj;
            }
            catch (Exception er)
            {
                objUtil.Write_Trace("Error in BackupViewModel.GetDefaultBackupParameters: " + er.Message.ToString());
                // On failure a blank GlobalOperation is returned, so BackupNow still goes ahead,
                // using default parameters.
                return new GlobalOperation();

            }
        }

        /// <summary>
        /// Called from the login handler; each call adds these four handlers once more.
        /// </summary>
        private void SubscribeToTCPMessages()
        {
            try
            {
                TalmeLin.TCP.TCPClientOperations.Instance.EnumerationStatsReceived += this.EnumerationStatsReceived;
                TalmeLin.TCP.TCPClientOperations.Instance.BackupsetStatsReceived += this.BackupsetStatsReceived;
                TalmeLin.TCP.TCPClientOperations.Instance.BackupProgressResponseReceived += this.BackupProgressResponseReceived;
                TalmeLin.TCP.TCPClientOperations.Instance.BackupCompletedMessageReceived += this.BackupCompletedMessageReceived;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Exception occured in Creating tcp client failed : " + ex.Message);
            }
        }
        /// <summary>
        /// Public field, set by ParseProgressMessage and read by the pause/resume command to pick
        /// the scheduled or the manual files.
        /// </summary>
        public bool IsSchBackupRunning = false;

        private void ResetProgressValues()
        {
            try
            {
                // Progress texts are emptied and the bar set to 0 before the stored type is read
                // again.
                this.BackupProgressPercentage = string.Empty;
                this.BackupProgressValue = 0;
                this.BackupProgressCurrentFile = string.Empty;
                this.BackupProgressTimeElapsed = string.Empty;
                this.BackupProgressEstimatedTimeLeft = string.Empty;
                this.BackupProgressCompletedFiles = string.Empty;
                // This assigns the field directly, so no change notification is raised for the
                // remaining-files text on reset.
                this.backupProgressRemainingFiles = string.Empty;
                string backupsetType = string.Empty;
                objUtil.ReadUserProfile(APPDATA_PATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "BackupSet", ref backupsetType);
                // Any stored type other than "entire_computer", including an empty one, is shown
                // as a file/folder backup.
                this.BackupType = (backupsetType.ToLowerInvariant() == BACKUP_ENTIRE_COMPUTER) ? ENTIRE_COMPUTER_BACKUP1 : FILE_FOLDER_BACKUP;    
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in BackupViewModel.ResetProgressValues: " + ex.Message.ToString());
            }
        }

        private void ParseProgressMessage(TCPStructures.ProgressResponse response)
        {
            try
            {
                // IsSchBackupRunning follows the type of the latest progress message, so pause and
                // resume later write to the scheduled or the manual backup's files to match what
                // is running now.
                if(response.OpType == TCPStructures.OpType.SCHBACKUP)
                {
                    IsSchBackupRunning = true;
                }
                else
                {
                    IsSchBackupRunning = false;
                }
                // Progress contents arrive as one string with fields joined by "::";
                // StringSplitOptions.None keeps empty fields so each value stays at its fixed
                // position for the parser.
                AttributeDetails values = ProgressParser.GetAttributeDetailsFromXml(response.Contents.Split(new string[] { "::" }, StringSplitOptions.None), "backup", this.uiContext);
                if (values != null)
                {
                    FillProgressDetails(values);
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in BackupViewModel.ParseProgressMessage: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Read the progress message from backup log and populates in the progress UI
        /// </summary>
        /// <param name="fAttributes">progress details from backup log</param>
        private void FillProgressDetails(AttributeDetails fAttributes)
        {
            try
            {
                // Both the preparing-file-list marker and the entire-machine text count as "still
                // preparing"; any other description means real file progress is available.
                if (fAttributes.fDesc != "MSG_PREP_FILE_LIST" && fAttributes.fDesc != "Entire Machine Backup is in progress")
                {
                    this.IsPreparingFileList = false;
                    this.IsBackupInProgress = true;

                    // For "42.5" the text becomes "42.5%" and the bar value 42.5; an empty
                    // percentage shows "0%" and 0.
                    this.BackupProgressPercentage = String.IsNullOrEmpty(fAttributes.FileTotalPercentage) ? "0%" : fAttributes.FileTotalPercentage + "%";
                    // A percentage such as "42.5" uses '.' as the decimal separator, so it is
                    // parsed with the invariant culture.
                    this.BackupProgressValue = String.IsNullOrEmpty(fAttributes.FileTotalPercentage) ? 0 : Double.Parse(fAttributes.FileTotalPercentage, System.Globalization.CultureInfo.InvariantCulture);
                    // The current-file line reads "<formatted name> [<size>]".
                    this.BackupProgressCurrentFile = ViewModelUtility.FormatFileName(fAttributes.FileName) + " [" + fAttributes.FileSize + "]";
                    this.BackupProgressTimeElapsed = fAttributes.FileTotalElapse;
                    this.BackupProgressEstimatedTimeLeft = fAttributes.FileTotalLeft;
                    // Completed and remaining lines each read "<count> (<size>)".
                    this.BackupProgressCompletedFiles = fAttributes.FileBackedupFilesCount + " (" + fAttributes.FileCompletedSize + ")";
                    this.BackupProgressRemainingFiles = fAttributes.FileRemainingFilesCount + " (" + fAttributes.FileRemainingSize + ")";
                    // Only a value of exactly "1" adds the incremental suffix; ResetProgressValues
                    // later sets BackupType back to the plain name.
                    if (fAttributes.IsEntireMachineBackupIncremental == "1")
                    {
                        this.BackupType = ENTIRE_COMPUTER_BACKUP1 + " [Incremental]";
                    }
                }
                else
                {
                    // The preparing state leaves the previous numbers on screen; only the flag
                    // changes.
                    this.IsPreparingFileList = true;
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in BackupViewModel.FillProgressDetails: " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Sets the "no scheduled job" text directly, without reading any schedule.
        /// </summary>
        private void LoadSchInfo()
        {
            NextScheduleTime = IDComponent.Localization.LocalizationResourceManager.GetLocalizedMessage("LBL_NOSCHEDJOB");
        }
        /// <summary>
        /// Asks the scheduler for the nearest job of the stored user and turns it into display
        /// text: the IMDTE or HOURLY localized text, a date in the current culture, or the
        /// LBL_NOSCHEDJOB text.
        /// </summary>
        public string GetNextScheduleTime()
        {
            // A separate Util on the app and executable paths is used, so this method does not
            // rely on objUtil or its profile name.
            IDComponent.Utility.Util utilObj = new IDComponent.Utility.Util(APPDATA_PATH, EXE_PATH);
            string retDate = string.Empty;
            string schDate = string.Empty;
            string bkpset = string.Empty;
            string schFrmt = string.Empty;
            bool isImmediate = false;
            bool isHourly = false;
            string schusername = string.Empty;
            try
            {
                IDComponent.Scheduler.Scheduler schedulerObj = new IDComponent.Scheduler.Scheduler(APPDATA_PATH);
                // The user name is read fresh on each call, so a changed user shows that user's
                // schedule on the next tick.
                utilObj.ReadUserProfile(APPDATA_PATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "UserName", ref schusername);
                schedulerObj.GetImmediateSchedulerData(schusername, utilObj, IBCOMMON, ref retDate, ref schDate, ref bkpset, ref schFrmt, ref isImmediate, ref isHourly);
                if (isImmediate)
                {
                    // Localized text is fetched on the UI thread via uiContext.Send; the call
                    // blocks until the UI thread runs it.
                    uiContext.Send((x) =>
                    {
                        retDate = IDComponent.Localization.LocalizationResourceManager.GetLocalizedMessage("IMDTE");
                    }, null);
                    return retDate;
                }
                else if (isHourly)
                {
                    uiContext.Send((x) =>
                    {
                        retDate = IDComponent.Localization.LocalizationResourceManager.GetLocalizedMessage("HOURLY");
                    }, null);
                    return retDate;
                }
                else
                {
                    // An empty retDate here means no schedule exists, so the "no scheduled job"
                    // text is returned instead.
                    if (retDate != "")
                    {
                        // The scheduler stores times as "MM-dd-yyyy H:mm:ss" in the invariant
                        // culture, the same format Sch_Filldata writes; the result is then shown
                        // in the current culture's format.
                        return DateTime.ParseExact(retDate, "MM-dd-yyyy H:mm:ss", System.Globalization.CultureInfo.InvariantCulture).ToString();
                    }
                    else
                    {
                        uiContext.Send((x) =>
                        {
                            retDate = IDComponent.Localization.LocalizationResourceManager.GetLocalizedMessage("LBL_NOSCHEDJOB");
                        }, null);
                    }
                }
            }
            catch (Exception)
            {
            }
            // When an exception is caught, this returns whatever retDate held at that moment,
            // which may be a raw unparsed date or an empty string.
            return retDate;
        }


        /// <summary>
        /// Always marks the computer protected; only SetLastBackupStatus can clear it.
        /// </summary>
        private void CheckProtection()
        {
            IsProtected = true;
        }
        /// <summary>
        /// Writes the entire-machine set definition, then a "_bkpdata.txt" file holding
        /// "MachineBackup" in UTF-16, then sets EMBDEST to "Online"; when WriteBackupSetXML returns
        /// false, none of the later steps run.
        /// </summary>
        private void CreateEntireComputerBackupSet()
        {
            try
            {
                var typeProp = IDComponent.Utility.BackupSetType.ENTIRE_MACHINE;
                if (objUtil.WriteBackupSetXML(ViewModelUtility.EntireComputerBackupSetName, CurrentUserData.Username, typeProp))
                {
                    string backupsetData = "MachineBackup";
                    string backupSetName = objUtil.GetBackupsetFilename(ViewModelUtility.EntireComputerBackupSetName, CurrentUserData.Username, false);
                    if (!objUtil.WriteFile(string.Format(@"{0}\{1}\{2}\", objUtil.APPDATA_PATH, IBCOMMON, CurrentUserData.Username), backupSetName + "_bkpdata.txt", backupsetData, Encoding.Unicode))
                    {
                        objUtil.Write_Trace("Unable to create /write entire Compter backupset");
                        // A failed data-file write returns before EMBDEST is written.
                        return;
                    }
                    objUtil.WriteUserProfile(objUtil.APPDATA_PATH + IBCOMMON + @"\" + CurrentUserData.Username + @"\", IBWINSERVERINI, IBACKUPIDRIVE, "EMBDEST", @"Online");
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in BackupViewModel.CreateEntireComputerBackupSet: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Reads the stored totals of the default set and formats them as a count and a size.
        /// </summary>
        private void ReadTotalStatistics()
        {
            bool isFailed = false;
            try
            {
                Dictionary<string, string> backupData = MFTEnumeration.EnumerationStatistics.Instance.GetTotalStatistics(CurrentUserData.Username, ViewModelUtility.DefaultBackupSetName, out isFailed);
                // Both "filecount" and "size" keys must be present once any data exists; a missing
                // key or a bad number throws, and the text falls back to "Calculating. . .".
                if (backupData.Count() > 0)
                {
                    var count = Convert.ToInt64(backupData["filecount"]);
                    string backupsize = IDComponent.Utility.Util.FormatSize(Convert.ToInt64(backupData["size"]));
                    // For example, 1 gives "1 file / <size>" and 12 gives "12 files / <size>".
                    this.TotalStats = count + (count == 1 ? " file / " : " files / ") + backupsize;
                    objUtil.Write_Trace("Total stats read from the file : " + this.TotalStats);
                }
                else
                {
                    this.TotalStats = "Calculating. . .";
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Exception occured while reading the total backupset stats: " + ex.Message);
                this.TotalStats = "Calculating. . .";
            }
        }

        /// <summary>
        /// Sums the per-entry statistics of the default set; no entries give "0 files / 0 KB", and
        /// a failure leaves TotalStats as it was.
        /// </summary>
        private void ReadStatistics()
        {
            try
            {
                bool isFailed = false;
                List<MFTEnumeration.Statistics> statistics = MFTEnumeration.EnumerationStatistics.Instance.GetStatistics(CurrentUserData.Username, ViewModelUtility.DefaultBackupSetName, out isFailed);
                if (statistics.Count > 0)
                {
                    long totalCount = 0;
                    long totalSize = 0;

                    statistics.ForEach(x =>
                    {
                        // Counts and sizes are added across all statistics entries as 64-bit
                        // values.
                        totalCount += Convert.ToInt64(x.Count);
                        totalSize += Convert.ToInt64(x.Size);
                    });
                    var backupsize = IDComponent.Utility.Util.FormatSize(totalSize);
                    // For example, entries of 2 and 3 files give "5 files / <size>".
                    this.TotalStats = totalCount + (totalCount == 1 ? " file / " : " files / ") + backupsize;
                    objUtil.Write_Trace("Total stats read from the file : " + this.TotalStats);
                }
                else
                {
                    this.TotalStats = "0 files / 0 KB";
                    objUtil.Write_Trace("Total stats read from the file : " + this.TotalStats);
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Failed to read backup stats : " + ex.Message);
            }
        }

        /// <summary>
        /// Raises the exclude-view event first, then reads the default set of the current user and
        /// publishes it to the view.
        /// </summary>
        private void LoadReloadBackupset()
        {
            try
            {
                OnSetExcludeView?.Invoke();                
                List<string> backupContent = new List<string>();

                ReadBackupSetXml(CurrentUserData.Username, ref backupContent);
                // The default set is mapped in only when nothing was read and no Backupset.xml
                // exists. An existing but empty file leaves the set unchanged.
                if (backupContent.Count < 1 && !File.Exists(APPDATA_PATH + "/" + IBCOMMON + "/" + CurrentUserData.Username + "/Backupset.xml"))
                {
                   objUtil.Write_Trace("Could not find an existing file / folder backupset.Mapping default backupset");
                    backupContent = IDComponent.Utility.Util.GetDefaultBackupset();
                }
                // An empty result leaves FileFolderBackupSet as it was instead of clearing it.
                if (backupContent.Any())
                {
                    // A new ExtendedList replaces the old one, so the setter raises its change
                    // notice.
                    FileFolderBackupSet = new ExtendedList<string>(backupContent.ToList());
                    // OnCheckingFolderView is raised on the UI thread, since this method is also
                    // reached from background work.
                    uiContext.Send((x) =>
                    {
                        OnCheckingFolderView?.Invoke();
                    }, null);
                }                
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in BackupViewModel.LoadReloadBackupset: " + ex.Message.ToString());
            }
        }

        private void WriteBackupSetToXml(IEnumerable<string> items)
        {
            try
            {
                // Items are joined with CRLF, one path per line, before the backup set is written
                // to disk.
                WriteBackupSetToXml(ViewModelUtility.DefaultBackupSetName, CurrentUserData.Username, IDComponent.Utility.BackupSetType.DEFAULT, string.Join("\r\n", items.ToArray()));
                var tcpClient = TCPStructures.TCPClientWrapper.Instance;
                // After the file is written, the service is told that the content changed, so it
                // can enumerate the set again.
                var backupsetContentAsMessage = new TCPStructures.BackupSetContentChanged(CurrentUserData.Username, ViewModelUtility.DefaultBackupSetName, false, MFTEnumeration.BackupSetChangeType.CONTENT_UPDATED, new List<string>(items), string.Empty, MFTEnumeration.EnumRequestSource.ABSTRACT_MODEL) { ProfileName = IDComponent.Utility.Util.StripSpecialChars(IDComponent.Utility.Util.GetCurrentProfilename()) };
                tcpClient.SendMessage(backupsetContentAsMessage);

            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in BackupViewModel.WriteBackupSetToXml: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// The inner method already traces its own failures, so this handler only catches what
        /// escapes it.
        /// </summary>
        public void WriteBackupSetToXml(string backupSetName, string userName, IDComponent.Utility.BackupSetType backupSetType, string content)
        {
            try
            {
                InternalWriteBackupSetToXml(backupSetName, userName, backupSetType, content);
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in BackupViewModel.WriteBackupSetToXml: " + ex.Message.ToString());
            }
        }

        private void InternalWriteBackupSetToXml(string backupSetName, string userName, IDComponent.Utility.BackupSetType backupSetType, string content)
        {
            try
            {
                // A fresh Util on the app path and this process's base directory does the writing;
                // the set's XML definition is written before its content.
                var util = new IDComponent.Utility.Util(APPDATA_PATH, AppDomain.CurrentDomain.BaseDirectory);
                util.WriteBackupSetXML(backupSetName, userName, backupSetType);
                util.WriteBackupSetContent(backupSetName, userName, content);
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in BackupViewModel.InternalWriteBackupSetToXml: " + ex.Message.ToString());
            }
        }

        public void ReadBackupSetXml(string userName, ref List<string> content)
        {
            try
            {
                InternalReadBackupSetXml(ViewModelUtility.DefaultBackupSetName, userName, ref content);
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in BackupViewModel.ReadBackupSetXml: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// On failure, content keeps whatever the caller passed in, which for LoadReloadBackupset
        /// is an empty list.
        /// </summary>
        private void InternalReadBackupSetXml(string backupSetName, string userName, ref List<string> content)
        {
            try
            {
                var util = new IDComponent.Utility.Util(APPDATA_PATH, AppDomain.CurrentDomain.BaseDirectory);
                util.ReadBackupSetContent(backupSetName, userName, ref content);
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in BackupViewModel.InternalReadBackupSetXml: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Reads the last backup time and result of the current user and sets LastBackupTime and
        /// IsProtected; with no user name nothing changes.
        /// </summary>
        public void SetLastBackupStatus()
        {                         
            string backupStatus = string.Empty;
            string lastBackupResult = string.Empty;
            string lastBackupTime = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(CurrentUserData.Username))
                {
                    objUtil.ReadUserProfile(APPDATA_PATH + IBCOMMON + @"\" + CurrentUserData.Username + @"\", IBWINSERVERINI, IBACKUPIDRIVE, @"LASTBACKUPSTATUS_RM", ref backupStatus);
                    if (!string.IsNullOrEmpty(backupStatus))
                    {
                        string bkpresultmsg = string.Empty;
                        string[] bkparr = backupStatus.Split(':');
                        if (bkparr.Length >= 2)
                        {
                            bkpresultmsg = IDComponent.Utility.Util.ConvertToType("double", bkparr[0]);
                            lastBackupResult = bkparr[1];
                        }

                        // LASTBACKUPSTATUS_RM holds "<seconds since the Unix epoch>:<result>", for
                        // example "1500000000:s"; the seconds are added to 1970-01-01 UTC and then
                        // shown in local time.
                        System.DateTime dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
                        double d = Convert.ToDouble(bkpresultmsg);
                        System.DateTime concreteDate = dateTime.AddSeconds(d).ToLocalTime();
                        bkpresultmsg = concreteDate.ToString();
                        this.LastBackupTime = string.IsNullOrEmpty(bkpresultmsg) ? "NA" : bkpresultmsg;
                        // A result of "f" (any case) marks the computer as not protected; any
                        // other result, or no stored status at all, counts as protected.
                        if (lastBackupResult.ToLowerInvariant() == "f")
                        {
                            IsProtected = false;
                        }
                        else
                        {
                            IsProtected = true;
                        }
                    }
                    else
                    {
                        IsProtected = true;
                        this.LastBackupTime = "NA";
                    }
                }
            }
            catch (Exception e1)
            {
                objUtil.Write_Trace("LastBackupStatus: " + e1.Message);
            }

        }
        private void StartNextScheduleTimer()
        {
            TimerCallback timerDelegate = new TimerCallback(NextSchedule_TimerTick);
            // The tick starts at once and repeats every 30 000 ms, so the next scheduled time is
            // read again at least every 30 seconds on a thread-pool thread.
            nextScheduleTimer = new System.Threading.Timer(timerDelegate, string.Empty, 0, 30000);
        }

        private void NextSchedule_TimerTick(object state)
        {
            // The tick runs on a thread-pool thread and calls into GetNextScheduleTime, which uses
            // uiContext.Send to reach the UI thread.
            this.NextScheduleTime = this.GetNextScheduleTime();
        }
        #endregion User created functions
    }
}
