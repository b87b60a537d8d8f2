/*
 * Runs the tray window, Preferences, inside the test process and reaches its private fields and
 * handlers through reflection, while FormDriver runs each scenario on its own STA thread and
 * answers message boxes. NewTray points XDG_DATA_HOME at a new temporary folder before it builds
 * the window, so each test works over its own INI files, schedule data and logs. Tests that use
 * the service link start a TCPServer on a free port and point the shared TCPClientWrapper
 * singleton at it. They check what the tray sent by polling a concurrent queue that the server's
 * MessageReceived event fills. Other tests cover the watchdog through shell scripts written into a
 * temporary install folder, a separately started tray that quits and starts itself again, and the
 * web actions against a fixture server whose dump endpoint reports the calls it received.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using BackupTray;
using IDComponent.AppResource;
using IDComponent.TCP;
using IDComponent.Utility;
using Newtonsoft.Json.Linq;
using UserControls;
using Xunit;

namespace Tests
{
    /// <summary>The tray (BackupTray) driven through Preferences and its forms, as the program joins them.</summary>
    public class TrayTests
    {
        /// <summary>
        /// Finds only non-public instance fields declared on the runtime type. A wrong or public
        /// field name makes GetField return null, so the failure shows up as a
        /// NullReferenceException at GetValue.
        /// </summary>
        internal static object Field(object obj, string name)
        {
            return obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
        }

        /// <summary>
        /// Finds a method of any visibility by name and passes args in order. An overloaded name
        /// makes GetMethod throw AmbiguousMatchException. An exception thrown by the handler
        /// reaches the test wrapped in a TargetInvocationException. Event handlers are called with
        /// a null sender and their event-args object, which fills both parameters.
        /// </summary>
        internal static object Call(object obj, string name, params object[] args)
        {
            return obj.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Invoke(obj, args);
        }

        /// <summary>
        /// Returns the Text of the child control with that name, looked up below the parent by
        /// FormDriver.Find.
        /// </summary>
        private static string Text(Control parent, string name)
        {
            return FormDriver.Find(parent, name).Text;
        }

        /// <summary>A tray window over a fresh local data folder; its handle is not made, so no window thread starts.</summary>
        internal static Preferences NewTray(out string localPath)
        {
            // Each call yields a new folder, so INI files and logs from earlier tests are not
            // visible here.
            string home = TestPaths.NewTempDir();
            // Environment variables are process-wide, so this change also applies to any other
            // code in the process that reads the variable afterwards.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            // Resources are loaded before the window is built, because the tests look up file,
            // section and program names through ResourceDictionary.
            ResourceDictionary.Resources.LoadResources(1);
            localPath = IDComponent.Utility.Util.GetLocalPath();
            // The same argument is given on the command line to the separately started tray in the
            // restart test.
            return new Preferences("min", null);
        }

        /// <summary>
        /// Writes a non-public instance field. It uses the same lookup as Field, so a wrong name
        /// also fails with a NullReferenceException.
        /// </summary>
        internal static void SetField(object obj, string name, object value)
        {
            obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(obj, value);
        }

        /// <summary>
        /// The link singleton outlives the window, so it is told to stop first. Then the icon is
        /// hidden and the window disposed.
        /// </summary>
        internal static void Close(Preferences tray)
        {
            TCPClientWrapper.Instance.StopListening();
            ((NotifyIcon)Field(tray, "notifyIconTray")).Visible = false;
            tray.Dispose();
        }

        /// <summary>
        /// Builds a progress record of the Remote kind that the server can push to the tray.
        /// Contents carries the prefixed text that the tray parses.
        /// </summary>
        private static ProgressResponse Progress(string contents)
        {
            return new ProgressResponse { Contents = contents, OpType = OpType.Remote };
        }


        /// <summary>
        /// Covers the whole link: the LASTBACKUP request at load, registration through the
        /// heartbeat, progress records shown in the progress window, and the service commands.
        /// </summary>
        [Fact]
        public void ServiceLinkCarriesRegistrationProgressAndCommands()
        {
            // The server is started before the tray exists, so the tray's first connection has
            // something to reach.
            TCPServer server = new TCPServer(TestPaths.FreePort());
            // MessageReceived can be raised on a thread other than the test's. The concurrent
            // queue lets the UI thread poll a ToArray snapshot while the handler is still adding
            // messages.
            System.Collections.Concurrent.ConcurrentQueue<TCPMessage> received = new System.Collections.Concurrent.ConcurrentQueue<TCPMessage>();
            server.MessageReceived += (s, m) => received.Enqueue(m);
            server.Start();
            try
            {
                FormDriver.RunSta(() =>
                {
                    string localPath;
                    // The client is stopped before its port changes, so it starts over against
                    // this test's server and does not keep a link from an earlier test.
                    TCPClientWrapper.Instance.StopListening();
                    TCPClientWrapper.Instance.Port = server.Port;
                    Preferences tray = NewTray(out localPath);
                    // The form's load asks the running service for the last backup, which opens the
                    // link before CreateClient subscribes (10 s later, starting the heartbeat last);
                    // the tray registers with its next heartbeat.
                    SetField(tray, "sUserName", "jdoe");
                    Call(tray, "LoadIniDetails");
                    // Waits until any received command is LASTBACKUP, which LoadIniDetails causes
                    // by asking the service.
                    Assert.True(FormDriver.WaitFor(() => received.ToArray().Any(m => m is TCPCommand && ((TCPCommand)m).Command == Commands.LASTBACKUP)), "LASTBACKUP");
                    // The heartbeat timer is enabled last in CreateClient, so this wait of up to
                    // 30 s marks the end of subscription.
                    Assert.True(FormDriver.WaitFor(() => ((System.Timers.Timer)Field(tray, "servicetestertimer")).Enabled, 30000), "CreateClient");
                    System.Threading.Thread.Sleep(200);
                    // Calls the elapsed handler directly instead of waiting for the timer
                    // interval; this heartbeat is what sends REGTRAY.
                    Call(tray, "servicetestertimer_Elapsed", null, null);
                    Assert.True(FormDriver.WaitFor(() => received.ToArray().Any(m => m is TCPCommand && ((TCPCommand)m).Command == Commands.REGTRAY)), "REGTRAY");
                    // ServiceStopped turning false shows that the tray now treats the service as
                    // reachable.
                    Assert.True(FormDriver.WaitFor(() => !(bool)Field(tray, "ServiceStopped")));

                    Form progress = (Form)Field(tray, "frmProgress");
                    // The attribute text in the C# literal is C:\docs\a&amp;b.txt. The assertions
                    // expect the label to show the decoded C:\docs\a&b.txt, and expect totpers 45
                    // to set the total bar to 45 and put "45%" into the balloon text.
                    server.SendMessage(Progress("1::<item fname=\"C:\\docs\\a&amp;b.txt\" totpers=\"45\" bckstart=\"0\" desc=\"\" username=\"jdoe\"/>"));
                    Assert.True(FormDriver.WaitFor(() => Text(progress, "lblFileName") == @"C:\docs\a&b.txt"));
                    // With the 1:: prefix the window title reads Backup. The 2:: record below
                    // switches it to Restore.
                    Assert.Equal("Backup - Progress", progress.Text);
                    Assert.Equal(45, ((ProgressBar)FormDriver.Find(progress, "pbTotal")).Value);
                    Assert.Contains("45%", (string)Field(tray, "strBalloonTipText"));
                    Assert.Equal("jdoe", ((BackupProgress)progress).UserName);

                    // A description record shows its text; "stop" resets the window.
                    server.SendMessage(Progress("2::<item desc=\"Preparing\" username=\"jdoe\"/>"));
                    Assert.True(FormDriver.WaitFor(() => Text(progress, "lblStatus") == "Preparing"));
                    Assert.Equal("Restore - Progress", progress.Text);
                    server.SendMessage(Progress("1::stop"));
                    // After "stop", the total bar goes back to 0.
                    Assert.True(FormDriver.WaitFor(() => ((ProgressBar)FormDriver.Find(progress, "pbTotal")).Value == 0));

                    // Service commands: a log message balloon and the heartbeat reply.
                    server.SendMessage(new TCPCommand(Commands.LOGMESSAGE, "MSG_QUOTA_EXCEEDED"));
                    NotifyIcon icon = (NotifyIcon)Field(tray, "notifyIconTray");
                    // The non-empty check keeps the assertion from passing when both the balloon
                    // text and a missing localization are empty.
                    Assert.True(FormDriver.WaitFor(() => icon.BalloonTipText == UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_QUOTA_EXCEEDED") && icon.BalloonTipText != ""));
                    ((System.Collections.Generic.List<string>)Field(tray, "serveractivecalls")).Add("10:00:00");
                    server.SendMessage(new TCPCommand(Commands.WM_SERVICEACTIVE, "10:00:00"));
                    Assert.True(FormDriver.WaitFor(() => ((System.Collections.Generic.List<string>)Field(tray, "serveractivecalls")).Count == 0));
                    TCPClientWrapper.Instance.StopListening();
                    icon.Visible = false;
                    tray.Dispose();
                });
            }
            finally
            {
                // Repeated here so that a failed assertion inside the UI thread still leaves the
                // singleton stopped before the server goes down.
                TCPClientWrapper.Instance.StopListening();
                server.Stop();
            }
        }

        /// <summary>
        /// Works without the service link. It calls the tray's notification, proxy and schedule
        /// handlers directly and checks the INI values, files and window text they produce.
        /// </summary>
        [Fact]
        public void SummaryAlertStatusProxyAndScheduleControlFromTheTray()
        {
            FormDriver.RunSta(() =>
            {
                string localPath;
                Preferences tray = NewTray(out localPath);
                IDComponent.Utility.Util util = new IDComponent.Utility.Util(localPath, localPath);
                // Folder and file names come from the resource table, so the test follows whatever
                // names the program uses.
                string common = localPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + "\\";
                string ini = ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
                string section = ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
                util.WriteUserProfile(common, ini, section, "UserName", "jdoe");
                tray.GetType().GetField("sUserName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(tray, "jdoe");

                // Post-job summary: the job-name file marks a finished job; the counts come from the INI.
                util.WriteUserProfile(common, ini, section, "CONSIDERCNT", "10");
                util.WriteUserProfile(common, ini, section, "SYNCCNT", "7");
                util.WriteUserProfile(common, ini, section, "BACKEDUPCNT", "3");
                // The job-name file is named after the current profile name with special
                // characters stripped. Its presence is what marks a job as finished.
                File.WriteAllText(common + "ibwincurjobname_" + IDComponent.Utility.Util.StripSpecialChars(IDComponent.Utility.Util.GetCurrentProfilename()) + ".txt", "Backup");
                // The notify thread (started with the window) makes this window in the program.
                tray.GetType().GetField("frmNotifyBackupStatus", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(tray, new DesktopNotify());
                // Builds the summary text from the INI counts into the window placed in the field
                // above.
                Call(tray, "ShowDesktopNotification");
                Form notify = (Form)Field(tray, "frmNotifyBackupStatus");
                Assert.NotNull(notify);
                string summary = Text(notify, "lblMessage");
                Assert.Contains("considered for backup: 10", summary);
                Assert.Contains("backed up now: 3", summary);
                Assert.DoesNotContain("failed", summary);
                // Only hidden, not closed, because the alert below is shown in the same window.
                notify.Hide();

                // Missed-backup alert: the user is in NotifyUsers and the last success is 9 days old.
                string userDir = common + "jdoe\\";
                string srv = ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
                string ib = ResourceDictionary.Resources.GetResource("IBACKUPIDRIVE");
                // The value is written exactly as the program reads it for the list of users to
                // notify.
                util.WriteUserProfile(common, ini, section, "NotifyUsers", "<<jdoe");
                // The last success is stored in yyyyMMdd form, nine days back.
                util.WriteUserProfile(userDir, srv, ib, "LastSuccBkp_Noti", DateTime.Now.AddDays(-9).ToString("yyyyMMdd"));
                util.WriteUserProfile(userDir, srv, ib, "Notifymsg", "MISSEDBACKUP");
                Call(tray, "ShowBackupNotification");
                // The pattern accepts 9 or 10, so the check does not depend on how the code counts
                // whole days between the stored date and the current time.
                Assert.Matches("past (9|10) days", Text(notify, "lblMessage"));
                Assert.Equal(UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_DN_ALERT"), Text(notify, "lblTitle"));
                string stamped = string.Empty;
                // Showing the alert stamps Popup_Time. Its date part must be today.
                util.ReadUserProfile(userDir, srv, ib, "Popup_Time", ref stamped);
                Assert.StartsWith(DateTime.Now.ToString("yyyyMMdd"), stamped);

                // Proxy settings: typed values go to the INI and come back on load.
                ((RadioButton)Field(tray, "rbManual")).Checked = true;
                ((TextBox)Field(tray, "txtProxyServer")).Text = "proxy.local";
                ((TextBox)Field(tray, "txtProxyPort")).Text = "3128";
                string name = string.Empty;
                util.ReadUserProfile(common, ini, "Proxy", "ProxyName", ref name);
                Assert.Equal("proxy.local", name);
                ((TextBox)Field(tray, "txtProxyServer")).Text = "";
                util.WriteUserProfile(common, ini, "Proxy", "ProxyName", "proxy.local");
                Call(tray, "LoadProxyDetails");
                Assert.Equal("proxy.local", ((TextBox)Field(tray, "txtProxyServer")).Text);

                // Disable all schedules toggles the INI flag and the menu text.
                Call(tray, "mnuDisableBackupSch_Click", null, EventArgs.Empty);
                string disabled = string.Empty;
                util.ReadUserProfile(common, ini, section, "DisableAllSchdulers", ref disabled);
                Assert.Equal("1", disabled);
                Assert.Equal(UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_ENBLE_JOBS"), ((ToolStripMenuItem)Field(tray, "mnuDisableBackupSch")).Text);
                Call(tray, "mnuDisableBackupSch_Click", null, EventArgs.Empty);
                util.ReadUserProfile(common, ini, section, "DisableAllSchdulers", ref disabled);
                Assert.Equal("0", disabled);

                // Stop writes "3" into the schedule terminate file.
                Call(tray, "mnuStopSchBackup_Click", null, EventArgs.Empty);
                Assert.Equal("3", File.ReadAllText(localPath + ResourceDictionary.Resources.GetResource("SchTermFile")).Trim());

                TCPClientWrapper.Instance.StopListening();
                ((NotifyIcon)Field(tray, "notifyIconTray")).Visible = false;
                tray.Dispose();
            });
        }

        /// <summary>
        /// Checks the schedule-empty rule with two jobs, where only the first has days set.
        /// </summary>
        [Fact]
        public void ScheduleWithAJobIsNotEmptyWhenALaterJobHasNoDays()
        {
            FormDriver.RunSta(() =>
            {
                string localPath;
                Preferences tray = NewTray(out localPath);
                IDComponent.Scheduler.SchBackup sch = new IDComponent.Scheduler.SchBackup(localPath, localPath);
                // A job with its days, then a second one whose days were all cleared.
                foreach (string days in new[] { "1234567", "" })
                {
                    Assert.True(sch.WriteSchData(new IDComponent.Utility.GlobalType.Scheduledval
                    {
                        recordno = days == "" ? "2" : "1", username = "jdoe", ProfileUser = IDComponent.Utility.Util.GetCurrentProfilename(), BackupsetName = "Set" + days,
                        ScheduledForDay = days, Nexttransfer = "01-02-2030 9:00:00", Mirroring = "1", destination = "/"
                    }, "jdoe", false, false, false));
                }
                // Loading the INI details fills IniParams, where ScheduleEmpty must stay 0 because
                // the first job still has days.
                Call(tray, "LoadIniDetails");
                Assert.Equal("0", ((Dictionary<string, string>)Field(tray, "IniParams"))["ScheduleEmpty"]);
                Assert.False((bool)Call(tray, "CheckforEmptySchJob", "jdoe"));
                Close(tray);
            });
        }
    }

    /// <summary>The tray's menu jobs with the service link up: hover text, status, pause, CDP, remote management, language, logs, the main program, the watchdog and quit.</summary>
    public class TrayMenuTests
    {
        private const string USER = "jdoe";

        /// <summary>
        /// Polls until a message of type T that passes the filter arrives and returns the last such
        /// one. The lambda assigns found as a side effect, and the type name becomes the failure
        /// text.
        /// </summary>
        private static T Msg<T>(System.Collections.Concurrent.ConcurrentQueue<TCPMessage> received, Func<T, bool> match) where T : TCPMessage
        {
            T found = null;
            Assert.True(FormDriver.WaitFor(() => (found = received.ToArray().OfType<T>().LastOrDefault(match)) != null), typeof(T).Name);
            return found;
        }

        /// <summary>
        /// The mouse-move handler rebuilds the hover text from the tray's current state, so each
        /// call reads a fresh value.
        /// </summary>
        private static string Hover(Preferences tray)
        {
            TrayTests.Call(tray, "notifyIconTray_MouseMove", null, null);
            return ((NotifyIcon)TrayTests.Field(tray, "notifyIconTray")).Text;
        }

        private static string Loc(string key)
        {
            return UserControls.Utility.LocalizationUtility.GetLocalizedMessage(key);
        }

        [Fact]
        public void HoverStatusPauseCdpRemoteManagementLanguageLogsAndMainProgram()
        {
            // The server gets a free port, and the queue collects what the tray sends so the test
            // can poll it from the UI thread.
            TCPServer server = new TCPServer(TestPaths.FreePort());
            System.Collections.Concurrent.ConcurrentQueue<TCPMessage> received = new System.Collections.Concurrent.ConcurrentQueue<TCPMessage>();
            server.MessageReceived += (s, m) => received.Enqueue(m);
            server.Start();
            // Declared outside the try block so that the finally block can end the process if one
            // was started.
            System.Diagnostics.Process gui = null;
            try
            {
                FormDriver.RunSta(() =>
                {
                    string localPath;
                    TCPClientWrapper.Instance.StopListening();
                    TCPClientWrapper.Instance.Port = server.Port;
                    Preferences tray = TrayTests.NewTray(out localPath);
                    Util util = new Util(localPath, localPath);
                    // Literal folder, file and section names are used here instead of resource
                    // lookups.
                    string common = localPath + "IBCOMMON\\", userDir = common + USER + "\\", ini = "appsettings.ini", srv = "serversettings.ini", section = "Brivedor";
                    util.WriteUserProfile(common, ini, section, "UserName", USER);
                    // An encrypted password file for the user, stored as UTF-16.
                    util.WriteFile(userDir, USER + ".txt", Util.EncryptPwd("pw"), Encoding.Unicode);
                    util.WriteUserProfile(userDir, srv, section, "RemoteManage", "0");
                    TrayTests.SetField(tray, "sUserName", USER);
                    List<string> answers = new List<string>();
                    DialogResult answer = DialogResult.Yes;
                    // Every message box is answered with the current value of answer and its text
                    // is recorded. The language step later changes answer to No.
                    FormDriver.Answer<MessageBoxForm>(f => { answers.Add(FormDriver.Find(f, "lblMessage").Text); f.DialogResult = answer; });
                    // Reads one key from the common INI section. The value is empty when the key
                    // is missing.
                    Func<string, string> read = key => { string v = string.Empty; util.ReadUserProfile(common, ini, section, key, ref v); return v; };

                    // Hover: the service link is down; the text tells whether a service program runs (another test's may).
                    bool serviceRuns = Util.IsExeRunning(ResourceDictionary.Resources.GetResource("SERVICEEXE"), false);
                    // The expected prefix depends on whether a service program is running, as the
                    // comment above explains.
                    Assert.StartsWith(serviceRuns ? Loc("MSG_SERVICE_NOT_WORKING") : string.Format(Loc("MSG_SERVICE_NOT_RUNNING"), Util.ProductName) + " To restart", Hover(tray));
                    // The link comes up (the tray registers) and the service's commands set what the hover tells.
                    TrayTests.Call(tray, "client_clientConnected", null, EventArgs.Empty);
                    Msg<TCPCommand>(received, m => m.Command == Commands.REGTRAY);
                    // Service commands go straight to the message handler rather than over the
                    // socket, so their effects are in place when the handler returns.
                    Action<Commands, string> command = (c, text) => TrayTests.Call(tray, "client_MessageReceived", null, new TCPCommand(c, text));
                    command(Commands.WM_QUOTA_LIMIT, "1\x03" + USER);
                    Assert.Equal(Loc("MSG_QUOTA_EXCEEDED"), Hover(tray));
                    // The quota flag is cleared first, so that the running-job text can take the
                    // hover.
                    command(Commands.WM_QUOTA_LIMIT, "0\x03" + USER);
                    command(Commands.SCHJOBSTARTED, "1");
                    Assert.Equal(Loc("MSG_SCHJOB_PRGS"), Hover(tray));

                    // Pause and resume the running scheduled job: the menu text, the INI flag, the service's PauseCommand.
                    ToolStripMenuItem pause = (ToolStripMenuItem)TrayTests.Field(tray, "mnuPauseBackup");
                    // Opening the menu sets the pause item's text from the current state: pause
                    // while a scheduled job runs, resume after pausing.
                    TrayTests.Call(tray, "mnuTray_Opening", null, new System.ComponentModel.CancelEventArgs());
                    Assert.Equal(Loc("TT_PAUSESCHBACKUP"), pause.Text);
                    TrayTests.Call(tray, "mnuPauseBackup_Click", null, EventArgs.Empty);
                    Assert.Equal("1", read("PAUSEBACKUP_SCH"));
                    // Pausing sends contents 1, of the scheduled-backup pause kind, for the user.
                    // Resuming below sends 0.
                    PauseCommand paused = Msg<PauseCommand>(received, m => m.Contents == "1");
                    Assert.Equal(PauseType.SchBackupPause, paused.PauseType);
                    Assert.Equal(USER, paused.UserName);
                    Assert.Equal(Loc("MSG_BKP_PAUSE"), Hover(tray));
                    TrayTests.Call(tray, "mnuTray_Opening", null, new System.ComponentModel.CancelEventArgs());
                    Assert.Equal(Loc("TT_RESUMESCHBACKUP"), pause.Text);
                    TrayTests.Call(tray, "mnuPauseBackup_Click", null, EventArgs.Empty);
                    Assert.Equal("0", read("PAUSEBACKUP_SCH"));
                    Msg<PauseCommand>(received, m => m.Contents == "0");
                    Assert.Equal(Loc("MSG_SCHJOB_PRGS"), Hover(tray));

                    // Idle: disabled schedules, then the next job, then (no job left) the last backup.
                    command(Commands.SCHJOBSTARTED, "0");
                    command(Commands.WM_NOSCHEDULER, "1");
                    Assert.Equal(Loc("MSG_DISABLEDALLSCHJOBS"), Hover(tray));
                    command(Commands.WM_NOSCHEDULER, "0");
                    // The next run is 9:00 on the following day. Nexttransfer is stored with the
                    // invariant format, while the hover shows the value through DateTime's default
                    // ToString.
                    DateTime next = DateTime.Today.AddDays(1).AddHours(9);
                    IDComponent.Utility.GlobalType.Scheduledval job = new IDComponent.Utility.GlobalType.Scheduledval
                    {
                        recordno = "1", username = USER, ProfileUser = Util.GetCurrentProfilename(), BackupsetName = "Default BackupSet", ScheduledForDay = "1234567",
                        Nexttransfer = next.ToString("MM-dd-yyyy H:mm:ss", System.Globalization.CultureInfo.InvariantCulture), Mirroring = "1", destination = "/"
                    };
                    Assert.True(new IDComponent.Scheduler.SchBackup(localPath, localPath).WriteSchData(job, USER, false, false, false));
                    Assert.Equal(Loc("MSG_NXT_SCHD_JOB_START_ON") + " " + next, Hover(tray));

                    // Status panel: the account, an exceeded quota and the next job.
                    util.WriteUserProfile(userDir, srv, section, "QUOTALIMIT", "1");
                    // The status panel starts with the quota message because QUOTALIMIT is 1, and
                    // it lists the next job.
                    TrayTests.Call(tray, "mnuStatus_Click", null, EventArgs.Empty);
                    Form status = (Form)TrayTests.Field(tray, "frmStatusNotify");
                    Assert.True(status.Visible);
                    Assert.Equal(Loc("MSG_DN_STATUS"), FormDriver.Find(status, "lblTitle").Text);
                    Assert.Contains(USER, FormDriver.Find(status, "lblUserName").Text);
                    string panel = FormDriver.Find(status, "lblMessage").Text;
                    Assert.StartsWith(Loc("MSG_QUOTA_EXCEEDED"), panel);
                    Assert.Contains(next.ToString(), panel);
                    status.Hide();

                    // With the schedule data deleted no job is left, so the hover falls back to
                    // the last backup.
                    File.Delete(common + ResourceDictionary.Resources.GetResource("schDataFile"));
                    // The stored time is 2 hours 5 minutes back, written in the M/d/yyyy/H/m/s
                    // form the program reads, so the hover shows "2 hr 5 min".
                    util.WriteUserProfile(common, ini, section, "LastBackupMonitor-" + USER, DateTime.Now.AddHours(-2).AddMinutes(-5).ToString("M/d/yyyy/H/m/s") + "/1");
                    Assert.Contains(string.Format(Loc("MSG_FILES_BKPD_AGO"), "2 hr 5 min"), Hover(tray));

                    // CDP on and off: INI keys, the watcher status, CDP_Status and the settings to the remote console.
                    ToolStripMenuItem cdp = (ToolStripMenuItem)TrayTests.Field(tray, "mnuCDP");
                    TrayTests.Call(tray, "mnuCDP_Click", null, EventArgs.Empty);
                    Assert.True(cdp.Checked);
                    Assert.Equal(new[] { "1", "Real-time" }, new[] { read("CDPCHECKED"), read("CDPFREQ") });
                    // Starts at "x" so that reading 0 shows the watcher status was actually
                    // written.
                    string dllstat = "x";
                    util.ReadUserProfile(common, "WatcherStatus.ini", "CDP", "dllstat", ref dllstat);
                    Assert.Equal("0", dllstat);
                    Msg<TCPCommand>(received, m => m.Command == Commands.CDP_Status && m.Contents == "1");
                    // Turning CDP on also sends the settings to the remote console. The count of 2
                    // below covers turning it off.
                    Assert.Equal(USER, Msg<RemoteManageSettingsCommand>(received, m => true).UserName);
                    TrayTests.Call(tray, "mnuCDP_Click", null, EventArgs.Empty);
                    Assert.False(cdp.Checked);
                    Assert.Equal(new[] { "0", "" }, new[] { read("CDPCHECKED"), read("CDPFREQ") });
                    Msg<TCPCommand>(received, m => m.Command == Commands.CDP_Status && m.Contents == "0");
                    Assert.True(FormDriver.WaitFor(() => received.OfType<RemoteManageSettingsCommand>().Count() == 2), "second settings command");

                    // Remote management on and off: the account's RemoteManage and the status command (0 = on, 1 = off).
                    ToolStripMenuItem remote = (ToolStripMenuItem)TrayTests.Field(tray, "mnuWebManagement");
                    string rm = string.Empty;
                    // The menu has to be opened before each check, since that is where the item's
                    // checked state is set from the stored RemoteManage value.
                    TrayTests.Call(tray, "mnuTray_Opening", null, new System.ComponentModel.CancelEventArgs());
                    Assert.False(remote.Checked);
                    TrayTests.Call(tray, "mnuWebManagement_Click", null, EventArgs.Empty);
                    util.ReadUserProfile(userDir, srv, section, "RemoteManage", ref rm);
                    Assert.Equal("1", rm);
                    Assert.Equal(USER, Msg<RemoteManageStatusCommand>(received, m => m.Contents == "0").UserName);
                    TrayTests.Call(tray, "mnuTray_Opening", null, new System.ComponentModel.CancelEventArgs());
                    Assert.True(remote.Checked);
                    TrayTests.Call(tray, "mnuWebManagement_Click", null, EventArgs.Empty);
                    util.ReadUserProfile(userDir, srv, section, "RemoteManage", ref rm);
                    Assert.Equal("0", rm);
                    Msg<RemoteManageStatusCommand>(received, m => m.Contents == "1");
                    // Each click showed one message box: enable CDP, disable CDP and remote
                    // management, in that order, each formatted with the same argument through
                    // Util.GetMsg.
                    Assert.Equal(new[] { "MSG_ENABLECDPOPTION", "MSG_DISABLECDPOPTION", "MSG_REMOTEMANAGE" }.Select(k => Util.GetMsg(Loc(k), new[] { "1000" })), answers);

                    // Change language: No keeps the language; the change itself saves it, re-renders and tells the service.
                    ComboBox languages = (ComboBox)TrayTests.Field(tray, "cmbChooseLanguages");
                    // The window is never shown, so the combo box gets the window's BindingContext
                    // to make the data source from BindLanguages usable through SelectedValue.
                    languages.BindingContext = tray.BindingContext;
                    TrayTests.Call(tray, "BindLanguages");
                    answer = DialogResult.No;
                    languages.SelectedValue = "fr-FR";
                    // Picking French raises a fourth message box. Answering No puts the selection
                    // back to English and stores no language.
                    Assert.True(FormDriver.WaitFor(() => answers.Count == 4));
                    Assert.Equal("en-US", languages.SelectedValue);
                    Assert.Equal("", read("CurrentLanguage"));
                    try
                    {
                        // Called directly with the language code and false, which saves the
                        // language, updates the selection and informs the service.
                        TrayTests.Call(tray, "ChangeApplicationLanguage", "fr-FR", false);
                        Assert.Equal("fr-FR", read("CurrentLanguage"));
                        Assert.Equal("fr-FR", languages.SelectedValue);
                        Msg<TCPCommand>(received, m => m.Command == Commands.LanguageChanged && m.Contents == "fr-FR");
                    }
                    finally
                    {
                        // The localization singleton and this thread's UI culture are set back to
                        // English, so later assertions compare English text.
                        IDComponent.Localization.LocalizationResourceManager.Instance.UserChosenLanguage = "en-US";
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
                    }

                    // View logs lists the session logs, newest first.
                    Directory.CreateDirectory(localPath + "IBCOMMON/LOGS");
                    File.WriteAllText(localPath + "IBCOMMON/LOGS/backup_1.txt", "one");
                    File.WriteAllText(localPath + "IBCOMMON/LOGS/backup_2.txt", "two");
                    // The first log is set one hour older, so the newest-first list puts backup_2
                    // ahead of backup_1.
                    File.SetLastWriteTime(localPath + "IBCOMMON/LOGS/backup_1.txt", DateTime.Now.AddHours(-1));
                    TrayTests.Call(tray, "mnuViewLogs_Click", null, EventArgs.Empty);
                    ListBox logs = (ListBox)FormDriver.Find((Form)TrayTests.Field(tray, "frmViewLogs"), "lstLogs");
                    Assert.Equal(new[] { "backup_2.txt", "backup_1.txt" }, logs.Items.Cast<string>());

                    // Settings: a main program that runs is asked over the link to come forward; when
                    // none runs the tray looks for its window first (user32, absent under Mono).
                    TrayTests.Call(tray, "mnuSettings_Click", null, EventArgs.Empty);
                    // With no main program running, the tray's FindWindow call fails under Mono
                    // and writes its error to the trace file, which is stored as UTF-16.
                    Assert.Contains("Error in Preferences.LaunchBriveDor: FindWindow", File.ReadAllText(common + Util.TRACEFILE, Encoding.Unicode));
                    // A copy of sleep is given the main program's name without its extension, so
                    // the tray sees that program running for 30 seconds.
                    string guiExe = Path.Combine(TestPaths.NewTempDir(), Path.GetFileNameWithoutExtension(ResourceDictionary.Resources.GetResource("GUI_EXE_NAME")));
                    File.Copy("/bin/sleep", guiExe);
                    gui = System.Diagnostics.Process.Start(guiExe, "30");
                    TrayTests.Call(tray, "mnuSettings_Click", null, EventArgs.Empty);
                    // With the program running, Settings asks it over the link to come forward
                    // instead of starting it.
                    Msg<TCPCommand>(received, m => m.Command == Commands.FocusApplication);
                    TrayTests.Close(tray);
                });
            }
            finally
            {
                // Ends the sleep copy even when an assertion failed first.
                if (gui != null)
                    gui.Kill();
                TCPClientWrapper.Instance.StopListening();
                server.Stop();
            }
        }

        /// <summary>
        /// Checks that the process has a non-empty command line. A process that has exited but has
        /// not been reaped has an empty cmdline, so it counts as not alive.
        /// </summary>
        private static bool Alive(int pid)
        {
            return File.Exists("/proc/" + pid + "/cmdline") && File.ReadAllText("/proc/" + pid + "/cmdline").Length > 0;
        }

        /// <summary>
        /// Runs the watchdog against scripts in a temporary install folder. The log each script
        /// writes shows what was started, with which arguments and process id.
        /// </summary>
        [Fact]
        public void WatchdogStartsWhatIsDownAndRestartsTheWebProgramDaily()
        {
            string log = TestPaths.NewTempDir() + "/started.txt";
            try
            {
                FormDriver.RunSta(() =>
                {
                    string localPath;
                    Preferences tray = TrayTests.NewTray(out localPath);
                    // The install folder holds stand-ins of the programs the watchdog starts; each
                    // writes its name, arguments and process id; the web program keeps running.
                    string install = TestPaths.NewTempDir();
                    // One script for each program the watchdog can start. The path comes from
                    // FILEPATHNAME and the resource name of the program.
                    foreach (string key in new[] { "BackgroundExe", "WEBEXE", "INSTALLSERVICE", "STARTSERVICE" })
                    {
                        string exe = install + "/" + ResourceDictionary.Resources.GetResource(key);
                        // Each script appends its key, its arguments and its process id ($$) to
                        // the log. Only the web script then loops forever, so it stays running.
                        File.WriteAllText(exe, "#!/bin/sh\necho \"" + key + " $* $$\" >> " + log + "\n" + (key == "WEBEXE" ? "while :; do sleep 1; done\n" : ""));
                        System.Diagnostics.Process.Start("chmod", "+x " + exe).WaitForExit();
                    }
                    // The trailing backslash matches how the tray joins this folder with program
                    // names.
                    TrayTests.SetField(tray, "FILEPATHNAME", install + "\\");
                    TrayTests.SetField(tray, "sUserName", USER);
                    new Util(localPath, localPath).WriteUserProfile(localPath + "IBCOMMON\\" + USER + "\\", "serversettings.ini", "Brivedor", "ACCTYPE", "ibwin");
                    ((ToolStripMenuItem)TrayTests.Field(tray, "mnuWebManagement")).Checked = true;
                    Func<string[]> lines = () => File.Exists(log) ? File.ReadAllLines(log) : new string[0];
                    // Takes the last log line with the prefix and parses the final space-separated
                    // token, the process id.
                    Func<string, int> pid = prefix => int.Parse(lines().Last(l => l.StartsWith(prefix)).Split(' ').Last());

                    // Nothing runs: the background program, the web program (with the app id) and the
                    // service (unless another test's runs) are started.
                    bool serviceRuns = Util.IsExeRunning(ResourceDictionary.Resources.GetResource("SERVICEEXE"), false);
                    TrayTests.Call(tray, "CheckandStartServices");
                    // The order is ordinal: BackgroundExe, INSTALLSERVICE, STARTSERVICE, then
                    // WEBEXE 1, because B, I, S and W sort in that order.
                    string[] expected = serviceRuns ? new[] { "BackgroundExe", "WEBEXE 1" } : new[] { "BackgroundExe", "INSTALLSERVICE", "STARTSERVICE", "WEBEXE 1" };
                    Assert.True(FormDriver.WaitFor(() => lines().Length == expected.Length), string.Join("|", lines()));
                    int web = pid("WEBEXE");
                    // Drops the process id from each line. A line with no arguments has two spaces
                    // before the id, and Trim removes the one that is left.
                    Assert.Equal(expected, lines().Select(l => l.Substring(0, l.LastIndexOf(' ')).Trim()).OrderBy(l => l, StringComparer.Ordinal));
                    Assert.True(Util.IsExeRunning(ResourceDictionary.Resources.GetResource("WEBEXE"), false));

                    // A day later, while a scheduled job runs, the web program's restart waits an hour.
                    DateTime dayAgo = DateTime.Now.AddDays(-1).AddMinutes(-5);
                    TrayTests.SetField(tray, "ProcessRestartTimer", dayAgo);
                    // While SCHJOBSTARTED is 1, the restart is put off: the timer moves forward
                    // exactly one hour and the web process stays up.
                    TrayTests.Call(tray, "AddToIniParams", "SCHJOBSTARTED", "1");
                    TrayTests.Call(tray, "CheckandStartServices");
                    Assert.Equal(dayAgo.AddHours(1), TrayTests.Field(tray, "ProcessRestartTimer"));
                    Assert.True(Alive(web));

                    // With no job running it is stopped and started again.
                    TrayTests.SetField(tray, "ProcessRestartTimer", dayAgo);
                    TrayTests.Call(tray, "AddToIniParams", "SCHJOBSTARTED", "0");
                    // With no job running, the old web process is stopped and a second WEBEXE line
                    // appears. The restart time is then reset to about now.
                    TrayTests.Call(tray, "CheckandStartServices");
                    Assert.True(FormDriver.WaitFor(() => lines().Count(l => l.StartsWith("WEBEXE")) == 2));
                    Assert.False(Alive(web));
                    Assert.True(DateTime.Now - (DateTime)TrayTests.Field(tray, "ProcessRestartTimer") < TimeSpan.FromMinutes(1));
                    TrayTests.Close(tray);
                });
            }
            finally
            {
                // The web stand-ins keep running: each one started is ended by its id.
                foreach (string line in File.Exists(log) ? File.ReadAllLines(log).Where(l => l.StartsWith("WEBEXE")) : new string[0])
                {
                    // An id that has already exited throws, and that exception is ignored.
                    try { System.Diagnostics.Process.GetProcessById(int.Parse(line.Split(' ').Last())).Kill(); }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Starts the built tray as its own mono process and checks that WM_RESTART_APP makes it
        /// exit and start exactly one new copy.
        /// </summary>
        [Fact]
        public void TrayStartedAsAProgramQuitsOnTheServiceRestartCommand()
        {
            // A copy of the build whose resource table points the link at this test's server.
            string root = TestPaths.NewTempDir(), bin = root + "/bin";
            Directory.CreateDirectory(bin);
            // The build is copied so that its resource table can be changed without touching the
            // shared bin folder.
            foreach (string file in Directory.GetFiles(TestPaths.BinDir))
                File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));
            TCPServer server = new TCPServer(TestPaths.FreePort());
            // The extra TCPPORT line in the copy's resource table points the copied tray at this
            // test's server.
            File.AppendAllText(Path.Combine(bin, ResourceDictionary.RESOURCEFILE), Environment.NewLine + "TCPPORT=" + server.Port + Environment.NewLine);
            System.Collections.Concurrent.ConcurrentQueue<TCPMessage> received = new System.Collections.Concurrent.ConcurrentQueue<TCPMessage>();
            server.MessageReceived += (s, m) => received.Enqueue(m);
            server.Start();
            System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo("mono", "\"" + bin + "/BackupTray.exe\" min") { UseShellExecute = false };
            // MONO_IOMAP=all lets Mono resolve the program's backslash and case-mismatched paths
            // on this file system.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["XDG_DATA_HOME"] = root;
            System.Diagnostics.Process tray = System.Diagnostics.Process.Start(psi);
            List<int> copies = new List<int>();
            try
            {
                // It subscribes 10 s after start and probes the service every 30 s: the first probe connects it.
                Assert.True(FormDriver.WaitFor(() => received.OfType<TCPCommand>().Any(m => m.Command == Commands.REGTRAY), 60000), "REGTRAY");
                server.SendMessage(new TCPCommand(Commands.WM_RESTART_APP, string.Empty));
                Assert.True(tray.WaitForExit(20000), "the tray did not quit");
                // It started itself again, in the tray ("min").
                Func<List<int>> running = () => Directory.GetDirectories("/proc").Select(d => Path.GetFileName(d)).Where(d => d.All(char.IsDigit)).Select(int.Parse)
                    .Where(p => p != tray.Id && Alive(p) && File.ReadAllText("/proc/" + p + "/cmdline").Contains(bin + "/BackupTray.exe\0min")).ToList();
                Assert.True(FormDriver.WaitFor(() => (copies = running()).Count == 1, 10000), "no restarted copy");
            }
            finally
            {
                // Kills whatever is left, so a failed assertion does not leave trays running.
                if (!tray.HasExited)
                    tray.Kill();
                foreach (int id in copies)
                    System.Diagnostics.Process.GetProcessById(id).Kill();
                server.Stop();
                // Deleting the copy can fail while files are still in use, and that IOException is
                // ignored.
                try { Directory.Delete(root, true); } catch (IOException) { }
            }
        }
    }

    /// <summary>The tray's web jobs against the stand-in server: account links, help, update check, error report.</summary>
    public class TrayWebTests : IClassFixture<StandInFixture>
    {
        private readonly StandInFixture standIn;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder for link
        /// scripts.
        /// </summary>
        private readonly string linkDir = TestPaths.NewTempDir();

        /// <summary>
        /// The fixture is shared across the class. The resource line and the PATH entry are added
        /// again for each test instance.
        /// </summary>
        public TrayWebTests(StandInFixture standIn)
        {
            this.standIn = standIn;
            // The error report goes to the resource ServerName; the fixture restores the file.
            File.AppendAllText(Path.Combine(TestPaths.BinDir, ResourceDictionary.RESOURCEFILE), "ServerName=127.0.0.1:" + standIn.Port + Environment.NewLine);
            // Mono's Process.Start(url) first looks for a program named like the url on PATH:
            // one placed there for an expected link records that the code opened that link.
            Environment.SetEnvironmentVariable("PATH", linkDir + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        /// <summary>
        /// Writes an executable script whose path is the URL under linkDir, with the slashes in the
        /// URL becoming folders. Running it touches a marker next to itself, and the marker path is
        /// returned.
        /// </summary>
        private string Expect(string url)
        {
            string path = linkDir + "/" + url;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "#!/bin/sh\ntouch \"$0.opened\"\n");
            System.Diagnostics.Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
            return path + ".opened";
        }

        /// <summary>
        /// Waits until the marker exists, which shows that the code launched exactly that URL.
        /// </summary>
        private static void Opened(string marker)
        {
            Assert.True(FormDriver.WaitFor(() => File.Exists(marker)), "not opened: " + marker);
        }

        /// <summary>
        /// Answers every message box with the given result and returns the list that collects their
        /// texts in order.
        /// </summary>
        private static List<string> AnswerBoxes(DialogResult answer)
        {
            List<string> shown = new List<string>();
            FormDriver.Answer<MessageBoxForm>(f =>
            {
                shown.Add(FormDriver.Find(f, "lblMessage").Text);
                f.DialogResult = answer;
            });
            return shown;
        }

        [Fact]
        public void AccountLinksHelpAndUpdateCheckOpenTheirPages()
        {
            FormDriver.RunSta(() =>
            {
                string localPath;
                Preferences tray = TrayTests.NewTray(out localPath);
                Util util = new Util(localPath, localPath);
                string common = localPath + "IBCOMMON\\", ini = "appsettings.ini", section = "Brivedor";
                util.WriteUserProfile(common, ini, section, "UserName", StandInFixture.USER);
                util.WriteUserProfile(common + StandInFixture.USER + "\\", "serversettings.ini", section, "ACCTYPE", "IBSYNC");
                // Maps the help host name to the fixture server, so those pages resolve locally.
                util.WriteUserProfile(common, ini, "Hosts", "www.backupvendor.example", "https://127.0.0.1:" + standIn.Port);
                TrayTests.SetField(tray, "sUserName", StandInFixture.USER);
                Action<string> password = pwd => util.WriteFile(common + StandInFixture.USER + "\\", StandInFixture.USER + ".txt", Util.EncryptPwd(pwd), Encoding.Unicode);

                // Not logged in (no password): the plain pages open, the site is not asked.
                string home = "http://127.0.0.1:8443/app/home?lang=en";
                string marker = Expect(home);
                TrayTests.Call(tray, "mnuBriveDorWebsite_Click", null, EventArgs.Empty);
                Opened(marker);
                marker = Expect("http://127.0.0.1:8443/app/upgrade");
                TrayTests.Call(tray, "mnuUpgradeAccount_Click", null, EventArgs.Empty);
                Opened(marker);

                // Logged in: the site gives a token for the account page of each kind.
                password(StandInFixture.PASSWORD);
                util.WriteUserProfile(common, ini, section, "StatusKey", "1");
                marker = Expect("http://127.0.0.1:8443/app/account?token=tok1&lang=en");
                TrayTests.Call(tray, "mnuBriveDorWebsite_Click", null, EventArgs.Empty);
                Opened(marker);
                marker = Expect("http://127.0.0.1:8443/app/account?token=tok2&lang=en");
                TrayTests.Call(tray, "lblChangePswd_Click", null, EventArgs.Empty);
                Opened(marker);
                // A login the site refuses falls back to the home page.
                password("wrong");
                // The home marker from the first step is removed, so only the fallback can create
                // it again.
                File.Delete(linkDir + "/" + home + ".opened");
                TrayTests.Call(tray, "mnuUpgradeAccount_Click", null, EventArgs.Empty);
                Opened(linkDir + "/" + home + ".opened");
                JArray calls = (JArray)JObject.Parse(standIn.Get("/standin/web/dump"))["weblinks"];
                // The site recorded three link requests: home and password change were valid, and
                // the upgrade with the wrong password was not.
                Assert.Equal(new[] { "home:True", "pwd_chng:True", "upgrade:False" }, calls.Select(c => c["op_type"] + ":" + c["valid"]));

                // The daily notice shows only when the site holds one.
                password(StandInFixture.PASSWORD);
                TrayTests.Call(tray, "timer_NotificMsg_Tick", null, EventArgs.Empty);
                Assert.False(((Form)TrayTests.Field(tray, "frmNotifyArea")).Visible);
                standIn.Get("/standin/web/notice?text=Maintenance%20tonight");
                TrayTests.Call(tray, "timer_NotificMsg_Tick", null, EventArgs.Empty);
                // The notice is cleared on the server right after the tick that shows it, so later
                // ticks find none.
                standIn.Get("/standin/web/notice?text=");
                Form notice = (Form)TrayTests.Field(tray, "frmNotifyArea");
                Assert.True(notice.Visible);
                Assert.Equal("Maintenance tonight", FormDriver.Find(notice, "lblMessage").Text);
                notice.Close();

                // Help: the FAQ page and the proxy page of the help site.
                marker = Expect("https://www.backupvendor.example/basicclient-faq");
                TrayTests.Call(tray, "mnuHelp_Click", null, EventArgs.Empty);
                Opened(marker);
                marker = Expect("http://127.0.0.1:8443/help/proxy-settings.htm");
                TrayTests.Call(tray, "pictHelp_Click", null, EventArgs.Empty);
                Opened(marker);

                // Update check: a newer version on the server offers the setup of this app.
                standIn.Get("/standin/update/set?version=99.0.0.0");
                marker = Expect("http://127.0.0.1:8443/downloads/BriveDorWinSetup.exe");
                List<string> shown = AnswerBoxes(DialogResult.Yes);
                TrayTests.Call(tray, "mnuCheckForUpdate_Click", null, EventArgs.Empty);
                Opened(marker);
                standIn.Get("/standin/update/set?version=" + Util.GetAppVersion());
                TrayTests.Call(tray, "mnuCheckForUpdate_Click", null, EventArgs.Empty);
                Assert.Equal(new[] { "A newer version of BriveDor is available. Do you want to download it now?", "You are using the latest version of BriveDor." }, shown);
                TrayTests.Close(tray);
            });
        }

        [Fact]
        public void ErrorReportChecksItsFieldsAndReachesTheServer()
        {
            FormDriver.RunSta(() =>
            {
                string localPath;
                Preferences tray = TrayTests.NewTray(out localPath);
                TrayTests.Call(tray, "mnuSendErrReport_Click", null, EventArgs.Empty);
                Form report = (Form)TrayTests.Field(tray, "frmSendReport");
                Assert.True(report.Visible);
                Button send = (Button)FormDriver.Find(report, "btnSend");
                Func<string> error = () => FormDriver.Find(report, "lblErrorMessage").Text;
                // Sending with empty fields, a partial address and then no message shows the three
                // checks in order. Each click stops at the first failing check.
                send.PerformClick();
                Assert.Equal("Enter your email address.", error());
                FormDriver.Find(report, "textBox_EmailId").Text = "jo@mail";
                send.PerformClick();
                Assert.Equal("Enter a valid email address.", error());
                FormDriver.Find(report, "textBox_EmailId").Text = "jo@mail.example";
                send.PerformClick();
                Assert.Equal("Enter your feedback.", error());

                // Mono posts every WinForms completion (here the BackgroundWorker's) to one control
                // made on the first UI thread of the process; each test has its own UI thread.
                Control invoker = new Control();
                invoker.CreateControl();
                // The static invoke_control is swapped for a control made on this thread, so the
                // worker's completion can run here.
                typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, invoker);
                FormDriver.Find(report, "textBox_Message").Text = "Backups stop at 50%";
                FormDriver.Find(report, "textBox_TicketNo").Text = "T7";
                List<string> shown = AnswerBoxes(DialogResult.OK);
                send.PerformClick();
                // Waits up to 30 s for the success box. On timeout the label's error text becomes
                // the failure message.
                Assert.True(FormDriver.WaitFor(() => shown.Count == 1, 30000), error());
                Assert.Equal("Report sent successfully.", shown[0]);
                Assert.False(report.Visible);
                // Reads the last mail the server received. Its recipient, sender, subject with the
                // reference number, and body are checked.
                JObject mail = (JObject)((JArray)JObject.Parse(standIn.Get("/standin/web/dump"))["mails"]).Last;
                Assert.Equal("support@vendor.example", (string)mail["to"]);
                Assert.Equal("jo@mail.example", (string)mail["from"]);
                Assert.Equal("BriveDor Windows error report [#T7]", (string)mail["subject"]);
                Assert.Contains("Backups stop at 50%", (string)mail["content"]);
                string saved = string.Empty;
                // Sending also stores the email address in AutoComp.ini under SendErrReport.
                new Util(localPath, localPath).ReadFromIni(localPath + "IBCOMMON\\", "AutoComp.ini", "SendErrReport", "EmailId", ref saved);
                Assert.Equal("jo@mail.example", saved);
                TrayTests.Close(tray);
            });
        }
    }
}
