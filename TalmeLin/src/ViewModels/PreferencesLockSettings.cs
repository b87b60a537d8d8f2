/*
 * Holds fourteen independent boolean lock flags, each kept in a private backing field and exposed
 * through a public property whose setter stores the new value and then passes that property's own
 * name to RaisePropertyChanged, inherited from BaseViewModel. There is no constructor and no flag
 * reads another, so every flag starts as false until a caller sets it. The setters do not compare
 * against the old value, so assigning the same value again still makes the notification call.
 */
using TalmeLin.BaseViewModels;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace TalmeLin.ViewModels
{
    public class PreferencesLockSettings : BaseViewModel
    {
        /// <summary>
        /// Backing fields for the properties below; as plain bool fields they default to false, and
        /// in this class each one is read and written only by its matching property.
        /// </summary>
        private bool isCDPLocked;
        private bool isSoftwareUpdatesAlertLocked;
        private bool isPowerOffCheckLocked;
        private bool isWakeUpCheckLocked;
        private bool isWhereToSaveBeforeRestoreLocked;
        private bool isSchBkpFailureAlertLocked;
        private bool isIgnoreProtectionErrorsLocked;
        private bool isAutoPauseCheckLocked;
        private bool isExcludeLocked;
        private bool isFailurePercLocked;
        private bool isMissingPercLocked;
        private bool isVerifyBkpSetLocked;
        private bool isUpldMultiChunksLocked;
        private bool isOpenFileBkpLocked;

        /// <summary>
        /// Every property below repeats one pattern: the getter returns its field, and the setter
        /// writes the field before calling RaisePropertyChanged, so a handler that reads the
        /// property back during the notification sees the new value rather than the old one.
        /// </summary>
        public bool IsCDPLocked
        {
            get
            {
                return isCDPLocked;
            }
            set
            {
                isCDPLocked = value;
                // nameof keeps the passed name in step with the property if it is renamed, whereas
                // a hand-typed string could drift and name a property that no longer exists.
                RaisePropertyChanged(nameof(IsCDPLocked));
            }
        }
        public bool IsSoftwareUpdatesAlertLocked
        {
            get
            {
                return isSoftwareUpdatesAlertLocked;
            }
            set
            {
                isSoftwareUpdatesAlertLocked = value;
                RaisePropertyChanged(nameof(IsSoftwareUpdatesAlertLocked));
            }
        }
        public bool IsPowerOffCheckLocked
        {
            get
            {
                return isPowerOffCheckLocked;
            }
            set
            {
                isPowerOffCheckLocked = value;
                RaisePropertyChanged(nameof(IsPowerOffCheckLocked));
            }
        }
        public bool IsWakeUpCheckLocked
        {
            get
            {
                return isWakeUpCheckLocked;
            }
            set
            {
                isWakeUpCheckLocked = value;
                RaisePropertyChanged(nameof(IsWakeUpCheckLocked));
            }
        }
        public bool IsWhereToSaveBeforeRestoreLocked
        {
            get
            {
                return isWhereToSaveBeforeRestoreLocked;
            }
            set
            {
                isWhereToSaveBeforeRestoreLocked = value;
                RaisePropertyChanged(nameof(IsWhereToSaveBeforeRestoreLocked));
            }
        }
        public bool IsSchBkpFailureAlertLocked
        {
            get
            {
                return isSchBkpFailureAlertLocked;
            }
            set
            {
                isSchBkpFailureAlertLocked = value;
                RaisePropertyChanged(nameof(IsSchBkpFailureAlertLocked));
            }
        }
        public bool IsIgnoreProtectionErrorsLocked
        {
            get
            {
                return isIgnoreProtectionErrorsLocked;
            }
            set
            {
                isIgnoreProtectionErrorsLocked = value;
                RaisePropertyChanged(nameof(IsIgnoreProtectionErrorsLocked));
            }
        }
        public bool IsAutoPauseCheckLocked
        {
            get
            {
                return isAutoPauseCheckLocked;
            }
            set
            {
                isAutoPauseCheckLocked = value;
                RaisePropertyChanged(nameof(IsAutoPauseCheckLocked));
            }
        }
        public bool IsExcludeLocked
        {
            get
            {
                return isExcludeLocked;
            }
            set
            {
                isExcludeLocked = value;
                RaisePropertyChanged(nameof(IsExcludeLocked));
            }
        }
        /// <summary>
        /// Like the others, this setter accepts any bool without a guard, so setting true twice in
        /// a row makes two RaisePropertyChanged calls.
        /// </summary>
        public bool IsFailurePercLocked
        {
            get
            {
                return isFailurePercLocked;
            }
            set
            {
                isFailurePercLocked = value;
                RaisePropertyChanged(nameof(IsFailurePercLocked));
            }
        }
        public bool IsMissingPercLocked
        {
            get
            {
                return isMissingPercLocked;
            }
            set
            {
                isMissingPercLocked = value;
                RaisePropertyChanged(nameof(IsMissingPercLocked));
            }
        }
        public bool IsVerifyBkpSetLocked
        {
            get
            {
                return isVerifyBkpSetLocked;
            }
            set
            {
                isVerifyBkpSetLocked = value;
                RaisePropertyChanged(nameof(IsVerifyBkpSetLocked));
            }
        }
        public bool IsUpldMultiChunksLocked
        {
            get
            {
                return isUpldMultiChunksLocked;
            }
            set
            {
                isUpldMultiChunksLocked = value;
                RaisePropertyChanged(nameof(IsUpldMultiChunksLocked));
            }
        }
        /// <summary>
        /// Last of the fourteen flags; adding another means a new field plus a property that
        /// repeats this store-then-notify setter with its own nameof.
        /// </summary>
        public bool IsOpenFileBkpLocked
        {
            get
            {
                return isOpenFileBkpLocked;
            }
            set
            {
                isOpenFileBkpLocked = value;
                RaisePropertyChanged(nameof(IsOpenFileBkpLocked));
            }
        }
    }
}
