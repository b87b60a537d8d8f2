using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BackupTray;
using IDComponent.AppResource;
using IDComponent.TCP;
using Xunit;

namespace Tests
{
    /// <summary>The tray (006) driven through Preferences and its forms, as the program joins them.</summary>
    public class TrayTests
    {
        private static object Field(object obj, string name)
        {
            return obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
        }

        private static object Call(object obj, string name, params object[] args)
        {
            return obj.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Invoke(obj, args);
        }

        private static string Text(Control parent, string name)
        {
            return FormDriver.Find(parent, name).Text;
        }

        /// <summary>A tray window over a fresh local data folder; its handle is not made, so no window thread starts.</summary>
        private static Preferences NewTray(out string localPath)
        {
            string home = TestPaths.NewTempDir();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            ResourceDictionary.Resources.LoadResources(1);
            localPath = IDComponent.Utility.Util.GetLocalPath();
            return new Preferences("min", null);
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
}
