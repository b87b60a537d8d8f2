using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using IDComponent;
using IDComponent.AppResource;
using IDComponent.Log;
using IDComponent.Scheduler;
using IDComponent.TCP;
using IDComponent.Utility;
using Xunit;

namespace Tests
{
    /// <summary>The scheduler as the service drives it, with the engine stand-in doing the copies.</summary>
    public class SchedulerTests : IDisposable
    {
        private const string USER = "user@example.com";
        private const string PROFILE = "winuser";
        private const string SET = "Default BackupSet_winuser";
        private readonly string root = TestPaths.NewTempDir();
        private readonly string local;
        private readonly string source;
        private readonly string drive;
        private readonly List<TCPMessage> sent = new List<TCPMessage>();
        private Action<TCPMessage> onSent;

        public SchedulerTests()
        {
            ResourceDictionary.Resources.LoadResources(1);
            local = root + @"\local\";
            source = Path.Combine(root, "src");
            drive = Path.Combine(root, "drive");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "beta");
            Directory.CreateDirectory(local + @"IBCOMMON\" + USER);
            File.WriteAllText(local + @"IBCOMMON\" + USER + @"\" + SET + "_bkpdata.txt", source + "\r\n", Encoding.Unicode);
            TCPIP.Instance.ServerMessageSent += Server_MessageSent;
        }

        public void Dispose()
        {
            TCPIP.Instance.ServerMessageSent -= Server_MessageSent;
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        private void Server_MessageSent(object sender, MessageEventArgs e)
        {
            sent.Add(e.Message);
            if (onSent != null)
                onSent(e.Message);
        }

        private SchBackup NewScheduler()
        {
            // The service's exe path ends in a backslash.
            return new SchBackup(local, TestPaths.BinDir.TrimEnd('/', '\\') + @"\");
        }

        /// <summary>Writes a local-drive job of the profile through the scheduler, as the GUI does.</summary>
        private void WriteJob(SchBackup sch, string recordNo, DateTime next, string days)
        {
            GlobalType.Scheduledval sv = new GlobalType.Scheduledval
            {
                recordno = recordNo, ProfileUser = PROFILE, BackupsetName = SET, ScheduledForDay = days, Drive = drive,
                Nexttransfer = next.ToString(SchUtil.SCHDATEFORMAT, CultureInfo.InvariantCulture), Mirroring = "1", destination = "/"
            };
            Assert.True(sch.WriteSchData(sv, USER, false, false, false));
        }

        private string Status()
        {
            return new Util(local, TestPaths.BinDir).CustomXMLReadTagValue(local + @"\IBCOMMON\", ResourceDictionary.Resources.GetResource("schDataFile"), "status");
        }

        private GlobalType.Scheduledval ReadJob()
        {
            string data = string.Empty;
            Util util = new Util(local, TestPaths.BinDir);
            util.Read_File(local + @"IBCOMMON\", ResourceDictionary.Resources.GetResource("schDataFile"), ref data);
            GlobalType.Scheduledval sv = new GlobalType.Scheduledval();
            util.LoadToSchedulerStruct(data.Split('\n')[1], ref sv);
            return sv;
        }

        private string BackedUp(string name)
        {
            string file = Path.Combine(drive, "BrivedorLocal", USER, source.TrimStart('/'), name);
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        private T Last<T>() where T : TCPMessage
        {
            return (T)sent.FindLast(m => m is T);
        }

        [Fact]
        public void DueJob_RunsEngine_CopiesSetFiles_ReportsProgress_AndMovesToNextRun()
        {
            SchBackup sch = NewScheduler();
            WriteJob(sch, "1", DateTime.Now.AddMinutes(-1), "1234567");

            // The tray's view of it: due, so it starts at once.
            string date = "", small = "", set = "", profile = "";
            bool now = false;
            new Scheduler(local).GetImmediateSchedulerData(USER, new Util(local, TestPaths.BinDir), "IBCOMMON", ref date, ref small, ref set, ref profile, ref now);
            Assert.True(now);
            Assert.Equal(Scheduler.SMALLDATE_IMMEDIATE, small);
            Assert.Equal(SET, set);

            // The service's loop: load, timer, execute for the profile.
            GlobalType.Scheduledval sv = new GlobalType.Scheduledval();
            int weekinfo;
            Assert.True(sch.LoadSchData(ref sv, false, false, false, out weekinfo));
            Assert.Equal(SET, sv.BackupsetName);
            Assert.Equal(3, weekinfo);
            sch.CreateTimerObject();
            string statusWhileRunning = null, started = null;
            onSent = m =>
            {
                if (m is TCPCommand && ((TCPCommand)m).Command == Commands.SCHJOBSTARTED)
                {
                    statusWhileRunning = Status();
                    started = m.Contents;
                    ServerOperationsManager.Instance.ChangeBackupStatus(Actions.SendBackupSetToClient);
                }
            };
            Assert.True(sch.ExecuteSchBackup("Service", PROFILE, "backup", 100, false));

            // The clients are told the schedule status; the service knows the running set.
            Assert.Equal("1", statusWhileRunning);
            Assert.Equal("1", started);
            Assert.Equal(SET, sent.FindLast(m => m is TCPCommand && ((TCPCommand)m).Command == Commands.RunningBackupsetName).Contents);
            Assert.False(ServerOperationsManager.Instance.IsBackupRunning(USER, PROFILE, "backup"));
            Assert.Equal("alpha", BackedUp("a.txt"));
            Assert.Equal("beta", BackedUp(Path.Combine("sub", "b.txt")));
            Assert.Equal("0", Status());
            BackupRestoreResult result = Last<BackupRestoreResult>();
            Assert.True(result.Result, result.Errors);
            Assert.Equal("schbackup", result.OpType);
            // The engine's last progress line, then "stop" for the progress window.
            Assert.Equal("1::stop", Last<ProgressResponse>().Contents);
            ProgressResponse progress = (ProgressResponse)sent.FindLast(m => m is ProgressResponse && m.Contents != "1::stop");
            Assert.Equal(OpType.SCHBACKUP, progress.OpType);
            Assert.Equal("2", progress.JObjectContent["backedupFilesCount"]);
            Assert.Equal("100", progress.JObjectContent["totpers"]);
            Assert.Equal("0", progress.JObjectContent["bckstart"]);

            // Moved to tomorrow at the same time; not due again.
            DateTime next;
            Assert.True(DateTime.TryParseExact(ReadJob().Nexttransfer, SchUtil.SCHDATEFORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out next));
            Assert.True(next > DateTime.Now && next < DateTime.Now.AddDays(1).AddMinutes(1), next.ToString());
            Assert.False(sch.ExecuteSchBackup("Service", PROFILE, "backup", 100, false));
        }

        [Fact]
        public void JobsNotDue_WithoutDays_ForOtherProfiles_OrAllDisabled_DoNotRun()
        {
            SchBackup sch = NewScheduler();
            WriteJob(sch, "1", DateTime.Now.AddHours(1), "1234567");
            WriteJob(sch, "2", DateTime.Now.AddMinutes(-1), "");
            Assert.False(sch.ExecuteSchBackup("Service", PROFILE, "backup", 100, false));

            WriteJob(sch, "3", DateTime.Now.AddMinutes(-1), "1234567");
            Assert.False(sch.ExecuteSchBackup("Service", "otherprofile", "backup", 100, false));
            Assert.False(sch.ExecuteSchBackup("Service", PROFILE, "restore", 100, false));
            Util util = new Util(local, TestPaths.BinDir);
            util.WriteUserProfile(local + @"IBCOMMON\", ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI"), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), "DisableAllSchdulers", "1");
            Assert.False(sch.ExecuteSchBackup("Service", PROFILE, "backup", 100, false));
            Assert.Null(BackedUp("a.txt"));
            bool immediate = false;
            Assert.Null(util.GetImmediateSchedulerData(USER, ref immediate));

            util.WriteUserProfile(local + @"IBCOMMON\", ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI"), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), "DisableAllSchdulers", "0");
            Assert.True(sch.ExecuteSchBackup("Service", PROFILE, "backup", 100, false));
            Assert.Equal("alpha", BackedUp("a.txt"));

            // Run early (CDP): the job that is not yet due runs and keeps its time.
            string planned = ReadJob().Nexttransfer;
            File.Delete(Path.Combine(drive, "BrivedorLocal", USER, source.TrimStart('/'), "a.txt"));
            Assert.True(sch.ExecuteSchBackup("CDP", PROFILE, "backup", 100, true));
            Assert.Equal("alpha", BackedUp("a.txt"));
            Assert.Equal(planned, ReadJob().Nexttransfer);
        }

        [Fact]
        public void DueJob_WaitsWhileAClientsOperationRuns_AndRunsAfterIt()
        {
            SchBackup sch = NewScheduler();
            WriteJob(sch, "1", DateTime.Now.AddMinutes(-1), "1234567");
            ServerOperationsManager.Instance.OperationStarted("gui@example.com", "guiprofile", "backup", "GuiSet");
            try
            {
                Assert.False(sch.ExecuteSchBackup("Service", PROFILE, "backup", 100, false));
                Assert.Null(BackedUp("a.txt"));
            }
            finally
            {
                ServerOperationsManager.Instance.OperationEnded("gui@example.com", "guiprofile", "backup");
            }
            Assert.True(sch.ExecuteSchBackup("Service", PROFILE, "backup", 100, false));
            Assert.Equal("alpha", BackedUp("a.txt"));
        }

        [Fact]
        public void NextRun_FallsOnTheNextListedDay_AtTheJobsTime()
        {
            SchUtil schUtil = new SchUtil(local);
            DateTime at8pm = new DateTime(2024, 3, 4, 20, 0, 0);           // a Monday (day 2)
            Assert.Equal("03-04-2024 20:00:00", schUtil.pSch_Build_Date("2", new DateTime(2024, 3, 4, 19, 0, 0), at8pm));
            Assert.Equal("03-11-2024 20:00:00", schUtil.pSch_Build_Date("2", at8pm, at8pm));
            Assert.Equal("03-09-2024 20:00:00", schUtil.pSch_Build_Date("1,7", at8pm, at8pm));
            Assert.Equal("", schUtil.pSch_Build_Date("", at8pm, at8pm));
        }

        [Fact]
        public void ScheduleLine_RoundTrips_AndDeleteLeavesAnEmptySchedule()
        {
            SchBackup sch = NewScheduler();
            GlobalType.Scheduledval sv = new GlobalType.Scheduledval
            {
                recordno = "1", username = USER, ProfileUser = PROFILE, BackupsetName = "Docs & \"Photos\"", Nexttransfer = "03-04-2024 20:00:00",
                Actualtransfer = "03-01-2024 20:00:05", ScheduledForDay = "246", CuttOffTime = "23:00", Mailto = "a@example.com", mailnoti = "1",
                Mirroring = "0", destination = "//pc//", EncOption = "0", Drive = @"E:\"
            };
            Assert.True(sch.WriteSchData(sv, USER, false, false, false));
            Assert.Equal(sv, ReadJob());
            Assert.Equal(2, new SchUtil(local).GetNewSchRecordNo("IBCOMMON"));
            Assert.Equal(PROFILE, Util.GetAttributeValue("ProfileUser=\"", File.ReadAllText(local + @"IBCOMMON\" + ResourceDictionary.Resources.GetResource("schDataFile"))));
            string xml = string.Empty;
            Util.BuildRemoteManageXMLOutput(sv, ref xml);
            Assert.Contains("nxttrftime=\"03-04-2024 20:00:00\"", xml);

            Assert.True(sch.WriteSchData(sv, USER, false, true, false));
            Assert.Equal("status=\"0\"", File.ReadAllText(local + @"IBCOMMON\" + ResourceDictionary.Resources.GetResource("schDataFile")));
            Assert.False(sch.WriteSchData(sv, USER, true, false, false));
        }

        [Fact]
        public void Job_LeavesItsSessionLog_IndexedInItsFolder_AndNamedInTheAppIni()
        {
            string home = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", root);
            try
            {
                // A path of the set that is not there: the job ends with an error.
                string missing = Path.Combine(root, "missing.txt");
                File.AppendAllText(local + @"IBCOMMON\" + USER + @"\" + SET + "_bkpdata.txt", missing + "\r\n", Encoding.Unicode);
                SchBackup sch = NewScheduler();
                WriteJob(sch, "1", DateTime.Now.AddMinutes(-1), "1234567");
                Assert.True(sch.ExecuteSchBackup("Service", PROFILE, "backup", 100, false));

                string log = Last<BackupRestoreResult>().SessionFile;
                Assert.StartsWith(Util.GetLocalPath() + @"IBCOMMON\LOGS\", log);
                string summary = LogManager.Instance.GetLogSummarySection(log);
                Assert.True(summary.Contains("Backup set: " + SET) && summary.Contains("Files done: 2") && summary.Contains("Files failed: 1") && summary.Contains("Status: Failure"), summary);
                Assert.Contains("[ERROR] " + missing, LogManager.Instance.GetLogDetailsSection(log));
                DataRow row = LogManager.Instance.GetLogDetails(Path.GetDirectoryName(log.Replace('\\', Path.DirectorySeparatorChar)), DateTime.Today, true).Rows[0];
                Assert.Equal(new object[] { log, "Backup", "Failure", 2, 0 }, new[] { row["LogFilePath"], row["Operation"], row["Status"], row["Files"], row["OperationIndex"] });
                string iniValue = string.Empty;
                new Util(local, TestPaths.BinDir).ReadUserProfile(local + @"IBCOMMON\", ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI"), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), "SessionFile", ref iniValue);
                Assert.Equal(log, iniValue);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            }
        }

        [Fact]
        public void StopRequest_TerminatesTheEngine_AndTheJobStillMovesOn()
        {
            SchBackup sch = NewScheduler();
            WriteJob(sch, "1", DateTime.Now.AddMinutes(-1), "1234567");
            // The tray's "stop the scheduled job" arriving as the job starts.
            onSent = m => { if (m is TCPCommand && ((TCPCommand)m).Command == Commands.SCHJOBSTARTED) File.WriteAllText(local + ResourceDictionary.Resources.GetResource("SchTermFile"), "3"); };
            Assert.True(sch.ExecuteSchBackup("Service", PROFILE, "backup", 100, false));

            BackupRestoreResult result = Last<BackupRestoreResult>();
            Assert.False(result.Result);
            Assert.True(result.Errors.Contains("terminated"), result.Errors);
            Assert.Null(BackedUp("a.txt"));
            Assert.Equal("0", Status());
            Assert.False(sch.ExecuteSchBackup("Service", PROFILE, "backup", 100, false));
        }
    }
}
