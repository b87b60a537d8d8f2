using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using IDComponent.AppResource;
using IDComponent.Log;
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
    /// The backups and restores that clients ask the service for run through the same engine
    /// code (ExecuteJob). Each job leaves its session log in the log folder (WriteSessionLog).
    /// </summary>
    public class SchBackup
    {
        #region Constants
        private const string ENGINE_TEMP = "SchBackupTemp";
        private const string LOGINDEX = "LogIndex.xml";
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
        private OpType sProgressType = OpType.SCHBACKUP;
        private string sProgressOp = "1";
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
                string file;
                lock (runLock)
                {
                    file = sProgressFile;
                }
                if (!string.IsNullOrEmpty(file))
                    SendProgress(file);
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in SchBackup.progressTimer_Tick: " + ex.Message);
            }
        }

        /// <summary>
        /// Sends the engine's latest progress line, when it changed, as "op::&lt;item .../&gt;"
        /// (1 backup, 2 restore, 5 local backup, as the tray reads it) to the job's profile.
        /// </summary>
        private void SendProgress(string file)
        {
            if (!File.Exists(file))
                return;
            string line = string.Empty;
            using (StreamReader reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete), Encoding.UTF8))
                line = reader.ReadToEnd().Trim();
            if (!line.StartsWith("<item") || !line.EndsWith("/>"))
                return;
            OpType type;
            string op, profile;
            lock (runLock)
            {
                if (line == sLastProgress)
                    return;
                sLastProgress = line;
                type = sProgressType;
                op = sProgressOp;
                profile = sProgressProfile;
            }

            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(line, "(\\w+)=\"([^\"]*)\""))
                values[m.Groups[1].Value] = m.Groups[2].Value;
            TCPIP.Instance.SendMessage(new ProgressResponse { OpType = type, Contents = op + "::" + line, JObjectContent = values, ProfileName = profile, IsProfileSpecific = true });
        }
        #endregion

        #region Execute
        /// <summary>
        /// Runs the due job of the profile (opType "backup" or "restore"; with bRunNow its next job
        /// even when not yet due) through the engine and waits for it. False when nothing ran:
        /// no job is due, all schedulers are disabled or paused, or a job (the scheduler's or one
        /// ServerOperationsManager runs for a client) is already running; a due job then stays due.
        /// </summary>
        public bool ExecuteSchBackup(string sCaller, string profileName, string opType, int retryCount, bool bRunNow)
        {
            bool result;
            return ExecuteSchBackup(sCaller, profileName, opType, retryCount, bRunNow, out result);
        }

        /// <summary>As above; result tells whether the job that ran succeeded.</summary>
        public bool ExecuteSchBackup(string sCaller, string profileName, string opType, int retryCount, bool bRunNow, out bool result)
        {
            result = false;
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
                    if (bJobRunning || ServerOperationsManager.Instance.IsBackupRestoreRunning() || !FindProfileJob(profileName, isRestore, bRunNow, ref sv))
                        return false;
                    bJobRunning = true;
                    bStarted = true;
                }
                objUtil.Write_Trace("[Schedule Backup]: " + sCaller + " starts " + opType + " of " + sv.BackupsetName + " for " + profileName);
                result = RunJob(sv, profileName, isRestore, retryCount);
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

        private bool RunJob(GlobalType.Scheduledval sv, string profileName, bool isRestore, int retryCount)
        {
            DateTime started = DateTime.Now;
            string tempDir = m_localPath + IBCOMMON + @"\" + sv.username + @"\" + ENGINE_TEMP + @"\";
            string termFile = m_localPath + ResourceDictionary.Resources.GetResource(isRestore ? "SchRestoreTermFile" : "SchTermFile");
            string errors = string.Empty;
            string sessionFile = string.Empty;
            bool result = false;
            PrepareEngine(tempDir, "SchBackup", termFile, profileName, OpType.SCHBACKUP, "1");

            objUtil.ChangeSchFileData("1", string.Empty);
            objUtil.WriteUserProfile(m_localPath + IBCOMMON + @"\", IBWINIDRIVEINI, ELMERAIDRIVE, "LastSchBkpset", sv.BackupsetName);
            ServerOperationsManager.Instance.OperationStarted(sv.username, profileName, isRestore ? "restore" : "backup", sv.BackupsetName, termFile);
            TCPIP.Instance.SendMessage(new TCPCommand(Commands.SCHJOBSTARTED, "1") { ProfileName = profileName });

            try
            {
                string backupLocation = GetBackupLocation(sv);
                StringBuilder args = new StringBuilder();
                args.AppendLine("optype=" + (isRestore ? "restore" : "backup"));
                args.AppendLine("username=" + sv.username);
                args.AppendLine("bksetname=" + sv.BackupsetName);
                args.AppendLine("filesfrom=" + SetListFile(m_localPath, sv.username, sv.BackupsetName));
                args.AppendLine("source=" + (isRestore ? backupLocation : string.Empty));
                args.AppendLine("dest=" + (isRestore ? string.Empty : backupLocation));
                args.AppendLine("localbackup=" + (string.IsNullOrEmpty(sv.Drive) ? "0" : "1"));
                args.AppendLine("retry=" + retryCount);
                result = RunEngine(args, tempDir, "SchBackup", termFile, out errors);
                WriteSessionLog(ref sessionFile, m_localPath, sv.BackupsetName, isRestore, started, tempDir + "OutputFile_SchBackup.txt", errors, result);
            }
            finally
            {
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
                objUtil.WriteUserProfile(m_localPath + IBCOMMON + @"\", IBWINIDRIVEINI, ELMERAIDRIVE, "LastBackupMonitor-" + sv.username, string.Format("{0}/{1}/{2}/{3}/{4}/{5}/1", now.Month, now.Day, now.Year, now.Hour, now.Minute, now.Second));
            }
            objUtil.Write_Trace("[Schedule Backup]: " + sv.BackupsetName + " ended, result " + result + (errors.Length > 0 ? ", errors: " + errors : string.Empty));
            TCPIP.Instance.SendMessage(new BackupRestoreResult { UserName = sv.username, OpType = isRestore ? "schrestore" : "schbackup", Result = result, Errors = errors, IsLocalBackup = !string.IsNullOrEmpty(sv.Drive), SessionFile = sessionFile, ProfileName = profileName, IsProfileSpecific = true });
            return result;
        }

        /// <summary>
        /// Runs a backup or restore that a client asked for (the fields of its CommandBuilder text)
        /// through the engine and waits for it, sending its progress to the profile's clients. A
        /// backup copies the paths of its set (sBksetName) to sDestination; a restore copies the
        /// paths of its set file (sBksetFile) from sSourcePath to sDestination (the original
        /// places when empty). The engine's files go to its temp folder (sCLUTempPath, under
        /// sAppDataPath); "3" in termFile stops it. True when the engine finished the job;
        /// sessionFile is its session log (the job's sSessionFile, else a new one).
        /// </summary>
        public bool ExecuteJob(GlobalType.StructParams job, string profileName, string termFile, out string errors, out string sessionFile)
        {
            DateTime started = DateTime.Now;
            bool isRestore = string.Equals(job.sOpType, "restore", StringComparison.OrdinalIgnoreCase);
            string tempDir = job.sAppDataPath + job.sCLUTempPath + @"\";
            objUtil.Write_Trace("[Backup]: client starts " + job.sOpType + " of " + job.sBksetName + " for " + profileName);
            PrepareEngine(tempDir, job.sOpType, termFile, profileName, isRestore ? OpType.Local : OpType.Default, isRestore ? "2" : (job.bIsLocalBackup ? "5" : "1"));
            StringBuilder args = new StringBuilder();
            args.AppendLine("optype=" + (isRestore ? "restore" : "backup"));
            args.AppendLine("username=" + job.sUsername);
            args.AppendLine("bksetname=" + job.sBksetName);
            args.AppendLine("filesfrom=" + (isRestore ? job.sBksetFile : SetListFile(job.sAppDataPath, job.sUsername, job.sBksetName)));
            args.AppendLine("source=" + (isRestore ? job.sSourcePath : string.Empty));
            args.AppendLine("dest=" + job.sDestination);
            args.AppendLine("localbackup=" + (job.bIsLocalBackup ? "1" : "0"));
            args.AppendLine("retry=" + job.nRetryCnt);
            bool result = RunEngine(args, tempDir, job.sOpType, termFile, out errors);
            sessionFile = job.sSessionFile;
            WriteSessionLog(ref sessionFile, job.sAppDataPath, job.sBksetName, isRestore, started, tempDir + "OutputFile_" + job.sOpType + ".txt", errors, result);
            return result;
        }

        /// <summary>
        /// Writes a job's session log (sessionFile, a new one of Util.CreateTimeStampFile when
        /// empty): the [SUMMARY:] (set, start and end, files done and failed, status) and the
        /// [DETAILS:] (the engine's output lines, then its errors). The app INI's SessionFile names
        /// it, and a record (DateTime, optype 0 backup or 1 restore, logfile, duration, status,
        /// files) in the LogIndex.xml of its folder lists it for the activity log.
        /// </summary>
        private void WriteSessionLog(ref string sessionFile, string localPath, string setName, bool isRestore, DateTime started, string outputLog, string errors, bool result)
        {
            try
            {
                if (string.IsNullOrEmpty(sessionFile))
                    Util.CreateTimeStampFile(ref sessionFile);
                string[] done = File.Exists(outputLog) ? File.ReadAllLines(outputLog, Encoding.UTF8) : new string[0];
                string[] failed = errors.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                DateTime ended = DateTime.Now;
                string status = result ? "Success" : "Failure";
                objUtil.Write_Log(sessionFile, new string[] { LogManager.SUMMARYTAG, (isRestore ? "Restore" : "Backup") + " set: " + setName,
                    "Start time: " + started.ToString(SchUtil.SCHDATEFORMAT, CultureInfo.InvariantCulture), "End time: " + ended.ToString(SchUtil.SCHDATEFORMAT, CultureInfo.InvariantCulture),
                    "Files done: " + done.Length, "Files failed: " + failed.Length, "Status: " + status, LogManager.DETAILSTAG }, 0);
                objUtil.Write_Log(sessionFile, done, 1);
                objUtil.Write_Log(sessionFile, failed, 2);
                objUtil.WriteUserProfile(localPath + IBCOMMON + @"\", IBWINIDRIVEINI, ELMERAIDRIVE, "SessionFile", sessionFile);

                string index = Path.Combine(Path.GetDirectoryName(sessionFile.Replace('\\', Path.DirectorySeparatorChar)), LOGINDEX);
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                if (File.Exists(index))
                    doc.Load(index);
                else
                    doc.AppendChild(doc.CreateElement("records"));
                XmlElement record = doc.CreateElement("record");
                string[] names = { "DateTime", "optype", "logfile", "duration", "status", "files" };
                string[] values = { started.ToString(SchUtil.SCHDATEFORMAT, CultureInfo.InvariantCulture), isRestore ? "1" : "0", sessionFile, (ended - started).ToString(@"hh\:mm\:ss"), status, done.Length.ToString() };
                for (int i = 0; i < names.Length; i++)
                    record.AppendChild(doc.CreateElement(names[i])).InnerText = values[i];
                doc.DocumentElement.AppendChild(record);
                doc.Save(index);
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in SchBackup.WriteSessionLog: " + ex.Message);
            }
        }

        /// <summary>The list of a set's paths: &lt;local path&gt;IBCOMMON\&lt;user&gt;\&lt;set&gt;_bkpdata.txt.</summary>
        private string SetListFile(string localPath, string userName, string setName)
        {
            return localPath + IBCOMMON + @"\" + userName + @"\" + objUtil.GetBackupsetFilename(setName, userName, false) + "_bkpdata.txt";
        }

        /// <summary>
        /// Makes a job's engine files in tempDir ready (output, error and progress file named
        /// after the job, none left from before; the terminate file "0"), and has the job's
        /// progress sent from now on, as type with op before each line.
        /// </summary>
        private void PrepareEngine(string tempDir, string name, string termFile, string profileName, OpType type, string op)
        {
            Util.CreateDirStructure(tempDir);
            foreach (string old in new string[] { "OutputFile_", "ErrorFile_", "Progress_" })
                File.Delete(tempDir + old + name + ".txt");
            File.WriteAllText(termFile, "0", Encoding.UTF8);
            lock (runLock)
            {
                sProgressFile = tempDir + "Progress_" + name + ".txt";
                sProgressProfile = profileName;
                sProgressType = type;
                sProgressOp = op;
                sLastProgress = string.Empty;
            }
        }

        /// <summary>
        /// Starts the engine (resource EngineExe, beside the service) with an argument file of the
        /// job's lines and the files PrepareEngine made ready, and waits for it; its progress is
        /// sent until it ends, then "stop". True when it ended with 0; errors holds its error file.
        /// </summary>
        private bool RunEngine(StringBuilder args, string tempDir, string name, string termFile, out string errors)
        {
            bool result = false;
            errors = string.Empty;
            try
            {
                args.AppendLine("outputlog=" + tempDir + "OutputFile_" + name + ".txt");
                args.AppendLine("errorlog=" + tempDir + "ErrorFile_" + name + ".txt");
                args.AppendLine("progress=" + tempDir + "Progress_" + name + ".txt");
                args.AppendLine("terminate=" + termFile);
                File.WriteAllText(tempDir + name + "Args.txt", args.ToString(), Encoding.UTF8);

                // Under Mono a program started from a path with backslashes can't find the
                // assemblies beside it, so the path takes the system's separator.
                string engineExe = (m_exePath + ResourceDictionary.Resources.GetResource("EngineExe")).Replace('\\', Path.DirectorySeparatorChar);
                ProcessStartInfo psi = new ProcessStartInfo(engineExe, "\"" + tempDir + name + "Args.txt\"")
                {
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                using (Process engine = Process.Start(psi))
                {
                    engine.WaitForExit();
                    result = engine.ExitCode == 0;
                }
                if (File.Exists(tempDir + "ErrorFile_" + name + ".txt"))
                    errors = File.ReadAllText(tempDir + "ErrorFile_" + name + ".txt", Encoding.UTF8).Trim();
                SendProgress(tempDir + "Progress_" + name + ".txt");
            }
            catch (Exception ex)
            {
                errors = ex.Message;
                objUtil.Write_Trace("Error in SchBackup.RunEngine: " + ex.ToString());
            }
            finally
            {
                OpType type;
                string op, profile;
                lock (runLock)
                {
                    sProgressFile = string.Empty;
                    type = sProgressType;
                    op = sProgressOp;
                    profile = sProgressProfile;
                }
                // "stop" closes the clients' progress window.
                TCPIP.Instance.SendMessage(new ProgressResponse { OpType = type, Contents = op + "::stop", ProfileName = profile, IsProfileSpecific = true });
            }
            return result;
        }

        /// <summary>
        /// Where the job's backups are kept: on the drive of a local (portable) job,
        /// &lt;drive&gt;\&lt;ELMERAIDRIVE&gt;Local\&lt;user&gt;\; else the job's remote
        /// destination in the account ("/" when none).
        /// </summary>
        private string GetBackupLocation(GlobalType.Scheduledval sv)
        {
            if (!string.IsNullOrEmpty(sv.Drive))
                return Util.GetLocalBackupDrive(sv.Drive) + ELMERAIDRIVE + @"Local\" + sv.username + @"\";
            return string.IsNullOrEmpty(sv.destination) ? "/" : sv.destination;
        }

        #endregion
    }
}
