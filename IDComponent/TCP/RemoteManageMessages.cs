using System.Collections.Generic;

namespace IDComponent.TCP
{
    // Messages that tell the service's remote management (web console) that local data changed.

    /// <summary>The schedule of a user changed; DeleteSchBkpset names a set whose schedule was removed.</summary>
    public class RemoteManageSchCommand : TCPMessage
    {
        public string UserName { get; set; }
        public string SchContent { get; set; }
        public string DeleteSchBkpset { get; set; }
    }

    /// <summary>A backup set of a user changed (Contents: the local backup drive, where one was set).</summary>
    public class RemoteManageBkpSetCommand : TCPMessage
    {
        public string UserName { get; set; }
        public string BackupSetName { get; set; }

        public RemoteManageBkpSetCommand(string userName, string backupSetName, string profileName, string contents)
        {
            UserName = userName;
            BackupSetName = backupSetName;
            ProfileName = profileName;
            Contents = contents;
        }
    }

    /// <summary>A backup set was changed from the Explorer context menu.</summary>
    public class BackupSetChangedFromContextMenu : TCPMessage
    {
        public string UserName { get; set; }
        public string BackupSetName { get; set; }
    }

    /// <summary>The settings of a user changed.</summary>
    public class RemoteManageSettingsCommand : TCPMessage
    {
        public string UserName { get; set; }

        /// <param name="section">Not used; every caller passes an empty value.</param>
        /// <param name="key">Not used; every caller passes an empty value.</param>
        /// <param name="value">Not used; every caller passes an empty value.</param>
        public RemoteManageSettingsCommand(string userName, string profileName, string section, string key, string value, bool isProfileSpecific)
        {
            UserName = userName;
            ProfileName = profileName;
            IsProfileSpecific = isProfileSpecific;
        }
    }

    /// <summary>New log entries of a user.</summary>
    public class RemoteManageLogCommand : TCPMessage
    {
        public string UserName { get; set; }
    }

    /// <summary>The backup set names of a user changed.</summary>
    public class RemoteManagBkpsetNameCommand : TCPMessage
    {
        public string UserName { get; set; }
    }

    /// <summary>Remote management of a user turned on (Contents "0") or off ("1").</summary>
    public class RemoteManageStatusCommand : TCPMessage
    {
        public string UserName { get; set; }

        public RemoteManageStatusCommand(string userName, string contents)
        {
            UserName = userName;
            Contents = contents;
        }
    }

    /// <summary>Archive cleanup settings, for the web console.</summary>
    public class RemoteManagArchiveCleanupCommand : TCPMessage
    {
        public IDictionary<string, string> JObjectContent { get; set; }
    }

    /// <summary>This computer adopted the backups of an old one.</summary>
    public class RemoteManageAdoptionRequestCommand : TCPMessage
    {
        public string UserName { get; set; }
        public string CurrentProfName { get; set; }
        public string OldMachineProfile { get; set; }
        public string OldMacID { get; set; }
        public bool IsOldDataRequired { get; set; }
        public string OldDeviceID { get; set; }

        public RemoteManageAdoptionRequestCommand(string userName, string currentProfName, string oldMachineProfile, string oldMacID,
            bool isOldDataRequired, string oldDeviceID, bool isProfileSpecific)
        {
            UserName = userName;
            CurrentProfName = currentProfName;
            OldMachineProfile = oldMachineProfile;
            OldMacID = oldMacID;
            IsOldDataRequired = isOldDataRequired;
            OldDeviceID = oldDeviceID;
            IsProfileSpecific = isProfileSpecific;
        }
    }

    /// <summary>The computer's nick name (Contents) changed.</summary>
    public class UpdateNickName : TCPMessage
    {
        public string UserName { get; set; }

        public UpdateNickName(string userName, string contents, string profileName)
        {
            UserName = userName;
            Contents = contents;
            ProfileName = profileName;
        }
    }

    /// <summary>Remote management stops because the user was logged off for an adoption.</summary>
    public class RemoteManageStopCommand : TCPMessage
    {
        public string UserName { get; set; }
    }
}
