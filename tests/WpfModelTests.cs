using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Aga.Controls.Tree;
using Client.ClientEVSOperations;
using Client.Utility;
using IDComponent.AppResource;
using IDComponent.TCP;
using IDComponent.Utility;
using TalmeLin.EVSOperations;
using TalmeLin.LoginProcess;
using TalmeLin.Models;
using TalmeLin.TCP;
using TalmeLin.Utility;
using TalmeLin.ViewModels;
using TalmeLin.ViewModels.RestoreViewModels;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The GUI's world for one test class: a data folder of its own, the web stand-in
    /// (stubs/StandInServer) reached through the [Hosts] mapping, the service's TCP server
    /// (TCPIP.Instance, with its ServerOperationsManager) on a free port and the engine stand-in
    /// (stubs/EngineStandIn) beside the tests.
    /// </summary>
    public sealed class WpfFixture : IDisposable
    {
        public const string USER = "wpfuser", PASSWORD = "wpfpass1";
        /// <summary>
        /// Fresh per fixture. Start makes it the data home, and Store writes the engine's backup
        /// under Home/EngineStore/USER.
        /// </summary>
        public readonly string Home = TestPaths.NewTempDir();
        public TCPServer Service;
        /// <summary>
        /// Filled by the MessageReceived handler registered in Start. Earlier tests can leave
        /// messages in it, which is why Next skips the ones it does not want.
        /// </summary>
        public readonly BlockingCollection<TCPMessage> AtService = new BlockingCollection<TCPMessage>();
        /// <summary>
        /// Read when the field is initialised, before Start overrides the variable, so Dispose can
        /// put the previous value back.
        /// </summary>
        private readonly string oldHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private Process webServer;

        public WpfFixture()
        {
            try
            {
                Start();
            }
            catch
            {
                // Stops whatever Start had already begun before rethrowing. Once the constructor
                // throws, no reference to the fixture exists, so nothing else could call Dispose.
                Dispose();
                throw;
            }
        }

        private void Start()
        {
            // Set before any step below, so the app data these steps read and write lands in the
            // test's own folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Home);
            ResourceDictionary.Resources.LoadResources(1);
            int webPort = TestPaths.FreePort();
            webServer = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(TestPaths.BinDir, "StandInServer.exe") + "\" " + webPort + " " + USER + " " + PASSWORD) { UseShellExecute = false, RedirectStandardOutput = true });
            webServer.StandardOutput.ReadLine();
            new Util(Util.GetLocalPath(), TestPaths.BinDir).WriteUserProfile(Util.GetLocalPath() + @"IBCOMMON\", ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI"), "Hosts", ResourceDictionary.Resources.GetResource("ServerName"), "http://127.0.0.1:" + webPort);
            Service = IDComponent.TCPIP.Instance;
            Service.Port = TestPaths.FreePort();
            // Registered before Start, so no message arriving at the service is missed.
            Service.MessageReceived += (s, m) => AtService.Add(m);
            // Guards against a backup or restore left running in the service singleton before the
            // tests begin.
            Assert.False(ServerOperationsManager.Instance.IsBackupRestoreRunning());
            Service.Start();
            // The client side sends to the same free port, so GUI models talk to this in-process
            // service.
            TCPClientWrapper.Instance.Port = Service.Port;
            CurrentUserData.Username = USER;
            // Signed in once, as the login screen leaves it: the account's settings and password file.
            string message = string.Empty;
            IDComponent.Connect.SyncLoginOutData sync = new IDComponent.Connect.SyncLoginOutData();
            // Cont_login fills message through ref, and the assert shows it if the sign-in fails.
            Assert.True(new IDComponent.Connect.Authentication(Util.GetLocalPath(), TestPaths.BinDir).Cont_login(USER, PASSWORD, false, ref message, ref sync, "AppLogin"), message);
            // Leaves the encrypted password file USER.txt (Unicode) in the user's folder, as a
            // completed login would.
            new Util(Util.GetLocalPath(), TestPaths.BinDir).WriteFile(Util.GetLocalPath() + @"IBCOMMON\" + USER + @"\", USER + ".txt", Util.EncryptPwd(PASSWORD), Encoding.Unicode);
        }


        /// <summary>Puts a file into the user's online backup kept by the engine stand-in.</summary>
        public string Store(string relativePath, string content)
        {
            string file = Path.Combine(Home, "EngineStore", USER, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, content);
            return file;
        }

        /// <summary>
        /// Reads one key from the user's server ini under the ELMERAIDRIVE section. value starts
        /// empty and ReadUserProfile fills it through ref.
        /// </summary>
        public string ServerIni(string key)
        {
            string value = string.Empty;
            new Util(Util.GetLocalPath(), TestPaths.BinDir).ReadUserProfile(Util.GetLocalPath() + @"IBCOMMON\" + USER + @"\", ResourceDictionary.Resources.GetResource("IBWINSERVERINI"), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), key, ref value);
            return value;
        }

        public void Dispose()
        {
            // Null-conditional because Dispose also runs after a failed Start, when Service or
            // webServer may still be unset.
            Service?.Stop();
            TCPClientWrapper.Instance.StopListening();
            if (webServer != null && !webServer.HasExited)
                webServer.Kill();
            webServer?.Dispose();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldHome);
        }
    }

    public class WpfModelTests : IClassFixture<WpfFixture>
    {
        /// <summary>
        /// One limit in milliseconds, used for polling in WaitFor, for queue takes in Next and for
        /// Task.Wait.
        /// </summary>
        private const int WAIT = 20000;
        private readonly WpfFixture fx;

        public WpfModelTests(WpfFixture fixture)
        {
            fx = fixture;
        }

        /// <summary>
        /// Polls every 50 ms and fails with what once 20 s have passed. For example, a condition
        /// that turns true at 120 ms is seen on the check at about 150 ms.
        /// </summary>
        private static void WaitFor(Func<bool> done, string what)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.ElapsedMilliseconds < WAIT, what);
                Thread.Sleep(50);
            }
        }

        /// <summary>Signs in with the stand-in's account: returns the login object once its key is required.</summary>
        private CommonLogin SignIn(List<string> errors)
        {
            // Login is not called here; the caller calls Login or AuthenticatePrivateKey. The
            // multi-user check always answers true, and every error message is added to errors.
            CommonLogin login = new CommonLogin(WpfFixture.USER, WpfFixture.PASSWORD);
            login.CheckIsMuliUserAccount += () => true;
            login.LoginErrorMessageReceived += errors.Add;
            return login;
        }

        /// <summary>
        /// Each refused attempt uses a new CommonLogin, so the lockout must come from state kept
        /// outside the object.
        /// </summary>
        [Fact]
        public void PasswordLogin_TenRefusalsLockSignInForTenMinutes_ThenKeyIsAskedAndStored()
        {
            List<string> errors = new List<string>();
            for (int i = 0; i < 10; i++)
            {
                CommonLogin wrong = new CommonLogin(WpfFixture.USER, "bad");
                wrong.CheckIsMuliUserAccount += () => true;
                wrong.LoginErrorMessageReceived += errors.Add;
                wrong.Login();
            }
            // Exactly ten refusals with that message; the account state is kept in the ini rather
            // than per object.
            Assert.Equal(10, errors.Count(e => e == "Invalid username or password."));
            // After ten refusals, even the right password fails basic validation.
            Assert.False(new CommonLogin(WpfFixture.USER, WpfFixture.PASSWORD).isBasicVaildationSuccess);

            // Ten minutes later the count is reset and the right password signs in.
            DateTime before = DateTime.Now.AddMinutes(-11);
            new Util(Util.GetLocalPath(), TestPaths.BinDir).WriteUserProfile(Util.GetLocalPath() + @"IBCOMMON\", ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI"), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), "LTRYTIME_" + WpfFixture.USER,
                before.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "/" + before.Hour + "/" + before.Minute + "/" + before.Second);
            // Cleared so Assert.Empty below sees only this sign-in's messages.
            errors.Clear();
            CommonLogin login = SignIn(errors);
            Assert.True(login.isBasicVaildationSuccess);
            // Nullable, so "event never raised" stays null and fails Assert.True, unlike an
            // explicit false.
            bool? newKeyAsked = null;
            bool completed = false;
            login.LoginPrivateKeyRequired += (isNew, isConf) => newKeyAsked = isNew;
            login.LoginCompleted += (ok, u, p, twoFa) => completed = ok;
            login.Login();
            Assert.Empty(errors);
            Assert.True(newKeyAsked);
            // The sign-in records IsDedupServer as "1" in the user's server ini.
            Assert.Equal("1", fx.ServerIni("IsDedupServer"));

            // A private key is registered at the account and kept encrypted for the user.
            login.AuthenticatePrivateKey(WpfFixture.USER, WpfFixture.PASSWORD, "mykey123", "mykey123", false);
            Assert.True(completed);
            Assert.Equal("mykey123", CurrentUserData.PrivateKey);
            Assert.Equal(WpfFixture.PASSWORD, CurrentUserData.Password);
            // A second key for the same account is refused with a message, after the first was
            // accepted.
            login.AuthenticatePrivateKey(WpfFixture.USER, WpfFixture.PASSWORD, "other", "other", false);
            Assert.Contains("your account is already configured", errors);
            // Completing the login also sends a LoginCommand carrying the username to the service.
            LoginCommand told = (LoginCommand)Next(m => m is LoginCommand);
            Assert.Equal(WpfFixture.USER, told.Contents);
        }

        /// <summary>
        /// Each TryTake waits up to WAIT. Unwanted messages are dropped, and a take that times out
        /// ends the search with TimeoutException.
        /// </summary>
        private TCPMessage Next(Func<TCPMessage, bool> wanted)
        {
            TCPMessage message;
            while (fx.AtService.TryTake(out message, WAIT))
            {
                if (wanted(message))
                    return message;
            }
            throw new TimeoutException("no such message reached the service");
        }

        [Fact]
        public void DeviceRegistration_WithoutComputersCreatesOneAndStoresItsId()
        {
            bool created = false;
            // BucketCreationComleted is static, so this handler stays attached after the test.
            DeviceRegistration.BucketCreationComleted += () => created = true;
            new DeviceRegistration().GetDeviceList(new ReadWriteLoginDetails(), true);
            WaitFor(() => created, "no bucket was created");
            // The new device's id is stored in the server ini and must fit this pattern.
            Assert.Matches("^5c0b\\d+4b5z$", fx.ServerIni("DeviceId"));
            // Creating the device also tells the service that the user's backup set content
            // changed.
            Assert.Equal(WpfFixture.USER, ((BackupSetContentChanged)Next(m => m is BackupSetContentChanged)).UserName);
        }

        [Fact]
        public void Quota_EngineReportsUsedAndTotal_TextAndIniFollow()
        {
            // 2048 bytes are added to what earlier tests already stored.
            string stored = fx.Store(@"C\docs\quota.bin", new string('q', 2048));
            string text = new Quota().GetQuota(false).Result;
            // Sums every file under the folder three levels above the stored file, so the expected
            // figure includes files other tests stored, not only these 2048 bytes.
            long used = Directory.GetFiles(Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(stored))), "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length);
            // The text is the formatted used size followed by the fixed " of 10.00 GB used".
            Assert.Equal(Util.FormatSize(used) + " of 10.00 GB used", text);
            // The ini keeps the raw byte count; QUOTALIMIT is "0".
            Assert.Equal(used.ToString(), fx.ServerIni("USPACEBYTES"));
            Assert.Equal("0", fx.ServerIni("QUOTALIMIT"));
        }

        [Fact]
        public void FolderListing_SearchAndVersions_RunThroughTheEngine()
        {
            fx.Store(@"C\list\a.txt", "aaaa");
            fx.Store(@"C\list\sub\b.log", "bb");
            // Sets UseCLU to "1" in the IBACKUPIDRIVE section of the common ini before any listing
            // runs.
            new Util(Util.GetLocalPath(), TestPaths.BinDir).WriteUserProfile(Util.GetLocalPath() + @"IBCOMMON\", ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI"), ResourceDictionary.Resources.GetResource("IBACKUPIDRIVE"), "UseCLU", "1");
            ComboBoxItemDeviceID device = new ComboBoxItemDeviceID() { DeviceID = "5c0b0000014b5z", ServerRoot = "root000001" };

            // Gives the test thread a current SynchronizationContext; the base class's Post queues
            // work to the thread pool, so no UI dispatcher is needed.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            TreeList tree = new TreeList();
            AuthList list = new AuthList(device, tree, tree.Root);
            bool listed = false;
            list.AuthlistCompleted += () => listed = true;
            list.GetAuthlistData(AuthListType.OnlineTreeview, "/C/list/");
            WaitFor(() => listed, "folder listing did not end");
            // Folders come before files, each shown as Name|ResType|FullPath, with folder paths
            // ending in '/'.
            Assert.Equal(new[] { "sub|Folder|/C/list/sub/", "a.txt|File|/C/list/a.txt" }, tree.Root.Nodes.Select(n => n.Tag.Name + "|" + n.Tag.ResType + "|" + n.Tag.FullPath));
            // The four characters of "aaaa" give "4.00 B".
            Assert.Equal("4.00 B", tree.Root.Nodes[1].Tag.Size);

            // A folder the backup does not hold: the engine reports an error, and the listing still ends.
            TreeList goneTree = new TreeList();
            AuthList gone = new AuthList(device, goneTree, goneTree.Root);
            bool goneListed = false;
            gone.AuthlistCompleted += () => goneListed = true;
            gone.GetAuthlistData(AuthListType.OnlineTreeview, "/C/gone/");
            WaitFor(() => goneListed, "listing of a missing folder did not end");
            // The engine's error for the missing folder still raises AuthlistCompleted, with no
            // nodes added.
            Assert.Empty(goneTree.Root.Nodes);

            // The server-side search returns files in subfolders as well, here b.log under sub.
            List<TreeDetails> found = new Search(SearchType.Server, device).cont_Search(0).Result;
            Assert.Contains("/C/list/sub/b.log", found.Select(f => f.FullPath));

            ObservableCollection<VersionClass> versions = new ObservableCollection<VersionClass>();
            VersionHistory history = new VersionHistory(ref versions, "/C/list/a.txt", new EVSGlobals());
            bool failed = false;
            history.IsVersionLoadCompleted += p => { };
            history.IsVersionLoadCompletedWitherror += () => failed = true;
            history.cont_VersisonHistory(false, device.DeviceID, false);
            // Ends on one version or on the error event. If the error fired instead, versions[0]
            // below fails the test.
            WaitFor(() => versions.Count == 1 || failed, "no versions arrived");
            Assert.Equal(1, versions[0].Version);
            Assert.Equal("4.00 B", versions[0].Size);
        }

        [Fact]
        public void ProgressParser_ReadsTheProgressRecord_AndRefusesBrokenOnes()
        {
            // size 2048 gives "2.00 KB" and cumsize 1024 gives "1.00 KB". Remaining is totrfsize
            // minus cumsize, 4096 − 1024 = 3072, giving "3.00 KB", and trfrate 512 gives "512.00
            // B". &amp; is decoded to &, type "2" adds the "[Incremental backup]" prefix, and the
            // leading "x" before the record is skipped.
            var parsed = TalmeLin.ProgressParser.GetAttributeDetailsFromXml(new[] { "1", "x<item fname=\"C:\\a&amp;b.txt\" size=\"2048\" cumsize=\"1024\" totrfsize=\"4096\" totpers=\"25\" trfrate=\"512\" type=\"2\" backedupFilesCount=\"3\" remainingFilesCount=\"1\"/>" }, "backup");
            Assert.Equal(new[] { "2.00 KB", "1.00 KB", "25", "3.00 KB", "512.00 B" }, new[] { parsed.FileSize, parsed.FileCompletedSize, parsed.FileTotalPercentage, parsed.FileRemainingSize, parsed.FileTransferRate });
            Assert.Equal("[Incremental backup] C:\\a&b.txt", parsed.FileName);
            Assert.Equal(3, parsed.FileBackedupFilesCount);
            // A record without size and the other transfer attributes yields null.
            Assert.Null(TalmeLin.ProgressParser.GetAttributeDetailsFromXml(new[] { "1", "<item fname=\"a\" cumsize=\"1\"/>" }, "backup"));
            // A desc="MSG" record carries only the set name, read into fBackUpsetName.
            Assert.Equal("set1", TalmeLin.ProgressParser.GetAttributeDetailsFromXml(new[] { "1", "<item desc=\"MSG\" bkpSetName=\"set1\"/>" }, "backup").fBackUpsetName);
        }

        /// <summary>Writes the backup screen's set (Default BackupSet) with a folder of count files.</summary>
        private string WriteSet(int count)
        {
            // The folder name includes count, so the 3-file and 3000-file sets never share files.
            // Each file i.txt holds "file i".
            string folder = Path.Combine(fx.Home, "docs" + count);
            Directory.CreateDirectory(folder);
            for (int i = 0; i < count; i++)
                File.WriteAllText(Path.Combine(folder, i + ".txt"), "file " + i);
            // Records the folder as the content of the default backup set for USER, which
            // BackupNowJob points at.
            new Util(Util.GetLocalPath(), TestPaths.BinDir).WriteBackupSetContent(ViewModelUtility.DefaultBackupSetName, WpfFixture.USER, folder);
            return folder;
        }

        /// <summary>A backup now as BackupViewModel.GetDefaultBackupParameters sets it up.</summary>
        private static GlobalOperation BackupNowJob()
        {
            GlobalOperation job = new GlobalOperation() { OpType = "Backup", OpName = "backup", sArgsFile = "BackupArgs.txt", sOutputLog = "OutputFile_Backup.txt", sErrorLog = "ErrorFile_Backup.txt", sSourcePath = "/", sDestPath = "/", nTotRetryCount = 100 };
            // sUsername, sLogPath and sAppPath are not set in the initializer; the values
            // GlobalOperation gives them are used.
            job.sTerminateFile = "backup_term_" + job.sUsername + ".txt";
            job.sLocalTemp = Util.CurrentUser(job.sLogPath) + @"\BackupTemp";
            job.sBkpsetFile = job.sAppPath + @"IBCOMMON\" + job.sUsername + @"\" + ViewModelUtility.DefaultBackupSetName + ".txt";
            // Fills sSessionFile through ref with a new timestamp file.
            Util.CreateTimeStampFile(ref job.sSessionFile);
            return job;
        }

        [Fact]
        public void BackupAndRestore_RunByTheService_ItsResultEndsTheWait()
        {
            string folder = WriteSet(3);
            List<ProgressResponse> progress = new List<ProgressResponse>();
            List<BackupRestoreResult> results = new List<BackupRestoreResult>();
            TCPClientOperations.Instance.BackupProgressResponseReceived += (s, p) => progress.Add(p);
            TCPClientOperations.Instance.BackupCompletedMessageReceived += (s, r) => results.Add(r);

            var backup = new ExecuteThread().ThreadInterfaceAsync(BackupNowJob(), new GlobalType.SearchMethods(), new GlobalType.RenameDetail());
            // && short-circuits, so Result is read only when the task ended within WAIT.
            Assert.True(backup.Wait(WAIT) && backup.Result.isExecuted, "backup did not end well");
            Assert.Equal("file 2", File.ReadAllText(Path.Combine(fx.Home, "EngineStore", WpfFixture.USER, folder.TrimStart('/'), "2.txt")));
            // Progress arrives as "1::" followed by the same kind of <item> record the parser
            // reads.
            Assert.Contains(progress, p => p.OpType == OpType.Default && p.Contents.StartsWith("1::<item fname="));
            Assert.False(ServerOperationsManager.Instance.IsBackupRestoreRunning());

            // The folder, checked in the online tree, restored into an empty folder.
            RestoreOnlineTreeViewModel tree = new RestoreOnlineTreeViewModel();
            // A single checked folder node is enough for RestoreNow to select the whole folder.
            tree._treeList.Root.Nodes.Add(new TreeNode(new TreeDetails() { FullPath = "/" + folder.TrimStart('/'), ResType = TreeDetails.ResourceType.Folder }) { IsChecked = true });
            string target = Path.Combine(fx.Home, "restored");
            tree.RestoreNow(target, false);
            // Both handlers were attached at the start of this test, so the backup's result is
            // first and the restore's is second.
            WaitFor(() => results.Count == 2, "the restore did not end");
            Assert.True(results[1].Result, results[1].Errors);
            // The restore rebuilds the full source path under target.
            Assert.Equal("file 1", File.ReadAllText(Path.Combine(target, folder.TrimStart('/'), "1.txt")));
        }

        [Fact]
        public void ErrorReport_WithoutAnEmailAddress_IsRefused()
        {
            var report = new TalmeLin.ViewModels.TrayViewModels.ErrorReportViewModel();
            report.EmailAddress = null;
            report.Message = "The backup does not start.";
            // A null address makes validation fail and also sets HasErrors.
            Assert.False(report.ValidateInput());
            Assert.True(report.HasErrors);
        }

        [Fact]
        public void StopDuringABackup_EndsItWithAFailedResult()
        {
            // 3000 files keep the backup running when the first progress record arrives.
            string folder = WriteSet(3000);
            bool stopped = false;
            TCPClientOperations.Instance.BackupProgressResponseReceived += (s, p) =>
            {
                // Only the first progress record sends the stop command; stopped keeps later
                // records from sending it again.
                if (!stopped)
                    TCPClientWrapper.Instance.SendMessage(new BkpRestStopCommand(WpfFixture.USER, true, "1"));
                stopped = true;
            };
            var backup = new ExecuteThread().ThreadInterfaceAsync(BackupNowJob(), new GlobalType.SearchMethods(), new GlobalType.RenameDetail());
            Assert.True(backup.Wait(WAIT));
            Assert.False(backup.Result.isExecuted);
            Assert.True(stopped);
            // Fewer than all 3000 files reached the store before the stop took effect.
            Assert.True(Directory.GetFiles(Path.Combine(fx.Home, "EngineStore", WpfFixture.USER, folder.TrimStart('/'))).Length < 3000);
        }

        [Fact]
        public void Launch_ThatThrows_EndsTheWaitWithAnError()
        {
            // A snapshot restore whose dates are not a SnapshotDetail: the launch throws before anything is sent.
            GlobalOperation job = new GlobalOperation() { OpType = "Restore", OpName = "restore", IsSnapShotRestore = true };
            string errors = string.Empty;
            // Run on the pool so Wait(WAIT) can bound a hang. The lambda captures errors, so the
            // value set through ref is visible after the wait.
            var wait = System.Threading.Tasks.Task.Run(() => new ExecuteThread().ThreadInterface(job, new GlobalType.SearchMethods(), new GlobalType.RenameDetail(), ref errors, false, "no dates"));
            Assert.True(wait.Wait(WAIT), "the wait for a launch that threw did not end");
            Assert.False(wait.Result);
            Assert.NotEmpty(errors);
            // The same throwing launch must also end the async wait, with isExecuted false and
            // errors set.
            var waitAsync = new ExecuteThread().ThreadInterfaceAsync(job, new GlobalType.SearchMethods(), new GlobalType.RenameDetail(), false, "no dates");
            Assert.True(waitAsync.Wait(WAIT), "the async wait for a launch that threw did not end");
            Assert.False(waitAsync.Result.isExecuted);
            Assert.NotEmpty(waitAsync.Result.errors);
        }

        [Fact]
        public void PrivateKeySetup_WhenTheServerGivesNoReply_FailsWithAMessage()
        {
            Util util = new Util(Util.GetLocalPath(), TestPaths.BinDir);
            string userDir = Util.GetLocalPath() + @"IBCOMMON\" + WpfFixture.USER + @"\";
            // Saved so the finally block restores it and later tests in the shared fixture reach
            // the real account server.
            string quotaServer = fx.ServerIni("QUOTASERVER");
            // The account server at a port where nothing listens: configureAccount gets no reply.
            util.WriteUserProfile(userDir, ResourceDictionary.Resources.GetResource("IBWINSERVERINI"), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), "QUOTASERVER", "http://127.0.0.1:" + TestPaths.FreePort());
            try
            {
                List<string> errors = new List<string>();
                CommonLogin login = SignIn(errors);
                bool completed = false;
                login.LoginCompleted += (ok, u, p, twoFa) => completed = true;
                login.AuthenticatePrivateKey(WpfFixture.USER, WpfFixture.PASSWORD, "unsent12", "unsent12", false);
                // With no reply, LoginCompleted is not raised and exactly one connection message
                // is reported.
                Assert.False(completed);
                Assert.Equal(new[] { "Unable to connect to the server." }, errors);
            }
            finally
            {
                util.WriteUserProfile(userDir, ResourceDictionary.Resources.GetResource("IBWINSERVERINI"), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), "QUOTASERVER", quotaServer);
            }
        }

        [Fact]
        public void ActivityLog_AllPeriod_ShowsEntriesOlderThanNinetyDays()
        {
            string logs = ViewModelUtility.IdComponentUtility.GetLogFolderPath(CurrentUserData.AppPath);
            Directory.CreateDirectory(logs);
            string session = logs + "old_session.txt";
            // Midnight 200 days back, so formatting to whole seconds and parsing back gives an
            // equal DateTime.
            DateTime old = DateTime.Now.Date.AddDays(-200);
            // The index record points at session as its log file, in the "MM-dd-yyyy H:mm:ss"
            // format with invariant culture.
            File.WriteAllText(logs + "old_index.xml", "<records><record><DateTime>" + old.ToString("MM-dd-yyyy H:mm:ss", System.Globalization.CultureInfo.InvariantCulture) +
                "</DateTime><optype>0</optype><logfile>" + session + "</logfile><duration>1 sec</duration><status>Success</status><files>1</files></record></records>");
            ActivityLogWindowViewModel activity = new ActivityLogWindowViewModel();
            // The default period leaves out a 200-day-old entry.
            Assert.DoesNotContain(activity.LogItems, i => i.FilePath == session);
            activity.SelectedLogPeriod = 3;
            // After the period changes, LogItems includes the old entry with its date intact.
            Assert.Contains(activity.LogItems, i => i.FilePath == session && i.DateTime == old);
        }
    }
}
