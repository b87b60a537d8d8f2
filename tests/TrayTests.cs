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
    /// <summary>The tray (006) driven through Preferences and its forms, as the program joins them.</summary>
    public class TrayTests
    {
        internal static object Field(object obj, string name)
        {
            return obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
        }

        internal static object Call(object obj, string name, params object[] args)
        {
            return obj.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Invoke(obj, args);
        }

        private static string Text(Control parent, string name)
        {
            return FormDriver.Find(parent, name).Text;
        }

        /// <summary>A tray window over a fresh local data folder; its handle is not made, so no window thread starts.</summary>
        internal static Preferences NewTray(out string localPath)
        {
            string home = TestPaths.NewTempDir();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            ResourceDictionary.Resources.LoadResources(1);
            localPath = IDComponent.Utility.Util.GetLocalPath();
            return new Preferences("min", null);
        }

        internal static void SetField(object obj, string name, object value)
        {
            obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(obj, value);
        }

        internal static void Close(Preferences tray)
        {
            TCPClientWrapper.Instance.StopListening();
            ((NotifyIcon)Field(tray, "notifyIconTray")).Visible = false;
            tray.Dispose();
        }

        private static ProgressResponse Progress(string contents)
        {
            return new ProgressResponse { Contents = contents, OpType = OpType.Remote };
        }

        private static int FreePort()
        {
            System.Net.Sockets.TcpListener l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void ServiceLinkCarriesRegistrationProgressAndCommands()
        {
            TCPServer server = new TCPServer(FreePort());
            System.Collections.Concurrent.ConcurrentQueue<TCPMessage> received = new System.Collections.Concurrent.ConcurrentQueue<TCPMessage>();
            server.MessageReceived += (s, m) => received.Enqueue(m);
            server.Start();
            try
            {
                FormDriver.RunSta(() =>
                {
                    string localPath;
                    TCPClientWrapper.Instance.StopListening();
                    TCPClientWrapper.Instance.Port = server.Port;
                    Preferences tray = NewTray(out localPath);
                    // The constructor's CreateClient subscribes after 10 s; then the link comes up.
                    System.Threading.Thread.Sleep(10500);
                    TCPClientWrapper.Instance.StartListening();
                    Assert.True(FormDriver.WaitFor(() => received.ToArray().Any(m => m is TCPCommand && ((TCPCommand)m).Command == Commands.REGTRAY)), "REGTRAY");
                    Assert.True(FormDriver.WaitFor(() => !(bool)Field(tray, "ServiceStopped")));

                    Form progress = (Form)Field(tray, "frmProgress");
                    server.SendMessage(Progress("1::<item fname=\"C:\\docs\\a&amp;b.txt\" totpers=\"45\" bckstart=\"0\" desc=\"\" username=\"jdoe\"/>"));
                    Assert.True(FormDriver.WaitFor(() => Text(progress, "lblFileName") == @"C:\docs\a&b.txt"));
                    Assert.Equal("Backup - Progress", progress.Text);
                    Assert.Equal(45, ((ProgressBar)FormDriver.Find(progress, "pbTotal")).Value);
                    Assert.Contains("45%", (string)Field(tray, "strBalloonTipText"));
                    Assert.Equal("jdoe", ((BackupProgress)progress).UserName);

                    // A description record shows its text; "stop" resets the window.
                    server.SendMessage(Progress("2::<item desc=\"Preparing\" username=\"jdoe\"/>"));
                    Assert.True(FormDriver.WaitFor(() => Text(progress, "lblStatus") == "Preparing"));
                    Assert.Equal("Restore - Progress", progress.Text);
                    server.SendMessage(Progress("1::stop"));
                    Assert.True(FormDriver.WaitFor(() => ((ProgressBar)FormDriver.Find(progress, "pbTotal")).Value == 0));

                    // Service commands: a log message balloon and the heartbeat reply.
                    server.SendMessage(new TCPCommand(Commands.LOGMESSAGE, "MSG_QUOTA_EXCEEDED"));
                    NotifyIcon icon = (NotifyIcon)Field(tray, "notifyIconTray");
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
                TCPClientWrapper.Instance.StopListening();
                server.Stop();
            }
        }

        [Fact]
        public void SummaryAlertStatusProxyAndScheduleControlFromTheTray()
        {
            FormDriver.RunSta(() =>
            {
                string localPath;
                Preferences tray = NewTray(out localPath);
                IDComponent.Utility.Util util = new IDComponent.Utility.Util(localPath, localPath);
                string common = localPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + "\\";
                string ini = ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
                string section = ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
                util.WriteUserProfile(common, ini, section, "UserName", "jdoe");
                tray.GetType().GetField("sUserName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(tray, "jdoe");

                // Post-job summary: the job-name file marks a finished job; the counts come from the INI.
                util.WriteUserProfile(common, ini, section, "CONSIDERCNT", "10");
                util.WriteUserProfile(common, ini, section, "SYNCCNT", "7");
                util.WriteUserProfile(common, ini, section, "BACKEDUPCNT", "3");
                File.WriteAllText(common + "ibwincurjobname_" + IDComponent.Utility.Util.StripSpecialChars(IDComponent.Utility.Util.GetCurrentProfilename()) + ".txt", "Backup");
                // The notify thread (started with the window) makes this window in the program.
                tray.GetType().GetField("frmNotifyBackupStatus", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(tray, new DesktopNotify());
                Call(tray, "ShowDesktopNotification");
                Form notify = (Form)Field(tray, "frmNotifyBackupStatus");
                Assert.NotNull(notify);
                string summary = Text(notify, "lblMessage");
                Assert.Contains("considered for backup: 10", summary);
                Assert.Contains("backed up now: 3", summary);
                Assert.DoesNotContain("failed", summary);
                notify.Hide();

                // Missed-backup alert: the user is in NotifyUsers and the last success is 9 days old.
                string userDir = common + "jdoe\\";
                string srv = ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
                string ib = ResourceDictionary.Resources.GetResource("IBACKUPIDRIVE");
                util.WriteUserProfile(common, ini, section, "NotifyUsers", "<<jdoe");
                util.WriteUserProfile(userDir, srv, ib, "LastSuccBkp_Noti", DateTime.Now.AddDays(-9).ToString("yyyyMMdd"));
                util.WriteUserProfile(userDir, srv, ib, "Notifymsg", "MISSEDBACKUP");
                Call(tray, "ShowBackupNotification");
                Assert.Matches("past (9|10) days", Text(notify, "lblMessage"));
                Assert.Equal(UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_DN_ALERT"), Text(notify, "lblTitle"));
                string stamped = string.Empty;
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
    }

    /// <summary>The tray's web jobs against the stand-in server: account links, help, update check, error report.</summary>
    public class TrayWebTests : IClassFixture<StandInFixture>
    {
        private readonly StandInFixture standIn;
        private readonly string linkDir = TestPaths.NewTempDir();

        public TrayWebTests(StandInFixture standIn)
        {
            this.standIn = standIn;
            // The error report goes to the resource ServerName; the fixture restores the file.
            File.AppendAllText(Path.Combine(TestPaths.BinDir, ResourceDictionary.RESOURCEFILE), "ServerName=127.0.0.1:" + standIn.Port + Environment.NewLine);
            // Mono's Process.Start(url) first looks for a program named like the url on PATH:
            // one placed there for an expected link records that the code opened that link.
            Environment.SetEnvironmentVariable("PATH", linkDir + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        private string Expect(string url)
        {
            string path = linkDir + "/" + url;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "#!/bin/sh\ntouch \"$0.opened\"\n");
            System.Diagnostics.Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
            return path + ".opened";
        }

        private static void Opened(string marker)
        {
            Assert.True(FormDriver.WaitFor(() => File.Exists(marker)), "not opened: " + marker);
        }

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
                File.Delete(linkDir + "/" + home + ".opened");
                TrayTests.Call(tray, "mnuUpgradeAccount_Click", null, EventArgs.Empty);
                Opened(linkDir + "/" + home + ".opened");
                JArray calls = (JArray)JObject.Parse(standIn.Get("/standin/web/dump"))["weblinks"];
                Assert.Equal(new[] { "home:True", "pwd_chng:True", "upgrade:False" }, calls.Select(c => c["op_type"] + ":" + c["valid"]));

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
                typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, invoker);
                FormDriver.Find(report, "textBox_Message").Text = "Backups stop at 50%";
                FormDriver.Find(report, "textBox_TicketNo").Text = "T7";
                List<string> shown = AnswerBoxes(DialogResult.OK);
                send.PerformClick();
                Assert.True(FormDriver.WaitFor(() => shown.Count == 1, 30000), error());
                Assert.Equal("Report sent successfully.", shown[0]);
                Assert.False(report.Visible);
                JObject mail = (JObject)((JArray)JObject.Parse(standIn.Get("/standin/web/dump"))["mails"]).Last;
                Assert.Equal("support@vendor.example", (string)mail["to"]);
                Assert.Equal("jo@mail.example", (string)mail["from"]);
                Assert.Equal("BriveDor Windows error report [#T7]", (string)mail["subject"]);
                Assert.Contains("Backups stop at 50%", (string)mail["content"]);
                string saved = string.Empty;
                new Util(localPath, localPath).ReadFromIni(localPath + "IBCOMMON\\", "AutoComp.ini", "SendErrReport", "EmailId", ref saved);
                Assert.Equal("jo@mail.example", saved);
                TrayTests.Close(tray);
            });
        }
    }
}
