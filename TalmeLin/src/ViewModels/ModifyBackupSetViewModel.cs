/*
 * Backs the screen that chooses between backing up the entire computer and backing up chosen files
 * and folders. The choice lives in the profile's BackupSet key. It is read when the view model is
 * built and again when BackupViewModel raises OnOpenBackupSet, and it is written only by Save.
 * Views react through static events: OnCheckingFolderView shows the folder tree and
 * OnCheckingEntireComputer hides it. Back, Cancel and Save all raise OnClickingBack followed by
 * OnCheckingEntireComputer.
 */
using IDComponent;
using IDComponent.AppResource;
using IDComponent.BackupRestore;
using IDComponent.Utility;
using System.Windows.Controls;
using TalmeLin.Utility;
using TalmeLin.BaseViewModels;
using TalmeLin.Commands;
using IDComponent.MFTEnumeration;
using IDComponent.TCP;

namespace TalmeLin.ViewModels
{
    public class ModifyBackupSetViewModel : BaseViewModel
    {
        private Util objUtil;
        /// <summary>
        /// Resource names looked up once in the constructor; APPDATA_PATH + IBCOMMON + "\\" is the
        /// folder used for every BackupSet read and write.
        /// </summary>
        private string IBWINSERVERINI = string.Empty, IBWINIDRIVEINI = string.Empty, IBACKUPIDRIVE = string.Empty, IBCOMMON = string.Empty, APPDATA_PATH = string.Empty;

        private string drives = string.Empty;
        private bool isEntireComputer = false;
        private string temp_backupset = string.Empty;        

        public RelayCommand SaveCommand { get; set; }
        public RelayCommand CancelCommand { get; set; }
        public RelayCommand EntireComputerViewCommand { get; set; }
        public RelayCommand ShowTreeViewCommand { get; set; }
        public RelayCommand BackCommand { get; set; }

        /// <summary>
        /// Static, so a handler attached here receives these events from every instance.
        /// </summary>
        public static event GoBack OnClickingBack;
        public static event ShowBckTree OnCheckingFolderView;
        public static event HideBackTree OnCheckingEntireComputer;
        public static event SaveTreeContents OnSavingTree;

        private string total_Mem { get; set; }
        public string Total_Mem
        {
            get { return total_Mem; }
            set
            {
                total_Mem = value;
                RaisePropertyChanged("Total_Mem");
            }
        }
        public string Drives
        {
            get { return drives; }
            set
            {
                drives = value;
                RaisePropertyChanged("Drives");
            }
        }
        public bool IsEntireComputer
        {
            get { return isEntireComputer; }
            set
            {
                isEntireComputer = value;
                RaisePropertyChanged("IsEntireComputer");
            }
        }
        public ModifyBackupSetViewModel()
        {
            objUtil = new Util(CurrentUserData.AppPath, CurrentUserData.ExePath, CurrentUserData.ProfileName);
            IBWINSERVERINI = ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
            IBWINIDRIVEINI = ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
            IBACKUPIDRIVE = ResourceDictionary.Resources.GetResource("IBACKUPIDRIVE");
            IBCOMMON = ResourceDictionary.Resources.GetResource("IBCOMMON");
            APPDATA_PATH = CurrentUserData.AppPath;
            objUtil.ReadUserProfile(APPDATA_PATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "BackupSet", ref temp_backupset);
            // Only the exact value FILE_FOLDER selects the folder view; any other value, including
            // an empty or missing one, means entire computer.
            if (temp_backupset == "FILE_FOLDER")
									{
										IsEntireComputer = false;
									}
									else
									{
										IsEntireComputer = true;
									}

            SaveCommand = new RelayCommand(ExecuteSave, CanExecuteSave);
            CancelCommand = new RelayCommand(ExecuteCancel, CanExecuteCancel);
            EntireComputerViewCommand = new RelayCommand(ExecuteShowEntireComputer, CanExecuteShowEntireComputer);
            ShowTreeViewCommand = new RelayCommand(ExecuteShowTreeView, CanExecuteShowTreeView);
            BackCommand = new RelayCommand(ExecuteBack, CanExecuteBack);
            // Assigned to the field rather than the property, so no change notification is raised
            // here.
            drives = "C, D, F";

            // Each new instance adds its own handler to this static event.
            BackupViewModel.OnOpenBackupSet += BackupViewModel_OnOpenBackupSet;
        }

        /// <summary>
        /// Rereads the stored choice so the screen matches what is saved. It raises
        /// OnCheckingFolderView only when folders were chosen; nothing is raised for entire
        /// computer.
        /// </summary>
        private void BackupViewModel_OnOpenBackupSet()
        {
            objUtil.ReadUserProfile(APPDATA_PATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "BackupSet", ref temp_backupset);
            if (temp_backupset == "FILE_FOLDER")
            {
                IsEntireComputer = false;
            }
            else
            {
                IsEntireComputer = true;
            }
            if (!IsEntireComputer)
            {
                OnCheckingFolderView?.Invoke();
            }
        }

        private bool CanExecuteBack(object obj)
        {
            return true;
        }

        /// <summary>
        /// Leaves without writing BackupSet, first telling the view to go back and then hiding the
        /// folder tree.
        /// </summary>
        private void ExecuteBack(object obj)
        {
            OnClickingBack?.Invoke();
            OnCheckingEntireComputer?.Invoke();
        }

        private bool CanExecuteShowTreeView(object obj)
        {
            return true;
        }

        /// <summary>
        /// Changes only the in-memory choice; the profile changes only when Save runs.
        /// </summary>
        private void ExecuteShowTreeView(object obj)
        {
            IsEntireComputer = false;
            OnCheckingFolderView?.Invoke();
        }

        private bool CanExecuteShowEntireComputer(object obj)
        {
            return true;
        }

        private void ExecuteShowEntireComputer(object obj)
        {
            IsEntireComputer = true;
            OnCheckingEntireComputer?.Invoke();
        }

        private bool CanExecuteCancel(object obj)
        {
            return true;
        }

        /// <summary>
        /// Same as Back. IsEntireComputer keeps any unsaved toggle, but the next OnOpenBackupSet
        /// rereads the stored value.
        /// </summary>
        private void ExecuteCancel(object obj)
        {
            OnClickingBack?.Invoke();
            OnCheckingEntireComputer?.Invoke();
        }

        private bool CanExecuteSave(object obj)
        {
            return true;
        }

        /// <summary>
        /// Persists the toggle as ENTIRE_COMPUTER or FILE_FOLDER, the values the read side checks,
        /// then leaves the screen the same way Back does.
        /// </summary>
        private void ExecuteSave(object obj)
        {
            if (IsEntireComputer)
            {
                objUtil.WriteUserProfile(APPDATA_PATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "BackupSet", "ENTIRE_COMPUTER");
            }
            else
            {
                objUtil.WriteUserProfile(APPDATA_PATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "BackupSet", "FILE_FOLDER");
            }
            OnClickingBack?.Invoke();
            OnCheckingEntireComputer?.Invoke();
        }
    }
}
