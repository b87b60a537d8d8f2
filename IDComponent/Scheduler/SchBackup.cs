using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using IDComponent.AppResource;
using IDComponent.TCP;
using IDComponent.Utility;

namespace IDComponent.Scheduler
{
    /// <summary>
    /// Runs the scheduled jobs of the schedule file: when a job's time has come it starts the
    /// backup engine (resource EngineExe, beside the service) with an argument file, relays the
    /// engine's progress to the clients, and afterwards moves the job to its next run. The file's
    /// status is 1 while the engine runs. The stop file of scheduled jobs (resource SchTermFile,
    /// SchRestoreTermFile for restores) is in the local path; "3" there stops the engine.
    /// </summary>
    public class SchBackup
    {
        #region Constants
        private const string ENGINE_TEMP = "SchBackupTemp";
        #endregion

        #region Fields
        private string m_localPath = string.Empty;
        private string m_exePath = string.Empty;
        private Util objUtil = null;
        private string IBCOMMON = string.Empty;
        private string IBWINIDRIVEINI = string.Empty;
        private string ELMERAIDRIVE = string.Empty;
        private string RESTORE_SET = string.Empty;

        private readonly object runLock = new object();
        private bool bJobRunning = false;
        private Timer progressTimer = null;
        private string sProgressFile = string.Empty;
        private string sProgressProfile = string.Empty;
        private string sLastProgress = string.Empty;
        #endregion

        public SchBackup(string localPath, string exePath)
        {
            m_localPath = localPath ?? string.Empty;
            m_exePath = exePath ?? string.Empty;
            objUtil = new Util(m_localPath, m_exePath);
            IBCOMMON = ResourceDictionary.Resources.GetResource("IBCOMMON");
            IBWINIDRIVEINI = ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
            ELMERAIDRIVE = ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
            RESTORE_SET = ResourceDictionary.Resources.GetResource("RestoreSetName");
        }

        #region Session
        /// <summary>A user logged on: the jobs are read from that user's local path from now on.</summary>
        public void SessionChanged(string localPath)
        {
            if (string.IsNullOrEmpty(localPath))
                return;
            m_localPath = localPath;
            objUtil = new Util(m_localPath, m_exePath);
            objUtil.Write_Trace("[Schedule Backup]: session changed, local path " + localPath);
        }
        #endregion

        #region Load and write
        /// <summary>
        /// Gives in sv the job that runs next (with bDueOnly, only one whose time has come), of
        /// backups only or restores only when asked. weekinfo is 0 when there is none, 3 when its
        /// days include a weekday (Monday to Friday), else 2.
        /// </summary>
        public bool LoadSchData(ref GlobalType.Scheduledval sv, bool bDueOnly, bool bBackupOnly, bool bRestoreOnly, out int weekinfo)
        {
            weekinfo = 0;
            try
            {
                GlobalType.Scheduledval next = new GlobalType.Scheduledval();
                DateTime when = DateTime.MaxValue;
                bool found = false;
                foreach (GlobalType.Scheduledval job in ReadJobs())
                {
                    DateTime jobTime;
                    bool isRestore = string.Equals(job.BackupsetName, RESTORE_SET, StringComparison.OrdinalIgnoreCase);
                    if ((bBackupOnly && isRestore) || (bRestoreOnly && !isRestore))
                        continue;
                    if (string.IsNullOrEmpty(job.ScheduledForDay) || !SchUtil.TryParseSchDate(job.Nexttransfer, out jobTime))
                        continue;
                    if ((bDueOnly && jobTime > DateTime.Now) || jobTime >= when)
                        continue;
                    next = job;
                    when = jobTime;
                    found = true;
                }
                if (!found || Scheduler.IsAllDisabled(objUtil, m_localPath, IBCOMMON))
                    return false;

                sv = next;
                weekinfo = (next.ScheduledForDay.IndexOfAny(new char[] { '2', '3', '4', '5', '6' }) >= 0) ? 3 : 2;
                return true;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in SchBackup.LoadSchData: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Writes the job to the schedule file for userName: it replaces the job of the same record
        /// number, or is added (not with bUpdateOnly, so a job deleted meanwhile stays deleted).
        /// bDelete removes the job; bRunNow makes it due at once.
        /// </summary>
        public bool WriteSchData(GlobalType.Scheduledval sv, string userName, bool bUpdateOnly, bool bDelete, bool bRunNow)
        {
            try
            {
                if (string.IsNullOrEmpty(sv.username))
                    sv.username = userName;
                if (bRunNow)
                    sv.Nexttransfer = DateTime.Now.ToString(SchUtil.SCHDATEFORMAT, CultureInfo.InvariantCulture);

                string schFile = Util.GetSchFilePath(m_localPath, IBCOMMON);
                lock (Util.SchFileLock)
                {
                    List<string> jobs = Util.GetSchJobLines(Util.ReadSchLines(schFile));
                    int index = jobs.FindIndex(x => IsSameJob(x, sv));
                    if (bDelete)
                    {
                        if (index >= 0)
                            jobs.RemoveAt(index);
                    }
                    else if (index >= 0)
                    {
                        jobs[index] = Util.BuildSchedulerLine(sv);
                    }
                    else if (!bUpdateOnly)
                    {
                        jobs.Add(Util.BuildSchedulerLine(sv));
                    }
                    else
                    {
                        return false;
                    }
                    Util.WriteSchLines(schFile, null, jobs);
                }
                return true;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in SchBackup.WriteSchData: " + ex.Message);
                return false;
            }
        }

        private static bool IsSameJob(string line, GlobalType.Scheduledval sv)
        {
            GlobalType.Scheduledval job = new GlobalType.Scheduledval();
            Util.LoadSchedulerStructure(line, ref job);
            return job.recordno == (sv.recordno ?? string.Empty) && string.Equals(job.username, sv.username, StringComparison.OrdinalIgnoreCase);
        }

        private List<GlobalType.Scheduledval> ReadJobs()
        {
            List<GlobalType.Scheduledval> jobs = new List<GlobalType.Scheduledval>();
            foreach (string line in Util.GetSchJobLines(Util.ReadSchLines(Util.GetSchFilePath(m_localPath, IBCOMMON))))
            {
                GlobalType.Scheduledval sv = new GlobalType.Scheduledval();
                Util.LoadSchedulerStructure(line, ref sv);
                jobs.Add(sv);
            }
            return jobs;
        }
        #endregion

        #region Progress timer
        /// <summary>Creates (once) the timer that sends the running job's progress to the clients every second.</summary>
        public void CreateTimerObject()
        {
            lock (runLock)
            {
                if (progressTimer == null)
                    progressTimer = new Timer(progressTimer_Tick, null, 1000, 1000);
            }
        }

        private void progressTimer_Tick(object state)
        {
            try
            {
                string file, profile;
                lock (runLock)
                {
                    file = sProgressFile;
                    profile = sProgressProfile;
                }
                if (!string.IsNullOrEmpty(file))
                    SendProgress(file, profile);
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in SchBackup.progressTimer_Tick: " + ex.Message);
            }
        }

        /// <summary>Sends the engine's latest progress line, when it changed, as "1::&lt;item .../&gt;".</summary>
        private void SendProgress(string file, string profile)
        {
            if (!File.Exists(file))
                return;
            string line = string.Empty;
            using (StreamReader reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete), Encoding.UTF8))
                line = reader.ReadToEnd().Trim();
            if (!line.StartsWith("<item") || !line.EndsWith("/>"))
                return;
            lock (runLock)
            {
                if (line == sLastProgress)
                    return;
                sLastProgress = line;
            }

            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(line, "(\\w+)=\"([^\"]*)\""))
                values[m.Groups[1].Value] = m.Groups[2].Value;
            TCPIP.Instance.SendMessage(new ProgressResponse { OpType = OpType.SCHBACKUP, Contents = "1::" + line, JObjectContent = values, ProfileName = profile, IsProfileSpecific = true });
        }
        #endregion

        #region Execute
        /// <summary>
        /// Runs the due job of the profile (opType "backup" or "restore"; with bRunNow its next job
        /// even when not yet due) through the engine and waits for it. False when nothing ran:
        /// no job is due, all schedulers are disabled or paused, or a job is already running.
        /// </summary>
        public bool ExecuteSchBackup(string sCaller, string profileName, string opType, int retryCount, bool bRunNow)
        {
            GlobalType.Scheduledval sv = new GlobalType.Scheduledval();
            bool bStarted = false;
            try
            {
                string paused = string.Empty;
                objUtil.ReadUserProfile(m_localPath + IBCOMMON + @"\", IBWINIDRIVEINI, ELMERAIDRIVE, "PAUSEBACKUP_SCH", ref paused);
                if (paused.Trim() == "1" || Scheduler.IsAllDisabled(objUtil, m_localPath, IBCOMMON))
                    return false;

                bool isRestore = string.Equals(opType, "restore", StringComparison.OrdinalIgnoreCase);
                lock (runLock)
                {
                    if (bJobRunning || !FindProfileJob(profileName, isRestore, bRunNow, ref sv))
                        return false;
                    bJobRunning = true;
                    bStarted = true;
                }
                objUtil.Write_Trace("[Schedule Backup]: " + sCaller + " starts " + opType + " of " + sv.BackupsetName + " for " + profileName);
                RunJob(sv, profileName, isRestore, retryCount);
                return true;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in SchBackup.ExecuteSchBackup: " + ex.ToString());
                return false;
            }
            finally
            {
                if (bStarted)
                {
                    lock (runLock)
                    {
                        bJobRunning = false;
                    }
                }
            }
        }

        private bool FindProfileJob(string profileName, bool isRestore, bool bRunNow, ref GlobalType.Scheduledval found)
        {
            DateTime best = DateTime.MaxValue;
            bool any = false;
            foreach (GlobalType.Scheduledval job in ReadJobs())
            {
                DateTime when;
                if (!string.Equals(job.ProfileUser, profileName, StringComparison.OrdinalIgnoreCase))
                    continue;
                if (isRestore != string.Equals(job.BackupsetName, RESTORE_SET, StringComparison.OrdinalIgnoreCase))
                    continue;
                if (string.IsNullOrEmpty(job.ScheduledForDay) || !SchUtil.TryParseSchDate(job.Nexttransfer, out when))
                    continue;
                if ((!bRunNow && when > DateTime.Now) || when >= best)
                    continue;
                found = job;
                best = when;
                any = true;
            }
            return any;
        }

        private void RunJob(GlobalType.Scheduledval sv, string profileName, bool isRestore, int retryCount)
        {
            DateTime started = DateTime.Now;
            string tempDir = m_localPath + IBCOMMON + @"\" + sv.username + @"\" + ENGINE_TEMP + @"\";
            string termFile = m_localPath + ResourceDictionary.Resources.GetResource(isRestore ? "SchRestoreTermFile" : "SchTermFile");
            string errors = string.Empty;
            bool result = false;
            Util.CreateDirStructure(tempDir);
            foreach (string old in new string[] { "OutputFile_SchBackup.txt", "ErrorFile_SchBackup.txt", "Progress_SchBackup.txt" })
                File.Delete(tempDir + old);
            File.WriteAllText(termFile, "0", Encoding.UTF8);

            objUtil.ChangeSchFileData("1", string.Empty);
            objUtil.WriteUserProfile(m_localPath + IBCOMMON + @"\", IBWINIDRIVEINI, ELMERAIDRIVE, "LastSchBkpset", sv.BackupsetName);
            ServerOperationsManager.Instance.OperationStarted(sv.username, profileName, isRestore ? "restore" : "backup", sv.BackupsetName);
            TCPIP.Instance.SendMessage(new TCPCommand(Commands.SCHJOBSTARTED, "1") { ProfileName = profileName });
            lock (runLock)
            {
                sProgressFile = tempDir + "Progress_SchBackup.txt";
                sProgressProfile = profileName;
                sLastProgress = string.Empty;
            }

            try
            {
                string backupLocation = GetBackupLocation(sv);
                StringBuilder args = new StringBuilder();
                args.AppendLine("optype=" + (isRestore ? "restore" : "backup"));
                args.AppendLine("username=" + sv.username);
                args.AppendLine("bksetname=" + sv.BackupsetName);
                args.AppendLine("filesfrom=" + m_localPath + IBCOMMON + @"\" + sv.username + @"\" + objUtil.GetBackupsetFilename(sv.BackupsetName, sv.username, false) + "_bkpdata.txt");
                args.AppendLine("source=" + (isRestore ? backupLocation : string.Empty));
                args.AppendLine("dest=" + (isRestore ? string.Empty : backupLocation));
                args.AppendLine("outputlog=" + tempDir + "OutputFile_SchBackup.txt");
                args.AppendLine("errorlog=" + tempDir + "ErrorFile_SchBackup.txt");
                args.AppendLine("progress=" + tempDir + "Progress_SchBackup.txt");
                args.AppendLine("terminate=" + termFile);
                args.AppendLine("localbackup=" + (string.IsNullOrEmpty(sv.Drive) ? "0" : "1"));
                args.AppendLine("retry=" + retryCount);
                File.WriteAllText(tempDir + "SchBackupArgs.txt", args.ToString(), Encoding.UTF8);

                // Under Mono a program started from a path with backslashes can't find the
                // assemblies beside it, so the path takes the system's separator.
                string engineExe = (m_exePath + ResourceDictionary.Resources.GetResource("EngineExe")).Replace('\\', Path.DirectorySeparatorChar);
                ProcessStartInfo psi = new ProcessStartInfo(engineExe, "\"" + tempDir + "SchBackupArgs.txt\"")
                {
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                using (Process engine = Process.Start(psi))
                {
                    engine.WaitForExit();
                    result = engine.ExitCode == 0;
                }
                if (File.Exists(tempDir + "ErrorFile_SchBackup.txt"))
                    errors = File.ReadAllText(tempDir + "ErrorFile_SchBackup.txt", Encoding.UTF8).Trim();
                SendProgress(tempDir + "Progress_SchBackup.txt", profileName);
            }
            catch (Exception ex)
            {
                errors = ex.Message;
                objUtil.Write_Trace("Error in SchBackup.RunJob: " + ex.ToString());
            }
            finally
            {
                lock (runLock)
                {
                    sProgressFile = string.Empty;
                }
                // A job that was due moves to its next day at the same time of day, whatever the
                // result; one run early (bRunNow, e.g. for CDP) keeps its time.
                DateTime planned;
                if (!SchUtil.TryParseSchDate(sv.Nexttransfer, out planned))
                    planned = started;
                sv.Actualtransfer = started.ToString(SchUtil.SCHDATEFORMAT, CultureInfo.InvariantCulture);
                if (planned <= started)
                    sv.Nexttransfer = new SchUtil(m_localPath).pSch_Build_Date(sv.ScheduledForDay, DateTime.Now, planned);
                WriteSchData(sv, sv.username, true, false, false);
                objUtil.ChangeSchFileData("0", string.Empty);
            }

            if (result)
            {
                DateTime now = DateTime.Now;
                objUtil.WriteUserProfile(m_localPath + IBCOMMON + @"\", IBWINIDRIVEINI, ELMERAIDRIVE, "LastBackupMonitor-" + sv.username, string.Format("{0}/{1}/{2}/{3}/{4}/{5}", now.Month, now.Day, now.Year, now.Hour, now.Minute, now.Second));
            }
            objUtil.Write_Trace("[Schedule Backup]: " + sv.BackupsetName + " ended, result " + result + (errors.Length > 0 ? ", errors: " + errors : string.Empty));
            TCPIP.Instance.SendMessage(new BackupRestoreResult { UserName = sv.username, OpType = isRestore ? "schrestore" : "schbackup", Result = result, Errors = errors, IsLocalBackup = !string.IsNullOrEmpty(sv.Drive), ProfileName = profileName, IsProfileSpecific = true });
        }

        /// <summary>
        /// Where the job's backups are kept: on the drive of a local (portable) job,
        /// &lt;drive&gt;\&lt;ELMERAIDRIVE&gt;Local\&lt;user&gt;\; else the job's remote
        /// destination in the account ("/" when none).
        /// </summary>
        private string GetBackupLocation(GlobalType.Scheduledval sv)
        {
            if (!string.IsNullOrEmpty(sv.Drive))
                return sv.Drive.TrimEnd('\\', '/') + @"\" + ELMERAIDRIVE + @"Local\" + sv.username + @"\";
            return string.IsNullOrEmpty(sv.destination) ? "/" : sv.destination;
        }

        #endregion
    }
}
