/*
 * Checks once a day, on a thread-pool timer, whether the server offers a newer build of the app,
 * and reinstalls it if so. Start arms the timer. Each tick runs AutoUpdateCall, which reads the
 * AutoUpdateStatus and VersionCheckDate settings from the profile INI. It then asks
 * CheckForNewVersion for the remote version, waits while a backup, a restore or the desktop app is
 * running, and finally hands off to UpdateApplication. LOCALPATH and objUtil are used by every
 * step, and SessionChanged replaces both. Dispose, or Flush, stops the timer.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.ServiceProcess;
using System.Threading;
using IDComponent.Utility;
using IDComponent.Connect;
using IDComponent.TCP;
using BrimeRel.RemoteManage;
using System.Linq;

using Microsoft.Win32;
namespace BrimeRel
{
    public class AutoUpdateManager : IDisposable
    {
        private Util objUtil = null;
        private string LOCALPATH = string.Empty;
        private string EXEPATH = string.Empty;
        private string IBWINSERVERINI = string.Empty;
        private string IBWINIDRIVEINI = string.Empty;
        private string IBACKUPIDRIVE = string.Empty;
        private string IBCOMMON = string.Empty;
        private string OPENFILEPATH = string.Empty;
        private string APPID = string.Empty;
        private string strUpdateLink = string.Empty;
        /// <summary>
        /// Created by Start and disposed by Dispose; it stays null if Start was never called, which
        /// Dispose checks before disposing.
        /// </summary>
        private System.Threading.Timer timerAutoUpdateCheck = null;
        bool isUpdateinProgress = false; 
        private int cutOffTimeinMilliseconds = 72000000; // 20 hours in ms 
        WebClient webClient = null;
        private const int initalDelay = 120000; // 2 minutes - initial delay time in milliseconds 
        private const int autoUpdateCheckInterval = 86400000; // 24 hours means 86400( seconds in a day) * 1000 ( in miliseconds)

        
        /// <summary>
        /// Resource values are looked up once here and reused as path parts and profile names in
        /// every ReadUserProfile and WriteUserProfile call below.
        /// </summary>
        public AutoUpdateManager(string localpath, string exepath)
        {
            LOCALPATH = localpath;
            EXEPATH = exepath;
            objUtil = new Util(localpath, exepath);
            IBWINSERVERINI = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
            IBWINIDRIVEINI = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
            IBACKUPIDRIVE = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBACKUPIDRIVE");
            IBCOMMON = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBCOMMON");
            OPENFILEPATH = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("openfilepath");
            APPID = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("Id");
            // Subscribing means that after a session change, every later tick reads and writes
            // settings under the new LOCALPATH through the new objUtil.
            IDBgLauncher.SessionChanged -= new SessionChangedDelegate(SessionChanged);
            IDBgLauncher.SessionChanged += new SessionChangedDelegate(SessionChanged);
        }
        public void Start()
        {
            TimerCallback callback = new TimerCallback(this.AutoUpdate_TimerTick);
            // The first tick comes after initalDelay and later ticks come every
            // autoUpdateCheckInterval; the string.Empty state is not read by the callback.
            timerAutoUpdateCheck = new System.Threading.Timer(callback, string.Empty, initalDelay, autoUpdateCheckInterval);
        }
        private void AutoUpdate_TimerTick(object state)
        {
            try
            {
                // Exceptions are caught and traced here, so a failure inside a tick does not
                // escape the timer callback.
                AutoUpdateCall();
                System.Threading.Thread.Sleep(10);
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.timer_NotificMsg_Tick: " + ex.ToString());
            } 
        }
        private void AutoUpdateCall()
        {
            try
            {
               
                int waitTimeinMilliSeconds = (15 * 60 * 1000); // Sleeping for 15 mins until the backup completed or ibwin closed
                int TimeWaitInMilliSecond = 0; // Total wait time for backup completion or ibwin closed
                string strSetupName = string.Empty;
                string AutoUpdateStatus = string.Empty;
                bool blnEngineStarted = true;

                // Only the exact value "0" disables updates; a missing key, an empty value or any
                // other value lets the check continue.
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "AutoUpdateStatus", ref AutoUpdateStatus);

                // Auto update status key present, and it is disabled in personal settings/Admin console then .
                if (!string.IsNullOrEmpty(AutoUpdateStatus) && AutoUpdateStatus == "0")
                {
                    return;
                }

                string strpreviousCheckDate = string.Empty;
                // Defaulting to now is harmless, because previousCheckDate is only compared when
                // the stored date string is non-empty.
                DateTime previousCheckDate = DateTime.Now;

                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "VersionCheckDate", ref strpreviousCheckDate);
                if (!string.IsNullOrEmpty(strpreviousCheckDate))
                    previousCheckDate = objUtil.GetDate(strpreviousCheckDate);
                // The comparison uses calendar days only. A check stamped yesterday at 23:00
                // allows another one today at 00:05, while a check stamped earlier today skips
                // this tick.
                DateTime currentDate = objUtil.GetDate(objUtil.FormatDate());
                
                //Application should not check for udpates if service is restarted or app is closed & opened within 1 day
                if (!string.IsNullOrEmpty(strpreviousCheckDate) && currentDate.Date <= previousCheckDate.Date)
                {
                    objUtil.Write_Trace(string.Format("Auto update software skipped: strpreviousCheckDate = {0} previousCheckDate = {1} currentDate = {2}", strpreviousCheckDate,
                        previousCheckDate.Date.ToString(), currentDate.Date.ToString()));
                    return;
                }

                // CheckForNewVersion writes VersionCheckDate as soon as the server answers, before
                // it parses the reply, so even an unusable answer counts as today's check.
                if (CheckForNewVersion(true, ref strSetupName))
                {
                    objUtil.Write_Trace("Update Software:A new version is available to download and update");
                    // The update waits while any one of three things holds: a server backup or
                    // restore is running, id_win.exe is running, or a local backup is running for
                    // any logged-in profile.
                    while (ServerOperationsManager.Instance.IsBackupRestoreRunning() || Util.IsExeRunning("id_win.exe",false) 
                        || IsLocalBackupRunningForProfiles())
                    {
                        if (blnEngineStarted)
                        {
                            objUtil.Write_Trace("Update Software:Waiting for Backup To Complete/App to close");
                            blnEngineStarted = false;
                        }

                        // Each pass adds 900,000 ms. After 80 sleeps the total reaches 72,000,000,
                        // so the next pass returns without updating, which means one tick can hold
                        // its timer thread for about 20 hours.
                        if (TimeWaitInMilliSecond >= this.cutOffTimeinMilliseconds)
                        {
                            objUtil.Write_Trace("Cancelling the existing update as cutofftime reached");
                            return;
                        }
                        TimeWaitInMilliSecond = TimeWaitInMilliSecond + waitTimeinMilliSeconds;
                        System.Threading.Thread.Sleep(waitTimeinMilliSeconds);
                    }
                    // This is reached only when none of the loop conditions holds any more.
                    UpdateApplication();
                }
                else
                {
                    objUtil.Write_Trace("Update Software:No new version available.");
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.AutoUpdateCall: " + ex.Message.ToString());
            }
        }

        private bool IsLocalBackupRunningForProfiles()
        {
            try
            {
                // Returns true at the first profile with a running backup; an exception during
                // enumeration is traced and treated as no backup running.
                foreach (KeyValuePair<string, string> userprofilePath in objUtil.GetLoggedInProfileUsers())
                {
                    if (Util.IsBackupRunning(userprofilePath.Value))
                    {
                        objUtil.Write_Trace("Backup running for " + userprofilePath.Key + "-" + userprofilePath.Value);
                        return true;
                    }
                }                
            }
            catch (Exception ex)
            {
                 objUtil.Write_Trace("Exception occured:" + ex.Message); 
            }
            return false; 
        }

        private bool CheckForNewVersion(bool IsAutoUpdateCall, ref string strSetupName)
        {
            try
            {
                string pAppName = string.Empty; 
                string pAppExeVersion = string.Empty; 
                string strVersion = string.Empty; 
                string strServerResponse = string.Empty ;
                bool ProxyStatus = objUtil.GetProxyStatus(); 
                HttpConnect objHttp = new HttpConnect(LOCALPATH, EXEPATH);

                // Co-brand builds send the product name with spaces removed, except one product
                // whose lowercased name is mapped to a fixed app name.
                if (!Util.IsCoBrandProduct)
                {
                    pAppName = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("SAppName");
                }
                else
                {
                    pAppName = Util.ProductName.Replace(" ", "").ToLowerInvariant() == "brivedor"? "BriveDorWinBasicHP" : Util.ProductName.Replace(" ", "");
                }
                // The app name is URL-encoded into a form-encoded POST body, and the proxy setting
                // is read just before the call.
                objHttp.ExecutePost("www.updates.example", "/brivedor/app/getAppVersionAndSetup?",
                    "appname=" + System.Web.HttpUtility.UrlEncode(pAppName), ProxyStatus, "POST", out strServerResponse, "application/x-www-form-urlencoded");

                strServerResponse = strServerResponse.Trim(); 

                objUtil.Write_Trace("CheckForNewVersion call: " + strServerResponse.Trim());
                // The check date is stamped with today's formatted date, and AutoUpdateCall's
                // same-day skip relies on it.
                objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "VersionCheckDate", objUtil.FormatDate());
                strSetupName = Util.GetJsonAttribValue("setupname", strServerResponse);
                strVersion = Util.GetJsonAttribValue("version", strServerResponse);
                // Server error texts can arrive in the version field, so they are filtered out
                // before parsing.
                if (!string.IsNullOrEmpty(strVersion.Trim()) && !strVersion.ToLowerInvariant().Contains("enter application name")
                    && !strVersion.ToLowerInvariant().Contains("no application with the given name"))
                {
                    pAppExeVersion = Util.GetAppVersion();
                    // A missing local version, or one ending in "00", never reports an update.
                    if (string.IsNullOrEmpty(pAppExeVersion) || pAppExeVersion.EndsWith("00"))
                        return false; 
                    Version CurrentVersion = new Version(pAppExeVersion);
                    // The Version constructor throws on a malformed string; the catch below then
                    // traces it and returns false.
                    Version newVersion = new Version(strVersion);

                    if (IsAutoUpdateCall && !(Util.IsCoBrandProduct))
                    {
                        if (CurrentVersion.CompareTo(newVersion) == -1)
                            return true;
                    }
                    else
                    {
                        if (CurrentVersion.CompareTo(newVersion) == -1)
                            return true;

                    }
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.CheckForUpdates: " + ex.Message.ToString());
            }
            return false;
        }

        private void UpdateApplication()
        {
            try
            {
                objUtil.Write_Trace("Update Software:No backup/Restore running and application is closed");
                string strUserName = string.Empty;
                string strProfileUser = string.Empty;
                string wssenabled = string.Empty;
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "UserName", ref strUserName);
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "AppProfileUser", ref strProfileUser);
                // UserName is read first because it names the subfolder that holds the server INI
                // with WSSENABLED.
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + strUserName + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "WSSENABLED", ref wssenabled);
                // Only "1" enables the flag; an empty or any other value passes false.
                RequestProcess requestprocess = new RequestProcess(LOCALPATH, EXEPATH, wssenabled == "1" ? true : false);
                // The stored profile user is passed to the reinstall along with true; any
                // exception is traced and the update is abandoned until a later tick.
                requestprocess.ReinstallDesktopApp(strProfileUser, true);
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error Ocuured while Updating Software : " + ex.Message);
            }
        }

        public void Dispose()
        {
            try
            {
                // Disposing stops further ticks, but a tick that is already sleeping in the wait
                // loop is not interrupted.
                if (timerAutoUpdateCheck != null)
                {
                    timerAutoUpdateCheck.Dispose();
                }
            }
            catch (Exception ex)
            {
                if (objUtil != null)
                    objUtil.Write_Trace("Unable to close Auto update Timer : " + ex.Message);
            }
        }

        internal void Flush()
        {
            // Flush has no work of its own and simply stops the timer through Dispose.
            Dispose();
        }

        public void SessionChanged(string localPath)
        {
            // Later ticks use the new path for every profile read and write, because both
            // LOCALPATH and the Util built from it are replaced.
            LOCALPATH = localPath;
            objUtil = new Util(LOCALPATH, EXEPATH);
        }
    }

  
}
