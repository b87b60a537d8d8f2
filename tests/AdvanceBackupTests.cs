/*
 * Drives the advanced backup control the way its host window does, on an STA thread started by
 * FormDriver.RunSta, and checks what a user would see. Host shows the control in a form and
 * records its events as short strings such as "Schedule HyperV" or "Polling 1", plus each
 * Navigated argument. Tiles are hovered by calling the protected mouse handlers through
 * reflection, and message boxes are closed by a timer that AnswerMessages starts. ComponentFiles
 * creates the engine files a tile checks for, and UseServicePort points the shared
 * TCPClientWrapper instance at a port. That port is static state that carries over between tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using AdvanceBackup;
using IDComponent.AppResource;
using IDComponent.TCP;
using IDComponent.Utility;
using UserControls;
using Xunit;

namespace Tests
{
    /// <summary>The advanced backup control driven as its host drives it, under Xvfb.</summary>
    public class AdvanceBackupTests
    {
        /// <summary>A host window with the control and a record of the control's events.</summary>
        private sealed class Host : IDisposable
        {
            /// <summary>
            /// A fixed client size gives the docked control room to lay out its nine tiles.
            /// </summary>
            public readonly Form Form = new Form { ClientSize = new Size(800, 540) };
            public readonly AdvancedBackup Control = new AdvancedBackup { Dock = DockStyle.Fill };
            public readonly List<NavigationEventArgs> Navigated = new List<NavigationEventArgs>();
            /// <summary>
            /// Each entry is the event name and its argument as text. The tests compare the whole
            /// list in order, so an extra or missing event fails them.
            /// </summary>
            public readonly List<string> Events = new List<string>();
            /// <summary>
            /// A fresh directory per host is the control's data path. Dispose deletes it with
            /// everything the control wrote there.
            /// </summary>
            public readonly string DataDir = TestPaths.NewTempDir();

            public Host()
            {
                ResourceDictionary.Resources.LoadResources(1);
                Control.ApplicationDetails = new AppDetails { AppDataPath = DataDir + Path.DirectorySeparatorChar };
                Control.Navigated += e => Navigated.Add(e);
                Control.HandleServiceStopped += (s, e) => Events.Add("ServiceStopped");
                Control.LaunchSchedulerScreen += e => Events.Add("Schedule " + e.BackupSetType);
                Control.StopServicePolling += (s, e) => Events.Add("Polling " + e.Status);
                Control.VersionInfoVisibleChanged += (s, e) => Events.Add("VersionInfo " + e.Visible);
                Form.Controls.Add(Control);
                Form.Show();
                // WaitFor pumps messages for up to its default five seconds. If the home screen is
                // not up by then, the host fails here, before any test step runs.
                Assert.True(FormDriver.WaitFor(() => Control.IsHomeScreenVisible));
            }

            /// <summary>
            /// Find returns null for an unknown name, so a misspelt name shows up later as a null
            /// control. A control of another type throws at the cast.
            /// </summary>
            public T Get<T>(string name) where T : Control
            {
                return (T)FormDriver.Find(Control, name);
            }

            /// <summary>Hovers the tile to show its buttons, then clicks the button, as a user does.</summary>
            public void Click(string tile, string button)
            {
                // The hover comes first because a tile's buttons stay hidden until their tile is
                // hovered, as the first test checks.
                Hover(Get<Panel>(tile));
                Get<Button>(button).PerformClick();
            }

            public void Dispose()
            {
                // The form is disposed before its data directory is deleted, and the delete is
                // recursive.
                Form.Dispose();
                Directory.Delete(DataDir, true);
            }
        }

        /// <summary>Engine files put beside the host program for a test, and removed after it.</summary>
        private sealed class ComponentFiles : IDisposable
        {
            /// <summary>
            /// Only files this instance created are listed, so Dispose never removes a file that
            /// was already there.
            /// </summary>
            private readonly List<string> created = new List<string>();

            public ComponentFiles(params string[] names)
            {
                foreach (string name in names)
                {
                    string file = Path.Combine(Application.StartupPath, name);
                    if (!File.Exists(file))
                    {
                        // The files are empty: the tests need only their presence beside the
                        // program.
                        File.WriteAllText(file, string.Empty);
                        created.Add(file);
                    }
                }
            }

            public void Dispose()
            {
                created.ForEach(File.Delete);
            }
        }


        /// <summary>Points the control's service link at port (where a test service may listen).</summary>
        private static void UseServicePort(int port)
        {
            // Listening is stopped before the port changes, so the wrapper's next use targets the
            // new port. The port stays set for later tests.
            TCPClientWrapper.Instance.StopListening();
            TCPClientWrapper.Instance.Port = port;
        }

        private static void Hover(Control control)
        {
            // OnMouseHover is protected, so it is called through reflection on the Control base
            // method. Overrides and the MouseHover handlers run as they would for a real pointer.
            typeof(Control).GetMethod("OnMouseHover", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        private static void Leave(Control control)
        {
            typeof(Control).GetMethod("OnMouseLeave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>Records each message box shown and closes it with its default button.</summary>
        private static IDisposable AnswerMessages(List<string> shown)
        {
            // The returned timer ticks on the calling thread's message loop, so this must be
            // called on the UI thread. Disposing it stops the answering.
            return FormDriver.Answer<MessageBoxForm>(f =>
            {
                // The text is read before the default button is clicked. The list is read only
                // after RunSta has joined the UI thread.
                shown.Add(FormDriver.Find(f, "lblMessage").Text);
                ((Button)f.AcceptButton).PerformClick();
            });
        }

        /// <summary>
        /// Checks the nine tile titles in order and a description's text. It also checks that a
        /// tile's buttons appear only while that tile is hovered.
        /// </summary>
        [Fact]
        public void HomeScreen_ShowsNineTiles_HoverShowsThatTilesButtons()
        {
            FormDriver.RunSta(() =>
            {
                using (Host host = new Host())
                {
                    string[] titles = { "lblSQLTitle", "lblExchTitle", "lblSharePtTitle", "lblBrickTitle", "lblOracleTitle", "lblSyaStateTitle", "lblHyperVTitle", "lblVMWareTitle", "lblOffice365Title" };
                    Assert.Equal(new[] { "MS SQL Server", "MS Exchange Server", "MS SharePoint Server", "Exchange Brick Level", "Oracle Server", "System State", "Hyper-V", "VMware", "Office 365" },
                        titles.Select(t => host.Get<Label>(t).Text));
                    Assert.True(titles.All(t => host.Get<Label>(t).Visible));
                    Assert.Equal("Backup / restore without interrupting database services.", host.Get<Label>("lblSQLDesc1").Text);
                    Assert.Equal(AdvanceScreen.Home, host.Control.CurrentScreen);

                    Button sqlBackup = host.Get<Button>("btnSQLBackup_AdvBkpfrm"), sqlRestore = host.Get<Button>("btnSQLRestore_AdvBkpfrm");
                    Button exchBackup = host.Get<Button>("btnExchBackup_AdvBkpfrm");
                    // At rest no tile shows its buttons.
                    Assert.False(sqlBackup.Visible || sqlRestore.Visible || exchBackup.Visible);

                    Hover(host.Get<Panel>("pnlSQLServer"));
                    Assert.True(sqlBackup.Visible && sqlRestore.Visible);
                    Assert.False(host.Get<Label>("lblSQLDesc1").Visible);
                    // A hovered tile turns white, and its description label is hidden in favour of
                    // its buttons.
                    Assert.Equal(Color.White, host.Get<Panel>("pnlSQLServer").BackColor);

                    // Hovering a description is hovering its tile; the other tile goes back to rest.
                    Hover(host.Get<Label>("lblExchDesc2"));
                    Assert.True(exchBackup.Visible);
                    Assert.False(sqlBackup.Visible);
                    Assert.True(host.Get<Label>("lblSQLDesc1").Visible);

                    // Leaving the layout panel that holds all tiles puts the last hovered tile
                    // back at rest.
                    Leave(host.Get<TableLayoutPanel>("tbl_AdvBkpPnls"));
                    Assert.False(exchBackup.Visible);
                }
            });
        }

        /// <summary>
        /// Two ways a tile click stays on the home screen. First, no service answers on the port,
        /// so only the ServiceStopped event is raised and no message box appears. Second, a
        /// listener accepts connections but the component files are missing, so one message naming
        /// the missing file appears per click.
        /// </summary>
        [Fact]
        public void TileClick_ServiceDownOrComponentMissing_StaysHome()
        {
            List<string> shown = new List<string>();
            FormDriver.RunSta(() =>
            {
                using (Host host = new Host())
                using (AnswerMessages(shown))
                {
                    // Nothing listens on this port, so the control sees the service as stopped.
                    UseServicePort(TestPaths.FreePort());
                    host.Click("pnlSQLServer", "btnSQLBackup_AdvBkpfrm");
                    Assert.Equal(new[] { "ServiceStopped" }, host.Events);
                    Assert.Empty(shown);

                    // Port 0 lets the system choose a port, which LocalEndpoint then reports. The
                    // listener never accepts; it only lets a connection to the port succeed.
                    TcpListener service = new TcpListener(IPAddress.Loopback, 0);
                    service.Start();
                    try
                    {
                        UseServicePort(((IPEndPoint)service.LocalEndpoint).Port);
                        host.Events.Clear();
                        host.Click("pnlOffice365", "btnOffice365Restore_AdvBkpfrm");
                        host.Click("pnlSQLServer", "btnSQLBackup_AdvBkpfrm");
                    }
                    finally
                    {
                        service.Stop();
                    }
                    // Neither click raised a control event or a navigation.
                    Assert.Empty(host.Events);
                    Assert.Empty(host.Navigated);
                    Assert.True(host.Control.IsHomeScreenVisible);
                    Assert.Equal(AdvanceScreen.Home, host.Control.CurrentScreen);
                }
            });
            // The messages come in click order: the Office 365 restore first, then the SQL backup.
            Assert.Equal(2, shown.Count);
            Assert.Contains("'office365bkp.exe'", shown[0]);
            Assert.Contains("'SQLSrvBackup.dll'", shown[1]);
        }

        /// <summary>
        /// With HyperVBackup.exe present and a listener on the port, the Hyper-V backup tile opens
        /// its page. ResetControls then leads back home with a second Navigated event. The VMware
        /// tile opens with no component file at all.
        /// </summary>
        [Fact]
        public void PageOpens_WhenComponentsPresent_ResetControlsReturnsHome()
        {
            List<string> shown = new List<string>();
            TcpListener service = new TcpListener(IPAddress.Loopback, 0);
            service.Start();
            try
            {
                // The port is set before RunSta, so the host's first tile click already sees a
                // listening service.
                UseServicePort(((IPEndPoint)service.LocalEndpoint).Port);
                FormDriver.RunSta(() =>
                {
                    using (new ComponentFiles("HyperVBackup.exe"))
                    using (Host host = new Host())
                    using (AnswerMessages(shown))
                    {
                        host.Click("pnlHyperV", "btnHyperVBackup_AdvBkpfrm");
                        Assert.Equal(AdvanceScreen.HyperVBackup, host.Control.CurrentScreen);
                        NavigationEventArgs opened = Assert.Single(host.Navigated);
                        Assert.True(opened.FromHomeScreen);
                        Assert.Equal("Hyper-V backup / restore", opened.HeaderText);
                        Control page = host.Get<Control>("hyperVControl1");
                        Assert.True(page.Visible);
                        Assert.False(host.Control.IsHomeScreenVisible);
                        Assert.Equal("Hyper-V - Backup", FormDriver.Find(page, "lblPageTitle").Text);

                        // The page's requests reach the host through the control.
                        ((Button)FormDriver.Find(page, "btnSchedule")).PerformClick();
                        // The events list was never cleared, so the "VersionInfo False" entry
                        // before the schedule request is also part of what opening the page and
                        // clicking schedule raised.
                        Assert.Equal(new[] { "VersionInfo False", "Schedule HyperV" }, host.Events);

                        // A restore running on a page is reported (and shown) before the host leaves.
                        ((AdvanceBackup.HyperV.HyperVControl)page).IsRestoreInProgress = true;
                        // The control reports the page's in-progress flag as its own.
                        Assert.True(host.Control.IsRestoreInProgress);
                        ((AdvanceBackup.HyperV.HyperVControl)page).IsRestoreInProgress = false;
                        Assert.False(host.Control.IsRestoreInProgress);

                        host.Control.ResetControls();
                        Assert.True(host.Control.IsHomeScreenVisible);
                        Assert.False(page.Visible);
                        Assert.Equal(AdvanceScreen.Home, host.Control.CurrentScreen);
                        // The second navigation goes back to the home screen and carries the home
                        // header text.
                        Assert.False(host.Navigated[1].FromHomeScreen);
                        Assert.Equal("Advanced backup / restore", host.Navigated[1].HeaderText);
                        // Resetting also clears the page's title label.
                        Assert.Equal(string.Empty, FormDriver.Find(page, "lblPageTitle").Text);

                        // VMware opens without a component check.
                        host.Click("pnlVMWare", "btnVMWareRestore_AdvBkpfrm");
                        Assert.Equal(AdvanceScreen.VMWareRestore, host.Control.CurrentScreen);
                        Assert.True(host.Get<Control>("vMwareControl1").Visible);
                        // Navigated index 2 is the third navigation: open Hyper-V, reset, open
                        // VMware.
                        Assert.Equal("VMware backup / restore", host.Navigated[2].HeaderText);
                    }
                });
            }
            finally
            {
                service.Stop();
            }
            // The only message box of the whole test is the in-progress notice. Hyper-V's file
            // exists and VMware is not checked, so no missing-component message appears.
            Assert.Equal(new[] { "Hyper-V restore is in progress. Wait until it is complete." }, shown);
        }

        /// <summary>
        /// A TCPServer on a free port plays the backup service. It answers each
        /// Office365LoginCommand with an Office365DBList response that succeeds only for the
        /// password "secret". A scripted timer fills in the modal login dialog four times.
        /// </summary>
        [Fact]
        public void Office365Login_ChecksInput_LogsInThroughService_ListsMailboxes()
        {
            List<string> shown = new List<string>();
            List<Office365LoginCommand> logins = new List<Office365LoginCommand>();
            TCPServer service = new TCPServer(TestPaths.FreePort());
            service.MessageReceived += (s, m) =>
            {
                Office365LoginCommand login = m as Office365LoginCommand;
                // Other command types get no reply.
                if (login == null)
                    return;
                logins.Add(login);
                bool ok = login.Password == "secret";
                // A failed login carries no mailbox list and an unauthorised error text. A
                // successful one carries two mailboxes.
                service.SendMessage(new AdvanceBackupResponse
                {
                    CommandType = AdvanceCommands.Office365DBList,
                    IsSuccess = ok,
                    ErrorMessage = ok ? string.Empty : "The remote server returned an error: (401) Unauthorized.",
                    Response = ok ? new List<string> { "anna@contoso.example", "ben@contoso.example" } : null
                });
            };
            service.Start();
            try
            {
                UseServicePort(service.Port);
                FormDriver.RunSta(() =>
                {
                    using (new ComponentFiles("office365bkp.exe", "office365lib.dll", "DotNetZip.dll"))
                    using (Host host = new Host())
                    using (AnswerMessages(shown))
                    {
                        host.Click("pnlOffice365", "btnOffice365Backup_AdvBkpfrm");
                        Control page = host.Get<Control>("office365Control1");
                        Assert.True(page.Visible);

                        // Stays null until the first script step finds the visible login dialog.
                        Form dialog = null;
                        Queue<Func<bool>> steps = new Queue<Func<bool>>();
                        Action<string, string> login = (user, pwd) =>
                        {
                            FormDriver.Find(dialog, "txtUserName").Text = user;
                            FormDriver.Find(dialog, "txtPassword").Text = pwd;
                            // The click is posted with BeginInvoke, so it runs after the tick
                            // handler has returned rather than inside it.
                            dialog.BeginInvoke(new Action(() => ((Button)FormDriver.Find(dialog, "btnOffice365Login")).PerformClick()));
                        };
                        // Each step returns true when done. Wait steps return false until their
                        // condition holds, so they are retried on every tick.
                        steps.Enqueue(() => (dialog = Application.OpenForms.OfType<AdvanceBackup.Office365.Office365Login>().FirstOrDefault(f => f.Visible)) != null);
                        steps.Enqueue(() => { login("", ""); return true; });
                        // A blank user name is rejected by the dialog with one message box,
                        // without reaching the service.
                        steps.Enqueue(() => shown.Count == 1);
                        steps.Enqueue(() => { login("admin@contoso", "secret"); return true; });
                        steps.Enqueue(() => shown.Count == 2);
                        steps.Enqueue(() => { login("admin@contoso.example", "wrong"); return true; });
                        // After the failed service login the test also waits until the user name
                        // box is enabled again, before typing the last login.
                        steps.Enqueue(() => shown.Count == 3 && FormDriver.Find(dialog, "txtUserName").Enabled);
                        steps.Enqueue(() => { login("admin@contoso.example", "secret"); return true; });
                        // This is the Windows Forms timer, so it ticks on the UI thread while the
                        // modal dialog's loop runs.
                        Timer script = new Timer { Interval = 50 };
                        script.Tick += (s, e) =>
                        {
                            // Only the head step runs on each tick. It is removed once it reports
                            // true, so the steps keep their order.
                            if (steps.Count > 0 && steps.Peek()())
                                steps.Dequeue();
                        };
                        script.Start();
                        ((Button)FormDriver.Find(page, "btnLogin")).PerformClick();
                        // PerformClick returns only after the dialog has closed. If it never
                        // closes, RunSta's 60 second join ends the test with a timeout.
                        script.Dispose();

                        Assert.Empty(steps);
                        Assert.Equal(new object[] { "anna@contoso.example", "ben@contoso.example" }, ((ListBox)FormDriver.Find(page, "lstMailBoxes")).Items.Cast<object>());
                        // Only the two logins that reached the service are bracketed by a polling
                        // stop (1) and resume (0). The two rejected locally raise nothing.
                        Assert.Equal(new[] { "VersionInfo False", "Polling 1", "Polling 0", "Polling 1", "Polling 0" }, host.Events);
                        string users = string.Empty;
                        // Reads back the user name that the control stored under Office365Login in
                        // AutoComp.ini beneath the host's data directory.
                        new Util(host.DataDir, host.DataDir).ReadFromIni(host.DataDir + Path.DirectorySeparatorChar + @"IBCOMMON\", "AutoComp.ini", "Office365Login", "UserName", ref users);
                        Assert.Equal("admin@contoso.example", users);
                    }
                });
            }
            finally
            {
                service.Stop();
                // The port moves off the stopped server, so later tests do not use it.
                UseServicePort(TestPaths.FreePort());
            }
            Assert.Equal("Username cannot be blank", shown[0]);
            Assert.Equal("Enter a valid email address.", shown[1]);
            Assert.StartsWith("Unable to connect to server. Username or password mismatch.", shown[2]);
            // Exactly two commands reached the service, in order. The blank name and the malformed
            // address were stopped by the dialog itself.
            Assert.Equal(new[] { "wrong", "secret" }, logins.Select(l => l.Password));
            Assert.All(logins, l => Assert.Equal("admin@contoso.example", l.UserName));
        }
    }
}
