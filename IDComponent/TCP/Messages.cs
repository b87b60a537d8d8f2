using System.Collections.Generic;
using IDComponent.MFTEnumeration;

namespace IDComponent.TCP
{
    /// <summary>A plain command with its text argument, sent by the service and by its clients.</summary>
    public class TCPCommand : TCPMessage
    {
        public Commands Command { get; set; }

        public TCPCommand(Commands command, string contents)
        {
            Type = MessageType.TCPCommand;
            Command = command;
            Contents = contents;
            IsProfileSpecific = true;
        }
    }

    /// <summary>A user signed in (Contents) in place of PreviousUser.</summary>
    public class LoginCommand : TCPCommand
    {
        public string PreviousUser { get; set; }

        public LoginCommand(bool isProfileSpecific, string contents, string previousUser)
            : base(Commands.WM_LOGIN_CHANGE, contents)
        {
            IsProfileSpecific = isProfileSpecific;
            PreviousUser = previousUser;
        }
    }

    /// <summary>Pause ("1") or resume ("0") of scheduled or rsync backups of a user.</summary>
    public class PauseCommand : TCPMessage
    {
        public PauseType PauseType { get; set; }
        public string UserName { get; set; }

        public PauseCommand(PauseType pauseType, string userName, string contents)
        {
            PauseType = pauseType;
            UserName = userName;
            Contents = contents;
        }
    }

    /// <summary>Progress of a running operation; Contents is "optype::data".</summary>
    public class ProgressResponse : TCPMessage
    {
        public OpType OpType { get; set; }
        public string ClientID { get; set; }
        public IDictionary<string, string> JObjectContent { get; set; }

        public ProgressResponse()
        {
            Type = MessageType.TCPResponse;
        }
    }

    /// <summary>End of a backup or restore: OpType is "backup", "schbackup" or "restore".</summary>
    public class BackupRestoreResult : TCPMessage
    {
        public string UserName { get; set; }
        public string OpType { get; set; }
        public bool Result { get; set; }
        public string Errors { get; set; }
        public bool IsCDP { get; set; }
        public bool IsLocalBackup { get; set; }
        public string SessionFile { get; set; }
    }

    /// <summary>File count and size of a backup set (Contents is the set name).</summary>
    public class BackupEnumerationStats : TCPMessage
    {
        public long FileCount { get; set; }
        public long FileSize { get; set; }
    }

    /// <summary>The GUI asks the service to run (or kill) an engine job; Contents holds its arguments.</summary>
    public class ApplicationCommand : TCPMessage
    {
        public string Source { get; set; }
        public ApplicationCommands Command { get; set; }
        public int ProcessId { get; set; }
        public string UserName { get; set; }
        public string BackupSetName { get; set; }

        public ApplicationCommand(string source, ApplicationCommands command, string contents, int processId, string userName, string backupSetName = "")
        {
            Source = source;
            Command = command;
            Contents = contents;
            ProcessId = processId;
            UserName = userName;
            BackupSetName = backupSetName;
        }
    }

    /// <summary>Stop ("1") of the user's running backup (IsBackup) or restore.</summary>
    public class BkpRestStopCommand : TCPMessage
    {
        public string UserName { get; set; }
        public bool IsBackup { get; set; }

        public BkpRestStopCommand(string userName, bool isBackup, string contents)
        {
            UserName = userName;
            IsBackup = isBackup;
            Contents = contents;
        }
    }

    /// <summary>The content of a backup set was changed by a client.</summary>
    public class BackupSetContentChanged : TCPMessage
    {
        public string UserName { get; set; }
        public string BackupSetName { get; set; }
        public BackupSetChangeType ChangeType { get; set; }
        public List<string> BackupSetContent { get; set; }
        public EnumRequestSource RequestSource { get; set; }

        public BackupSetContentChanged(string userName, string backupSetName, bool isProfileSpecific, BackupSetChangeType changeType,
            List<string> backupSetContent, string contents, EnumRequestSource requestSource)
        {
            UserName = userName;
            BackupSetName = backupSetName;
            IsProfileSpecific = isProfileSpecific;
            ChangeType = changeType;
            BackupSetContent = backupSetContent;
            Contents = contents;
            RequestSource = requestSource;
        }
    }

    /// <summary>Asks the service to reload the users' info (dedup server).</summary>
    public class UpdateUsersInfoCommand : TCPMessage
    {
    }

    /// <summary>Asks the service for the local SQL Server instances.</summary>
    public class SQLInstanceList : TCPMessage
    {
    }

    /// <summary>Asks the service to sign in to Office 365 and list the mailboxes.</summary>
    public class Office365LoginCommand : TCPMessage
    {
        public string UserName { get; set; }
        public string Password { get; set; }

        public Office365LoginCommand(string userName, string password, string profileName)
        {
            UserName = userName;
            Password = password;
            ProfileName = profileName;
        }
    }

    /// <summary>The service's answer to an advanced-backup request; Response holds its data.</summary>
    public class AdvanceBackupResponse : TCPMessage
    {
        public AdvanceCommands CommandType { get; set; }
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; }
        public object Response { get; set; }
    }
}
