using System;
using System.Collections.Generic;
using System.Linq;
using IDComponent.Utility;

namespace IDComponent.TCP
{
    public delegate void BackupSetTotalStatsReceivedHandler(string fileName, string userName, string backupsetName, string profileName);

    /// <summary>
    /// The service's record of the backups and restores that run. An operation starts with
    /// OperationStarted (the scheduler's jobs, with the set's name), or when the service tells its
    /// clients so (ProgressOff / ProgressOffRemote "1" for a backup, ProgressOffRestore "1"
    /// for a restore), and ends with
    /// OperationEnded or the BackupRestoreResult the service sends.
    /// </summary>
    public class ServerOperationsManager
    {
        private static readonly object instanceLock = new object();
        private static ServerOperationsManager instance;
        private readonly object lockObj = new object();
        private readonly List<RunningOperation> running = new List<RunningOperation>();

        public event BackupSetTotalStatsReceivedHandler BackupSetTotalStatsReceived;

        public static ServerOperationsManager Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new ServerOperationsManager();
                        IDComponent.TCPIP.Instance.ServerMessageSent += instance.Server_MessageSent;
                    }
                    return instance;
                }
            }
        }

        private class RunningOperation
        {
            public string UserName;
            public string ProfileName;
            public string OpType;
            public string BackupSetName;
        }

        /// <summary>Records a running "backup" or "restore" of the user and profile.</summary>
        public void OperationStarted(string userName, string profileName, string opType, string backupSetName)
        {
            lock (lockObj)
            {
                running.RemoveAll(x => Same(x, userName, profileName, opType));
                running.Add(new RunningOperation { UserName = userName ?? string.Empty, ProfileName = profileName ?? string.Empty, OpType = Kind(opType), BackupSetName = backupSetName ?? string.Empty });
            }
        }

        /// <summary>Ends a recorded operation.</summary>
        public void OperationEnded(string userName, string profileName, string opType)
        {
            lock (lockObj)
            {
                running.RemoveAll(x => Same(x, userName, profileName, opType));
            }
        }

        /// <summary>True while an operation of that kind ("backup" or "restore") runs for the user or the profile.</summary>
        public bool IsBackupRunning(string userName, string profileName, string opType)
        {
            lock (lockObj)
            {
                return running.Any(x => x.OpType == Kind(opType) &&
                    ((!string.IsNullOrEmpty(userName) && string.Equals(x.UserName, userName, StringComparison.OrdinalIgnoreCase)) ||
                     (!string.IsNullOrEmpty(profileName) && string.Equals(x.ProfileName, profileName, StringComparison.OrdinalIgnoreCase))));
            }
        }

        /// <summary>True while any backup or restore runs.</summary>
        public bool IsBackupRestoreRunning()
        {
            lock (lockObj)
            {
                return running.Count > 0;
            }
        }

        /// <summary>
        /// SendBackupSetToClient: tells each profile's clients which backup set is running
        /// (RunningBackupsetName, empty when none), e.g. before the machine shuts down.
        /// </summary>
        public void ChangeBackupStatus(Actions action)
        {
            if (action != Actions.SendBackupSetToClient)
                return;
            List<RunningOperation> backups;
            lock (lockObj)
            {
                backups = running.Where(x => x.OpType == "backup").ToList();
            }
            if (backups.Count == 0)
                IDComponent.TCPIP.Instance.SendMessage(new TCPCommand(Commands.RunningBackupsetName, string.Empty));
            foreach (RunningOperation op in backups)
                IDComponent.TCPIP.Instance.SendMessage(new TCPCommand(Commands.RunningBackupsetName, op.BackupSetName) { ProfileName = op.ProfileName, IsProfileSpecific = true });
        }

        private void Server_MessageSent(object sender, MessageEventArgs e)
        {
            try
            {
                TCPCommand command = e.Message as TCPCommand;
                BackupRestoreResult result = e.Message as BackupRestoreResult;
                if (command != null && command.Contents == "1" && (command.Command == Commands.ProgressOff || command.Command == Commands.ProgressOffRemote))
                    OperationStarted(string.Empty, command.ProfileName, "backup", string.Empty);
                else if (command != null && command.Contents == "1" && command.Command == Commands.ProgressOffRestore)
                    OperationStarted(string.Empty, command.ProfileName, "restore", string.Empty);
                else if (result != null)
                    OperationEnded(result.UserName, result.ProfileName, result.OpType);
            }
            catch (Exception)
            { }
        }

        private static string Kind(string opType)
        {
            return (opType ?? string.Empty).ToLowerInvariant().Contains("restore") ? "restore" : "backup";
        }

        private static bool Same(RunningOperation op, string userName, string profileName, string opType)
        {
            return op.OpType == Kind(opType) &&
                ((!string.IsNullOrEmpty(userName) && string.Equals(op.UserName, userName, StringComparison.OrdinalIgnoreCase)) ||
                 (!string.IsNullOrEmpty(profileName) && string.Equals(op.ProfileName, profileName, StringComparison.OrdinalIgnoreCase)));
        }
    }
}
