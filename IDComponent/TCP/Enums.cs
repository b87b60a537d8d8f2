/*
 * Enumerations for the values that TCP messages carry between the service and its clients: command
 * codes, operation and pause kinds, application and advanced-backup requests, and server actions.
 * No member has an explicit value, so each one's number is its position from zero, and inserting a
 * member shifts the numbers of all members after it.
 */
namespace IDComponent.TCP
{
    /// <summary>The command a TCPCommand carries, in both directions.</summary>
    public enum Commands
    {
        // Client to service
        ACTIVETEST,
        REGTRAY,
        ACCOUNTLOGGEDIN,
        REPORTSUSERNAME,
        LASTBACKUP,
        SENDCACHE,
        CDP_Status,
        DisableAllSchedule,
        LanguageChanged,
        FocusApplication,
        OpenProductDetails,
        ShowProgress,
        REMOTE_MANAGE_ENABLE_BACKUP,
        RunningBackupsetName,
        RunningBackupsetVersionInfo,
        TASK_PAUSED,
        TASK_PAUSED_SCH,

        // Service to clients
        WM_SERVICEACTIVE,
        SUCC,
        STARTORASTOP,
        TESTSERVICE,
        STOPSERVICE,
        NEWSOCKETMESSAGE,
        LOGOUT,
        WM_PREF,
        WM_PREF_PROXY,
        WM_PREF_EXCL,
        WM_SCH_PROG,
        WM_MAINAPPMIN,
        WM_ERR_REP,
        WM_LOGIN_CHANGE,
        WM_MNGALLSCH,
        WM_NOTIFYBACK,
        WM_QUOTA_LIMIT,
        SCHJOBSTARTED,
        WM_NOSCHEDULER,
        WM_PAUSECMD,
        WM_SYNCCMD,
        WM_SCHSTATUSCHANGE,
        WM_CLIENTRESTART,
        WM_RESTARTSYNC,
        SYNCFOLDERCHANGE,
        SYNCPASSWORDRESET,
        BACKUPREPORTNOTIFICATION,
        WM_USER_LOGOUT,
        LOGMESSAGE,
        WM_RUN_ONTIMESCHEDULE,
        UPDATESTORTESTTEXT,
        WM_INTERACTIVE,
        WM_RESTART_APP,
        UTILDATAEXE,
        CMD_SEND_NOTIFICATION_TO_CP,
        /// <summary>
        /// When TCPClient's reader receives a TCPCommand with this code, it raises CloseApp after
        /// the MessageReceived handlers have run.
        /// </summary>
        CMD_KILL_PROCESS,
        SCHEDULED_INCLUDE_WEEKDAYS,

        // Within the service (remote management)
        ProgressOff,
        ProgressOffRemote,
        ProgressOffRestore,
        Account,
        BackupsetNames,
        RemoveDevice
    }

    /// <summary>The operation a ProgressResponse reports on.</summary>
    public enum OpType
    {
        Default,
        Remote,
        Local,
        RestoreRemote,
        SCHEDULE,
        NONSCHEDULE,
        SCHBACKUP
    }

    /// <summary>
    /// Chooses which backups a PauseCommand pauses or resumes for its user: scheduled backups or
    /// rsync backups.
    /// </summary>
    public enum PauseType
    {
        SchBackupPause,
        RSyncBackupPause
    }

    /// <summary>What the GUI asks the service to do with an ApplicationCommand.</summary>
    public enum ApplicationCommands
    {
        Backup,
        Restore,
        BackupNow,
        /// <summary>
        /// ServerOperationsManager treats this code as a stop request, not a job. It reads the
        /// username and optype attributes from Contents and stops the matching running operation.
        /// </summary>
        KILL_APP
    }

    /// <summary>The request an AdvanceBackupResponse answers.</summary>
    public enum AdvanceCommands
    {
        Office365DBList
    }

    /// <summary>
    /// ServerOperationsManager.ChangeBackupStatus acts only on SendBackupSetToClient and returns at
    /// once for any other value.
    /// </summary>
    public enum Actions
    {
        SendBackupSetToClient
    }
}
