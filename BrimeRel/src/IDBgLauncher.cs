/*
 * Hosts a Windows service that starts and supervises backup-related background work. Main installs
 * or uninstalls the service when run interactively with arguments; otherwise it takes a global
 * named mutex and hands a new service object to ServiceBase.Run. OnStart polls until the user data
 * path (localPath) and install path (ExePath) are known, saves them to text files, builds the
 * scheduler, subscribes it to SessionChanged, and then starts the TCP client, timers and many
 * worker threads. The static localPath and ExePath are shared by every method and thread here, and
 * RaiseSessionChanged can replace localPath when a user logs on or unlocks. OnStop and OnShutdown
 * record whether a backup was running before the service goes down.
 */
using IDComponent.Utility;
using RemoteManagement;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Text;
using System.Reflection;
using System.Threading;

namespace BrimeRel
{
    /// <summary>
    /// Service class driven by the service control manager through the OnStart, OnStop, OnShutdown
    /// and OnSessionChange overrides; most work runs on threads and timers that OnStart creates.
    /// </summary>
    internal class IDBgLauncher : ServiceBase
    {
        #region Private Member variable
        /// <summary>
        /// Set to "BrimeRel" in both Main and OnStart; it forms part of the single-instance mutex
        /// name and is passed to the workers, where StartBackup compares it case-insensitively with
        /// "brimerel".
        /// </summary>
        private static string guid = string.Empty;
        /// <summary>
        /// Read from the "Id" resource in Main before the mutex is created; StartBackup also adds
        /// it to the per-profile names it checks with IsBackGroundRunning.
        /// </summary>
        private static string APPLICATIONID = string.Empty;
        /// <summary>
        /// Folder name from resources; it is joined to localPath to reach the shared profile
        /// folder, for example localPath + IBCOMMON + "\\" + profile + "\\Tracefile.txt".
        /// </summary>
        private string IBCOMMON = string.Empty;
        /// <summary>
        /// Section name passed to every ReadUserProfile and WriteUserProfile call; GetAppDataPath
        /// also uses it as a subfolder name.
        /// </summary>
        private string ELMERAIDRIVE = string.Empty;
        /// <summary>
        /// Settings file name passed with IBCOMMON and ELMERAIDRIVE to the profile read and write
        /// helpers.
        /// </summary>
        private string IBWINIDRIVEINI = string.Empty;
        /// <summary>
        /// Static so the static helpers, timer callbacks and worker threads all see the same value;
        /// it stays empty until the OnStart loop fills it.
        /// </summary>
        private static string ExePath;
        /// <summary>
        /// Empty until OnStart resolves it; RaiseSessionChanged overwrites it with the logged-on
        /// user's local app data path, and any Util created after that uses the new value.
        /// </summary>
        private static string localPath;
        /// <summary>
        /// Created once in OnStart; StartBackup returns at once if it is still null, and the
        /// scheduler receives SessionChanged events.
        /// </summary>
        private static IDComponent.Scheduler.SchBackup objScheduler = null;
        /// <summary>
        /// Created in the constructor and used by OnStart to resolve both paths, by GetExePath, and
        /// for event log writes when OnStart fails.
        /// </summary>
        private ServiceUtil objSerUtil;
        private CDPUtil objCdpUtil;
        /// <summary>
        /// Held in a field so the 3-hour heartbeat timer stays referenced while the service runs.
        /// </summary>
        private Timer timer_ServiceLog;
        /// <summary>
        /// Fires every 15 minutes to cap per-profile trace file size.
        /// </summary>
        private Timer timer_TraceFileSizeMonitor;
        private Timer timerAutoUpdateCheck;
        /// <summary>
        /// Assigned in Main and held for the whole Run call, which keeps a second copy of the
        /// service from starting.
        /// </summary>
        private static Mutex mutex;
        /// <summary>
        /// Called by Main with 0 (SW_HIDE) to hide any main window of this process.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, Int32 nCmdShow);
        /// <summary>
        /// Backing field for the lazily created Instance property.
        /// </summary>
        private static IDBgLauncher instance = null;
        private AutoUpdateManager autoUpdateManager;
        private System.ComponentModel.IContainer components;
        #endregion

        /// <summary>
        /// Raised by RaiseSessionChanged with the new localPath; OnStart attaches the scheduler's
        /// SessionChanged handler.
        /// </summary>
        public static event SessionChangedDelegate SessionChanged;

        #region Constructor

        /// <summary>
        /// Loads resources, names the service, enables session-change, stop and shutdown
        /// notifications, and starts the trace-size timer.
        /// </summary>
        private IDBgLauncher()
        {
            // Resources must be loaded before any GetResource call below, or those lookups have
            // nothing to read.
            IDComponent.AppResource.ResourceDictionary.Resources.LoadResources(1);
            InitializeComponent();
            // Overwrites the name that InitializeComponent just set with the name from resources.
            ServiceName = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("ServiceName");
            objSerUtil = new ServiceUtil();

            // Without this flag the service control manager does not call OnSessionChange, and
            // logon/unlock handling would never run.
            CanHandleSessionChangeEvent = true;
            CanStop = true;
            CanShutdown = true;
            IBCOMMON = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBCOMMON");
            ELMERAIDRIVE = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
            IBWINIDRIVEINI = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
            // The event is only passed as the timer state; the callback never reads it.
            AutoResetEvent autoEvent = new AutoResetEvent(false);
            // Due time and period are both 900000 ms, which is 15 minutes, so the first check runs
            // 15 minutes after construction.
            timer_TraceFileSizeMonitor = new Timer(timer_TraceFileSizeMonitor_Elapsed, autoEvent, 900000, 900000);
        }

        #endregion

        #region Trace file size monitor
        /// <summary>
        /// For each logged-in profile, deletes that profile's Tracefile.txt when it is over the
        /// size limit, unless the shared KeepTrace setting is "1"; any error ends the pass
        /// silently.
        /// </summary>
        private void timer_TraceFileSizeMonitor_Elapsed(object state)
        {
            IDComponent.Utility.Util objUtil = new IDComponent.Utility.Util(localPath, ExePath);
            try
            {
                string strtemp = string.Empty;
                // Keys are profile names (used as folder names below); values are user names.
                Dictionary<string, string> appUsers = objUtil.GetLoggedInProfileUsers();
                strtemp = "Active ProfileNames : " + Environment.NewLine;
                foreach (string nKey in appUsers.Keys)
                {
                    if (File.Exists(localPath + IBCOMMON + "\\" + nKey + "\\Tracefile.txt"))
                    {
                        FileInfo info = new System.IO.FileInfo(localPath + IBCOMMON + "\\" + nKey + "\\Tracefile.txt");
                        long fileSize = info.Length;
                        string strMonitorTrace = string.Empty;
                        // KeepTrace is read from the shared common settings, not per profile, so
                        // one value applies to every profile's trace file.
                        objUtil.ReadUserProfile(localPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "KeepTrace", ref strMonitorTrace);
                        // The limit is 5120000 bytes (5000 KB). For example, a 6,000,000-byte
                        // trace is deleted when KeepTrace is empty, but kept when KeepTrace is
                        // "1".
                        if (fileSize > 5120000 && strMonitorTrace != "1") // If File size is greater than 5MB, Delete it
                            IDComponent.Utility.Util.DeleteFileEx(localPath + IBCOMMON + "\\" + nKey + "\\Tracefile.txt");
                    }
                }
            }
            catch (Exception) { }
        }
        #endregion


        #region Service-Status Log Function

        /// <summary>
        /// Heartbeat callback for timer_ServiceLog that writes "Serv_on" to the service trace; the
        /// catch keeps an exception from escaping onto the timer thread.
        /// </summary>
        private void WriteServiceStatus(object StateObj)
        {
            IDComponent.Utility.Util objUtil;
            try
            {
                objUtil = new IDComponent.Utility.Util(localPath, ExePath);
                objUtil.WriteServiceTrace("Serv_on");
            }
            catch { }
        }
        #endregion
        #region OnSessionChange
        //To get the login username
        private static string GetProfile()
        {
            // Util is built before the WMIC call so that both its output and its error text can be
            // traced.
            IDComponent.Utility.Util objUtil = new IDComponent.Utility.Util(localPath, ExePath);
            string cmd = @"/c WMIC COMPUTERSYSTEM GET USERNAME";
            Process proc = Process.Start(new ProcessStartInfo("cmd", cmd)
            {
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true
            });

            // Waits at most 5 seconds and then reads both streams whether or not the process has
            // finished.
            proc.WaitForExit(5000);
            string output = proc.StandardOutput.ReadToEnd();
            string errOut = proc.StandardError.ReadToEnd();
            proc.Close();

            output = output.Trim();
            objUtil.Write_Trace("GetProfile: " + (string.IsNullOrEmpty(output) ? "(none)" : output));
            objUtil.Write_Trace("GetProfile err: " + (string.IsNullOrEmpty(errOut) ? "(none)" : errOut));

            if (!string.IsNullOrEmpty(output))
            {
                var lines = output.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                if (lines.Length >= 2)
                {
                    string raw = lines[1].Trim();
                    // When there is no backslash, LastIndexOf returns -1 and Substring(0) keeps
                    // the whole name; the result is always lower case.
                    return raw.Substring(raw.LastIndexOf('\\') + 1).ToLower();
                }
            }

            // Empty when no output came back or only the header line was printed; callers treat
            // empty as "no user".
            return "";
        }

        //To get the login user indentity
        private static System.Security.Principal.WindowsIdentity FindUserIdentity(string profileName)
        {
            // Picks the first explorer process whose owner's account name, after the last
            // backslash, equals profileName ignoring case; this ties the WMIC user name to a live
            // logon token.
            var process = Process.GetProcessesByName("explorer")
                                 .Where(proc => string.Compare(profileName, proc.WindowsIdentity().Name.Substring(proc.WindowsIdentity().Name.LastIndexOf('\\') + 1), true) == 0)
                                 .FirstOrDefault();

            // handle if process not found
            if (process == null)
                return null;

            // The identity comes from the matched explorer process, so it belongs to the
            // interactive user, not to the service account.
            return process.WindowsIdentity();
        }

        //To get the groups associated with login user and update it
        private static void UpdateUserInformation()
        {
            IDComponent.Utility.Util objUtil = new IDComponent.Utility.Util(localPath, ExePath);
            try
            {
                // Runs GetProfile, then FindUserIdentity, then PermissionInfo.UpdateUser; it stops
                // quietly if either the name or the explorer process is missing.
                var profileName = GetProfile();

                if (!string.IsNullOrEmpty(profileName))
                {
                    var userIdentity = FindUserIdentity(profileName);
                    if (userIdentity != null)
                    {
                        IDComponent.Permission.PermissionInfo pObj = new IDComponent.Permission.PermissionInfo(profileName);
                        pObj.UpdateUser(userIdentity);
                        objUtil.Write_Trace("UpdateUserInformation: " + "Groups for profile \"" + pObj.UserDetailInfo.Name + "\" is updated");
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only traced, so RaiseSessionChanged goes on and still raises
                // SessionChanged.
                objUtil.Write_Trace("UpdateUserInformation: " + ex.Message);
            }
        }
        /// <summary>
        /// Logoff only writes traces; logon and unlock both write a trace and call
        /// RaiseSessionChanged, which resolves the user's path again and notifies the scheduler.
        /// </summary>
        protected override void OnSessionChange(SessionChangeDescription changeDescription)
        {
            try
            {
                // The base handler runs first; any exception from it or from the work below is
                // swallowed by the empty catch.
                base.OnSessionChange(changeDescription);
                IDComponent.Utility.Util objUtil = new IDComponent.Utility.Util(localPath, ExePath);
                if (changeDescription.Reason == SessionChangeReason.SessionLogoff) // Session Logoff Event
                {
                    objUtil.Write_Trace("If your machine is windows 10 & Fast startup is enabled in power settins,your backups will run when you turnon your machine");
                    objUtil.WriteServiceTrace("Ses_logoff");
                }
                else if (changeDescription.Reason == SessionChangeReason.SessionLogon || changeDescription.Reason == SessionChangeReason.SessionUnlock) // Session Logon/Unlock Event
                {
                    if (changeDescription.Reason == SessionChangeReason.SessionLogon)// Session Logon Event
                    {
                        objUtil.WriteServiceTrace("Ses_logoon");
                        // RaiseSessionChanged ignores its argument, so the string passed here does
                        // not change what it does.
                        RaiseSessionChanged("Ses_unlock");
                    }
                    else if (changeDescription.Reason == SessionChangeReason.SessionUnlock)// Session Unlock Event
                    {
                        objUtil.WriteServiceTrace("Ses_unlock");
                        RaiseSessionChanged("Ses_unlock");
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// This function raises the session changed for machine.It does the below mentioned things:
        /// 1.Writes the localpath and AppPath in txt file
        /// 2.Update the group information for the current logged in user
        /// 3.Raise the event in oder to restart backup for failed backupsets
        /// </summary>
        private void RaiseSessionChanged(string from)
        {

            // Left null until localPath is known, which is why the catch block writes its trace
            // with the null-conditional call.
            IDComponent.Utility.Util objUtil = null;
            try
            {
                string strTxtFileName = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBLocalAppPathFName");
                string STR_SERVICE_FNAME = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBLOCAL_SERVICE_FNAME");
                // Resolves the console user, then reads that user's LOCALAPPDATA from
                // HKEY_USERS\<SID>\Volatile Environment, so the path belongs to the user and not
                // to the service account.
                string osprofile = GetProfile();

                var objPermInfo = new IDComponent.Permission.PermissionInfo(osprofile);
                string strUserLocal = (IDComponent.Utility.Util.ReadFromRegistry("HKEY_USERS", objPermInfo.UserDetailInfo.SID + "\\Volatile Environment", "LOCALAPPDATA"))?.ToString();
                // When the registry value is missing, Path.Combine throws on null, and the catch
                // runs while objUtil is still null, so no trace is written.
                localPath = Path.Combine(strUserLocal, "Brivedor\\");

                objUtil = new IDComponent.Utility.Util(localPath, ExePath);

                objUtil.Write_Trace("Calling UpdateUserInformation");

                // Saves the new localPath under ExePath in two resource-named files; OnStart's
                // fallback reads a localPath from IBLocalService.txt in the same folder.
                File.WriteAllText(Path.Combine(ExePath, strTxtFileName), localPath);
                File.WriteAllText(Path.Combine(ExePath, STR_SERVICE_FNAME), localPath);

                // Runs after the files are written, so a failure while updating groups does not
                // undo the saved path.
                UpdateUserInformation();//updating

                // Replaces the ServiceUtil from the constructor with a fresh instance.
                objSerUtil = new ServiceUtil();


                //Raise the session changed event
                if (SessionChanged != null)
                {
                    // Subscribers, such as the scheduler attached in OnStart, receive the new
                    // localPath.
                    SessionChanged(localPath);
                }


            }
            catch (Exception ex)
            {
                objUtil?.Write_Trace("RaiseSessionChanged: " + ex.Message);
            }
        }
        #endregion

        #region OnShutdown

        /// <summary>
        /// Records whether a backup is running, tells the TCP layer to change the backup status,
        /// traces the shutdown, waits 5 seconds, then calls the base handler; errors are swallowed.
        /// </summary>
        protected override void OnShutdown()
        {
            try
            {
                IDComponent.Utility.Util objUtil = new IDComponent.Utility.Util(localPath, ExePath);

                string strUserName = string.Empty;
                string strTmp = string.Empty;
                // AppProfileUser and UserName both come from the shared common settings and are
                // passed to IsBackupRunning with "backup".
                objUtil.ReadUserProfile(localPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "AppProfileUser", ref strTmp);
                objUtil.ReadUserProfile(localPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "UserName", ref strUserName);
                if (IDComponent.TCP.ServerOperationsManager.Instance.IsBackupRunning(strUserName, strTmp, "backup"))
                {
                    // ISBACKUPRUNNING is stored per user name as "1" or "0", so the state at
                    // shutdown can be read later.
                    objUtil.WriteUserServerProfile("ISBACKUPRUNNING", "1", strUserName);
                }
                else
                {
                    objUtil.WriteUserServerProfile("ISBACKUPRUNNING", "0", strUserName);
                }

                objUtil.Write_Trace("Machine ShuttingDown.");
                IDComponent.TCP.ServerOperationsManager.Instance.ChangeBackupStatus(IDComponent.TCP.Actions.SendBackupSetToClient);
                objUtil.WriteServiceTrace("Sys_shutdn");
                // The base handler runs only after this 5-second pause, which follows the status
                // message and trace.
                Thread.Sleep(5000);
                base.OnShutdown();
            }
            catch { }
        }

        #endregion


        #region CreateClient
        //Creates reference to TCPClient
        private void CreateClient()
        {
            // Starts the TCP client; OnStart runs this on its own thread.
            try
            {
                IDComponent.TCPIP.Instance.Start();
            }
            catch (Exception)
            {
                // Rethrowing on that thread leaves the exception unhandled there, so it reaches
                // CurrentDomain_UnhandledException.
                throw;
            }
        }
        #endregion

        #region GetAppDataPath
        /// <summary>
        ///This function will return the localPath
        /// </summary>
        /// <returns>Returns path as string</returns>
        private string GetAppDataPath()
        {
            string strPath = "";
            try
            {

                // Major version 6 or higher takes the app data branch; 5.x falls back to the
                // executable folder.
                if (Environment.OSVersion.Version.Major > 5)
                    strPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\" + ELMERAIDRIVE + "\\";
                else
                    strPath = GetExePath();
                return strPath;
            }
            catch { return ""; }
        }
        #endregion

        #region GetExePath
        /// <summary>
        /// This function will return the path of the module .Example:C:\\Program Files(x86)\\BriveDorForWindows
        /// </summary>
        /// <returns></returns>
        private string GetExePath()
        {
            string strPath = string.Empty;
            try
            {

                // Removes the file name from the module path and makes sure there is a trailing
                // backslash, so "C:\\Dir\\app.exe" becomes "C:\\Dir\\".
                string strTemp = objSerUtil.GetWindowModuleFileName();
                // A path whose only backslash is at index 0, or that has none, leaves strPath
                // empty, and the check below turns it into "\\".
                if (strTemp.LastIndexOf("\\") > 0)
                {
                    strPath = strTemp.Substring(0, strTemp.LastIndexOf("\\"));
                }
                if (!strPath.EndsWith("\\"))
                    strPath += "\\";

            }
            catch (Exception)
            {
            }
            return strPath;
        }
        #endregion

        #region OnStart
        /// <summary>
        /// Resolves the paths, saves them, creates the scheduler and CDP helper, starts the TCP
        /// client and all workers by settings, applies the PowerShell and CPU settings, and starts
        /// auto-update; any exception that gets out goes to the event log.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            try
            {
                // Set again here because the service object can start without Main having set it
                // in this process.
                guid = "BrimeRel";
                bool IsTxt = false;
                // Polls every 100 ms until localPath is non-empty, and falls back to
                // IBLocalService.txt under ExePath; OnStart does not return until a path is found.
                do
                {
                    ExePath = string.Empty;
                    localPath = string.Empty;
                    // Both values are cleared first so each pass starts from what
                    // GetLocalandAppDataPath returns, not from the previous pass.
                    objSerUtil.GetLocalandAppDataPath(ref localPath, ref ExePath);
                    if (
                        string.IsNullOrEmpty(localPath) &&
                        File.Exists(ExePath + "IBLocalService.txt"))
                    {
                        localPath = File.ReadAllText(ExePath + "IBLocalService.txt");
                        // IsTxt marks that the path came from the file, so it is also copied to
                        // IBLocalAppPath.txt below.
                        IsTxt = true;
                    }
                    Thread.Sleep(100);
                }
                while (string.IsNullOrEmpty(localPath));

                IDComponent.Utility.Util objUtil = new IDComponent.Utility.Util(localPath, ExePath);
                // Rewrites IBLocalService.txt in ASCII with the resolved path so the next start
                // has a fallback.
                objUtil.File_WriteAppend(ExePath, "IBLocalService.txt", localPath, false, false, 0, Encoding.ASCII);
                if (IsTxt)
                {
                    // Written in Unicode, unlike the ASCII file above.
                    objUtil.File_WriteAppend(ExePath, "IBLocalAppPath.txt", localPath, false, false, 0, Encoding.Unicode);
                }
                // The scheduler must exist before StartBackUpThread and StartCDPThread run, since
                // both use it.
                objScheduler = new IDComponent.Scheduler.SchBackup(localPath, ExePath);
                // Removing and then adding leaves exactly one subscription for this scheduler's
                // handler.
                SessionChanged -= new SessionChangedDelegate(objScheduler.SessionChanged);
                SessionChanged += new SessionChangedDelegate(objScheduler.SessionChanged);
                objCdpUtil = new CDPUtil(localPath, ExePath);
                //Here we craete client so we called here.
                Thread mythread = new Thread(new ThreadStart(CreateClient));
                mythread.Start();
                try
                {
                    objUtil.WriteServiceTrace("Ser_started");
                    objUtil.Write_Trace("On Service Start calling RefreshCDPDictionary");
                    // The CDP dictionary is refreshed before the CDP watcher and CDP threads start
                    // further down.
                    IDComponent.Utility.CDP.CDPBkpsetUtil.Instance.RefreshCDPDictionary();
                    TimerCallback tcb_w = new TimerCallback(WriteServiceStatus);
                    // 180*60*1000 = 10,800,000 ms for both the first delay and the period; the
                    // string.Empty state is not used by WriteServiceStatus.
                    timer_ServiceLog = new System.Threading.Timer(tcb_w, string.Empty, 180 * 60 * 1000, 180 * 60 * 1000);//3 hours
                }
                catch { }
                // The stop executable is started before any worker threads.
                StartKillSystemProcess();

                // These workers run on their own threads; the RsyncLDB worker gets guid through
                // the lambda.
                new Thread(StartEnumeration).Start();
                new Thread(GetLastIndexAndSave).Start();
                new Thread(VerifySelectionForAllUsersThreadProc).Start();
                new Thread(() => BrimeRel.RemoteManage.CloudManagement.Instance.StartWebManagement()).Start();
                new Thread(() => StartRsyncLDBRecreation(guid)).Start();
                StartLDBMergeThread(guid);


                StartBackUpThread(guid);
                // This and the advanced monitor below run on the OnStart thread itself, so an
                // exception from them that is not caught inside would reach the outer catch.
                StartOpenFileBackupThread();
                string strCDPStatus = string.Empty;
                // Uses the literal "IBCOMMON\\" folder rather than the IBCOMMON field; StopCDP "1"
                // skips the CDP watcher and CDP thread.
                objUtil.ReadUserProfile(localPath + "IBCOMMON\\", IBWINIDRIVEINI, ELMERAIDRIVE, "StopCDP", ref strCDPStatus);
                //CDP is running
                if (strCDPStatus != "1")
                {
                    StartCDPWatcherThread();
                    // On a dedup server only the watcher runs; the CDP backup thread is not
                    // started.
                    if (!IDComponent.Utility.UtilDedup.Instance.IsDedupServer)
                    {
                        StartCDPThread(guid, objScheduler);
                    }
                }
                else
                {
                    objUtil.Write_Trace("CDP stopped.");
                }
                string strUBStatus = string.Empty;
                // StopUtilityBackup "1" turns off all three workers below together.
                objUtil.ReadUserProfile(localPath + "IBCOMMON\\", IBWINIDRIVEINI, ELMERAIDRIVE, "StopUtilityBackup", ref strUBStatus);
                //Utility and Thumb Backup is running
                if (strUBStatus != "1")
                {
                    StartUtiltiyBackupThread(guid);
                    StartThumbBackupThread(guid);
                    StartAutoSyncThread(guid);//syncs online data with backup location and clear deleted files in online backup
                }
                else
                {
                    objUtil.Write_Trace("UtilityBackup stopped.");
                }


                StartAdvanceBackupMonitorThread();

                LaunchExes();
                try
                {
                    // ExecutionPolicy is written as "RemoteSigned" only when the value is absent;
                    // an existing value is left as it is.
                    var objpowershell = IDComponent.Utility.Util.ReadFromRegistry("HKEY_LOCAL_MACHINE", "SOFTWARE\\Microsoft\\PowerShell\\1\\ShellIds\\Microsoft.PowerShell", "ExecutionPolicy");
                    if (objpowershell == null)
                    {
                        IDComponent.Utility.Util.WriteIntoRegistry("HKEY_LOCAL_MACHINE", "SOFTWARE\\Microsoft\\PowerShell\\1\\ShellIds\\Microsoft.PowerShell", "ExecutionPolicy", "RemoteSigned", "string");
                    }
                }
                catch { }

                //Throttling CPU usage only in Windows 8 & above (version>6.2)
                if (Environment.OSVersion.Version.Major >= 6 && Environment.OSVersion.Version.Minor >= 2)
                {
                    string strCPUthrottle = string.Empty;
                    // With a value the throttle is applied now; with none, "100" is saved and no
                    // throttle is applied on this start.
                    objUtil.ReadUserProfile(localPath + "IBCOMMON\\", IBWINIDRIVEINI, ELMERAIDRIVE, "CPUTHROTTLE", ref strCPUthrottle);
                    if (!string.IsNullOrEmpty(strCPUthrottle))
                        IDComponent.Utility.ThrottleCPUUsage.ThrottleProcessCPU(Convert.ToInt32(strCPUthrottle));
                    else
                        objUtil.WriteUserProfile(localPath + "IBCOMMON\\", IBWINIDRIVEINI, ELMERAIDRIVE, "CPUTHROTTLE", "100");

                }

                // Created last, so any earlier exception in OnStart leaves autoUpdateManager null;
                // OnStop calls Flush on it first.
                autoUpdateManager = new AutoUpdateManager(localPath, ExePath);
                autoUpdateManager.Start();
            }
            catch (Exception ex)
            {
                // The full exception text goes to the Windows event log, because trace files may
                // not be reachable yet.
                objSerUtil.WriteEntryToEventLog(ex.ToString());
            }
        }
        #endregion OnStart

        /// <summary>
        /// Starts enumeration for all backup sets only when the ServerOperationsManager singleton
        /// exists; errors are traced.
        /// </summary>
        private void StartEnumeration()
        {
            IDComponent.Utility.Util objUtil = new IDComponent.Utility.Util(localPath, ExePath);
            try
            {
                if (IDComponent.TCP.ServerOperationsManager.Instance != null)
                {
                    objUtil.StartEnumerationForAllBkpSets();
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace(objUtil.FormatExceptionData(ex));
            }
        }


        /// <summary>
        /// For each logged-in user with a device id, runs the last-index command, reads the index
        /// number and recreation time from the result file, and saves each non-empty value to that
        /// user's server profile.
        /// </summary>
        private void GetLastIndexAndSave()
        {
            Dictionary<string, string> appUsers = null;
            IDComponent.Deduplication.Indexing.LastIndexFinder objFinder = null;
            IDComponent.Utility.Util objUtil = new IDComponent.Utility.Util(localPath, ExePath);
            bool isdedup;

            try
            {
                objFinder = new IDComponent.Deduplication.Indexing.LastIndexFinder();
                appUsers = objUtil.GetLoggedInProfileUsers();
                foreach (KeyValuePair<string, string> nKvp in appUsers)
                {
                    // Users whose GetDeviceId returns empty are skipped; the isdedup output is not
                    // used here.
                    if (!string.IsNullOrEmpty(objUtil.GetDeviceId(nKvp.Value, false, out isdedup)))
                    {
                        // Replaced with a profile-specific Util, so traces and the catch below use
                        // the most recent profile's instance.
                        objUtil = new IDComponent.Utility.Util(localPath, ExePath, nKvp.Key);
                        objFinder.ExecuteLastIndexCommand(nKvp.Value, nKvp.Key);
                        string strIndexNumber = string.Empty;
                        string strRecTime = string.Empty;
                        // The result file is read from the app data path plus the profile folder
                        // and the finder's relative FilePath.
                        objFinder.GetLastIndexNumber(IDComponent.Utility.Util.GetAppDataPath() + nKvp.Key + System.IO.Path.DirectorySeparatorChar + objFinder.FilePath, out strIndexNumber, out strRecTime);
                        if (!string.IsNullOrEmpty(strIndexNumber))
                        {
                            objUtil.WriteUserServerProfile("FileIndexNumber", strIndexNumber, nKvp.Value);
                        }
                        if (!string.IsNullOrEmpty(strRecTime))
                        {
                            objUtil.WriteUserServerProfile("ServerDBRecreationTime", strRecTime, nKvp.Value);
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                // One exception ends the loop, so users after the failing one are not processed.
                objUtil.Write_Trace(objUtil.FormatExceptionData(ex));
            }

        }

        /// <summary>
        /// Verifies the default backup set selection for each logged-in user that is a dedup-server
        /// user.
        /// </summary>
        private void VerifySelectionForAllUsersThreadProc()
        {
            IDComponent.Utility.Util objUtil = new IDComponent.Utility.Util(localPath, ExePath);

            try
            {
                IDComponent.MFTEnumeration.EnumReqeuestData objReqdata = null;
                IDComponent.MFTEnumeration.BackupSetVerifier objBkpSetVerifier = IDComponent.MFTEnumeration.BackupSetVerifier.Instance;
                Dictionary<string, string> appUsers = objUtil.GetLoggedInProfileUsers();
                foreach (KeyValuePair<string, string> nKvp in appUsers)
                {
                    

                    if (IDComponent.Utility.UtilDedup.Instance.IsDedupServerUser(nKvp.Value))
                    {
                        objReqdata = new IDComponent.MFTEnumeration.EnumReqeuestData();
                        objReqdata.UserName = nKvp.Value;
                        objReqdata.ProfileName = nKvp.Key;
                        // The set name is "Default BackupSet_" plus the profile name; profile "p1"
                        // gives "Default BackupSet_p1".
                        objReqdata.BackupSetName = "Default BackupSet" + "_" + objReqdata.ProfileName;

                        IDComponent.MFTEnumeration.BackupSetVerifier.Instance.VerifySelection(objReqdata, false);

                    }


                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace(objUtil.FormatExceptionData(ex));
            }
        }

        /// <summary>
        /// After a remote install, starts the tray with "mininstall" (and the GUI for a single
        /// profile) as the interactive user or users; nothing is launched unless REMOTEINSTALL is
        /// "1".
        /// </summary>
        private void LaunchExes()
        {
            IDComponent.Utility.Util objUtil = new IDComponent.Utility.Util(localPath, ExePath);
            try
            {
                string strRemoteInstall = string.Empty;
                string trayexe = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("StrTrayExeName");
                string strGUIExeName = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("GUI_EXE_NAME");
                objUtil.ReadUserProfile(localPath + IBCOMMON, IBWINIDRIVEINI, ELMERAIDRIVE, "REMOTEINSTALL", ref strRemoteInstall);
                if (strRemoteInstall == "1")
                {
                    string strUserName = string.Empty;
                    // REMOTEINSTALL is reset to "0" before launching, so the launch happens once,
                    // even if a launch below throws.
                    objUtil.WriteUserProfile(localPath + IBCOMMON, IBWINIDRIVEINI, ELMERAIDRIVE, "REMOTEINSTALL", "0");
                    objUtil.WriteUserProfile(localPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "INSTALLEDDATE", objUtil.FormatDate());
                    objUtil.Write_Trace(@"[DATEPATH] : " + localPath + IBCOMMON + "\\" + IBWINIDRIVEINI);
                    objUtil.ReadUserProfile(localPath + IBCOMMON, IBWINIDRIVEINI, ELMERAIDRIVE, "SingleProfile", ref strUserName);
                    string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    // With SingleProfile set, both the tray and the GUI start as that user;
                    // otherwise only the tray starts, once per running explorer owner.
                    if (!string.IsNullOrEmpty(strUserName))
                    {
                        IDComponent.Impersonation.ImpersonationUtil.LaunchAsUser(strUserName, path + "\\" + trayexe + " mininstall");
                        IDComponent.Impersonation.ImpersonationUtil.LaunchAsUser(strUserName, path + "\\" + strGUIExeName );
                    }
                    else
                    {
                        Process.GetProcessesByName("explorer").ToList().ForEach(proc =>
                            {
                                // The account name is the part after the last backslash of each
                                // explorer process owner.
                                objUtil.Write_Trace("UserName install:" + proc.WindowsIdentity().Name.Substring(proc.WindowsIdentity().Name.LastIndexOf("\\") + 1));
                                IDComponent.Impersonation.ImpersonationUtil.LaunchAsUser(proc.WindowsIdentity().Name.Substring(proc.WindowsIdentity().Name.LastIndexOf("\\") + 1), path + "\\" + trayexe + " mininstall");
                            });

                    }
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("LaunchExes: " + ex.ToString());
            }
        }

        #region "WebManagement"
        /// <summary>
        /// Sets the UUID through Util and traces any exception.
        /// </summary>
        private void StartWebManagement()
        {
            IDComponent.Utility.Util objUtil = new IDComponent.Utility.Util(localPath, ExePath);
            try
            {
                objUtil.SetUUID();
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace(objUtil.FormatExceptionData(ex));
            }
        }

        private void connectedchannel_DataReceived(RemoteManagement.RemoteManageUtil.WebManageDataDetails datadetails)
        {

        }
        #endregion
        /// <summary>
        /// Runs KillAllSysProcess with every exception swallowed.
        /// </summary>
        private void StartKillSystemProcess()
        {
            try
            {
                KillAllSysProcess();
            }
            catch { }
        }

        /// <summary>
        /// Starts the STOPEXE executable from ExePath with the ELMERAIDRIVE resource value and "1"
        /// as arguments; it does not wait for the process or read its redirected output.
        /// </summary>
        private void KillAllSysProcess()
        {
            try
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo();
                processStartInfo.FileName = ExePath + IDComponent.AppResource.ResourceDictionary.Resources.GetResource("STOPEXE");
                processStartInfo.Arguments = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("ELMERAIDRIVE") + " 1";
                processStartInfo.CreateNoWindow = true;
                processStartInfo.UseShellExecute = false;
                processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                processStartInfo.RedirectStandardOutput = true;
                Process process = Process.Start(processStartInfo);
            }
            catch { }
        }
        #region OnStop
        /// <summary>
        /// Flushes auto-update, records ISBACKUPRUNNING for the configured user, sends "Stopped"
        /// and a kill request for "MainAppMin" over TCP, and traces the stop.
        /// </summary>
        protected override void OnStop()
        {
            IDComponent.Utility.Util objUtil = new IDComponent.Utility.Util(localPath, ExePath);
            try
            {
                // Flush comes first; if it throws, the catch skips the status write and the TCP
                // messages.
                autoUpdateManager.Flush();

                string strUserName = string.Empty;
                string strTmp = string.Empty;

                objUtil.ReadUserProfile(localPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "AppProfileUser", ref strTmp);
                objUtil.ReadUserProfile(localPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "UserName", ref strUserName);
                if (IDComponent.TCP.ServerOperationsManager.Instance.IsBackupRunning(strUserName, strTmp, "backup"))
                {
                    objUtil.WriteUserServerProfile("ISBACKUPRUNNING", "1", strUserName);
                }
                else
                {
                    objUtil.WriteUserServerProfile("ISBACKUPRUNNING", "0", strUserName);
                }

                // The notification goes out before the kill request.
                IDComponent.TCPIP.Instance.SendMessage(new IDComponent.TCP.TCPCommand(IDComponent.TCP.Commands.CMD_SEND_NOTIFICATION_TO_CP, "Stopped"));
                IDComponent.TCPIP.Instance.SendMessage(new IDComponent.TCP.TCPCommand(IDComponent.TCP.Commands.CMD_KILL_PROCESS, "MainAppMin"));
                objUtil.WriteServiceTrace("Ser_stopped");

            }
            catch (Exception ex)
            {
                objUtil.Write_Trace(objUtil.FormatExceptionData(ex));
            }
        }
        #endregion

        #region Singleton Instance
        /// <summary>
        /// Creates the object on first access and caches it; the check has no lock.
        /// </summary>
        public static IDBgLauncher Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new IDBgLauncher();
                }
                return instance;
            }
        }
        #endregion

        #region Start Schedule Backup Thread
        /// <summary>
        /// The function to start schedule backup thread
        /// </summary>
        public void StartBackUpThread(string guid)
        {
            // Starts StartBackup on a new thread and traces right away, without waiting.
            IDComponent.Utility.Util objUtil = new IDComponent.Utility.Util(localPath, ExePath);
            try
            {
                // The lambda captures guid, so the thread uses the value passed in.
                var backup = new Thread(() =>
                {
                    StartBackup(guid);
                });
                backup.Start();
                objUtil.Write_Trace("Schbackup started->");
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in StartBackUpThread->" + ex.ToString());
            }
        }
        #endregion

        #region Start AutoSync Thread(sync online data with backup location and clear deleted files in online backup)
        /// <summary>
        /// Runs StartAutoCleanup on a new thread; only a failure to start the thread is traced
        /// here.
        /// </summary>
        public void StartAutoSyncThread(string guid)
        {
            try
            {

                var autosync = new Thread(() =>
                {
                    StartAutoCleanup(guid);
                });
                autosync.Start();

            }
            catch (Exception ex)
            {
                new IDComponent.Utility.Util(localPath, ExePath).Write_Trace("Error in StartAutoSyncThread->" + ex.ToString());
            }
        }

        #endregion Auto Sync Thread(sync online data with backup location and clear deleted files in online backup)

        #region Start LDB merge Thread(merges latest .db.bkp,.db,.chksum into .ldb and starts running sqlite server for that user)
        /// <summary>
        /// Runs StartLDBMerge on a new thread; only a failure to start the thread is traced here.
        /// </summary>
        public void StartLDBMergeThread(string guid)
        {
            try
            {
                var thread = new Thread(() =>
                {
                    StartLDBMerge(guid);
                });
                thread.Start();

            }
            catch (Exception ex)
            {
                new IDComponent.Utility.Util(localPath, ExePath).Write_Trace("Error in StartLDBMergeThread->" + ex.ToString());
            }
        }
        #endregion Start LDB merge Thread

        #region start auto cleanup thread
        /// <summary>
        /// Blocks in AutoSync.StartAutoCleanup on the calling thread, so it is meant to run from
        /// StartAutoSyncThread.
        /// </summary>
        public void StartAutoCleanup(string guid)
        {
            try
            {
                AutoSync objAutoSync = new AutoSync(localPath, ExePath);
                objAutoSync.StartAutoCleanup(guid);
            }
            catch (Exception ex)
            {
                new IDComponent.Utility.Util(localPath, ExePath).Write_Trace("Error in StartAutoCleanup->" + ex.ToString());
            }
        }

        /// <summary>
        /// Blocks in MonitorLDB.MonitorForLDBMerge on the calling thread, so it is started through
        /// StartLDBMergeThread.
        /// </summary>
        public void StartLDBMerge(string guid)
        {
            try
            {
                MonitorLDB objLDBMonitor = new MonitorLDB(localPath, ExePath);
                objLDBMonitor.MonitorForLDBMerge(guid);
            }
            catch (Exception ex)
            {
                new IDComponent.Utility.Util(localPath, ExePath).Write_Trace("Error in StartLDBMerge->" + ex.ToString());
            }
        }
        #endregion start auto cleanup thread

        #region Start Backup
        /// <summary>
        /// Call if guid == brimerel. function to start schedule backup.
        /// </summary>
        /// <param name="guid">Global mutex guid</param>
        private void StartBackup(string guid)
        {
            System.Text.StringBuilder Builder = new System.Text.StringBuilder(1024);
            IDComponent.Utility.Util objUtil = new IDComponent.Utility.Util(localPath, ExePath);
            string strData = string.Empty;
            // Opaque prefix used only to build globalGuid below.
            strData = "B0A4A961E2D04df5AEFEACC8909F8321";
            // Each name checked is "Global\\" + prefix + APPLICATIONID + "_" + profile name, so
            // each profile has its own background-running check.
            string globalGuid = "Global\\" + strData + APPLICATIONID + "_";
            try
            {
                Builder.Append(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("BackgroundExe"));
                // Without a scheduler the loop cannot run, so the thread ends here.
                if (objScheduler == null)//prev Object Initialisation error.(scheduler was not initialized)
                    return;
                // Declared outside the loop, so an iteration with an empty BackupsetName reuses
                // the type found in an earlier iteration.
                BackupSetType? type = null;
                while (true)
                {
                    // The loop has no exit; it runs every 50 seconds until an exception ends it
                    // through the catch.
                    Thread.Sleep(50000);
                    // With the "BrimeRel" value OnStart passes, this check holds in every
                    // iteration.
                    if (guid.ToLowerInvariant() == "brimerel")//Strtbkp Message
                    {
                        List<string> list = new List<string>();
                        objUtil.ReadProfileNames(ref list);
                        IDComponent.Utility.GlobalType.Scheduledval schVal = new IDComponent.Utility.GlobalType.Scheduledval();
                        int weekinfo = 0;

                        // Fills schVal and weekinfo; weekinfo chooses the weekday message below.
                        objScheduler.LoadSchData(ref schVal, false, false, false, out weekinfo);
                        if (!string.IsNullOrEmpty(schVal.BackupsetName))
                        {
                            type = objUtil.GetBackupsetType(schVal.BackupsetName, schVal.username);

                        }
                        // The timer object is created again in each 50-second pass after the
                        // schedule data is loaded.
                        objScheduler.CreateTimerObject();
                        if (list.Count > 0)
                        {
                            // weekinfo 2 sends "0", 3 sends "1", and any other value sends
                            // nothing; both messages are marked as not profile-specific.
                            if (weekinfo == 2)
                            {
                                IDComponent.TCPIP.Instance.SendMessage(new IDComponent.TCP.TCPCommand(IDComponent.TCP.Commands.SCHEDULED_INCLUDE_WEEKDAYS, "0") { IsProfileSpecific = false });
                            }
                            else if (weekinfo == 3)
                            {
                                IDComponent.TCPIP.Instance.SendMessage(new IDComponent.TCP.TCPCommand(IDComponent.TCP.Commands.SCHEDULED_INCLUDE_WEEKDAYS, "1") { IsProfileSpecific = false });
                            }
                            foreach (string profname in list)
                            {
                                // Recovery, GoogleCloud and AwsCloud sets always run. Otherwise, a
                                // profile whose background process is running runs only for a
                                // Scheduled set, and a profile without one always runs.
                                if (type == BackupSetType.Recovery || type == BackupSetType.GoogleCloud || type == BackupSetType.AwsCloud)
                                {
                                    objUtil.Write_Trace("[Schedule Backup]: " + schVal.BackupsetName + " backupset picked by service.");
                                    objScheduler.ExecuteSchBackup("Service", profname, "backup", 100, false);
                                }
                                else if (objUtil.IsBackGroundRunning(globalGuid + profname))
                                {
                                    if (!string.IsNullOrEmpty(schVal.BackupsetName))
                                    {
                                        if (type == BackupSetType.Scheduled)
                                        {
                                            objScheduler.ExecuteSchBackup("Service", profname, "backup", 100, false);
                                        }

                                    }

                                    // Redundant for the loop flow, but it makes clear that a
                                    // running background profile is not handled by the final
                                    // branch.
                                    continue;
                                }
                                else
                                {
                                    objScheduler.ExecuteSchBackup("Service", profname, "backup", 100, false);
                                }
                            }
                        }
                        else
                            objUtil.WriteProfileNames();
                    }
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in StartBackup->" + ex.ToString());
            }
        }
        #endregion

        #region Start CDP Watcher Thread
        /// <summary>
        /// Sets up the CDP timer and starts the watcher on the calling thread; errors are traced.
        /// </summary>
        private void StartCDPWatcherThread()
        {
            try
            {
                objCdpUtil.InitializeCDPTimer();
                objCdpUtil.StartCDPWatcher();
            }
            catch (Exception ex)
            {
                new IDComponent.Utility.Util(localPath, ExePath).Write_Trace("Error in StartCDPWatcherThread->" + ex.ToString());
            }
        }
        #endregion

        #region Start CDP Backup Thread
        /// <summary>
        /// Runs CDP backup on a new thread with the given guid and scheduler.
        /// </summary>
        private void StartCDPThread(string sGuid, IDComponent.Scheduler.SchBackup objSch)
        {
            try
            {
                var cdp = new Thread(() =>
                {
                    objCdpUtil.StartCDPBackup(sGuid, objSch);
                });
                cdp.Start();
            }
            catch (Exception ex)
            {
                new IDComponent.Utility.Util(localPath, ExePath).Write_Trace("Error in StartCDPThread->" + ex.ToString());
            }
        }
        #endregion

        #region StartUtiltiyBackupThread
        /// <summary>
        /// Runs utility log backup on a new thread; each call builds its own UtilityLogThumbBackup.
        /// </summary>
        private void StartUtiltiyBackupThread(string sGuid)
        {
            try
            {
                UtilityLogThumbBackup objThumbLogBkp = new UtilityLogThumbBackup(localPath, ExePath);
                var utilityLogbackupThread = new Thread(() =>
                {
                    objThumbLogBkp.StartUtilityBackup(sGuid);
                });
                utilityLogbackupThread.Start();
            }
            catch (Exception ex)
            {
                new IDComponent.Utility.Util(localPath, ExePath).Write_Trace("Error in StartUtiltiyBackupThread->" + ex.ToString());
            }
        }
        #endregion

        #region StartVSSThread
        /// <summary>
        /// Starts VSS on the calling thread, not on a new thread; errors are traced.
        /// </summary>
        private void StartOpenFileBackupThread()
        {
            try
            {
                OpenFile vss = new OpenFile(localPath, ExePath);
                vss.StartVSS();
            }
            catch (Exception ex)
            {
                new IDComponent.Utility.Util(localPath, ExePath).Write_Trace("Error in StartOpenFileBackupThread->" + ex.ToString());
            }
        }

        /// <summary>
        /// Starts the advanced monitor on the calling thread; its error trace reuses the open-file
        /// message text.
        /// </summary>
        private void StartAdvanceBackupMonitorThread()
        {
            try
            {
                AdvMonitor adv = new AdvMonitor(localPath, ExePath);
                adv.StartMonitorAdv();
            }
            catch (Exception ex)
            {
                new IDComponent.Utility.Util(localPath, ExePath).Write_Trace("Error in StartOpenFileBackupThread->" + ex.ToString());
            }
        }
        #endregion

        #region StartThumbBackupThread
        /// <summary>
        /// Runs thumb backup on a new thread with a separate UtilityLogThumbBackup from the utility
        /// backup.
        /// </summary>
        private void StartThumbBackupThread(string guid)
        {
            IDComponent.Utility.Util objUtil = new IDComponent.Utility.Util(localPath, ExePath);
            try
            {
                UtilityLogThumbBackup objThumbLogBkp = new UtilityLogThumbBackup(localPath, ExePath);
                var thumbBackupThread = new Thread(() =>
                {
                    objThumbLogBkp.StartThumbBackup(guid);
                });
                thumbBackupThread.Start();
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in StartThumbBackupThread. Reason: " + ex.Message);
            }
        }
        #endregion
        #region Start rsync cleanup
        /// <summary>
        /// Called on its own thread from OnStart; RsyncLDB gets the guid together with both paths.
        /// </summary>
        private void StartRsyncLDBRecreation(string sGuid)
        {
            try
            {
                RsyncLDB objRsync = new RsyncLDB(sGuid, localPath, ExePath);
                objRsync.StartRsyncLDB();
            }
            catch (Exception ex)
            {
                new IDComponent.Utility.Util(localPath, ExePath).Write_Trace("Error in StartRsyncLDBRecreation->" + ex.ToString());
            }
        }
        #endregion


        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        private static void Main(string[] args)
        {
            // The outer catch swallows everything, so a failure before Run ends the process with
            // no trace.
            try
            {
                //add unhandled exception handler to service
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                // A service usually has no main window; the handle check avoids calling ShowWindow
                // with zero.
                IntPtr hWnd = Process.GetCurrentProcess().MainWindowHandle;
                if (hWnd != IntPtr.Zero)
                    ShowWindow(hWnd, 0); // 0 = SW_HIDE
                // Interactive runs with arguments only install or uninstall and then return; a
                // service start is not interactive and skips this block.
                if (Environment.UserInteractive)
                {
                    if (args != null && args.Length > 0)
                    {
                        // Arguments are joined without separators, so only a single "--install" or
                        // "--uninstall" (or parts that join into one) matches; other text returns
                        // without doing anything.
                        string param = string.Concat(args);
                        switch (param)
                        {
                            case "--install":
                                // InstallHelper runs the installers in this assembly; the "/u"
                                // form below uninstalls.
                                ManagedInstallerClass.InstallHelper(new[] { Assembly.GetExecutingAssembly().Location });
                                break;
                            case "--uninstall":
                                IDComponent.Utility.Util objUtil = new IDComponent.Utility.Util(localPath, ExePath);
                                ManagedInstallerClass.InstallHelper(new[] { "/u", Assembly.GetExecutingAssembly().Location });
                                break;
                        }
                        return;
                    }

                }
                // Resources must load before "Id" is read, since APPLICATIONID becomes part of the
                // mutex name.
                guid = "BrimeRel";
                IDComponent.AppResource.ResourceDictionary.Resources.LoadResources(1);
                APPLICATIONID = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("Id");

                // The "Global\\" prefix makes the mutex visible across sessions, so one instance
                // runs per machine.
                using (mutex = new Mutex(false, "Global\\" + guid + APPLICATIONID))
                {
                    // WaitOne(0) does not block; if another process owns the mutex, this one
                    // exits.
                    if (!mutex.WaitOne(0, false))
                    {
                        return;
                    }
                    GC.Collect();
                    // Run blocks until the service stops; the using block then disposes the mutex.
                    Run(new IDBgLauncher());
                }
            }
            catch (Exception)
            {
            }
        }

        //Writes the execption to ServiceLog file
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // localPath and ExePath may still be empty if this fires before OnStart resolves them.
            new IDComponent.Utility.Util(localPath, ExePath).Write_Trace("Service Unhandled exception->" + e.ExceptionObject.ToString() + e.ToString());
        }
        /// <summary>
        /// Disposes the resources used by Service
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Disposes only the designer container, and only when called with disposing true.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Creates the designer container and sets a fixed service name, which the constructor then
        /// replaces with the resource value.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "BriveDorBgLauncher";
        }

    }
}
