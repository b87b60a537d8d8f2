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
    }
}
