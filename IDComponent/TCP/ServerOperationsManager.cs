using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using IDComponent.Scheduler;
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
    /// It runs the backups and restores the clients ask for (ApplicationCommand Backup, BackupNow,
    /// Restore, whose Contents is CommandBuilder text) through the scheduler's engine code, one
    /// operation at a time as the scheduler does, and stops them (BkpRestStopCommand "1",
    /// KILL_APP) with "3" in their terminate file.
    /// </summary>
    public class ServerOperationsManager
    {
        private static readonly object instanceLock = new object();
        private static ServerOperationsManager instance;
        private readonly object lockObj = new object();
        private readonly List<RunningOperation> running = new List<RunningOperation>();
        private SchBackup jobRunner;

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
                        IDComponent.TCPIP.Instance.MessageReceived += instance.Server_MessageReceived;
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
            public string TerminateFile;
        }

        /// <summary>Records a running "backup" or "restore" of the user and profile (and the file that stops it).</summary>
        public void OperationStarted(string userName, string profileName, string opType, string backupSetName, string terminateFile = "")
        {
            lock (lockObj)
            {
                running.RemoveAll(x => Same(x, userName, profileName, opType));
                running.Add(new RunningOperation { UserName = userName ?? string.Empty, ProfileName = profileName ?? string.Empty, OpType = Kind(opType), BackupSetName = backupSetName ?? string.Empty, TerminateFile = terminateFile });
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

        private void Server_MessageReceived(object sender, TCPMessage message)
        {
            try
            {
                ApplicationCommand command = message as ApplicationCommand;
                BkpRestStopCommand stop = message as BkpRestStopCommand;
                if (command != null && command.Command == ApplicationCommands.KILL_APP)
                    StopOperation(Util.GetAttributeValue("username=\"", command.Contents), Util.GetAttributeValue("optype=\"", command.Contents));
                else if (command != null)
                {
                    // The client's reader thread goes on reading its messages (a stop among them).
                    GlobalType.StructParams job = CommandBuilder.Parse(command.Contents);
                    new Thread(() => RunOperation(job, command.ProfileName)) { IsBackground = true }.Start();
                }
                else if (stop != null && stop.Contents == "1")
                    StopOperation(stop.UserName, stop.IsBackup ? "backup" : "restore");
            }
            catch (Exception ex)
            {
                TCPServer.WriteTrace("ServerOperationsManager.Server_MessageReceived: " + ex.Message);
            }
        }

        /// <summary>Runs a client's job unless an operation runs already; its BackupRestoreResult ends it.</summary>
        private void RunOperation(GlobalType.StructParams job, string profileName)
        {
            string opType = Kind(job.sOpType);
            string termFile = job.sAppDataPath + job.sCLUCloseFile;
            lock (lockObj)
            {
                if (IsBackupRestoreRunning())
                {
                    TCPServer.WriteTrace("ServerOperationsManager: " + opType + " of " + job.sUsername + " not started, an operation runs");
                    return;
                }
                OperationStarted(job.sUsername, profileName, opType, job.sBksetName, termFile);
                if (jobRunner == null)
                {
                    jobRunner = new SchBackup(Util.GetLocalPath(), Path.GetDirectoryName(typeof(ServerOperationsManager).Assembly.Location) + @"\");
                    jobRunner.CreateTimerObject();
                }
            }
            bool result = false;
            string errors, sessionFile = job.sSessionFile;
            try
            {
                result = jobRunner.ExecuteJob(job, profileName, termFile, out errors, out sessionFile);
            }
            catch (Exception ex)
            {
                errors = ex.Message;
            }
            OperationEnded(job.sUsername, profileName, opType);
            IDComponent.TCPIP.Instance.SendMessage(new BackupRestoreResult { UserName = job.sUsername, ProfileName = profileName, OpType = opType, Result = result, Errors = errors, IsLocalBackup = job.bIsLocalBackup, SessionFile = sessionFile, IsProfileSpecific = true });
        }

        /// <summary>Writes "3" into the terminate file of the user's running operation of that kind.</summary>
        private void StopOperation(string userName, string opType)
        {
            List<RunningOperation> stopped;
            lock (lockObj)
            {
                stopped = running.Where(x => x.OpType == Kind(opType) && !string.IsNullOrEmpty(x.TerminateFile) && string.Equals(x.UserName, userName, StringComparison.OrdinalIgnoreCase)).ToList();
            }
            foreach (RunningOperation op in stopped)
                File.WriteAllText(op.TerminateFile, "3", Encoding.UTF8);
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
