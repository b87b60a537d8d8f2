/*
 * Single shared hub of UI state for the client's tabs, search, backup and restore progress,
 * scheduler and login, reached through Instance. Most setters ignore unchanged values, raise a
 * custom event for code-behind listeners, then raise PropertyChanged for bindings. Several flag
 * properties instead fire their event on every assignment of true, acting as triggers rather than
 * stored state. All handlers run synchronously on whichever thread sets the property. A few
 * members read per-user settings through ObjUtil.ReadUserProfile and AppPath from BaseViewModel,
 * using ClientConstants names.
 */
using IDComponent.AppResource;
using IDComponent.Utility;
using TalmeLin.BaseViewModels;
using TalmeLin.EVSOperations;
using TalmeLin.Utility;
using TalmeLin.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Web;
using System.Windows;

namespace TalmeLin.ViewModelServices
{
    public sealed class ViewModelService : BaseViewModel
    {
        /// <summary>
        /// Lock object used only while creating the singleton.
        /// </summary>
        private static readonly object padlock = new object();
        /// <summary>
        /// Created on first access to Instance and never replaced.
        /// </summary>
        private static ViewModelService instance = null;

        private bool loginStatus;

        private bool isPrivateKeyAuthenticationFailed;

        private string restoreOnlineRootNode;

        private bool isTrashVisible;

        private string searchText;

        private bool isSearchVisible;

        private bool isBackupUserChanged;

        private bool restoreTabStatus;

        private bool isOnlineRestoreVisible;

        private bool isBackupTabSelected;

        private bool isSyncTabSelected;

        private bool isChangeBackupsetTabSelected;

        private bool isSettingsTabSelected;

        private bool isRestoreTabSelected;

        private bool isOnlineBackupSet;

        private bool isSchedulerVisible;

        private bool isMappedDriverVisible;

        private List<string> networkItems;

        /// <summary>
        /// Starts empty rather than null, so the change check in OnGoingBackupProcess compares
        /// strings from the start.
        /// </summary>
        private string onGoingBackupProcess = string.Empty;

        private bool isBackupInProgress;

        private bool isLocalBackupOverridden;

        private bool isVersionRestore;

        private bool isRestoreLocationCanChange;

        private bool isSettingsLaunchedFromTray;

        private string backupProgressPercentage = string.Empty;

        private string restoreProgressPercentage = string.Empty;

        /// <summary>
        /// Created lazily by the BackupViewModel property.
        /// </summary>
        private BackupViewModel backupviewmodel;

        /// <summary>
        /// Holds a SynchronizationContext that other code can post to for work on the UI thread.
        /// This class only stores it and never sets it itself.
        /// </summary>
        private SynchronizationContext mainThread;

        private ComboBoxItemDeviceID selectedDeviceInRestore;

        private bool isTreeLoading;

        private bool isSnapshotViewVisible;

        /// <summary>
        /// Public field with no change notification; bindings are not told when it is assigned.
        /// </summary>
        public AuthListType authlistType;

        private bool isComputerNameChanged;

        private string scheduledBackupSet;

        private bool isSchedulerBackupInProgress;

        private bool isExcludeChangedRestartBackupEnabled;

        private bool isRestartBackupEnabled;

        private bool isRestoreInProgress;

        private bool isRestoreStopped;

        private AuthListType restoreInProgressType;

        private bool isVerifyNowEnabled;

        private bool isVerifyBackupRestartDone;

        private bool isSchedulerChanged;

        private string currentCulture;

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops two threads that both passed the outer test from creating two
        /// instances.
        /// </summary>
        public static ViewModelService Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            instance = new ViewModelService();
                        }
                    }
                }

                return instance;
            }
        }

        public bool IsVersionRestore { get => isVersionRestore; set { if (isVersionRestore != value) { isVersionRestore = value; RaisePropertyChanged("IsVersionRestore"); } } }
        public bool IsRestoreLocationCanChange { get => isRestoreLocationCanChange; set { if (isRestoreLocationCanChange != value) { isRestoreLocationCanChange = value; RaisePropertyChanged("IsRestoreLocationCanChange"); } } }
        public bool IsSettingsLaunchedFromTray { get => isSettingsLaunchedFromTray; set { if (isSettingsLaunchedFromTray != value) { isSettingsLaunchedFromTray = value; RaisePropertyChanged("IsSettingsLaunchedFromTray"); } } }

        /// <summary>
        /// Private so that Instance is the only way to obtain the service.
        /// </summary>
        private ViewModelService()
        {
        }

        public delegate void LoginStatusHandler(bool status);

        /// <summary>
        /// Fired from the LoginStatus setter with the new value, before PropertyChanged.
        /// </summary>
        public event LoginStatusHandler LoginStatusReceived;

        public delegate void BackupUserChangedHandler();

        /// <summary>
        /// Fired each time IsBackupUserChanged is set to true, even if it was already true.
        /// </summary>
        public event BackupUserChangedHandler BackupUserChanged;

        public delegate void PrivateKeyAuthenticationHandler();

        public event PrivateKeyAuthenticationHandler PrivateKeyAuthenticationRequired;

        public delegate void OnlineRestoreRootNodeHandler(string rootNode);

        /// <summary>
        /// Fired only for a non-empty root node.
        /// </summary>
        public event OnlineRestoreRootNodeHandler OnlineRestoreRootNodeReceived;

        public delegate void TrashViewHandler();

        /// <summary>
        /// TrashViewOpened and TrashViewClosed share one delegate type and are raised by the
        /// IsTrashVisible setter.
        /// </summary>
        public event TrashViewHandler TrashViewClosed;

        public event TrashViewHandler TrashViewOpened;

        public delegate void SnapShotViewHandler();

        public event SnapShotViewHandler SnapShotViewClosed;

        public event SnapShotViewHandler SnapShotViewOpened;

        public delegate void SearchHandler(string searchText, bool IsItOnline);

        /// <summary>
        /// Receives the search text and whether the search targets online data, as worked out in
        /// the SearchText setter.
        /// </summary>
        public event SearchHandler SearchTextReceived;

        public delegate void ResetSearchHandler();

        public event ResetSearchHandler ResetSearchText;

        public delegate void RestoreTabHandler();

        /// <summary>
        /// Fired before every non-empty search so listeners can enable the restore tab first.
        /// </summary>
        public event RestoreTabHandler EnableRestoreTab;

        public delegate void UpdateRestoreTypeHandler(bool val);

        public event UpdateRestoreTypeHandler RestoreTypeUpdated;

        public delegate void OnlineOrLocalStatusHandler(bool val);

        /// <summary>
        /// Raised both when IsOnlineBackupSet changes and when the backup tab gains focus.
        /// </summary>
        public event OnlineOrLocalStatusHandler OnlineOrLocalStatusReceived;

        public delegate void BackupTabOnFocusHandler();

        public event BackupTabOnFocusHandler BackupTabOnFocus;

        /// <summary>
        /// The backup set name defaults to empty when raised from the IsSchedulerVisible setter;
        /// SetSchedulerVisibility supplies a real name.
        /// </summary>
        public delegate void SchedulerVisibilityHandler(bool status, string backupSetName = "");

        public event SchedulerVisibilityHandler SchedulerVisibleStatusReceived;

        public delegate void ComputerNameChangedHandler();

        public event ComputerNameChangedHandler ComputerNameChanged;

        public delegate void MappedDriveVisibilityHandler(List<string> networkItems);
        /// <summary>
        /// Raised together with UpdateOnlineTreeviewItems, both with the same list, whenever
        /// NetworkItems is replaced.
        /// </summary>
        public event MappedDriveVisibilityHandler MappedDriveVisibilityStatusReceived;

        public delegate void OnlineTreeVieItemsHandler(List<string> networkItems);

        public event OnlineTreeVieItemsHandler UpdateOnlineTreeviewItems;


        public delegate void LoadSyncSettingsHandler();

        public event LoadSyncSettingsHandler LoadSyncSettings;

        /// <summary>
        /// Listeners of LoginStatusReceived run before bindings see PropertyChanged; assigning the
        /// same value does nothing.
        /// </summary>
        public bool LoginStatus
        {
            get
            {
                return loginStatus;
            }
            set
            {
                if (loginStatus != value)
                {
                    loginStatus = value;
                    LoginStatusReceived?.Invoke(value);
                    RaisePropertyChanged("LoginStatus");
                }
            }
        }


        /// <summary>
        /// No change check: every assignment raises PropertyChanged, and every assignment of true
        /// re-fires BackupUserChanged.
        /// </summary>
        public bool IsBackupUserChanged
        {
            get
            {
                return isBackupUserChanged;
            }

            set
            {
                isBackupUserChanged = value;
                if (value)
                {
                    BackupUserChanged?.Invoke();
                }

                RaisePropertyChanged("IsBackupUserChanged");
            }
        }

        /// <summary>
        /// Same trigger pattern as IsBackupUserChanged, raising PrivateKeyAuthenticationRequired on
        /// each assignment of true.
        /// </summary>
        public bool IsPrivateKeyAuthenticationFailed
        {
            get
            {
                return isPrivateKeyAuthenticationFailed;
            }

            set
            {
                isPrivateKeyAuthenticationFailed = value;
                if (value)
                {
                    PrivateKeyAuthenticationRequired?.Invoke();
                }

                RaisePropertyChanged("IsPrivateKeyAuthenticationFailed");
            }
        }

        /// <summary>
        /// Clearing the node to null or empty still raises PropertyChanged but not
        /// OnlineRestoreRootNodeReceived.
        /// </summary>
        public string RestoreOnlineRootNode
        {
            get
            {
                return restoreOnlineRootNode;
            }

            set
            {
                if (restoreOnlineRootNode != value)
                {
                    restoreOnlineRootNode = value;
                    if (!string.IsNullOrEmpty(restoreOnlineRootNode))
                    {
                        OnlineRestoreRootNodeReceived?.Invoke(value);
                    }

                    RaisePropertyChanged("RestoreOnlineRootNode");
                }
            }
        }

        /// <summary>
        /// Entering the tab passes IsOnlineRestoreVisible to RestoreTabSelectedStatusReceived.
        /// ShowRestoreProgressInTab receives true only when the tab is left while a restore runs.
        /// Example: leaving during a restore sends true; entering sends false.
        /// </summary>
        public bool IsRestoreTabSelected
        {
            get
            {
                return isRestoreTabSelected;
            }

            set
            {
                if (isRestoreTabSelected != value)
                {
                    isRestoreTabSelected = value;
                    if (value)
                    {
                        RestoreTabSelectedStatusReceived?.Invoke(IsOnlineRestoreVisible);
                    }

                    ShowRestoreProgressInTab?.Invoke(!value && IsRestoreInProgress);

                    RaisePropertyChanged("IsRestoreTabSelected");
                }
            }
        }

        /// <summary>
        /// Mirrors the restore tab. On focus, listeners first learn whether the set is online, then
        /// BackupTabOnFocus runs. Leaving the tab while a backup runs sends true to
        /// ShowBackupProgressInTab.
        /// </summary>
        public bool IsBackupTabSelected
        {
            get
            {
                return isBackupTabSelected;
            }

            set
            {
                if (isBackupTabSelected != value)
                {
                    isBackupTabSelected = value;

                    if (value)
                    {
                        OnlineOrLocalStatusReceived?.Invoke(IsOnlineBackupSet);
                        BackupTabOnFocus?.Invoke();
                    }

                    ShowBackupProgressInTab?.Invoke(!value && IsBackupInProgress);

                    RaisePropertyChanged("IsBackupTabSelected");
                }
            }
        }

        /// <summary>
        /// Sync settings are loaded each time the tab is entered; leaving the tab raises nothing
        /// but PropertyChanged.
        /// </summary>
        public bool IsSyncTabSelected
        {
            get
            {
                return isSyncTabSelected;
            }

            set
            {
                if (isSyncTabSelected != value)
                {
                    isSyncTabSelected = value;
                    if (value)
                    {
                        LoadSyncSettings?.Invoke();
                    }

                    RaisePropertyChanged("IsSyncTabSelected");
                }
            }
        }

        /// <summary>
        /// Created on first read without locking, then the same instance is returned.
        /// </summary>
        public BackupViewModel BackupViewModel
        {
            get
            {
                if (backupviewmodel == null)
                {
                    backupviewmodel = new BackupViewModel();
                }

                return backupviewmodel;
            }
        }

        public bool IsChangeBackupsetTabSelected
        {
            get
            {
                return isChangeBackupsetTabSelected;
            }

            set
            {
                if (isChangeBackupsetTabSelected != value)
                {
                    isChangeBackupsetTabSelected = value;
                    RaisePropertyChanged("IsChangeBackupsetTabSelected");
                }
            }
        }

        /// <summary>
        /// Entering the tab raises LoadSettings and leaving it raises UnLoadSettings, so each pair
        /// of switches loads and unloads once.
        /// </summary>
        public bool IsSettingsTabSelected
        {
            get
            {
                return isSettingsTabSelected;
            }

            set
            {
                if (isSettingsTabSelected != value)
                {
                    isSettingsTabSelected = value;
                    if (value)
                    {
                        LoadSettings?.Invoke();
                    }
                    else
                    {
                        UnLoadSettings?.Invoke();
                    }

                    RaisePropertyChanged("IsSettingsTabSelected");
                }
            }
        }


        /// <summary>
        /// A change is sent to OnlineOrLocalStatusReceived even when the backup tab is not
        /// selected.
        /// </summary>
        public bool IsOnlineBackupSet
        {
            get
            {
                return isOnlineBackupSet;
            }

            set
            {
                if (isOnlineBackupSet != value)
                {
                    isOnlineBackupSet = value;
                    OnlineOrLocalStatusReceived?.Invoke(value);
                    RaisePropertyChanged("IsOnlineBackupSet");
                }
            }
        }

        public bool IsOnlineRestoreVisible
        {
            get
            {
                return isOnlineRestoreVisible;
            }

            set
            {
                if (isOnlineRestoreVisible != value)
                {
                    isOnlineRestoreVisible = value;
                    RaisePropertyChanged("IsOnlineRestoreVisible");
                }
            }
        }

        public SynchronizationContext MainThread { get => mainThread; set => mainThread = value; }

        /// <summary>
        /// Plain storage with no change notification.
        /// </summary>
        public ComboBoxItemDeviceID SelectedDeviceInRestore { get => selectedDeviceInRestore; set => selectedDeviceInRestore = value; }
        public bool IsTreeLoading
        {
            get
            {
                return isTreeLoading;
            }

            set
            {
                if (isTreeLoading != value)
                {
                    isTreeLoading = value;
                    RaisePropertyChanged("IsTreeLoading");
                }
            }
        }

        /// <summary>
        /// Spins on IsTreeLoading without sleeping or yielding, and returns only after another
        /// thread sets it to false.
        /// </summary>
        public void wait()
        {
            do
            {
            }
            while (IsTreeLoading);
        }

        /// <summary>
        /// No change check: every assignment fires SnapShotViewOpened for true or
        /// SnapShotViewClosed for false.
        /// </summary>
        public bool IsSnapshotViewVisible
        {
            get
            {
                return isSnapshotViewVisible;
            }

            set
            {
                isSnapshotViewVisible = value;
                if (value)
                {
                    SnapShotViewOpened?.Invoke();
                }
                else
                {
                    SnapShotViewClosed?.Invoke();
                }

                RaisePropertyChanged("IsSnapshotViewVisible");
            }
        }

        /// <summary>
        /// Same pattern as IsSnapshotViewVisible, using the trash view events.
        /// </summary>
        public bool IsTrashVisible
        {
            get
            {
                return isTrashVisible;
            }

            set
            {
                isTrashVisible = value;
                if (value)
                {
                    TrashViewOpened?.Invoke();
                }
                else
                {
                    TrashViewClosed?.Invoke();
                }

                RaisePropertyChanged("IsTrashVisible");
            }
        }

        /// <summary>
        /// Null or empty text is ignored entirely; clearing a search goes through IsSearchVisible
        /// instead. IsItOnline starts true. On the backup tab it is false for a local set;
        /// otherwise it is false when the restore tab is selected without online restore. Example:
        /// backup tab selected with IsOnlineBackupSet false gives false. The same text entered
        /// again fires the events again.
        /// </summary>
        public string SearchText
        {
            get
            {
                return searchText;
            }

            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    searchText = value;
                    bool IsItOnline = true;
                    if (IsBackupTabSelected)
                    {
                        if (!IsOnlineBackupSet)
                        {
                            IsItOnline = false;
                        }
                    }
                    else if (IsRestoreTabSelected && !IsOnlineRestoreVisible)
                    {
                        IsItOnline = false;
                    }

                    // Order matters: the restore tab is enabled and RestoreTabStatus updated
                    // before SearchTextReceived listeners run.
                    EnableRestoreTab?.Invoke();
                    RestoreTabStatus = IsItOnline;
                    SearchTextReceived?.Invoke(value, IsItOnline);
                    RaisePropertyChanged("SearchText");
                }
            }
        }

        /// <summary>
        /// Every assignment of false fires ResetSearchText, even if search was already hidden.
        /// </summary>
        public bool IsSearchVisible
        {
            get
            {
                return isSearchVisible;
            }

            set
            {
                isSearchVisible = value;
                if (!isSearchVisible)
                {
                    ResetSearchText?.Invoke();
                }
                RaisePropertyChanged("IsSearchVisible");
            }
        }

        public bool RestoreTabStatus
        {
            get
            {
                return restoreTabStatus;
            }

            set
            {
                if (IsOnlineRestoreVisible != value)
                {
                    restoreTabStatus = value;
                    RestoreTypeUpdated?.Invoke(value);
                    RaisePropertyChanged("RestoreTabStatus");
                }
            }
        }

        /// <summary>
        /// The event fires only when the scheduler becomes visible, with an empty backup set name.
        /// PropertyChanged is raised even when the value is unchanged.
        /// </summary>
        public bool IsSchedulerVisible
        {
            get
            {
                return isSchedulerVisible;
            }

            set
            {
                if (isSchedulerVisible != value)
                {
                    isSchedulerVisible = value;

                    if (value)
                    {
                        SchedulerVisibleStatusReceived?.Invoke(IsSchedulerVisible);
                    }
                }

                RaisePropertyChanged("IsSchedulerVisible");
            }
        }

        /// <summary>
        /// Trigger flag: each assignment of true fires ComputerNameChanged.
        /// </summary>
        public bool IsComputerNameChanged
        {
            get
            {
                return isComputerNameChanged;
            }

            set
            {
                isComputerNameChanged = value;
                if (value)
                {
                    ComputerNameChanged?.Invoke();
                }

                RaisePropertyChanged("IsComputerNameChanged");
            }
        }

        /// <summary>
        /// Compared by reference, so changing the same list in place and assigning it again raises
        /// nothing.
        /// </summary>
        public List<string> NetworkItems
        {
            get
            {
                return networkItems;
            }

            set
            {
                if (networkItems != value)
                {
                    networkItems = value;

                    MappedDriveVisibilityStatusReceived?.Invoke(value);

                    UpdateOnlineTreeviewItems?.Invoke(value);

                    RaisePropertyChanged("NetworkItems");
                }
            }
        }

        public string OnGoingBackupProcess
        {
            get
            {
                return onGoingBackupProcess;
            }

            set
            {
                if (onGoingBackupProcess != value)
                {
                    onGoingBackupProcess = value;
                    RaisePropertyChanged("OnGoingBackupProcess");
                }
            }
        }

        /// <summary>
        /// Only the end of a backup while the backup tab is selected sends false to
        /// ShowBackupProgressInTab; showing progress outside the tab is handled in
        /// IsBackupTabSelected.
        /// </summary>
        public bool IsBackupInProgress
        {
            get
            {
                return isBackupInProgress;
            }

            set
            {
                if (isBackupInProgress != value)
                {
                    isBackupInProgress = value;

                    if (IsBackupTabSelected && !value)
                    {
                        ShowBackupProgressInTab?.Invoke(IsBackupInProgress);
                    }

                    RaisePropertyChanged("IsBackupInProgress");
                }
            }
        }

        /// <summary>
        /// Each assignment of true fires ForceStopLocalBackup, even if already true.
        /// </summary>
        public bool IsLocalBackupOverridden
        {
            get
            {
                return isLocalBackupOverridden;
            }

            set
            {
                isLocalBackupOverridden = value;
                if (value)
                {
                    ForceStopLocalBackup?.Invoke();
                }

                RaisePropertyChanged("IsLocalBackupOverridden");
            }
        }

        public delegate void ForceStopLocalBackupHandler();

        public event ForceStopLocalBackupHandler ForceStopLocalBackup;

        public delegate void ShowBackupProgressInTabHandler(bool showBackupProgress);

        public event ShowBackupProgressInTabHandler ShowBackupProgressInTab;

        public delegate void NotifyBackupProgressHandler(string backupProgress);

        public event NotifyBackupProgressHandler NotifyBackupProgress;

        /// <summary>
        /// Listeners of NotifyBackupProgress receive each new value; repeating the same value
        /// raises nothing.
        /// </summary>
        public string BackupProgressPercentage
        {
            get
            {
                return backupProgressPercentage;
            }

            set
            {
                if (backupProgressPercentage != value)
                {
                    backupProgressPercentage = value;
                    NotifyBackupProgress?.Invoke(value);
                    RaisePropertyChanged("IsBackupInProgress");
                }
            }
        }
        /// <summary>
        /// Listeners of NotifyRestoreProgress receive each new value; repeating the same value
        /// raises nothing.
        /// </summary>
        public string RestoreProgressPercentage
        {
            get
            {
                return restoreProgressPercentage;
            }

            set
            {
                if (restoreProgressPercentage != value)
                {
                    restoreProgressPercentage = value;
                    NotifyRestoreProgress?.Invoke(value);
                    RaisePropertyChanged("IsRestoreInProgress");
                }
            }
        }

        public string ScheduledBackupSet
        {
            get
            {
                return scheduledBackupSet;
            }

            set
            {
                if (scheduledBackupSet != value)
                {
                    scheduledBackupSet = value;
                    RaisePropertyChanged("ScheduledBackupSet");
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanged on every assignment, even when unchanged.
        /// </summary>
        public bool IsSchedulerBackupInProgress
        {
            get
            {
                return isSchedulerBackupInProgress;
            }

            set
            {
                isSchedulerBackupInProgress = value;
                RaisePropertyChanged("IsSchedulerBackupInProgress");
            }
        }

        /// <summary>
        /// Plain flag with no notification.
        /// </summary>
        public bool IsLocalBackupStopped
        {
            get;
            set;
        }

        /// <summary>
        /// Acts only when the visibility actually changes. It writes the backing field directly, so
        /// the IsSchedulerVisible setter does not also fire the event with an empty name. The
        /// caller's name only seeds the profile read, because the result is always replaced.
        /// Example: profile BackupSet "FILE_FOLDER" with profile name "Home" gives "Default
        /// BackupSet_Home"; any other value gives "IDMachineBkset". Listeners are told for both
        /// showing and hiding.
        /// </summary>
        public void SetSchedulerVisibility(bool status, string backupSetName = "")
        {
            if (IsSchedulerVisible != status)
            {
                isSchedulerVisible = status;
                RaisePropertyChanged("IsSchedulerVisible");

                {
                    string BackupSetChoosen = backupSetName;
                    // Reads the "BackupSet" entry from the profile file under AppPath plus
                    // IBCOMMON, using the IBWINIDRIVEINI and IBACKUPIDRIVE names from
                    // ClientConstants.
                    ObjUtil.ReadUserProfile(AppPath + ClientConstants.IBCOMMON + "\\", ClientConstants.IBWINIDRIVEINI, ClientConstants.IBACKUPIDRIVE, "BackupSet", ref BackupSetChoosen);
                    if (BackupSetChoosen.ToLowerInvariant() == "file_folder")
                    {
                        backupSetName = "Default BackupSet_" + Utility.CurrentUserData.ProfileName;
                    }
                    else
                    {
                        backupSetName = "IDMachineBkset";
                    }

                    ScheduledBackupSet = backupSetName;
                }

                SchedulerVisibleStatusReceived?.Invoke(status, backupSetName);
            }
        }

        public delegate void LoadSettingsHandler();
        public event LoadSettingsHandler LoadSettings;

        public delegate void UnLoadSettingsHandler();
        public event UnLoadSettingsHandler UnLoadSettings;


        public event PostLogoutHandler PostLogoutevent;
        public delegate void PostLogoutHandler();

        /// <summary>
        /// Lets the logout code notify listeners through PostLogoutevent once logout has finished.
        /// </summary>
        public void Logoutcompleted()
        {
            PostLogoutevent?.Invoke();
        }

        public delegate void GoToPreviousTabHandler(string backupSetName);
        public event GoToPreviousTabHandler GoToPreviousTabEventReceived;

        /// <summary>
        /// Relays the backup set name to GoToPreviousTabEventReceived; no state changes here.
        /// </summary>
        public void GoToPreviousTab(string backupSetName)
        {
            GoToPreviousTabEventReceived?.Invoke(backupSetName);
        }

        public delegate void GoToPreviousFromSettings();
        public event GoToPreviousFromSettings GoToPreviousFromSettingsEvent;

        public void GoToPreviousTabFromSettings()
        {
            GoToPreviousFromSettingsEvent?.Invoke();
        }

        /// <summary>
        /// The event fires before the value is stored, so handlers that read the property still see
        /// the old value. No PropertyChanged is raised.
        /// </summary>
        public bool IsExcludeChangedRestartBackupEnabled
        {
            get
            {
                return isExcludeChangedRestartBackupEnabled;
            }
            set
            {
                if (value)
                {
                    ExcludelistchangedBackupRestartEvent?.Invoke();

                }

                isExcludeChangedRestartBackupEnabled = value;
            }
        }

        public delegate void BackupRestartHandler();
        public event BackupRestartHandler BackupRestartEvent;

        public delegate void RestoreTabSelected(bool val);
        public event RestoreTabSelected RestoreTabSelectedStatusReceived;

        /// <summary>
        /// Handlers of BackupVerifyNowEvent run before the new value is stored, and bindings are
        /// not notified.
        /// </summary>
        public bool IsRestartBackupEnabled
        {
            get
            {
                return isRestartBackupEnabled;
            }
            set
            {
                if (value)
                {
                    BackupVerifyNowEvent?.Invoke();

                }

                isRestartBackupEnabled = value;
            }
        }

        public delegate void NotifyRestoreProgressHandler(string restoreProgress);

        public event NotifyRestoreProgressHandler NotifyRestoreProgress;

        public delegate void ShowRestoreProgressInTabHandler(bool showRestoreProgress);

        public event ShowRestoreProgressInTabHandler ShowRestoreProgressInTab;

        public delegate void IsRestoreStarted(bool IsRestoreStarted);

        public event IsRestoreStarted SetRestoreProgress;

        /// <summary>
        /// When a restore ends while the restore tab is selected, SetRestoreProgress and then
        /// ShowRestoreProgressInTab both receive false.
        /// </summary>
        public bool IsRestoreInProgress
        {
            get
            {
                return isRestoreInProgress;
            }

            set
            {
                if (isRestoreInProgress != value)
                {
                    isRestoreInProgress = value;

                    if (IsRestoreTabSelected && !value)
                    {
                        SetRestoreProgress?.Invoke(value);
                        ShowRestoreProgressInTab?.Invoke(isRestoreInProgress);
                    }

                    RaisePropertyChanged("IsRestoreInProgress");
                }
            }
        }

        public bool IsRestoreStopped
        {
            get
            {
                return isRestoreStopped;
            }

            set
            {
                isRestoreStopped = value;
            }
        }

        public AuthListType RestoreInProgressType
        {
            get
            {
                return restoreInProgressType;
            }
            set
            {
                restoreInProgressType = value;
            }
        }

        public delegate void BackupVerifyNowHandler();
        public event BackupVerifyNowHandler BackupVerifyNowEvent;

        /// <summary>
        /// BackupVerifyRestartDoneHandlerEvent fires before the value is stored; no
        /// PropertyChanged.
        /// </summary>
        public bool IsVerifyBackupRestartDone
        {
            get
            {
                return isVerifyBackupRestartDone;
            }
            set
            {
                if (value)
                {
                    BackupVerifyRestartDoneHandlerEvent?.Invoke();

                }

                isVerifyBackupRestartDone = value;
            }
        }

        public delegate void ExcludelistchangedBackupRestartHandler();
        public event ExcludelistchangedBackupRestartHandler ExcludelistchangedBackupRestartEvent;

        public delegate void BackupVerifyRestartDoneHandler();
        public event BackupVerifyRestartDoneHandler BackupVerifyRestartDoneHandlerEvent;

        /// <summary>
        /// Trigger flag: each assignment of true fires SchedulerChanged.
        /// </summary>
        public bool IsSchedulerChanged
        {
            get
            {
                return isSchedulerChanged;
            }
            set
            {
                isSchedulerChanged = value;
                if (value)
                {
                    SchedulerChanged?.Invoke();
                }
                RaisePropertyChanged("IsSchedulerChanged");
            }
        }

        public delegate void SchedulerChangedHandler();
        public event SchedulerChangedHandler SchedulerChanged;

        /// <summary>
        /// Re-reads "CurrentLanguage" from the profile on every get. When it is empty, the UI
        /// culture is used only if it is fr-FR, de-DE or es-ES; otherwise an empty string is
        /// returned. Example: an empty profile entry with a de-DE UI culture returns "de-DE", and
        /// with en-US returns "". Each read also overwrites the backing field.
        /// </summary>
        public string CurrentCulture
        {
            get
            {
                string CurrentLanguage = string.Empty;
                ObjUtil.ReadUserProfile(AppPath + ClientConstants.IBCOMMON + "\\", ClientConstants.IBWINIDRIVEINI, ClientConstants.IBACKUPIDRIVE, "CurrentLanguage", ref CurrentLanguage);
                if (string.IsNullOrEmpty(CurrentLanguage))
                {
                    var ss = CultureInfo.CurrentUICulture;
                    if (ss.Name == "fr-FR" || ss.Name == "de-DE" || ss.Name == "es-ES")
                    {
                        CurrentLanguage = ss.Name;
                    }
                }

                currentCulture = CurrentLanguage;

                return currentCulture;
            }
            private set
            {
                currentCulture = value;
            }
        }

        #region Context for secret authentication
        public event UpdateSecretPassword UpdateSecretPasswordEvent;
        private string secretpass;
        /// <summary>
        /// No change check: every assignment raises UpdateSecretPasswordEvent with the new value.
        /// </summary>
        public string SecretPass
        { get { return secretpass; } set { secretpass = value; UpdateSecretPasswordEvent?.Invoke(value); } }
        public delegate void UpdateSecretPassword(string SecretPassword);

        public event UpdateSecretUserName UpdateSecretUserNameEvent;
        private string secretusername;
        /// <summary>
        /// Every assignment raises UpdateSecretUserNameEvent, even for an unchanged value.
        /// </summary>
        public string SecretUsername
        { get { return secretusername; } set { secretusername = value; UpdateSecretUserNameEvent?.Invoke(value); } }
        public delegate void UpdateSecretUserName(string Secretusername);
        #endregion
    }

}
